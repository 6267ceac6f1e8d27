using System;

/// <summary>
/// Error reading the value of a data set field (for example a value that does not fit the
/// field's type). The script nodes turn it into a script error at their own position.
/// </summary>
internal class OZFieldException : Exception
{
	public OZFieldException()
	{
	}

	public OZFieldException(string _message) : base(_message)
	{
	}

	public OZFieldException(string _message, Exception _inner) : base(_message, _inner)
	{
	}
}
