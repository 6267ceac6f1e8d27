using System;

/// <summary>
/// Errors of the built-in HSQL provider classes for features they do not support.
/// </summary>
internal static class HsqlErrors
{
	internal enum ReasonJdbc
	{
		NamedParameter
	}

	internal static Exception Error(ReasonJdbc reason)
	{
		switch (reason)
		{
			case ReasonJdbc.NamedParameter:
				return new NotSupportedException("VALNOLIN HSQL does not support named parameter");
			default:
				return new NotSupportedException(reason.ToString());
		}
	}
}
