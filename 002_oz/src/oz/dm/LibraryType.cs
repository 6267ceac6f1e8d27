namespace oz.dm
{
	/// <summary>
	/// Kind of delegate library the query designer analyzes.
	/// </summary>
	public enum LibraryType
	{
		Undefined	= 0,
		SAPDelegate	= 1,
		RDBDelegate	= 2
	}
}
