/*
 * Builds one-string error messages that put a numeric error code before a text, plus optional
 * context such as a name, component, set or query. Each overload without an OZErrorCode passes its
 * arguments unchanged to the matching coded overload with OZErrorCode.UNDEFINED, so all output
 * shares one bracketed layout.
 */
using System;
using System.Text;

using oz.framework.errorcode;

public sealed class zikZ
{
    #region Message Creater

    public static string CreateMessage(OZErrorCode errorCode, string msg, string odiName, string setName, string query)
    {
        // The output spans three lines joined by Environment.NewLine. For example, a code that
        // casts to 3 with msg "x", odiName "a", setName "s" and query "q" gives "[Error Code :3]
        // x", then "[ a Set Name : s]", then "[Query : q]". 512 is only the starting capacity, and
        // the builder grows past it.
        StringBuilder sb = new StringBuilder(512);
        // The cast writes the enum's number, not its member name.
        sb.Append("[Error Code :").Append((int)errorCode).Append("] ");
        sb.Append(msg).Append(Environment.NewLine);
        sb.Append("[ ").Append(odiName);
        sb.Append(" Set Name : ").Append(setName).Append("]");
        sb.Append(Environment.NewLine);
        sb.Append("[Query : ").Append(query).Append("]");
        return sb.ToString();
    }

    public static string CreateMessage(OZErrorCode errorCode, string odiName, string componentName, string msg)
    {
        // This is a single-line form. A null argument adds no text but leaves the brackets around
        // it.
        return new StringBuilder(128).Append("[Error Code :").Append((int)errorCode).Append("] [")
                                     .Append(odiName)
                                     .Append("] [Component Name : ").Append(componentName).Append("] ")
                                     .Append(msg).ToString();
    }

    public static string CreateMessage(OZErrorCode errorCode, string componentName, string msg)
    {
        return new StringBuilder(128).Append("[Error Code :").Append((int)errorCode)
                                     .Append("] [Component Name : ").Append(componentName).Append("] ")
                                     .Append(msg).ToString();
    }

    public static string CreateMessage(OZErrorCode errorCode, string msg)
    {
        return new StringBuilder(128).Append("[Error Code :").Append((int)errorCode)
                                     .Append("] ")
                                     .Append(msg).ToString();
    }

    public static string CreateMessage(string msg, string odiName, string setName, string query)
    {
        return CreateMessage(OZErrorCode.UNDEFINED, msg, odiName, setName, query);
    }

    public static string CreateMessage(string odiName, string componentName, string msg)
    {
        return CreateMessage(OZErrorCode.UNDEFINED, odiName, componentName, msg);
    }

    public static string CreateMessage(string componentName, string msg)
    {
        return CreateMessage(OZErrorCode.UNDEFINED, componentName, msg);
    }

    public static string CreateMessage(string msg)
    {
        return CreateMessage(OZErrorCode.UNDEFINED, msg);
    }

    #endregion
}
