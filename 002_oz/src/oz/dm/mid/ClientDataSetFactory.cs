/*
 * Picks the reader class for a module type: Normal, Memory and File give zubZ, the three RealTime
 * kinds give zFbZ, and any other value gives null.
 */
using System;
using oz.dm;
using zFbZ = RealTimeDataSet;
using zubZ = CompletedDataSet;

namespace oz.dm.mid
{
	internal class ClientDataSetFactory
	{

		public static ClientDataSet GetInstance(DataModuleType type)
		{
			switch (type)
			{
				case DataModuleType.Normal :

				case DataModuleType.Memory :

				case DataModuleType.File :
					return new zubZ();

				case DataModuleType.RealTimeNormal :

				case DataModuleType.RealTimeMemory :

				case DataModuleType.RealTimeFile :
					return new zFbZ();
			}
            return null;
		}
	}
}
