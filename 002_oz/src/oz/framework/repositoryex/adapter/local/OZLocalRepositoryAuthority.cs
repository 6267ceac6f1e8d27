/*
 * Answers permission queries for the local repository with fixed rules rather than stored grants.
 * A user gets ReadWrite on any item or category only if the repository's user store reports them
 * as an administrator, and View otherwise; groups always get View. Category and item listings are
 * delegated to the repository's category object. Every call that would change permissions or look
 * them up in reverse throws UnknownServiceException.
 */
using System.Web;

using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.util;
using oz.framework.security;
using oz.framework.repository;
using oz.framework.repositoryex;
using oz.framework.repositoryex.auth;
using oz.framework.repositoryex.info;
using oz.framework.export;
using OZLocalRepositoryPermissionChecker = oz.framework.repositoryex.adapter.ZOZPermissionCheckor;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter.local
{
	/// <summary>
	/// One instance implements all four authority interfaces explicitly, so which Modify or
	/// GetAuthority runs depends on the interface type the caller holds.
	/// </summary>
	class OZLocalRepositoryAuthority :
		IRepositoryUserAuthorityToItem,
		IRepositoryUserAuthorityToCategory,
		IRepositoryGroupAuthorityToItem,
		IRepositoryGroupAuthorityToCategory
	{
		private OZLocalRepositoryPermissionChecker _permissionChecker;
		private static readonly OZLog OZLog = OZLogManager.GetLogger("Authority");
		private IRepository _repository;

		internal OZLocalRepositoryAuthority()
		{
		}

		/// <summary>
		/// Assigned by the adapter's Property setter along with the other parts.
		/// </summary>
		internal OZLocalRepositoryPermissionChecker PermissionChecker
		{
			set { _permissionChecker = value; }
		}
		/// <summary>
		/// Must be assigned before GetAuthority or any listing method runs, since they all read
		/// through it; while it is unset they throw NullReferenceException.
		/// </summary>
		public IRepository Repository
		{
			get { return _repository; }
			set { _repository = value; }
		}
		public AuthorityAccess AccessType
		{
			get { return AuthorityAccess.All; }
		}

		bool IRepositoryUserAuthorityToItem.Modify(object session, string userID, string itemID, Authority permission, string client_ip)
		{
			// Permissions cannot be changed here; every Modify throws the shared
			// UnknownServiceException.
			throw OZRepositoryException.UnknownServiceException;
		}

		Authority IRepositoryUserAuthorityToItem.GetAuthority(object session, string userID, string itemID)
		{
			// The item ID is not consulted: an administrator gets ReadWrite on every item, and
			// anyone else gets View.
			if(this.Repository.User.IsAdministrator(session, userID))
				return Authority.ReadWrite;

			return Authority.View;
		}

		IUserInfo[] IRepositoryUserAuthorityToItem.GetUserInfos(object session, string itemID, Authority permission)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		IItemInfo[] IRepositoryUserAuthorityToItem.GetItemInfos(object session, string userID, Authority permission)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		bool IRepositoryUserAuthorityToCategory.Modify(object session, string userID, string categoryID, Authority permission, string client_ip)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		Authority IRepositoryUserAuthorityToCategory.GetAuthority(object session, string userID, string categoryID)
		{
			if(this.Repository.User.IsAdministrator(session, userID))
				return Authority.ReadWrite;

			return Authority.View;
		}

		IUserInfo[] IRepositoryUserAuthorityToCategory.GetUserInfos(object session, string categoryID, Authority permission)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		ICategoryInfo[] IRepositoryUserAuthorityToCategory.GetCategoryInfos(object session, string userID, string categoryID, Authority permission)
		{
			// A null category ID means the root, so the listing starts at "/"; userID and
			// permission do not filter the result.
			if(categoryID == null)
				categoryID = "/";
			return this.Repository.Category.GetCategoryInfos(session, categoryID, false);
		}

		IItemInfo[] IRepositoryUserAuthorityToCategory.GetItemInfos(object session, string userID, string categoryID, Authority permission)
		{
			// Returns the items of the category as the category object lists them for this
			// session; userID and permission are not applied.
			return this.Repository.Category.GetItemInfos(session, categoryID);
		}

		bool IRepositoryGroupAuthorityToItem.Modify(object session, string groupID, string itemID, Authority permission, string client_ip)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		Authority IRepositoryGroupAuthorityToItem.GetAuthority(object session, string groupID, string itemID)
		{
			// Group membership gives no extra rights; every group sees every item as View.
			return Authority.View;
		}

		IGroupInfo[] IRepositoryGroupAuthorityToItem.GetGroupInfos(object session, string itemID, Authority permission)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		IItemInfo[] IRepositoryGroupAuthorityToItem.GetItemInfos(object session, string groupID, Authority permission)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		bool IRepositoryGroupAuthorityToCategory.Modify(object session, string categoryID, string groupID, Authority permission, string client_ip)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		Authority IRepositoryGroupAuthorityToCategory.GetAuthority(object session, string groupID, string categoryID)
		{
			return Authority.View;
		}

		ICategoryInfo[] IRepositoryGroupAuthorityToCategory.GetCategoryInfos(object session, string groupID, string categoryID, Authority permission)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		IGroupInfo[] IRepositoryGroupAuthorityToCategory.GetGroupInfos(object session, string categoryID, Authority permission)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		IItemInfo[] IRepositoryGroupAuthorityToCategory.GetItemInfos(object session, string groupID, string categoryID, Authority permission)
		{
			// As in the user version, the group ID and permission are ignored and the category's
			// items are returned.
			return this.Repository.Category.GetItemInfos(session, categoryID);
		}
	}
}
