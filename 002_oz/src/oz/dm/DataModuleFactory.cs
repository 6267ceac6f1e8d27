/*
 * Maps a DataModuleType to a new DataModule; the two overloads group the types differently, and
 * only the second one passes a resource name to the file-backed module.
 */
using System;
using oz.dm.mid;
using FileData = FileDataModule;

namespace oz.dm
{
	internal class DataModuleFactory
	{
		public static DataModule GetInstance(DataModuleType type)
		{
			switch(type)
			{
				case DataModuleType.Normal:
				case DataModuleType.RealTimeNormal:
				case DataModuleType.MemoryCache:
					return new NormalData();

				case DataModuleType.Memory:
					return new MemoryData();

				case DataModuleType.File:
					return new FileData();

				case DataModuleType.FileCache:
				case DataModuleType.RealTimeFile:
					return new FileData(null, true);

				default:
					return new NormalData();
			}
		}

		/// <summary>
		/// Unlike the one-argument overload, MemoryCache, FileCache and RealTimeFile have no case
		/// here and fall to the default NormalData, and only File receives resourceName.
		/// </summary>
		public static DataModule GetInstance(DataModuleType type, string resourceName)
		{
			switch(type)
			{
				case DataModuleType.Normal:
				case DataModuleType.RealTimeNormal:
					return new NormalData();

				case DataModuleType.Memory:
					return new MemoryData();

				case DataModuleType.File:
					return new FileData(resourceName, true);

				default:
					return new NormalData();
			}
		}
	}
}
