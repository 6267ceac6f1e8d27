/*
 * Reads login details once from an OZEnvironment in the constructor and exposes them as read-only
 * properties, so later changes to the environment do not show through this object. The user and
 * session identifiers are stored as their string forms.
 */
using System;

using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.framework.repositoryex.info;

namespace oz.framework.repositoryex.adapter.impl {
	/// <summary>
	/// Login information taken from the environment block of a request.
	/// </summary>
	public class OZLoginInfo : ILoginInfo {

		private ClientType _clientType;
		private string _macAddress;
		private string _ipAddress;
		private string _hddSerialNo;
		private string _userID;
		private string _userName;
		private int _protocolVersion;
		private string _sessionID;
		private string _clientIP;

		/// <summary>
		/// The environment must be non-null; every field is filled here and never assigned again.
		/// </summary>
		internal OZLoginInfo(OZEnvironment env) {
			_clientType = env.CurrentClientType;
			_macAddress = env.MACAddresses;
			_ipAddress = env.IPAddresses;
			_hddSerialNo = env.HDDSerials;
			// UserID is converted to text here, so callers receive it as a string.
			_userID = env.UserID.ToString();
			_userName = env.UserName;
			_protocolVersion = env.CPYourVersion;
			// SessionID is converted to text in the same way as UserID.
			_sessionID = env.SessionID.ToString();
			_clientIP = env.ClientIP;
		}

		public ClientType ClientType {
			get { return _clientType; }
		}

		public string MACAddress {
			get { return _macAddress; }
		}

		public string IPAddress {
			get { return _ipAddress; }
		}

		public string HDDSerialNO {
			get { return _hddSerialNo; }
		}

		public string UserID {
			get { return _userID; }
		}

		public string UserName {
			get { return _userName; }
		}

		public int ProtocolVersion {
			get { return _protocolVersion; }
		}

		public string SessionID {
			get { return _sessionID; }
		}

		public string ClientIP {
			get { return _clientIP; }
		}
	}
}
