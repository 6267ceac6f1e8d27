namespace oz.dm.meta
{
	/// <summary>
	/// A component whose behaviour depends on the component it is nested in (its Parent).
	/// </summary>
	internal interface IOZComponentWithParent
	{
	}
}
