/*
 * Carries the answer to a framework server-info request, where the message code picks the one
 * payload that is filled and sent. WriteInternal and ReadInternal switch on the same code and must
 * handle the same field in the same form, so a code added to one must also be added to the other.
 * A code that matches no case writes and reads nothing after the base message, and all five fields
 * keep their current values.
 */
using System;
using System.IO;

using oz.framework.cp.io;
using oz.framework.monitor;
using oz.util;
using zskZ = IOUtil;
using zseZ = OZMessage;

namespace oz.framework.cp.message
{
	/// <summary>
	/// Reply to FrameworkRequestServerInfo: server versions, memory status, the monitor log,
	/// the active handler count or the licence check result, depending on the message code.
	/// </summary>
	[DenyObfuscation]
	internal sealed class FrameworkResponseServerInfo : zseZ
	{
		private MemoryStatus m_memoryStatus;
		internal MemoryStatus CurrentMemoryStatus
		{
			get { return m_memoryStatus; }
			set { m_memoryStatus = value; }
		}

		private OZServerInfo m_serverInfo;
		internal OZServerInfo ServerInfo
		{
			get { return m_serverInfo; }
			set { m_serverInfo = value; }
		}

		private Stream m_logFile;
		internal Stream LogFile
		{
			get { return m_logFile; }
			set { m_logFile = value; }
		}

		private int m_activeHandlerCount;
		internal int ActiveHandlerCount
		{
			get { return m_activeHandlerCount; }
			set { m_activeHandlerCount = value; }
		}

		private string m_licenseError;
		/// <summary>
		/// Message of the licence check; null when the licence is valid.
		/// </summary>
		internal string LicenseError
		{
			get { return m_licenseError; }
			set { m_licenseError = value; }
		}

		/// <summary>
		/// The sender must set the field that matches MessageCode before writing. GET_VERSIONS and
		/// GET_MEMORYINFO call methods on their objects, which throws if that object is null.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_VERSIONS:
					m_serverInfo.Write(@out);
					break;
				case OZFrameworkConst.GET_MEMORYINFO:
					m_memoryStatus.Write(@out);
					break;
				case OZFrameworkConst.GET_HANDLER_COUNT:
					@out.WriteInt(m_activeHandlerCount);
					break;
				case OZFrameworkConst.DOWN_MONITOR_LOG:
					zskZ.Write(m_logFile, @out);
					break;
				case OZFrameworkConst.SET_LICENSE:
					// The flag tells the reader whether a string follows. A null error writes
					// false alone, so a valid licence costs one boolean, while an error writes
					// true and then its text.
					@out.WriteBoolean(m_licenseError != null);
					if (m_licenseError != null)
						@out.WriteString(m_licenseError);
					break;
			}
		}

		internal override void ReadInternal(OZDataStream @in)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_VERSIONS:
					// Fresh objects are created on each read, so the result never depends on
					// objects left over from an earlier use of this instance.
					m_serverInfo = new OZServerInfo();
					m_serverInfo.Read(@in);
					break;
				case OZFrameworkConst.GET_MEMORYINFO:
					m_memoryStatus = new MemoryStatus();
					m_memoryStatus.Read(@in);
					break;
				case OZFrameworkConst.GET_HANDLER_COUNT:
					m_activeHandlerCount = @in.ReadInt();
					break;
				case OZFrameworkConst.DOWN_MONITOR_LOG:
					m_logFile = zskZ.Read(@in);
					break;
				case OZFrameworkConst.SET_LICENSE:
					// This mirrors the write side: a false flag yields null, which LicenseError
					// treats as a valid licence.
					m_licenseError = @in.ReadBoolean() ? @in.ReadString() : null;
					break;
			}
		}
	}
}
