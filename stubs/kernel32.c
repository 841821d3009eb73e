/* Stand-in for the Win32 kernel functions that the program calls (kernel32.dll): Sleep and the
   auto- or manual-reset events that the receive thread waits on. An event handle is a small
   number, an index into a table, so it fits in the 32-bit field that keeps it. */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <time.h>
#include <unistd.h>

#define EVENTS 64
#define WAIT_OBJECT_0 0u
#define WAIT_TIMEOUT 0x102u
#define INFINITE 0xFFFFFFFFu

struct event {
	int used, manual, signaled;
	pthread_cond_t cond;
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct event events[EVENTS];

void Sleep(unsigned int ms)
{
	usleep(ms * 1000u);
}

static struct event *get(void *handle)
{
	uintptr_t i = (uintptr_t)handle;
	return (i >= 1 && i <= EVENTS && events[i - 1].used) ? &events[i - 1] : NULL;
}

void *CreateEventA(void *attributes, int manualReset, int initialState, const char *name)
{
	void *handle = NULL;
	pthread_mutex_lock(&lock);
	for (int i = 0; i < EVENTS; i++) {
		if (!events[i].used) {
			events[i].used = 1;
			events[i].manual = manualReset;
			events[i].signaled = initialState;
			pthread_cond_init(&events[i].cond, NULL);
			handle = (void *)(uintptr_t)(i + 1);
			break;
		}
	}
	pthread_mutex_unlock(&lock);
	return handle;
}

int SetEvent(void *handle)
{
	struct event *e;
	pthread_mutex_lock(&lock);
	e = get(handle);
	if (e != NULL) {
		e->signaled = 1;
		pthread_cond_broadcast(&e->cond);
	}
	pthread_mutex_unlock(&lock);
	return e != NULL;
}

unsigned int WaitForSingleObject(void *handle, unsigned int ms)
{
	struct timespec until;
	struct event *e;
	unsigned int result = WAIT_TIMEOUT;

	clock_gettime(CLOCK_REALTIME, &until);
	until.tv_sec += ms / 1000;
	until.tv_nsec += (long)(ms % 1000) * 1000000L;
	if (until.tv_nsec >= 1000000000L) {
		until.tv_sec++;
		until.tv_nsec -= 1000000000L;
	}
	pthread_mutex_lock(&lock);
	while ((e = get(handle)) != NULL && !e->signaled) {
		if (ms == INFINITE)
			pthread_cond_wait(&e->cond, &lock);
		else if (pthread_cond_timedwait(&e->cond, &lock, &until) == ETIMEDOUT)
			break;
	}
	if (e != NULL && e->signaled) {
		if (!e->manual)
			e->signaled = 0;
		result = WAIT_OBJECT_0;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

int CloseHandle(void *handle)
{
	struct event *e;
	pthread_mutex_lock(&lock);
	e = get(handle);
	if (e != NULL) {
		pthread_cond_destroy(&e->cond);
		e->used = 0;
	}
	pthread_mutex_unlock(&lock);
	return e != NULL;
}
