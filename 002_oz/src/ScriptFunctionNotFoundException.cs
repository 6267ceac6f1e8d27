using System;

/// <summary>
/// A script calls a function the script engine does not know (for example IsNull on a calculated
/// field whose expression failed).
/// </summary>
internal class ScriptFunctionNotFoundException : Exception
{
	public ScriptFunctionNotFoundException()
	{
	}

	public ScriptFunctionNotFoundException(string _message) : base(_message)
	{
	}

	public ScriptFunctionNotFoundException(string _message, Exception _inner) : base(_message, _inner)
	{
	}
}
