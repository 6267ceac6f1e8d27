using System;
using System.Collections;
using System.IO;
using System.Web;

using oz.util;
using oz.server;
using oz.framework.cp;
using oz.framework.cp.message;
using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.policy;

/// <summary>
/// Security policy manager over spmgr.properties (keys in OZServerInitProperty): login rules and
/// the registry of logged-in sessions, guest and bind session checks, repository and guest IP
/// ranges, web service and SVG viewer session keys, the HTTP secret key and the parameter plug-in.
/// Getters read the live properties, so a SECURE_POLICY_SAVE takes effect at once.
/// </summary>
internal sealed class zmfZ : PropertiesConfigurationFile
{
	/// <summary>
	/// sessionKey (int) -> Registration of a logged-in user.
	/// </summary>
	private readonly Hashtable m_sessions = Hashtable.Synchronized(new Hashtable());
	private IUserSecurityParameter m_userSecurityParameter = null;
	private readonly object m_pluginLock = new object();

	private sealed class Registration
	{
		internal string UserName;
		internal string ClientIP;
		internal DateTime LastAccess;
	}

	internal zmfZ() : base(PathFinder.SecurityPolicyConfigFileName, OZBareServerConfiguration.SecurityPolicy, false)
	{
	}

	internal override string Name
	{
		get { return "SecurityPolicy"; }
	}

	protected internal override void initialize(OZProperties props, bool throwOnError)
	{
		SecureLevelFactory.Level = (SecureLevel)props.GetEnumProperty(
			OZServerInitProperty.OZSERVER_CLIENT_MSG_SECURITY_LEVEL, OZServerDefaultProperty.OZSERVER_CLIENT_MSG_SECURE_LEVEL);
		if (m_log.IsDebugEnabled)
		{
			m_log.Debug("Secure level : " + SecureLevelFactory.GetLevel() + ", multi login : " + MultiLogin
				+ ", session timeout : " + SessionTimeout + "s");
		}
	}

	/// <summary>
	/// Writes the properties, then applies them again.
	/// </summary>
	protected internal override void save(Stream @out)
	{
		base.save(@out);
		initialize(m_props, false);
	}

	internal override void Release()
	{
		m_sessions.Clear();
		lock (m_pluginLock)
		{
			if (m_userSecurityParameter != null)
			{
				try
				{
					m_userSecurityParameter.Release();
				}
				catch (Exception e)
				{
					m_log.Warn("Error releasing user security parameter. ", e);
				}
				m_userSecurityParameter = null;
			}
		}
	}

	// ------------------------------------------------------- settings

	internal bool MultiLogin
	{
		get { return m_props.GetBoolProperty(OZServerInitProperty.OZSERVER_LOGIN_MULTIPLE, OZServerDefaultProperty.OZSERVER_MULTILOGIN); }
	}

	internal bool LoginEnabled
	{
		get { return m_props.GetBoolProperty(OZServerInitProperty.OZSERVER_LOGIN_ENABLED, OZServerDefaultProperty.OZSERVER_ENABLELOGIN); }
	}

	/// <summary>
	/// Seconds without a request after which a registered session ends; 0 or less never ends.
	/// </summary>
	internal int SessionTimeout
	{
		get { return m_props.GetIntProperty(OZServerInitProperty.OZSERVER_SESSION_TIMEOUT, OZServerDefaultProperty.OZSERVER_SESSIONTIMEOUT); }
	}

	internal int GuestSessionKey
	{
		get { return m_props.GetIntProperty(OZServerInitProperty.OZSERVER_GUEST_SESSIONKEY, OZServerDefaultProperty.OZSERVER_GUEST_USER_SESSIONKEY); }
	}

	/// <summary>
	/// [start, end] ranges; end 0 means the single address start. Empty allows every address.
	/// </summary>
	internal long[][] RepositoryAccessAllowIp
	{
		get { return parseRanges(m_props[OZServerInitProperty.OZSERVER_REPOSITORY_ACCESS_ALLOW_IP]); }
	}

	internal string[] WebserviceSessionKey
	{
		get { return splitList(m_props[OZServerInitProperty.OZSERVER_WEBSERVICE_SESSIONKEY]); }
	}

	internal string[] SVGViewerBindSessionKey
	{
		get { return splitList(m_props[OZServerInitProperty.OZSERVER_SVGVIEWER_BIND_SESSIONKEY]); }
	}

	internal bool SvgviewerEncryptToken
	{
		get { return m_props.GetBoolProperty(OZServerInitProperty.OZSERVER_SVGVIEWER_ENCRYPT_TOKEN, false); }
	}

	/// <summary>
	/// Text of the file named by secretkey_fileName, trimmed; a relative name is taken beside
	/// spmgr.properties. Empty when no file is set or it can't be read.
	/// </summary>
	internal string SecretKey
	{
		get
		{
			string fileName = m_props[OZServerInitProperty.OZSERVER_SECRETKEY_FILENAME];
			if (OZString.IsNullOrEmpty(fileName))
			{
				return string.Empty;
			}
			fileName = PathFinder.ReplaceOZHOME(fileName.Trim());
			if (!Path.IsPathRooted(fileName))
			{
				string dir = OZString.IsNullOrEmpty(m_filePath) ? PathFinder.HOME : Path.GetDirectoryName(m_filePath);
				fileName = Path.Combine(dir, fileName);
			}
			try
			{
				return File.ReadAllText(fileName).Trim();
			}
			catch (Exception e)
			{
				m_log.Error("Can't read the secret key file " + fileName + " : " + e.Message);
				return string.Empty;
			}
		}
	}

	// ------------------------------------------------------- sessions

	/// <summary>
	/// Records a login under sessionKey. Refused when login is disabled, or when multi login is
	/// off and the same user holds another live session.
	/// </summary>
	internal void Register(int sessionKey, OZEnvironment env)
	{
		if (!LoginEnabled)
		{
			throw new OZCPException(OZErrorCode.MNGR_REPOSITORY_USER_DISABLELOGIN, "Login to the server is disabled.");
		}
		lock (m_sessions.SyncRoot)
		{
			removeExpired();
			if (!MultiLogin)
			{
				foreach (DictionaryEntry entry in m_sessions)
				{
					Registration other = (Registration)entry.Value;
					if ((int)entry.Key != sessionKey && OZString.EqualsIgnoreCase(other.UserName, env.UserName))
					{
						throw new OZCPException(OZErrorCode.MNGR_REPOSITORY_USER_LOGIN,
							"The user [" + env.UserName + "] is already logged in from " + other.ClientIP + ".");
					}
				}
			}
			Registration reg = new Registration();
			reg.UserName = env.UserName;
			reg.ClientIP = env.ClientIP;
			reg.LastAccess = DateTime.Now;
			m_sessions[sessionKey] = reg;
		}
	}

	internal void Unregister(OZEnvironment env)
	{
		m_sessions.Remove(env.SessionID);
	}

	/// <summary>
	/// A guest session key is accepted only from the guest IP ranges, which are listed as pairs
	/// of start and end addresses; with no ranges set it is accepted from every address.
	/// </summary>
	internal void ConfirmClientPermission(OZCPRequest request, OZEnvironment env, object session)
	{
		if (env == null || env.SessionID != GuestSessionKey)
		{
			return;
		}
		string ip = (request != null && request.ClientIP != null) ? request.ClientIP : env.ClientIP;
		string[] list = splitList(m_props[OZServerInitProperty.OZSERVER_GUEST_SESSION_IPADDRESS]);
		if (list.Length == 0)
		{
			// No list set: the guest session key is allowed from every address.
			return;
		}
		long address = ipToLong(ip);
		for (int i = 0; i + 1 < list.Length; i += 2)
		{
			if (address >= ipToLong(list[i]) && address <= ipToLong(list[i + 1]))
			{
				return;
			}
		}
		throw new OZCPException(OZErrorCode.MNGR_SECURITY_PERM, "The guest account is not allowed from " + ip + ".");
	}

	/// <summary>
	/// A server bind request must be allowed and, when bind session keys are set, its HTTP
	/// session must hold one of them. A registered session that was idle past the timeout ends
	/// here; a live one is kept alive.
	/// </summary>
	internal void CheckSession(HttpContext context, OZEnvironment env, int messageCode, bool isServerBind)
	{
		if (isServerBind)
		{
			if (!m_props.GetBoolProperty(OZServerInitProperty.OZSERVER_EXPORTBIND_SERVICE_ALLOW, true))
			{
				throw new OZCPException(OZErrorCode.MNGR_SECURITY_PERM, "The server bind service is not allowed.");
			}
			string[] keys = splitList(m_props[OZServerInitProperty.OZSERVER_EXPORTBIND_SESSIONKEY]);
			if (keys.Length > 0)
			{
				if (context == null || context.Session == null || context.Session.IsNewSession)
				{
					throw new OZCPException(OZErrorCode.MNGR_SECURITY_PERM, "session is null.");
				}
				bool found = false;
				for (int i = 0; i < keys.Length && !found; i++)
				{
					found = context.Session[keys[i]] != null;
				}
				if (!found)
				{
					throw new OZCPException(OZErrorCode.MNGR_SECURITY_PERM, "Session key [" + keys[keys.Length - 1] + "] is null.");
				}
			}
		}

		if (env == null)
		{
			return;
		}
		Registration reg = (Registration)m_sessions[env.SessionID];
		if (reg == null)
		{
			return;
		}
		int timeout = SessionTimeout;
		if (timeout > 0 && (DateTime.Now - reg.LastAccess).TotalSeconds > timeout)
		{
			m_sessions.Remove(env.SessionID);
			throw new OZCPException(OZErrorCode.MNGR_REPOSITORY_USER_LOGIN, "The session of [" + reg.UserName + "] has timed out.");
		}
		reg.LastAccess = DateTime.Now;
	}

	private void removeExpired()
	{
		int timeout = SessionTimeout;
		if (timeout <= 0)
		{
			return;
		}
		ArrayList expired = new ArrayList();
		foreach (DictionaryEntry entry in m_sessions)
		{
			if ((DateTime.Now - ((Registration)entry.Value).LastAccess).TotalSeconds > timeout)
			{
				expired.Add(entry.Key);
			}
		}
		foreach (object key in expired)
		{
			m_sessions.Remove(key);
		}
	}

	// ------------------------------------------------------- parameters

	/// <summary>
	/// Checks the HTTP Referer host against referer_whitelist when one is set, then passes the
	/// parameters through the IUserSecurityParameter plug-in when one is configured.
	/// </summary>
	internal OZAttributeList ConvertParam(OZLog log, HttpRequest request, OZAttributeList parameters)
	{
		string[] whitelist = splitList(m_props[OZServerInitProperty.OZSERVER_REFERER_WHITELIST]);
		if (whitelist.Length > 0 && request != null && request.UrlReferrer != null)
		{
			string host = request.UrlReferrer.Host;
			bool allowed = false;
			foreach (string item in whitelist)
			{
				if (OZString.EqualsIgnoreCase(item, host))
				{
					allowed = true;
					break;
				}
			}
			if (!allowed)
			{
				throw new OZCPException(OZErrorCode.MNGR_SECURITY_PERM, "The referer [" + host + "] is not allowed.");
			}
		}

		IUserSecurityParameter plugin = getUserSecurityParameter(log);
		if (plugin == null)
		{
			return parameters;
		}
		string alias = plugin.getOZDBAlias();
		OZConnection con = OZString.IsNullOrEmpty(alias) ? null : zWjZ.ConnectionManager.GetConnectionByAlias(alias);
		try
		{
			return plugin.ConvertParam(log, request, con, parameters);
		}
		finally
		{
			if (con != null)
			{
				zWjZ.ConnectionManager.FreeConnectionByAlias(alias, con);
			}
		}
	}

	private IUserSecurityParameter getUserSecurityParameter(OZLog log)
	{
		string className = m_props[OZServerInitProperty.OZSERVER_USER_SECURITY_PARAMETER_CLASS];
		if (OZString.IsNullOrEmpty(className))
		{
			return null;
		}
		lock (m_pluginLock)
		{
			if (m_userSecurityParameter == null)
			{
				IUserSecurityParameter plugin = (IUserSecurityParameter)zWjZ.AssemblyManager.Load(className.Trim());
				plugin.Init(log, null, m_props[OZServerInitProperty.OZSERVER_USER_SECURITY_PARAMETER_INIT]);
				m_userSecurityParameter = plugin;
			}
			return m_userSecurityParameter;
		}
	}

	// ------------------------------------------------------- helpers

	private static string[] splitList(string value)
	{
		if (OZString.IsNullOrEmpty(value))
		{
			return new string[0];
		}
		ArrayList list = new ArrayList();
		foreach (string item in value.Split(',', ';'))
		{
			string t = item.Trim();
			if (t.Length > 0)
			{
				list.Add(t);
			}
		}
		return (string[])list.ToArray(typeof(string));
	}

	/// <summary>
	/// "10.0.0.1, 10.0.1.0-10.0.1.255" gives [[10.0.0.1, 0], [10.0.1.0, 10.0.1.255]] as numbers.
	/// </summary>
	private static long[][] parseRanges(string value)
	{
		string[] items = splitList(value);
		long[][] ranges = new long[items.Length][];
		for (int i = 0; i < items.Length; i++)
		{
			int dash = items[i].IndexOf('-');
			if (dash < 0)
			{
				ranges[i] = new long[] { ipToLong(items[i]), 0 };
			}
			else
			{
				ranges[i] = new long[] { ipToLong(items[i].Substring(0, dash)), ipToLong(items[i].Substring(dash + 1)) };
			}
		}
		return ranges;
	}

	/// <summary>
	/// Dotted IPv4 address as a number; -1 for anything else, which matches no range.
	/// </summary>
	private static long ipToLong(string address)
	{
		if (address == null)
		{
			return -1;
		}
		string[] octets = address.Trim().Split('.');
		if (octets.Length != 4)
		{
			return -1;
		}
		long value = 0;
		foreach (string octet in octets)
		{
			int b;
			if (!int.TryParse(octet, out b) || b < 0 || b > 255)
			{
				return -1;
			}
			value = (value << 8) | (long)b;
		}
		return value;
	}
}
