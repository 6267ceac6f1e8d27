/*
 * Implements item operations for a database-backed repository. Each public method normalizes the
 * item path and asserts the caller's item or category permission through _security. It then reads
 * the oz_item row by full path and runs the parameterized SQL and file helpers inherited from
 * OZRDBRepositoryObject. Batch methods handle every entry in its own try block, so one failure
 * fills only that index of errCodes and errMsgs and leaves the result entry at its default.
 * Content changes go through storeVersion, which writes the live file, copies it to the history
 * folder and records the version row; renames call MoveFiles so the files follow the path in
 * hybrid layout. Rows from row() follow ItemColumns, so indexes such as 7 (checked out), 9
 * (check-out user) and 10 (version) are positions in that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex.adapter.impl;
using oz.framework.repositoryex.info;
using oz.util;
using ICommand = OZSqlCmd;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter.rdb
{
	/// <summary>
	/// Items in oz_item; their bytes are files (see ItemFile). Every version, the current one
	/// included, has an oz_item_history_ex row and a copy under the history folder, so a version
	/// can be fetched or rolled back to. Deleted items are not kept.
	/// </summary>
	public class OZRDBRepositoryItem : OZRDBRepositoryObject, RepositoryItem
	{
		internal OZRDBRepositoryItem(string alias, IStringDictionary props) : base(alias)
		{
		}

		/// <summary>
		/// Only an OZRDBRepositoryAdapter is kept; for any other repository the as-cast sets the
		/// field to null.
		/// </summary>
		IRepository IRepositoryItem.Repository
		{
			get { return _repository; }
			set { _repository = value as OZRDBRepositoryAdapter; }
		}

		public ItemAccess AccessType
		{
			// Every access flag except UndeleteItems, which matches UndeleteItems always throwing.
			get { return ItemAccess.All & ~ItemAccess.UndeleteItems; }
		}

		#region Helpers

		/// <summary>
		/// Works out the caller's rights by probing. Administrators get ReadWrite at once.
		/// Otherwise a successful Write assertion gives ReadWrite, and a successful Read assertion
		/// gives View plus Read. If both probes throw, the result falls back to View alone.
		/// </summary>
		private Authority permissionOf(object session, string itemID)
		{
			string user = UserOf(session);
			if (_repository.User.IsAdministrator(session, user)) return Authority.ReadWrite;
			try
			{
				_security.AssertItemPermission(session, user, itemID, Authority.Write);
				return Authority.ReadWrite;
			}
			catch (Exception)
			{
			}
			// A failed Write assertion is not an error here; it only moves on to the Read probe.
			try
			{
				_security.AssertItemPermission(session, user, itemID, Authority.Read);
				return Authority.View | Authority.Read;
			}
			catch (Exception)
			{
				return Authority.View;
			}
		}

		private object[] row(ICommand cmd, string itemID)
		{
			// Only the row with org = 1 counts; columns come back in ItemColumns order, which
			// callers index by position.
			List<object[]> rows = Rows(cmd, "SELECT " + ItemColumns + " FROM oz_item WHERE full_path = {0} AND org = 1", Normalize(itemID));
			if (rows.Count == 0) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item does not exist; " + itemID);
			return rows[0];
		}

		private static int itemType(string name)
		{
			// The type comes from the text after the last dot, parsed case-insensitively as an
			// OZItemType name; Enum.Parse also accepts a numeric string. No dot, or text that does
			// not parse, yields DEFAULT.
			int dot = name.LastIndexOf('.');
			if (dot < 0) return (int)OZItemType.DEFAULT;
			try
			{
				return (int)(OZItemType)Enum.Parse(typeof(OZItemType), name.Substring(dot + 1), true);
			}
			catch (Exception)
			{
				return (int)OZItemType.DEFAULT;
			}
		}

		/// <summary>
		/// Stores content as a version: the item file and the history copy, plus the history row.
		/// </summary>
		private void storeVersion(ICommand cmd, int id, string itemID, int version, Stream content, string user, string folder, string comment, DateTime time)
		{
			// The live file is written first and then copied, so the history copy for this version
			// is identical to the current content.
			string file = ItemFile(cmd, id, itemID);
			WriteFile(file, content);
			// The file's timestamp is set to the version time, so it agrees with the time stored
			// in the rows.
			File.SetLastWriteTime(file, time);
			string copy = HistoryFile(id, itemID, version);
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy, true);
			// Removing any row with the same id and version first lets a version be stored again
			// without a duplicate row.
			Exec(cmd, "DELETE FROM oz_item_history_ex WHERE id = {0} AND version = {1}", id, version);
			// Null user, folder and comment are stored as empty strings.
			Exec(cmd, "INSERT INTO oz_item_history_ex VALUES({0}, {1}, {2}, {3}, {4}, {5}, {6})", id, version, user ?? string.Empty, time, folder ?? string.Empty, comment ?? string.Empty, string.Empty);
		}

		/// <summary>
		/// Disk file of an item, for code that works on the bytes directly (zKfZ encryption).
		/// </summary>
		internal string GetItemPath(object session, string itemID)
		{
			ICommand cmd = Cmd(session);
			// Throws "Item does not exist" when no original row has this path; in hybrid mode the
			// numeric id does not affect the returned path.
			return ItemFile(cmd, MustIdOf(cmd, "oz_item", itemID, "Item"), itemID);
		}

		/// <summary>
		/// Hybrid mode: moves an item's file and history folder after its path changed.
		/// </summary>
		internal void MoveFiles(int id, string oldID, string newID, string oldFile)
		{
			// In the default layout files are named by numeric id, which a rename does not change,
			// so nothing needs to move.
			if (!_isHybrid || string.IsNullOrEmpty(_hybridPath)) return;
			// oldFile comes from the caller because it must be computed from the old path before
			// the row is updated; the new path is derived here.
			string newFile = ItemFile(null, id, newID);
			if (File.Exists(oldFile))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(newFile));
				File.Move(oldFile, newFile);
			}
			// The history folder is the directory of any version's file, so version 1 only serves
			// to locate it; for hybrid root D:/h and item /a/b.x it is D:/h/.ozhistory/a/b.x.
			string oldHistory = Path.GetDirectoryName(HistoryFile(id, oldID, 1));
			string newHistory = Path.GetDirectoryName(HistoryFile(id, newID, 1));
			if (Directory.Exists(oldHistory))
			{
				// Only the parent of the new folder is created, since Directory.Move needs the
				// destination itself to be absent.
				Directory.CreateDirectory(Path.GetDirectoryName(newHistory));
				Directory.Move(oldHistory, newHistory);
			}
		}

		/// <summary>
		/// Creates one item (version 1) in an existing category.
		/// </summary>
		internal string CreateOne(object session, string categoryID, string name, string description, Stream content, string comment, long createdTime)
		{
			ICommand cmd = Cmd(session);
			categoryID = Normalize(categoryID);
			string user = UserOf(session);
			// Write permission on the target category is required, since the item itself does not
			// exist yet.
			_security.AssertCategoryPermission(session, user, categoryID, Authority.Write);
			name = db.CheckNameSanity(name);
			int catID = IdOf(cmd, "oz_category", categoryID);
			// IdOf returns -1 when no original row matches.
			if (catID == -1)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_CATEGORY_PARENT_NOT_EXISTS, "Category does not exist; " + categoryID);
			// The item ID is the category path plus the checked name; for example, category /a and
			// name r.x give /a/r.x.
			string itemID = Join(categoryID, name);
			if (IdOf(cmd, "oz_item", itemID) != -1)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item already exists; " + itemID);
			int id = db.GetUniqueID(cmd, "oz_item", db.GetIDs(itemID));
			// A createdTime of 0 means now; any other value is a millisecond time converted by
			// OZSystem.ToDateTime.
			DateTime time = createdTime == 0 ? DateTime.Now : oz.util.OZSystem.ToDateTime(createdTime);
			// storeVersion below records the content as version 1, using the same time for the
			// row, the file and the history entry.
			Exec(cmd, "INSERT INTO oz_item VALUES({0}, {1}, {2}, {3}, {4}, {5}, 1, {6}, {7}, 0, '', -1, 1, {8})",
				id, catID, name, itemID, description ?? string.Empty, time, UserIdOf(cmd, user), itemType(name), comment ?? string.Empty);
			storeVersion(cmd, id, itemID, 1, content, user, string.Empty, comment, time);
			return itemID;
		}

		#endregion

		#region IRepositoryItem

		/// <summary>
		/// Item names here are full item paths; the category is their parent.
		/// </summary>
		public string[] CreateItems(object session, string[] itemNames, string[] descriptions, Stream[] items, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			// Ignores client_ip and passes no creation times, so every item is stamped with the
			// current time.
			return CreateItem(session, itemNames, descriptions, items, comment, null, errCodes, errMsgs);
		}

		public string[] CreateItem(object session, string[] itemNames, string[] descriptions, Stream[] items, string comment, long[] createdTimes, OZErrorCode[] errCodes, string[] errMsgs)
		{
			string[] ids = new string[itemNames.Length];
			for (int i = 0; i < itemNames.Length; i++)
			{
				try
				{
					// Each name is a full path split into parent category and item name; for
					// example, \a\r.x normalizes to /a/r.x, giving category /a and name r.x.
					string path = Normalize(itemNames[i]);
					ids[i] = CreateOne(session, ParentOf(path), NameOf(path), descriptions == null ? null : descriptions[i], items[i], comment, createdTimes == null ? 0 : createdTimes[i]);
				}
				catch (Exception e)
				{
					// On failure ids[i] stays null and only this index of errCodes and errMsgs is
					// set.
					SetError(errCodes, errMsgs, i, e);
				}
			}
			return ids;
		}

		public string ModifyItemName(object session, string itemID, string newItemName, string comment, string client_ip)
		{
			ICommand cmd = Cmd(session);
			itemID = Normalize(itemID);
			_security.AssertItemPermission(session, UserOf(session), itemID, Authority.Write);
			// The new name stays in the same category; only the last path segment changes.
			string name = db.CheckNameSanity(newItemName);
			int id = MustIdOf(cmd, "oz_item", itemID, "Item");
			string newID = Join(ParentOf(itemID), name);
			if (IdOf(cmd, "oz_item", newID) != -1)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item already exists; " + newID);
			// The old file path is computed before the row changes, since in hybrid mode it
			// depends on the old item path.
			string oldFile = ItemFile(cmd, id, itemID);
			// item_type is recomputed because it follows the extension of the new name.
			Exec(cmd, "UPDATE oz_item SET name = {0}, full_path = {1}, item_type = {2}, update_time = {3} WHERE id = {4}", name, newID, itemType(name), DateTime.Now, id);
			MoveFiles(id, itemID, newID, oldFile);
			return newID;
		}

		public bool[] DeleteItems(object session, string[] itemIDs, bool[] toBeDestroyed, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			ICommand cmd = Cmd(session);
			string user = UserOf(session);
			bool[] result = new bool[itemIDs.Length];
			for (int i = 0; i < itemIDs.Length; i++)
			{
				try
				{
					string itemID = Normalize(itemIDs[i]);
					_security.AssertItemPermission(session, user, itemID, Authority.Write);
					object[] r = row(cmd, itemID);
					int id = Int(r[0]);
					// Items checked out by another user are refused; the caller's own check-out
					// does not block deletion.
					if (Int(r[7]) == 1 && Int(r[9]) != UserIdOf(cmd, user))
						throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item is checked out; " + itemID);
					// Both paths are computed before the rows are deleted; the history folder is
					// found through version 1's file.
					string file = ItemFile(cmd, id, itemID);
					string history = Path.GetDirectoryName(HistoryFile(id, itemID, 1));
					// Permission rows, history rows and the item row go first, then the files, so
					// nothing of the item is kept for undelete.
					Exec(cmd, "DELETE FROM oz_perm_item WHERE object_id = {0}", id);
					Exec(cmd, "DELETE FROM oz_item_history_ex WHERE id = {0}", id);
					Exec(cmd, "DELETE FROM oz_item WHERE id = {0}", id);
					if (File.Exists(file)) File.Delete(file);
					if (Directory.Exists(history)) Directory.Delete(history, true);
					result[i] = true;
				}
				catch (Exception e)
				{
					SetError(errCodes, errMsgs, i, e);
				}
			}
			return result;
		}

		public bool[] UndeleteItems(object session, string[] itemIDs, string comment, OZErrorCode[] errCodes, string[] errMsgs)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		public bool ModifyItemDescription(object session, string itemID, string description)
		{
			ICommand cmd = Cmd(session);
			_security.AssertItemPermission(session, UserOf(session), Normalize(itemID), Authority.Write);
			// Returns whether any row was updated; MustIdOf throws before that when the item is
			// missing.
			return Exec(cmd, "UPDATE oz_item SET description = {0} WHERE id = {1}", description ?? string.Empty, MustIdOf(cmd, "oz_item", itemID, "Item")) > 0;
		}

		public IItemInfo GetItemInfo(object session, string itemID)
		{
			ICommand cmd = Cmd(session);
			itemID = Normalize(itemID);
			// View is enough to read the info; the permission reported in it comes from
			// permissionOf.
			_security.AssertItemPermission(session, UserOf(session), itemID, Authority.View);
			return ToItem(cmd, row(cmd, itemID), permissionOf(session, itemID));
		}

		public bool HasItem(object session, string itemID)
		{
			// No permission check is made; the result is true when an original row with this path
			// exists.
			return IdOf(Cmd(session), "oz_item", itemID) != -1;
		}

		public Stream[] GetItems(object session, string[] itemIDs, OZErrorCode[] errCodes, string[] errMsgs)
		{
			// No modified times and no options are passed, and datetime 0 selects the current
			// version.
			return GetItems(session, itemIDs, null, null, errCodes, errMsgs);
		}

		/// <summary>
		/// Reads items; with a modified time equal to the item's the entry stays null and is
		/// marked Skip.
		/// </summary>
		public Stream[] GetItems(object session, string[] itemIDs, long[] modifiedTimes, ItemOptions[] options, OZErrorCode[] errCodes, string[] errMsgs)
		{
			return GetItems(session, itemIDs, modifiedTimes, options, errCodes, errMsgs, 0L);
		}

		public Stream[] CheckOut(object session, string[] itemIDs, string[] localCheckOutFolders, long[] localFileTimes, ItemOptions[] options, string[] checkOutCmts, OZErrorCode[] errCodes, string[] errMsgs)
		{
			ICommand cmd = Cmd(session);
			string user = UserOf(session);
			Stream[] result = new Stream[itemIDs.Length];
			for (int i = 0; i < itemIDs.Length; i++)
			{
				try
				{
					string itemID = Normalize(itemIDs[i]);
					_security.AssertItemPermission(session, user, itemID, Authority.Write);
					object[] r = row(cmd, itemID);
					int uid = UserIdOf(cmd, user);
					// A second check-out by the same user is allowed and overwrites folder and
					// comment; another user's check-out blocks it.
					if (Int(r[7]) == 1 && Int(r[9]) != uid)
						throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item is already checked out; " + itemID);
					Exec(cmd, "UPDATE oz_item SET is_chked_out = 1, chkout_folder = {0}, chkout_uid = {1}, chkout_cmt = {2} WHERE id = {3}",
						localCheckOutFolders == null ? string.Empty : localCheckOutFolders[i] ?? string.Empty, uid,
						checkOutCmts == null ? string.Empty : checkOutCmts[i] ?? string.Empty, Int(r[0]));
					// Content is read unless the caller set Skip or the caller's file time equals
					// update_time; in those cases an empty stream is returned.
					bool wanted = options == null || (options[i] & ItemOptions.Skip) != ItemOptions.Skip;
					if (wanted && (localFileTimes == null || localFileTimes[i] != Time(r[5])))
						result[i] = ReadFile(ItemFile(cmd, Int(r[0]), itemID));
					else
						result[i] = new MemoryStream();
				}
				catch (Exception e)
				{
					SetError(errCodes, errMsgs, i, e);
				}
			}
			return result;
		}

		public bool[] CheckIn(object session, string[] itemIDs, Stream[] items, string comment, bool[] keepCheckOut, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			return CheckIn(session, itemIDs, items, comment, keepCheckOut, null, errCodes, errMsgs);
		}

		/// <summary>
		/// Stores new content as the next version; the check-out ends unless keepCheckOut. An item
		/// checked out by nobody can be checked in directly.
		/// </summary>
		public bool[] CheckIn(object session, string[] itemIDs, Stream[] items, string comment, bool[] keepCheckOut, long[] datetimes, OZErrorCode[] errCodes, string[] errMsgs)
		{
			ICommand cmd = Cmd(session);
			string user = UserOf(session);
			bool[] result = new bool[itemIDs.Length];
			for (int i = 0; i < itemIDs.Length; i++)
			{
				try
				{
					string itemID = Normalize(itemIDs[i]);
					_security.AssertItemPermission(session, user, itemID, Authority.Write);
					object[] r = row(cmd, itemID);
					int id = Int(r[0]);
					int uid = UserIdOf(cmd, user);
					// Items checked out by nobody pass this check, as do those checked out by the
					// caller.
					if (Int(r[7]) == 1 && Int(r[9]) != uid)
						throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item is checked out by another user; " + itemID);
					// The next version is the row's version plus one (3 becomes 4), and it is
					// stored with the check-out folder from the row.
					int version = Int(r[10]) + 1;
					// A missing or zero datetime means now.
					DateTime time = datetimes != null && datetimes[i] != 0 ? oz.util.OZSystem.ToDateTime(datetimes[i]) : DateTime.Now;
					// A null items array writes an empty file for this version.
					storeVersion(cmd, id, itemID, version, items == null ? null : items[i], user, Str(r[8]), comment, time);
					// Without keepCheckOut the flag is cleared and chkout_uid reset to -1; with it
					// the caller stays the check-out user.
					bool keep = keepCheckOut != null && keepCheckOut[i];
					Exec(cmd, "UPDATE oz_item SET version = {0}, update_time = {1}, is_chked_out = {2}, chkout_uid = {3} WHERE id = {4}",
						version, time, keep ? 1 : 0, keep ? uid : -1, id);
					result[i] = true;
				}
				catch (Exception e)
				{
					SetError(errCodes, errMsgs, i, e);
				}
			}
			return result;
		}

		public Stream[] UndoCheckOut(object session, string[] itemIDs, ItemOptions[] options, OZErrorCode[] errCodes, string[] errMsgs)
		{
			ICommand cmd = Cmd(session);
			string user = UserOf(session);
			Stream[] result = new Stream[itemIDs.Length];
			for (int i = 0; i < itemIDs.Length; i++)
			{
				try
				{
					string itemID = Normalize(itemIDs[i]);
					_security.AssertItemPermission(session, user, itemID, Authority.Write);
					object[] r = row(cmd, itemID);
					// Administrators may undo another user's check-out; other users may undo only
					// their own check-out or act on an item that is not checked out.
					if (Int(r[7]) == 1 && Int(r[9]) != UserIdOf(cmd, user) && !_repository.User.IsAdministrator(session, user))
						throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item is checked out by another user; " + itemID);
					Exec(cmd, "UPDATE oz_item SET is_chked_out = 0, chkout_folder = '', chkout_uid = -1, chkout_cmt = '' WHERE id = {0}", Int(r[0]));
					// The current content is returned only when Required is set; otherwise the
					// entry stays null.
					if (options != null && (options[i] & ItemOptions.Required) == ItemOptions.Required)
						result[i] = ReadFile(ItemFile(cmd, Int(r[0]), itemID));
				}
				catch (Exception e)
				{
					SetError(errCodes, errMsgs, i, e);
				}
			}
			return result;
		}

		public bool[] IsCheckOutUser(object session, string[] itemIDs)
		{
			ICommand cmd = Cmd(session);
			int uid = UserIdOf(cmd, UserOf(session));
			bool[] result = new bool[itemIDs.Length];
			for (int i = 0; i < itemIDs.Length; i++)
			{
				// A missing item yields false instead of an error; the user lookup before the loop
				// can still throw for an unknown user.
				List<object[]> rows = Rows(cmd, "SELECT is_chked_out, chkout_uid FROM oz_item WHERE full_path = {0} AND org = 1", Normalize(itemIDs[i]));
				result[i] = rows.Count > 0 && Int(rows[0][0]) == 1 && Int(rows[0][1]) == uid;
			}
			return result;
		}

		#endregion

		#region RepositoryItem

		public bool ModifyItemTime(object session, string itemID, long datetime)
		{
			ICommand cmd = Cmd(session);
			itemID = Normalize(itemID);
			_security.AssertItemPermission(session, UserOf(session), itemID, Authority.Write);
			object[] r = row(cmd, itemID);
			DateTime time = oz.util.OZSystem.ToDateTime(datetime);
			Exec(cmd, "UPDATE oz_item SET update_time = {0} WHERE id = {1}", time, Int(r[0]));
			// The current version's history row and the file's timestamp get the same time as
			// update_time, keeping all three in step.
			Exec(cmd, "UPDATE oz_item_history_ex SET chkin_time = {0} WHERE id = {1} AND version = {2}", time, Int(r[0]), Int(r[10]));
			string file = ItemFile(cmd, Int(r[0]), itemID);
			if (File.Exists(file)) File.SetLastWriteTime(file, time);
			return true;
		}

		public IItemInfo[] GetItemInfoListInCategory(object session, string categoryID, bool isRecursive)
		{
			ICommand cmd = Cmd(session);
			categoryID = Normalize(categoryID);
			_security.AssertCategoryPermission(session, UserOf(session), categoryID, Authority.View);
			int id = MustIdOf(cmd, "oz_category", categoryID, "Category");
			// Recursive mode uses nested-set bounds: every original category whose lft lies
			// between the parent's lft and rgt, the parent itself included, contributes its items.
			// The Replace prefixes every column after the first with i.; the first gets it from
			// the literal.
			List<object[]> rows = isRecursive
				? Rows(cmd, "SELECT i." + ItemColumns.Replace(", ", ", i.") + " FROM oz_item i, oz_category c, oz_category p WHERE p.id = {0} AND c.lft BETWEEN p.lft AND p.rgt AND c.org = 1 AND i.p_id = c.id AND i.org = 1 ORDER BY i.full_path", id)
				: Rows(cmd, "SELECT " + ItemColumns + " FROM oz_item WHERE p_id = {0} AND org = 1 ORDER BY name", id);
			ArrayList list = new ArrayList();
			// Permission is worked out per item, so permissionOf's checks run for each row.
			foreach (object[] r in rows) list.Add(ToItem(cmd, r, permissionOf(session, Str(r[3]))));
			return (IItemInfo[])list.ToArray(typeof(IItemInfo));
		}

		/// <summary>
		/// Current version number of the item.
		/// </summary>
		public int GetItemVersionByDatetime(object session, string itemID)
		{
			// Reads column 10 of the current row; no time is taken into account.
			return Int(row(Cmd(session), itemID)[10]);
		}

		public Stream[] GetItems(object session, string[] itemIDs, OZErrorCode[] errCodes, string[] errMsgs, long datetime)
		{
			return GetItems(session, itemIDs, null, null, errCodes, errMsgs, datetime);
		}

		/// <summary>
		/// Items as they were at datetime (0 = now): the latest version checked in by then.
		/// </summary>
		public Stream[] GetItems(object session, string[] itemIDs, long[] modifiedTimes, ItemOptions[] options, OZErrorCode[] errCodes, string[] errMsgs, long datetime)
		{
			ICommand cmd = Cmd(session);
			string user = UserOf(session);
			Stream[] result = new Stream[itemIDs.Length];
			for (int i = 0; i < itemIDs.Length; i++)
			{
				try
				{
					string itemID = Normalize(itemIDs[i]);
					_security.AssertItemPermission(session, user, itemID, Authority.Read);
					object[] r = row(cmd, itemID);
					int id = Int(r[0]);
					// History is searched only when the item changed after datetime. For example,
					// with versions checked in at 100 and 200, the row updated at 300 and datetime
					// 250, version 2's history file is read; otherwise the current file is used.
					if (datetime != 0 && Time(r[5]) > datetime)
					{
						int version = Int(Scalar(cmd, "SELECT max(version) FROM oz_item_history_ex WHERE id = {0} AND chkin_time <= {1}", id, oz.util.OZSystem.ToDateTime(datetime)));
						// Scalar returns null when no version is old enough, and Int turns that
						// into -1.
						if (version == -1) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "No version of " + itemID + " at " + oz.util.OZSystem.ToDateTime(datetime));
						result[i] = ReadFile(HistoryFile(id, itemID, version));
					}
					else if (modifiedTimes != null && modifiedTimes[i] != 0 && modifiedTimes[i] == Time(r[5]))
					{
						// The time equals the caller's copy, so the result stays null, options is
						// marked Skip, and continue bypasses the Required mark below.
						if (options != null) options[i] = ItemOptions.Skip;
						continue;
					}
					else
					{
						result[i] = ReadFile(ItemFile(cmd, id, itemID));
					}
					// Successful reads, current or historical, are marked Required.
					if (options != null) options[i] = ItemOptions.Required;
				}
				catch (Exception e)
				{
					// Error is OR-ed in, keeping whatever flags the entry already had.
					if (options != null) options[i] |= ItemOptions.Error;
					SetError(errCodes, errMsgs, i, e);
				}
			}
			return result;
		}

		#endregion
	}
}
