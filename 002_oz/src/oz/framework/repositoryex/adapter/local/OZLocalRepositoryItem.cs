/*
 * Stores each repository item as a plain file under the root folder, and its metadata as key=value
 * lines in a parallel tree under .ozmeta. On these files it creates, renames, deletes, reads,
 * checks out and checks in items. Item and category IDs go through Normalize, which also keeps
 * paths inside the root; the static path helpers are shared with the other local classes. Batch
 * calls work item by item: each failure is caught, written to the caller's error arrays by
 * SetError, and the loop goes on. When Repository.History is the local history class, content
 * changes and renames go through it, so old content is backed up before CheckIn overwrites it and
 * versions move or vanish with the item.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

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
	/// Items of the local repository: item "/cat/sub/name.ext" is the file root + that path.
	/// Description, creator and check-out state live in a sidecar file under root/.ozmeta/ (same
	/// relative path + ".meta"). Names starting with '.' are reserved for such folders.
	/// </summary>
	internal class OZLocalRepositoryItem : RepositoryItem
	{
		internal const string MetaFolder = ".ozmeta";

		private static readonly OZLog log = OZLogManager.GetLogger("LocalRepository");
		/// <summary>
		/// CheckName refuses these characters in names, so a name can never add a folder level or a
		/// drive part.
		/// </summary>
		private static readonly char[] s_invalidNameChars = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|', '@', ';' };

		private readonly string _root;
		private IRepository _repository;
		private OZLocalRepositoryPermissionChecker _permissionChecker;

		internal OZLocalRepositoryItem(string root)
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

		public ItemAccess AccessType
		{
			get
			{
				// UndeleteItems is not listed, matching its throwing implementation.
				return ItemAccess.CreateItems | ItemAccess.CreateItemTime | ItemAccess.GetItemsUnconditionally | ItemAccess.ModifyItemName | ItemAccess.DeleteItems | ItemAccess.ModifyItemDescription
					| ItemAccess.GetItemInfo | ItemAccess.HasItem | ItemAccess.GetItems | ItemAccess.CheckOut
					| ItemAccess.CheckIn | ItemAccess.UndoCheckOut | ItemAccess.IsCheckOutUser
					| ItemAccess.ModifyItemTime | ItemAccess.CheckInItemTime | ItemAccess.GetItemInfoListInCategory;
			}
		}

		#region Paths (shared by the local classes)

		/// <summary>
		/// Normalizes a repository path: '/' separators, leading '/', no trailing '/'. Refuses '.'
		/// and '..' segments, so a path can never leave the root.
		/// </summary>
		internal static string Normalize(string path)
		{
			// Null means the root. Backslashes become '/' and empty segments are dropped, so
			// "cat\sub//x.ozr/" gives "/cat/sub/x.ozr", and "" or "/" gives "/".
			if (path == null) path = "/";
			path = path.Replace('\\', '/');
			StringBuilder sb = new StringBuilder();
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				// These segments are refused instead of resolved: "/cat/../x" throws
				// MNGR_SECURITY_PERM even though it would stay inside the root.
				if (part == "." || part == "..")
					throw new OZRepositoryException(OZErrorCode.MNGR_SECURITY_PERM, "Invalid repository path; " + path);
				sb.Append('/').Append(part);
			}
			return sb.Length == 0 ? "/" : sb.ToString();
		}

		internal static string ToFilePath(string root, string path)
		{
			path = Normalize(path);
			// Only trailing separators of the root are trimmed, then the normalized path, which
			// already starts with '/', is appended: root "/data/repo/" and "cat/a" give
			// "/data/repo/cat/a".
			string full = root.TrimEnd('/', '\\');
			return path == "/" ? full : full + path;
		}

		internal static string Join(string parent, string name)
		{
			parent = Normalize(parent);
			// name is not validated here; CreateOne and ModifyItemName run CheckName first. Parent
			// "/" with "a" gives "/a", and "/cat" with "a" gives "/cat/a".
			return (parent == "/" ? "" : parent) + "/" + name;
		}

		internal static string ParentOf(string path)
		{
			path = Normalize(path);
			int idx = path.LastIndexOf('/');
			// An index of 0 means a top-level entry, so "/a" and "/" both give "/", while "/cat/a"
			// gives "/cat".
			return idx <= 0 ? "/" : path.Substring(0, idx);
		}

		internal static string NameOf(string path)
		{
			path = Normalize(path);
			// The root's name is "/" itself, which MakeInfo then reports as the CategoryName of
			// top-level items.
			return path == "/" ? "/" : path.Substring(path.LastIndexOf('/') + 1);
		}

		internal static void CheckName(string name)
		{
			// A leading '.' is refused so no item or category can take the name of the .ozmeta or
			// .ozhistory folders; names made only of whitespace are refused too.
			if (string.IsNullOrEmpty(name) || name.Trim().Length == 0 || name.StartsWith(".") || name.IndexOfAny(s_invalidNameChars) >= 0)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Invalid name; " + name);
		}

		internal static bool IsReserved(string name)
		{
			return name.StartsWith(".");
		}

		internal static string UserOf(object session)
		{
			// A local session gives its user name; any other object is identified by ToString, and
			// a null session by null.
			if (session is OZLocalRepositorySession) return ((OZLocalRepositorySession)session).UserName;
			return session == null ? null : session.ToString();
		}

		internal static void SetError(OZErrorCode[] errCodes, string[] errMsgs, int i, Exception e)
		{
			// Each error array is filled only when it is given and long enough. OZCPException
			// keeps its own code; every other exception becomes MNGR_REPOSITORY_GENERAL.
			if (errCodes != null && i < errCodes.Length)
				errCodes[i] = e is oz.framework.cp.OZCPException ? ((oz.framework.cp.OZCPException)e).ErrorCode : OZErrorCode.MNGR_REPOSITORY_GENERAL;
			if (errMsgs != null && i < errMsgs.Length)
				errMsgs[i] = e.Message;
		}

		internal static MemoryStream ReadFile(string file)
		{
			// The whole file is read into memory, so the returned stream holds no file handle.
			return new MemoryStream(File.ReadAllBytes(file));
		}

		internal static void WriteFile(string file, Stream content)
		{
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
			// FileMode.Create truncates an existing file, and null content leaves an empty file; a
			// missing folder is created first.
			using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write))
			{
				if (content != null) IOUtil.Transfer(content, fs);
			}
		}

		#endregion

		#region Metadata

		private string metaPath(string itemID)
		{
			// Item "/cat/a.ozr" maps to root/.ozmeta/cat/a.ozr.meta.
			return ToFilePath(Path.Combine(_root, MetaFolder), itemID) + ".meta";
		}

		internal Hashtable ReadMeta(string itemID)
		{
			Hashtable meta = new Hashtable();
			string file = metaPath(itemID);
			// A missing sidecar means no metadata, not an error, so new or plain items read as an
			// empty table.
			if (!File.Exists(file)) return meta;
			foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
			{
				int eq = line.IndexOf('=');
				// Lines without '=' or with an empty key are skipped. The split is at the first
				// '=', so values may contain '='; a repeated key keeps its last value.
				if (eq <= 0) continue;
				meta[line.Substring(0, eq)] = Unescape(line.Substring(eq + 1));
			}
			return meta;
		}

		internal void WriteMeta(string itemID, Hashtable meta)
		{
			string file = metaPath(itemID);
			StringBuilder sb = new StringBuilder();
			foreach (DictionaryEntry e in meta)
			{
				// Null or empty values are not written, so setting a key to null removes it;
				// CheckOut relies on this when no folder or comment is given.
				if (e.Value == null || ((string)e.Value).Length == 0) continue;
				sb.Append(e.Key).Append('=').Append(Escape((string)e.Value)).Append('\n');
			}
			// With nothing left to write, the sidecar is deleted rather than left empty.
			if (sb.Length == 0)
			{
				if (File.Exists(file)) File.Delete(file);
				return;
			}
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(file, sb.ToString(), Encoding.UTF8);
		}

		internal void MoveMeta(string oldID, string newID)
		{
			string from = metaPath(oldID);
			if (!File.Exists(from)) return;
			string to = metaPath(newID);
			string dir = Path.GetDirectoryName(to);
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
			// A leftover sidecar at the target is removed first, because File.Move refuses an
			// existing file.
			if (File.Exists(to)) File.Delete(to);
			File.Move(from, to);
		}

		internal void DeleteMeta(string itemID)
		{
			string file = metaPath(itemID);
			if (File.Exists(file)) File.Delete(file);
		}

		internal static string Escape(string s)
		{
			// Backslashes are doubled before the other escapes are added, so those escapes are not
			// doubled too. A real line break becomes backslash-n, which keeps each value on one
			// line.
			return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		internal static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				// A backslash takes the next character: n and r become line breaks, and any other
				// character, a second backslash included, stands for itself. A lone backslash at
				// the end is kept as it is.
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}

		#endregion

		#region Info

		internal string FilePath(string itemID)
		{
			return ToFilePath(_root, itemID);
		}

		internal bool Exists(string itemID)
		{
			string name = NameOf(itemID);
			// Reserved names never count as items, and folders do not either, because File.Exists
			// is false for a directory.
			return !IsReserved(name) && File.Exists(FilePath(itemID));
		}

		private void assertExists(string itemID)
		{
			if (!Exists(itemID))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item does not exist; " + itemID);
		}

		internal OZItemInfo MakeInfo(object session, string itemID)
		{
			itemID = Normalize(itemID);
			FileInfo fi = new FileInfo(FilePath(itemID));
			Hashtable meta = ReadMeta(itemID);
			OZItemInfo info = new OZItemInfo();
			info.ID = itemID;
			info.Name = fi.Name;
			info.CategoryID = ParentOf(itemID);
			info.CategoryName = NameOf(info.CategoryID);
			info.UpdateTime = oz.util.OZSystem.CalculateTimeInMillis(fi.LastWriteTime);
			info.Size = fi.Length;
			info.Description = (string)meta["description"] ?? string.Empty;
			info.Comment = (string)meta["comment"] ?? string.Empty;
			info.CreatedUserID = (string)meta["creator"] ?? string.Empty;
			// No user directory is consulted, so the creator's name is its ID.
			info.CreatedUserName = info.CreatedUserID;
			info.CheckOutUser = (string)meta["checkout.user"];
			info.CheckOutLocalPath = (string)meta["checkout.folder"];
			// IsDeletable is false whenever anyone, the caller included, has the item checked out.
			info.IsCheckedOut = !string.IsNullOrEmpty(info.CheckOutUser);
			info.IsDeletable = !info.IsCheckedOut;
			info.Permission = permissionOf(session);
			return info;
		}

		private Authority permissionOf(object session)
		{
			// Without a repository or User service everything is ReadWrite. Otherwise
			// administrators, or every user when OZSystem.IsBareServer is set, get ReadWrite and
			// the rest get View.
			if (_repository == null || _repository.User == null) return Authority.ReadWrite;
			string user = UserOf(session);
			return oz.util.OZSystem.IsBareServer || _repository.User.IsAdministrator(session, user) ? Authority.ReadWrite : Authority.View;
		}

		private void assertItem(object session, string itemID, Authority permission)
		{
			if (_permissionChecker != null)
				_permissionChecker.AssertItemPermission(session, UserOf(session), itemID, permission);
		}

		private void assertCategory(object session, string categoryID, Authority permission)
		{
			if (_permissionChecker != null)
				_permissionChecker.AssertCategoryPermission(session, UserOf(session), categoryID, permission);
		}

		private OZLocalRepositoryHistory history
		{
			// Null when no repository is set or its history is of another type, so callers check
			// before backing up or moving versions.
			get { return _repository == null ? null : _repository.History as OZLocalRepositoryHistory; }
		}

		#endregion

		#region IRepositoryItem

		/// <summary>
		/// Items are created in categories (IRepositoryCategory.CreateItems); here the names are
		/// full item paths.
		/// </summary>
		public string[] CreateItems(object session, string[] itemNames, string[] descriptions, Stream[] items, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			// No created times are passed, so new files keep the time they were written.
			return CreateItem(session, itemNames, descriptions, items, comment, null, errCodes, errMsgs);
		}

		public string[] CreateItem(object session, string[] itemNames, string[] descriptions, Stream[] items, string comment, long[] createdTimes, OZErrorCode[] errCodes, string[] errMsgs)
		{
			// There is one slot per name. A failed item leaves null in its slot and its error in
			// errCodes and errMsgs, and the next item is still tried. items must be at least as
			// long as itemNames; descriptions and createdTimes may be null.
			string[] ids = new string[itemNames.Length];
			for (int i = 0; i < itemNames.Length; i++)
			{
				try
				{
					string id = Normalize(itemNames[i]);
					ids[i] = CreateOne(session, ParentOf(id), NameOf(id), descriptions == null ? null : descriptions[i], items[i], comment, createdTimes == null ? 0 : createdTimes[i]);
				}
				catch (Exception e)
				{
					SetError(errCodes, errMsgs, i, e);
				}
			}
			return ids;
		}

		/// <summary>
		/// Writes a new item file in an existing category; an existing item is refused.
		/// </summary>
		internal string CreateOne(object session, string categoryID, string name, string description, Stream content, string comment, long createdTime)
		{
			CheckName(name);
			categoryID = Normalize(categoryID);
			assertCategory(session, categoryID, Authority.Write);
			// The category folder must already exist; no parent folders are created here.
			if (!Directory.Exists(ToFilePath(_root, categoryID)))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_CATEGORY_PARENT_NOT_EXISTS, "Category does not exist; " + categoryID);
			string id = Join(categoryID, name);
			if (File.Exists(FilePath(id)))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item already exists; " + id);

			WriteFile(FilePath(id), content);
			// A value of 0 keeps the write time set by WriteFile; any other value sets the file
			// time, which later reads as UpdateTime.
			if (createdTime != 0) File.SetLastWriteTime(FilePath(id), oz.util.OZSystem.ToDateTime(createdTime));
			Hashtable meta = new Hashtable();
			meta["description"] = description;
			// A null description or comment is dropped by WriteMeta, so the sidecar may hold only
			// the creator.
			meta["comment"] = comment;
			meta["creator"] = UserOf(session);
			WriteMeta(id, meta);
			log.Info("Created item; " + id);
			return id;
		}

		public string ModifyItemName(object session, string itemID, string newItemName, string comment, string client_ip)
		{
			itemID = Normalize(itemID);
			CheckName(newItemName);
			assertItem(session, itemID, Authority.Write);
			assertExists(itemID);
			string newID = Join(ParentOf(itemID), newItemName);
			if (File.Exists(FilePath(newID)))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item already exists; " + newID);
			// The file, the sidecar and the history folder are moved in that order, and the item
			// stays in its category under the new name.
			File.Move(FilePath(itemID), FilePath(newID));
			MoveMeta(itemID, newID);
			if (history != null) history.Move(itemID, newID);
			return newID;
		}

		/// <summary>
		/// Deletes item files; the local repository keeps no trash, so toBeDestroyed changes
		/// nothing and deleted items cannot be undeleted.
		/// </summary>
		public bool[] DeleteItems(object session, string[] itemIDs, bool[] toBeDestroyed, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			bool[] result = new bool[itemIDs.Length];
			for (int i = 0; i < itemIDs.Length; i++)
			{
				try
				{
					string id = Normalize(itemIDs[i]);
					assertItem(session, id, Authority.Write);
					assertExists(id);
					Hashtable meta = ReadMeta(id);
					string owner = (string)meta["checkout.user"];
					// The caller's own check-out does not block deletion; a check-out by anyone
					// else does.
					if (!string.IsNullOrEmpty(owner) && owner != UserOf(session))
						throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item is checked out by " + owner + "; " + id);
					File.Delete(FilePath(id));
					DeleteMeta(id);
					// Versions are removed along with the item, since nothing is kept for deleted
					// items.
					if (history != null) history.RemoveAll(id);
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
			itemID = Normalize(itemID);
			assertItem(session, itemID, Authority.Write);
			assertExists(itemID);
			Hashtable meta = ReadMeta(itemID);
			meta["description"] = description;
			WriteMeta(itemID, meta);
			return true;
		}

		public IItemInfo GetItemInfo(object session, string itemID)
		{
			itemID = Normalize(itemID);
			assertItem(session, itemID, Authority.View);
			assertExists(itemID);
			return MakeInfo(session, itemID);
		}

		public bool HasItem(object session, string itemID)
		{
			return Exists(Normalize(itemID));
		}

		public Stream[] GetItems(object session, string[] itemIDs, OZErrorCode[] errCodes, string[] errMsgs)
		{
			return GetItems(session, itemIDs, null, null, errCodes, errMsgs);
		}

		/// <summary>
		/// Reads items. With a modified time equal to the item's, the entry is left null and
		/// marked Skip (the caller's copy is current); otherwise it is Required. Failures are
		/// marked Error.
		/// </summary>
		public Stream[] GetItems(object session, string[] itemIDs, long[] modifiedTimes, ItemOptions[] options, OZErrorCode[] errCodes, string[] errMsgs)
		{
			Stream[] result = new Stream[itemIDs.Length];
			for (int i = 0; i < itemIDs.Length; i++)
			{
				try
				{
					string id = Normalize(itemIDs[i]);
					assertItem(session, id, Authority.Read);
					assertExists(id);
					string file = FilePath(id);
					// An exact millisecond match means the caller's copy is current, and a time of
					// 0 always reads the file. Skipped entries stay null in the result.
					if (modifiedTimes != null && modifiedTimes[i] != 0 && oz.util.OZSystem.CalculateTimeInMillis(File.GetLastWriteTime(file)) == modifiedTimes[i])
					{
						if (options != null) options[i] = ItemOptions.Skip;
						continue;
					}
					result[i] = ReadFile(file);
					if (options != null) options[i] = ItemOptions.Required;
				}
				catch (Exception e)
				{
					// "|=" keeps any flags already in the slot and adds Error.
					if (options != null) options[i] |= ItemOptions.Error;
					SetError(errCodes, errMsgs, i, e);
				}
			}
			return result;
		}

		/// <summary>
		/// Marks items checked out to the session user. options[i] Required returns the content
		/// (Skip when localFileTimes[i] equals the item's time).
		/// </summary>
		public Stream[] CheckOut(object session, string[] itemIDs, string[] localCheckOutFolders, long[] localFileTimes, ItemOptions[] options, string[] checkOutCmts, OZErrorCode[] errCodes, string[] errMsgs)
		{
			Stream[] result = new Stream[itemIDs.Length];
			string user = UserOf(session);
			for (int i = 0; i < itemIDs.Length; i++)
			{
				try
				{
					string id = Normalize(itemIDs[i]);
					assertItem(session, id, Authority.Write);
					assertExists(id);
					Hashtable meta = ReadMeta(id);
					string owner = (string)meta["checkout.user"];
					// Checking out again as the same user is allowed and replaces the stored
					// folder and comment.
					if (!string.IsNullOrEmpty(owner) && owner != user)
						throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item is already checked out by " + owner + "; " + id);
					meta["checkout.user"] = user;
					// A null folder or comment removes its key when WriteMeta runs.
					meta["checkout.folder"] = localCheckOutFolders == null ? null : localCheckOutFolders[i];
					meta["checkout.comment"] = checkOutCmts == null ? null : checkOutCmts[i];
					WriteMeta(id, meta);

					// Content is sent unless the caller asked to skip it or its local copy has the
					// same time. Otherwise an empty stream, not null, marks a successful check-out
					// without content. The check-out is already saved before the content is read.
					bool wanted = options == null || (options[i] & ItemOptions.Skip) != ItemOptions.Skip;
					long current = oz.util.OZSystem.CalculateTimeInMillis(File.GetLastWriteTime(FilePath(id)));
					if (wanted && (localFileTimes == null || localFileTimes[i] != current))
						result[i] = ReadFile(FilePath(id));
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
		/// Writes new content (the old one goes to the history when it is on) and ends the
		/// check-out unless keepCheckOut. An item not checked out by anyone can be checked in
		/// directly.
		/// </summary>
		public bool[] CheckIn(object session, string[] itemIDs, Stream[] items, string comment, bool[] keepCheckOut, long[] datetimes, OZErrorCode[] errCodes, string[] errMsgs)
		{
			bool[] result = new bool[itemIDs.Length];
			string user = UserOf(session);
			for (int i = 0; i < itemIDs.Length; i++)
			{
				try
				{
					string id = Normalize(itemIDs[i]);
					assertItem(session, id, Authority.Write);
					assertExists(id);
					Hashtable meta = ReadMeta(id);
					string owner = (string)meta["checkout.user"];
					// An item nobody has checked out also passes, so it can be checked in without
					// a prior CheckOut.
					if (!string.IsNullOrEmpty(owner) && owner != user)
						throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item is checked out by " + owner + "; " + id);

					// Backup runs before the write, so the history receives the old content,
					// tagged with the previous comment and check-in user, or the creator when
					// there was none.
					if (history != null && history.IsActivated)
						history.Backup(session, id, FilePath(id), (string)meta["comment"], (string)meta["checkin.user"] ?? (string)meta["creator"]);
					// A null stream keeps the content, but a backup copy, the comment and the
					// check-in user are still recorded.
					if (items != null && items[i] != null)
						WriteFile(FilePath(id), items[i]);
					if (datetimes != null && datetimes[i] != 0)
						File.SetLastWriteTime(FilePath(id), oz.util.OZSystem.ToDateTime(datetimes[i]));

					meta["comment"] = comment;
					meta["checkin.user"] = user;
					// A null keepCheckOut or a false entry ends the check-out; true keeps the
					// user, folder and comment.
					if (keepCheckOut == null || !keepCheckOut[i])
					{
						meta.Remove("checkout.user");
						meta.Remove("checkout.folder");
						meta.Remove("checkout.comment");
					}
					WriteMeta(id, meta);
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
			Stream[] result = new Stream[itemIDs.Length];
			string user = UserOf(session);
			for (int i = 0; i < itemIDs.Length; i++)
			{
				try
				{
					string id = Normalize(itemIDs[i]);
					assertItem(session, id, Authority.Write);
					assertExists(id);
					Hashtable meta = ReadMeta(id);
					string owner = (string)meta["checkout.user"];
					// Administrators may undo anyone's check-out; other users only their own, or
					// an item with no check-out. Repository.User is consulted only when the owner
					// is someone else.
					if (!string.IsNullOrEmpty(owner) && owner != user && !_repository.User.IsAdministrator(session, user))
						throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item is checked out by " + owner + "; " + id);
					meta.Remove("checkout.user");
					meta.Remove("checkout.folder");
					meta.Remove("checkout.comment");
					WriteMeta(id, meta);
					// Content is returned only when Required is set; otherwise the slot stays
					// null.
					if (options != null && (options[i] & ItemOptions.Required) == ItemOptions.Required)
						result[i] = ReadFile(FilePath(id));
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
			bool[] result = new bool[itemIDs.Length];
			string user = UserOf(session);
			for (int i = 0; i < itemIDs.Length; i++)
			{
				string id = Normalize(itemIDs[i]);
				// Uses ordinal equality with the stored owner, and a null session user never
				// matches. No permission is checked and no error arrays are filled here.
				result[i] = Exists(id) && user != null && user == (string)ReadMeta(id)["checkout.user"];
			}
			return result;
		}

		#endregion

		#region RepositoryItem

		public bool ModifyItemTime(object session, string itemID, long datetime)
		{
			itemID = Normalize(itemID);
			assertItem(session, itemID, Authority.Write);
			assertExists(itemID);
			File.SetLastWriteTime(FilePath(itemID), oz.util.OZSystem.ToDateTime(datetime));
			return true;
		}

		public IItemInfo[] GetItemInfoListInCategory(object session, string categoryID, bool isRecursive)
		{
			ArrayList list = new ArrayList();
			collect(session, Normalize(categoryID), isRecursive, list);
			return (IItemInfo[])list.ToArray(typeof(IItemInfo));
		}

		private void collect(object session, string categoryID, bool isRecursive, ArrayList list)
		{
			string dir = ToFilePath(_root, categoryID);
			// A missing category throws and ends the whole listing. So does a denied View on any
			// category reached while recursing, because collect catches nothing.
			if (!Directory.Exists(dir))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Category does not exist; " + categoryID);
			assertCategory(session, categoryID, Authority.View);
			string[] files = Directory.GetFiles(dir);
			// The ordinal sort gives a fixed order. A category's files come before its
			// subcategories, which are visited depth-first: "/b.ozr" is listed before "/a/x.ozr".
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files)
			{
				string name = Path.GetFileName(f);
				// The reserved check skips .ozmeta and .ozhistory in the root and every other
				// entry starting with '.'.
				if (IsReserved(name)) continue;
				list.Add(MakeInfo(session, Join(categoryID, name)));
			}
			if (!isRecursive) return;
			string[] dirs = Directory.GetDirectories(dir);
			Array.Sort(dirs, StringComparer.Ordinal);
			foreach (string d in dirs)
			{
				string name = Path.GetFileName(d);
				if (IsReserved(name)) continue;
				collect(session, Join(categoryID, name), true, list);
			}
		}

		/// <summary>
		/// Version the item had at datetime: the number of history versions checked in up to then
		/// plus one (the current content has the highest number).
		/// </summary>
		public int GetItemVersionByDatetime(object session, string itemID)
		{
			itemID = Normalize(itemID);
			// No time is taken: all history versions are counted. With versions 1 to 3 kept the
			// answer is 4; with history off GetHistoryInfos returns none and the answer is 1.
			if (history == null) return 1;
			return history.GetHistoryInfos(session, itemID).Length + 1;
		}

		public Stream[] GetItems(object session, string[] itemIDs, OZErrorCode[] errCodes, string[] errMsgs, long datetime)
		{
			return GetItems(session, itemIDs, null, null, errCodes, errMsgs, datetime);
		}

		/// <summary>
		/// Items as they were at datetime: the current file when it is older, else the history
		/// version valid then.
		/// </summary>
		public Stream[] GetItems(object session, string[] itemIDs, long[] modifiedTimes, ItemOptions[] options, OZErrorCode[] errCodes, string[] errMsgs, long datetime)
		{
			// A time of 0 or no local history falls back to the plain read and its Skip handling;
			// the branch below ignores modifiedTimes.
			if (datetime == 0 || history == null) return GetItems(session, itemIDs, modifiedTimes, options, errCodes, errMsgs);
			Stream[] result = new Stream[itemIDs.Length];
			for (int i = 0; i < itemIDs.Length; i++)
			{
				try
				{
					string id = Normalize(itemIDs[i]);
					assertItem(session, id, Authority.Read);
					assertExists(id);
					// The current file is returned when it was written at or before datetime;
					// otherwise the history picks the version. With history off that call throws
					// UnknownServiceException and the item ends as an error.
					if (oz.util.OZSystem.CalculateTimeInMillis(File.GetLastWriteTime(FilePath(id))) <= datetime)
						result[i] = ReadFile(FilePath(id));
					else
						result[i] = history.GetHistoryItemByDatetime(session, id, datetime);
					// Each entry that was read is marked Required, because this branch makes no
					// Skip check.
					if (options != null) options[i] = ItemOptions.Required;
				}
				catch (Exception e)
				{
					if (options != null) options[i] |= ItemOptions.Error;
					SetError(errCodes, errMsgs, i, e);
				}
			}
			return result;
		}

		#endregion
	}
}
