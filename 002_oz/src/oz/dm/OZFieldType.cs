namespace oz.dm
{
	/// <summary>
	/// Kind of a field: read from the source, or computed by a script. Written as an int.
	/// </summary>
	public enum OZFieldType
	{
		DATA		= 0,
		CALCULEATED	= 1
	}
}
