/*
 * Adapts a folder on local disk into the server's repository interface. The Property setter must
 * run first: it resolves the root folder and the user file path, builds the category, item,
 * history, user, group and authority parts, and hands one shared permission checker to each. Open
 * then creates the root folder if it is absent and counts .ozr files against a configured limit,
 * recording an overrun in a flag instead of failing. The interface properties expose the parts
 * built by the setter, and Login checks a password only for administrator names.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;

using System.Runtime.Remoting;

using System.Web;


using System.Drawing.Imaging;

using oz.framework.repository;
using oz.framework.repositoryex;

using oz.framework.log;

using oz.framework.repositoryex.info;
using oz.framework.repositoryex.auth;

using oz.framework.cp.io;

using oz.framework.database.adapter.local;

using oz.framework.errorcode;

using oz.framework.jspageinfo.parse;
using OZLocalRepositoryPermissionChecker = oz.framework.repositoryex.adapter.ZOZPermissionCheckor;
using OZRepositoryException = RepositoryException;
using OZSystemConstant = oz.server.OZService;

namespace oz.framework.repositoryex.adapter.local
{
	/// <summary>
	/// The explicit IRepository properties and the public typed properties below return the same
	/// fields, so callers holding the concrete type get the local classes without casting.
	/// </summary>
	sealed class OZLocalRepositoryAdapter : IRepository
	{
		/// <summary>
		/// Set only by Open, when the count of .ozr files under the root exceeds a positive
		/// OZRLimitCount; read through ISOZRLimitFail.
		/// </summary>
		private bool _isOZRLimitFail = false;

		/// <summary>
		/// Repository root folder; empty until Property is set, and Open and GetOZRCount use it as
		/// given.
		/// </summary>
		public string _root = String.Empty;
        private string _historyRoot = String.Empty;

		private static readonly OZLog log = OZLogManager.GetLogger("LocalRepository");

		private OZLocalRepositoryAuthority _authority;
		private OZLocalRepositoryCategory _category;
		private OZLocalRepositoryItem _item;
		private OZLocalRepositoryHistory _history;
		private OZLocalRepositoryUser _user;
		private OZLocalRepositoryGroup _group;
		private OZLocalRepositoryExternalLogin _externalLogin;

		public OZLocalRepositoryAdapter()
		{
		}

		//ADAPTER_DEVELOPER	: Set repository properties
		public oz.util.IStringDictionary Property
		{
			set 
			{
				// Without REPOSITORY_FILE_PATH the root defaults to repository_files under
				// OZ_HOME. A path starting with a backslash, such as a UNC share, skips the
				// OZ_HOME replacement, while the user file path always goes through ReplaceOZHOME.
				_root = value.ContainsKey("REPOSITORY_FILE_PATH") ? (string)value["REPOSITORY_FILE_PATH"] : "%OZ_HOME%/repository_files/";
				if(_root.StartsWith("\\") == false) _root = oz.server.PathFinder.ReplaceOZHOME(_root);

                _user = new OZLocalRepositoryUser(
					oz.server.PathFinder.ReplaceOZHOME(value.ContainsKey("REPOSITORY_LOCAL_PASSWORD_FILE") ? (string)value["REPOSITORY_LOCAL_PASSWORD_FILE"] : "%OZ_HOME%/bin/user.cif"));

				_category = new OZLocalRepositoryCategory(_root);
				_item = new OZLocalRepositoryItem(_root);
				_group = new OZLocalRepositoryGroup();
				_authority = new OZLocalRepositoryAuthority();
                _history = new OZLocalRepositoryHistory(_root, value);

				// One checker is built over all the parts, with the authority object passed for
				// each of its four authority arguments, and it is then assigned to every part so
				// they all check against the same objects.
				OZLocalRepositoryPermissionChecker permissionChecker = new OZLocalRepositoryPermissionChecker(_category, _item, _group, _user, _authority, _authority, _authority, _authority);
				_externalLogin = new OZLocalRepositoryExternalLogin();
				
				_category.PermissionChecker = permissionChecker;
				_item.PermissionChecker = permissionChecker;
				_group.PermissionChecker = permissionChecker;
				_user.PermissionChecker = permissionChecker;
				_authority.PermissionChecker = permissionChecker;
                if (_history != null) _history.PermissionChecker = permissionChecker;
			}
		}

		//ADAPTER_DEVELOPER	: Return proper value.
		public int Version
		{
			get { return 20070901; }
		}

		//ADAPTER_DEVELOPER	: Called when OZ Server is started.
		public void Open()
		{
			// On a bare server nothing is created or counted, so the limit flag stays false.
			if(oz.util.OZSystem.IsBareServer == false)
			{
				log.Info("Starting local type repository adapter. ");

				if(Directory.Exists(_root) == false)
				{
					try
					{
						Directory.CreateDirectory(_root);
					}
					catch(Exception ex)
					{
						// Any failure to create the folder is rethrown as a repository exception
						// carrying the original message, which stops startup.
						throw new OZRepositoryException("Failed to create repository directory; " + ex.Message);
					}
					log.Info("Created repository root directory. ");
				}
				log.Info("Success to resolve repository root directory; " + _root);
                // A limit of zero or less turns the check off, and the files are counted only when
                // a limit is set. For example, a limit of 100 with 101 .ozr files sets the flag,
                // while exactly 100 does not.
                if (OZSystemConstant.OZRLimitCount > 0 && GetOZRCount() > OZSystemConstant.OZRLimitCount)
                {
                    _isOZRLimitFail = true;
                    log.Error("The number of allowed OZR files has been exceeded.");
                }
			}
		}

		//ADAPTER_DEVELOPER	: Called when OZ Server is stopped.
		public void Close()
		{
			log.Info("Closing local type repository adapter. ");
		}

		//ADAPTER_DEVELOPER	: Authenticate user and create session object.
		[ErrorCode(OZErrorCode.MNGR_REPOSITORY_USER_LOGIN)]
		public object Login(string userName, string password, ILoginInfo loginInfo, HttpContext context, string client_ip)
		{
			// Only names the user store reports as administrators have their password checked, and
			// a wrong one throws with the login error code; every other name gets a session
			// without a password check.
			if(_user.IsAdministrator(userName))
			{
				if(_user.CheckPassword(null, userName, password) == false) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_LOGIN, "Invalid ID or Password. ");
			}
			return new OZLocalRepositorySession(userName);
		}

		//ADAPTER_DEVELOPER	: Destroy session object.
		public bool Logout(object session, string userName, ILoginInfo loginInfo, HttpContext context, string client_ip)
		{
			// No session state is kept, so there is nothing to destroy and false is always
			// returned.
			return false;
		}

		//ADAPTER_DEVELOPER	: Return instance of IRepositoryGroupAuthorityToCategory that manages permission of group to category.
		public IRepositoryGroupAuthorityToCategory GroupAuthorityToCategory
		{
			// All four authority properties return the same object, which implements every
			// authority interface.
			get { return _authority; }
		}

		//ADAPTER_DEVELOPER	: Return instance of IRepositoryGroupAuthorityToItem that manages permission of group to item.
		public IRepositoryGroupAuthorityToItem GroupAuthorityToItem
		{
			get { return _authority; }
		}

		//ADAPTER_DEVELOPER	: Return instance of IRepositoryUserAuthorityToCategory that manages permission of user to category.
		public IRepositoryUserAuthorityToCategory UserAuthorityToCategory
		{
			get { return _authority; }
		}

		//ADAPTER_DEVELOPER	: Return instance of IRepositoryUserAuthorityToItem that manages permission of user to item.
		public IRepositoryUserAuthorityToItem UserAuthorityToItem
		{
			get { return _authority; }
		}

		public IRepositoryMultiLoginUser MultiLoginUser
		{
			// Multi-login users are not supported here; callers receive null.
			get { return null; }
		}

		IRepositoryCategory IRepository.Category
		{
			get { return _category; }
		}

		IRepositoryItem IRepository.Item
		{
			get { return _item; }
		}

		IRepositoryHistory IRepository.History
		{
			get { return _history; }
		}

		IRepositoryUser IRepository.User
		{
			get { return _user; }
		}

		IRepositoryGroup IRepository.Group
		{
			get { return _group; }
		}

		public OZLocalRepositoryCategory Category
		{
			get { return _category; }
		}

		public OZLocalRepositoryItem Item
		{
			get { return _item; }
		}

		public OZLocalRepositoryHistory History
		{
			get { return _history; }
		}

		public OZLocalRepositoryUser User
		{
			get { return _user; }
		}

		public OZLocalRepositoryGroup Group
		{
			get { return _group; }
		}

		public IReposiotryExternalLogin ExternalLogin
		{
			get { return _externalLogin; }
		}

		//ADAPTER_DEVELOPER	: Change current state of user ( User is using document server )
		public void UpdateSessionState(object session, SessionState state)
		{
		}

		//ADAPTER_DEVELOPER	: Return user identifier that is associated with session.
		public string GetUserName(object session)
		{
			// The session must be the object Login returned; any other type throws
			// InvalidCastException.
			return ((OZLocalRepositorySession)session).UserName;
		}

		//ADAPTER_DEVELOPER	: Return SearchOptions items that this repository supports.
		public SearchOptions GetAvailableSearchOptions()
		{
			SearchOptions res = SearchOptions.MatchWholeWord | SearchOptions.MatchCase | SearchOptions.UseWildcard | SearchOptions.UseRegEx | SearchOptions.CheckItemName | SearchOptions.IncludeCheckinDate | SearchOptions.IncludeSubCategory;

			// History, description and comment search options are offered only when history is
			// activated; History is null if Property has not been set.
			if(!this.History.IsActivated)
				return res;
			
			return res | SearchOptions.IncludeHistory | SearchOptions.IncludeDescription | SearchOptions.IncludeComments;
		}

		public void CheckRepositoryAllowip(string userName, string client_ip, ClientType currentType)
		{
		}

		private int GetOZRCount()
		{
			// Counts .ozr files in the root and all its subfolders; Directory.GetFiles throws if
			// the root folder does not exist.
			return Directory.GetFiles(_root, "*.ozr", SearchOption.AllDirectories).Length;
		}

		public bool ISOZRLimitFail
		{
			get
			{
				return this._isOZRLimitFail;
			}
		}
	}
}
