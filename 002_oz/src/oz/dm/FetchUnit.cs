namespace oz.dm
{
	/// <summary>
	/// Fetch unit of a data module: the message code that fetches it (380 whole module,
	/// 383 per data set), exposed to scripts as ODIFetchUnitConst.
	/// </summary>
	public enum FetchUnit
	{
		PER_DATAMODULE	= 380,
		PER_DATASET		= 383
	}
}
