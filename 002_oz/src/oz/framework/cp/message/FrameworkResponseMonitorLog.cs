/*
 * Response side of the monitor log service, carrying, per MessageCode, configuration text, a log
 * chunk with its new cursor, a compressed log file or a list of file names. WriteInternal and
 * ReadInternal keep the same field order per code. For GET_RECENT_LOG_EX, WriteInternal does not
 * write a single result. It stays on the connection, polling the explorer and pushing new text
 * until a write fails.
 */
using System;
using oz.util;
using System.IO;
using System.Threading;
using zseZ = OZMessage;
using zskZ = IOUtil;

namespace oz.framework.cp.message
{
	[DenyObfuscation()]
	internal sealed class FrameworkResponseMonitorLog : OZFrameworkMessage
	{
		private long m_lastModifiedTime;
		internal long LastModifiedTime
		{
			get
			{
				return m_lastModifiedTime;
			}
			set
			{
				m_lastModifiedTime = value;
			}
		}

		private int m_offset;
		internal int Offset
		{
			get
			{
				return m_offset;
			}
			set
			{
				m_offset = value;
			}
		}

		private string m_fileName;
		internal string FileName
		{
			get
			{
				return m_fileName;
			}
			set
			{
				m_fileName = value;
			}
		}

		private string[] m_logFileList;
		internal string[] LogFileList
		{
			get
			{
				return m_logFileList;
			}
			set
			{
				m_logFileList = value;
			}
		}

		/// <summary>
		/// Holds the memory stream from the explorer; zskZ.Write sends it and zskZ.Read rebuilds it
		/// on the reading side.
		/// </summary>
		private Stream m_data;
		internal Stream Data
		{
			get
			{
				return m_data;
			}
			set
			{
				m_data = value;
			}
		}

		private string m_properties;
		internal string Properties
		{
			get
			{
				return m_properties;
			}
			set
			{
				m_properties = value;
			}
		}

		internal override void WriteInternal(io.OZDataStream @out)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.CONFIGURE_STRING :
				{
					break;
				}
				case OZFrameworkConst.GET_CONFIG :
				{
					@out.WriteString(m_properties);
					break;
				}
				case OZFrameworkConst.GET_RECENT_LOG :
				{
					// The cursor goes before the data, matching the order ReadInternal reads.
					@out.WriteLong(m_lastModifiedTime);
					@out.WriteInt(m_offset);

					zskZ.Write(m_data, @out);
					break;
				}
				case OZFrameworkConst.GET_LOG_FILE :
				{
					zskZ.Write(m_data, @out);
					break;
				}
				case OZFrameworkConst.GET_LOG_LIST :
				{
					zskZ.Write(m_logFileList, @out);
					break;
				}
				// Live stream that never breaks out of its loop. It polls once a second, starting
				// from -1, so the first chunk is the start marker line. Each round writes either
				// new text or an empty string. A failed write means the client is gone, so m_alive is
				// cleared and the method returns.
				case OZFrameworkConst.GET_RECENT_LOG_EX :
				{
					// Sends whatever is buffered before the first one-second wait.
					@out.Flush();

					// The last-sent cursor starts at -1 so the first poll always counts as new.
					long llastModifiedTime = -1;
					int loffset = -1;

					m_lastModifiedTime = -1;
					m_offset = -1;
					MemoryStream ms = null;
					while(true)
					{
						try
						{
							Thread.Sleep(1000);
							ms = zWjZ.MonitorManager.Explorer.GetRecentLog(ref m_lastModifiedTime, ref m_offset);	
						}
						catch (Exception e)
						{
							// Explorer failures leave the loop as an IOException, while m_alive
							// stays as it was.
							throw new IOException(e.Message);
						}

						// Example: after the marker, the cursor is (T, 5000). If the main file is
						// unchanged, the next poll reads it from byte 5000 to its end, gets
						// nothing and leaves the cursor equal, so an empty string goes out. Once
						// the file grows, the cursor moves and the new text is sent.
						if (llastModifiedTime != m_lastModifiedTime || loffset != m_offset)
						{
							try
							{
								@out.WriteString(OZString.ToString(ms.ToArray()));
								@out.Flush();
							}
							catch (Exception)
							{
								m_alive = false;
								return;
							}

							llastModifiedTime = m_lastModifiedTime;
							loffset	= m_offset;
						}
						else
						{
							try
							{
								// Sending an empty string when nothing changed keeps one write per
								// poll.
								@out.WriteString("");
								@out.Flush();
							}
							catch (Exception)
							{
								m_alive = false;
								return;
							}
						}
					}
				}
				// Nothing is written for CONFIGURE_PROPERTY or unknown codes.
				case OZFrameworkConst.CONFIGURE_PROPERTY :
				default:
				{
					break;
				}
			}
		}

		/// <summary>
		/// GET_RECENT_LOG_EX has no case here and falls to default, reading nothing.
		/// </summary>
		internal override void ReadInternal(io.OZDataStream @in)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.CONFIGURE_STRING :
				{
					break;
				}
				case OZFrameworkConst.GET_CONFIG :
				{
					m_properties = @in.ReadString();
					break;
				}
				case OZFrameworkConst.GET_RECENT_LOG :
				{
					m_lastModifiedTime = @in.ReadLong();
					m_offset = @in.ReadInt();
					m_data = zskZ.Read(@in);
					break;
				}
				case OZFrameworkConst.GET_LOG_FILE :
				{
					m_data = zskZ.Read(@in);
					break;
				}
				case OZFrameworkConst.GET_LOG_LIST :
				{
					zskZ.Read(out m_logFileList, @in);
					break;
				}
				case OZFrameworkConst.CONFIGURE_PROPERTY :
				default:
				{
					break;
				}
			}
		}
	}

}
