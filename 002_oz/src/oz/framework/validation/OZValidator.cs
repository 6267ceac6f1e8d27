using System;
using System.Reflection;

namespace oz.framework.validation
{
	/// <summary>
	/// Value checks for arguments that arrive from scripts.
	/// </summary>
	internal static class OZValidator
	{
		/// <summary>
		/// True for null, DBNull and an omitted optional argument (Missing), which a script call
		/// passes for a parameter it leaves out.
		/// </summary>
		internal static bool IsNull(object _value)
		{
			return _value == null || _value is DBNull || _value is Missing;
		}
	}
}
