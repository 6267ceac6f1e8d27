using System;

namespace oz.udl
{
	/// <summary>
	/// Attribute that indicates Trace method for OZ UDL(User Defined Logger)
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public sealed class OZUDLTraceAttribute : System.Attribute
	{
	}
}
