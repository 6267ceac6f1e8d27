/*
 * Decides whether a user may act on a category, item, user or group, and throws a
 * RepositoryException with a permission error code when the user may not. Each Assert method
 * returns early on a bare server, when the repository component it needs is null, for
 * administrators and for some low-level requests. After that it compares the requested Authority
 * with what the authority stores grant, first to the user directly and then to the user's group. A
 * grant passes when the requested level is at or below it. Items also take grants from their
 * parent category.
 */
using System;

using oz.framework.errorcode;
using oz.framework.repository;

using oz.framework.repositoryex;
using oz.framework.repositoryex.adapter;
using oz.framework.repositoryex.auth;
using oz.framework.repositoryex.info;

using oz.util;
using OZSql = OZRDB;
using OZRepositoryException = RepositoryException;
using Target = TargetType;


namespace oz.framework.repositoryex.adapter
{
	#region class ZOZPermissionCheckor

	internal class ZOZPermissionCheckor
	{
		/// <summary>
		/// Authority stores, each queried per user or per group against a category or an item; the
		/// hybrid adapter passes one object for all four.
		/// </summary>
		private IRepositoryGroupAuthorityToCategory groupAuthToCat;
		private IRepositoryGroupAuthorityToItem groupAuthToItem;
		private IRepositoryUserAuthorityToCategory userAuthToCat;
		private IRepositoryUserAuthorityToItem userAuthToItem;

		private IRepositoryCategory category;
		private IRepositoryItem item;
		private IRepositoryGroup group;
		private IRepositoryUser user;

		
		#region constructor
		/// <summary>
		/// The category, item, user and group components may be null, and each Assert method then
		/// skips or narrows its checks as shown in its body.
		/// </summary>
		internal ZOZPermissionCheckor(IRepositoryCategory category, IRepositoryItem item, IRepositoryGroup group, IRepositoryUser user,	IRepositoryGroupAuthorityToCategory grpAuthToCat, IRepositoryGroupAuthorityToItem grpAuthToItem, IRepositoryUserAuthorityToCategory userAuthToCat, IRepositoryUserAuthorityToItem userAuthToItem)
		{
			this.category			= category;
			this.item				= item;
			this.group				= group;
			this.user				= user;

			this.groupAuthToCat		= grpAuthToCat;
			this.groupAuthToItem	= grpAuthToItem;
			this.userAuthToCat		= userAuthToCat;
			this.userAuthToItem		= userAuthToItem;
		}
		#endregion


		/// <summary>
		/// Passes on a bare server; otherwise only a user whom IsAdministrator accepts gets
		/// through, and anyone else gets MNGR_SECURITY_PERM_ADMINONLY.
		/// </summary>
		internal void AssertAdministrativePermission(Object session, String userID)
		{
			if (OZSystem.IsBareServer) return;

			if (!user.IsAdministrator(session, userID))
			{
				throw new OZRepositoryException(OZErrorCode.MNGR_SECURITY_PERM_ADMINONLY, "Only administrator can do this operation. ");
			}
		}


		#region Assert

		/// <summary>
		/// Non-recursive form: a category that cannot be loaded is still checked under its own ID.
		/// </summary>
		internal void AssertCategoryPermission(Object session, String userID, String categoryID, Authority permission)
		{
			AssertCategoryPermission(session, userID, categoryID, permission, false);
		}


		internal void AssertCategoryPermission(Object session, String userID, String categoryID, Authority permission, bool checkRecursively)
		{
			if (OZSystem.IsBareServer) return;

			if (category == null) return;
			if (user.IsAdministrator(session, userID)) return;
			// Guest accounts get any request at or below Read without a lookup.
			if (OZSql.isAccessGuest(userID) && permission <= Authority.Read) return;

			// Requests at or below View on the root category pass for everyone.
			if (OZString.IsRootCategory(categoryID) && permission <= Authority.View) return;

			// When recursive, any exception from GetCategoryInfo makes the check repeat on the
			// parent from OZString.GetParentCategory. It keeps climbing until a category loads or
			// an earlier rule returns.
			if (checkRecursively)
			{
				try
				{
					category.GetCategoryInfo(session, categoryID);
				}
				catch (Exception)
				{
					AssertCategoryPermission(session, userID, OZString.GetParentCategory(categoryID), permission, checkRecursively);
					return;
				}
			}

			// A direct user grant is checked first; a group lookup is only made when it falls
			// short.
			if (permission <= userAuthToCat.GetAuthority(session, userID, categoryID))
				return;

			OZErrorCode errcode = getErrorCode(Target.Category, permission);

			// With no group component, the user's own grant is the only one that counts.
			if (group == null)
			{
				throw new OZRepositoryException(errcode, String.Format("Access to '{0}' denied. User '{1}' must have permission over {2}.", categoryID, userID, permission));
			}

			String groupID = group.GetGroupID(session, userID);

			if (permission <= groupAuthToCat.GetAuthority(session, groupID, categoryID))
				return;

			throw new OZRepositoryException(errcode, String.Format("Access to '{0}' denied. User '{1}' or group '{2}' must have permission over {3}.", categoryID, userID, groupID, permission));
		}

		internal void AssertItemPermission(Object session, String userID, String itemID, Authority permission)
		{
			if (OZSystem.IsBareServer) return;


			if (item == null) return;
			if (user.IsAdministrator(session, userID)) return;
			if (OZSql.isAccessGuest(userID) && permission <= Authority.Read) return;

			// Grants are tried in a fixed order: user on item, group on item, user on parent
			// category, group on parent category. The first grant that is at or above the request
			// returns.
			if (permission <= userAuthToItem.GetAuthority(session, userID, itemID))
				return;

			// Both values stay null when their component is missing, so the combined check below
			// runs only when both were computed.
			String groupID = null;
			String parentCategory = null;
			if (group != null)
			{
				groupID = group.GetGroupID(session, userID);
				if (permission <= groupAuthToItem.GetAuthority(session, groupID, itemID))
					return;
			}

			if (category != null)
			{
				parentCategory = OZString.GetParentCategory(itemID);
				if (permission <= userAuthToCat.GetAuthority(session, userID, parentCategory))
					return;
			}

			if (group!=null && category!=null)
			{
				if (permission <= groupAuthToCat.GetAuthority(session, groupID, parentCategory))
					return;
			}

			throw new OZRepositoryException(getErrorCode(Target.Item, permission), String.Format("Access to '{0}' denied. User '{1}' must have permission over {2}.", itemID, userID, permission));
		}

		internal void AssertUserPermission(Object session, String userID, String targetUserID, Authority permission)
		{
			if (OZSystem.IsBareServer) return;


			if (user == null) return;
			// Requests at or below Read, and any request on one's own record, pass before the
			// administrator lookup.
			if (permission <= Authority.Read) return; // read is allowed to everyone
			if (userID == targetUserID) return;	// Everyone can modify his data
			if (user.IsAdministrator(session, userID)) return;

			if (group == null)
			{
				throw new OZRepositoryException(OZErrorCode.MNGR_SECURITY_PERM_ADMINONLY, "Operation is not allowed to non-admin account. ");
			}

			String groupID 		= group.GetGroupID(session, userID);
			String targetGroupID 	= group.GetGroupID(session, targetUserID);
			// A non-administrator may act on another user only by administering both their own
			// group and the target user's group.
			if (group.IsGroupAdministrator(session, userID, groupID)
				&& group.IsGroupAdministrator(session, userID, targetGroupID))
			{
				return;
			}

			throw new OZRepositoryException(OZErrorCode.MNGR_SECURITY_PERM, String.Format("Access to '{0}' denied. User must be group administrator of {1} and {2}", targetGroupID, groupID, targetGroupID));
		}

		internal void AssertGroupPermission(Object session, String userID, String groupID, Authority permission)
		{
			if (OZSystem.IsBareServer) return;


			if (group == null) return;
			if (user.IsAdministrator(session, userID))
				return;

			if (group != null)
			{
				// Reads pass for anyone; higher requests need group administration of that exact
				// groupID.
				if (permission <= Authority.Read)
					return;
				if (group.IsGroupAdministrator(session, userID, groupID))
					return;
			}

			throw new OZRepositoryException(OZErrorCode.MNGR_SECURITY_PERM, String.Format("Access to '{0}' from user '{1} denied. User must be group administrator. ", groupID, userID));
		}

		#endregion


		#region GetAdministratorName
		
		internal String GetAdministratorName(Object session)
		{
			if (OZSystem.IsBareServer)
			{
				return "admin";
			}

			// Returns the first user, in GetUserInfos order, whom IsAdministrator accepts; "admin"
			// is the fallback when none is found.
			foreach (IUserInfo info in user.GetUserInfos(session))
			{
				if (user.IsAdministrator(session,info.ID))
					return info.ID;
			}

			return "admin";			
		}

		#endregion
		

		#region getErrorCode

		/// <summary>
		/// Only Write, Read or View on an item or category map to a specific code; every other pair
		/// gives the general MNGR_SECURITY_PERM.
		/// </summary>
		private OZErrorCode getErrorCode(Target target, Authority requiredPermission)
		{
			if (Target.Item == target)
			{
				if (requiredPermission == Authority.Write)
					return OZErrorCode.MNGR_SECURITY_PERM_ITEM_W;
				else if (requiredPermission == Authority.Read)
					return OZErrorCode.MNGR_SECURITY_PERM_ITEM_R;
				else if (requiredPermission == Authority.View)
					return OZErrorCode.MNGR_SECURITY_PERM_ITEM_V;
			}
			else if (Target.Category == target)
			{
				if (requiredPermission == Authority.Write)
					return OZErrorCode.MNGR_SECURITY_PERM_CATEGORY_W;
				else if (requiredPermission == Authority.Read)
					return OZErrorCode.MNGR_SECURITY_PERM_CATEGORY_R;
				else if (requiredPermission == Authority.View)
					return OZErrorCode.MNGR_SECURITY_PERM_CATEGORY_V;
			}
			
			return OZErrorCode.MNGR_SECURITY_PERM;
		}
		#endregion

	}
	#endregion
}
