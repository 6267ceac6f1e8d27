/// <summary>
/// Data module of type Memory: a normal in-memory module that reports its own type.
/// </summary>
internal class MemoryData : NormalData
{
	public MemoryData() : base()
	{
	}

	public override oz.dm.DataModuleType Type
	{
		get { return oz.dm.DataModuleType.Memory; }
	}
}
