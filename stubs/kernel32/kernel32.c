/*
 * Stand-in for the Windows kernel32 function GlobalMemoryStatusEx, which Mono on Linux lacks
 * (oz.util.OZSystem.CurrentMemoryStatus P/Invokes it for the monitor, the cache and the alert
 * mail). Built by 002_oz/oz.csproj into libkernel32.so beside the server assembly on non-Windows
 * machines; Mono resolves [DllImport("kernel32")] to it. Figures come from sysinfo(2).
 * (OZSystem's GetSystemInfo and GetVersionExA import "kernel32.dll", which Mono's own settings
 * map elsewhere; on Linux they fail and the OS name, host name and CPU count stay empty.)
 */
#include <stdint.h>
#include <sys/sysinfo.h>

typedef struct
{
	uint32_t dwLength;
	uint32_t dwMemoryLoad;
	uint64_t ullTotalPhys;
	uint64_t ullAvailPhys;
	uint64_t ullTotalPageFile;
	uint64_t ullAvailPageFile;
	uint64_t ullTotalVirtual;
	uint64_t ullAvailVirtual;
	uint64_t ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

int GlobalMemoryStatusEx(MEMORYSTATUSEX *status)
{
	struct sysinfo info;
	uint64_t unit;

	if (status == 0 || sysinfo(&info) != 0)
		return 0;

	unit = info.mem_unit ? info.mem_unit : 1;
	status->ullTotalPhys = (uint64_t)info.totalram * unit;
	status->ullAvailPhys = ((uint64_t)info.freeram + info.bufferram) * unit;
	status->ullTotalPageFile = ((uint64_t)info.totalram + info.totalswap) * unit;
	status->ullAvailPageFile = ((uint64_t)info.freeram + info.freeswap) * unit;
	status->ullTotalVirtual = status->ullTotalPageFile;
	status->ullAvailVirtual = status->ullAvailPageFile;
	status->ullAvailExtendedVirtual = 0;
	status->dwMemoryLoad = status->ullTotalPhys == 0 ? 0
		: (uint32_t)(100 - status->ullAvailPhys * 100 / status->ullTotalPhys);
	return 1;
}
