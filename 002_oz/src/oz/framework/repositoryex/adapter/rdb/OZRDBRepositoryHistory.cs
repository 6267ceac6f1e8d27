/*
 * Serves the version history of items. Each call normalizes the item path, checks the caller's
 * item authority, and resolves the path to an oz_item id. It then reads or changes
 * oz_item_history_ex rows together with the version files located by HistoryFile(id, path,
 * version). Rolling back writes a new version through the item check-in path. Removing a version
 * deletes both its row and its file, and the item's current version is always kept.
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
	/// Versions of RDB items: oz_item_history_ex rows (id, version, check-in user, time, folder,
	/// comment) with the content copies written by OZRDBRepositoryItem.
	/// </summary>
	public class OZRDBRepositoryHistory : OZRDBRepositoryObject, RepositoryHistory
	{
		internal OZRDBRepositoryHistory(string alias) : base(alias)
		{
		}

		IRepository IRepositoryHistory.Repository
		{
			get { return _repository; }
			set { _repository = value as OZRDBRepositoryAdapter; }
		}

		public HistoryAccess AccessType
		{
			// Deleted items are not kept, so there is no history for them.
			get { return HistoryAccess.All & ~HistoryAccess.GetDeletedItemHistoryInfos; }
		}

		private int idOf(ICommand cmd, string itemID)
		{
			// Throws when the item path has no row.
			return MustIdOf(cmd, "oz_item", itemID, "Item");
		}

		/// <summary>
		/// Reads r in the column order of the GetHistoryInfos query: version, user, time, comment.
		/// A null comment becomes an empty string.
		/// </summary>
		private OZHistoryInfo toInfo(string itemID, int id, object[] r)
		{
			OZHistoryInfo info = new OZHistoryInfo();
			info.ItemID = itemID;
			info.ItemName = NameOf(itemID);
			info.Version = Int(r[0]);
			info.CheckInUser = Str(r[1]);
			info.CheckInTime = Time(r[2]);
			info.CheckInComment = Str(r[3]) ?? string.Empty;
			info.ItemFilePath = HistoryFile(id, itemID, info.Version);
			return info;
		}

		#region IRepositoryHistory

		/// <summary>
		/// Makes the content of a version the newest version of the item.
		/// </summary>
		public bool RollBack(object session, string itemID, int version, string comment)
		{
			ICommand cmd = Cmd(session);
			itemID = Normalize(itemID);
			_security.AssertItemPermission(session, UserOf(session), itemID, Authority.Write);
			int id = idOf(cmd, itemID);
			string file = HistoryFile(id, itemID, version);
			// Whether the version exists is judged by its file, not by a history row.
			if (!File.Exists(file))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "History version does not exist; " + itemID + " " + version);
			OZErrorCode[] c = new OZErrorCode[1];
			string[] m = new string[1];
			using (Stream content = ReadFile(file))
			{
				// CheckIn is given a single-element batch. A failure comes back through c and m
				// and is rethrown, and the stream is closed once CheckIn returns.
				if (!_repository.Item.CheckIn(session, new string[] { itemID }, new Stream[] { content }, comment, new bool[1], c, m, string.Empty)[0])
					throw new OZRepositoryException(c[0], m[0]);
			}
			return true;
		}

		public Stream GetItem(object session, string itemID, int version)
		{
			ICommand cmd = Cmd(session);
			itemID = Normalize(itemID);
			_security.AssertItemPermission(session, UserOf(session), itemID, Authority.Read);
			return ReadFile(HistoryFile(idOf(cmd, itemID), itemID, version));
		}

		public IHistoryInfo[] GetHistoryInfos(object session, string itemID)
		{
			ICommand cmd = Cmd(session);
			itemID = Normalize(itemID);
			_security.AssertItemPermission(session, UserOf(session), itemID, Authority.View);
			int id = idOf(cmd, itemID);
			ArrayList list = new ArrayList();
			// Versions are listed in ascending order.
			foreach (object[] r in Rows(cmd, "SELECT version, chkin_user_name, chkin_time, chkin_cmt FROM oz_item_history_ex WHERE id = {0} ORDER BY version", id))
				list.Add(toInfo(itemID, id, r));
			return (IHistoryInfo[])list.ToArray(typeof(IHistoryInfo));
		}

		/// <summary>
		/// Deleted items are not kept, so they have no history.
		/// </summary>
		public IHistoryInfo[] GetDeletedItemHistoryInfos(object session, string itemID)
		{
			return new IHistoryInfo[0];
		}

		/// <summary>
		/// Removes one version (or every version but the current one for 0 or less); the current
		/// version stays.
		/// </summary>
		public bool RemoveHistory(object session, string itemID, int version)
		{
			ICommand cmd = Cmd(session);
			itemID = Normalize(itemID);
			_security.AssertItemPermission(session, UserOf(session), itemID, Authority.Write);
			int id = idOf(cmd, itemID);
			int current = Int(Scalar(cmd, "SELECT version FROM oz_item WHERE id = {0}", id));
			// Refuses to remove the current version.
			if (version == current)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "The current version cannot be removed; " + itemID);
			// A version of 0 or less picks every version except the current one. With versions 1,
			// 2 and 3 and current 3, passing 0 removes 1 and 2.
			List<object[]> rows = version <= 0
				? Rows(cmd, "SELECT version FROM oz_item_history_ex WHERE id = {0} AND version <> {1}", id, current)
				: Rows(cmd, "SELECT version FROM oz_item_history_ex WHERE id = {0} AND version = {1}", id, version);
			foreach (object[] r in rows)
			{
				Exec(cmd, "DELETE FROM oz_item_history_ex WHERE id = {0} AND version = {1}", id, Int(r[0]));
				string file = HistoryFile(id, itemID, Int(r[0]));
				// A missing file is skipped, so the row still goes.
				if (File.Exists(file)) File.Delete(file);
			}
			// False when no version matched.
			return rows.Count > 0;
		}

		#endregion

		#region RepositoryHistory

		public bool ModifyHistoryItemComment(object session, string itemID, int version, string comment)
		{
			ICommand cmd = Cmd(session);
			_security.AssertItemPermission(session, UserOf(session), Normalize(itemID), Authority.Write);
			return Exec(cmd, "UPDATE oz_item_history_ex SET chkin_cmt = {0} WHERE id = {1} AND version = {2}", comment ?? string.Empty, idOf(cmd, itemID), version) > 0;
		}

		public bool ModifyHistoryItemDatetime(object session, string itemID, int version, long datetime)
		{
			ICommand cmd = Cmd(session);
			_security.AssertItemPermission(session, UserOf(session), Normalize(itemID), Authority.Write);
			// The long value is converted with OZSystem.ToDateTime before it is stored.
			return Exec(cmd, "UPDATE oz_item_history_ex SET chkin_time = {0} WHERE id = {1} AND version = {2}", oz.util.OZSystem.ToDateTime(datetime), idOf(cmd, itemID), version) > 0;
		}

		/// <summary>
		/// The latest version checked in at or before datetime.
		/// </summary>
		public Stream GetHistoryItemByDatetime(object session, string itemID, long datetime)
		{
			ICommand cmd = Cmd(session);
			itemID = Normalize(itemID);
			_security.AssertItemPermission(session, UserOf(session), itemID, Authority.Read);
			int id = idOf(cmd, itemID);
			// Picks the highest version checked in no later than the given time. With version 1 at
			// 10:00 and version 2 at 11:00, a request for 10:30 gives version 1.
			int version = Int(Scalar(cmd, "SELECT max(version) FROM oz_item_history_ex WHERE id = {0} AND chkin_time <= {1}", id, oz.util.OZSystem.ToDateTime(datetime)));
			// The code treats -1 as "no version that early".
			if (version == -1)
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "No version of " + itemID + " at " + oz.util.OZSystem.ToDateTime(datetime));
			return ReadFile(HistoryFile(id, itemID, version));
		}

		public IHistoryInfo[] GetHistoryInfosByDatetime(object session, string itemID)
		{
			IHistoryInfo[] infos = GetHistoryInfos(session, itemID);
			// Array.Sort is not stable, so versions with equal check-in times may come back in
			// either order.
			Array.Sort(infos, delegate(IHistoryInfo a, IHistoryInfo b) { return a.CheckInTime.CompareTo(b.CheckInTime); });
			return infos;
		}

		/// <summary>
		/// Sets the check-in time of the item's current version (and its update time).
		/// </summary>
		public void SetCheckInTime(object session, string itemID, IItemInfo itemInfo, long datetime)
		{
			// The change is applied through the item's time, not through a history row.
			_repository.Item.ModifyItemTime(session, itemID, datetime);
		}

		#endregion
	}
}
