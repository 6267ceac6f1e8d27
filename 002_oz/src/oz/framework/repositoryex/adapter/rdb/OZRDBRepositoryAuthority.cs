/*
 * Stores and reads the permissions that users and groups hold on repository items and categories,
 * keeping them in two tables that share one row layout. The four interface sections (user or
 * group, on item or category) all go through one set of private helpers. Each call gets a command
 * from the session and turns string IDs into numeric ones: items by full path through itemIdOf,
 * users through UserIdOf, groups and categories through MustIdOf or IdOf. It then calls modify,
 * granted, executers or objects with the table to use. Listing calls turn the numeric IDs back
 * into info objects through users, groups, items or categories. Only the Modify calls require
 * administrative permission from the session's user.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex.auth;
using oz.framework.repositoryex.info;
using ICommand = OZSqlCmd;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter.rdb
{
	/// <summary>
	/// Grants of users and groups on items (oz_perm_item) and categories (oz_perm_category); a
	/// row holds executer_id, object_id and the five masks of zxfZ.MakePermission. Granting None
	/// removes the row. Administrators hold ReadWrite everywhere, the guest View | Read.
	/// </summary>
	public class OZRDBRepositoryAuthority : OZRDBRepositoryObject,
		IRepositoryUserAuthorityToItem,
		IRepositoryUserAuthorityToCategory,
		IRepositoryGroupAuthorityToItem,
		IRepositoryGroupAuthorityToCategory
	{
		/// <summary>
		/// The INSERT in modify writes seven positional values: executer_id, object_id and the five
		/// masks, in the tables' column order.
		/// </summary>
		private const string ItemTable = "oz_perm_item";
		private const string CategoryTable = "oz_perm_category";

		internal OZRDBRepositoryAuthority(string alias) : base(alias)
		{
		}

		public IRepository Repository
		{
			get { return _repository; }
			// Because of the "as" cast, a repository of any other type leaves _repository null.
			set { _repository = value as OZRDBRepositoryAdapter; }
		}

		public AuthorityAccess AccessType
		{
			get { return AuthorityAccess.All; }
		}

		#region Helpers

		private int itemIdOf(ICommand cmd, string itemID)
		{
			itemID = Normalize(itemID);
			// Only rows with org = 1 are searched. The -1 check turns a missing item into an
			// exception, so callers always get an existing ID.
			int id = Int(Scalar(cmd, "SELECT id FROM oz_item WHERE full_path = {0} AND org = 1", itemID));
			if (id == -1) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item does not exist; " + itemID);
			return id;
		}

		private bool modify(object session, string table, int executerID, int objectID, Authority permission)
		{
			ICommand cmd = Cmd(session);
			// The admin account is refused before anything is deleted, so its rows stay untouched.
			if (executerID == AdminID)
				throw new OZRepositoryException(OZErrorCode.MNGR_SECURITY_PERM, "Permission of admin account is not changable.");
			// Delete-then-insert replaces any earlier grant, so this method leaves at most one row
			// per executer and object. Granting None stops after the delete.
			Exec(cmd, "DELETE FROM " + table + " WHERE executer_id = {0} AND object_id = {1}", executerID, objectID);
			if (permission == Authority.None) return true;
			Authority[] m = zxfZ.MakePermission(permission);
			Exec(cmd, "INSERT INTO " + table + " VALUES({0}, {1}, {2}, {3}, {4}, {5}, {6})", executerID, objectID, (int)m[0], (int)m[1], (int)m[2], (int)m[3], (int)m[4]);
			return true;
		}

		private Authority granted(ICommand cmd, string table, int executerID, int objectID)
		{
			return zxfZ.ToAuthority(db.GetPermission(cmd, table, new ArrayList(new int[] { executerID }), objectID));
		}

		/// <summary>
		/// Executers holding at least permission on an object, split into user and group IDs.
		/// </summary>
		private void executers(ICommand cmd, string table, int objectID, Authority permission, out ArrayList userIDs, out ArrayList groupIDs)
		{
			userIDs = new ArrayList();
			groupIDs = new ArrayList();
			Authority[] m = zxfZ.MakePermission(permission);
			// A row qualifies only when each of its five masks is at least the matching mask built
			// from the requested permission.
			foreach (object[] r in Rows(cmd, "SELECT executer_id FROM " + table + " WHERE object_id = {0} AND mask1 >= {1} AND mask2 >= {2} AND mask3 >= {3} AND mask4 >= {4} AND mask5 >= {5}", objectID, (int)m[0], (int)m[1], (int)m[2], (int)m[3], (int)m[4]))
			{
				int id = Int(r[0]);
				// An ID found in oz_user counts as a user and any other ID as a group. This costs
				// one extra query per matching row.
				if (Int(Scalar(cmd, "SELECT count(*) FROM oz_user WHERE id = {0}", id)) > 0) userIDs.Add(id);
				else groupIDs.Add(id);
			}
		}

		private IList objects(ICommand cmd, string table, int executerID, Authority permission)
		{
			return db.GetAvailableObjects(cmd, table, zxfZ.MakePermission(permission), new ArrayList(new int[] { executerID }));
		}

		private IUserInfo[] users(object session, ArrayList ids)
		{
			ICommand cmd = Cmd(session);
			ArrayList list = new ArrayList();
			foreach (int id in ids)
			{
				// The guest ID does not come from oz_user; it is answered with OZRDB.XFoq(). IDs
				// with no matching row are skipped.
				if (id == GuestID) { list.Add(OZRDB.XFoq()); continue; }
				foreach (object[] r in Rows(cmd, "SELECT " + UserColumns + " FROM oz_user WHERE id = {0}", id))
					list.Add(ToUser(cmd, r, Authority.View));
			}
			return (IUserInfo[])list.ToArray(typeof(IUserInfo));
		}

		private IGroupInfo[] groups(object session, ArrayList ids)
		{
			ICommand cmd = Cmd(session);
			ArrayList list = new ArrayList();
			foreach (int id in ids)
				foreach (object[] r in Rows(cmd, "SELECT " + CategoryColumns + " FROM oz_group WHERE id = {0} AND org = 1", id))
					list.Add(ToGroup(r, Authority.View));
			return (IGroupInfo[])list.ToArray(typeof(IGroupInfo));
		}

		private IItemInfo[] items(object session, IList ids, string categoryID, Authority permission)
		{
			ICommand cmd = Cmd(session);
			ArrayList list = new ArrayList();
			// -2 means "no category filter" and is kept apart from the -1 that IdOf returns for a
			// missing row. Otherwise r[1] is compared with the category's ID.
			int catID = categoryID == null ? -2 : MustIdOf(cmd, "oz_category", categoryID, "Category");
			foreach (object id in ids)
				foreach (object[] r in Rows(cmd, "SELECT " + ItemColumns + " FROM oz_item WHERE id = {0} AND org = 1", Int(id)))
					if (catID == -2 || Int(r[1]) == catID) list.Add(ToItem(cmd, r, permission));
			return (IItemInfo[])list.ToArray(typeof(IItemInfo));
		}

		/// <summary>
		/// Items of a category the executer may use: granted on the item, or everything when
		/// granted on the category.
		/// </summary>
		private IItemInfo[] itemsInCategory(object session, int executerID, string categoryID, Authority permission)
		{
			ICommand cmd = Cmd(session);
			if (string.IsNullOrEmpty(categoryID)) categoryID = "/";
			int catID = MustIdOf(cmd, "oz_category", categoryID, "Category");
			// Compares the numeric enum values: a category grant at or above the request returns
			// every item of the category. Otherwise only items granted one by one are returned,
			// filtered to this category.
			if (permission <= granted(cmd, CategoryTable, executerID, catID))
				return _repository.Category.GetItemInfos(session, categoryID);
			return items(session, objects(cmd, ItemTable, executerID, permission), categoryID, permission);
		}

		/// <summary>
		/// Sub-categories (whole subtree) of categoryID on which the executer holds permission.
		/// </summary>
		private ICategoryInfo[] categories(object session, int executerID, string categoryID, Authority permission)
		{
			ICommand cmd = Cmd(session);
			if (string.IsNullOrEmpty(categoryID)) categoryID = "/";
			IList granted = objects(cmd, CategoryTable, executerID, permission);
			ArrayList list = new ArrayList();
			// Walks the whole subtree (true) and keeps each category whose ID is in the granted
			// list, resolving one ID per category.
			foreach (ICategoryInfo c in _repository.Category.GetCategoryInfos(session, categoryID, true))
			{
				int id = IdOf(cmd, "oz_category", c.ID);
				foreach (object g in granted)
					if (Int(g) == id) { list.Add(c); break; }
			}
			return (ICategoryInfo[])list.ToArray(typeof(ICategoryInfo));
		}

		private void assertAdmin(object session)
		{
			// The check is delegated to _security, using the user resolved from the session.
			_security.AssertAdministrativePermission(session, UserOf(session));
		}

		#endregion

		#region IRepositoryUserAuthorityToItem

		bool IRepositoryUserAuthorityToItem.Modify(object session, string userID, string itemID, Authority permission, string client_ip)
		{
			assertAdmin(session);
			ICommand cmd = Cmd(session);
			return modify(session, ItemTable, UserIdOf(cmd, userID), itemIdOf(cmd, itemID), permission);
		}

		Authority IRepositoryUserAuthorityToItem.GetAuthority(object session, string userID, string itemID)
		{
			// Administrators and the guest are answered before any table lookup, so any rows
			// stored for them are not consulted here.
			if (_repository.User.IsAdministrator(session, userID)) return Authority.ReadWrite;
			if (OZRDB.isAccessGuest(userID)) return Authority.View | Authority.Read;
			ICommand cmd = Cmd(session);
			return granted(cmd, ItemTable, UserIdOf(cmd, userID), itemIdOf(cmd, itemID));
		}

		IUserInfo[] IRepositoryUserAuthorityToItem.GetUserInfos(object session, string itemID, Authority permission)
		{
			ICommand cmd = Cmd(session);
			ArrayList u, g;
			executers(cmd, ItemTable, itemIdOf(cmd, itemID), permission, out u, out g);
			return users(session, u);
		}

		IItemInfo[] IRepositoryUserAuthorityToItem.GetItemInfos(object session, string userID, Authority permission)
		{
			ICommand cmd = Cmd(session);
			return items(session, objects(cmd, ItemTable, UserIdOf(cmd, userID), permission), null, permission);
		}

		#endregion

		#region IRepositoryUserAuthorityToCategory

		bool IRepositoryUserAuthorityToCategory.Modify(object session, string userID, string categoryID, Authority permission, string client_ip)
		{
			assertAdmin(session);
			ICommand cmd = Cmd(session);
			return modify(session, CategoryTable, UserIdOf(cmd, userID), MustIdOf(cmd, "oz_category", categoryID, "Category"), permission);
		}

		Authority IRepositoryUserAuthorityToCategory.GetAuthority(object session, string userID, string categoryID)
		{
			if (_repository.User.IsAdministrator(session, userID)) return Authority.ReadWrite;
			if (OZRDB.isAccessGuest(userID)) return Authority.View | Authority.Read;
			ICommand cmd = Cmd(session);
			int id = IdOf(cmd, "oz_category", categoryID);
			// An unknown category gives None, while an unknown item on the item path throws
			// through itemIdOf.
			return id == -1 ? Authority.None : granted(cmd, CategoryTable, UserIdOf(cmd, userID), id);
		}

		IUserInfo[] IRepositoryUserAuthorityToCategory.GetUserInfos(object session, string categoryID, Authority permission)
		{
			ICommand cmd = Cmd(session);
			ArrayList u, g;
			executers(cmd, CategoryTable, MustIdOf(cmd, "oz_category", categoryID, "Category"), permission, out u, out g);
			return users(session, u);
		}

		ICategoryInfo[] IRepositoryUserAuthorityToCategory.GetCategoryInfos(object session, string userID, string categoryID, Authority permission)
		{
			// Administrators get the whole subtree without any permission filter; an empty
			// categoryID means the root "/".
			if (_repository.User.IsAdministrator(session, userID))
				return _repository.Category.GetCategoryInfos(session, string.IsNullOrEmpty(categoryID) ? "/" : categoryID, true);
			return categories(session, UserIdOf(Cmd(session), userID), categoryID, permission);
		}

		IItemInfo[] IRepositoryUserAuthorityToCategory.GetItemInfos(object session, string userID, string categoryID, Authority permission)
		{
			if (_repository.User.IsAdministrator(session, userID))
				return _repository.Category.GetItemInfos(session, string.IsNullOrEmpty(categoryID) ? "/" : categoryID);
			return itemsInCategory(session, UserIdOf(Cmd(session), userID), categoryID, permission);
		}

		#endregion

		#region IRepositoryGroupAuthorityToItem

		bool IRepositoryGroupAuthorityToItem.Modify(object session, string groupID, string itemID, Authority permission, string client_ip)
		{
			assertAdmin(session);
			ICommand cmd = Cmd(session);
			return modify(session, ItemTable, MustIdOf(cmd, "oz_group", groupID, "Group"), itemIdOf(cmd, itemID), permission);
		}

		Authority IRepositoryGroupAuthorityToItem.GetAuthority(object session, string groupID, string itemID)
		{
			// Unlike the user variants, group lookups have no administrator or guest shortcut.
			ICommand cmd = Cmd(session);
			int gid = IdOf(cmd, "oz_group", groupID);
			return gid == -1 ? Authority.None : granted(cmd, ItemTable, gid, itemIdOf(cmd, itemID));
		}

		IGroupInfo[] IRepositoryGroupAuthorityToItem.GetGroupInfos(object session, string itemID, Authority permission)
		{
			ICommand cmd = Cmd(session);
			ArrayList u, g;
			executers(cmd, ItemTable, itemIdOf(cmd, itemID), permission, out u, out g);
			return groups(session, g);
		}

		IItemInfo[] IRepositoryGroupAuthorityToItem.GetItemInfos(object session, string groupID, Authority permission)
		{
			ICommand cmd = Cmd(session);
			return items(session, objects(cmd, ItemTable, MustIdOf(cmd, "oz_group", groupID, "Group"), permission), null, permission);
		}

		#endregion

		#region IRepositoryGroupAuthorityToCategory

		/// <summary>
		/// This interface takes categoryID before groupID, unlike the other Modify methods; the
		/// body resolves each one against its own table.
		/// </summary>
		bool IRepositoryGroupAuthorityToCategory.Modify(object session, string categoryID, string groupID, Authority permission, string client_ip)
		{
			assertAdmin(session);
			ICommand cmd = Cmd(session);
			return modify(session, CategoryTable, MustIdOf(cmd, "oz_group", groupID, "Group"), MustIdOf(cmd, "oz_category", categoryID, "Category"), permission);
		}

		Authority IRepositoryGroupAuthorityToCategory.GetAuthority(object session, string groupID, string categoryID)
		{
			ICommand cmd = Cmd(session);
			int gid = IdOf(cmd, "oz_group", groupID);
			int cid = IdOf(cmd, "oz_category", categoryID);
			// If either ID is unknown the result is None, and no exception is raised.
			return gid == -1 || cid == -1 ? Authority.None : granted(cmd, CategoryTable, gid, cid);
		}

		ICategoryInfo[] IRepositoryGroupAuthorityToCategory.GetCategoryInfos(object session, string groupID, string categoryID, Authority permission)
		{
			return categories(session, MustIdOf(Cmd(session), "oz_group", groupID, "Group"), categoryID, permission);
		}

		IGroupInfo[] IRepositoryGroupAuthorityToCategory.GetGroupInfos(object session, string categoryID, Authority permission)
		{
			ICommand cmd = Cmd(session);
			ArrayList u, g;
			executers(cmd, CategoryTable, MustIdOf(cmd, "oz_category", categoryID, "Category"), permission, out u, out g);
			return groups(session, g);
		}

		IItemInfo[] IRepositoryGroupAuthorityToCategory.GetItemInfos(object session, string groupID, string categoryID, Authority permission)
		{
			// A missing group throws through MustIdOf before itemsInCategory runs.
			return itemsInCategory(session, MustIdOf(Cmd(session), "oz_group", groupID, "Group"), categoryID, permission);
		}

		#endregion
	}
}
