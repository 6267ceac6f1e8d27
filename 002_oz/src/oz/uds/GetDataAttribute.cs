using System;

namespace oz.uds
{
	/// <summary>
	/// Marks the method of a user data store that takes the command text and returns an
	/// IDataReader or a DataTable.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public sealed class GetDataAttribute : Attribute
	{
	}
}
