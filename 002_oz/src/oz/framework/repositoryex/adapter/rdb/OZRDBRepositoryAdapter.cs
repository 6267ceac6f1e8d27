/*
 * Repository adapter backed by a relational database under a configured alias. Setting Property
 * builds the database wrapper and the per-area components, gives them one shared permission
 * checker, normalises boolean settings and may load an external login class; Open must follow to
 * create tables and check the OZR limit. Login verifies the password and multi-login rule, records
 * a key in an in-memory session pool and marks the user logged in; Logout reverses this. Sessions
 * are TransactionHelper objects whose command DestroySession commits or rolls back.
 */
using System;
using System.Collections;
using System.Web;
using oz.external.login;
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.repositoryex.auth;
using oz.framework.repositoryex.info;
using oz.server;
using oz.util;
using AssemblyManager = zWjZ;
using ICommand = OZSqlCmd;
using TransactionHelper = oz.framework.repositoryex.adapter.ZUserSession;
using OZRDBPermissionChecker = oz.framework.repositoryex.adapter.ZOZPermissionCheckor;
using OZExternalLogin = oz.framework.repositoryex.adapter.ZOZRepositoryExternalLogin;
using OZRepositoryException = RepositoryException;
using OZServerSecurityPolicy = oz.server.OZService;

namespace oz.framework.repositoryex.adapter.rdb {

	/// <summary>
	/// Adapter for RDBMS type repository server.
	/// </summary>
	public class OZRDBRepositoryAdapter : IRepository, IOZServerSessionFactory {
        #region :: Constants(new) :: ------------------------------------------------------------------
        /// <summary>
        /// Session pool keys join the session id and user name with this, e.g. "123" and "admin"
        /// give "123\r\n\tadmin".
        /// </summary>
        internal const string SessionPoolKeySeparator = "\r\n\t";
        #endregion

		#region :: Variables :: ----------------------------------------------------
		public string _root = string.Empty;

		internal OZRDB db;
		private string _alias;
		/// <summary>
		/// Only the keys matter; values are always empty strings. The table is per instance and not
		/// synchronised.
		/// </summary>
		internal IDictionary _session = new Hashtable();
		
		/// <summary>
		/// Static, so the guest-access setting from the latest Property assignment applies to every
		/// adapter instance.
		/// </summary>
		private static bool _accessRDBGuest = false;

		protected bool _useExteranlLogin;
		protected OZRepositoryExternalLogin _externalLoginImpl;
		
		internal IStringDictionary props;
		protected OZRDBRepositoryAuthority _auth;
		protected OZRDBRepositoryItem _item;
		protected OZRDBRepositoryHistory _history;
		protected OZRDBRepositoryUser _user;
		protected OZRDBRepositoryMultiLoginUser _multiUser;
		protected OZRDBRepositoryGroup _group;
		protected OZRDBRepositoryCategory _category;
        protected OZExternalLogin _externalLogin;

        /// <summary>
        /// Set only by Open when the stored OZR count exceeds the limit; exposed through
        /// ISOZRLimitFail.
        /// </summary>
        protected bool _isOZRLimitFail = false;
		#endregion

		#region :: Properties :: -------------------------------------------------------

		internal string Alias {
			get {
				return _alias;
			}
			set {
				_alias = value;
			}
		}

		internal static bool RDBGuestAccess {
			get {
				return _accessRDBGuest;
			}
			set {
				_accessRDBGuest = value;
			}
		}

		internal static bool AccountInit
		{
			get { return _accountInit; }
			set { _accountInit = value; }
		}

		internal bool UseExternalLogin {
			get {
				return _useExteranlLogin;
			}
		}

		internal OZRepositoryExternalLogin ExternalLoginImpl {
			get {
				return _externalLoginImpl;
			}
		}
		#endregion getter setter

		#region :: Common Implementation :: --------------------------------------------

		/// <summary>
		/// Action throughout hole class.
		/// </summary>
		private static readonly OZLog log = OZLogManager.GetLogger("RDBRepository");

		/// <summary>
		/// The field that examine whether System Account is initialized or not.
		/// </summary>
		private static bool _accountInit = false;


		#endregion


		#region -- IRepository --------------------------------------------------------

		public virtual IStringDictionary Property {
			get {
				return props;
			}
			set {
				props = value;

				// Init REPOSITORY_FILE_PATH
                _root = value.ContainsKey("REPOSITORY_FILE_PATH") ? value["REPOSITORY_FILE_PATH"] : "%OZ_HOME%/repository_files/";
                // A path starting with a backslash, such as a UNC share, is kept verbatim; any
                // other path has its OZ_HOME placeholder replaced.
                if ( !_root.StartsWith("\\") )  // server or file
                {
                    _root = PathFinder.ReplaceOZHOME(_root);
                }

				// Init database properties

				_alias = value["REPOSITORY_DB_ALIAS"];
				// props and _root are already replaced when this throws, but no components are
				// built.
				if(OZString.IsNullOrEmpty(_alias)) {
					throw new OZRepositoryException(
						OZErrorCode.MNGR_REPOSITORY_DB_EMPTY_ALIAS,
						"Repository db alias is empty.");
				}

				db = new OZRDB(_alias);
				_user = new OZRDBRepositoryUser(_alias);
				_multiUser = new OZRDBRepositoryMultiLoginUser(_alias);
				_group = new OZRDBRepositoryGroup(_alias);

				_item = new OZRDBRepositoryItem(_alias, value);
				_auth = new OZRDBRepositoryAuthority(_alias);
				_history = new OZRDBRepositoryHistory(_alias);
				_category = new OZRDBRepositoryCategory(_alias);

				// The same authority object is passed for all four authority roles, matching the
				// four authority properties below.
				OZRDBPermissionChecker checker = new OZRDBPermissionChecker(_category,_item
					,_group,_user,_auth,_auth,_auth,_auth);

				_category.PermissionChecker = checker;
				_item.PermissionChecker = checker;
				_group.PermissionChecker = checker;
				_user.PermissionChecker = checker;
				_auth.PermissionChecker = checker;
				_history.PermissionChecker = checker;
				_multiUser.PermissionChecker = checker;

				// A missing value defaults to true, and anything other than a case-insensitive
				// "false" becomes "true". For example, "FALSE" is stored as "false" and "yes" as
				// "true".
				if(value["REPOSITORY_RDB_BUILTIN_GUEST_ACCESS"] == null) {
					value["REPOSITORY_RDB_BUILTIN_GUEST_ACCESS"] = "true";
				}

				if(OZString.EqualsIgnoreCase("false", value["REPOSITORY_RDB_BUILTIN_GUEST_ACCESS"])) {
						RDBGuestAccess = false;
					value["REPOSITORY_RDB_BUILTIN_GUEST_ACCESS"] = "false";
				} else {
						RDBGuestAccess = true;
					value["REPOSITORY_RDB_BUILTIN_GUEST_ACCESS"] = "true";
				}
				// Init external login library file path
				if(value["OZ_EXTERNAL_LOGIN.Active"] == null) {
					value["OZ_EXTERNAL_LOGIN.Active"] = "false";
				}
				// Same normalisation for external login. When inactive, Class is blanked so the
				// lookup below finds it empty.
				if(OZString.EqualsIgnoreCase("false", value["OZ_EXTERNAL_LOGIN.Active"])) {
					_useExteranlLogin = false;
					value["OZ_EXTERNAL_LOGIN.Active"] = "false";
					value["OZ_EXTERNAL_LOGIN.Class"] = "";
				} else {
					_useExteranlLogin = true;
					value["OZ_EXTERNAL_LOGIN.Active"] = "true";
				}

				// props is the same dictionary as value at this point, so the blanking above is
				// seen here; an empty class disables external login even when Active is true.
				string ozExternalLoginClass = props.ContainsKey("OZ_EXTERNAL_LOGIN.Class")
					? props["OZ_EXTERNAL_LOGIN.Class"] : string.Empty;
                if (OZString.IsNullOrEmpty(ozExternalLoginClass))
                    _useExteranlLogin = false;

				object impl;
				if(_useExteranlLogin) {
					value["OZ_EXTERNAL_LOGIN.Class"] = ozExternalLoginClass;

					impl = null;
					try {
						// Any load error is logged and turns external login off instead of failing
						// the whole setter.
						impl = AssemblyManager.AssemblyManager.Load(ozExternalLoginClass);
						if(impl is OZRepositoryExternalLogin) {
							_externalLoginImpl = (OZRepositoryExternalLogin)impl;
							log.Debug("Resolved interface");
							_useExteranlLogin = true;
						}
					} catch(Exception ex) {
						log.Error("VALNOLIN ExternalLogin class loading error : " + ex.Message,
							ex);
						_useExteranlLogin = false;
					}
				}


				// Built in every case, so ExternalLogin is never null after setup, though its
				// implementation may be unset.
				_externalLogin = new OZExternalLogin(_alias, _externalLoginImpl);
				_externalLogin.PermissionChecker = checker;

				if(value["REPOSITORY_ITEM_CATEGORY_ACCESS_PERMISSIONS"] == null) {
					value["REPOSITORY_ITEM_CATEGORY_ACCESS_PERMISSIONS"] = "true";
				}

				if(OZString.EqualsIgnoreCase("false", value["REPOSITORY_ITEM_CATEGORY_ACCESS_PERMISSIONS"])) {
					value["REPOSITORY_ITEM_CATEGORY_ACCESS_PERMISSIONS"] = "false";
				} else {
					value["REPOSITORY_ITEM_CATEGORY_ACCESS_PERMISSIONS"] = "true";
				}


				#region OZR on Server Disk

				// A missing distribute path is stored as empty and the setter returns here,
				// skipping the disk check.
				if (value["REPOSITORY_DISTRIBUTE_PATH"] == null)
				{
					value["REPOSITORY_DISTRIBUTE_PATH"] = "";
					return;
				}

				// Repository 타입이 서버 디스크인 경우, 지정된 경로에 실제로 접근가능한지 확인.
				string tmpDir = value["REPOSITORY_DISTRIBUTE_PATH"];

                // 경로가 없을 시
                if (!System.IO.Directory.Exists(tmpDir))
                {
                    // A path that does not exist is created and deleted once to prove it can be
                    // created; if either step fails, the path is stored as empty. An existing path
                    // is kept without a check.
                    try
                    {
                        // 디렉토리 생성 시도
                        System.IO.Directory.CreateDirectory(tmpDir);
                        // 디렉토리 삭제
                        System.IO.Directory.Delete(tmpDir);
                    }
                    catch (Exception)
                    {
                        // 생성 실패
                        tmpDir = "";
                    }
                }

				value["REPOSITORY_DISTRIBUTE_PATH"] = tmpDir;

				#endregion


			}
		}


		/// <summary>
		/// Gets repository adapter version
		/// </summary>
		public int Version {
			get {
				// A fixed number reported as the adapter version.
				return 20070901; 
			}
		}

		/// <summary>
		/// Open repository. Initialize tables and so on.
		/// </summary>
		/// <exception cref="OZRepositoryException">
		/// Failed to init repository db.
		/// </exception>
		[ErrorCode(OZErrorCode.MNGR_REPOSITORY_GENERAL)]
		public virtual void Open() {

			log.Info("Starting rdb type repository. ");

			// Rollback in finally also runs after a successful Commit; any failure is rethrown
			// wrapped as a repository exception, so Open stops before the limit check.
			ICommand cmd = db.Xmoq();
			try {
				db.InitTables(cmd, Property);
				db.Commit(ref cmd);
				log.Info("Success to initialize repository tables. ");
			} catch(Exception ex) {
				throw OZRepositoryException.Create(
					"Failed to init repository tables. ", ex);
			} finally {
				db.Rollback(ref cmd);
			}


			// The OZR limit check is skipped on a bare server, a limit of zero or less disables
			// it, and errors from the check are swallowed so Open still succeeds.
			if (!OZSystem.IsBareServer)
			{
				cmd = db.Xmoq();
				try
				{
					if (OZServerSecurityPolicy.OZRLimitCount > 0)
					{
						if (db.GetOZRCount(cmd) > OZServerSecurityPolicy.OZRLimitCount)
						{
							_isOZRLimitFail = true;
							log.Error("The number of allowed OZR files has been exceeded.");
                        }
                    }

					db.Commit(ref cmd);
                }
				catch (Exception) { 
					// Do nothing
				} finally
				{
					db.Rollback(ref cmd);
				}
            }
		}


		/// <summary>
		/// Close this repository adapter.
		/// </summary>
		public void Close() {
			log.Info("Closing repository. ");
		}

		#endregion IRepository

		#region -- Security Init --------------------------------------------------------

		#region Temporary
		/// <summary>
		/// Check whether input id and pwd are right or not
		/// </summary>
		/// <param name="id"></param>
		/// <param name="pwd"></param>
		/// <returns></returns>
		public bool isAdminPasswordCheck(string id, string pwd) {
			// If CheckPassword throws, this command is neither committed nor rolled back here.
			TransactionHelper helper = new TransactionHelper(id, 
				db.Xmoq());
			bool result = User.CheckPassword(helper, id, pwd);
			db.Commit(helper.Command);
			return result;

		}
		#endregion Temporary

		/// <summary>
		/// Check whether input id is administrator or not
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool IsAdministrator(string id) {
			TransactionHelper helper = new TransactionHelper(id,
				db.Xmoq());
			bool result = User.IsAdministrator(helper, id);
			db.Commit(helper.Command);
			return result;
		}
		#endregion :: Security Init ::

		#region -- Session management --

		/// <summary>
		/// Each call opens a new command; the caller owns the returned helper and should end it
		/// through DestroySession.
		/// </summary>
		public object GetSession(string id) {
			TransactionHelper helper = new TransactionHelper(id,
				db.Xmoq());
			return helper;
		}

		/// <summary>
		/// On success the helper returns with its command still open for the caller to finish; on
		/// any failure the command is rolled back and the exception rethrown.
		/// </summary>
		public virtual object Login(string userName, string password, ILoginInfo loginInfo,
			HttpContext context, string client_ip) {

			TransactionHelper helper = new TransactionHelper(userName,
				db.Xmoq());

			try {

				if(UseExternalLogin) {
					// The external checker signals failure by returning a non-empty string.
					if(!OZString.IsNullOrEmpty(ExternalLogin.CheckPassword(userName, password))) {
						throw new OZRepositoryException(
							OZErrorCode.MNGR_REPOSITORY_USER_LOGIN,
							"Invalid ID or Password. ");
					}
				} else if(!User.CheckPassword(helper, userName, password)) {
					throw new OZRepositoryException(
						OZErrorCode.MNGR_REPOSITORY_USER_LOGIN,
						"Invalid ID or Password. ");
				}

				// The key comes from loginInfo, not from the userName argument, so both must
				// describe the same user.
				string sessionKey = loginInfo.SessionID + SessionPoolKeySeparator + loginInfo.UserName;

				// Check login count
				if(!MultiLoginUser.IsLoginEnabled(helper, userName)) {
					throw new OZRepositoryException(
						OZErrorCode.MNGR_REPOSITORY_USER_LOGIN,
						"Login is not allowed to " + userName);
				}

				// Add session info to session pool.
				if(!_session.Contains(sessionKey)) {
					_session[sessionKey] = string.Empty;

					// update oz_user table 


					if (!OZRDB.isAccessGuest(userName))
					{
						db.Update(helper.Command,
						"UPDATE oz_user " +
						"   SET user_session = " + Convert.ToInt64(loginInfo.SessionID) + "," +
						"        is_logged_in = 1," +
						"        login_ip = " + OZString.ToQueryString(loginInfo.ClientIP) + "," +
						"        last_login_time = " + db.CurrentDateTime + " " +
						"WHERE id = " + db.GetUserID(helper.Command, loginInfo.UserName)
						);
						helper.Command.Commit();
					}
				}				

				return helper;
			} catch(Exception) {
				db.Rollback(helper.Command);
				throw;
			}
		}


		public bool Logout(object session, string userName, ILoginInfo loginInfo,
			HttpContext context, string client_ip) {

			string sessionKey = loginInfo.SessionID + SessionPoolKeySeparator + loginInfo.UserName;

			// An unknown key returns true with no database work, so repeated logouts are harmless.
			if(!_session.Contains(sessionKey)) {
				// Already logged out
				return true;
			}
			_session.Remove(sessionKey);

			// update oz_user table.
			if (!OZRDB.isAccessGuest(userName)) {
				// Non guest user.
				//Update user_session = 0, is_logged_in = 0
				int t = db.Update(
						"UPDATE oz_user " +
						"SET user_session = 0, is_logged_in = 0 " +
						" WHERE id = " + db.GetUserID(GetCommand(session), loginInfo.UserName)

                );

				#region //////////////////////////////////////////////////////////////////////////
				//////////user logout > insert system History Log////////
		
				int[] authkey = db.GetAdminID(GetCommand(session), userName);
				int adminrole = authkey[1];
				// A history row is written only when the second element of authkey equals 0x10 to
				// the fifth power, i.e. 1048576.
				if(0x10*0x10*0x10*0x10*0x10 == adminrole) 
				{
					string uname = OZString.ToQueryString(userName);
				
					string strInsertProjectAuthSql;
					
					strInsertProjectAuthSql = "INSERT INTO oz_user_history VALUES("
						+ db.CurrentDateTime + ","
				        + 2 + ","
                        + uname + ","
						+ OZString.ToQueryString(client_ip) + ","
						+ OZString.ToQueryString(userName) + ")";

					db.Update(GetCommand(session), strInsertProjectAuthSql);

				}
				#endregion

				// Reports success only when the update touched exactly one user row.
				return (1 == t);
			} else {
				return true;
			}

		}
		#endregion

		#region :: user authority init :: -------------------------------------------

		/// <summary>
		/// All four authority views are served by the same object.
		/// </summary>
		public IRepositoryGroupAuthorityToCategory GroupAuthorityToCategory {
			get {
				return _auth;
			}
		}
		public IRepositoryGroupAuthorityToItem GroupAuthorityToItem {
			get {
				return _auth;
			}
		}
		public IRepositoryUserAuthorityToCategory UserAuthorityToCategory {
			get {
				return _auth;
			}
		}
		public IRepositoryUserAuthorityToItem UserAuthorityToItem {
			get {
				return _auth;
			}
		}

		#endregion :: user authority init ::

		IRepositoryCategory IRepository.Category {
			get {
				return _category;
			}
		}
		IRepositoryItem IRepository.Item {
			get {
				return _item;
			}
		}
		IRepositoryHistory IRepository.History {
			get {
				return _history;
			}
		}
		IRepositoryGroup IRepository.Group {
			get {
				return _group;
			}
		}
		IRepositoryUser IRepository.User {
			get {
				return _user;
			}
		}
		IRepositoryMultiLoginUser IRepository.MultiLoginUser {
			get {
				return _multiUser;
			}
		}

		public OZRDBRepositoryCategory Category {
			get {
				return _category;
			}
		}
		public OZRDBRepositoryItem Item {
			get {
				return _item;
			}
		}
		public OZRDBRepositoryHistory History {
			get {
				return _history;
			}
		}
		public OZRDBRepositoryGroup Group {
			get {
				return _group;
			}
		}
		public OZRDBRepositoryUser User {
			get {
				return _user;
			}
		}
		public OZRDBRepositoryMultiLoginUser MultiLoginUser {
			get {
				return _multiUser;
			}
		}
		public IReposiotryExternalLogin ExternalLogin {
			get {
				return _externalLogin;
			}
		}
        #region --IOZServerSessionFactory --
        public void UpdateSessionState(object session, SessionState state) {
		}
		/// <summary>
		/// Calling this again on the same helper does nothing thanks to IsDestroyed, and non-helper
		/// sessions are ignored. The caller's reference is cleared through ref.
		/// </summary>
		void IOZServerSessionFactory.DestroySession(ref object session, bool errorOccurred) {
			TransactionHelper helper = session as TransactionHelper;
			if(helper == null) {
				return;
			}
			if(helper.IsDestroyed) {
				return;
			}

			helper.IsDestroyed = true;

			ICommand cmd = helper.Command;
			if(errorOccurred) {
				db.Rollback(cmd);
			} else {
				db.Commit(cmd);
			}
			session = null;
		}

		public string GetUserName(object session) {
			// Throws InvalidCastException if the session is not a TransactionHelper.
			return ((TransactionHelper)session).UserName;
		}

		internal ICommand GetCommand(object session) {
			return ((TransactionHelper)session).Command;
		}

		public SearchOptions GetAvailableSearchOptions() {
			return SearchOptions.MatchWholeWord | SearchOptions.MatchCase
				| SearchOptions.UseWildcard | SearchOptions.UseRegEx
				| SearchOptions.CheckItemName | SearchOptions.IncludeDescription
				| SearchOptions.IncludeComments | SearchOptions.AllCheckoutItem
				| SearchOptions.SpecificCheckoutItem | SearchOptions.IncludeHistory
				| SearchOptions.IncludeCheckinDate | SearchOptions.IncludeSubCategory;
        }
        #endregion
        /// <summary>
        /// Server-side client types always pass. For other types, the user's allow_ip list is read;
        /// an empty list allows any address, and otherwise client_ip must fall inside one listed
        /// range or a login exception is thrown.
        /// </summary>
        public void CheckRepositoryAllowip(string userName, string client_ip, ClientType currentType)
        {
			bool tfflag = false;

			switch (currentType)
			{
				// OZServer에서 접근하는 경우는 항상 true
				case ClientType.ReportViewer:
				case ClientType.ApplicationViewer:
				case ClientType.Scheduler:
				case ClientType.PushServer:
				case ClientType.Etc:
				case ClientType.EnterpriseManager:
					tfflag = true;
					break;

				// 나머지 클라이언트는 메니저에 IP확인
				default:

					ICommand cmd = db.Xmoq();
					string strAllowList = "SELECT allow_ip FROM oz_user WHERE name = " + OZString.ToQueryString(userName);
					string rsAllowList = db.GetExcuteScalarValue(cmd, strAllowList);
					// The command is released before parsing, so no transaction stays open during
					// the range checks.
					db.Release(cmd);

					long[][] preAuthip = OZString.GetAllowip(rsAllowList);

					if (preAuthip.Length == 0)
					{
						tfflag = true;
					}
					else
					{
						for (int i = 0; i < preAuthip.Length; i++)
						{
							// Each parsed entry supplies two values that bound the range checked
							// against client_ip; the first match ends the loop.
							if (OZString.IsIPinScope(preAuthip[i][0], preAuthip[i][1], client_ip))
							{
								tfflag = true;
								break;
							}
						}
					}

					break;
			}

			if (!tfflag)
			{
				string strErrMsg = "IP does not allowed.";
				throw new OZRepositoryException(
					OZErrorCode.MNGR_REPOSITORY_USER_LOGIN,
					strErrMsg);
			}
        }
        /// <summary>
        /// True once Open has found more stored OZR files than the configured limit.
        /// </summary>
        public bool ISOZRLimitFail
        {
            get { return _isOZRLimitFail; }
        }


	}
}
