using System.Collections;
using oz.dm;
using oz.dm.mid;
using oz.framework.cp.io;
using oz.util;

/// <summary>
/// Reads the report parameters stored in an SDM file: the fields of its "OZParam" set.
/// </summary>
internal class ParameterExtractor
{
	public const string PARAMETER_SET_NAME = "OZParam";

	public ParameterExtractor()
	{
	}

	/// <summary>
	/// The stream holds a whole SDM (a Normal data module). No parameter set gives an empty array.
	/// </summary>
	public OZParameter[] ExtractParameters(OZDataStream @in)
	{
		DataModule rawModule = DataModuleFactory.GetInstance(DataModuleType.Normal);
		rawModule.Read(@in);

		ClientDataModule module = DataModuleFrameFactory.GetInstance(DataModuleType.Normal);
		new znbZ(rawModule, module).TranseBatch();
		module.InitBatchReportStream(rawModule);

		ArrayList result = new ArrayList();
		DataSetList setList = module.GetSetList(PARAMETER_SET_NAME);
		if (setList != null && setList.Size > 0)
		{
			ClientDataSet parameterSet = setList[0];
			// One row holds every parameter value.
			if (parameterSet.Next())
			{
				foreach (DataField field in parameterSet.Fields)
				{
					OZParameter parameter = new OZParameter();
					parameter.Key = field.FieldName;
					parameter.Value = field.GetString();
					result.Add(parameter);
				}
			}
		}
		return (OZParameter[])result.ToArray(typeof(OZParameter));
	}
}
