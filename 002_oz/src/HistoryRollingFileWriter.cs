/*
 * Writes formatted log packets to one file and moves that file aside either when a date period
 * ends or when it grows past a size limit, depending on the roll style passed to the constructor.
 * Each WriteLog call first runs RollOverIfNeeded. A date roll renames the file with a suffix built
 * from its creation time, and a size roll shifts numbered backups. Either kind then reopens a
 * fresh stream through createStream. After every date roll a LogHistoryCleaner runs on a new
 * thread to delete old files from the same directory. Date rolling stays idle until DatePattern is
 * set, because nextCheck starts at DateTime.MaxValue.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;

using com.jaltalin.log4oz;
using oz.framework.errorcode;
using oz.util;

internal class HistoryRollingFileWriter : ILogWriter {
	/// <summary>
	/// computeCheckPeriod casts the loop index 0 to 5 onto these members, so they must stay ordered
	/// from the shortest period to the longest.
	/// </summary>
	protected enum RollPoint {
		InvalidRollPoint = -1 ,
		TopOfMinute
		, TopOfHour
		, HalfDay
		, TopOfDay
		, TopOfWeek
		, TopOfMonth
	}

	private const int BufferSize = 8192;
	private const string WeekPattern = "ww"; 

	private SimpleLogFormatter formatter; 
	private StreamWriter writer;

	private readonly string fileName;
	private readonly bool appendToFile;

	private int maxBackupIndex = 0;
	private long maxFileSize = 0;
	private bool immediateFlush = false;

	private int maxHistoryDays = 0;

	/// <summary>
	/// Characters written since the file was opened or last rolled; it is compared with maxFileSize
	/// only when rolling by size.
	/// </summary>
	private long currentFileSize; 
	
	private string datePattern;

	private bool formatText = true;
    public bool FormatText
    {
        set { formatText = value; }
    }


	private RollPoint rollPoint = RollPoint.InvalidRollPoint;
	/// <summary>
	/// DateTime.MaxValue means no date roll can fire until DatePattern is assigned.
	/// </summary>
	private DateTime nextCheck = DateTime.MaxValue;
    public string DatePattern
    {
        set
        {
            datePattern = value;
            // rollPoint is computed first because RollOverExistingFile and RollOverByDate read it
            // for the weekly case.
            rollPoint = computeCheckPeriod(datePattern);
            if (rollByDate)
                RollOverExistingFile();
            // The next boundary is taken from the current time, after any catch-up roll of a file
            // left over from an earlier period.
            nextCheck = calcNextCheckPoint(DateTime.Now, rollPoint);
        }
    }

    /// <summary>
    /// Date text in file names uses invariant formatting, while week numbers come from the current
    /// culture in getWeekOfYear.
    /// </summary>
    private DateTimeFormatInfo dateFormatInfo = DateTimeFormatInfo.InvariantInfo;


	private zZeZ rollingStyle;	// 로그파일 새로 생성하는 기준
	private Encoding fileEncoding;

	private bool rollByDate;
	private bool rollBySize;
    public int MaxBackupIndex
    {
        set { maxBackupIndex = value; }
    }

    public long MaxSize
    {
        // Reloads the size from disk, so an existing file opened for append counts toward the
        // limit.
        set { maxFileSize = value; InitCurrentFileSize(); }
    }

	public HistoryRollingFileWriter(string filename, Encoding encoding, bool append, bool flush, zZeZ rollingStyle, int maxHistory) {
		this.rollingStyle = rollingStyle;
		maxHistoryDays = maxHistory; 
		
		// zZeZ.xoCQ selects date rolling; xnCQ and any other value select size rolling, and the
		// two are never both on.
		switch(this.rollingStyle) {
			case zZeZ.xoCQ :
				rollByDate = true;
				rollBySize = false;
				break;
			case zZeZ.xnCQ :
			default :
				rollByDate = false;
				rollBySize = true;
				break;
		}		
				
		fileEncoding = encoding;
		fileName = filename;
		appendToFile = append;
		immediateFlush = flush;
		formatter = new SimpleLogFormatter();
		createStream(appendToFile);
		if (rollBySize) InitCurrentFileSize();
	}

	/// <summary>
	/// Synchronized locks on this instance, so writes from several threads cannot interleave with a
	/// roll.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void WriteLog(OZLogPacket packet) {
		com.jaltalin.log4oz.OZLogPacket _notifyPacket;
		try { 
			RollOverIfNeeded(); 
		}	catch (Exception e) {
			// When rolling fails, the stream is reopened with the configured append mode and a
			// FATAL notice is written ahead of the packet.
			createStream(appendToFile);	// stream이 깨진 경우 다시 만들다. (e.g. ZSvc -refresh 로 게이트웨이 정보 갱신하는 경우)
			_notifyPacket = new com.jaltalin.log4oz.OZLogPacket("LogFileWriter", "", LogLevel.FATAL,
				"Failed to roll over log file. It may caused by running multiple client at same time; " + e.Message, null);
			writer.Write(formatter.Format(_notifyPacket));	
		}
        string _msg;
        if (formatText)
		{
            _msg = formatter.Format(packet);
		}
        else
        {
            _msg = packet.Message;
        }
        writer.Write(_msg);
		// Size is counted in string characters; the newline that WriteLine adds after a stack
		// trace is not counted.
		currentFileSize += _msg.Length;

		if(packet.ContainsException)
		{
			string _stackTrace = packet.StackTrace;
			writer.WriteLine(_stackTrace);
			currentFileSize += _stackTrace.Length;
		}

		// Without immediateFlush, text stays in the 8192-byte buffer until the buffer fills or
		// CloseWriter flushes it.
		if(immediateFlush) writer.Flush();  
	}

	private void RollOverBySize()
	{
		CloseWriter();

        currentFileSize = 0;
		// Example with maxBackupIndex 3: .3 is deleted, .2 becomes .3, .1 becomes .2, and the live
		// file becomes .1. With 0, nothing is renamed and createStream(false) truncates the live
		// file.
		if(maxBackupIndex> 0) {
			string _roll0Downname = String.Concat(fileName, ".", maxBackupIndex);
			if(File.Exists(_roll0Downname)) File.Delete(_roll0Downname);

			for(int i = maxBackupIndex - 1; i >= 1; i--) 
			{
				rollFile(String.Concat(fileName, ".", i), String.Concat(fileName, '.', (i+1)));
			}
		
			rollFile(fileName, String.Concat(fileName, ".", 1));
		}
	
		createStream(false);
	}

	private void createStream(bool append) {
		try {
			// A creation time is stamped only on a new or truncated file, because RollOverByDate
			// names archives from the creation time.
			bool _createSetTime = (!File.Exists(fileName)) || (!append);
            
			Stream _streamOut = null; 
			try
			{
				_streamOut = new FileStream(fileName, append ? FileMode.Append :  FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
			}
			catch(Exception) // Now we have multiple clients, so create stream may fail at inialize 
			{
                // When a truncating open fails on a bare server, the file is opened for append
                // instead and its existing creation time is kept.
                if (OZSystem.IsBareServer && !append) // re-try once if bare server is starting.
				{
					_createSetTime = false;
					_streamOut = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
				}
            }
			writer = new StreamWriter(new BufferedStream(_streamOut, BufferSize), fileEncoding);
			if (_createSetTime) // set file creation time to start logging.
				File.SetCreationTime(fileName, DateTime.Now);
		}
		catch(Exception e) {
			string _msg = "Error occurred during creating log file stream. " + e.Message;
			// Any failure here, including one from the retry, reaches callers as a
			// LogManagerException.
			throw new LogManagerException(OZErrorCode.MNGR_LOG_GENERAL_READ_CONF_FILE, "LogManager", _msg, e);
		}
	}

    private void InitCurrentFileSize()
    {
		// A missing file leaves currentFileSize unchanged.
		if(File.Exists(fileName)) currentFileSize = (new FileInfo(fileName)).Length;  
	}



    private void CloseWriter()
    {
		if (writer != null) {
			try {
				// An IOException from flush or close is swallowed so that a roll can continue;
				// writer keeps its old reference until createStream replaces it.
				writer.Flush();
				writer.Close();
			}
			catch(IOException) {
			}
		}
	}


    public void SetProperties(IStringDictionary props)
    {
    }


	public void Release() { 
		CloseWriter();
	}


	private void RollOverIfNeeded() {
		if(rollByDate) {
			DateTime _now = DateTime.Now;
			if (_now >= nextCheck) {
				// nextCheck is advanced before rolling, so a roll that throws is not retried until
				// the next boundary.
				nextCheck = calcNextCheckPoint(_now, rollPoint);
				RollOverByDate();
			}
		}

		if(rollBySize) {
            // A zero maxFileSize turns size rolling off. The roll happens on the write after the
            // size first exceeds the limit, so a file can end somewhat over it.
            if (0 != maxFileSize && currentFileSize > maxFileSize)
                RollOverBySize();
		}
	}

    protected void rollFile(string fromFile, string toFile, DateTime rollOverDatetime)
    {
        if (File.Exists(fromFile))
        {
            // Delete the toFile if it exists
            File.Delete(toFile);
			File.Move(fromFile, toFile);  
            File.SetLastWriteTime(toFile, rollOverDatetime); 
        }
    }

    /// <summary>
    /// Rollover the file.
    /// From <param>fromFile</param> To <param>toFile</param>
    /// </summary>
    /// <param name="fromFile">path of the source file</param>
    /// <param name="toFile">path to move the file to</param>
    /// <remarks>
    /// <para>
    /// Any exceptions are propagated to the caller.
    /// </para>
    /// </remarks>
    protected void rollFile(string fromFile, string toFile) { 
        if (File.Exists(fromFile))
        { 
            File.Delete(toFile);
            File.Move(fromFile, toFile);
        }
    }

	protected void RollOverByDate() {
		if(OZString.IsNullOrEmpty(datePattern)) return; 
        // Read before CloseWriter flushes, then stamped onto the archived file by rollFile.
        DateTime _rollOverDatetime = File.GetLastWriteTime(fileName); 
		
		CloseWriter();
		DateTime _st = File.GetCreationTime(fileName);
		// The archive suffix comes from the file's creation time, which marks the start of the
		// period it holds; for example, app.log becomes app.log-<creation time formatted by
		// datePattern>.
		string _datedFileName = _st.ToString(datePattern, dateFormatInfo);

		if (RollPoint.TopOfWeek == rollPoint) {
			int _nw = getWeekOfYear(_st);
			// For weekly patterns the literal ww in the formatted name is replaced by a two-digit
			// week number, so week 7 gives 07.
			OZString.Replace(ref _datedFileName, WeekPattern, string.Format("{0:00}", getWeekOfYear(_st)));
		}

		rollFile(fileName, fileName + "-" + _datedFileName, _rollOverDatetime);
		createStream(false);
        
        // The cleaner starts only after the new stream is open. It sleeps briefly, then deletes
        // files in the log directory last written more than maxHistoryDays + 1 days ago. It skips
        // the live file and any name ending in monitor.log.
        LogHistoryCleaner _task = new LogHistoryCleaner(fileName, maxHistoryDays);
        Thread _thread = new Thread(_task.Run);
        _thread.Start(); 
	}


	private int getWeekOfYear(DateTime dt) {
		CultureInfo _ci = CultureInfo.CurrentCulture;
		// Uses the current culture's calendar, week rule and first weekday, so week numbers can
		// differ between machines.
		Calendar _cal = _ci.Calendar;
		CalendarWeekRule _rule = _ci.DateTimeFormat.CalendarWeekRule;
		DayOfWeek _firstDay = _ci.DateTimeFormat.FirstDayOfWeek;

		return _cal.GetWeekOfYear(dt, _rule, _firstDay); 
	}

    // Rolls the existing file over if it was created in an earlier period.
	private void RollOverExistingFile() {
        if(!File.Exists(fileName)) return; 
		DateTime _st = File.GetCreationTime(fileName); 
		string datedFileName = _st.ToString(datePattern, dateFormatInfo);
		string _now = DateTime.Now.ToString(datePattern, dateFormatInfo);

        // A file whose creation time formats differently from now belongs to an earlier period and
        // is archived at once.
        if (!string.Equals(datedFileName, _now))
        {
			RollOverByDate();
			return;
		} 

		// Weekly names can format alike across weeks, so the week numbers are compared as well.
		if (RollPoint.TopOfWeek == rollPoint) {
			int _nw = getWeekOfYear(_st);
			if (_nw < getWeekOfYear(DateTime.Now)) {
				RollOverByDate(); 
			}
		}
	}


	// This method computes the roll over period by looping over the
	// periods, starting with the shortest, and stopping when the r0
	// file name changes.
	private RollPoint computeCheckPeriod(string datePattern) {
		// Any pattern containing ww is treated as weekly without probing; a null pattern throws
		// here.
		if(datePattern.IndexOf(WeekPattern)>= 0) return RollPoint.TopOfWeek ;

		DateTime _basis = OZSystem.DATE_BASIS;
		string _r0 = _basis.ToString(datePattern, dateFormatInfo);
		
		// Probes TopOfMinute through TopOfMonth in order and returns the first period whose next
		// boundary after DATE_BASIS formats to a different name. If none does, InvalidRollPoint is
		// returned.
		for(int i = 0; i <= 5; i++) { 
			string _r1 = calcNextCheckPoint(OZSystem.DATE_BASIS, (RollPoint)i).ToString(datePattern, dateFormatInfo);

			if(_r0 != null && _r1 != null && !_r0.Equals(_r1)) return (RollPoint)i;
		}
		return RollPoint.InvalidRollPoint; 
	}


	protected DateTime calcNextCheckPoint(DateTime currentDateTime, RollPoint rollPoint) {
		DateTime _r0 = currentDateTime;
		switch(rollPoint) { 
			case RollPoint.TopOfMinute :
				// Each case first truncates to the start of the current unit, then adds one unit;
				// TopOfMinute turns 10:15:42.300 into 10:16:00.000.
				_r0 = _r0.AddMilliseconds(-_r0.Millisecond);
				_r0 = _r0.AddSeconds(-_r0.Second);
				_r0 = _r0.AddMinutes(1);
				break;

			case RollPoint.TopOfHour :
				_r0 = _r0.AddMilliseconds(-_r0.Millisecond);
				_r0 = _r0.AddSeconds(-_r0.Second);
				_r0 = _r0.AddMinutes(-_r0.Minute);
				_r0 = _r0.AddHours(1);
				break;

			case RollPoint.HalfDay :
				_r0 = _r0.AddMilliseconds(-_r0.Millisecond);
				_r0 = _r0.AddSeconds(-_r0.Second);
				_r0 = _r0.AddMinutes(-_r0.Minute);
				// HalfDay example: 09:15 becomes 12:00 the same day, and 14:40 becomes 00:00 the
				// next day.
				if(_r0.Hour < 12) {
					_r0 = _r0.AddHours(12 - _r0.Hour);
				}
				else {
					_r0 = _r0.AddHours(-_r0.Hour);
					_r0 = _r0.AddDays(1);
				}
				break;

			case RollPoint.TopOfDay :
				_r0 = _r0.AddMilliseconds(-_r0.Millisecond);
				_r0 = _r0.AddSeconds(-_r0.Second);
				_r0 = _r0.AddMinutes(-_r0.Minute);
				_r0 = _r0.AddHours(-_r0.Hour);
				_r0 = _r0.AddDays(1);
				break;
						
			case RollPoint.TopOfWeek :
				_r0 = _r0.AddMilliseconds(-_r0.Millisecond);
				_r0 = _r0.AddSeconds(-_r0.Second);
				_r0 = _r0.AddMinutes(-_r0.Minute);
				_r0 = _r0.AddHours(-_r0.Hour);
				
				int _yr = _r0.Year;
				// DayOfWeek counts Sunday as 0, so a Wednesday (3) moves 4 days and a Sunday moves
				// a full 7. The result always lands on the next Sunday at midnight.
				_r0 = _r0.AddDays(7 - (int)_r0.DayOfWeek); 
				
				// If that Sunday falls in the next year, the boundary is pulled back to January 1;
				// a Tuesday, December 29 gives Sunday, January 3, which then becomes January 1.
				if (_yr != _r0.Year)
					_r0 = _r0.AddDays(-(_r0.Day - 1));

				break;

			case RollPoint.TopOfMonth :
				_r0 = _r0.AddMilliseconds(-_r0.Millisecond);
				_r0 = _r0.AddSeconds(-_r0.Second);
				_r0 = _r0.AddMinutes(-_r0.Minute);
				_r0 = _r0.AddHours(-_r0.Hour);
				// Moves to day 1, then adds a month, so the 17th at 08:00 becomes 00:00 on the 1st
				// of the next month.
				_r0 = _r0.AddDays(1 - _r0.Day);
				_r0 = _r0.AddMonths(1);

				break;
		}			
		// For InvalidRollPoint no case matches, and the input time is returned unchanged.
		return _r0;
	}
}
