/*
 * Holds one process-wide list of log writers, filled by SetConsoleOut, SetFileOut and
 * SetUserTypeOut. Every packet that passes the priority threshold is sent to each writer in the
 * order the writers were added.
 */
using System.Collections;
using System.Text;
using com.jaltalin.log4oz;
using oz.util;

/// <summary>
/// A Log을 관리하는 클래스.
/// </summary>
/// <remarks> Singleton Pattern 구현 </remarks>
internal class LogWriterManager {
    internal static LogWriterManager Instance { get { return instance; } }
    
    /// 실제 로그 Writer를 가지는 목록을 가지고 있다.
    private ArrayList writers = new ArrayList();
    /// <summary>
    /// Numeric LogLevel threshold; ForceLog drops packets whose priority value is lower than this.
    /// </summary>
    private int priorityLevel = 1;
		
	private string fileName; 
	private bool debugEnabled;

    public string Priority
    {
        set 
        {
			LogLevel _prioVal = (LogLevel)OZString.ParseEnum(value, LogLevel.DEBUG); 
			// Debug is reported as enabled only when the parsed level is exactly DEBUG.
			debugEnabled = (_prioVal == LogLevel.DEBUG);
			priorityLevel = (int)_prioVal; 
		}
    }

	private LogWriterManager() { 
	}
    
    public void ForceLog(OZLogPacket packet)
    {
		if (priorityLevel <= (int)packet.Priority) {
			foreach (ILogWriter _writer in writers) {
				_writer.WriteLog(packet);
			}
		}
	}

	// Console out 부분
	public void SetConsoleOut()
    {
		z3Z _writer = null;
        _writer = new z3Z();
        writers.Add(_writer);
	}


    // File out 부분
    public void SetFileOut(string filename, Encoding encoding, bool append, 
        int maxBkIdx, long maxSize, bool flush)
    {
        fileName = filename;
        RollingFileWriter _writer = new RollingFileWriter(filename, encoding, append, flush, zZeZ.xnCQ); 
        _writer.MaxBackupIndex = maxBkIdx; 
        _writer.MaxSize = maxSize;

        writers.Add(_writer);
    }

    public void SetFileOut(string filename, Encoding encoding, bool append, bool flush, string datePattern, int maxHistory)
    {
        // A positive maxHistory picks the writer that also deletes old files after each date roll;
        // otherwise a plain date-rolling writer is used.
        if (maxHistory > 0)
        {
            HistoryRollingFileWriter _writer = new HistoryRollingFileWriter(filename, encoding, append, flush, zZeZ.xoCQ, maxHistory);	// maxHistory is for other files, if greater than 0
		    // Set after construction because the setter computes the roll period and archives a
		    // file left over from an earlier period.
		    _writer.DatePattern = datePattern;
		    writers.Add(_writer);
        }
        else
        {
		    RollingFileWriter _writer = new RollingFileWriter(filename, encoding, append, flush, zZeZ.xoCQ);
		    _writer.DatePattern = datePattern;
		    writers.Add(_writer);
        }
    }

	public void SetUserTypeOut(string className, IStringDictionary props) {
		try
		{
			ILogWriter logger = (ILogWriter)zWjZ.AssemblyManager.Load(className);
			logger.SetProperties(props);

			writers.Add(logger);
		}
		catch (System.Exception ex)
		{
			throw ex;
		}
	}


    /// <summary>
    /// 이 메소드는 로깅 Writer들인 종료할 때 사용합니다.
    /// 현재 생성되어있는 Log Writer를 Release하고, 목록을 초기화합니다.
    /// </summary>
    public void Release()
    {
        foreach (ILogWriter _writer in writers)
        {
            _writer.Release();
        }
		// Clearing the list lets writers be configured again after a release.
		writers.Clear();
    }
    
	public bool IsDebugEnabled { get { return debugEnabled; } }
    
    private static LogWriterManager instance = new LogWriterManager();

}
