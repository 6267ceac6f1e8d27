using System;

namespace oz.udl
{
	/// <summary>
	/// Attribute that indicates DB alias for OZ UDL(User Defined Logger)
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class OZUDLDbAliasAttribute : System.Attribute
	{
	}
}
