/*
 * Keeps the local repository's administrators in a text file and answers the IRepositoryUser calls
 * from it. No user data is cached between calls: every operation re-reads the whole file through
 * readEntries and works on the resulting list of [name, hash] pairs. Calls that change users write
 * the full list back through writeEntries. CreateUser with a session, ModifyName and DeleteUser
 * first pass assertAdmin, which resolves the session's user through OZLocalRepositoryItem.UserOf.
 * AccountInitialize reports an empty file, so that a first administrator can be added through
 * CreateUser(userid, pwd), which takes no session and checks no caller.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.repository;
using oz.framework.repositoryex;
using oz.framework.repositoryex.adapter.impl;
using oz.framework.repositoryex.info;
using OZLocalRepositoryPermissionChecker = oz.framework.repositoryex.adapter.ZOZPermissionCheckor;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter.local
{
	/// <summary>
	/// Users of the local repository. Only administrators are stored, in the password file
	/// (REPOSITORY_LOCAL_PASSWORD_FILE, default %OZ_HOME%/bin/user.cif): one "name=password hash"
	/// line each, the hash being Base64(SHA-1(UTF-8 password)) as in the RDB repository; empty
	/// lines and lines starting with '#' are skipped. Any other user name is accepted without a
	/// password and has view rights only.
	/// </summary>
	internal class OZLocalRepositoryUser : IRepositoryUser
	{
		private static readonly OZLog log = OZLogManager.GetLogger("LocalRepository");
		/// <summary>
		/// Static, so every instance in the process serializes its file reads and writes on the
		/// same object. Each read and each write takes the lock on its own.
		/// </summary>
		private static readonly object s_lock = new object();

		/// <summary>
		/// May be null or empty; readEntries then returns no entries, so nobody is an
		/// administrator.
		/// </summary>
		private readonly string _passwordFile;
		private IRepository _repository;
		private OZLocalRepositoryPermissionChecker _permissionChecker;

		internal OZLocalRepositoryUser(string passwordFile)
		{
			_passwordFile = passwordFile;
		}

		internal OZLocalRepositoryPermissionChecker PermissionChecker
		{
			get { return _permissionChecker; }
			set { _permissionChecker = value; }
		}

		public IRepository Repository
		{
			get { return _repository; }
			set { _repository = value; }
		}

		public UserAccess AccessType
		{
			get
			{
				// ModifyDescription is left out of these flags and throws when called.
				return UserAccess.CreateUser | UserAccess.ModifyName | UserAccess.ModifyPassword | UserAccess.DeleteUser | UserAccess.GetUserInfo | UserAccess.CheckPassword
					| UserAccess.GetUserInfos | UserAccess.IsAdministrator;
			}
		}

		#region Password file

		/// <summary>
		/// Administrators and their password hashes, in file order.
		/// </summary>
		private ArrayList readEntries()
		{
			ArrayList entries = new ArrayList();
			lock (s_lock)
			{
				// A missing file gives an empty list, which makes AccountInitialize true and every
				// name a non-administrator.
				if (string.IsNullOrEmpty(_passwordFile) || !File.Exists(_passwordFile)) return entries;
				foreach (string raw in File.ReadAllLines(_passwordFile, Encoding.UTF8))
				{
					string line = raw.Trim();
					if (line.Length == 0 || line.StartsWith("#")) continue;
					int eq = line.IndexOf('=');
					// A line with no '=' gives -1 and a line starting with '=' gives 0; both are
					// skipped.
					if (eq <= 0) continue;
					// Only the first '=' splits the line, so a hash ending in Base64 padding stays
					// whole: "root=abc=" gives ["root", "abc="].
					entries.Add(new string[] { line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim() });
				}
			}
			return entries;
		}

		private void writeEntries(ArrayList entries)
		{
			StringBuilder sb = new StringBuilder();
			// Only parsed entries are written back, so comment lines and blank lines from the old
			// file are lost on the first rewrite.
			foreach (string[] e in entries) sb.Append(e[0]).Append('=').Append(e[1]).Append('\n');
			lock (s_lock)
			{
				string dir = Path.GetDirectoryName(Path.GetFullPath(_passwordFile));
				// Creating the directory lets the first CreateUser succeed when the password
				// file's folder does not exist yet.
				if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
				File.WriteAllText(_passwordFile, sb.ToString(), Encoding.UTF8);
			}
		}

		private string[] find(ArrayList entries, string name)
		{
			// A null name matches nothing, so IsAdministrator(null) is false. Names are compared
			// exactly, which makes the match case-sensitive.
			if (name == null) return null;
			foreach (string[] e in entries)
				if (e[0] == name) return e;
			return null;
		}

		private static void checkUserName(string name)
		{
			// Rejects names that would break the file format: '=' would move the split point, a
			// line break would split the entry, and leading or trailing spaces would be trimmed
			// away on read so the name would no longer match.
			if (string.IsNullOrEmpty(name) || name.IndexOfAny(new char[] { '=', '\r', '\n', '#' }) >= 0 || name.Trim() != name)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_CREATE, "Invalid user name; " + name);
		}

		private static string hash(string password)
		{
			// A null password is hashed as the empty string, so null and "" give the same hash.
			return HashUtil.Hash(password ?? string.Empty);
		}

		#endregion

		internal bool IsAdministrator(string userName)
		{
			return find(readEntries(), userName) != null;
		}

		private void assertAdmin(object session)
		{
			// When OZSystem.IsBareServer is true, every session passes this check.
			if (oz.util.OZSystem.IsBareServer) return;
			if (!IsAdministrator(OZLocalRepositoryItem.UserOf(session)))
				throw new OZRepositoryException(OZErrorCode.MNGR_SECURITY_PERM_ADMINONLY, "Only administrator can do this operation. ");
		}

		private OZUserInfo makeInfo(string name, bool isAdmin)
		{
			// The name is passed for both arguments of OZUserInfo.
			OZUserInfo info = new OZUserInfo(name, name);
			info.GroupID = "/";
			info.GroupName = "/";
			info.Description = isAdmin ? "administrator" : string.Empty;
			info.IsLoginEnabled = true;
			info.Permission = isAdmin ? Authority.ReadWrite : Authority.View;
			// Every administrator gets the same UpdateTime: the password file's last write time.
			if (isAdmin && File.Exists(_passwordFile)) info.UpdateTime = oz.util.OZSystem.CalculateTimeInMillis(File.GetLastWriteTime(_passwordFile));
			return info;
		}

		#region IRepositoryUser

		/// <summary>
		/// Adds an administrator to the password file (only administrators are stored).
		/// </summary>
		public string CreateUser(object session, string userName, string password, string description)
		{
			assertAdmin(session);
			// The description is not stored, and the user name itself is returned as the user ID.
			CreateUser(userName, password);
			return userName;
		}

		public string ModifyName(object session, string userID, string newUserName, string client_ip)
		{
			assertAdmin(session);
			checkUserName(newUserName);
			ArrayList entries = readEntries();
			string[] e = find(entries, userID);
			if (e == null)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_NOT_EXISTS, "User does not exist; " + userID);
			if (find(entries, newUserName) != null)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_EXIST_NAME, "User " + newUserName + " already exists");
			// Renames the entry in place and keeps its hash, so the password stays the same.
			e[0] = newUserName;
			writeEntries(entries);
			return newUserName;
		}

		/// <summary>
		/// An administrator changes his own password (old one required); another administrator
		/// may reset it.
		/// </summary>
		public bool ModifyPassword(object session, string userID, string oldPassword, string newPassword, string client_ip)
		{
			ArrayList entries = readEntries();
			string[] e = find(entries, userID);
			if (e == null)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_NOT_EXISTS, "User does not exist; " + userID);
			string current = OZLocalRepositoryItem.UserOf(session);
			// The old password is checked when users change their own password or when the caller
			// is not an administrator. When administrator "a" sets the password of "b", the check
			// is skipped.
			if (current == userID || !IsAdministrator(current))
			{
				if (e[1] != hash(oldPassword))
					throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_LOGIN, "Invalid ID or Password. ");
			}
			e[1] = hash(newPassword);
			writeEntries(entries);
			return true;
		}

		public bool ModifyDescription(object session, string userID, string description)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		public bool DeleteUser(object session, string userID, string client_ip)
		{
			assertAdmin(session);
			ArrayList entries = readEntries();
			string[] e = find(entries, userID);
			if (e == null)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_NOT_EXISTS, "User does not exist; " + userID);
			// Because the entry was found, a count of one means it is the only administrator.
			if (entries.Count == 1)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER, "The last administrator cannot be deleted. ");
			entries.Remove(e);
			writeEntries(entries);
			return true;
		}

		public IUserInfo GetUserInfo(object session, string userID)
		{
			return makeInfo(userID, IsAdministrator(userID));
		}

		/// <summary>
		/// Administrators have to give their password; other names have none to check.
		/// </summary>
		public bool CheckPassword(object session, string userID, string password)
		{
			string[] e = find(readEntries(), userID);
			// A name that is not in the file passes with any password.
			if (e == null) return true;
			return e[1] == hash(password);
		}

		/// <summary>
		/// The stored users, i.e. the administrators.
		/// </summary>
		public IUserInfo[] GetUserInfos(object session)
		{
			ArrayList list = new ArrayList();
			// Every stored entry is an administrator, so each one is built with isAdmin true.
			foreach (string[] e in readEntries()) list.Add(makeInfo(e[0], true));
			return (IUserInfo[])list.ToArray(typeof(IUserInfo));
		}

		public bool IsAdministrator(object session, string userID)
		{
			return IsAdministrator(userID);
		}

		/// <summary>
		/// True while no administrator exists yet, i.e. the first one still has to be created
		/// with CreateUser(userid, pwd).
		/// </summary>
		public bool AccountInitialize()
		{
			return readEntries().Count == 0;
		}

		/// <summary>
		/// Adds an administrator; refused when the name exists.
		/// </summary>
		public bool CreateUser(string userid, string pwd)
		{
			checkUserName(userid);
			ArrayList entries = readEntries();
			if (find(entries, userid) != null)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_EXIST_NAME, "User " + userid + " already exists");
			entries.Add(new string[] { userid, hash(pwd) });
			writeEntries(entries);
			log.Info("Created administrator; " + userid);
			return true;
		}

		#endregion
	}
}
