/*
 * Runs a repository that keeps its data in a database under a configured alias and writes item,
 * history and category files under a separate hybrid directory. Setting Property builds the
 * database handle and all RDB components, turns on hybrid mode with the hybrid path for item,
 * history and category, and wires one permission checker into every component. It also writes
 * normalised settings back into the dictionary. Open, called afterwards, initialises the tables,
 * makes sure the hybrid directory exists and flags an exceeded OZR file limit. Login checks the
 * password, then records the login in oz_user once per session key.
 */
using System;
using System.IO;
using System.Web;

using oz.external.login;
using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.repositoryex.adapter.rdb;
using oz.framework.repositoryex.info;
using oz.framework.repositoryex;
using oz.framework.repositoryex.auth;
using oz.framework.repositoryex.adapter;
using oz.server;
using oz.util;
using ZOZAssemblyLoader = zWjZ;
using OZRepository = zWjZ;
using OZSql = OZRDB;
using OZRepositoryException = RepositoryException;
namespace oz.framework.repositoryex.adapter.hybrid
{
	/// <summary>
	/// OZHYBRIDRepositoryAdapter keeps repository data in the database and repository files on a hybrid file path.
	/// </summary>
	public class OZHYBRIDRepositoryAdapter : OZRDBRepositoryAdapter
	{
		private static readonly OZLog log = OZLogManager.GetLogger("HYBRIDRepository");

		/// <summary>
		/// The default constructor.
		/// </summary>
		public OZHYBRIDRepositoryAdapter()
		{
		}
		/// <summary>
		/// Static, so every instance shares it and the last Property set decides the path.
		/// </summary>
		private static string hybrid_path = String.Empty;
		public override IStringDictionary Property
		{
			get
			{
				return props;
			}
			set
			{
				props = value;
				// Missing keys fall back to the default directories under %OZ_HOME%.
				_root = (value.ContainsKey("REPOSITORY_FILE_PATH")) ? value["REPOSITORY_FILE_PATH"] : "%OZ_HOME%/repository_files/";
				hybrid_path = (value.ContainsKey("REPOSITORY_HYBRID_FILE_PATH")) ? value["REPOSITORY_HYBRID_FILE_PATH"] : "%OZ_HOME%/repository_hybrid_files/";
				
				this.Alias = value["REPOSITORY_DB_ALIAS"];
				// Paths that begin with a backslash are kept as given; the others have %OZ_HOME%
				// replaced.
				if (!_root.StartsWith("\\")) _root = PathFinder.ReplaceOZHOME(_root);
				if (!hybrid_path.StartsWith("\\")) hybrid_path = PathFinder.ReplaceOZHOME(hybrid_path);

				                

				if (OZString.IsNullOrEmpty(Alias))
				{
					throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_DB_EMPTY_ALIAS, "Repository db alias is empty.");
				}

				this.db		= new OZSql(Alias);

				_user		= new OZRDBRepositoryUser(Alias);
				_multiUser	= new OZRDBRepositoryMultiLoginUser(Alias);
				_group		=new OZRDBRepositoryGroup(Alias);
				// Only item, history and category are switched to hybrid mode; user, group and
				// authority work only through the database.
				_item		=new OZRDBRepositoryItem(Alias, value);
				_item.setHybridPath(hybrid_path);
				_item.setHybrid(true);
				_auth		=new OZRDBRepositoryAuthority(Alias);
				_history	=new OZRDBRepositoryHistory(Alias);
				_history.setHybridPath(hybrid_path);
				_history.setHybrid(true);
				_category	=new OZRDBRepositoryCategory(Alias);
				_category.setHybridPath(hybrid_path);
				_category.setHybrid(true);
				
				// The single _auth object fills all four authority roles of the checker.
				ZOZPermissionCheckor permissionChecker = 
                    new ZOZPermissionCheckor(_category, _item, _group, _user, _auth, _auth, _auth, _auth);

				_category.PermissionChecker = permissionChecker;
				_item.PermissionChecker		= permissionChecker;
				_group.PermissionChecker	= permissionChecker;
				_user.PermissionChecker		= permissionChecker;
				_auth.PermissionChecker		= permissionChecker;
				_history.PermissionChecker	= permissionChecker;
				_multiUser.PermissionChecker = permissionChecker;

				//guest 가 관리자가 아닌경우에도 getItemInfo 를 할 수 있도록 한다.
                OZRDBRepositoryAdapter.RDBGuestAccess = true;
				// Written back so that later readers of the dictionary see built-in guest access
				// as on.
				value["REPOSITORY_RDB_BUILTIN_GUEST_ACCESS"] = "true";

				//
				// 외부 접속을 사용하는지 설정
				//
				if (value["OZ_EXTERNAL_LOGIN.Active"] == null)
				{
					value["OZ_EXTERNAL_LOGIN.Active"] = "false";
				}

				//
				// 외부접속 사용상태를 재설정
				//
				if (OZString.EqualsIgnoreCase("false", value["OZ_EXTERNAL_LOGIN.Active"]))
				{
					this._useExteranlLogin = false;
					value["OZ_EXTERNAL_LOGIN.Active"] = "false";
				}
				else
				{
					this._useExteranlLogin = true;
					value["OZ_EXTERNAL_LOGIN.Active"] = "true";
				}


				//
				// 외부연동 클래스명
				//
				String className = (this.props.ContainsKey("OZ_EXTERNAL_LOGIN.Class")) ? this.props["OZ_EXTERNAL_LOGIN.Class"] : String.Empty;
				
				// An empty class name turns external login off, even though the dictionary may
				// still say "true".
				if (OZString.IsNullOrEmpty(className))
				{
					this._useExteranlLogin = false;
				}


				//
				//  external login interface
				//
				if (this._useExteranlLogin)
				{
					if (OZString.IsNullOrEmpty(className))
					{
						this._useExteranlLogin = false;
					}
					value["OZ_EXTERNAL_LOGIN.Class"] = className;
					Object obj = null;

					try
					{
						// The loaded object is used only if it is an OZRepositoryExternalLogin.
						obj = ZOZAssemblyLoader.AssemblyManager.Load(className);
						if (obj is oz.external.login.OZRepositoryExternalLogin)
						{
							this._externalLoginImpl = (oz.external.login.OZRepositoryExternalLogin)obj;
							log.Debug("Resolved interface");
							this._useExteranlLogin = true;
						}
					}
					catch (Exception e)
					{
						// A load failure is logged and turns external login off instead of failing
						// the Property set.
						log.Error("VALNOLIN ExternalLogin class loading error : " + e.Message, e);
						this._useExteranlLogin = false;
					}
				}

				// The wrapper is built in every case, with whatever implementation was resolved
				// above.
				this._externalLogin = new ZOZRepositoryExternalLogin(this.Alias, this._externalLoginImpl);
				this._externalLogin.PermissionChecker = permissionChecker;


				//
				// 저장소 접근권한을 제어하는 모드를 설정한다
				//
				if (null == value["REPOSITORY_ITEM_CATEGORY_ACCESS_PERMISSIONS"])
				{
					value["REPOSITORY_ITEM_CATEGORY_ACCESS_PERMISSIONS"] = "true";
				}

				// Like the external login flag, this defaults to "true" and is stored as exactly
				// "true" or "false".
				if (OZString.EqualsIgnoreCase("false", value["REPOSITORY_ITEM_CATEGORY_ACCESS_PERMISSIONS"]))
				{
					value["REPOSITORY_ITEM_CATEGORY_ACCESS_PERMISSIONS"] = "false";
				}
				else
				{
					value["REPOSITORY_ITEM_CATEGORY_ACCESS_PERMISSIONS"] = "true";
				}
				//
				// distribute path
				//
				if (null == value["REPOSITORY_DISTRIBUTE_PATH"])
				{
					value["REPOSITORY_DISTRIBUTE_PATH"] = "";
				}
				else
				{
					string distDir = value["REPOSITORY_DISTRIBUTE_PATH"];
					// A missing directory is created and at once removed, only to prove that the
					// path can be made; if that throws, the setting becomes empty.
					if (!System.IO.Directory.Exists(distDir))
					{
						try
						{
							System.IO.Directory.CreateDirectory(distDir);
							System.IO.Directory.Delete(distDir);
						}
						catch (Exception)
						{
							distDir = "";
						}
					}
					value["REPOSITORY_DISTRIBUTE_PATH"] = distDir;
				}
			}
		}

		[ErrorCode(OZErrorCode.MNGR_REPOSITORY_GENERAL)]
		public override void Open()
		{
			log.Info("Starting hybrid type repository. ");

			// Table setup runs on its own command; the Rollback in finally is reached on every
			// path, including after Commit.
			OZSqlCmd command = this.db.Xmoq();
			try
			{
				this.db.InitTables(command, this.Property);
				this.db.Commit(ref command);

				log.Info("Success to initialize repository tables. ");
				log.Debug("hybrid_path=" + hybrid_path);
				// On a bare server, the tables are set up but no hybrid directory is created.
				if (!OZSystem.IsBareServer)
				{
					log.Info("Starting local type repository adapter. ");
					if (!System.IO.Directory.Exists(hybrid_path))
					{
						try
						{
							System.IO.Directory.CreateDirectory(hybrid_path);
						}
						catch (Exception)
						{


							// If the configured path cannot be created, the default under
							// %OZ_HOME% is used. The props, hybrid_path and the three hybrid
							// components are repointed so that later reads see the default.
							string defaultpath = PathFinder.ReplaceOZHOME("%OZ_HOME%/repository_hybrid_files/");
							System.IO.Directory.CreateDirectory(defaultpath);
							log.Warn("Fail to Make Repository Directory ["+hybrid_path+"] So use default path : %OZ_HOME%/repository_hybrid_files/");
							this.props["REPOSITORY_HYBRID_FILE_PATH"] = "%OZ_HOME%/repository_hybrid_files/";
							hybrid_path ="%OZ_HOME%/repository_hybrid_files/";
							_category.setHybridPath(defaultpath);
							_category.setHybrid(true);
							_item.setHybridPath(defaultpath);
							_item.setHybrid(true);
							_history.setHybridPath(defaultpath);
							_history.setHybrid(true);
						}
						
						log.Info("Created repository hybrid directory. ");
					}
					log.Info("Success to resolve repository hybrid directory; " + hybrid_path);
				}
			}
			catch (Exception e)
			{
				// Any failure in this block, including creating the default directory, is wrapped
				// and rethrown.
				throw OZRepositoryException.Create("Failed to init repository tables. ", e);
			}
			finally
			{
				this.db.Rollback(ref command);
			}

			if (!OZSystem.IsBareServer)
			{
				OZSqlCmd cmd = this.db.Xmoq();
				try
				{
					// A limit of zero or less means no limit. Exceeding the limit only sets
					// _isOZRLimitFail, and errors while counting are swallowed so that Open still
					// succeeds.
					if (OZService.OZRLimitCount > 0 && this.db.GetOZRCount(cmd) > OZService.OZRLimitCount)
					{
						this._isOZRLimitFail = true;
						log.Error("The number of allowed OZR files has been exceeded.");
					}
					this.db.Commit(ref cmd);
				}
				catch (Exception) { }
				finally
				{
					this.db.Rollback(ref cmd);
				}
			}
		}

		public override Object Login(String userName, String password, ILoginInfo loginInfo, HttpContext context, String client_ip)
		{


			ZUserSession zSession = new ZUserSession(userName);
			
			try
			{
				// Guest logins run without a database command.
				if (!OZSql.isAccessGuest(userName))
					zSession.Command = this.db.Xmoq();
				
				#region check password
				if (this.UseExternalLogin)
				{
					// The external check returns a message; any non-empty result counts as a
					// rejected login.
					if (!OZString.IsNullOrEmpty(this.ExternalLogin.CheckPassword(userName, password)))
					{
						throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_LOGIN,"Invalid ID or Password. ");
					}
				}
				else
				{
					if (!this.User.CheckPassword(zSession, userName, password))
					{
						throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_LOGIN,"Invalid ID or Password. ");
					}
				}
				#endregion

				// The key uses loginInfo.UserName, not the userName argument, so both should match
				// for the session to be found again.
				String key = loginInfo.SessionID + OZRepositoryAdapter.SessionPoolKeySeparator + loginInfo.UserName;
			
				if (!this.MultiLoginUser.IsLoginEnabled(zSession, userName))
				{
					throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_LOGIN, "Login is not allowed to " + userName);
				}

				// The oz_user row is updated only the first time a key is seen, so a repeated
				// login with the same session and user changes nothing.
				if (!this._session.Contains(key))
				{
					this._session[key] = String.Empty;

					if (!OZSql.isAccessGuest(userName))
					{
						// Single quotes are doubled so the client IP fits inside the quoted SQL
						// literal; a null IP is stored as empty.
						string safeClientIP = (loginInfo.ClientIP == null) ? String.Empty : loginInfo.ClientIP.Replace("'", "''");
						this.db.Update(zSession.Command,  "UPDATE oz_user " + 
							" SET user_session = " + loginInfo.SessionID + ", " + 
							"       is_logged_in = 1, " + "       login_ip = '" + 
							safeClientIP + "', " + "       last_login_time = " + 
							this.db.CurrentDateTime + " WHERE id = " + 
							this.db.GetUserID(zSession.Command, loginInfo.UserName));
                        zSession.Command.Commit();
					}
				}
				
				return zSession;
			}
			catch (Exception)
			{
				// On any failure the session's command is rolled back, and the original exception
				// is rethrown unchanged.
				this.db.Rollback(zSession.Command);
				throw;
			}

		}
	}
}
