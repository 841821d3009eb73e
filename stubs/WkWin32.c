/* Stand-in for the WibuKey licence dongle's library (WkWin32.dll). There is no dongle here:
   opening the key's entry always fails, so the program runs without a licence. */
#include <stddef.h>

void *WkbOpen2(void *system, unsigned int flags, const char *name, int mode, int options, void *context)
{
	return NULL;
}

int WkbClose2(void *entry)
{
	return 0;
}
