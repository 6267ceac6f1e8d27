/*
 * An ApplicationException that carries one of the integer error-code constants below, 0 through 8,
 * together with an optional message.
 */
using System;

class OzzFileException : System.ApplicationException
{
	public const int UNKNOWN_ERROR = 0;

	public const int PASSWORD_INCORRECT = 1;

	public const int CORRUPT_FILE = 2;

	public const int FORM_EDITED = 3;

	public const int DATA_EDITED = 4;

	public const int MODI_EDITED = 5;

	public const int PARAMETER_EDITED = 6;

	public const int IO_ERROR = 7;

	public const int NOT_OZZ_FILE = 8;

	public int ErrorCode
	{
		get
		{
			return errorCode;
		}
	}

	/// <summary>
	/// Leaves errorCode at 0, which is UNKNOWN_ERROR.
	/// </summary>
	public OzzFileException()
	{
	}

	public OzzFileException(int errType)
	{
		errorCode = errType;
	}

	public OzzFileException(string msg)
	{
		message = msg;
	}

	public OzzFileException(string msg, int errType)
	{
		errorCode = errType;
		message = msg;
	}

	/// <summary>
	/// Returns only the msg passed to a constructor, so the overloads without msg leave it null.
	/// </summary>
	public override string Message
	{
		get
		{
			return message;
		}
	}

	private static readonly string[] errorMessages = new string[]
	{
		"UNKNOWN ERROR", "PASSWORD INCORECT", "CORUPT FILE", "FORM IS EDITED", "DATA IS EDITED", "MODI IS EDITED", "PARAMETER IS EDITED", "IO ERROR", "NOT OZZ FILE"
	};

	private int errorCode;

	private string message;
}
