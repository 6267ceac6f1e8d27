/*
 * Backs a file batch report with one temporary file. The constructor creates the file, and Dispose
 * closes and deletes it, swallowing any error.
 */
using System;
using System.IO;

using oz.dm;
using oz.dm.mid;
using oz.framework.cp.io;
using oz.util;
using zHbZ = DataSetList;
using zzbZ = oz.dm.mid.ClientDataSet;

class FileBatchModule : ClientDataModule
{
	private FileStream m_tempFile;

    public FileBatchModule()
		: base()
	{
		m_tempFile = OZFile.CreateFile(Path.GetTempFileName());
	}

	public override void Dispose()
	{
		try
		{
			m_tempFile.Close();
			File.Delete(m_tempFile.Name);
		}
		catch (Exception)
		{
		}
	}

	public override DataModuleType Type
	{
		get { return DataModuleType.File; }
	}
	
	public override void InitBatchReportStream(DataModule rawDataModule)
	{
		// Both wrappers share one FileStream and therefore one position. Every client data set
		// reads from srcIn and is marked filled, and every raw data set writes to srcOut.
		OZDataStream srcOut = new OZDataStream(m_tempFile);
		OZDataStream srcIn = new OZDataStream(m_tempFile);

		foreach (zHbZ group in setLists)
		{
            foreach (zzbZ dataSet in group)
            {
                dataSet.InputStream = srcIn;
                dataSet.IsFilled = true;
            }
		}
		foreach (DataSetGroup dsg in rawDataModule)
		{
			foreach (DataSet ds in dsg)
			{
				ds.OutputStream = srcOut;
			}
		}
	}
}
