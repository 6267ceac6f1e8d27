using System;

namespace oz.udd
{
	/// <summary>
	/// This attribute indicates the class is a delegate object of SAP
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public sealed class SAPDelegateAttribute : Attribute
	{
		/// <summary>
		/// contructor of SAPDelegateAttribute class.
		/// </summary>
		public SAPDelegateAttribute()
		{
		}
	}

	/// <summary>
	/// This attribute indicates the class is a delegate object of database
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public sealed class RDBDelegateAttribute : Attribute
	{
		/// <summary>
		/// Constructor of RDBDelegateAttribute class.
		/// </summary>
		public RDBDelegateAttribute()
		{
		}
	}
}
