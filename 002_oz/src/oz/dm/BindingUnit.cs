namespace oz.dm
{
	/// <summary>
	/// Target of a bind, used as bit flags (Application and Report are tested with &amp;).
	/// </summary>
	[System.Flags]
	public enum BindingUnit
	{
		Application	= 1,
		Report		= 2,
		All			= Application | Report
	}
}
