/*
 * Server-side handling of the log settings messages, allowed only for administrators. FetchMessage
 * answers GET_CONFIG with the current settings text and stores the text received for
 * CONFIGURE_STRING. For GET_FILE_APPENDER_FILE it hands back the main log file stream. Each answer
 * goes in a FrameworkResponseLog carrying the same code. ReadInternal and WriteInternal move only
 * the CONFIGURE_STRING text; the other two codes have an empty request body.
 */
using System;

using oz.framework.cp.io;
using oz.framework.cp.message;
using zmkZ = OZServiceExceptions;
using zseZ = OZMessage;

namespace valnolin.framework.cp.message
{
	/// <summary>
	/// Administrator request for the server log settings and the file appender's log:
	/// GET_CONFIG, CONFIGURE_STRING(text) and GET_FILE_APPENDER_FILE.
	/// </summary>
	public sealed class FrameworkRequestLog : OZCPRequest
	{
		private string m_configuration;
		internal string Configuration
		{
			get { return m_configuration; }
			set { m_configuration = value; }
		}

		internal override zseZ FetchMessage(OZDataStream @out, System.Web.HttpContext current, object session)
		{
			if (false == zWjZ.Repository2.User.IsAdministrator(session, zWjZ.Repository2.Repository.GetUserName(session)))
			{
				throw zmkZ.NotPermissionException;
			}

			FrameworkResponseLog ret = new FrameworkResponseLog();
			ret.MessageCode = MessageCode;
			Environment.CopyTo(ret.Environment);

			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_CONFIG:
					ret.Configuration = zWjZ.LogManager.Configuration;
					break;
				case OZFrameworkConst.CONFIGURE_STRING:
					// Rewrites the log settings file; it applies from the next start.
					zWjZ.LogManager.Configuration = m_configuration;
					break;
				case OZFrameworkConst.GET_FILE_APPENDER_FILE:
					// The stream is held in the response and copied out when that response is
					// written.
					ret.LogFile = zWjZ.LogManager.Explorer.GetMainLogFile();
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
				case OZFrameworkConst.CONFIGURE_STRING:
					m_configuration = @in.ReadString();
					// Notes that a settings string arrived, without its contents.
					m_svcParams.Append("Log property String;");
					break;
				case OZFrameworkConst.GET_CONFIG:
				case OZFrameworkConst.GET_FILE_APPENDER_FILE:
					break;
				default:
					throw zmkZ.UnknownServiceException;
			}
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.CONFIGURE_STRING:
					// Mirrors ReadInternal: a single string and nothing more.
					@out.WriteString(m_configuration);
					break;
				case OZFrameworkConst.GET_CONFIG:
				case OZFrameworkConst.GET_FILE_APPENDER_FILE:
					break;
				default:
					throw zmkZ.UnknownServiceException;
			}
		}
	}
}
