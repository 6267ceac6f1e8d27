/*
 * Immutable boolean wrapper with shared TRUE and FALSE instances; valueOf returns one of them,
 * while the constructors create new objects. equals compares by value, so a new Boolean(true)
 * equals TRUE. Parsing uses Convert.ToBoolean, which accepts "true" or "false" in any case,
 * returns false for a null string and throws FormatException for other text.
 */
using System;
namespace oz.util.json.java.lang
{
	public class Boolean
	{
		public static Boolean TRUE = new Boolean(true);

		public static Boolean FALSE = new Boolean(false);

		private bool value;

		public Boolean(bool value)
		{
			this.value = value;
		}

		public Boolean(string s) : this(System.Convert.ToBoolean(s))
		{
		}

		public bool booleanValue()
		{
			return value;
		}

		public static Boolean valueOf(string s)
		{
			return (System.Convert.ToBoolean(s)) ? TRUE : FALSE;
		}

		public string toString()
		{
			return (value == true) ? "true" : "false";
		}

		public int hashCode()
		{
			return (value == true) ? 1231 : 1237;
		}

		public bool equals(object obj)
		{
			return (obj is Boolean) && (value == ((Boolean)obj).booleanValue());
		}
	}
}
