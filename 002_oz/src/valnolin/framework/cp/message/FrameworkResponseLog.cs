/*
 * Reply to the log settings request. WriteInternal and ReadInternal pick the body by message code:
 * a string for GET_CONFIG, a stream copied through IOUtil for GET_FILE_APPENDER_FILE. Other codes,
 * CONFIGURE_STRING among them, have an empty body both ways, and no code is rejected here.
 */
using System;
using System.IO;

using oz.framework.cp.io;
using oz.framework.cp.message;
using zskZ = IOUtil;
using zseZ = OZMessage;

namespace valnolin.framework.cp.message
{
	/// <summary>
	/// Reply to FrameworkRequestLog: the settings text for GET_CONFIG, the log file for
	/// GET_FILE_APPENDER_FILE, nothing for CONFIGURE_STRING.
	/// </summary>
	internal sealed class FrameworkResponseLog : zseZ
	{
		private string m_configuration;
		internal string Configuration
		{
			get { return m_configuration; }
			set { m_configuration = value; }
		}

		private Stream m_logFile;
		internal Stream LogFile
		{
			get { return m_logFile; }
			set { m_logFile = value; }
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_CONFIG:
					@out.WriteString(m_configuration);
					break;
				case OZFrameworkConst.GET_FILE_APPENDER_FILE:
					zskZ.Write(m_logFile, @out);
					break;
			}
		}

		internal override void ReadInternal(OZDataStream @in)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_CONFIG:
					m_configuration = @in.ReadString();
					break;
				case OZFrameworkConst.GET_FILE_APPENDER_FILE:
					// On the reading side the log file arrives as the stream IOUtil.Read builds
					// from the data.
					m_logFile = zskZ.Read(@in);
					break;
			}
		}
	}
}
