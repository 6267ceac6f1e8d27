using System;
using System.IO;

/// <summary>
/// Errors of the embedded row store, by numeric code.
/// </summary>
internal sealed class DataErrors
{
    internal const int UNSUPPORTED_TYPE = 19;

    private DataErrors()
    {
    }

    /// <summary>
    /// Builds the exception for code; detail names what failed (e.g. the column type).
    /// </summary>
    internal static Exception Error(int code, string detail)
    {
        string text = code == UNSUPPORTED_TYPE ? "Unsupported data type" : "Row store error";
        return new IOException(text + " (" + code + "): " + detail);
    }
}
