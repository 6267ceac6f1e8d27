using System;
using System.IO;

using oz.dm;
using oz.dm.mid;
using oz.framework.cp.io;

class MemoryBatchModule : zwbZ
{
	public MemoryBatchModule()
	{
	}

	public override DataModuleType Type { get { return DataModuleType.Memory; } }

	/// <summary>
	/// One MemoryStream over xzhQ backs both wrappers, so reader and writer share a single
	/// position. Every data set reads through srcIn. The raw module and all its data sets write
	/// through srcOut.
	/// </summary>
	public override void InitBatchReportStream(DataModule rawDataModule)
	{
		Stream stream = new MemoryStream(xzhQ);

		OZDataStream srcOut = new OZDataStream(stream);
		OZDataStream srcIn = new OZDataStream(stream);

		foreach (zHbZ group in xyhQ)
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
