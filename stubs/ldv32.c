/* Stand-in for the LonWorks network interface (ldv32.dll) and the five units of the sign system
   behind it: IIS1 (1), IIS2 (2), SDS1 (3), SDS2 (4) and EDS (7).
   A frame is [0] unit, [1] command, [2] status, [3] data length n, [4..] data, [4+n] XOR of the
   bytes before it. ldv_write hands a frame to its unit, which queues its answer at once;
   ldv_read takes the next queued frame and the registered event is signalled while any waits.
   A frame with a bad checksum, or for a unit code with no unit, gets no answer, nor does a unit
   named in LDV_UNITS_OFF (e.g. LDV_UNITS_OFF=EDS or IIS1,SDS2): it is switched off.
   A unit's state lives as long as the process; a good download changes its version record. */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

int SetEvent(void *event);

#define FRAME 228
#define MAX_DATA 223
#define QUEUE 512
#define RECORD 36
#define LOG_RECORD 30
#define LDV_OK 0
#define LDV_NO_MSG_AVAIL 6

struct unit {
	int code;
	const char *name;
	unsigned char version[3][RECORD];	/* application, boot, data */
	char pattern[MAX_DATA + 1];
	int loading, type;
	unsigned int size, received;
	unsigned short crc;
	unsigned char record[RECORD];
	unsigned char *image;
};

static struct unit units[] = {
	{ 1, "IIS1" }, { 2, "IIS2" }, { 3, "SDS1" }, { 4, "SDS2" }, { 7, "EDS" }
};
static const char *faults[] = {
	"DOOR SENSOR FAULT", "POWER SUPPLY LOW", "LED MODULE ERROR", "LON TIMEOUT", "TEMPERATURE HIGH"
};
static const char *items[] = {
	"RAM CHECK", "ROM CHECK", "LED DRIVER", "LON INTERFACE", "DISPLAY PANEL", "BRIGHTNESS SENSOR"
};
static unsigned char queue[QUEUE][FRAME];
static int head, count, initialised;
static void *event;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static void set_record(unsigned char *r, const char *part, const char *version, const char *notes)
{
	char text[RECORD + 1];
	snprintf(text, sizeof text, "%-10.10s%-6.6s%-20.20s", part, version, notes);
	memcpy(r, text, RECORD);
}

static void initialise(void)
{
	char part[16], version[8];
	for (size_t i = 0; i < sizeof units / sizeof units[0]; i++) {
		struct unit *u = &units[i];
		snprintf(part, sizeof part, "%s-A", u->name);
		snprintf(version, sizeof version, "01%02d", u->code);
		set_record(u->version[0], part, version, "APPLICATION");
		snprintf(part, sizeof part, "%s-B", u->name);
		set_record(u->version[1], part, "0010", "BOOT LOADER");
		snprintf(part, sizeof part, "%s-D", u->name);
		snprintf(version, sizeof version, "03%02d", u->code);
		set_record(u->version[2], part, version, "DISPLAY DATA");
	}
	initialised = 1;
}

static int switched_off(const char *name)
{
	const char *off = getenv("LDV_UNITS_OFF");
	size_t n = strlen(name);
	for (const char *p = off; p != NULL && *p != '\0'; p += strcspn(p, ",") + (p[strcspn(p, ",")] != '\0'))
		if (strcspn(p, ",") == n && strncmp(p, name, n) == 0)
			return 1;
	return 0;
}

static void answer(int unit, int command, int status, const unsigned char *data, int length)
{
	unsigned char *f;
	if (count == QUEUE)
		return;
	f = queue[(head + count++) % QUEUE];
	f[0] = (unsigned char)unit;
	f[1] = (unsigned char)command;
	f[2] = (unsigned char)status;
	f[3] = (unsigned char)length;
	memcpy(f + 4, data, (size_t)length);
	f[4 + length] = 0;
	for (int i = 0; i < 4 + length; i++)
		f[4 + length] ^= f[i];
}

static unsigned short crc16(const unsigned char *p, unsigned int n)
{
	unsigned short crc = 0;
	while (n-- > 0) {
		crc ^= *p++;
		for (int bit = 0; bit < 8; bit++)
			crc = (crc & 1) ? (unsigned short)((crc >> 1) ^ 0xA001) : (unsigned short)(crc >> 1);
	}
	return crc;
}

static void put32(unsigned char *p, unsigned int v)
{
	p[0] = (unsigned char)(v >> 24);
	p[1] = (unsigned char)(v >> 16);
	p[2] = (unsigned char)(v >> 8);
	p[3] = (unsigned char)v;
}

static unsigned int get32(const unsigned char *p)
{
	return (unsigned int)p[0] << 24 | (unsigned int)p[1] << 16 | (unsigned int)p[2] << 8 | p[3];
}

/* Historical log (command 5) or self test (6): 30-byte records, seven a frame with status 1,
   then the index of the download (unit, date, time) as the final frame. */
static void send_log(struct unit *u, int command)
{
	unsigned char data[MAX_DATA], index[8];
	int records = command == 5 ? 10 + u->code : 6, n = 0;
	time_t now = time(NULL);
	struct tm *t = localtime(&now);

	for (int i = 0; i < records; i++) {
		unsigned char *r = data + LOG_RECORD * n;
		int year = 2026;
		char text[24];
		r[0] = (unsigned char)((i + 1) >> 8);
		r[1] = (unsigned char)(i + 1);
		r[2] = (unsigned char)(year >> 8);
		r[3] = (unsigned char)year;
		r[4] = (unsigned char)(command == 5 ? 1 + i % 12 : t->tm_mon + 1);
		r[5] = (unsigned char)(command == 5 ? 1 + (u->code * 3 + i) % 28 : t->tm_mday);
		r[6] = (unsigned char)((8 + i) % 24);
		r[7] = (unsigned char)((u->code * 7 + i * 11) % 60);
		r[8] = (unsigned char)((i * 13) % 60);
		if (command == 5) {
			r[9] = (unsigned char)(i % 2);
			snprintf(text, sizeof text, "%-20.20s", faults[(u->code + i) % 5]);
		} else {
			r[9] = (unsigned char)(u->code == 4 && i == 2);
			snprintf(text, sizeof text, "%-20.20s", items[i]);
		}
		memcpy(r + 10, text, 20);
		if (++n == 7 || i == records - 1) {
			answer(u->code, command, 1, data, LOG_RECORD * n);
			n = 0;
		}
	}
	index[0] = (unsigned char)u->code;
	index[1] = (unsigned char)((t->tm_year + 1900) >> 8);
	index[2] = (unsigned char)(t->tm_year + 1900);
	index[3] = (unsigned char)(t->tm_mon + 1);
	index[4] = (unsigned char)t->tm_mday;
	index[5] = (unsigned char)t->tm_hour;
	index[6] = (unsigned char)t->tm_min;
	index[7] = (unsigned char)t->tm_sec;
	answer(u->code, command, 0, index, 8);
}

static void stop_download(struct unit *u)
{
	free(u->image);
	u->image = NULL;
	u->loading = 0;
}

static void serve(struct unit *u, int command, const unsigned char *data, int length)
{
	unsigned char out[MAX_DATA];

	switch (command) {
	case 1:	/* connect: ready */
		out[0] = 1;
		answer(u->code, 1, 0, out, 1);
		break;
	case 2:	/* IO status: unit id, inputs, outputs */
		out[0] = (unsigned char)(0x10 + u->code);
		out[1] = 0x0F;
		out[2] = (unsigned char)(u->code * 0x11);
		out[3] = 0x00;
		out[4] = (unsigned char)(0xA0 + u->code);
		answer(u->code, 2, 0, out, 5);
		break;
	case 3:	/* software versions: application, then boot */
		answer(u->code, 3, 1, u->version[0], RECORD);
		answer(u->code, 3, 0, u->version[1], RECORD);
		break;
	case 4:
		answer(u->code, 4, 0, u->version[2], RECORD);
		break;
	case 5:
	case 6:
		send_log(u, command);
		break;
	case 7:	/* pattern test: the unit shows the text and reports it */
		memcpy(u->pattern, data, (size_t)length);
		u->pattern[length] = '\0';
		answer(u->code, 7, 0, (const unsigned char *)u->pattern, length);
		break;
	case 8:	/* abort: ends a download in progress, which is acknowledged */
		if (u->loading) {
			stop_download(u);
			answer(u->code, 18, 0, NULL, 0);
		}
		break;
	case 14:	/* download start: type, size, CRC-16, version record */
		stop_download(u);
		if (length < 7 + RECORD || data[0] > 2 || get32(data + 1) == 0) {
			answer(u->code, 17, 0, NULL, 0);
			break;
		}
		u->type = data[0];
		u->size = get32(data + 1);
		u->crc = (unsigned short)(data[5] << 8 | data[6]);
		memcpy(u->record, data + 7, RECORD);
		u->image = malloc(u->size);
		u->received = 0;
		u->loading = 1;
		answer(u->code, 14, 0, NULL, 0);
		break;
	case 15:	/* download data: offset, bytes */
		if (!u->loading || length < 4 || get32(data) != u->received || u->received + (unsigned int)(length - 4) > u->size) {
			stop_download(u);
			answer(u->code, 17, 0, NULL, 0);
			break;
		}
		memcpy(u->image + u->received, data + 4, (size_t)(length - 4));
		u->received += (unsigned int)(length - 4);
		put32(out, u->received);
		put32(out + 4, u->size);
		answer(u->code, 15, 0, out, 8);
		break;
	case 16:	/* download end: the CRC decides whether the new version is taken */
		if (!u->loading) {
			answer(u->code, 17, 0, NULL, 0);
			break;
		}
		out[0] = !(u->received == u->size && crc16(u->image, u->size) == u->crc);
		if (out[0] == 0)
			memcpy(u->version[u->type], u->record, RECORD);
		stop_download(u);
		answer(u->code, 16, 0, out, 1);
		break;
	}
}

short ldv_open(const char *name, short *handle)
{
	pthread_mutex_lock(&lock);
	if (!initialised)
		initialise();
	head = count = 0;
	pthread_mutex_unlock(&lock);
	*handle = 1;
	return LDV_OK;
}

short ldv_close(short handle)
{
	return LDV_OK;
}

short ldv_register_event(short handle, void *event_handle)
{
	pthread_mutex_lock(&lock);
	event = event_handle;
	pthread_mutex_unlock(&lock);
	return LDV_OK;
}

short ldv_write(short handle, const void *buffer, short length)
{
	const unsigned char *f = buffer;
	unsigned char sum = 0;
	int n = length >= 5 ? f[3] : -1;

	if (n < 0 || n > MAX_DATA || length < 5 + n)
		return LDV_OK;
	for (int i = 0; i < 4 + n; i++)
		sum ^= f[i];
	pthread_mutex_lock(&lock);
	for (size_t i = 0; sum == f[4 + n] && i < sizeof units / sizeof units[0]; i++)
		if (units[i].code == f[0] && !switched_off(units[i].name))
			serve(&units[i], f[1], f + 4, n);
	if (count > 0 && event != NULL)
		SetEvent(event);
	pthread_mutex_unlock(&lock);
	return LDV_OK;
}

short ldv_read(short handle, void *buffer, short length)
{
	short result = LDV_NO_MSG_AVAIL;
	pthread_mutex_lock(&lock);
	if (count > 0 && length >= FRAME) {
		memcpy(buffer, queue[head], FRAME);
		head = (head + 1) % QUEUE;
		count--;
		result = LDV_OK;
	}
	pthread_mutex_unlock(&lock);
	return result;
}
