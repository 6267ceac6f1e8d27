using System;

namespace oz.uds
{
	/// <summary>
	/// Marks the method that gets back the object the GetData method returned.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public sealed class ReleaseDataAttribute : Attribute
	{
	}
}
