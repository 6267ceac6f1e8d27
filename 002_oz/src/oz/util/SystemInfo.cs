/*
 * Mirrors the native system-information block field for field in sequential layout, so
 * GetSystemInfo can fill it and callers can read it back; the pointer-sized fields follow the
 * process bitness.
 */
using System;
using System.Runtime.InteropServices;

namespace oz.util
{
	/// <summary>
	/// The SYSTEM_INFO block that kernel32 GetSystemInfo fills.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct SystemInfo
	{
		internal ushort ProcessorArchitecture;
		internal ushort Reserved;
		internal uint PageSize;
		internal IntPtr MinimumApplicationAddress;
		internal IntPtr MaximumApplicationAddress;
		internal UIntPtr ActiveProcessorMask;
		internal uint NumberOfProcessors;
		internal uint ProcessorType;
		internal uint AllocationGranularity;
		internal ushort ProcessorLevel;
		internal ushort ProcessorRevision;
	}
}
