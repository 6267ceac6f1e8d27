/*
 * Connects an external login plug-in to the repository's user creation and password checks, and
 * keeps the relational user tables in step with it. The constructor opens a database handle for
 * the given alias and records whether a plug-in was supplied, which UseExternal reports. Both
 * create methods first check oz_user for a row with the same name and then ask the plug-in to
 * create the account. Only when the plug-in gives a non-empty answer do they write the user row
 * and commit; any exception rolls back and is rethrown as a repository exception.
 * CreateUserInGroup needs PermissionChecker and Repository to be set first, because it uses them
 * for the write check and the per-session command.
 */
using System;

using oz.framework.repositoryex.info;
using oz.framework.repositoryex;
using oz.framework.repository;

using oz.framework.log;
using oz.util;

using oz.framework.errorcode;
using oz.external.login;

using oz.framework.repositoryex.adapter.rdb;
using oz.framework.repositoryex.adapter;
using OZSql = OZRDB;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter
{
	public class ZOZRepositoryExternalLogin : IReposiotryExternalLogin
	{
		/// <summary>
		/// One logger for the class, also handed to each plug-in call so the plug-in writes to the
		/// same log.
		/// </summary>
		private static readonly OZLog log = OZLogManager.GetLogger("RepositoryExternalLogin");
		

		/// <summary>
		/// Created in the constructor from the alias, and used for all SQL and name checks.
		/// </summary>
		private OZSql db = null;
		private oz.external.login.OZRepositoryExternalLogin externallogin = null;
		/// <summary>
		/// Set only in the constructor, to true whenever a plug-in object was passed in.
		/// </summary>
		private Boolean isAfterLoginExternal = false;
    /// <summary>
    /// Has no getter and must be assigned through PermissionChecker before CreateUserInGroup runs.
    /// </summary>
    private ZOZPermissionCheckor permissionChecker;
		private OZRDBRepositoryAdapter repositoryAdapter;


		internal ZOZRepositoryExternalLogin(string alias, oz.external.login.OZRepositoryExternalLogin externallogin)
		{
			this.db = new OZSql(alias);
      this.externallogin = externallogin;
			if (externallogin != null)
			{
				this.isAfterLoginExternal = true;
			}
		}

		internal ZOZPermissionCheckor PermissionChecker 
		{
			set	{ this.permissionChecker = value; }
		}

		/// <summary>
		/// The setter uses "as", so a repository that is not an OZRDBRepositoryAdapter is stored as
		/// null.
		/// </summary>
		IRepository IReposiotryExternalLogin.Repository 
		{
			get { return this.repositoryAdapter; }
			set { this.repositoryAdapter = value as OZRDBRepositoryAdapter; }
		}


		internal OZRDBRepositoryAdapter Repository 
		{
			get { return this.repositoryAdapter; }
			set { this.repositoryAdapter = value; }
		}



		#region Create User

		public Boolean CreateUser(String userid, string pwd)
		{

			// Every statement below runs on this command, which is committed on success or rolled
			// back in the catch.
			OZSqlCmd command = this.db.Xmoq();
			
			try
			{		
				// 이름 총돌 방지
				String stringQuery = "SELECT count(*) FROM oz_user WHERE name = " + OZString.ToQueryString(userid);
				// Any count above zero stops the method before the plug-in is called, so no
				// external account is created for a clashing name.
				int numberExistingName = Convert.ToInt32(this.db.ExecuteScalar(command, stringQuery));
				if (numberExistingName > 0)
				{
					log.Error("User " + userid + " already exists");
					throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_EXIST_NAME, "User " + userid + " already exists");
				}

				//
				// Try External Login, once the name check has passed
				//
				String stringError = this.externallogin.CreateUser(log, userid, pwd);

				// The plug-in answers the ID on success and null on failure (OZRepositoryExternalLogin).
				if (OZString.IsNullOrEmpty(stringError))
					throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_CREATE, "The external login refused the user; " + userid);
		
				// Writes the user with the fixed id 1048576 under parent 0 and path "/" + userid,
				// after the plug-in account already exists.
				this.db.CreateUser(command, 1048576, 0, userid, "/" + userid, "the administrator of OZServer", pwd, true, 1048576);

				this.db.Commit(ref command);
        // Clears the adapter's static AccountInit flag, but only after the commit has succeeded.
        oz.framework.repositoryex.adapter.rdb.OZRDBRepositoryAdapter.AccountInit = false;

				return false;
			}
			catch (Exception e)
			{
				log.Error(e.Message);
				// The rethrown exception carries only the message of the original error, not the
				// error itself.
				this.db.Rollback(ref command);
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_CREATE, e.Message);
			}
		}

		#endregion


		#region External Login Check Password

		/// <summary>
		/// Leaves the check to the plug-in: a null or empty answer throws a login error, and any
		/// other answer returns null.
		/// </summary>
		public String CheckPassword(String userID, String password)
		{
			//
			// Try External Login
			//
			String stringError = this.externallogin.Login(log, userID, password);
			// The plug-in answers the ID on success and null on failure; the adapter takes an
			// empty answer as success.
			if (OZString.IsNullOrEmpty(stringError))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_LOGIN, "Invalid ID or Password. ");
			return null;
			}
		#endregion
		#region External Login Creat User in a Group
		//add External Login
		public String CreateUserInGroup(Object session, String userName, String password, String groupID, String description, String client_ip)
		{
			log.Info("Creating user '" + userName + "' under '" + groupID + "'.");

			// The session's user must have write authority on the target group, checked before any
			// name or database work.
			this.permissionChecker.AssertGroupPermission(
				session,
				this.Repository.GetUserName(session),
				groupID,
				Authority.Write);

			if (OZSql.isAccessGuest(userName))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_CREATE, "Guest user can not added.");

			db.CheckNameSanity(userName);

			try
			{
				string loginUserName = this.Repository.GetUserName(session);
				// The second element of the returned array is compared later with 1048576 to
				// decide whether a history row is written.
				int[] adminInfo = this.db.GetAdminID(this.Repository.GetCommand(session), loginUserName);
				int andminID = adminInfo[1];

				String stringQuery = "SELECT count(*) FROM oz_user WHERE name = " + OZString.ToQueryString(userName);
				int numberExistingName = Convert.ToInt32(this.db.ExecuteScalar(this.Repository.GetCommand(session), stringQuery));
				if (numberExistingName > 0)
				{
					throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_EXIST_NAME, "User " + userName + " already exists");
				}

				//
				// Try External Login, once the permission and name checks have passed
				//
				String stringError = this.externallogin.CreateUser(log, userName, password);

				// The plug-in answers the ID on success and null on failure (OZRepositoryExternalLogin).
				if (OZString.IsNullOrEmpty(stringError))
					throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_CREATE, "The external login refused the user; " + userName);
		
				stringQuery = "SELECT id FROM oz_group WHERE full_path = " + OZString.ToQueryString(groupID);
				int parentID = Convert.ToInt32(this.db.ExecuteScalar(this.Repository.GetCommand(session), stringQuery));

				#region calc params to add user

				// A full path of "/guest" gets the fixed id 1048577; every other path gets an id
				// from GetUniqueID over the ids that GetIDs returns for the path.
				String fullPath = OZString.MakeCategoryPath(groupID, userName);
				int[] ids = null;
				int newID = -1;
				if ("/guest".Equals(fullPath))
				{
					newID = 1048577;
				}
				else
				{
					ids = db.GetIDs(fullPath);
					newID = db.GetUniqueID(Repository.GetCommand(session), "oz_user", ids);
				}
				#endregion

				this.db.CreateUser(this.Repository.GetCommand(session), newID, parentID, userName, fullPath, description, password, true, -1);
				// The history insert below runs on the same command after this commit, and this
				// method does not commit it.
				this.Repository.GetCommand(session).Commit();

				if (newID == 1048577)
				{
					// Creating "/guest" clears the adapter's static RDBGuestAccess flag.
					OZRDBRepositoryAdapter.RDBGuestAccess = false;
				}

				//
				// OZServer history 등록
				//
				if (1048576 == andminID)
				{
					string newUserName = OZString.ToQueryString(userName);
					// A null IP becomes an empty string, and single quotes are doubled, because
					// the value is placed between quotes in the SQL.
					string safeClientIP = (client_ip == null) ? String.Empty : client_ip.Replace("'", "''");

					// Row values in order: current date-time, the code 9, the new user's name, the
					// client IP, and the creating user's name.
					string historyQuery = "INSERT INTO oz_user_history VALUES(" + 
						this.db.CurrentDateTime 
						+ "," + 9 
						+ "," + newUserName 
						+ ",'" + safeClientIP +"',"
						+ OZString.ToQueryString(loginUserName) + ")";

					db.Update(this.Repository.GetCommand(session), historyQuery);
				}
				return userName;
			}
			catch (Exception e)
			{
				// Rolls back the session command and wraps the error with
				// OZRepositoryException.Create.
				this.Repository.GetCommand(session).Rollback();
				throw OZRepositoryException.Create("Failed to create user. ", e);
			}

		}
		#endregion
		#region External Login Use Check
		public Boolean UseExternal()
		{
			return isAfterLoginExternal;
		}
		#endregion
	}
}
