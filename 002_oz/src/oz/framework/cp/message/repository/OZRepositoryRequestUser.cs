/*
 * Serves the old integer-ID user protocol. ReadInternal decodes each code's fields, and
 * FetchMessage maps integer user and group IDs to the repository's string IDs through the ID
 * registry and then calls the repository's user functions. WriteInternal encodes the same fields
 * for the sender. A created user is registered for a new integer ID, a rename moves the mapping to
 * the new name, a delete removes it, and each failure is raised as OZCPException.
 */
using System;
using System.Web;

using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.repositoryex.info;
using OZCPResponse = OZMessage;
using IDServer = oz.framework.cp.RepositoryIDRegistry;

namespace oz.framework.cp.message.repository {

	/// <summary>
	/// Old-protocol user request: CREATE_USER (name, password, int group ID, description),
	/// DELETE_USER, UPDATE_USERNAME and GET_USERNAME_BYID by int user ID. Replies with
	/// OZRepositoryResponseUser.
	/// </summary>
	public sealed class OZRepositoryRequestUser : OZCPRequest {
		private int m_userID, m_groupID;
		private string m_userName;
		private string m_password;
		private string m_description;

		internal int IntUserID {
			get { return m_userID; }
			set { m_userID = value; }
		}

		internal int GroupID {
			get { return m_groupID; }
			set { m_groupID = value; }
		}

		internal string UserName {
			get { return m_userName; }
			set { m_userName = value; }
		}

		/// <summary>
		/// The password is write-only: it is passed to the repository and to the stream but can
		/// never be read back from the request.
		/// </summary>
		internal string Password {
			set { m_password = value; }
		}

		internal string Description {
			get { return m_description; }
			set { m_description = value; }
		}

		internal override Type MessageCodeType {
			get { return typeof(OZRepositoryMessage); }
		}

		internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, object session) {
			OZRepositoryResponseUser response = new OZRepositoryResponseUser();
			response.MessageCode = this.MessageCode;
			this.Environment.CopyTo(response.Environment);

			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.CREATE_USER: {
					// The integer group ID is mapped to its string form. The repository returns
					// the new user's name, and a null or empty result counts as failure.
					string name = zWjZ.Repository2.CreateUser(session, m_userName, m_password, IDServer.GetGroupID(m_groupID), m_description ?? string.Empty, ClientIP);
					if(string.IsNullOrEmpty(name))
						throw new OZCPException(OZErrorCode.MNGR_REPOSITORY_USER_CREATE, "Failed to create user; " + m_userName);
					// Registering the returned name produces the integer ID the client uses from
					// then on.
					response.IntUserID = IDServer.RegisterUserID(session, name);
					break;
				}

				case OZRepositoryMessage.DELETE_USER:
					if(!zWjZ.Repository2.User.DeleteUser(session, IDServer.GetUserID(m_userID), ClientIP))
						throw new OZCPException(OZErrorCode.MNGR_REPOSITORY_USER, "Failed to delete user. ");
					// The mapping is removed only after a successful delete, so a failed delete
					// throws first and the integer ID stays mapped.
					IDServer.RemoveUserID(m_userID);
					break;

				case OZRepositoryMessage.UPDATE_USERNAME: {
					string prev = IDServer.GetUserID(m_userID);
					string name = zWjZ.Repository2.User.ModifyName(session, prev, m_userName, ClientIP);
					if(string.IsNullOrEmpty(name))
						throw new OZCPException(OZErrorCode.MNGR_REPOSITORY_USER, "Failed to rename user; " + prev);
					// The integer ID stays the same and only the name it maps to changes. The new
					// name is echoed to the client.
					IDServer.UpdateUserID(prev, name);
					response.UserName = name;
					break;
				}

				case OZRepositoryMessage.GET_USERNAME_BYID:
					// The name comes from the user info looked up by the mapped string ID.
					response.UserName = zWjZ.Repository2.User.GetUserInfo(session, IDServer.GetUserID(m_userID)).Name;
					break;

				default:
					throw OZServiceExceptions.UnknownServiceException;
			}
			return response;
		}

		internal override void ReadInternal(OZDataStream @in) {
			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.CREATE_USER:
					m_userName = @in.ReadString();
					m_password = @in.ReadString();
					m_groupID = @in.ReadInt();
					m_description = @in.ReadString();
					// The password is read from the stream but left out of the monitor log
					// parameters.
					m_svcParams.AppendFormat("user name;{0},group id;{1}", m_userName, m_groupID);
					break;

				case OZRepositoryMessage.DELETE_USER:
				case OZRepositoryMessage.GET_USERNAME_BYID:
					m_userID = @in.ReadInt();
					m_svcParams.AppendFormat("user id;{0}", m_userID);
					break;

				case OZRepositoryMessage.UPDATE_USERNAME:
					m_userID = @in.ReadInt();
					m_userName = @in.ReadString();
					m_svcParams.AppendFormat("user id;{0},user name;{1}", m_userID, m_userName);
					break;

				default:
					throw OZServiceExceptions.UnknownServiceException;
			}
		}

		internal override void WriteInternal(OZDataStream @out) {
			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.CREATE_USER:
					@out.WriteString(m_userName);
					// A null password or description is written as an empty string, while the name
					// is written as it is.
					@out.WriteString(m_password ?? string.Empty);
					@out.WriteInt(m_groupID);
					@out.WriteString(m_description ?? string.Empty);
					break;

				case OZRepositoryMessage.DELETE_USER:
				case OZRepositoryMessage.GET_USERNAME_BYID:
					@out.WriteInt(m_userID);
					break;

				case OZRepositoryMessage.UPDATE_USERNAME:
					@out.WriteInt(m_userID);
					@out.WriteString(m_userName);
					break;

				default:
					throw OZServiceExceptions.UnknownServiceException;
			}
		}
	}
}
