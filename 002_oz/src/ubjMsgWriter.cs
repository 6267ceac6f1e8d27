using System;
using System.Text;

/// <summary>
/// Text body of a reply message, built character by character (used to quote JSON strings).
/// </summary>
internal class ubjMsgWriter
{
    private readonly StringBuilder body = new StringBuilder();

    internal void writeChar(char ch)
    {
        body.Append(ch);
    }

    internal void write(String text)
    {
        body.Append(text);
    }

    /// <summary>
    /// Everything written so far.
    /// </summary>
    internal String bodyData()
    {
        return body.ToString();
    }
}
