/*
 * Serves log file queries to administrators. GET_RECENT_LOG is a polling cursor: the client sends
 * the last sent time and offset, GetRecentLog advances both, and the response carries the new
 * values for the next call. GET_LOG_FILE returns one file by name, and GET_LOG_LIST returns the
 * list of files. GET_RECENT_LOG_EX and GET_THREAD_DUMP set no fields here. ReadInternal and
 * WriteInternal encode the same fields per code in the same order, and all three methods reject an
 * unknown code.
 */
using System;

using oz.framework.cp.io;
using oz.framework.cp.message;
using zmkZ = OZServiceExceptions;
using zseZ = OZMessage;
using zLjZ = LogManagerException;

namespace valnolin.framework.cp.message
{
	/// <summary>
	/// Administrator request for the server log files: GET_RECENT_LOG(time, offset) as a cursor,
	/// GET_RECENT_LOG_EX (live tail), GET_LOG_FILE(name), GET_LOG_LIST and GET_THREAD_DUMP.
	/// </summary>
	public sealed class FrameworkRequestLogEx : OZCPRequest
	{
		/// <summary>
		/// Cursor time from the previous poll; read from the request, then overwritten by
		/// GetRecentLog.
		/// </summary>
		private long m_lastSentTime;
		internal long LastSentTime
		{
			get { return m_lastSentTime; }
			set { m_lastSentTime = value; }
		}

		/// <summary>
		/// Position in the log that pairs with m_lastSentTime to form the cursor.
		/// </summary>
		private int m_offset;
		internal int Offset
		{
			get { return m_offset; }
			set { m_offset = value; }
		}

		private string m_fileName;
		internal string FileName
		{
			get { return m_fileName; }
			set { m_fileName = value; }
		}

		internal override zseZ FetchMessage(OZDataStream @out, System.Web.HttpContext current, object session)
		{
			if (false == zWjZ.Repository2.User.IsAdministrator(session, zWjZ.Repository2.Repository.GetUserName(session)))
			{
				throw zmkZ.NotPermissionException;
			}

			FrameworkResponseLogEx ret = new FrameworkResponseLogEx();
			ret.MessageCode = MessageCode;
			Environment.CopyTo(ret.Environment);

			// Fetched once and used by the log cases below.
			LogFileExplorer explorer = zWjZ.LogManager.Explorer;
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_RECENT_LOG:
					// Without an explorer there is no log to page through, so the request fails
					// with the no-log-file error code.
					if (explorer == null)
						throw new zLjZ(oz.framework.errorcode.OZErrorCode.MNGR_LOG_GENERAL_NO_LOGFILE, string.Empty, "There is no log file.");
					// The cursor is moved in place and sent back for the next poll.
					ret.Data = explorer.GetRecentLog(ref m_lastSentTime, ref m_offset);
					ret.LastSentTime = m_lastSentTime;
					ret.Offset = m_offset;
					break;
				case OZFrameworkConst.GET_LOG_FILE:
					// The name is echoed so the client can match the data to the file it asked
					// for.
					ret.FileName = m_fileName;
					ret.Data = explorer.GetLogFile(m_fileName);
					break;
				case OZFrameworkConst.GET_LOG_LIST:
					ret.LogFileList = explorer.GetLogFileList();
					break;
				case OZFrameworkConst.GET_RECENT_LOG_EX:
				case OZFrameworkConst.GET_THREAD_DUMP:
					// The response streams (or flushes) while it is written.
					break;
				default:
					throw zmkZ.UnknownServiceException;
			}
			return ret;
		}

		internal override Type MessageCodeType
		{
			get { return typeof(OZFrameworkConst); }
		}

		internal override void ReadInternal(OZDataStream @in)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_RECENT_LOG:
					// Order must match WriteInternal: the long time first, then the int offset.
					m_lastSentTime = @in.ReadLong();
					m_offset = @in.ReadInt();
					// Records the received cursor values in the service parameter text.
					m_svcParams.AppendFormat("last sent time;{0},offset;{1}", m_lastSentTime, m_offset);
					break;
				case OZFrameworkConst.GET_LOG_FILE:
					m_fileName = @in.ReadString();
					m_svcParams.AppendFormat("log file name;{0}", m_fileName);
					break;
				case OZFrameworkConst.GET_LOG_LIST:
				case OZFrameworkConst.GET_RECENT_LOG_EX:
				case OZFrameworkConst.GET_THREAD_DUMP:
					break;
				default:
					throw zmkZ.UnknownServiceException;
			}
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_RECENT_LOG:
					@out.WriteLong(m_lastSentTime);
					@out.WriteInt(m_offset);
					break;
				case OZFrameworkConst.GET_LOG_FILE:
					@out.WriteString(m_fileName);
					break;
				case OZFrameworkConst.GET_LOG_LIST:
				case OZFrameworkConst.GET_RECENT_LOG_EX:
				case OZFrameworkConst.GET_THREAD_DUMP:
					break;
				default:
					throw zmkZ.UnknownServiceException;
			}
		}
	}
}
