/*
 * Keeps numbered backup copies of local item files and serves them through the repository history
 * interface. Everything is off unless REPOSITORY_BACKUP_HISTORY is "true". When it is on, the item
 * class calls Backup before it overwrites content, Move when an item is renamed and RemoveAll when
 * one is deleted, so each item's version folder follows its path. Public calls normalize the item
 * ID, assert activation and check permission through the optional checker, then load each version
 * with read, which combines the .item file with its .comment lines. Repository must be set for
 * RollBack, GetHistoryItemByDatetime and SetCheckInTime, which reach the item service for the
 * current file and its metadata.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex;
using oz.framework.repositoryex.adapter.impl;
using oz.framework.repositoryex.info;
using oz.util;
using OZLocalRepositoryPermissionChecker = oz.framework.repositoryex.adapter.ZOZPermissionCheckor;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter.local
{
	/// <summary>
	/// Versions of local items. On with REPOSITORY_BACKUP_HISTORY=true. Before an item's content
	/// is replaced, the old content is kept as root/.ozhistory/&lt;item path&gt;/&lt;version&gt;.item
	/// with a &lt;version&gt;.comment file beside it (lines: check-in user, check-in time as file
	/// time, comment).
	/// </summary>
	internal class OZLocalRepositoryHistory : RepositoryHistory
	{
		/// <summary>
		/// The leading '.' makes the folder reserved, so item listings skip it and CheckName
		/// refuses it as an item or category name.
		/// </summary>
		internal const string HistoryFolder = ".ozhistory";

		private readonly string _root;
		private readonly string _historyRoot;
		private readonly bool _isActivated;
		private IRepository _repository;
		private OZLocalRepositoryPermissionChecker _permissionChecker;

		internal OZLocalRepositoryHistory(string root, IStringDictionary props)
		{
			_root = root;
			_historyRoot = Path.Combine(root, HistoryFolder);
			// A missing props object or key leaves history off; the value is trimmed and compared
			// case-insensitively, so " TRUE " turns it on.
			string flag = props != null && props.ContainsKey("REPOSITORY_BACKUP_HISTORY") ? props["REPOSITORY_BACKUP_HISTORY"] : null;
			_isActivated = flag != null && flag.Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
		}

		internal bool IsActivated
		{
			get { return _isActivated; }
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

		public HistoryAccess AccessType
		{
			get
			{
				// With history off every flag is withdrawn, while GetHistoryInfos and
				// GetDeletedItemHistoryInfos still answer with empty arrays.
				if (!_isActivated) return HistoryAccess.None;
				return HistoryAccess.RollBack | HistoryAccess.GetItem | HistoryAccess.GetHistoryInfos | HistoryAccess.RemoveHistory
					| HistoryAccess.GetHistoryItemByTime | HistoryAccess.ModifyHistoryItemTime | HistoryAccess.ModifyHistoryItemComment
					| HistoryAccess.GetHistoryInfosTime;
			}
		}

		#region Storage

		private string dirOf(string itemID)
		{
			// Uses the same path mapping as items, under root/.ozhistory: the versions of item
			// "/cat/a.ozr" live in root/.ozhistory/cat/a.ozr/.
			return OZLocalRepositoryItem.ToFilePath(_historyRoot, itemID);
		}

		private void assertItem(object session, string itemID, Authority permission)
		{
			// Without a checker no permission is enforced here.
			if (_permissionChecker != null)
				_permissionChecker.AssertItemPermission(session, OZLocalRepositoryItem.UserOf(session), itemID, permission);
		}

		private void assertActivated()
		{
			if (!_isActivated) throw OZRepositoryException.UnknownServiceException;
		}

		private OZHistoryInfo read(string itemID, int version)
		{
			string dir = dirOf(itemID);
			OZHistoryInfo info = new OZHistoryInfo();
			info.ItemID = itemID;
			info.ItemName = OZLocalRepositoryItem.NameOf(itemID);
			info.Version = version;
			info.ItemFilePath = Path.Combine(dir, version + ".item");
			info.CommentFilePath = Path.Combine(dir, version + ".comment");
			// Only the .item file decides whether a version exists; a missing .comment file just
			// leaves the user and comment unset.
			if (!File.Exists(info.ItemFilePath))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "History version does not exist; " + itemID + " " + version);
			// The file time is the fallback check-in time. A parsable second line in the comment
			// file replaces it, so a time set by ModifyHistoryItemDatetime wins over the file's
			// own time.
			info.CheckInTime = oz.util.OZSystem.CalculateTimeInMillis(File.GetLastWriteTime(info.ItemFilePath));
			if (File.Exists(info.CommentFilePath))
			{
				// The lines are user, time and comment; writeComment escapes user and comment, so
				// a multi-line comment stays on one line.
				string[] lines = File.ReadAllLines(info.CommentFilePath, Encoding.UTF8);
				if (lines.Length > 0) info.CheckInUser = OZLocalRepositoryItem.Unescape(lines[0]);
				long t;
				if (lines.Length > 1 && long.TryParse(lines[1], out t)) info.CheckInTime = t;
				if (lines.Length > 2) info.CheckInComment = OZLocalRepositoryItem.Unescape(lines[2]);
			}
			return info;
		}

		private void writeComment(OZHistoryInfo info)
		{
			// A null user or comment is written as an empty line, so the time always stays on the
			// second line where read expects it.
			File.WriteAllText(info.CommentFilePath,
				OZLocalRepositoryItem.Escape(info.CheckInUser ?? "") + "\n" + info.CheckInTime + "\n" + OZLocalRepositoryItem.Escape(info.CheckInComment ?? "") + "\n",
				Encoding.UTF8);
		}

		private ArrayList versions(string itemID)
		{
			ArrayList list = new ArrayList();
			string dir = dirOf(itemID);
			if (!Directory.Exists(dir)) return list;
			foreach (string f in Directory.GetFiles(dir, "*.item"))
			{
				int v;
				// Files whose base name is not an integer are ignored. The list holds ints, so
				// Sort orders them numerically, with 2 before 10.
				if (int.TryParse(Path.GetFileNameWithoutExtension(f), out v)) list.Add(v);
			}
			list.Sort();
			return list;
		}

		/// <summary>
		/// Keeps the current content of an item as the next version.
		/// </summary>
		internal void Backup(object session, string itemID, string itemFile, string comment, string user)
		{
			// Returns without effect when history is off or the item file is absent, so callers
			// can call it without checking first.
			if (!_isActivated || !File.Exists(itemFile)) return;
			ArrayList list = versions(itemID);
			// The next number is the highest present plus one, not the count plus one: with
			// versions 1, 2 and 5 left after removals, the new copy becomes 6.
			int version = list.Count == 0 ? 1 : (int)list[list.Count - 1] + 1;
			string dir = dirOf(itemID);
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

			OZHistoryInfo info = new OZHistoryInfo();
			info.ItemFilePath = Path.Combine(dir, version + ".item");
			info.CommentFilePath = Path.Combine(dir, version + ".comment");
			// The kept version's check-in time is the time the old content was last written, that
			// is, when it became current, not the time of this backup.
			info.CheckInTime = oz.util.OZSystem.CalculateTimeInMillis(File.GetLastWriteTime(itemFile));
			info.CheckInUser = user;
			info.CheckInComment = comment;
			// The overwrite flag only matters when a file with the same number is already there.
			File.Copy(itemFile, info.ItemFilePath, true);
			writeComment(info);
		}

		internal void Move(string oldID, string newID)
		{
			string from = dirOf(oldID);
			if (!Directory.Exists(from)) return;
			string to = dirOf(newID);
			string parent = Path.GetDirectoryName(to);
			if (!Directory.Exists(parent)) Directory.CreateDirectory(parent);
			// An existing history at the new ID is dropped first, because Directory.Move fails
			// when the target exists.
			if (Directory.Exists(to)) Directory.Delete(to, true);
			Directory.Move(from, to);
		}

		internal void RemoveAll(string itemID)
		{
			string dir = dirOf(itemID);
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}

		#endregion

		#region IRepositoryHistory

		/// <summary>
		/// Puts a version back as the current content; the content it replaces becomes a new
		/// version.
		/// </summary>
		public bool RollBack(object session, string itemID, int version, string comment)
		{
			assertActivated();
			itemID = OZLocalRepositoryItem.Normalize(itemID);
			assertItem(session, itemID, Authority.Write);
			OZLocalRepositoryItem item = (OZLocalRepositoryItem)_repository.Item;
			if (!item.Exists(itemID))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item does not exist; " + itemID);
			// The version is read before anything changes, so an unknown version throws while the
			// item is still untouched.
			OZHistoryInfo info = read(itemID, version);
			Hashtable meta = item.ReadMeta(itemID);
			string owner = (string)meta["checkout.user"];
			// A check-out by another user blocks the rollback. The caller's own check-out does
			// not, and it stays in place afterwards.
			if (!string.IsNullOrEmpty(owner) && owner != OZLocalRepositoryItem.UserOf(session))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item is checked out by " + owner + "; " + itemID);

			string file = item.FilePath(itemID);
			// The current content is saved first as the next version, with the previous comment
			// and check-in user, or the creator if nobody has checked it in. With versions 1 to 3,
			// rolling back to 2 saves the current file as 4, copies 2 over it, and leaves 2 in
			// place.
			Backup(session, itemID, file, (string)meta["comment"], (string)meta["checkin.user"] ?? (string)meta["creator"]);
			File.Copy(info.ItemFilePath, file, true);
			// A fresh write time marks the rollback as the newest check-in, and
			// GetHistoryItemByDatetime reads that time as the current content's check-in time.
			File.SetLastWriteTime(file, DateTime.Now);
			meta["comment"] = comment;
			meta["checkin.user"] = OZLocalRepositoryItem.UserOf(session);
			item.WriteMeta(itemID, meta);
			return true;
		}

		public Stream GetItem(object session, string itemID, int version)
		{
			assertActivated();
			itemID = OZLocalRepositoryItem.Normalize(itemID);
			assertItem(session, itemID, Authority.Read);
			return OZLocalRepositoryItem.ReadFile(read(itemID, version).ItemFilePath);
		}

		public IHistoryInfo[] GetHistoryInfos(object session, string itemID)
		{
			itemID = OZLocalRepositoryItem.Normalize(itemID);
			if (!_isActivated) return new IHistoryInfo[0];
			assertItem(session, itemID, Authority.View);
			ArrayList list = new ArrayList();
			foreach (int v in versions(itemID)) list.Add(read(itemID, v));
			return (IHistoryInfo[])list.ToArray(typeof(IHistoryInfo));
		}

		/// <summary>
		/// Deleted items leave no history in the local repository.
		/// </summary>
		public IHistoryInfo[] GetDeletedItemHistoryInfos(object session, string itemID)
		{
			return new IHistoryInfo[0];
		}

		/// <summary>
		/// Removes one version, or all of them for a version of 0 or less.
		/// </summary>
		public bool RemoveHistory(object session, string itemID, int version)
		{
			assertActivated();
			itemID = OZLocalRepositoryItem.Normalize(itemID);
			assertItem(session, itemID, Authority.Write);
			if (version <= 0)
			{
				RemoveAll(itemID);
				return true;
			}
			// An unknown version throws in read before any file is deleted.
			read(itemID, version).DeleteFiles();
			return true;
		}

		#endregion

		#region RepositoryHistory

		public bool ModifyHistoryItemComment(object session, string itemID, int version, string comment)
		{
			assertActivated();
			itemID = OZLocalRepositoryItem.Normalize(itemID);
			assertItem(session, itemID, Authority.Write);
			OZHistoryInfo info = read(itemID, version);
			info.CheckInComment = comment;
			writeComment(info);
			return true;
		}

		public bool ModifyHistoryItemDatetime(object session, string itemID, int version, long datetime)
		{
			assertActivated();
			itemID = OZLocalRepositoryItem.Normalize(itemID);
			assertItem(session, itemID, Authority.Write);
			OZHistoryInfo info = read(itemID, version);
			info.CheckInTime = datetime;
			writeComment(info);
			return true;
		}

		/// <summary>
		/// The version that was current at datetime: the latest one checked in by then.
		/// </summary>
		public Stream GetHistoryItemByDatetime(object session, string itemID, long datetime)
		{
			assertActivated();
			itemID = OZLocalRepositoryItem.Normalize(itemID);
			assertItem(session, itemID, Authority.Read);
			OZHistoryInfo found = null;
			foreach (int v in versions(itemID))
			{
				OZHistoryInfo info = read(itemID, v);
				// Versions are visited in ascending order, so ">=" keeps the higher-numbered
				// version when two share a check-in time.
				if (info.CheckInTime <= datetime && (found == null || info.CheckInTime >= found.CheckInTime)) found = info;
			}
			// The current content is the latest version; its file time is its check-in time.
			string current = ((OZLocalRepositoryItem)_repository.Item).FilePath(itemID);
			long currentTime = oz.util.OZSystem.CalculateTimeInMillis(File.GetLastWriteTime(current));
			// The current file wins when it was written at or before datetime and is not older
			// than the best version found. With versions at 100 and 200 and the current file at
			// 300: datetime 250 gives the version at 200, 300 gives the current file, and 50
			// throws.
			if (File.Exists(current) && currentTime <= datetime && (found == null || currentTime >= found.CheckInTime))
				return OZLocalRepositoryItem.ReadFile(current);
			if (found == null)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "No version of " + itemID + " at " + oz.util.OZSystem.ToDateTime(datetime));
			return OZLocalRepositoryItem.ReadFile(found.ItemFilePath);
		}

		/// <summary>
		/// History ordered by check-in time.
		/// </summary>
		public IHistoryInfo[] GetHistoryInfosByDatetime(object session, string itemID)
		{
			// Reuses GetHistoryInfos for activation, permission and reading. That result is in
			// version order and is re-sorted here by time; the two orders differ once times have
			// been edited.
			IHistoryInfo[] infos = GetHistoryInfos(session, itemID);
			Array.Sort(infos, delegate(IHistoryInfo a, IHistoryInfo b) { return a.CheckInTime.CompareTo(b.CheckInTime); });
			return infos;
		}

		public void SetCheckInTime(object session, string itemID, IItemInfo itemInfo, long datetime)
		{
			itemID = OZLocalRepositoryItem.Normalize(itemID);
			assertItem(session, itemID, Authority.Write);
			OZLocalRepositoryItem item = (OZLocalRepositoryItem)_repository.Item;
			// Sets the current item file's write time, which MakeInfo reports as the update time;
			// itemInfo is not used and activation is not checked.
			File.SetLastWriteTime(item.FilePath(itemID), oz.util.OZSystem.ToDateTime(datetime));
		}

		#endregion
	}
}
