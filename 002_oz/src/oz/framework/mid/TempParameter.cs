/*
 * Mutable holder for a parameter's name, DataType and value. Set overwrites all three at once, so
 * one instance can be reused for another parameter.
 */
using System;

using oz.framework.db;

namespace oz.framework.mid
{
	/// <summary>
	/// Summary description for tempParameter.
	/// </summary>
	internal class TempParameter
	{
		public string Name
			{ get { return name; } set { name = value; } }
		public DataType Type
			{ get { return type; } set { type = value ;} }

		public object Value
			{ get { return value; } set { this.value = value; } }
		
		public TempParameter(string name, DataType type, object val)
		{
			this.name = name; this.type = type; this.value = val;
		}
		
		public void Set(string name, DataType type, object val)
		{
			this.name = name; this.type = type; this.value = val;
		}
		
		private string name;
		private DataType type;
		private object value;
	}
}
