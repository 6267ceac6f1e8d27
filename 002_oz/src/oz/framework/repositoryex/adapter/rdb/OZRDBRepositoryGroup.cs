/*
 * Keeps the group tree in oz_group and the users' membership through oz_user.p_id. A system
 * administrator, or an administrator of the group or of any group above it, gets ReadWrite on that
 * group, and everyone else gets View | Read. Renaming, deleting and moving a group, and changing
 * its administrators, need Write on the parent group. Creating users and editing the description
 * need Write on the group itself. Renames and moves rebuild the full_path of every user in the
 * subtree, and a user's ID is the user's name throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex.adapter.impl;
using oz.framework.repositoryex.info;
using ICommand = OZSqlCmd;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter.rdb
{
	/// <summary>
	/// Groups in oz_group (nested set, root "/" with id 0). Group administrators are the u_id of
	/// the original row and of its org = 0 copies (OZRDB.AddObjectAdministrator).
	/// </summary>
	public class OZRDBRepositoryGroup : OZRDBRepositoryObject, RepositoryGroup
	{
		internal OZRDBRepositoryGroup(string alias) : base(alias)
		{
		}

		IRepository IRepositoryGroup.Repository
		{
			get { return _repository; }
			set { _repository = value as OZRDBRepositoryAdapter; }
		}

		public GroupAccess AccessType
		{
			get { return GroupAccess.All; }
		}

		private Authority permissionOf(object session, string groupID)
		{
			string user = UserOf(session);
			// Non-administrators can still view and read every group.
			if (_repository.User.IsAdministrator(session, user) || IsGroupAdministrator(session, user, groupID)) return Authority.ReadWrite;
			return Authority.View | Authority.Read;
		}

		private OZGroupInfo info(object session, object[] r)
		{
			OZGroupInfo g = ToGroup(r, permissionOf(session, Str(r[3])));
			// Each group costs one more query to fill Administrators, keyed by user ID.
			foreach (IUserInfo admin in GetAdministrators(session, g.ID)) g.Administrators[admin.ID] = admin;
			return g;
		}

		public string CreateGroup(object session, string groupName, string parentGroupID, string description, string client_ip)
		{
			ICommand cmd = Cmd(session);
			parentGroupID = Normalize(parentGroupID);
			// Creating a group needs Write on the parent group.
			_security.AssertGroupPermission(session, UserOf(session), parentGroupID, Authority.Write);
			groupName = db.CheckNameSanity(groupName);
			string path = Join(parentGroupID, groupName);
			OZErrorCode result;
			// A result other than UNDEFINED means the parent is missing or the path is taken.
			int parentID = db.GetParentID(cmd, "oz_group", parentGroupID, path, out result);
			if (result != OZErrorCode.UNDEFINED) throw new OZRepositoryException(result, "Cannot create group; " + path);
			db.CreateNode(cmd, "oz_group", parentID, groupName, description ?? string.Empty);
			return path;
		}

		public string ModifyGroupName(object session, string groupID, string groupName, string client_ip)
		{
			ICommand cmd = Cmd(session);
			groupID = Normalize(groupID);
			if (groupID == "/") throw new OZRepositoryException(OZErrorCode.MNGR_SECURITY_PERM, "The root group cannot be renamed.");
			// Renaming needs Write on the parent, so an administrator of only this group cannot
			// rename it.
			_security.AssertGroupPermission(session, UserOf(session), ParentOf(groupID), Authority.Write);
			groupName = db.CheckNameSanity(groupName);
			int id = MustIdOf(cmd, "oz_group", groupID, "Group");
			string newPath = Join(ParentOf(groupID), groupName);
			if (IdOf(cmd, "oz_group", newPath) != -1)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_CATEGORY_ALREADY_EXISTS, "Group already exists; " + newPath);
			Exec(cmd, "UPDATE oz_group SET name = {0}, update_time = {1} WHERE id = {2}", groupName, DateTime.Now, id);
			// full_path must be rebuilt before updateUserPaths, which reads the groups' new
			// full_path values.
			db.UpdateFullPath(cmd, "oz_group", id);
			updateUserPaths(cmd, id);
			return newPath;
		}

		/// <summary>
		/// Rebuilds oz_user.full_path for the users of a group subtree.
		/// </summary>
		private void updateUserPaths(ICommand cmd, int groupID)
		{
			// The range is inclusive, so users of the group itself are included. Each path becomes
			// the group's full_path joined with the user name.
			foreach (object[] r in Rows(cmd, "SELECT u.id, g.full_path, u.name FROM oz_user u, oz_group g, oz_group p WHERE p.id = {0} AND g.lft BETWEEN p.lft AND p.rgt AND g.org = 1 AND u.p_id = g.id", groupID))
				Exec(cmd, "UPDATE oz_user SET full_path = {0} WHERE id = {1}", Join(Str(r[1]), Str(r[2])), Int(r[0]));
		}

		public bool ModifyGroupDescription(object session, string groupID, string description)
		{
			ICommand cmd = Cmd(session);
			_security.AssertGroupPermission(session, UserOf(session), groupID, Authority.Write);
			return Exec(cmd, "UPDATE oz_group SET description = {0}, update_time = {1} WHERE id = {2}", description ?? string.Empty, DateTime.Now, MustIdOf(cmd, "oz_group", groupID, "Group")) > 0;
		}

		/// <summary>
		/// Deletes an empty group subtree (no users in it).
		/// </summary>
		public bool DeleteGroup(object session, string groupID, string client_ip)
		{
			ICommand cmd = Cmd(session);
			groupID = Normalize(groupID);
			if (groupID == "/") throw new OZRepositoryException(OZErrorCode.MNGR_SECURITY_PERM, "The root group cannot be deleted.");
			_security.AssertGroupPermission(session, UserOf(session), ParentOf(groupID), Authority.Write);
			int id = MustIdOf(cmd, "oz_group", groupID, "Group");
			// Users are counted across the whole subtree, so a user in any subgroup blocks the
			// delete.
			if (Int(Scalar(cmd, "SELECT count(*) FROM oz_user u, oz_group g, oz_group p WHERE p.id = {0} AND g.lft BETWEEN p.lft AND p.rgt AND u.p_id = g.id", id)) > 0)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Group has users; move or delete them first; " + groupID);
			// Item and category permissions granted to any group in the subtree are removed.
			foreach (object[] r in Rows(cmd, "SELECT g.id FROM oz_group g, oz_group p WHERE p.id = {0} AND g.lft BETWEEN p.lft AND p.rgt", id))
			{
				Exec(cmd, "DELETE FROM oz_perm_item WHERE executer_id = {0}", Int(r[0]));
				Exec(cmd, "DELETE FROM oz_perm_category WHERE executer_id = {0}", Int(r[0]));
			}
			// Drops the org = 0 administrator copies of the top group before the node is deleted.
			Exec(cmd, "DELETE FROM oz_group WHERE id = {0} AND org = 0", id);
			db.DeleteNode(cmd, "oz_group", id);
			return true;
		}

		public string CreateUser(object session, string userName, string password, string groupID, string description, string client_ip)
		{
			ICommand cmd = Cmd(session);
			groupID = Normalize(groupID);
			string current = UserOf(session);
			_security.AssertGroupPermission(session, current, groupID, Authority.Write);
			userName = db.CheckNameSanity(userName);
			if (OZRDB.isAccessGuest(userName))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_CREATE, "Guest user can not added.");
			// The name check covers the whole table, so user names are unique across all groups.
			if (Int(Scalar(cmd, "SELECT count(*) FROM oz_user WHERE name = {0}", userName)) > 0)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_EXIST_NAME, "User " + userName + " already exists");
			int parentID = MustIdOf(cmd, "oz_group", groupID, "Group");
			string fullPath = Join(groupID, userName);
			// A user whose full path is "/guest" takes GuestID, and every other user gets an id
			// from GetUniqueID seeded with GetIDs(fullPath).
			int newID = fullPath == "/guest" ? GuestID : db.GetUniqueID(cmd, "oz_user", db.GetIDs(fullPath));
			db.CreateUser(cmd, newID, parentID, userName, fullPath, description ?? string.Empty, password ?? string.Empty, true, -1);
			// Once a guest row exists, RDB guest access is turned off.
			if (newID == GuestID) OZRDBRepositoryAdapter.RDBGuestAccess = false;
			// Writes a history row with the time, a fixed code, the new name, the client IP (empty
			// when null) and the creating user.
			Exec(cmd, "INSERT INTO oz_user_history VALUES({0}, {1}, {2}, {3}, {4})", DateTime.Now, 9, userName, client_ip ?? string.Empty, current);
			// The returned ID is the name, which the other user lookups take as the user ID.
			return userName;
		}

		public bool TransferUser(object session, string userID, string newGroupID, string client_ip)
		{
			ICommand cmd = Cmd(session);
			string current = UserOf(session);
			// Write is needed on both the user and the destination group.
			_security.AssertUserPermission(session, current, userID, Authority.Write);
			_security.AssertGroupPermission(session, current, newGroupID, Authority.Write);
			int uid = UserIdOf(cmd, userID);
			int gid = MustIdOf(cmd, "oz_group", newGroupID, "Group");
			// The new path is the normalized group path joined with the user name. The result is
			// true when a row was updated.
			return Exec(cmd, "UPDATE oz_user SET p_id = {0}, full_path = {1}, update_time = {2} WHERE id = {3}", gid, Join(Normalize(newGroupID), userID), DateTime.Now, uid) > 0;
		}

		public bool TransferGroup(object session, string groupID, string targetGroupID, string client_ip)
		{
			ICommand cmd = Cmd(session);
			groupID = Normalize(groupID);
			targetGroupID = Normalize(targetGroupID);
			// Appending "/" keeps "/ab" from counting as inside "/a", while any real descendant of
			// the moved group is refused.
			if (groupID == "/" || (targetGroupID + "/").StartsWith(groupID + "/"))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Cannot move " + groupID + " into " + targetGroupID);
			string current = UserOf(session);
			// Needs Write on the current parent and on the target.
			_security.AssertGroupPermission(session, current, ParentOf(groupID), Authority.Write);
			_security.AssertGroupPermission(session, current, targetGroupID, Authority.Write);
			int id = MustIdOf(cmd, "oz_group", groupID, "Group");
			int target = MustIdOf(cmd, "oz_group", targetGroupID, "Group");
			if (IdOf(cmd, "oz_group", Join(targetGroupID, NameOf(groupID))) != -1)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_CATEGORY_ALREADY_EXISTS, "Group already exists; " + Join(targetGroupID, NameOf(groupID)));
			db.UpdateParentID(cmd, "oz_group", id, target);
			// User paths are rebuilt after the node is reparented.
			updateUserPaths(cmd, id);
			return true;
		}

		public IUserInfo[] GetUserInfos(object session, string groupID)
		{
			return _repository.User.GetUserInfoListInGroup(session, groupID, false);
		}

		public IGroupInfo GetGroupInfo(object session, string groupID)
		{
			// The shared CategoryColumns list is used here, so ToGroup finds full_path at column
			// 3. No permission check is made before reading.
			List<object[]> rows = Rows(Cmd(session), "SELECT " + CategoryColumns + " FROM oz_group WHERE full_path = {0} AND org = 1", Normalize(groupID));
			if (rows.Count == 0) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Group does not exist; " + groupID);
			return info(session, rows[0]);
		}

		public IGroupInfo[] GetSubGroupInfos(object session, string groupID)
		{
			ICommand cmd = Cmd(session);
			int id = MustIdOf(cmd, "oz_group", groupID, "Group");
			ArrayList list = new ArrayList();
			foreach (object[] r in Rows(cmd, "SELECT " + CategoryColumns + " FROM oz_group WHERE p_id = {0} AND org = 1 AND id <> 0 ORDER BY name", id))
				list.Add(info(session, r));
			return (IGroupInfo[])list.ToArray(typeof(IGroupInfo));
		}

		public IGroupInfo GetParentGroupInfo(object session, string groupID)
		{
			groupID = Normalize(groupID);
			// The root has no parent and returns null.
			if (groupID == "/") return null;
			return GetGroupInfo(session, ParentOf(groupID));
		}

		public string GetGroupID(object session, string userID)
		{
			// Guest sessions belong to the root group.
			if (OZRDB.isAccessGuest(userID)) return "/";
			ICommand cmd = Cmd(session);
			int gid = Int(Scalar(cmd, "SELECT p_id FROM oz_user WHERE name = {0}", userID));
			// The code treats -1 as "no such user".
			if (gid == -1) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_NOT_EXISTS, "Name is not exist ;" + userID);
			// Falls back to "/" when the group row has no org = 1 path.
			return Str(Scalar(cmd, "SELECT full_path FROM oz_group WHERE id = {0} AND org = 1", gid)) ?? "/";
		}

		public bool AddGroupAdministrator(object session, string userID, string groupID, string client_ip)
		{
			ICommand cmd = Cmd(session);
			_security.AssertGroupPermission(session, UserOf(session), ParentOf(Normalize(groupID)), Authority.Write);
			int uid = UserIdOf(cmd, userID);
			int gid = MustIdOf(cmd, "oz_group", groupID, "Group");
			// True when AddObjectAdministrator reports at least one changed row.
			return db.AddObjectAdministrator(cmd, RDBSchemaDefinition.GROUP_TABLE, uid, gid) > 0;
		}

		public bool RemoveGroupAdministrator(object session, string userID, string groupID, string client_ip)
		{
			ICommand cmd = Cmd(session);
			_security.AssertGroupPermission(session, UserOf(session), ParentOf(Normalize(groupID)), Authority.Write);
			int uid = UserIdOf(cmd, userID);
			int gid = MustIdOf(cmd, "oz_group", groupID, "Group");
			// Removes the user's org = 0 administrator copies, then clears u_id to -1 on the
			// original row if the user is held there. Both counts are added, so the call fails
			// only when neither step changed a row.
			int count = Exec(cmd, "DELETE FROM oz_group WHERE id = {0} AND org = 0 AND u_id = {1}", gid, uid);
			count += Exec(cmd, "UPDATE oz_group SET u_id = -1 WHERE id = {0} AND org = 1 AND u_id = {1}", gid, uid);
			if (count == 0) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, userID + " is not an administrator");
			return true;
		}

		/// <summary>
		/// Administrator of the group or of a group above it.
		/// </summary>
		public bool IsGroupAdministrator(object session, string userID, string groupID)
		{
			// Null or guest users and an empty group id are never administrators.
			if (userID == null || OZRDB.isAccessGuest(userID) || string.IsNullOrEmpty(groupID)) return false;
			ICommand cmd = Cmd(session);
			int uid = Int(Scalar(cmd, "SELECT id FROM oz_user WHERE name = {0}", userID));
			int gid = IdOf(cmd, "oz_group", groupID);
			if (uid == -1 || gid == -1) return false;
			// Succeeds if any oz_group row whose lft/rgt range contains the group names the user
			// in u_id. An administrator of "/a" therefore also administers "/a/b".
			return Int(Scalar(cmd, "SELECT count(*) FROM oz_group g, oz_group p WHERE g.id = {0} AND g.org = 1 AND g.lft BETWEEN p.lft AND p.rgt AND p.u_id = {1}", gid, uid)) > 0;
		}

		public IUserInfo[] GetAdministrators(object session, string groupID)
		{
			ICommand cmd = Cmd(session);
			int gid = MustIdOf(cmd, "oz_group", groupID, "Group");
			ArrayList list = new ArrayList();
			// The Replace puts the alias on every column after the first, so "id, name" becomes
			// "u.id, u.name". The join takes every row with this id, whatever its org value, so
			// both the original row and its copies supply administrators.
			foreach (object[] r in Rows(cmd, "SELECT u." + UserColumns.Replace(", ", ", u.") + " FROM oz_user u, oz_group g WHERE g.id = {0} AND g.u_id = u.id ORDER BY u.name", gid))
				list.Add(ToUser(cmd, r, Authority.ReadWrite));
			return (IUserInfo[])list.ToArray(typeof(IUserInfo));
		}

		public IGroupInfo[] GetGroupInfoListInGroup(object session, string groupID, bool isRecursive)
		{
			// The non-recursive case gives the direct children only, sorted by name.
			if (!isRecursive) return GetSubGroupInfos(session, groupID);
			ICommand cmd = Cmd(session);
			int id = MustIdOf(cmd, "oz_group", groupID, "Group");
			ArrayList list = new ArrayList();
			// Strict bounds leave out the group itself. Ordering by lft puts each parent before
			// its descendants.
			foreach (object[] r in Rows(cmd, "SELECT g.id, g.p_id, g.name, g.full_path, g.description, g.update_time, g.u_id FROM oz_group g, oz_group p WHERE p.id = {0} AND g.lft > p.lft AND g.rgt < p.rgt AND g.org = 1 ORDER BY g.lft", id))
				list.Add(info(session, r));
			return (IGroupInfo[])list.ToArray(typeof(IGroupInfo));
		}

		/// <summary>
		/// Groups the session user administers under groupID (all of them for an administrator).
		/// </summary>
		public IGroupInfo[] GetAuthGroupInfoList(object session, string groupID)
		{
			string user = UserOf(session);
			ArrayList list = new ArrayList();
			// A null or empty groupID starts from the root. The starting group itself is never in
			// the list.
			foreach (IGroupInfo g in GetGroupInfoListInGroup(session, string.IsNullOrEmpty(groupID) ? "/" : groupID, true))
				if (_repository.User.IsAdministrator(session, user) || IsGroupAdministrator(session, user, g.ID)) list.Add(g);
			return (IGroupInfo[])list.ToArray(typeof(IGroupInfo));
		}
	}
}
