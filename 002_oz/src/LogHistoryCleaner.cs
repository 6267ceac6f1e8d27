using System;
using System.IO;
using System.Threading;

using oz.util;

/// <summary>
/// 로깅 e.g - daily rolling at 02:34 
///  -> setting: 02:34 01 (마지막 파일은 제외, 보관기간[days]=MaxHistory+1)
/// </summary>
internal class LogHistoryCleaner {
    private int historyDays;	// maximum backup index
    private string logFilePath;

	public LogHistoryCleaner(string fileFullPath, int maxHistory) {
		logFilePath = fileFullPath;
		historyDays = maxHistory;
	}
	
	public void Run() { 
        Thread.Sleep(100);  // make sure log rolling occurs first 
		
		// Keeps files one day longer than maxHistory: with 7, anything not written for 8 days is
		// deleted.
		RecursiveDeleteFilesOlderThanNDays(historyDays + 1, logFilePath);  // 현재 파일은 제외, 보관기간 + 1
	}
	
	/// <summary>
    /// Delete files in the directory of the given file that are older than N days.
	/// </summary>
	/// <param name="days">A maximum number of days a file can go without being modified</param>
    /// <param name="fileFullPath">The current log file, whose directory is checked</param>
    public void RecursiveDeleteFilesOlderThanNDays(int days, string fileFullPath)
    {
        long curTimeInMils = OZSystem.CurrentTimeInMillis;

		long _expireTime = curTimeInMils - ( days * 24 * 60 * 60 * 1000L);

		FileInfo _fileInfo = new FileInfo(fileFullPath);
		DirectoryInfo _dirInfo = _fileInfo.Directory;

		// Every file in the directory is a candidate, not only this log's backups. Only the
		// current log and names ending in monitor.log are skipped.
		FileInfo[] _fileInfoWitdPattern = _dirInfo.GetFiles();
		
		foreach (FileInfo _fl in _fileInfoWitdPattern) 
        {
			if(fileFullPath.EndsWith(_fl.Name))
				continue; // do not delete this file.

			if(_fl.Name.EndsWith("monitor.log")) 
				continue;  // do not delete monitor.log
  
			long _fileLMillisec = OZSystem.CalculateTimeInMillis(_fl.LastWriteTime); // 수정 시간 기준

			if(_fileLMillisec < _expireTime)
				_fl.Delete();
		}
    }

}
