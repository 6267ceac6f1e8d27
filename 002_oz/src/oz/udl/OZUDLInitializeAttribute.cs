using System;

namespace oz.udl
{
	/// <summary>
	/// Attribute that indicates Initializer for OZ UDL(User Defined Logger)
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public sealed class OZUDLInitializeAttribute : System.Attribute
	{
	}
}
