/*
 * Maps repository categories onto directories under a root folder and keeps the matching metadata
 * and history folders in step when a category is renamed, moved or deleted. Item work goes through
 * the OZLocalRepositoryItem reached via the Repository property, so Repository must be set before
 * any method that touches items. Permission checks run only when a PermissionChecker has been
 * assigned. Batch methods record a failure at its index and carry on with the next entry, while
 * single-category methods throw.
 */
using System;
using System.Collections;
using System.IO;

using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.repository;
using oz.framework.repositoryex;
using oz.framework.repositoryex.adapter.impl;
using oz.framework.repositoryex.info;
using OZLocalRepositoryPermissionChecker = oz.framework.repositoryex.adapter.ZOZPermissionCheckor;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter.local
{
	/// <summary>
	/// Categories of the local repository: category "/a/b" is the folder root/a/b. Folders whose
	/// names start with '.' (metadata, history) are not categories.
	/// </summary>
	internal class OZLocalRepositoryCategory : RepositoryCategory
	{
		/// <summary>
		/// Shared logger; here it logs only successful category creation.
		/// </summary>
		private static readonly OZLog log = OZLogManager.GetLogger("LocalRepository");

		/// <summary>
		/// Base folder that category IDs resolve against; the metadata and history folders also sit
		/// directly under it.
		/// </summary>
		private readonly string _root;
		/// <summary>
		/// Must be set before calling item-based methods, because the item getter dereferences it
		/// and casts its Item to OZLocalRepositoryItem.
		/// </summary>
		private IRepository _repository;
		/// <summary>
		/// When null, every assertCategory and item permission check is skipped.
		/// </summary>
		private OZLocalRepositoryPermissionChecker _permissionChecker;

		internal OZLocalRepositoryCategory(string root)
		{
			_root = root;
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

		/// <summary>
		/// The same fixed set of flags is returned for every session and category.
		/// </summary>
		public CategoryAccess AccessType
		{
			get
			{
				return CategoryAccess.CreateCategories | CategoryAccess.ModifyCategoryName | CategoryAccess.DeleteCategories
					| CategoryAccess.HasItem | CategoryAccess.GetItemCount | CategoryAccess.GetItemInfos | CategoryAccess.GetCategoryID
					| CategoryAccess.GetCategoryInfo | CategoryAccess.SearchItem | CategoryAccess.GetCategoryInfos
					| CategoryAccess.TransferItems | CategoryAccess.TransferCategory | CategoryAccess.CreateCategorysItemTime;
			}
		}

		private OZLocalRepositoryItem item
		{
			get { return (OZLocalRepositoryItem)_repository.Item; }
		}

		private string dirOf(string categoryID)
		{
			return OZLocalRepositoryItem.ToFilePath(_root, categoryID);
		}

		/// <summary>
		/// Tests only that the directory exists; it does not check permissions.
		/// </summary>
		private void assertExists(string categoryID)
		{
			if (!Directory.Exists(dirOf(categoryID)))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Category does not exist; " + categoryID);
		}

		private void assertCategory(object session, string categoryID, Authority permission)
		{
			if (_permissionChecker != null)
				_permissionChecker.AssertCategoryPermission(session, OZLocalRepositoryItem.UserOf(session), categoryID, permission);
		}

		/// <summary>
		/// Only sets the Permission value reported in category infos and enforces nothing. With no
		/// repository or user, the result is ReadWrite; otherwise it is ReadWrite on a bare server
		/// or for an administrator, and View for anyone else.
		/// </summary>
		private Authority permissionOf(object session)
		{
			if (_repository == null || _repository.User == null) return Authority.ReadWrite;
			return oz.util.OZSystem.IsBareServer || _repository.User.IsAdministrator(session, OZLocalRepositoryItem.UserOf(session)) ? Authority.ReadWrite : Authority.View;
		}

		/// <summary>
		/// Description, comment and creator fields are left empty. UpdateTime is the folder's last
		/// write time converted to milliseconds.
		/// </summary>
		private OZCategoryInfo makeInfo(object session, string categoryID)
		{
			OZCategoryInfo info = new OZCategoryInfo();
			info.ID = categoryID;
			info.Name = OZLocalRepositoryItem.NameOf(categoryID);
			// The root has no parent, so ParentID and ParentName stay unset for it.
			if (categoryID != "/")
			{
				info.ParentID = OZLocalRepositoryItem.ParentOf(categoryID);
				info.ParentName = OZLocalRepositoryItem.NameOf(info.ParentID);
			}
			info.Description = string.Empty;
			info.Comment = string.Empty;
			info.UpdateTime = oz.util.OZSystem.CalculateTimeInMillis(Directory.GetLastWriteTime(dirOf(categoryID)));
			info.CreatedUserID = string.Empty;
			info.CreatedUserName = string.Empty;
			info.Permission = permissionOf(session);
			return info;
		}

		#region IRepositoryCategory

		/// <summary>
		/// This overload ignores client_ip and passes null created times, so each item is created
		/// with 0 as its created time.
		/// </summary>
		public string[] CreateItems(object session, string[] itemNames, string[] descriptions, string[] categoryIDs, Stream[] items, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			return CreateItems(session, itemNames, descriptions, categoryIDs, items, comment, null, errCodes, errMsgs);
		}

		/// <summary>
		/// Results line up with the inputs by index. A failing entry leaves ids[i] null, records
		/// its error at i and the loop continues. Descriptions and createdTimes may be null; the
		/// other arrays must be at least as long as itemNames.
		/// </summary>
		public string[] CreateItems(object session, string[] itemNames, string[] descriptions, string[] categoryIDs, Stream[] items, string comment, long[] createdTimes, OZErrorCode[] errCodes, string[] errMsgs)
		{
			string[] ids = new string[itemNames.Length];
			for (int i = 0; i < itemNames.Length; i++)
			{
				try
				{
					ids[i] = item.CreateOne(session, categoryIDs[i], itemNames[i], descriptions == null ? null : descriptions[i],
						items[i], comment, createdTimes == null ? 0 : createdTimes[i]);
				}
				catch (Exception e)
				{
					OZLocalRepositoryItem.SetError(errCodes, errMsgs, i, e);
				}
			}
			return ids;
		}

		/// <summary>
		/// For each entry the checks run in this order: normalize the parent, validate the name,
		/// check write permission on the parent, confirm the parent exists, confirm the target is
		/// absent, then create. Any failure leaves ids[i] null and records the error at i.
		/// </summary>
		public string[] CreateCategories(object session, string[] categoryNames, string[] parentCategoryIDs, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			string[] ids = new string[categoryNames.Length];
			for (int i = 0; i < categoryNames.Length; i++)
			{
				try
				{
					string parent = OZLocalRepositoryItem.Normalize(parentCategoryIDs[i]);
					OZLocalRepositoryItem.CheckName(categoryNames[i]);
					assertCategory(session, parent, Authority.Write);
					if (!Directory.Exists(dirOf(parent)))
						throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_CATEGORY_PARENT_NOT_EXISTS, "Parent category does not exist; " + parent);
					string id = OZLocalRepositoryItem.Join(parent, categoryNames[i]);
					if (Directory.Exists(dirOf(id)))
						throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_CATEGORY_ALREADY_EXISTS, "Category already exists; " + id);
					// The parent was checked above, so only the new leaf folder is created here.
					Directory.CreateDirectory(dirOf(id));
					log.Info("Created category; " + id);
					ids[i] = id;
				}
				catch (Exception e)
				{
					OZLocalRepositoryItem.SetError(errCodes, errMsgs, i, e);
				}
			}
			return ids;
		}

		/// <summary>
		/// Renames the category within its current parent and returns the new ID; errors are thrown
		/// rather than collected. The root is rejected before the name is even validated.
		/// </summary>
		public string ModifyCategoryName(object session, string categoryID, string newCategoryName, string comment, string client_ip)
		{
			categoryID = OZLocalRepositoryItem.Normalize(categoryID);
			if (categoryID == "/")
				throw new OZRepositoryException(OZErrorCode.MNGR_SECURITY_PERM, "The root category cannot be renamed. ");
			OZLocalRepositoryItem.CheckName(newCategoryName);
			assertCategory(session, categoryID, Authority.Write);
			assertExists(categoryID);
			string newID = OZLocalRepositoryItem.Join(OZLocalRepositoryItem.ParentOf(categoryID), newCategoryName);
			// move throws if a sibling with the new name already exists.
			move(categoryID, newID);
			return newID;
		}

		/// <summary>
		/// Deletes the folders with all they hold; the root cannot be deleted.
		/// </summary>
		public bool[] DeleteCategories(object session, string[] categoryIDs, bool[] toBeDestroyed, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			// Deletion is refused if any item anywhere in the subtree is checked out by another
			// user; the caller's own checkouts do not block it. Failures leave result[i] false.
			bool[] result = new bool[categoryIDs.Length];
			for (int i = 0; i < categoryIDs.Length; i++)
			{
				try
				{
					string id = OZLocalRepositoryItem.Normalize(categoryIDs[i]);
					if (id == "/")
						throw new OZRepositoryException(OZErrorCode.MNGR_SECURITY_PERM, "The root category cannot be deleted. ");
					assertCategory(session, id, Authority.Write);
					assertExists(id);
					// The recursive listing makes checkouts in nested categories block the delete
					// too.
					foreach (IItemInfo info in item.GetItemInfoListInCategory(session, id, true))
					{
						if (info.IsCheckedOut && info.CheckOutUser != OZLocalRepositoryItem.UserOf(session))
							throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item is checked out by " + info.CheckOutUser + "; " + info.ID);
					}
					Directory.Delete(dirOf(id), true);
					// The metadata and history folders for the category are removed after the
					// category folder itself.
					deleteShadow(OZLocalRepositoryItem.MetaFolder, id);
					deleteShadow(OZLocalRepositoryHistory.HistoryFolder, id);
					result[i] = true;
				}
				catch (Exception e)
				{
					OZLocalRepositoryItem.SetError(errCodes, errMsgs, i, e);
				}
			}
			return result;
		}

		public bool[] UndeleteCategories(object session, string[] categoryIDs, string comment, OZErrorCode[] errCodes, string[] errMsgs)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		/// <summary>
		/// Counts only files directly in the folder, skipping reserved names; subcategories and
		/// their contents are not counted.
		/// </summary>
		public int GetItemCount(object session, string categoryID)
		{
			categoryID = OZLocalRepositoryItem.Normalize(categoryID);
			assertCategory(session, categoryID, Authority.View);
			assertExists(categoryID);
			int count = 0;
			foreach (string f in Directory.GetFiles(dirOf(categoryID)))
				if (!OZLocalRepositoryItem.IsReserved(Path.GetFileName(f))) count++;
			return count;
		}

		public IItemInfo[] GetItemInfos(object session, string categoryID)
		{
			return item.GetItemInfoListInCategory(session, categoryID, false);
		}

		/// <summary>
		/// Works purely on the ID string and checks neither existence nor permission.
		/// </summary>
		public string GetCategoryID(object session, string itemID)
		{
			return OZLocalRepositoryItem.ParentOf(itemID);
		}

		public ICategoryInfo GetCategoryInfo(object session, string categoryID)
		{
			categoryID = OZLocalRepositoryItem.Normalize(categoryID);
			assertCategory(session, categoryID, Authority.View);
			assertExists(categoryID);
			return makeInfo(session, categoryID);
		}

		/// <summary>
		/// The local repository keeps no deleted items.
		/// </summary>
		public IItemInfo[] GetDeletedItemInfos(object session, string categoryID)
		{
			return new IItemInfo[0];
		}

		/// <summary>
		/// The result excludes categoryID itself. It lists the children in ordinal name order,
		/// depth-first, with each child followed by its descendants when isRecursive is true.
		/// </summary>
		public ICategoryInfo[] GetCategoryInfos(object session, string categoryID, bool isRecursive)
		{
			categoryID = OZLocalRepositoryItem.Normalize(categoryID);
			assertCategory(session, categoryID, Authority.View);
			assertExists(categoryID);
			ArrayList list = new ArrayList();
			collect(session, categoryID, isRecursive, list);
			return (ICategoryInfo[])list.ToArray(typeof(ICategoryInfo));
		}

		private void collect(object session, string categoryID, bool isRecursive, ArrayList list)
		{
			string[] dirs = Directory.GetDirectories(dirOf(categoryID));
			// Ordinal sorting makes the order independent of culture and of file system
			// enumeration; for example, "B" comes before "a".
			Array.Sort(dirs, StringComparer.Ordinal);
			foreach (string d in dirs)
			{
				string name = Path.GetFileName(d);
				if (OZLocalRepositoryItem.IsReserved(name)) continue;
				string id = OZLocalRepositoryItem.Join(categoryID, name);
				list.Add(makeInfo(session, id));
				if (isRecursive) collect(session, id, true, list);
			}
		}

		/// <summary>
		/// Checks the target once, then each item in turn. It throws at the first failure, and any
		/// items moved before that stay moved. The file moves first, then its metadata, then its
		/// history.
		/// </summary>
		public bool TransferItems(object session, string[] itemIDs, string targetCategoryID, string client_ip)
		{
			targetCategoryID = OZLocalRepositoryItem.Normalize(targetCategoryID);
			assertCategory(session, targetCategoryID, Authority.Write);
			assertExists(targetCategoryID);
			foreach (string raw in itemIDs)
			{
				string id = OZLocalRepositoryItem.Normalize(raw);
				if (_permissionChecker != null)
					_permissionChecker.AssertItemPermission(session, OZLocalRepositoryItem.UserOf(session), id, Authority.Write);
				if (!item.Exists(id))
					throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item does not exist; " + id);
				string newID = OZLocalRepositoryItem.Join(targetCategoryID, OZLocalRepositoryItem.NameOf(id));
				// An item that is already in the target category is skipped.
				if (newID == id) continue;
				if (File.Exists(item.FilePath(newID)))
					throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item already exists; " + newID);
				File.Move(item.FilePath(id), item.FilePath(newID));
				item.MoveMeta(id, newID);
				// History is moved only when the repository's History is the local implementation.
				OZLocalRepositoryHistory history = _repository.History as OZLocalRepositoryHistory;
				if (history != null) history.Move(id, newID);
			}
			return true;
		}

		/// <summary>
		/// Moves the category under the target and keeps its name; the target and its shadow
		/// folders are handled by move.
		/// </summary>
		public bool TransferCategory(object session, string categoryID, string targetCategoryID, string client_ip)
		{
			categoryID = OZLocalRepositoryItem.Normalize(categoryID);
			targetCategoryID = OZLocalRepositoryItem.Normalize(targetCategoryID);
			// Appending "/" to both sides blocks moving a category into itself or a descendant
			// without catching look-alike names. For example, "/a" into "/a/b" is rejected because
			// "/a/b/" starts with "/a/", while "/a" into "/ab" is allowed because "/ab/" does not.
			if (categoryID == "/" || (targetCategoryID + "/").StartsWith(categoryID + "/"))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Cannot move " + categoryID + " into " + targetCategoryID);
			assertCategory(session, categoryID, Authority.Write);
			assertCategory(session, targetCategoryID, Authority.Write);
			assertExists(categoryID);
			assertExists(targetCategoryID);
			move(categoryID, OZLocalRepositoryItem.Join(targetCategoryID, OZLocalRepositoryItem.NameOf(categoryID)));
			return true;
		}

		#endregion

		#region RepositoryCategory

		/// <summary>
		/// Folders carry no description in the local repository.
		/// </summary>
		public bool ModifyCategoryDesc(object session, string categoryID, string description)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		#endregion

		/// <summary>
		/// Moves a folder together with its metadata and history folders.
		/// </summary>
		private void move(string fromID, string toID)
		{
			// Only the main folder's target is checked; the shadow moves below assume their
			// targets are free.
			if (Directory.Exists(dirOf(toID)))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_CATEGORY_ALREADY_EXISTS, "Category already exists; " + toID);
			Directory.Move(dirOf(fromID), dirOf(toID));
			moveShadow(OZLocalRepositoryItem.MetaFolder, fromID, toID);
			moveShadow(OZLocalRepositoryHistory.HistoryFolder, fromID, toID);
		}

		/// <summary>
		/// Does nothing when the category has no folder under this shadow root. It creates the
		/// destination's parent because the shadow tree may not yet contain that folder.
		/// </summary>
		private void moveShadow(string folder, string fromID, string toID)
		{
			string root = Path.Combine(_root, folder);
			string from = OZLocalRepositoryItem.ToFilePath(root, fromID);
			if (!Directory.Exists(from)) return;
			string to = OZLocalRepositoryItem.ToFilePath(root, toID);
			string parent = Path.GetDirectoryName(to);
			if (!Directory.Exists(parent)) Directory.CreateDirectory(parent);
			Directory.Move(from, to);
		}

		/// <summary>
		/// A missing shadow folder is silently ignored.
		/// </summary>
		private void deleteShadow(string folder, string id)
		{
			string dir = OZLocalRepositoryItem.ToFilePath(Path.Combine(_root, folder), id);
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}
	}
}
