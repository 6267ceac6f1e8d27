namespace oz.dm
{
	/// <summary>
	/// Fetch mode of a data module: all sets bound before sending, or sent while binding.
	/// </summary>
	public enum BindingType
	{
		Batch		= 0,
		Concurrent	= 1
	}
}
