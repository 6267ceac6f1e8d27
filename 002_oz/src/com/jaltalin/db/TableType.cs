namespace com.jaltalin.db
{
	/// <summary>
	/// Kind of a catalog object listed by the vendor handlers. Parsed from its name, sent as int.
	/// </summary>
	public enum TableType
	{
		TABLE = 0,
		VIEW = 1,
		SYNONYM = 2,
		SYSTEM_TABLE = 3,
		OZ_TABLE = 4,
		OZ_VIEW = 5,
	}
}
