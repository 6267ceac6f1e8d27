namespace oz.framework.cp.message
{
	/// <summary>
	/// Placeholder object that FrameworkRequestTransaction creates before it loads the ODI. It
	/// holds no state.
	/// </summary>
	internal sealed class DummyClass
	{
		internal DummyClass()
		{
		}
	}
}
