/*
 * Gives script code access to a repository through one logged-in session. The constructor binds an
 * adapter and credentials, and Login stores the session object that later calls pass to the
 * adapter's category, item, history, group, user and authority parts; Logout and Dispose end that
 * session. Batch item and category calls replace two shared arrays of error codes and messages,
 * sized to the request and filled by the adapter, which GetLastErrorCode and GetLastErrorMessage
 * read until the next such call. Streams from the adapter are copied into memory streams before
 * they are returned. Most other methods forward one call and turn its result into a bool.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

using oz.framework.cp;
using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex;
using oz.framework.repositoryex.constant;
using oz.framework.repositoryex.info;
using oz.framework.uds;
using oz.framework.validation;
using oz.util;
using oz.framework.repositoryex.adapter;
using oz.framework.repositoryex.adapter.impl;
using AuthOwner = OwnerType;
using AuthTarget = TargetType;
using OZSEEpConnection = OZRepositoryInterface;
using OZNumberAuthRepositoryWrapper = IOZServerSessionFactory;
using OZRepositoryClientInfo = oz.framework.cp.message.OZEnvironment;
using OZReposAdapter = zWjZ;
using OZStreamUtil = IOUtil;

namespace oz.script.js.builtin
{
	internal class OZSEEpServer : OZSEEpConnection
	{
		/// <summary>
		/// Set by the constructor and cleared by Dispose, so any call after Dispose fails on a null
		/// reference.
		/// </summary>
		private OZRepositoryAdapter m_adapter;
		private string m_userName;
		private string m_password;
		/// <summary>
		/// Null until Login succeeds; every repository call but GetAccessibleCategory passes it to
		/// the adapter.
		/// </summary>
		private object m_session;
		/// <summary>
		/// Replaced by each batch call with one slot per requested entry, in step with
		/// m_errorMessage. Until the first batch call it is null.
		/// </summary>
		private OZErrorCode[] m_errorCode;
		private string[] m_errorMessage;

		/// <summary>
		/// The credentials are only stored here and are first used by Login.
		/// </summary>
		public OZSEEpServer(string userName, string password)
		{
			this.m_adapter = OZReposAdapter.Repository2;
			this.m_userName = userName;
			this.m_password = password;
		}
		#region Internal Methods

		/// <summary>
		/// The session is destroyed only when the repository implements the session-factory
		/// interface, and errorOccurred is passed through to it. The adapter is dropped either way.
		/// </summary>
		public void Dispose(bool errorOccurred)
		{
			//释放session
			if (this.m_adapter.Repository is OZNumberAuthRepositoryWrapper)
			{
				((OZNumberAuthRepositoryWrapper)this.m_adapter.Repository).DestroySession(ref m_session, errorOccurred);
			}
				
			this.m_adapter = null;
		}

		/// <summary>
		/// Copies each stream into a rewound MemoryStream and disposes the source, so callers can
		/// read from position 0 without the source staying open. For example, the input [s, null,
		/// Stream.Null] gives [copy of s, null, null].
		/// </summary>
		private Stream[] wrap(Stream[] items)
		{
			MemoryStream[] result = new MemoryStream[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i] != null && !Object.ReferenceEquals(Stream.Null, items[i]))
				{
					using (Stream tmp = items[i])
					{
						result[i] = new MemoryStream();
						OZStreamUtil.Transfer(tmp, result[i]);
						result[i].Position = 0;
					}
				}
			}
			return result;
		}
		#endregion

		#region Error

		/// <summary>
		/// Reads the slot for the entry at index from the most recent batch call. Call it only
		/// after a batch call, and with an index below that call's ID count.
		/// </summary>
		public OZErrorCode GetLastErrorCode(int index)
		{
			return this.m_errorCode[index];
		}

		public string GetLastErrorMessage(int index)
		{
			return this.m_errorMessage[index];
		}
		#endregion

		#region For User

		/// <summary>
		/// The client address comes from the current HTTP request, or is empty when no HttpContext
		/// exists, such as outside a web request. The method returns true whenever the repository
		/// call does not throw.
		/// </summary>
		public bool Login()
		{
			OZRepositoryClientInfo _clientInfo = new OZRepositoryClientInfo();
			_clientInfo.UserName = m_userName;

			string logAddress = string.Empty;
			if(System.Web.HttpContext.Current != null)
			{
				logAddress = System.Web.HttpContext.Current.Request.UserHostAddress;
			}

			this.m_session = m_adapter.Repository.Login(m_userName, m_password, new OZLoginInfo(_clientInfo), System.Web.HttpContext.Current, logAddress);
			return true;
		}

		/// <summary>
		/// Builds the same client info and address as Login, and passes the stored session so that
		/// this session is ended.
		/// </summary>
		public bool Logout()
		{
			OZRepositoryClientInfo _clientInfo = new OZRepositoryClientInfo();
			_clientInfo.UserName = m_userName;

			string logAddress = string.Empty;
			if(System.Web.HttpContext.Current != null)
			{
				logAddress = System.Web.HttpContext.Current.Request.UserHostAddress;
			}

			this.m_adapter.Repository.Logout(this.m_session, m_userName, new OZLoginInfo(_clientInfo), System.Web.HttpContext.Current, logAddress);
			return true;
		}


		#endregion For User

		/// <summary>
		/// Always the root "/", whatever the user is.
		/// </summary>
		public string GetAccessibleCategory()
		{
			return "/";
		}

		/// <summary>
		/// Returns child categories of a category given its path
		/// </summary>
		/// <param name="path">Path of the category. Path must not end with '/'</param>
		/// <returns>An array of metadata of child categories</returns>
		public ICategoryInfo[] GetCategoryInfos(string path)
		{
			return this.m_adapter.Category.GetCategoryInfos(this.m_session, path, false);
		}

		/// <summary>
		/// Returns child items of a category given its path
		/// </summary>
		/// <param name="path">Path of the category. Path must not end with '/'</param>
		/// <returns>An array of metadata of child items</returns>
		public IItemInfo[] GetItemInfos(string path)
		{
			return this.m_adapter.Category.GetItemInfos(this.m_session, path);
		}

		/// <summary>
		/// Determines if an item exists
		/// </summary>
		/// <param name="path">Absolute path of the item</param>
		/// <returns></returns>
		public bool HasItem(string path)
		{
			return this.m_adapter.Item.HasItem(this.m_session, path);
		}

		/// <summary>
		/// Resets the error arrays to itemIDs.Length before the adapter fills them. An ID that
		/// yields no stream comes back as null in the result.
		/// </summary>
		public Stream[] Download(string[] itemIDs)
		{
			this.m_errorCode = new OZErrorCode[itemIDs.Length];
			this.m_errorMessage = new string[itemIDs.Length];
			return this.wrap(this.m_adapter.Item.GetItems(this.m_session, itemIDs, this.m_errorCode, this.m_errorMessage));
		}

		/// <summary>
		/// Only reorders the arguments for CheckIn.
		/// </summary>
		public bool[] Upload(Stream[] items, string[] itemIDs, bool[] keepCheckOut, string comment)
		{
			return this.CheckIn(keepCheckOut, itemIDs, items, comment);
		}

		public bool[] CheckIn(bool[] keepCheckOut, string[] itemIDs, Stream[] items, string comment)
		{
			this.m_errorCode = new OZErrorCode[itemIDs.Length];
			this.m_errorMessage = new string[itemIDs.Length];
			return this.m_adapter.Item.CheckIn(this.m_session, itemIDs, items, comment, keepCheckOut, this.m_errorCode, this.m_errorMessage, "");
		}

		/// <summary>
		/// download[i] picks Required or Skip for item i, so download must have at least as many
		/// entries as itemIDs or the loop throws IndexOutOfRangeException. Skipped items usually
		/// come back as null from wrap.
		/// </summary>
		public Stream[] CheckOut(string[] itemIDs, string[] checkOutFolders, bool[] download, string[] checkOutCmts)
		{
			this.m_errorCode = new OZErrorCode[itemIDs.Length];
			this.m_errorMessage = new string[itemIDs.Length];
			ItemOptions[] itemOptionss = new ItemOptions[itemIDs.Length];
			for(int i=0; i<itemIDs.Length; i++)
			{
				itemOptionss[i] = (download[i]? ItemOptions.Required: ItemOptions.Skip);
			}
			return this.wrap(this.m_adapter.Item.CheckOut(this.m_session, itemIDs, checkOutFolders, 
				new long[itemIDs.Length], itemOptionss, checkOutCmts,
				this.m_errorCode, this.m_errorMessage));
		}

		/// <summary>
		/// Maps download to Required or Skip the same way as CheckOut, with the same length rule.
		/// </summary>
		public Stream[] UndoCheckOut(string[] itemIDs, bool[] download)
		{
			this.m_errorCode = new OZErrorCode[itemIDs.Length];
			this.m_errorMessage = new string[itemIDs.Length];
			ItemOptions[] itemOptionss = new ItemOptions[itemIDs.Length];
			for(int i=0; i<itemIDs.Length; i++)
			{
				itemOptionss[i] = (download[i]? ItemOptions.Required: ItemOptions.Skip);
			}

			
			return this.wrap(this.m_adapter.Item.UndoCheckOut(this.m_session, itemIDs, itemOptionss, 
				this.m_errorCode, this.m_errorMessage));
		}

		public string GetCheckOutFolder(string itemID)
		{
			return this.m_adapter.Item.GetItemInfo(this.m_session, itemID).CheckOutLocalPath;
		}

		public string GetCheckOutUserName(string itemID)
		{
			return this.m_adapter.Item.GetItemInfo(this.m_session, itemID).CheckOutUser;
		}

		/// <summary>
		/// One name and one parent are wrapped in single-entry arrays. An empty returned ID throws
		/// with the first error code and message, so the method never returns false.
		/// </summary>
		public bool AddCategory(string name, string parent, string comment)
		{
			this.m_errorCode = new OZErrorCode[1];
			this.m_errorMessage = new string[1];
			bool ok = !OZString.IsNullOrEmpty(this.m_adapter.Category.CreateCategories(this.m_session, new string[] { name }, new string[] { parent }, comment, this.m_errorCode, this.m_errorMessage, "")[0]);
			if (!ok)
			{
				throw new OZCPOZSEEpConnectionException(this.m_errorCode[0], this.m_errorMessage[0]);
			}
			return ok;
		}

		/// <summary>
		/// The bool array holds a single false for the one category. A failure throws instead of
		/// returning false.
		/// </summary>
		public bool DeleteCategory(string categoryID, string comment)
		{
			this.m_errorCode = new OZErrorCode[1];
			this.m_errorMessage = new string[1];
			bool ok = this.m_adapter.Category.DeleteCategories(this.m_session, new string[] { categoryID }, new bool[] { false }, comment, this.m_errorCode, this.m_errorMessage,"")[0];
			if (!ok)
			{
				throw new OZCPOZSEEpConnectionException(this.m_errorCode[0], this.m_errorMessage[0]);
			}
			return ok;
		}

		public bool RenameCategory(string categoryID, string newCategoryName, string commen)
		{
			// Success means ModifyCategoryName returned a non-empty string.
			return !OZString.IsNullOrEmpty(this.m_adapter.Category.ModifyCategoryName(this.m_session, categoryID, newCategoryName, commen, ""));
		}

		/// <summary>
		/// Every flag in the bool array is false. Errors are recorded per ID, but only the first
		/// ID's result is returned, and an empty itemIDs throws on index 0.
		/// </summary>
		public bool DeleteItems(string[] itemIDs, string comment)
		{
			this.m_errorCode = new OZErrorCode[itemIDs.Length];
			this.m_errorMessage = new string[itemIDs.Length];
			return this.m_adapter.Item.DeleteItems(this.m_session, itemIDs, new bool[itemIDs.Length], comment, this.m_errorCode, this.m_errorMessage, "")[0];
		}

		public bool RenameItem(string itemID, string newItemName, string commen)
		{
			return !OZString.IsNullOrEmpty(this.m_adapter.Item.ModifyItemName(this.m_session, itemID, newItemName, commen, ""));
		}

		public IHistoryInfo[] GetHistoryInfos(string itemID)
		{
			return this.m_adapter.History.GetHistoryInfos(this.m_session, itemID);
		}

		public bool RollBack(string itemID, int version, string commen)
		{
			return this.m_adapter.History.RollBack(this.m_session, itemID, version, commen);
		}

		public bool ClearHistory(string itemID, int version)
		{
			return this.m_adapter.History.RemoveHistory(this.m_session, itemID, version);
		}

		public Stream Download(string itemID, int version)
		{
			return this.m_adapter.History.GetItem(this.m_session, itemID, version);
		}


		#region For Group

		/// <summary>
		/// Returns whatever the group ID lookup gives for userName.
		/// </summary>
		public string GetGroupPath(string userName)
		{
			return this.m_adapter.Group.GetGroupID(this.m_session, userName);
		}
		public IGroupInfo[] GetChildGroupInfos(string groupID)
		{
			return this.m_adapter.Group.GetSubGroupInfos(this.m_session, groupID);
		}

		public IGroupInfo GetGroupInfo(string groupID)
		{
			return this.m_adapter.Group.GetGroupInfo(this.m_session, groupID);
		}

		public IUserInfo[] GetUserInfos(string groupID)
		{
			return this.m_adapter.GetUserInfos(this.m_session, groupID);
		}

		public bool CreateGroup(string parentGroupID, string name, string description)
		{
			// Success is a non-empty new group ID. The adapter takes name before parentGroupID.
			return !OZString.IsNullOrEmpty(this.m_adapter.Group.CreateGroup(this.m_session, name, parentGroupID, description, ""));
		}

		public bool DeleteGroup(string groupID)
		{
			return this.m_adapter.Group.DeleteGroup(this.m_session, groupID, "");
		}

		public bool UpdateGroupName(string groupID, string newName)
		{
			return !OZString.IsNullOrEmpty(this.m_adapter.Group.ModifyGroupName(this.m_session, groupID, newName, ""));
		}

		public bool CreateUser(string groupID, string user, string password, string description)
		{
			return !OZString.IsNullOrEmpty(this.m_adapter.CreateUser(this.m_session, user, password, groupID, description, ""));
		}

		public bool UpdateUserName(string prevName, string newName)
		{
			return !OZString.IsNullOrEmpty(this.m_adapter.User.ModifyName(this.m_session, prevName, newName, ""));
		}

		public bool CheckPassword(string name, string password)
		{
			return this.m_adapter.User.CheckPassword(this.m_session, name, password);
		}

		public bool UpdatePassword(string userID, string previousPassword, string newPassword)
		{
			return this.m_adapter.User.ModifyPassword(this.m_session, userID, previousPassword, newPassword, "");
		}

		public bool UpdateUserDescription(string userID, string description)
		{
			return this.m_adapter.User.ModifyDescription(this.m_session, userID, description);
		}

		public bool DeleteUser(string userID)
		{
			return this.m_adapter.User.DeleteUser(this.m_session, userID, "");
		}

		public bool AddGroupAdmin(string groupID, string userID)
		{
			// The adapter takes the user before the group, the reverse of this method's
			// parameters.
			return this.m_adapter.Group.AddGroupAdministrator(this.m_session, userID, groupID, "");
		}

		public bool RemoveGroupAdmin(string groupID, string userID)
		{
			return this.m_adapter.Group.RemoveGroupAdministrator(this.m_session, userID, groupID, "");
		}
		#endregion

		public IGroupInfo[] GetGroupInfosOfItem(string itemID, Authority permission)
		{
			return this.m_adapter.GroupAuthorityToItem.GetGroupInfos(this.m_session, itemID, permission);
		}

		public IUserInfo[] GetUserInfosOfItem(string itemID, Authority permission)
		{
			return this.m_adapter.UserAuthorityToItem.GetUserInfos(this.m_session, itemID, permission);
		}

		public IGroupInfo[] GetGroupInfosOfCategory(string categoryID, Authority permission)
		{
			return this.m_adapter.GroupAuthorityToCategory.GetGroupInfos(this.m_session, categoryID, permission);
		}

		public IUserInfo[] GetUserInfosOfCategory(string categoryID, Authority permission)
		{
			return this.m_adapter.UserAuthorityToCategory.GetUserInfos(this.m_session, categoryID, permission);
		}

		/// <summary>
		/// Chooses one of four authority views by owner and target. A combination not matched
		/// returns Authority.None without a repository call.
		/// </summary>
		public Authority GetAuthority(AuthOwner owner, AuthTarget target, string ownerPath, string targetPath)
		{
			switch (owner)
			{
				case AuthOwner.Group:
					switch (target)
					{
						case AuthTarget.Category:
							return this.m_adapter.GroupAuthorityToCategory.GetAuthority(this.m_session, ownerPath, targetPath);
						case AuthTarget.Item:
							return this.m_adapter.GroupAuthorityToItem.GetAuthority(this.m_session, ownerPath, targetPath);
					}
					break;
				case AuthOwner.User:
					switch (target)
					{
						case AuthTarget.Category:
							return this.m_adapter.UserAuthorityToCategory.GetAuthority(this.m_session, ownerPath, targetPath);
						case AuthTarget.Item:
							return this.m_adapter.UserAuthorityToItem.GetAuthority(this.m_session, ownerPath, targetPath);
					}
					break;
			}
			return Authority.None;
		}

		/// <summary>
		/// Uses the same four-way choice as GetAuthority. An unmatched combination returns false
		/// without a repository call.
		/// </summary>
		public bool UpdateAuthority(AuthOwner owner, AuthTarget target, string ownerPath, string targetPath, Authority permission)
		{
			switch (owner)
			{
				case AuthOwner.Group:
					switch (target)
					{
						case AuthTarget.Category:
							return this.m_adapter.GroupAuthorityToCategory.Modify(this.m_session, ownerPath, targetPath, permission, "");
						case AuthTarget.Item:
							return this.m_adapter.GroupAuthorityToItem.Modify(this.m_session, ownerPath, targetPath, permission, "");
					}
					break;
				case AuthOwner.User:
					switch (target)
					{
						case AuthTarget.Category:
							return this.m_adapter.UserAuthorityToCategory.Modify(this.m_session, ownerPath, targetPath, permission, "");
						case AuthTarget.Item:
							return this.m_adapter.UserAuthorityToItem.Modify(this.m_session, ownerPath, targetPath, permission, "");
					}
					break;
			}
			return false;
		}

		public ISearchResult[] SearchItem(string categoryID, SearchOptions options, string searchText, 
			string checkOutUser, string startDate, string endDate, string fileFilter)
		{
			// Clears UseRegEx, so no search uses regular expressions whatever the caller sets. The
			// other flags pass through unchanged.
			options &= ~SearchOptions.UseRegEx;
			return this.m_adapter.SearchItem(this.m_session, m_userName, categoryID, 
				checkOutUser, startDate, endDate,
				options, fileFilter, searchText);
		
		}
	}
	//------------------------------------------------------------------
	internal class OZCPOZSEEpConnectionException: OZCPException
	{
		/// <summary>
		/// Thrown by AddCategory and DeleteCategory with the error code and message of their single
		/// entry.
		/// </summary>
		internal OZCPOZSEEpConnectionException(OZErrorCode code, string msg):base(code, msg)
		{
		}
	}
}
