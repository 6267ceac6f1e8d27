/*
 * Request side of the monitor log service. ReadInternal and WriteInternal move only the fields
 * each message code needs. After an administrator check, FetchMessage runs the matching action on
 * the monitor manager or its explorer and fills a FrameworkResponseMonitorLog with the same code.
 * The recent-log cursor is passed by reference so the advanced values go back to the client.
 */
using System;
using zmkZ = OZServiceExceptions;
using zseZ = OZMessage;
using zLjZ = LogManagerException;

namespace oz.framework.cp.message
{
	public sealed class FrameworkRequestMonitorLog : OZCPRequest
	{
		/// <summary>
		/// The properties are write-only: values arrive through ReadInternal or these setters and
		/// are used only inside this class.
		/// </summary>
		private long m_lastModifiedTime;
		internal long LastModifiedTime
		{
			set
			{
				m_lastModifiedTime = value;
			}
		}

		private int m_offset;
		internal int Offset
		{
			set
			{
				m_offset = value;
			}
		}

		private string m_fileName;
		internal string FileName
		{
			set
			{
				m_fileName = value;
			}
		}

		private string m_properties;
		internal string Properties
		{
			set
			{
				m_properties = value;
			}
		}
		
		/// <summary>
		/// The session's user must be an administrator, otherwise NotPermissionException is thrown
		/// before any work.
		/// </summary>
		internal override zseZ FetchMessage(io.OZDataStream @out, System.Web.HttpContext current, object session)
		{
			if (false == zWjZ.Repository2.User.IsAdministrator(session, zWjZ.Repository2.Repository.GetUserName(session)))
			{
				throw zmkZ.NotPermissionException;
			}

			FrameworkResponseMonitorLog ret = new FrameworkResponseMonitorLog();
			// Copying the code and environment makes the response serialize the branch matching
			// this request.
			ret.MessageCode = MessageCode;
			Environment.CopyTo(ret.Environment);


			// GET_RECENT_LOG_EX has no case here; its response does its work while being written.
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.CONFIGURE_STRING :
				{
					// Writing the configuration text reloads the monitor setup through the
					// Configuration setter.
					zWjZ.MonitorManager.Configuration = m_properties;
					break;
				}
				case OZFrameworkConst.GET_CONFIG :
				{
					ret.Properties = zWjZ.MonitorManager.Configuration;
					break;
				}
				case OZFrameworkConst.GET_RECENT_LOG :
				{
					if (zWjZ.MonitorManager.Explorer == null)
					{
						string m = "There is no log file.";
						throw new zLjZ(oz.framework.errorcode.OZErrorCode.MNGR_LOG_GENERAL_NO_LOGFILE, string.Empty, m);
					}

					// A client that sends time -1 gets the start marker plus the current time and
					// file length, and sends those back on its next request.
					ret.Data = zWjZ.MonitorManager.Explorer.GetRecentLog(ref m_lastModifiedTime, ref m_offset);
					ret.LastModifiedTime = m_lastModifiedTime;
					ret.Offset = m_offset;

					break;
				}
				case OZFrameworkConst.GET_LOG_FILE :
				{
					ret.Data = zWjZ.MonitorManager.Explorer.GetLogFile(m_fileName);
					break;
				}
				case OZFrameworkConst.GET_LOG_LIST :
				{
					ret.LogFileList = zWjZ.MonitorManager.Explorer.GetLogFileList();
					break;
				}
			}

			return ret;
		}

		internal override Type MessageCodeType
		{
			get
			{
				return typeof(OZFrameworkConst);
			}
		}

		/// <summary>
		/// Field order per code must mirror WriteInternal, for example a long then an int for
		/// GET_RECENT_LOG.
		/// </summary>
		internal override void ReadInternal(io.OZDataStream @in)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.CONFIGURE_STRING :
				{
					m_properties = @in.ReadString();
					// Only a label is recorded for the service parameters, not the properties text
					// itself.
					m_svcParams.AppendFormat("MonitorLog property String;");
					break;
				}
				case OZFrameworkConst.GET_CONFIG :
				{
					break;
				}
				case OZFrameworkConst.GET_RECENT_LOG :
				{
					m_lastModifiedTime = @in.ReadLong();
					m_offset = @in.ReadInt();
					m_svcParams.AppendFormat("last sent time;{0},offset;{1}", m_lastModifiedTime, m_offset);
					break;
				}
				case OZFrameworkConst.GET_LOG_FILE :
				{
					m_fileName = @in.ReadString();
					m_svcParams.AppendFormat("log file name;{0}", m_fileName);
					break;
				}
				case OZFrameworkConst.GET_LOG_LIST :
				{
					break;
				}
				// CONFIGURE_PROPERTY and any unlisted code are rejected; GET_RECENT_LOG_EX, placed
				// after default, still matches its own case.
				case OZFrameworkConst.CONFIGURE_PROPERTY :
				default:
				{
					throw zmkZ.UnknownServiceException;
				}
				case OZFrameworkConst.GET_RECENT_LOG_EX :
				{
					break;
				}
			}
		}

		internal override void WriteInternal(io.OZDataStream @out)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.CONFIGURE_STRING :
				{
					@out.WriteString(m_properties);
					break;
				}
				case OZFrameworkConst.GET_CONFIG :
				{
					break;
				}
				case OZFrameworkConst.GET_RECENT_LOG :
				{
					@out.WriteLong(m_lastModifiedTime);
					@out.WriteInt(m_offset);
					break;
				}
				case OZFrameworkConst.GET_LOG_FILE :
				{
					@out.WriteString(m_fileName);
					break;
				}
				case OZFrameworkConst.GET_LOG_LIST :
				{
					break;
				}
				case OZFrameworkConst.CONFIGURE_PROPERTY :
				default:
				{
					throw zmkZ.UnknownServiceException;
				}
				case OZFrameworkConst.GET_RECENT_LOG_EX :
				{
					break;
				}
			}
		}
	}

}
