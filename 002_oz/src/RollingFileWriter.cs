/*
 * Writes formatted log packets to a single file and moves that file aside either at date
 * boundaries or when it passes a size limit, chosen once in the constructor. WriteLog calls
 * RollOverIfNeeded before each write. A date roll renames the file with a suffix built from its
 * creation time, and a size roll shifts numbered backups; both then reopen the file through
 * createStream. Old files are not deleted here apart from the highest size backup. Date rolling
 * stays idle until DatePattern is set, because nextCheck starts at DateTime.MaxValue.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;
using System.Runtime.CompilerServices;

using com.jaltalin.log4oz;
using oz.framework.errorcode;
using oz.util;

internal class RollingFileWriter : ILogWriter {
	/// <summary>
	/// computeCheckPeriod casts 0 to 5 onto these members, so they must stay ordered from the
	/// shortest period to the longest.
	/// </summary>
	protected enum RollPoint { 
		InvalidRollPoint = -1 
		, TopOfMinute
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

	/// <summary>
	/// Running count of characters written; it is reset on a size roll and reloaded from disk by
	/// MaxSize.
	/// </summary>
	private long currentFileSize;
	private bool formatText = true;
    public bool FormatText
    {
        set { formatText = value; }
    }

	private RollPoint rollPoint = RollPoint.InvalidRollPoint;
	private DateTime nextCheck = DateTime.MaxValue;
	private string datePattern;
    public string DatePattern
    {
        set
        {
            datePattern = value;
            // rollPoint must be set before RollOverExistingFile, which reads it to build weekly
            // names.
            rollPoint = computeCheckPeriod(datePattern);
            if (rollByDate)
                RollOverExistingFile();
            // Computed from the current time after any catch-up roll.
            nextCheck = calcNextCheckPoint(DateTime.Now, rollPoint);
        }
    }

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
        set { maxFileSize = value; InitCurrentFileSize(); }
    }

	public RollingFileWriter(string filename, Encoding encoding, bool append, bool flush, zZeZ rollingStyle) {
		this.rollingStyle = rollingStyle;

		switch(this.rollingStyle) {
			// xoCQ means date rolling only; xnCQ or any other value means size rolling only.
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
	/// Locks on the instance, so a roll cannot run while another thread is writing.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void WriteLog(OZLogPacket packet) {
		com.jaltalin.log4oz.OZLogPacket _notifyPacket;
		try { 
			RollOverIfNeeded(); 
		}	catch (Exception e) {
			// A failed roll reopens the file in the configured append mode and records a FATAL
			// notice before the packet itself.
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
		// Counted in characters of the formatted text, plus the stack trace when one is present.
		currentFileSize += _msg.Length;

		if(packet.ContainsException)
		{
			string _stackTrace = packet.StackTrace;
			writer.WriteLine(_stackTrace);
			currentFileSize += _stackTrace.Length;
		}

		// Otherwise output waits in the 8192-byte buffer.
		if(immediateFlush) writer.Flush();  
	}

	private void RollOverBySize()
	{
		CloseWriter();

        currentFileSize = 0;
		// Example with maxBackupIndex 2: .2 is deleted, .1 moves to .2, and the live file moves to
		// .1. With 0, the live file is simply reopened with FileMode.Create and its content is
		// dropped.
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
			// Creation time is set only for a new or truncated file, since date rolling names
			// archives from it.
			bool _createSetTime = (!File.Exists(fileName)) || (!append);
            
			Stream _streamOut = null; 
			try
			{
				_streamOut = new FileStream(fileName, append ? FileMode.Append :  FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
			}
			catch(Exception) // Now we have multiple clients, so create stream may fail at inialize 
			{
                // On a bare server, a failed truncating open is retried once in append mode, and
                // the old creation time is kept.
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
			throw new LogManagerException(OZErrorCode.MNGR_LOG_GENERAL_READ_CONF_FILE, "LogManager", _msg, e);
		}
	}

    private void InitCurrentFileSize()
    {
		if(File.Exists(fileName)) currentFileSize = (new FileInfo(fileName)).Length;  
	}



    private void CloseWriter()
    {
		// An IOException on flush or close is ignored so that rolling can continue.
		if (writer != null) {
			try {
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
				// Because nextCheck is advanced first, a roll that throws is not retried until the
				// next boundary.
				nextCheck = calcNextCheckPoint(_now, rollPoint);
				RollOverByDate();
			}
		}

		if(rollBySize) {
            // Zero disables the size check; the roll happens on the write after the limit is
            // passed.
            if (0 != maxFileSize && currentFileSize > maxFileSize)
                RollOverBySize();
		}
	}

	protected void rollFile(string fromFile, string toFile) { 
		if (File.Exists(fromFile)) {
			File.Delete(toFile);
			File.Move(fromFile, toFile);  
		}
	}

	protected void rollFile(string fromFile, string toFile, DateTime rollOverDatetime) {
		if (File.Exists(fromFile)) {
			// Delete the toFile if it exists
			File.Delete(toFile);
			File.Move(fromFile, toFile);  
			// Restores the last write time captured before the final flush onto the archived file.
			File.SetLastWriteTime(toFile, rollOverDatetime); 
		}
	}
 

	protected void RollOverByDate() {
		if(OZString.IsNullOrEmpty(datePattern)) return; 
        // Captured before CloseWriter flushes, then applied to the archived copy.
        DateTime _rollOverDatetime = File.GetLastWriteTime(fileName); 
		
		CloseWriter();
		DateTime _st = File.GetCreationTime(fileName);
		// The suffix comes from the creation time, so app.log becomes app.log-<creation time in
		// datePattern>; an existing file with that name is replaced.
		string _datedFileName = _st.ToString(datePattern, dateFormatInfo);

		if (RollPoint.TopOfWeek == rollPoint) {
			int _nw = getWeekOfYear(_st);
			// Replaces the literal ww with the culture's two-digit week number, so 5 becomes 05.
			OZString.Replace(ref _datedFileName, WeekPattern, string.Format("{0:00}", getWeekOfYear(_st)));
		}

		rollFile(fileName, fileName + "-" + _datedFileName, _rollOverDatetime);
		createStream(false);
	}

	private int getWeekOfYear(DateTime dt) {
		// Week numbers follow the current culture's calendar rules, while date text uses invariant
		// formatting.
		CultureInfo _ci = CultureInfo.CurrentCulture;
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

        // If the creation time and now format differently, the file holds an earlier period.
        if (!string.Equals(datedFileName, _now))
        {
			RollOverByDate();
			return;
		} 

		if (RollPoint.TopOfWeek == rollPoint) {
			int _nw = getWeekOfYear(_st);
			// Weekly names may match across weeks, so the week numbers decide.
			if (_nw < getWeekOfYear(DateTime.Now)) {
				RollOverByDate(); 
			}
		}
	}


	// This method computes the roll over period by looping over the
	// periods, starting with the shortest, and stopping when the r0
	// file name changes.
	private RollPoint computeCheckPeriod(string datePattern) {
		// A null pattern throws here; a pattern containing ww is treated as weekly without
		// probing.
		if(datePattern.IndexOf(WeekPattern)>= 0) return RollPoint.TopOfWeek ;

		DateTime _basis = OZSystem.DATE_BASIS;
		string _r0 = _basis.ToString(datePattern, dateFormatInfo);
		
		// Returns the shortest period whose next boundary after DATE_BASIS formats differently
		// from DATE_BASIS itself, or InvalidRollPoint if none does.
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
				// Example: 09:15 gives 12:00 the same day, and 14:40 gives midnight the next day.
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
				// Sunday is 0, so this always lands on the following Sunday at midnight, a full
				// week ahead when the day is already Sunday.
				_r0 = _r0.AddDays(7 - (int)_r0.DayOfWeek); 
				
				// A boundary that crosses into a new year is pulled back to January 1.
				if (_yr != _r0.Year)
					_r0 = _r0.AddDays(-(_r0.Day - 1));

				break;

			case RollPoint.TopOfMonth :
				_r0 = _r0.AddMilliseconds(-_r0.Millisecond);
				_r0 = _r0.AddSeconds(-_r0.Second);
				_r0 = _r0.AddMinutes(-_r0.Minute);
				_r0 = _r0.AddHours(-_r0.Hour);
				// Moves to the 1st, then one month on, so both the 31st and the 1st give the 1st
				// of the next month.
				_r0 = _r0.AddDays(1 - _r0.Day);
				_r0 = _r0.AddMonths(1);

				break;
		}			
		// InvalidRollPoint matches no case, so the input is returned unchanged.
		return _r0;
	}
}
