/*
 * Reads and toggles a per-user login flag in the oz_user table of a database opened by alias.
 * Enabling and disabling first ask the permission checker to assert write authority for the
 * session's user, resolved through the repository adapter, over the target user. Only then do they
 * run an UPDATE, and any failure is rethrown as a repository exception. The permission checker and
 * Repository both start null, so both must be set before these calls. Reading the flag skips the
 * database for guests; otherwise it runs a scalar query on the adapter's command.
 */
using System;

using oz.framework.errorcode;
using oz.util;
using oz.framework.repository;
using AccessManager = OZRDB;
using OZRDBPermissionChecker = oz.framework.repositoryex.adapter.ZOZPermissionCheckor;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter.rdb
{
	public class OZRDBRepositoryMultiLoginUser : IRepositoryMultiLoginUser
	{
        private AccessManager db;      // for access to the database
        /// <summary>
        /// Assigned only through the write-only PermissionChecker property.
        /// </summary>
        private OZRDBPermissionChecker _security = null;
		private OZRDBRepositoryAdapter _repository = null;

		internal OZRDBRepositoryMultiLoginUser(string alias)
		{
            this.db = new AccessManager(alias);
		}

        internal OZRDBPermissionChecker PermissionChecker
        {
            set
            {
                this._security = value;
            }
        }

        IRepository IRepositoryMultiLoginUser.Repository
        {
            get { return this._repository; }
            // Because of the as cast, a repository of any other type leaves the field null.
            set { this._repository = value as OZRDBRepositoryAdapter; }
        }

        internal OZRDBRepositoryAdapter Repository
        {
            get { return this._repository; }
            set { this._repository = value; }
        }

        MultiLoginAccess IRepositoryMultiLoginUser.AccessType
        {
            // Always reports All, whatever the session or user.
            get { return MultiLoginAccess.All; }
        }

        [ErrorCode(OZErrorCode.MNGR_REPOSITORY_USER_DISABLELOGIN)]
        public void DisableLogin(object session, string userID)
        {
            this._security.AssertUserPermission(session, this.Repository.GetUserName(session), userID, Authority.Write);
            try
            {
                // The user ID goes through OZString.ToQueryString before being joined into the
                // statement; 0 marks login as disabled.
                this.db.Update("UPDATE oz_user SET login_enabled = 0  WHERE name = " + OZString.ToQueryString(userID));
            }
            catch (Exception ex)
            {
                throw OZRepositoryException.Create("Failed to disable login. ", ex);
            }
        }

        [ErrorCode(OZErrorCode.MNGR_REPOSITORY_USER_ENABLELOGIN)]
        public void EnableLogin(object session, string userID)
        {
            this._security.AssertUserPermission(session, this.Repository.GetUserName(session), userID, Authority.Write);
            try
            {
                this.db.Update("UPDATE oz_user SET login_enabled = 1  WHERE name = " + OZString.ToQueryString(userID));
            }
            catch (Exception ex)
            {
                throw OZRepositoryException.Create("Failed to enable login. ", ex);
            }
        }

        public bool IsLoginEnabled(object session, string userID)
        {
            // Guest IDs count as enabled without any database read.
            if ( AccessManager.isAccessGuest(userID) )
            {
                return true;
            }
            object result = this.db.ExecuteScalar(this.Repository.GetCommand(session), "SELECT login_enabled FROM oz_user WHERE name = " + OZString.ToQueryString(userID));
            // A null scalar means no row matched that name, which is raised as an error rather
            // than returned as false.
            if (result == null)
            {
                throw new OZRepositoryException("There's no sucn an account; " + userID);
            }
            // Only a stored value of 1 counts as enabled; for example, 0 or 2 returns false.
            return 1 == Convert.ToInt32(result);
        }
    }
}
