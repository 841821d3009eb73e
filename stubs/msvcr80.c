/* Stand-in for the C runtime of the 32-bit Windows process (msvcr80.dll).
   The program keeps native pointers in 32-bit ints, so new, delete, malloc and free serve memory
   below 4 GiB: each block is its own mapping, asked for in the low address range. malloc and free
   are exported as low_malloc and low_free, so that they never stand in for the process's own. */
#define _GNU_SOURCE
#include <stddef.h>
#include <stdint.h>
#include <sys/mman.h>

#define HEADER 16

void *low_malloc(size_t size)
{
	size_t total = size + HEADER;
	int flags = MAP_PRIVATE | MAP_ANONYMOUS;
	char *block;
#ifdef MAP_32BIT
	flags |= MAP_32BIT;
#endif
	block = mmap((void *)0x40000000, total, PROT_READ | PROT_WRITE, flags, -1, 0);
	if (block == MAP_FAILED)
		return NULL;
	if ((uintptr_t)block + total > 0xFFFFFFFFu) {
		munmap(block, total);
		return NULL;
	}
	*(size_t *)block = total;
	return block + HEADER;
}

void low_free(void *p)
{
	if (p != NULL)
		munmap((char *)p - HEADER, *(size_t *)((char *)p - HEADER));
}

/* Fresh mappings are zeroed, so a new object starts cleared. */
void *new(unsigned int size)
{
	return low_malloc(size);
}

void delete(void *p)
{
	low_free(p);
}
