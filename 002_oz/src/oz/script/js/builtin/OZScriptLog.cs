using System;
using System.IO;
using oz.framework.log;

namespace oz.script.js.builtin
{
	/// <summary>
	/// Log functions of data-module scripts. OZScriptModule adds it as the unnamed global item, so
	/// scripts call Debug(msg), Info(msg), Warn(msg), Error(msg) and Log(msg) directly. Each line
	/// goes to the server log and, when set, to Writer (the designer's preview collects it).
	/// </summary>
	[JScriptMember]
	internal sealed class OZScriptLog
	{
		private readonly OZLog m_log;
		private TextWriter m_writer;

		internal OZScriptLog(OZLog _log)
		{
			m_log = _log;
		}

		internal TextWriter Writer
		{
			get { return m_writer; }
			set { m_writer = value; }
		}

		private void Write(string _level, string _msg)
		{
			TextWriter writer = m_writer;
			if (writer != null)
			{
				lock (writer)
				{
					writer.WriteLine("[" + _level + "] " + _msg);
				}
			}
		}

		[JScriptMethod("Debug")]
		internal void Debug(object msg)
		{
			string text = Convert.ToString(msg);
			if (m_log.IsDebugEnabled)
				m_log.Debug(text);
			Write("DEBUG", text);
		}

		[JScriptMethod("Info")]
		[JScriptMethod("Log")]
		internal void Info(object msg)
		{
			string text = Convert.ToString(msg);
			m_log.Info(text);
			Write("INFO", text);
		}

		[JScriptMethod("Warn")]
		internal void Warn(object msg)
		{
			string text = Convert.ToString(msg);
			m_log.Warn(text);
			Write("WARN", text);
		}

		[JScriptMethod("Error")]
		internal void Error(object msg)
		{
			string text = Convert.ToString(msg);
			m_log.Error(text);
			Write("ERROR", text);
		}
	}
}
