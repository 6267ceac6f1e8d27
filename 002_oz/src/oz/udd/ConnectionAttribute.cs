using System;

namespace oz.udd
{
	/// <summary>
	/// [ConnectionAttribute] Attribute is a configuration item.
	/// Applicable to the following method or property
	/// <code>
	/// public IDbConnection GetConnection()
	///	{
	///	}
	///
	///public void SetConnection(IDbConnection con)
	///	{
	///	}
	///	
	/// [Connection]
	///public IDbConnection Conn
	///	{
	///	}
	///</code>
	/// </summary>
	[AttributeUsage(AttributeTargets.Method|AttributeTargets.Property,AllowMultiple=false)]
	public sealed class ConnectionAttribute : Attribute
	{
		/// <summary>
		/// Create an attribute instance object.
		/// </summary>
		public ConnectionAttribute()
		{
		}
	}
}
