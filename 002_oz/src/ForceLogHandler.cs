/*
 * A singleton OZLog whose only writing entry points are ForceLog and the one-argument Info; every
 * other level method does nothing and IsDebugEnabled reports false. Callers first set the file
 * target through SetFileOut or SetDailyFileOut, and may add a user writer through SetUserTypeOut.
 * ForceLog then sends each packet to the file writer and, when one is set, to the user writer.
 * Release calls Release on both writers in that same order.
 */
using System;
using oz.framework.log;
using oz.util;
using com.jaltalin.log4oz;
using System.Text;
using z7Z = RollingFileWriter;
using z4Z = HistoryRollingFileWriter;

internal class ForceLogHandler : OZLog
{
    /// <summary>
    /// Built eagerly through the private constructor, so Instance returns this one object and every
    /// configuration call changes state that all callers share.
    /// </summary>
    private static readonly ForceLogHandler instance = new ForceLogHandler();

    internal static ForceLogHandler Instance
    {
        get
        {
            return instance;
        }
    }

    // private property
    private ILogWriter fileWriter;
    /// <summary>
    /// This is an optional second target that stays null unless SetUserTypeOut succeeded, and
    /// ForceLog and Release test it for null before using it.
    /// </summary>
    private ILogWriter userWriter;

    private ForceLogHandler()
    {
    }

    public void ForceLog(OZLogPacket packet)
    {
        // fileWriter has no default, so SetFileOut or SetDailyFileOut must run before this; a
        // later call to either one replaces the earlier writer.
        fileWriter.WriteLog(packet);
        if (null != userWriter)
            userWriter.WriteLog(packet);
    }

    public void SetFileOut(string fileName,
        Encoding encoding, bool append,
        int maxBkIdx, long maxSize, bool flush)
    {
        // Size-based rolling: MaxBackupIndex and MaxSize are set after construction, and
        // FormatText is turned off here as in both daily variants.
        z7Z believableFile = new z7Z(fileName, encoding, append, flush, zZeZ.xnCQ);
        believableFile.MaxBackupIndex = maxBkIdx;
        believableFile.MaxSize = maxSize;
        believableFile.FormatText = false;
        fileWriter = believableFile;
    }

    public void SetDailyFileOut(string fileName,
        Encoding encoding, bool append, string datePattern,
        bool flush, int maxHistory)
    {
        // A positive maxHistory selects z4Z, which takes the count in its constructor, while zero
        // or a negative value falls back to z7Z with only the date pattern set; for example, 7
        // uses z4Z and 0 uses z7Z.
        if (maxHistory > 0)
        {
            z4Z dailyHistoryFile = new z4Z(fileName, encoding, append, flush, zZeZ.xoCQ, maxHistory);
            dailyHistoryFile.DatePattern = datePattern;
            dailyHistoryFile.FormatText = false;
            fileWriter = dailyHistoryFile;
        }
        else
        {
            z7Z dailyFile = new z7Z(fileName, encoding, append, flush, zZeZ.xoCQ);
            dailyFile.DatePattern = datePattern;
            dailyFile.FormatText = false;
            fileWriter = dailyFile;
        }
    }

    public void SetUserTypeOut(string className, IStringDictionary props)
    {
        try
        {
            // If loading the class or SetProperties throws, userWriter goes back to null so
            // ForceLog keeps writing to the file alone, and the exception still reaches the
            // caller.
            userWriter = (ILogWriter)zWjZ.AssemblyManager.Load(className);
            userWriter.SetProperties(props);
        }
        catch (Exception e)
        {
            userWriter = null;
            throw e;
        }
    }

    public void Release()
    {
        fileWriter.Release();
        if (userWriter != null) userWriter.Release();
    }

    public void Info(string msg)
    {
        // Both category fields are empty strings here, unlike packets built by named loggers, and
        // this is the only level method in the class that produces output.
        OZLogPacket packet = new OZLogPacket(string.Empty, string.Empty, LogLevel.INFO, msg, null);
        ForceLog(packet);
    }

    // Disables other logging systems.
    public void Debug(string msg)
    {
        // nop
    }
    public void Debug(string msg, Exception e)
    {
        // nop
    }
    public void Warn(string msg)
    {
        // nop
    }
    public void Warn(string msg, Exception e)
    {
        // nop
    }
    public void Error(string msg)
    {
        // nop
    }
    public void Error(string msg, Exception e)
    {
        // nop
    }
    public void Info(string msg, Exception e)
    {
        // nop
    }

    public void Fatal(string msg)
    {
        // nop
    }
    public void Fatal(string msg, Exception e)
    {
        // nop
    }
    public void Debug(string componentName, string msg)
    {
        // nop
    }
    public void Warn(string componentName, string msg)
    {
        // nop
    }
    public void Error(string componentName, string msg)
    {
        // nop
    }
    public void Info(string componentName, string msg)
    {
        // nop
    }
    public void Fatal(string componentName, string msg)
    {
        // nop
    }
    public void Debug(string componentName, string msg, Exception e)
    {
        // nop
    }

    public void Warn(string componentName, string msg, Exception e)
    {
        // nop
    }

    public void Error(string componentName, string msg, Exception e)
    {
        // nop
    }

    public void Info(string componentName, string msg, Exception e)
    {
        // nop
    }

    public void Fatal(string componentName, string msg, Exception e)
    {
        // nop
    }

    /// <summary>
    /// Always false, matching every Debug overload in this class, all of which do nothing.
    /// </summary>
    public bool IsDebugEnabled
    {
        get { return false; }
    }
}
