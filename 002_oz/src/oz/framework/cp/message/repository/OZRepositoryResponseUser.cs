/*
 * Reads and writes the body of a user-repository reply according to its message code. Reader and
 * writer switch on the same code, so MessageCode must be set before either runs. Any code that is
 * not listed, DELETE_USER included, gives an empty body.
 */
using oz.framework.cp.io;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message.repository {

	/// <summary>
	/// Reply to OZRepositoryRequestUser: the new int user ID for CREATE_USER, the user name for
	/// UPDATE_USERNAME and GET_USERNAME_BYID, nothing for DELETE_USER.
	/// </summary>
	[oz.util.DenyObfuscation]
	internal sealed class OZRepositoryResponseUser : OZCPResponse {
		private int m_userID;
		private string m_userName;

		internal int IntUserID {
			get { return m_userID; }
			set { m_userID = value; }
		}

		internal string UserName {
			get { return m_userName; }
			set { m_userName = value; }
		}

		internal override void WriteInternal(OZDataStream @out) {
			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.CREATE_USER:
					@out.WriteInt(m_userID);
					break;
				case OZRepositoryMessage.UPDATE_USERNAME:
				case OZRepositoryMessage.GET_USERNAME_BYID:
					// A null name goes out as an empty string, so the reader gets "" back and
					// never null.
					@out.WriteString(m_userName ?? string.Empty);
					break;
			}
		}

		internal override void ReadInternal(OZDataStream @in) {
			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.CREATE_USER:
					m_userID = @in.ReadInt();
					break;
				case OZRepositoryMessage.UPDATE_USERNAME:
				case OZRepositoryMessage.GET_USERNAME_BYID:
					m_userName = @in.ReadString();
					break;
			}
		}
	}
}
