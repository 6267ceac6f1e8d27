/*
 * Category-named OZLog implementations that turn each call into an OZLogPacket and pass it to the
 * shared z9Z.Instance through ForceLog, leaving level filtering and output to that manager.
 * CategoryLog keeps only the last dotted segment of the category name, tags each packet with that
 * name plus "[C]", and drops calls whose exception is NoLoggable. Its explicit component overloads
 * put the component in angle brackets before the message and call the public methods. Because of
 * that, the virtual Error overrides in ErrorCollectingLog also catch component errors.
 * ErrorCollectingLog also copies error text into a buffer that TakeThreadError reads back.
 */
using System;
using oz.framework.log;
using com.jaltalin.log4oz;
using z9Z = LogWriterManager;

/// <summary>
/// 카테고리 이름으로 로그를 기록하는 OZLog객체
/// </summary>
internal class CategoryLog : OZLog
{
    private string category;

    public CategoryLog(string category)
    {
        // Keeps the text after the last dot: "a.b.Viewer" becomes "Viewer", a name with no dot is
        // kept whole, and a name ending in a dot leaves an empty category.
        int idx = category.LastIndexOf(".");
        if (idx < 0) this.category = category;
        else this.category = category.Substring(idx + 1);
    }

    public void Fatal(string message)
    {
        OZLogPacket logpacket = new OZLogPacket(this.category, this.category + "[C]", LogLevel.FATAL, message, null);
        z9Z.Instance.ForceLog(logpacket);
    }
    public void Fatal(string message, Exception ex)
    {
        // An exception of type NoLoggable suppresses the whole entry, while a null exception is
        // not NoLoggable and is logged like the message-only overload.
        if (ex is NoLoggable) return;
        OZLogPacket logpacket = new OZLogPacket(this.category, this.category + "[C]", LogLevel.FATAL, message, ex);
        z9Z.Instance.ForceLog(logpacket);
    }
    public virtual void Error(string message)
    {
        OZLogPacket logpacket = new OZLogPacket(this.category, this.category + "[C]", LogLevel.ERROR, message, null);
        z9Z.Instance.ForceLog(logpacket);
    }
    public virtual void Error(string message, Exception ex)
    {
        if (ex is NoLoggable) return;
        OZLogPacket logpacket = new OZLogPacket(this.category, this.category + "[C]", LogLevel.ERROR, message, ex);
        z9Z.Instance.ForceLog(logpacket);
    }
    public void Warn(string message)
    {
        OZLogPacket logpacket = new OZLogPacket(this.category, this.category + "[C]", LogLevel.WARN, message, null);
        z9Z.Instance.ForceLog(logpacket);
    }
    public void Warn(string message, Exception ex)
    {
        if (ex is NoLoggable) return;
        OZLogPacket logpacket = new OZLogPacket(this.category, this.category + "[C]", LogLevel.WARN, message, ex);
        z9Z.Instance.ForceLog(logpacket);
    }
    public void Info(string message)
    {
        OZLogPacket logpacket = new OZLogPacket(this.category, this.category + "[C]", LogLevel.INFO, message, null);
        z9Z.Instance.ForceLog(logpacket);
    }
    public void Info(string message, Exception ex)
    {
        if (ex is NoLoggable) return;
        OZLogPacket logpacket = new OZLogPacket(this.category, this.category + "[C]", LogLevel.INFO, message, ex);
        z9Z.Instance.ForceLog(logpacket);
    }
    public void Debug(string message)
    {
        OZLogPacket logpacket = new OZLogPacket(this.category, this.category + "[C]", LogLevel.DEBUG, message, null);
        z9Z.Instance.ForceLog(logpacket);
    }
    public void Debug(string message, Exception ex)
    {
        if (ex is NoLoggable) return;
        OZLogPacket logpacket = new OZLogPacket(this.category, this.category + "[C]", LogLevel.DEBUG, message, ex);
        z9Z.Instance.ForceLog(logpacket);
    }

    public bool IsDebugEnabled
    {
        get
        {
            // Handed to the manager because this class makes no level check of its own and
            // forwards Debug packets whatever the level.
            return z9Z.Instance.IsDebugEnabled;
        }
    }

    public void Release()
    {
        // Releases the shared manager rather than anything owned by this instance, which holds
        // only its category string.
        z9Z.Instance.Release();
    }

    void OZLog.Debug(string componentName, string msg)
    {
        // For example, component "Grid" with message "x" becomes "<Grid> x". Calling through the
        // public method lets a subclass override see component calls too.
        Debug("<" + componentName + "> " + msg);
    }

    void OZLog.Warn(string componentName, string msg)
    {
        Warn("<" + componentName + "> " + msg);
    }

    void OZLog.Error(string componentName, string msg)
    {
        Error("<" + componentName + "> " + msg);
    }

    void OZLog.Info(string componentName, string msg)
    {
        Info("<" + componentName + "> " + msg);
    }

    void OZLog.Fatal(string componentName, string msg)
    {
        Fatal("<" + componentName + "> " + msg);
    }

    void OZLog.Debug(string componentName, string msg, Exception e)
    {
        Debug("<" + componentName + "> " + msg, e);
    }

    void OZLog.Warn(string componentName, string msg, Exception e)
    {
        Warn("<" + componentName + "> " + msg, e);
    }

    void OZLog.Error(string componentName, string msg, Exception e)
    {
        Error("<" + componentName + "> " + msg, e);
    }

    void OZLog.Info(string componentName, string msg, Exception e)
    {
        Info("<" + componentName + "> " + msg, e);
    }

    void OZLog.Fatal(string componentName, string msg, Exception e)
    {
        Fatal("<" + componentName + "> " + msg, e);
    }
}

internal class ErrorCollectingLog : CategoryLog
{
    private System.Text.StringBuilder errorBuffer;

    public ErrorCollectingLog(string category) : base(category)
    {
        // Collects only Error text; Fatal, Warn, Info and Debug calls reach the manager but never
        // this buffer.
        errorBuffer = new System.Text.StringBuilder();
    }

    public override void Error(string message)
    {
        base.Error(message);
        // A null message is stored as empty text, and entries are appended with no separator
        // between them.
        errorBuffer.Append(message ?? "");
    }

    public override void Error(string message, Exception ex)
    {
        base.Error(message, ex);
        // This is buffered even when base.Error skipped the packet for a NoLoggable exception; for
        // example, Error("a") followed by Error("b", null) leaves "aViewer ERROR : b".
        errorBuffer.Append("Viewer ERROR : " + message);
        if (ex != null)
            errorBuffer.Append(ex.StackTrace);
    }

    /// <summary>
    /// Returns null for an empty buffer and otherwise its full text. The buffer is not cleared, so
    /// each call returns everything collected so far.
    /// </summary>
    public string TakeThreadError()
    {
        var val = errorBuffer.ToString();
        if (val.Equals(""))
            return null;
        return val;
    }
}
