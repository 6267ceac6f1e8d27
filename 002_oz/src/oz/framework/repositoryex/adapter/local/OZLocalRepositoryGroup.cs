/*
 * Presents the local repository as a single group "/" that holds every user. Each group ID passed
 * in is checked by assertRoot, which accepts null, empty or "/" and throws for anything else. Read
 * calls then answer from fixed values or forward to the repository's User service. Calls that
 * would change groups or administrators throw UnknownServiceException. Repository must be assigned
 * after construction and before any call that reaches Repository.User.
 */
using System;

using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex;
using oz.framework.repositoryex.adapter.impl;
using oz.framework.repositoryex.info;
using OZLocalRepositoryPermissionChecker = oz.framework.repositoryex.adapter.ZOZPermissionCheckor;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter.local
{
	/// <summary>
	/// The local repository has no groups of its own: every user is in the root group "/", whose
	/// administrators are the repository administrators. Group changes are not supported.
	/// </summary>
	internal class OZLocalRepositoryGroup : IRepositoryGroup
	{
		private const string RootGroup = "/";

		private IRepository _repository;
		private OZLocalRepositoryPermissionChecker _permissionChecker;

		internal OZLocalRepositoryGroup()
		{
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

		public GroupAccess AccessType
		{
			get
			{
				// Only read operations are reported; the members that change groups throw instead.
				return GroupAccess.GetUserInfos | GroupAccess.GetGroupInfo | GroupAccess.GetSubGroupInfos | GroupAccess.GetParentGroupInfo
					| GroupAccess.GetGroupID | GroupAccess.IsGroupAdministrator | GroupAccess.GetAdministrators;
			}
		}

		/// <summary>
		/// Null and empty count as the root, so callers may leave the group out: "/" and "" pass,
		/// while "/sales" or "//" throw MNGR_REPOSITORY_GENERAL.
		/// </summary>
		private static void assertRoot(string groupID)
		{
			if (groupID != null && groupID.Length > 0 && groupID != RootGroup)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Group does not exist; " + groupID);
		}

		public string CreateGroup(object session, string groupName, string parentGroupID, string description, string client_ip)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		public string ModifyGroupName(object session, string groupID, string groupName, string client_ip)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		public bool ModifyGroupDescription(object session, string groupID, string description)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		public bool DeleteGroup(object session, string groupID, string client_ip)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		/// <summary>
		/// Users can only be added to the root group, as administrators.
		/// </summary>
		public string CreateUser(object session, string userName, string password, string groupID, string description, string client_ip)
		{
			// The group is only checked here; the User service creates the user without any group
			// argument, because the one group holds everybody.
			assertRoot(groupID);
			return _repository.User.CreateUser(session, userName, password, description);
		}

		public bool TransferUser(object session, string userID, string newGroupID, string client_ip)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		public bool TransferGroup(object session, string groupID, string targetGroupID, string client_ip)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		public IUserInfo[] GetUserInfos(object session, string groupID)
		{
			assertRoot(groupID);
			return _repository.User.GetUserInfos(session);
		}

		public IGroupInfo GetGroupInfo(object session, string groupID)
		{
			assertRoot(groupID);
			// A new info object is built on every call, with an empty Name and View permission
			// whatever the session.
			OZGroupInfo info = new OZGroupInfo();
			info.ID = RootGroup;
			info.Name = string.Empty;
			info.Description = "root group";
			info.Permission = Authority.View;
			return info;
		}

		public IGroupInfo[] GetSubGroupInfos(object session, string groupID)
		{
			assertRoot(groupID);
			// The root has no subgroups, so the answer is an empty array rather than null.
			return new IGroupInfo[0];
		}

		/// <summary>
		/// The root group has no parent.
		/// </summary>
		public IGroupInfo GetParentGroupInfo(object session, string groupID)
		{
			assertRoot(groupID);
			return null;
		}

		public string GetGroupID(object session, string userID)
		{
			// userID is not looked up, so every user ID, known or not, maps to the root.
			return RootGroup;
		}

		public bool AddGroupAdministrator(object session, string userID, string groupID, string client_ip)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		public bool RemoveGroupAdministrator(object session, string userID, string groupID, string client_ip)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		public bool IsGroupAdministrator(object session, string userID, string groupID)
		{
			assertRoot(groupID);
			// Group administration rights come down to the user's repository administrator flag.
			return _repository.User.IsAdministrator(session, userID);
		}

		public IUserInfo[] GetAdministrators(object session, string groupID)
		{
			assertRoot(groupID);
			// Returns the User service's full user list, the same list GetUserInfos returns.
			return _repository.User.GetUserInfos(session);
		}

		public IGroupInfo[] GetAuthGroupInfoList(object session, string groupID)
		{
			// groupID is checked inside GetGroupInfo, so a non-root ID throws here too; otherwise
			// the list holds the root alone.
			return new IGroupInfo[] { GetGroupInfo(session, groupID) };
		}
	}
}
