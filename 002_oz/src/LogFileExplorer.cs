/*
 * Serves a log file and its rolled siblings, meaning every file in the same directory whose name
 * starts with the main file's name. Callers can list those names, pull the text added since a
 * saved position, copy the whole main file, or fetch a gzip copy of one named file. GetRecentLog
 * treats a time and offset pair owned by the caller as a cursor and moves it forward in place.
 * Callers therefore start with time -1 and pass back whatever values it hands them.
 */
using System;
using oz.util;
using System.IO;
using System.Collections;
using oz.framework.log;
using zWeZ = OZFileTimeComparer;
using zLjZ = LogManagerException;
using zskZ = IOUtil;
using ICSharpCode.SharpZipLib.GZip;

public class LogFileExplorer
{
	/// <summary>
	/// Path of the main log. The directory search matches on its file name as a prefix, so
	/// monitor.log also picks up monitor.log.1.
	/// </summary>
	private string m_mainFilePath;
	private OZLog m_log = OZLogManager.GetLogger("LogFileExplorer");

	public LogFileExplorer(string mainFilePath)
	{
		m_mainFilePath = mainFilePath;
	}

	/// <summary>
	/// Passing 0 keeps every matching file, since no write time in milliseconds is below it. Names
	/// come out in the comparer's order.
	/// </summary>
	public string[] GetLogFileList()
	{
		FileInfo[] files = getLogFiles(0);
		string[] names = new string[files.Length];
		for (int i = files.Length - 1; i >= 0; i--)
		{
			names[i] = files[i].Name;
		}

		return names;
	}

	private static IComparer m_comparer = new zWeZ();

	/// <summary>
	/// time is in the milliseconds that OZSystem.CalculateTimeInMillis yields. Files last written
	/// before it are dropped and the rest are sorted by m_comparer, so the reverse loop order does
	/// not matter.
	/// </summary>
	private FileInfo[] getLogFiles(long time)
	{
		FileInfo mainFile = new FileInfo(m_mainFilePath);
		FileInfo[] allFiles = mainFile.Directory.GetFiles(mainFile.Name + "*");
		ArrayList list = new ArrayList();
		for (int i = allFiles.Length - 1; i >= 0; i--)
		{
			long lastWrite = OZSystem.CalculateTimeInMillis(allFiles[i].LastWriteTime);
			if (time <= lastWrite)
			{
				list.Add(allFiles[i]);
			}
		}

		FileInfo[] ret = OZCollection.ToFileInfoArray(list);

		Array.Sort(ret, m_comparer);

		return ret;
	}

	/// <summary>
	/// Example: with time -1 and a 5000-byte main file, the caller gets a marker line, the file's
	/// write time and offset 5000. On the next call every file written at or after that time is
	/// read, the first from byte 5000 and the rest from 0. The cursor then holds the last file's
	/// write time and length.
	/// </summary>
	public MemoryStream GetRecentLog(ref long time, ref int offset)
	{
		FileInfo mainFile = new FileInfo(m_mainFilePath);

		if (-1 == time)
		{
			time = OZSystem.CalculateTimeInMillis(mainFile.LastWriteTime);
			offset = (int)mainFile.Length;
			byte[] bytes = OZString.ToByteArray("Start real time log request" + Environment.NewLine);

			// Read-only stream over the marker bytes; the last argument leaves its buffer exposed
			// through GetBuffer.
			return new MemoryStream(bytes, 0, bytes.Length, false, true);
		}
		else
		{
			FileInfo[] files = getLogFiles(time);

			MemoryStream ms = new MemoryStream();
			int beginPos = offset;
			for (int i = 0; i < files.Length; i++)
			{
				FileStream fs = OZFile.OpenFile(files[i].FullName);

				time = OZSystem.CalculateTimeInMillis(files[i].LastWriteTime);
				offset = (int)files[i].Length;

				try
				{
					// beginPos holds the caller's offset only for the first file and is reset to 0
					// below for each later one.
					fs.Seek(beginPos, SeekOrigin.Begin);

					zskZ.Transfer(fs, ms);
				}
				catch (Exception e)
				{
					string m = "Failed to get recent log.";
					m_log.Error(m, e);
					// Any read failure surfaces as zLjZ with the no-logfile code; the original
					// exception reaches only the log.
					throw new zLjZ(oz.framework.errorcode.OZErrorCode.MNGR_LOG_GENERAL_NO_LOGFILE, string.Empty, m);
				}
				finally
				{
					zskZ.Finalize(fs);
				}

				beginPos = 0;
			}

			return ms;
		}
	}

	public MemoryStream GetMainLogFile()
	{
		using (Stream input = OZFile.OpenFile(m_mainFilePath))
		{
			MemoryStream output = new MemoryStream();
			zskZ.Transfer(input, output);
			// Rewound so the caller reads from the start.
			output.Position = 0;
			return output;
		}
	}

	public MemoryStream GetLogFile(string fileName)
	{
		FileInfo mainFile = new FileInfo(m_mainFilePath);
		string filePath = OZString.MakeFilePath(mainFile.Directory.FullName, fileName);
		FileInfo file = new FileInfo(filePath);
		// fileName is resolved inside the main file's directory and refused unless it stays there
		// and exists, which keeps names such as ..\x out.
		if (isInDirectory(mainFile.Directory, file) && file.Exists)
		{
			FileStream input = OZFile.OpenFile(filePath);
			MemoryStream output = new MemoryStream();
			try
			{
				GZipOutputStream compressor = new GZipOutputStream(output);
				zskZ.Transfer(input, compressor);
				// Finish writes the gzip trailer without closing the memory stream, so output is
				// still usable afterwards.
				compressor.Finish();
			}
			catch (Exception e)
			{
				string m = "Failed to get log file.";
				m_log.Error(m, e);
				throw new zLjZ(oz.framework.errorcode.OZErrorCode.MNGR_LOG_GENERAL_NO_LOGFILE, string.Empty, m);
			}
			finally
			{
				zskZ.Finalize(input);
			}

			return output;
		}
		throw new zLjZ("Specified file does not exist; " + fileName);
	}

	private static bool isInDirectory(DirectoryInfo dir, FileInfo file)
	{
		// The trailing separator stops a sibling such as C:\logs2 from matching C:\logs. FullName
		// already has .. resolved, and the compare ignores case.
		string baseDir = dir.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		return file.FullName.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
	}

}
