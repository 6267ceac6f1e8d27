/*
 * Manages repository users in relational tables. Each session method gets its command from
 * Cmd(session), checks the caller's rights through _security where it applies, and turns a user
 * name into a row id with UserIdOf. It then runs SQL whose {n} markers take the trailing
 * arguments. Account changes add an audit row through addHistory, tagged with a task number: 10
 * rename, 11 password, 12 delete, 13 grant admin, 14 revoke admin, 1 login. The two methods
 * without a session open their own command with db.Xmoq and commit it themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.repository;
using oz.framework.repositoryex.adapter.impl;
using oz.framework.repositoryex.info;
using ICommand = OZSqlCmd;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter.rdb
{
	/// <summary>
	/// Users in oz_user. Passwords are kept as Base64(SHA-1) (HashUtil); administrators carry
	/// admin_id 0x100000. The virtual "guest" (REPOSITORY_RDB_BUILTIN_GUEST_ACCESS) has no row.
	/// </summary>
	public class OZRDBRepositoryUser : OZRDBRepositoryObject, RepositoryUser
	{
		private static readonly OZLog log = OZLogManager.GetLogger("RDBRepository");

		internal OZRDBRepositoryUser(string alias) : base(alias)
		{
		}

		IRepository IRepositoryUser.Repository
		{
			get { return _repository; }
			// The as-cast means any repository that is not an OZRDBRepositoryAdapter leaves
			// _repository null.
			set { _repository = value as OZRDBRepositoryAdapter; }
		}

		public UserAccess AccessType
		{
			get { return UserAccess.All; }
		}

		private void addHistory(ICommand cmd, int task, string content, string ip, string userName)
		{
			// Values follow oz_user_history's column order: time, task number, content, client
			// address (null stored as empty) and acting user name.
			Exec(cmd, "INSERT INTO oz_user_history VALUES({0}, {1}, {2}, {3}, {4})", DateTime.Now, task, content, ip ?? string.Empty, userName);
		}

		#region IRepositoryUser

		/// <summary>
		/// Creates a user in the root group.
		/// </summary>
		public string CreateUser(object session, string userName, string password, string description)
		{
			// Passes "/" as the group path, so the user lands in the root group.
			return _repository.Group.CreateUser(session, userName, password, "/", description, string.Empty);
		}

		public string ModifyName(object session, string userID, string newUserName, string client_ip)
		{
			ICommand cmd = Cmd(session);
			// Permission is checked before the name is sanitised or looked up, so an unauthorised
			// caller fails even for an unknown user.
			_security.AssertUserPermission(session, UserOf(session), userID, Authority.Write);
			newUserName = db.CheckNameSanity(newUserName);
			int id = UserIdOf(cmd, userID);
			if (id == GuestID) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER, "Guest user can not be renamed.");
			// Names must be unique across all of oz_user, and a clash throws before any row is
			// changed.
			if (Int(Scalar(cmd, "SELECT count(*) FROM oz_user WHERE name = {0}", newUserName)) > 0)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_EXIST_NAME, "User " + newUserName + " already exists");
			string fullPath = Str(Scalar(cmd, "SELECT full_path FROM oz_user WHERE id = {0}", id));
			// full_path is rebuilt from ParentOf the stored path joined with the new name, so the
			// user stays under the same parent.
			Exec(cmd, "UPDATE oz_user SET name = {0}, full_path = {1}, update_time = {2} WHERE id = {3}", newUserName, Join(ParentOf(fullPath), newUserName), DateTime.Now, id);
			// The history content holds the old name and the new one, e.g. "a -> b".
			addHistory(cmd, 10, userID + " -> " + newUserName, client_ip, UserOf(session));
			return newUserName;
		}

		/// <summary>
		/// Users change their own password with the old one; an administrator or group
		/// administrator of the user may reset it.
		/// </summary>
		public bool ModifyPassword(object session, string userID, string oldPassword, string newPassword, string client_ip)
		{
			ICommand cmd = Cmd(session);
			string current = UserOf(session);
			int id = UserIdOf(cmd, userID);
			if (id == GuestID) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER, "Password of guest can not be changed.");
			// Users changing their own password must give the old one to CheckPassword. Anyone
			// else needs write permission on that user instead, and no old password is asked.
			if (current == userID)
			{
				if (!CheckPassword(session, userID, oldPassword))
					throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_LOGIN, "Invalid ID or Password. ");
			}
			else
			{
				_security.AssertUserPermission(session, current, userID, Authority.Write);
			}
			// Only the hash is stored, and a null new password is hashed as the empty string.
			Exec(cmd, "UPDATE oz_user SET passwd = {0}, update_time = {1} WHERE id = {2}", HashUtil.Hash(newPassword ?? string.Empty), DateTime.Now, id);
			addHistory(cmd, 11, userID, client_ip, current);
			return true;
		}

		public bool ModifyDescription(object session, string userID, string description)
		{
			ICommand cmd = Cmd(session);
			_security.AssertUserPermission(session, UserOf(session), userID, Authority.Write);
			// Returns true only when the update touched a row.
			return Exec(cmd, "UPDATE oz_user SET description = {0}, update_time = {1} WHERE id = {2}", description ?? string.Empty, DateTime.Now, UserIdOf(cmd, userID)) > 0;
		}

		public bool DeleteUser(object session, string userID, string client_ip)
		{
			ICommand cmd = Cmd(session);
			string current = UserOf(session);
			_security.AssertUserPermission(session, current, userID, Authority.Write);
			int id = UserIdOf(cmd, userID);
			if (id == GuestID || id == AdminID)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER, "This account can not be deleted; " + userID);
			// Stops deleting an administrator while the count is 1 or less, so at least one
			// administrator row remains.
			if (IsAdministrator(session, userID) && GetAdminCount(session) <= 1)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER, "The last administrator can not be deleted.");
			// Dependent rows go first. Permissions are deleted, categories and groups with org = 1
			// are kept but detached (u_id = -1), and those with org = 0 are deleted with the user.
			Exec(cmd, "DELETE FROM oz_perm_item WHERE executer_id = {0}", id);
			Exec(cmd, "DELETE FROM oz_perm_category WHERE executer_id = {0}", id);
			Exec(cmd, "UPDATE oz_category SET u_id = -1 WHERE u_id = {0} AND org = 1", id);
			Exec(cmd, "DELETE FROM oz_category WHERE u_id = {0} AND org = 0", id);
			Exec(cmd, "UPDATE oz_group SET u_id = -1 WHERE u_id = {0} AND org = 1", id);
			Exec(cmd, "DELETE FROM oz_group WHERE u_id = {0} AND org = 0", id);
			int count = Exec(cmd, "DELETE FROM oz_user WHERE id = {0}", id);
			addHistory(cmd, 12, userID, client_ip, current);
			// False when no oz_user row was deleted, though the history row is written either way.
			return count > 0;
		}

		public IUserInfo GetUserInfo(object session, string userID)
		{
			// The guest has no row, so its info comes from OZRDB instead of a query.
			if (OZRDB.isAccessGuest(userID)) return OZRDB.XFoq();
			List<object[]> rows = Rows(Cmd(session), "SELECT " + UserColumns + " FROM oz_user WHERE name = {0}", userID);
			if (rows.Count == 0)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_NOT_EXISTS, "Name is not exist ;" + userID);
			// Column 12 of UserColumns is compared with AdminID: matching users get ReadWrite
			// authority, all others View.
			return ToUser(Cmd(session), rows[0], Int(rows[0][12]) == AdminID ? Authority.ReadWrite : Authority.View);
		}

		public bool CheckPassword(object session, string userID, string password)
		{
			// The guest passes with "guest", an empty or a null password.
			if (OZRDB.isAccessGuest(userID)) return password == "guest" || string.IsNullOrEmpty(password);
			object stored = Scalar(Cmd(session), "SELECT passwd FROM oz_user WHERE name = {0}", userID);
			// An unknown name gives no stored value and fails the check.
			if (stored == null) return false;
			return Convert.ToString(stored) == HashUtil.Hash(password ?? string.Empty);
		}

		public IUserInfo[] GetUserInfos(object session)
		{
			ICommand cmd = Cmd(session);
			ArrayList list = new ArrayList();
			// Rows with id -1 are left out and the rest sorted by name. The guest, when guest
			// access is on, is added after them.
			foreach (object[] r in Rows(cmd, "SELECT " + UserColumns + " FROM oz_user WHERE id <> -1 ORDER BY name"))
				list.Add(ToUser(cmd, r, Int(r[12]) == AdminID ? Authority.ReadWrite : Authority.View));
			if (OZRDBRepositoryAdapter.RDBGuestAccess) list.Add(OZRDB.XFoq());
			return (IUserInfo[])list.ToArray(typeof(IUserInfo));
		}

		public bool IsAdministrator(object session, string userID)
		{
			if (userID == null || OZRDB.isAccessGuest(userID)) return false;
			return Int(Scalar(Cmd(session), "SELECT admin_id FROM oz_user WHERE name = {0}", userID)) == AdminID;
		}

		/// <summary>
		/// True while the repository has no administrator yet (found by InitTables).
		/// </summary>
		public bool AccountInitialize()
		{
			// The flag is shared as a static on the adapter and is cleared by CreateUser(userid,
			// pwd).
			return OZRDBRepositoryAdapter.AccountInit;
		}

		/// <summary>
		/// Creates the first administrator.
		/// </summary>
		public bool CreateUser(string userid, string pwd)
		{
			userid = db.CheckNameSanity(userid);
			ICommand cmd = db.Xmoq();
			try
			{
				// Refuses when the name is taken or a row with id AdminID exists, so this path
				// creates at most one first administrator.
				if (Int(Scalar(cmd, "SELECT count(*) FROM oz_user WHERE name = {0} OR id = {1}", userid, AdminID)) > 0)
					throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_EXIST_NAME, "User " + userid + " already exists");
				db.CreateUser(cmd, AdminID, 0, userid, "/" + userid, "the administrator of OZServer", pwd ?? string.Empty, true, AdminID);
				db.Commit(ref cmd);
				// The flag is cleared only after Commit succeeds, so a failed insert leaves
				// AccountInitialize reporting true.
				OZRDBRepositoryAdapter.AccountInit = false;
				log.Info("Created administrator; " + userid);
				return true;
			}
			finally
			{
				// When a step throws before Commit, this Rollback undoes the insert, and the
				// exception still reaches the caller.
				db.Rollback(ref cmd);
			}
		}

		#endregion

		#region RepositoryUser

		public IUserInfo[] GetUserInfoListInGroup(object session, string groupID, bool isRecursive)
		{
			ICommand cmd = Cmd(session);
			int gid = MustIdOf(cmd, "oz_group", groupID, "Group");
			// Recursive mode uses the nested-set bounds: every org = 1 group whose lft lies
			// between the chosen group's lft and rgt contributes its users, the group itself
			// included. Replace prefixes each column after the first with "u.", so "id, name"
			// becomes "u.id, u.name" after the literal "u.".
			string sql = isRecursive
				? "SELECT u." + UserColumns.Replace(", ", ", u.") + " FROM oz_user u, oz_group g, oz_group p WHERE p.id = {0} AND g.lft BETWEEN p.lft AND p.rgt AND g.org = 1 AND u.p_id = g.id AND u.id <> -1 ORDER BY u.name"
				: "SELECT " + UserColumns + " FROM oz_user WHERE p_id = {0} AND id <> -1 ORDER BY name";
			ArrayList list = new ArrayList();
			foreach (object[] r in Rows(cmd, sql, gid))
				list.Add(ToUser(cmd, r, Int(r[12]) == AdminID ? Authority.ReadWrite : Authority.View));
			return (IUserInfo[])list.ToArray(typeof(IUserInfo));
		}

		public bool AddAdmin(object session, string userID, string client_ip)
		{
			ICommand cmd = Cmd(session);
			// Only an administrator may grant, and no separate permission on the target user is
			// checked.
			_security.AssertAdministrativePermission(session, UserOf(session));
			int id = UserIdOf(cmd, userID);
			if (id == GuestID) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER, "Guest can not be an administrator.");
			Exec(cmd, "UPDATE oz_user SET admin_id = {0}, update_time = {1} WHERE id = {2}", AdminID, DateTime.Now, id);
			addHistory(cmd, 13, userID, client_ip, UserOf(session));
			return true;
		}

		public bool RemoveAdmin(object session, string userID, string client_ip)
		{
			ICommand cmd = Cmd(session);
			_security.AssertAdministrativePermission(session, UserOf(session));
			int id = UserIdOf(cmd, userID);
			// The row whose id equals AdminID always keeps its admin status.
			if (id == AdminID) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER, "Removing admin account is not allowed. ");
			// The count is checked first, so with two or more administrators the IsAdministrator
			// query is skipped.
			if (GetAdminCount(session) <= 1 && IsAdministrator(session, userID))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER, "The last administrator can not be removed.");
			// -1 marks a non-administrator.
			Exec(cmd, "UPDATE oz_user SET admin_id = -1, update_time = {0} WHERE id = {1}", DateTime.Now, id);
			addHistory(cmd, 14, userID, client_ip, UserOf(session));
			return true;
		}

		/// <summary>
		/// allowip is the list read by OZString.GetAllowip in CheckRepositoryAllowip; empty allows
		/// every address.
		/// </summary>
		public bool ModifyAllowip(object session, string userID, string allowip, string client_ip)
		{
			ICommand cmd = Cmd(session);
			_security.AssertAdministrativePermission(session, UserOf(session));
			// A null list is stored as empty, and the method returns true only when a row was
			// updated.
			return Exec(cmd, "UPDATE oz_user SET allow_ip = {0}, update_time = {1} WHERE id = {2}", allowip ?? string.Empty, DateTime.Now, UserIdOf(cmd, userID)) > 0;
		}

		public bool IsExternalLogin()
		{
			// False when no repository has been attached.
			return _repository != null && _repository.UseExternalLogin;
		}

		public int GetAdminCount(object session)
		{
			return Int(Scalar(Cmd(session), "SELECT count(*) FROM oz_user WHERE admin_id = {0}", AdminID));
		}

		public IUserInfo[] GetAdminList(object session)
		{
			ICommand cmd = Cmd(session);
			ArrayList list = new ArrayList();
			foreach (object[] r in Rows(cmd, "SELECT " + UserColumns + " FROM oz_user WHERE admin_id = {0} ORDER BY name", AdminID))
				list.Add(ToUser(cmd, r, Authority.ReadWrite));
			return (IUserInfo[])list.ToArray(typeof(IUserInfo));
		}

		/// <summary>
		/// Audit rows of oz_user_history; empty filters match all. Dates are parsed as dates.
		/// </summary>
		public IUserHistoryInfo[] GetUserHistory(object session, string userID, string sDate, string eDate, string taskCategory, string ip)
		{
			ICommand cmd = Cmd(session);
			_security.AssertAdministrativePermission(session, UserOf(session));
			System.Text.StringBuilder sql = new System.Text.StringBuilder("SELECT create_date, task_category, task_content, ip, user_id FROM oz_user_history WHERE 1 = 1");
			ArrayList args = new ArrayList();
			DateTime d;
			// Each filter adds a placeholder numbered by args.Count, then its value, keeping
			// marker and argument in step. With userID empty and sDate and ip given, the clauses
			// are "create_date >= {0}" and "ip = {1}".
			if (!string.IsNullOrEmpty(userID)) { sql.Append(" AND user_id = {" + args.Count + "}"); args.Add(userID); }
			// A start date that fails to parse is dropped silently, which widens the search
			// instead of failing.
			if (!string.IsNullOrEmpty(sDate) && DateTime.TryParse(sDate, out d)) { sql.Append(" AND create_date >= {" + args.Count + "}"); args.Add(d); }
			// The end bound is exclusive. A date with no time of day moves to the next midnight so
			// the whole end day is included, while a given time is used as is.
			if (!string.IsNullOrEmpty(eDate) && DateTime.TryParse(eDate, out d)) { sql.Append(" AND create_date < {" + args.Count + "}"); args.Add(d.TimeOfDay == TimeSpan.Zero ? d.AddDays(1) : d); }
			int task;
			// A non-numeric category is ignored.
			if (!string.IsNullOrEmpty(taskCategory) && int.TryParse(taskCategory, out task)) { sql.Append(" AND task_category = {" + args.Count + "}"); args.Add(task); }
			if (!string.IsNullOrEmpty(ip)) { sql.Append(" AND ip = {" + args.Count + "}"); args.Add(ip); }
			sql.Append(" ORDER BY create_date");

			ArrayList list = new ArrayList();
			foreach (object[] r in Rows(cmd, sql.ToString(), args.ToArray()))
			{
				OZUserHistoryInfo info = new OZUserHistoryInfo();
				info.CreateDate = Time(r[0]);
				// TaskCategory comes back as the text of the stored number.
				info.TaskCategory = Convert.ToString(r[1]);
				info.TaskContent = Str(r[2]);
				info.IP = Str(r[3]);
				info.UserID = Str(r[4]);
				list.Add(info);
			}
			return (IUserHistoryInfo[])list.ToArray(typeof(IUserHistoryInfo));
		}

		/// <summary>
		/// Records a login of the given user (task category 1).
		/// </summary>
		public void AddUserLoginHistory(string session, string client_ip)
		{
			// Runs outside any session, on its own command committed here.
			ICommand cmd = db.Xmoq();
			try
			{
				// The session argument is a user name here and is stored as both the content and
				// the acting user.
				addHistory(cmd, 1, session, client_ip, session);
				db.Commit(ref cmd);
			}
			finally
			{
				db.Rollback(ref cmd);
			}
		}

		#endregion
	}
}
