/*
 * A data set list whose CopyFrame copies its name, signing flag, protocol type, meta set and
 * master set name into a new empty group, and whose GetType leaves the module type unchanged.
 */
using zHbZ = DataSetList;
internal class NormalDataSetGroup : zHbZ
{
	public NormalDataSetGroup()
	{
	}

    public NormalDataSetGroup(string name)
        : base(name)
    {
    }

	public override zHbZ CopyFrame()
	{
		zHbZ result = new NormalDataSetGroup();
		result.DataSetName = m_dataSetName;
		result.DoSign = m_doSign;
		result.ProtocolType = m_protocolType;
		result.MetaSet = m_meta;
		result.MasterSetName = m_masterSetName;

		return result;
	}
	
	public override oz.dm.DataModuleType GetType(oz.dm.DataModuleType moduleType)
	{
		return moduleType;
	}
}
