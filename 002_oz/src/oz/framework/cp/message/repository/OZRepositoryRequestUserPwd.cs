/*
 * Handles the two password codes of the old protocol, which share one wire layout: an integer user
 * ID followed by a password string, read and written in that order. FetchMessage maps the integer
 * ID to the repository's user ID through the ID registry. A check returns its result in the
 * response, while a failed change throws OZCPException.
 */
using System;
using System.Web;

using oz.framework.cp.io;
using oz.framework.errorcode;
using OZCPResponse = OZMessage;
using IDServer = oz.framework.cp.RepositoryIDRegistry;

namespace oz.framework.cp.message.repository {

	/// <summary>
	/// Old-protocol password request: CHECK_USER_PWD and UPDATE_USER_PWD (int user ID and a
	/// password). A user changing his own password proves the old one with the password of the
	/// request environment (the one he is logged in with). Replies with OZRepositoryResponseUserPwd.
	/// </summary>
	public sealed class OZRepositoryRequestUserPwd : OZCPRequest {
		private int m_userID;
		private string m_password;

		internal int IntUserID {
			get { return m_userID; }
			set { m_userID = value; }
		}

		/// <summary>
		/// The password is write-only, so it can be set for sending but not read back from the
		/// request.
		/// </summary>
		internal string Password {
			set { m_password = value; }
		}

		internal override Type MessageCodeType {
			get { return typeof(OZRepositoryMessage); }
		}

		internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, object session) {
			OZRepositoryResponseUserPwd response = new OZRepositoryResponseUserPwd();
			response.MessageCode = this.MessageCode;
			this.Environment.CopyTo(response.Environment);

			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.CHECK_USER_PWD:
					// The result is passed on as it is; a false result is an answer, not an error.
					response.CheckPassword = zWjZ.Repository2.User.CheckPassword(session, IDServer.GetUserID(m_userID), m_password);
					break;

				case OZRepositoryMessage.UPDATE_USER_PWD:
					if(!zWjZ.Repository2.User.ModifyPassword(session, IDServer.GetUserID(m_userID), this.Environment.Password, m_password, ClientIP))
						throw new OZCPException(OZErrorCode.MNGR_REPOSITORY_USER, "Failed to update password. ");
					break;

				default:
					throw OZServiceExceptions.UnknownServiceException;
			}
			return response;
		}

		internal override void ReadInternal(OZDataStream @in) {
			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.CHECK_USER_PWD:
				case OZRepositoryMessage.UPDATE_USER_PWD:
					m_userID = @in.ReadInt();
					m_password = @in.ReadString();
					// Only the user ID is logged; the password stays out of the monitor
					// parameters.
					m_svcParams.AppendFormat("user id;{0}", m_userID);
					break;

				default:
					throw OZServiceExceptions.UnknownServiceException;
			}
		}

		internal override void WriteInternal(OZDataStream @out) {
			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.CHECK_USER_PWD:
				case OZRepositoryMessage.UPDATE_USER_PWD:
					@out.WriteInt(m_userID);
					// A null password is sent as empty, so the reader always finds a string in
					// this position.
					@out.WriteString(m_password ?? string.Empty);
					break;

				default:
					throw OZServiceExceptions.UnknownServiceException;
			}
		}
	}
}
