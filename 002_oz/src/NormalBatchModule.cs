using System;

using oz.framework.cp.io;
using oz.dm;
using oz.dm.mid;
using zHbZ = DataSetList;
using zzbZ = oz.dm.mid.ClientDataSet;

class NormalBatchModule : ClientDataModule
{
	public NormalBatchModule()
	{
	}

	public override DataModuleType Type { get { return DataModuleType.Normal; } }

	/// <summary>
	/// Each data set gets its own OZDataStream wrapper over the module's input stream. All sets are
	/// marked filled before BindingCompleted runs.
	/// </summary>
	public override void InitBatchReportStream(DataModule dataModule)
	{
		foreach (zHbZ group in setLists)
		{
            foreach (zzbZ dataSet in group)
            {
                dataSet.InputStream = new OZDataStream(dataModule.InputStream);
                dataSet.IsFilled = true;
            }
		}

		BindingCompleted();
	}
}
