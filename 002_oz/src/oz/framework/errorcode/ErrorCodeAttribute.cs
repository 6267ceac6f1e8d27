/*
 * Attribute that tags a method with an OZErrorCode, readable through Code; a method can carry at
 * most one.
 */
using System;

namespace oz.framework.errorcode
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
	internal sealed class ErrorCodeAttribute : Attribute
	{
		private OZErrorCode	_code;

		/// <summary>
		/// Constructor method
		/// </summary>
		internal ErrorCodeAttribute(OZErrorCode code)
		{
			this._code	= code;
		}

		internal OZErrorCode	Code	{ get{ return _code; }}
	}
}
