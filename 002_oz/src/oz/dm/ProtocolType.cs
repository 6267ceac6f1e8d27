namespace oz.dm
{
	/// <summary>
	/// Record encoding of a data set; the name travels as text and is parsed back with Enum.Parse.
	/// </summary>
	public enum ProtocolType
	{
		ByteArraySet	= 0,
		UTFSet			= 1
	}
}
