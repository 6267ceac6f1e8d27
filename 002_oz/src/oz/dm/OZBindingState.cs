namespace oz.dm
{
	/// <summary>
	/// Bind state of a data set.
	/// </summary>
	public enum OZBindingState
	{
		UNBIND		= 0,
		BINDING		= 1,
		BOUND		= 2,
		NOT_BOUND	= 3,
		EMPTY		= 4
	}
}
