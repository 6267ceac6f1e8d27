/*
 * Value type that carries physical memory figures over an OZDataStream. Read and Write move only
 * total and free physical memory, so the other fields stay at their defaults.
 */
using System;
using oz.framework.cp.io;


namespace oz.util {
	public struct MemoryStatus : ITransportable
	{
		internal UInt32 Length;
		private uint _memoryLoad;
		private ulong _totalPhysicalMemory;
		private ulong _freePhysicalMemory;
		private ulong _totalPageFileSize;
		private ulong _freePageFileSize;
		private ulong _totalVirtualMemory;
		private ulong _freeVirtualMemory;
		private ulong _freeExtendedVirtualMemory;

		public long TotalMemory
		{
			get{
				return (long)_totalPhysicalMemory;
			}
		}

		public long FreeMemory
		{
			get{
				return (long)_freePhysicalMemory;
			}
		}

		public long UsedMemory
		{
			get{
				return (long)(_totalPhysicalMemory - _freePhysicalMemory);
			}
		}

		public int FreeMemoryPercentage
		{
			get{
				// For example, 3000 free of 8000 total gives 300000 / 8000 = 37 after integer
				// truncation. A total of zero, as in a default struct before Read, throws
				// DivideByZeroException.
				return (int)(_freePhysicalMemory * 100 / _totalPhysicalMemory);
			}
		}

		public void Read(OZDataStream @in)
		{
			// Values arrive as signed longs and are reinterpreted as unsigned; Write casts them
			// back, so the pair round-trips.
			_totalPhysicalMemory = (ulong)@in.ReadLong();
			_freePhysicalMemory = (ulong)@in.ReadLong();
		}

		public void Write(OZDataStream @out)
		{
			@out.WriteLong((long)_totalPhysicalMemory);
			@out.WriteLong((long)_freePhysicalMemory);
		}

		public override string ToString()
		{
			return "TotalMemory : " + _totalPhysicalMemory + Environment.NewLine +
			       "FreeMemory : " + _freePhysicalMemory + Environment.NewLine +
			       "UsedMemory : " + (_totalPhysicalMemory - _freePhysicalMemory);
		}
	}
}
