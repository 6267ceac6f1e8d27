/*
 * Reads and writes the password-reply body, which is one boolean under CHECK_USER_PWD and empty
 * under every other code. Writer and reader test the same code, so both ends must agree on
 * MessageCode first.
 */
using oz.framework.cp.io;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message.repository {

	/// <summary>
	/// Reply to OZRepositoryRequestUserPwd: the check result for CHECK_USER_PWD, nothing for
	/// UPDATE_USER_PWD.
	/// </summary>
	[oz.util.DenyObfuscation]
	internal sealed class OZRepositoryResponseUserPwd : OZCPResponse {
		private bool m_checkPassword;

		internal bool CheckPassword {
			get { return m_checkPassword; }
			set { m_checkPassword = value; }
		}

		internal override void WriteInternal(OZDataStream @out) {
			if((OZRepositoryMessage)this.MessageCode == OZRepositoryMessage.CHECK_USER_PWD)
				@out.WriteBoolean(m_checkPassword);
		}

		internal override void ReadInternal(OZDataStream @in) {
			if((OZRepositoryMessage)this.MessageCode == OZRepositoryMessage.CHECK_USER_PWD)
				m_checkPassword = @in.ReadBoolean();
		}
	}
}
