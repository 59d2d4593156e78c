/* Stand-in for the Windows Kernel32.dll: the two timer calls that Win32.HiPerfTimer imports, on the monotonic clock. */
#include <time.h>

int QueryPerformanceCounter(long long *count)
{
	struct timespec ts;
	if (clock_gettime(CLOCK_MONOTONIC, &ts) != 0)
	{
		return 0;
	}
	*count = (long long)ts.tv_sec * 1000000000LL + ts.tv_nsec;
	return 1;
}

int QueryPerformanceFrequency(long long *frequency)
{
	*frequency = 1000000000LL;
	return 1;
}
