using System;
using System.IO;

using oz.dm;
using oz.dm.mid;
using oz.framework.cp.io;
using zHbZ = DataSetList;
using zzbZ = oz.dm.mid.ClientDataSet;

class MemoryBatchModule : ClientDataModule
{
	public MemoryBatchModule()
	{
	}

	public override DataModuleType Type { get { return DataModuleType.Memory; } }

	/// <summary>
	/// One MemoryStream sized to Size backs both wrappers, so reader and writer share a single
	/// position. Every data set reads through srcIn. The raw module and all its data sets write
	/// through srcOut.
	/// </summary>
	public override void InitBatchReportStream(DataModule rawDataModule)
	{
		Stream stream = new MemoryStream(Size);

		OZDataStream srcOut = new OZDataStream(stream);
		OZDataStream srcIn = new OZDataStream(stream);

		foreach (zHbZ group in setLists)
		{
            foreach (zzbZ dataSet in group)
            {
                dataSet.InputStream = srcIn;
                dataSet.IsFilled = true;
            }
		}

		rawDataModule.OutputStream = srcOut;
		foreach (DataSetGroup dsg in rawDataModule)
		{
			foreach (DataSet ds in dsg)
			{
				ds.OutputStream = srcOut;
			}
		}
	}
}
