/*
 * Keeps the category tree in oz_category and, in hybrid mode, keeps a matching folder tree on
 * disk. Each public call normalizes the path, checks the session user's authority through
 * _security, resolves the path to a row id with MustIdOf or IdOf, and runs its SQL on the
 * session's command. Folder changes run only after the database steps succeed. The batch methods
 * record a failure at that entry's index in errCodes and errMsgs and go on to the next entry.
 * Rename and move rebuild the full_path of every item under the moved subtree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex.adapter.impl;
using oz.framework.repositoryex.info;
using ICommand = OZSqlCmd;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter.rdb
{
	/// <summary>
	/// Categories in oz_category (nested set, root "/" with id 0). In hybrid mode the categories
	/// are also folders under REPOSITORY_HYBRID_FILE_PATH, which hold the item files.
	/// </summary>
	public class OZRDBRepositoryCategory : OZRDBRepositoryObject, RepositoryCategory
	{
		internal OZRDBRepositoryCategory(string alias) : base(alias)
		{
		}

		/// <summary>
		/// The setter uses "as", so a repository that is not an OZRDBRepositoryAdapter leaves
		/// _repository null.
		/// </summary>
		IRepository IRepositoryCategory.Repository
		{
			get { return _repository; }
			set { _repository = value as OZRDBRepositoryAdapter; }
		}

		public CategoryAccess AccessType
		{
			// Undelete is left out because deleted categories are not kept, and UndeleteCategories
			// throws.
			get { return CategoryAccess.All & ~CategoryAccess.UndeleteCategories; }
		}

		/// <summary>
		/// Administrators get ReadWrite outright. Other users get the union of their own authority
		/// on the category and their group's authority, so user View plus group Write gives View |
		/// Write.
		/// </summary>
		private Authority permissionOf(object session, string categoryID)
		{
			string user = UserOf(session);
			if (_repository.User.IsAdministrator(session, user)) return Authority.ReadWrite;
			Authority a = ((oz.framework.repositoryex.auth.IRepositoryUserAuthorityToCategory)_repository.UserAuthorityToCategory).GetAuthority(session, user, categoryID);
			string group = _repository.Group.GetGroupID(session, user);
			return a | ((oz.framework.repositoryex.auth.IRepositoryGroupAuthorityToCategory)_repository.GroupAuthorityToCategory).GetAuthority(session, group, categoryID);
		}

		private string folderOf(string categoryID)
		{
			// The root maps to the hybrid base folder itself. Any other id is appended to the base
			// after trailing separators are trimmed, so a base ending in "/" does not produce a
			// doubled separator.
			return _hybridPath.TrimEnd('/', '\\') + (categoryID == "/" ? "" : Normalize(categoryID));
		}

		private bool hybrid
		{
			// File system steps run only when hybrid mode is on and a base path is set.
			get { return _isHybrid && !string.IsNullOrEmpty(_hybridPath); }
		}

		#region IRepositoryCategory

		public string[] CreateItems(object session, string[] itemNames, string[] descriptions, string[] categoryIDs, Stream[] items, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			// client_ip is not passed on, and createdTimes is null, so every item gets creation
			// time 0.
			return CreateItems(session, itemNames, descriptions, categoryIDs, items, comment, null, errCodes, errMsgs);
		}

		public string[] CreateItems(object session, string[] itemNames, string[] descriptions, string[] categoryIDs, Stream[] items, string comment, long[] createdTimes, OZErrorCode[] errCodes, string[] errMsgs)
		{
			// An entry that fails keeps a null id. itemNames sets the count, so categoryIDs and
			// items must be at least as long, while descriptions and createdTimes may be null.
			string[] ids = new string[itemNames.Length];
			for (int i = 0; i < itemNames.Length; i++)
			{
				try
				{
					ids[i] = _repository.Item.CreateOne(session, categoryIDs[i], itemNames[i], descriptions == null ? null : descriptions[i],
						items[i], comment, createdTimes == null ? 0 : createdTimes[i]);
				}
				catch (Exception e)
				{
					SetError(errCodes, errMsgs, i, e);
				}
			}
			return ids;
		}

		public string[] CreateCategories(object session, string[] categoryNames, string[] parentCategoryIDs, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			// One command serves the whole batch, and a failed entry does not stop the ones after
			// it.
			ICommand cmd = Cmd(session);
			string[] ids = new string[categoryNames.Length];
			for (int i = 0; i < categoryNames.Length; i++)
			{
				try
				{
					string parent = Normalize(parentCategoryIDs[i]);
					// Creating a category needs Write on the parent, not on the new path.
					_security.AssertCategoryPermission(session, UserOf(session), parent, Authority.Write);
					string name = db.CheckNameSanity(categoryNames[i]);
					string path = Join(parent, name);
					OZErrorCode result;
					// GetParentID reports a problem through result, such as a missing parent or an
					// existing path. Any value other than UNDEFINED aborts this entry.
					int parentID = db.GetParentID(cmd, "oz_category", parent, path, out result);
					if (result != OZErrorCode.UNDEFINED) throw new OZRepositoryException(result, "Cannot create category; " + path);
					int id = db.CreateNode(cmd, "oz_category", parentID, name, string.Empty);
					// Records the creating user as the owner of the new row.
					Exec(cmd, "UPDATE oz_category SET u_id = {0} WHERE id = {1}", UserIdOf(cmd, UserOf(session)), id);
					// The folder is made only after the row exists, so a database failure leaves
					// no orphan folder.
					if (hybrid) Directory.CreateDirectory(folderOf(path));
					// The category's id is its full path, for example "/reports/sales".
					ids[i] = path;
				}
				catch (Exception e)
				{
					SetError(errCodes, errMsgs, i, e);
				}
			}
			return ids;
		}

		public string ModifyCategoryName(object session, string categoryID, string newCategoryName, string comment, string client_ip)
		{
			ICommand cmd = Cmd(session);
			categoryID = Normalize(categoryID);
			// The root has no name, so it cannot be renamed.
			if (categoryID == "/") throw new OZRepositoryException(OZErrorCode.MNGR_SECURITY_PERM, "The root category cannot be renamed.");
			_security.AssertCategoryPermission(session, UserOf(session), categoryID, Authority.Write);
			string name = db.CheckNameSanity(newCategoryName);
			int id = MustIdOf(cmd, "oz_category", categoryID, "Category");
			// A rename keeps the category under the same parent and changes only its last segment.
			string newPath = Join(ParentOf(categoryID), name);
			if (IdOf(cmd, "oz_category", newPath) != -1)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_CATEGORY_ALREADY_EXISTS, "Category already exists; " + newPath);
			Exec(cmd, "UPDATE oz_category SET name = {0}, update_time = {1} WHERE id = {2}", name, DateTime.Now, id);
			// full_path must be rebuilt before updateItemPaths, because that method reads the
			// categories' new full_path values.
			db.UpdateFullPath(cmd, "oz_category", id);
			updateItemPaths(cmd, id);
			// Both folder paths are built from paths, so the old path must be used for the source.
			// Nothing is moved when the folder is missing.
			if (hybrid && Directory.Exists(folderOf(categoryID))) Directory.Move(folderOf(categoryID), folderOf(newPath));
			return newPath;
		}

		/// <summary>
		/// Rebuilds oz_item.full_path for the items of a category subtree.
		/// </summary>
		private void updateItemPaths(ICommand cmd, int categoryID)
		{
			// lft BETWEEN p.lft AND p.rgt includes the category itself as well as its descendants.
			// Each item's path becomes its category's full_path joined with the item name.
			foreach (object[] r in Rows(cmd, "SELECT i.id, c.full_path, i.name FROM oz_item i, oz_category c, oz_category p WHERE p.id = {0} AND c.lft BETWEEN p.lft AND p.rgt AND c.org = 1 AND i.p_id = c.id", categoryID))
				Exec(cmd, "UPDATE oz_item SET full_path = {0} WHERE id = {1}", Join(Str(r[1]), Str(r[2])), Int(r[0]));
		}

		/// <summary>
		/// Deletes a category subtree; it must hold no items (OZRepositoryAdapter.DeleteCategories
		/// deletes them first). Deleted categories are not kept.
		/// </summary>
		public bool[] DeleteCategories(object session, string[] categoryIDs, bool[] toBeDestroyed, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			ICommand cmd = Cmd(session);
			bool[] result = new bool[categoryIDs.Length];
			for (int i = 0; i < categoryIDs.Length; i++)
			{
				try
				{
					string id = Normalize(categoryIDs[i]);
					if (id == "/") throw new OZRepositoryException(OZErrorCode.MNGR_SECURITY_PERM, "The root category cannot be deleted.");
					_security.AssertCategoryPermission(session, UserOf(session), id, Authority.Write);
					int nid = MustIdOf(cmd, "oz_category", id, "Category");
					// Items are counted over the whole subtree, and any org value counts, so a
					// single item anywhere below blocks the delete.
					if (Int(Scalar(cmd, "SELECT count(*) FROM oz_item i, oz_category c, oz_category p WHERE p.id = {0} AND c.lft BETWEEN p.lft AND p.rgt AND i.p_id = c.id", nid)) > 0)
						throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Category is not empty; " + id);
					// Permission rows are removed for every category in the subtree, not just the
					// top one.
					foreach (object[] r in Rows(cmd, "SELECT c.id FROM oz_category c, oz_category p WHERE p.id = {0} AND c.lft BETWEEN p.lft AND p.rgt", nid))
						Exec(cmd, "DELETE FROM oz_perm_category WHERE object_id = {0}", Int(r[0]));
					// Removes the org = 0 companion rows of the top category before the node
					// itself is deleted.
					Exec(cmd, "DELETE FROM oz_category WHERE id = {0} AND org = 0", nid);
					db.DeleteNode(cmd, "oz_category", nid);
					// The folder is deleted with everything in it.
					if (hybrid && Directory.Exists(folderOf(id))) Directory.Delete(folderOf(id), true);
					result[i] = true;
				}
				catch (Exception e)
				{
					SetError(errCodes, errMsgs, i, e);
				}
			}
			return result;
		}

		public bool[] UndeleteCategories(object session, string[] categoryIDs, string comment, OZErrorCode[] errCodes, string[] errMsgs)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		public int GetItemCount(object session, string categoryID)
		{
			ICommand cmd = Cmd(session);
			_security.AssertCategoryPermission(session, UserOf(session), Normalize(categoryID), Authority.View);
			// Only items filed directly in this category are counted; subcategories are not.
			return Int(Scalar(cmd, "SELECT count(*) FROM oz_item WHERE p_id = {0} AND org = 1", MustIdOf(cmd, "oz_category", categoryID, "Category")));
		}

		public IItemInfo[] GetItemInfos(object session, string categoryID)
		{
			return _repository.Item.GetItemInfoListInCategory(session, categoryID, false);
		}

		public string GetCategoryID(object session, string itemID)
		{
			// The answer comes from the path alone, with no database lookup and no permission
			// check.
			return ParentOf(Normalize(itemID));
		}

		public ICategoryInfo GetCategoryInfo(object session, string categoryID)
		{
			categoryID = Normalize(categoryID);
			_security.AssertCategoryPermission(session, UserOf(session), categoryID, Authority.View);
			// Only the org = 1 row at that path is read. ToCategory takes the row columns in
			// CategoryColumns order.
			List<object[]> rows = Rows(Cmd(session), "SELECT " + CategoryColumns + " FROM oz_category WHERE full_path = {0} AND org = 1", categoryID);
			if (rows.Count == 0) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Category does not exist; " + categoryID);
			return ToCategory(rows[0], permissionOf(session, categoryID));
		}

		/// <summary>
		/// Deleted items are not kept.
		/// </summary>
		public IItemInfo[] GetDeletedItemInfos(object session, string categoryID)
		{
			return new IItemInfo[0];
		}

		public ICategoryInfo[] GetCategoryInfos(object session, string categoryID, bool isRecursive)
		{
			ICommand cmd = Cmd(session);
			categoryID = Normalize(categoryID);
			_security.AssertCategoryPermission(session, UserOf(session), categoryID, Authority.View);
			int id = MustIdOf(cmd, "oz_category", categoryID, "Category");
			// The recursive branch uses strict bounds to leave out the category itself and orders
			// by lft, which puts each parent before its children. The direct-children branch
			// orders by name and leaves out the root row, id 0.
			List<object[]> rows = isRecursive
				? Rows(cmd, "SELECT c.id, c.p_id, c.name, c.full_path, c.description, c.update_time, c.u_id FROM oz_category c, oz_category p WHERE p.id = {0} AND c.lft > p.lft AND c.rgt < p.rgt AND c.org = 1 ORDER BY c.lft", id)
				: Rows(cmd, "SELECT " + CategoryColumns + " FROM oz_category WHERE p_id = {0} AND org = 1 AND id <> 0 ORDER BY name", id);
			ArrayList list = new ArrayList();
			// Authority is worked out per row, from the full_path in column 3.
			foreach (object[] r in rows) list.Add(ToCategory(r, permissionOf(session, Str(r[3]))));
			return (ICategoryInfo[])list.ToArray(typeof(ICategoryInfo));
		}

		public bool TransferItems(object session, string[] itemIDs, string targetCategoryID, string client_ip)
		{
			ICommand cmd = Cmd(session);
			targetCategoryID = Normalize(targetCategoryID);
			string user = UserOf(session);
			// Write on the target is checked once, and Write on each item is checked inside the
			// loop.
			_security.AssertCategoryPermission(session, user, targetCategoryID, Authority.Write);
			int target = MustIdOf(cmd, "oz_category", targetCategoryID, "Category");
			foreach (string raw in itemIDs)
			{
				string id = Normalize(raw);
				_security.AssertItemPermission(session, user, id, Authority.Write);
				string newID = Join(targetCategoryID, NameOf(id));
				// An item that is already in the target is skipped.
				if (newID == id) continue;
				if (IdOf(cmd, "oz_item", newID) != -1)
					throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item already exists; " + newID);
				int nid = MustIdOf(cmd, "oz_item", id, "Item");
				// The old file location is read before the row gets its new path.
				string oldFile = ItemFile(cmd, nid, id);
				Exec(cmd, "UPDATE oz_item SET p_id = {0}, full_path = {1}, update_time = {2} WHERE id = {3}", target, newID, DateTime.Now, nid);
				if (hybrid) _repository.Item.MoveFiles(nid, id, newID, oldFile);
			}
			return true;
		}

		public bool TransferCategory(object session, string categoryID, string targetCategoryID, string client_ip)
		{
			ICommand cmd = Cmd(session);
			categoryID = Normalize(categoryID);
			targetCategoryID = Normalize(targetCategoryID);
			// Appending "/" stops false matches between sibling names. Moving "/a" into "/ab"
			// passes, because "/ab/" does not start with "/a/", while moving "/a" into "/a/x" is
			// refused.
			if (categoryID == "/" || (targetCategoryID + "/").StartsWith(categoryID + "/"))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Cannot move " + categoryID + " into " + targetCategoryID);
			string user = UserOf(session);
			_security.AssertCategoryPermission(session, user, categoryID, Authority.Write);
			// Write is needed on both the moved category and the target.
			_security.AssertCategoryPermission(session, user, targetCategoryID, Authority.Write);
			int id = MustIdOf(cmd, "oz_category", categoryID, "Category");
			int target = MustIdOf(cmd, "oz_category", targetCategoryID, "Category");
			string newPath = Join(targetCategoryID, NameOf(categoryID));
			if (IdOf(cmd, "oz_category", newPath) != -1)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_CATEGORY_ALREADY_EXISTS, "Category already exists; " + newPath);
			db.UpdateParentID(cmd, "oz_category", id, target);
			// Item paths are rebuilt after the node is reparented.
			updateItemPaths(cmd, id);
			if (hybrid && Directory.Exists(folderOf(categoryID)))
			{
				// The target folder is created first so that Directory.Move has a parent to move
				// into.
				Directory.CreateDirectory(folderOf(targetCategoryID));
				Directory.Move(folderOf(categoryID), folderOf(newPath));
			}
			return true;
		}

		#endregion

		#region RepositoryCategory

		public bool ModifyCategoryDesc(object session, string categoryID, string description)
		{
			ICommand cmd = Cmd(session);
			_security.AssertCategoryPermission(session, UserOf(session), Normalize(categoryID), Authority.Write);
			// A null description is stored as an empty string. The result is true when a row was
			// updated.
			return Exec(cmd, "UPDATE oz_category SET description = {0}, update_time = {1} WHERE id = {2}", description ?? string.Empty, DateTime.Now, MustIdOf(cmd, "oz_category", categoryID, "Category")) > 0;
		}

		#endregion
	}
}
