using System;

namespace oz.script
{
	/// <summary>
	/// Base of the report-script checker's errors (ScriptLexicalException, ScriptParseException).
	/// </summary>
	internal class ScriptExceptionBase : Exception
	{
		public ScriptExceptionBase()
		{
		}

		public ScriptExceptionBase(string _message) : base(_message)
		{
		}

		public ScriptExceptionBase(string _message, Exception _inner) : base(_message, _inner)
		{
		}
	}
}
