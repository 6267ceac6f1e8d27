/*
 * Wraps the configured IRepository and exposes its sub-objects. Setup must run once before use: it
 * hands over the settings, sets the temp directory and links each present sub-object back to the
 * repository. Batch methods take parallel arrays indexed per item. A failed entry comes back null
 * or false, and its errCodes/errMsgs slot says why. GetItems post-processes each fetched stream,
 * converting ODI object streams and gzipping on request. The class implements IRepositoryArchive
 * itself. zip packs fetched items into an in-memory zip, and Upload walks a zip back into
 * categories and items. SearchItem walks categories and filters item and history infos with
 * regexes built from the options.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

using ICSharpCode.SharpZipLib.Zip;

using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.repository;
using oz.framework.repositoryex;
using oz.framework.repositoryex.adapter.hybrid;
using oz.framework.repositoryex.adapter.impl;
using oz.framework.repositoryex.adapter.local;
using oz.framework.repositoryex.adapter.rdb;
using oz.framework.repositoryex.auth;
using oz.framework.repositoryex.info;
using oz.server;
using oz.util;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter
{
	/// <summary>
	/// Server-side holder of the configured repository (zWjZ.Repository2). Gives the sub-objects of
	/// the IRepository, and adds what the requests need on top of them: compressed and ODI
	/// object-stream item fetches, batch helpers, archives (zip) and search.
	/// </summary>
	internal class OZRepositoryAdapter : IRepositoryArchive
	{
		/// <summary>
		/// Same separator as the RDB session pool key (session ID + separator + user name).
		/// </summary>
		internal const string SessionPoolKeySeparator = OZRDBRepositoryAdapter.SessionPoolKeySeparator;

		/// <summary>
		/// One logger shared by every instance, used for failures that are logged rather than
		/// thrown.
		/// </summary>
		private static readonly OZLog log = OZLogManager.GetLogger("RepositoryAdapter");

		/// <summary>
		/// Never null once constructed, because the constructor throws ArgumentNullException first.
		/// </summary>
		private IRepository _repository;
		/// <summary>
		/// Null until Setup runs.
		/// </summary>
		private string _tempDirectory;

		internal OZRepositoryAdapter(IRepository repository)
		{
			if (repository == null) throw new ArgumentNullException("repository");
			_repository = repository;
		}

		/// <summary>
		/// Hands the settings to the repository, links every sub-object back to it and prepares
		/// the temp directory.
		/// </summary>
		internal void Setup(IStringDictionary props)
		{
			// The whole settings dictionary goes to the repository before the temp directory is
			// derived and the sub-objects are linked.
			_repository.Property = props;

			// A missing or empty REPOSITORY_TEMP_DIRECTORY falls back to a folder under the
			// %OZ_HOME% placeholder.
			string temp = props.ContainsKey("REPOSITORY_TEMP_DIRECTORY") ? props["REPOSITORY_TEMP_DIRECTORY"] : null;
			if (string.IsNullOrEmpty(temp)) temp = "%OZ_HOME%/repository_oztmp/";
			// A path beginning with a backslash is kept as given; any other path goes through
			// PathFinder.ReplaceOZHOME first.
			if (!temp.StartsWith("\\")) temp = PathFinder.ReplaceOZHOME(temp);
			_tempDirectory = temp;
			try
			{
				// A failure here is only logged. _tempDirectory keeps the path even if the folder
				// could not be created.
				if (!Directory.Exists(_tempDirectory)) Directory.CreateDirectory(_tempDirectory);
			}
			catch (Exception e)
			{
				log.Error("Failed to create repository temp directory; " + _tempDirectory, e);
			}

			// Each sub-object that exists gets its Repository set to this repository; absent ones
			// are skipped, so their properties below return null.
			if (_repository.Category != null) _repository.Category.Repository = _repository;
			if (_repository.Item != null) _repository.Item.Repository = _repository;
			if (_repository.History != null) _repository.History.Repository = _repository;
			if (_repository.User != null) _repository.User.Repository = _repository;
			if (_repository.Group != null) _repository.Group.Repository = _repository;
			if (_repository.MultiLoginUser != null) _repository.MultiLoginUser.Repository = _repository;
			if (_repository.GroupAuthorityToCategory != null) _repository.GroupAuthorityToCategory.Repository = _repository;
			if (_repository.GroupAuthorityToItem != null) _repository.GroupAuthorityToItem.Repository = _repository;
			if (_repository.UserAuthorityToCategory != null) _repository.UserAuthorityToCategory.Repository = _repository;
			if (_repository.UserAuthorityToItem != null) _repository.UserAuthorityToItem.Repository = _repository;
			if (_repository.ExternalLogin != null) _repository.ExternalLogin.Repository = _repository;
		}

		#region Properties

		internal string TempDirectory
		{
			get { return _tempDirectory; }
		}

		internal RepositoryType Type
		{
			get
			{
				// The checks run in order and the first matching type wins. A local repository
				// reports NoneBackupHistory only when it has a history and that history is
				// activated.
				if (_repository is OZLocalRepositoryAdapter)
				{
					OZLocalRepositoryHistory history = ((OZLocalRepositoryAdapter)_repository).History;
					return history != null && history.IsActivated ? RepositoryType.NoneBackupHistory : RepositoryType.None;
				}
				if (_repository is OZHYBRIDRepositoryAdapter) return RepositoryType.Hybrid;
				if (_repository is OZRDBRepositoryAdapter) return RepositoryType.Rdb;
				return RepositoryType.Undefined;
			}
		}

		internal IRepository Repository
		{
			get { return _repository; }
		}

		internal IRepositoryCategory Category
		{
			get { return _repository.Category; }
		}

		internal IRepositoryItem Item
		{
			get { return _repository.Item; }
		}

		internal IRepositoryHistory History
		{
			get { return _repository.History; }
		}

		internal IRepositoryUser User
		{
			get { return _repository.User; }
		}

		internal IRepositoryGroup Group
		{
			get { return _repository.Group; }
		}

		internal IRepositoryMultiLoginUser MultiLoginUser
		{
			get { return _repository.MultiLoginUser; }
		}

		internal IRepositoryGroupAuthorityToCategory GroupAuthorityToCategory
		{
			get { return _repository.GroupAuthorityToCategory; }
		}

		internal IRepositoryGroupAuthorityToItem GroupAuthorityToItem
		{
			get { return _repository.GroupAuthorityToItem; }
		}

		internal IRepositoryUserAuthorityToCategory UserAuthorityToCategory
		{
			get { return _repository.UserAuthorityToCategory; }
		}

		internal IRepositoryUserAuthorityToItem UserAuthorityToItem
		{
			get { return _repository.UserAuthorityToItem; }
		}

		/// <summary>
		/// Archive (zip) export and import of items, done by this holder for every repository type.
		/// </summary>
		internal IRepositoryArchive Archive
		{
			// Archive work is implemented by this class itself, whatever repository type is behind
			// it.
			get { return this; }
		}

		#endregion

		#region Items

		/// <summary>
		/// One item as a readable stream; throws when it cannot be read.
		/// </summary>
		internal Stream GetItem(object session, string itemID, bool unconditionally)
		{
			// One-slot arrays let the single fetch reuse the batch path. new bool[1] asks for
			// neither object-stream conversion nor compression. Modified time 0 and datetime 0L
			// ask for the current content.
			OZErrorCode[] errCodes = new OZErrorCode[1];
			string[] errMsgs = new string[1];
			Stream s = GetItems(session, new string[] { itemID }, new bool[1], new bool[1], new long[1], errCodes, errMsgs, 0L, unconditionally)[0];
			// A null result turns into an exception carrying the repository's error code, with a
			// generic message when none was given.
			if (s == null) throw new OZRepositoryException(errCodes[0], errMsgs[0] ?? ("Cannot get item; " + itemID));
			return s;
		}

		internal Stream[] GetItems(object session, string[] itemIDs, bool[] areCompressed, bool[] areObjStreams, long[] modifiedTimes, OZErrorCode[] errCodes, string[] errMsgs, bool unconditionally)
		{
			// Passing datetime 0 asks for the current version.
			return GetItems(session, itemIDs, areCompressed, areObjStreams, modifiedTimes, errCodes, errMsgs, 0L, unconditionally);
		}

		/// <summary>
		/// Fetches items; a null entry means "failed" (see errCodes/errMsgs) or, with a known
		/// modified time, "unchanged". datetime other than 0 asks for the version valid at that
		/// time. An ODI asked as obj-stream is converted; a compressed entry is gzipped. The
		/// unconditionally flag (viewer and include fetches) is the caller's statement that the
		/// access was already granted; permission is still left to the repository.
		/// </summary>
		internal Stream[] GetItems(object session, string[] itemIDs, bool[] areCompressed, bool[] areObjStreams, long[] modifiedTimes, OZErrorCode[] errCodes, string[] errMsgs, long datetime, bool unconditionally)
		{
			// itemIDs must not be null. errCodes and errMsgs go straight to the repository, which
			// fills them per index.
			int n = itemIDs.Length;
			// A null modifiedTimes becomes all zeros, one per item.
			if (modifiedTimes == null) modifiedTimes = new long[n];
			// Every option is left at its enum default.
			ItemOptions[] options = new ItemOptions[n];
			Stream[] result;

			// A time-based fetch happens only when datetime is not 0 and the item store is a
			// RepositoryItem. With any other store, datetime is ignored and the current version is
			// fetched.
			if (datetime != 0 && _repository.Item is RepositoryItem)
				result = ((RepositoryItem)_repository.Item).GetItems(session, itemIDs, modifiedTimes, options, errCodes, errMsgs, datetime);
			else
				result = _repository.Item.GetItems(session, itemIDs, modifiedTimes, options, errCodes, errMsgs);

			for (int i = 0; i < n; i++)
			{
				// Entries the repository left null stay null with its error; only fetched streams
				// are post-processed.
				if (result[i] == null) continue;
				try
				{
					// The flag arrays may be null or shorter than itemIDs; a missing flag counts
					// as false. Only IDs ending in ".odi", in any letter case, are converted.
					if (areObjStreams != null && i < areObjStreams.Length && areObjStreams[i] && isODI(itemIDs[i]))
					{
						Stream odi = result[i];
						// The conversion replaces the stream, and the original is closed.
						// Conversion comes before compression, so for "a/r.ODI" with both flags
						// set the client gets a gzip of the object stream.
						result[i] = ODILoader.CreateObjstream(odi, session, false);
						odi.Close();
						result[i].Position = 0;
					}
					// Each replaced stream is rewound to 0 so the caller can read it from the
					// start.
					if (areCompressed != null && i < areCompressed.Length && areCompressed[i])
					{
						Stream plain = result[i];
						result[i] = IOUtil.CompressGZip(plain);
						plain.Close();
						result[i].Position = 0;
					}
				}
				catch (Exception e)
				{
					// A conversion failure affects only this entry: its stream is closed and
					// nulled, and the exception's code and message go into the error slots.
					log.Error("Failed to convert item; " + itemIDs[i], e);
					if (result[i] != null) result[i].Close();
					result[i] = null;
					setError(errCodes, errMsgs, i, e);
				}
			}
			return result;
		}

		/// <summary>
		/// Creates items, each in its own category; refused names (REPOSITORY_ALLOWD_FILE_EXTENSIONS)
		/// get a null ID.
		/// </summary>
		internal string[] CreateItems(object session, string[] itemNames, string[] descriptions, string[] categoryIDs, Stream[] items, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			// When the adapter manager is null, no extension is checked and every name goes
			// through.
			zKfZ manager = zWjZ.AdapterManager;
			bool refused = false;
			// The scan stops at the first refused name; finding one is enough to switch to the
			// per-item path.
			for (int i = 0; manager != null && i < itemNames.Length; i++)
			{
				if (!manager.IsAllowedExtension(itemNames[i]))
				{
					refused = true;
					break;
				}
			}
			// When every name is allowed, everything goes to the repository in one batch call.
			if (!refused)
				return _repository.Category.CreateItems(session, itemNames, descriptions, categoryIDs, items, comment, errCodes, errMsgs, client_ip);

			// Create only the allowed ones, keeping the index of each result.
			string[] ids = new string[itemNames.Length];
			// When any name is refused, each allowed name is created on its own, so each result
			// keeps its index. For names [a.odi, b.exe] with b.exe refused, ids is [new ID, null]
			// and slot 1 gets MNGR_SECURITY_PERM.
			for (int i = 0; i < itemNames.Length; i++)
			{
				if (!manager.IsAllowedExtension(itemNames[i]))
				{
					errCodes[i] = OZErrorCode.MNGR_SECURITY_PERM;
					errMsgs[i] = "File extension is not allowed; " + itemNames[i];
					continue;
				}
				OZErrorCode[] c = new OZErrorCode[1];
				string[] m = new string[1];
				// descriptions may be null. categoryIDs and items need an entry for every name.
				ids[i] = _repository.Category.CreateItems(session, new string[] { itemNames[i] },
					new string[] { descriptions == null ? null : descriptions[i] }, new string[] { categoryIDs[i] },
					new Stream[] { items[i] }, comment, c, m, client_ip)[0];
				errCodes[i] = c[0];
				errMsgs[i] = m[0];
			}
			return ids;
		}

		internal bool[] DeleteItems(object session, string[] itemIDs, bool[] toBeDestroyed, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			// A null toBeDestroyed means no item is destroyed.
			return _repository.Item.DeleteItems(session, itemIDs, toBeDestroyed ?? new bool[itemIDs.Length], comment, errCodes, errMsgs, client_ip);
		}

		/// <summary>
		/// Deletes categories with everything under them: the items of the whole subtree go first,
		/// so a repository that refuses non-empty categories can still drop them.
		/// </summary>
		internal bool[] DeleteCategories(object session, string[] categoryIDs, bool[] toBeDestroyed, string comment, OZErrorCode[] errCodes, string[] errMsgs, string client_ip)
		{
			// result starts all false; an entry turns true only when its category delete succeeds.
			if (toBeDestroyed == null) toBeDestroyed = new bool[categoryIDs.Length];
			bool[] result = new bool[categoryIDs.Length];
			for (int i = 0; i < categoryIDs.Length; i++)
			{
				try
				{
					ArrayList itemIDs = new ArrayList();
					// Collects the item IDs of the whole subtree, depth-first.
					collectItemIDs(session, categoryIDs[i], itemIDs);
					if (itemIDs.Count > 0)
					{
						OZErrorCode[] c = new OZErrorCode[itemIDs.Count];
						string[] m = new string[itemIDs.Count];
						bool[] destroy = new bool[itemIDs.Count];
						// Every item under a category uses that category's destroy flag.
						for (int k = 0; k < destroy.Length; k++) destroy[k] = toBeDestroyed[i];
						bool[] ok = _repository.Item.DeleteItems(session, (string[])itemIDs.ToArray(typeof(string)), destroy, comment, c, m, client_ip);
						// If any item delete fails, the first failure's code and message become
						// the category's error. The category itself is then not deleted, and its
						// result stays false.
						int bad = Array.IndexOf(ok, false);
						if (bad >= 0)
						{
							errCodes[i] = c[bad];
							errMsgs[i] = m[bad];
							continue;
						}
					}
					OZErrorCode[] cc = new OZErrorCode[1];
					string[] mm = new string[1];
					// Categories are deleted one per call, so each error lands in its own slot.
					result[i] = _repository.Category.DeleteCategories(session, new string[] { categoryIDs[i] }, new bool[] { toBeDestroyed[i] }, comment, cc, mm, client_ip)[0];
					errCodes[i] = cc[0];
					errMsgs[i] = mm[0];
				}
				catch (Exception e)
				{
					// An exception is recorded for this index only, and the loop moves on to the
					// next category.
					setError(errCodes, errMsgs, i, e);
				}
			}
			return result;
		}

		/// <summary>
		/// Checks items out to the given local folders; download[i] asks for the content.
		/// </summary>
		internal Stream[] CheckOut(object session, string[] itemIDs, string[] checkOutFolders, long[] localFileTimes, bool[] download, string[] checkOutCmts, OZErrorCode[] errCodes, string[] errMsgs)
		{
			// Null local times become zeros and null comments become nulls, so the repository
			// always gets full-length arrays.
			return _repository.Item.CheckOut(session, itemIDs, checkOutFolders, localFileTimes ?? new long[itemIDs.Length], toOptions(download, itemIDs.Length), checkOutCmts ?? new string[itemIDs.Length], errCodes, errMsgs);
		}

		/// <summary>
		/// Undoes check-outs; download[i] asks for the repository content back, compressed[i]
		/// gzips it.
		/// </summary>
		internal Stream[] UndoCheckOut(object session, string[] itemIDs, bool[] download, bool[] areCompressed, OZErrorCode[] errCodes, string[] errMsgs)
		{
			// The repository's result may be null; compression then is skipped and null is
			// returned.
			Stream[] result = _repository.Item.UndoCheckOut(session, itemIDs, toOptions(download, itemIDs.Length), errCodes, errMsgs);
			for (int i = 0; result != null && i < result.Length; i++)
			{
				if (result[i] != null && areCompressed != null && i < areCompressed.Length && areCompressed[i])
				{
					Stream plain = result[i];
					result[i] = IOUtil.CompressGZip(plain);
					plain.Close();
					result[i].Position = 0;
				}
			}
			return result;
		}

		#endregion

		#region Users and permissions

		/// <summary>
		/// Creates a user in a group; with external login on, the outside store creates it.
		/// </summary>
		internal string CreateUser(object session, string userName, string password, string groupID, string description, string client_ip)
		{
			// When an external login store exists and reports UseExternal, it creates the user
			// instead of the group store.
			IReposiotryExternalLogin external = _repository.ExternalLogin;
			if (external != null && external.UseExternal())
				return external.CreateUserInGroup(session, userName, password, groupID, description, client_ip);
			return _repository.Group.CreateUser(session, userName, password, groupID, description, client_ip);
		}

		/// <summary>
		/// Users of a group, or every user when no group is given.
		/// </summary>
		internal IUserInfo[] GetUserInfos(object session, string groupID)
		{
			// A null or empty groupID lists all users through the user store instead of a group.
			if (string.IsNullOrEmpty(groupID))
				return _repository.User.GetUserInfos(session);
			return _repository.Group.GetUserInfos(session, groupID);
		}

		/// <summary>
		/// Items a user holds the permission on: granted on the item itself, or (with a category)
		/// through that category.
		/// </summary>
		internal IItemInfo[] GetUserItemInfos(object session, string userID, string categoryID, Authority permission)
		{
			// Without a category, only grants on items themselves are read. With one, the category
			// grant lookup is used.
			if (string.IsNullOrEmpty(categoryID))
				return _repository.UserAuthorityToItem.GetItemInfos(session, userID, permission);
			return _repository.UserAuthorityToCategory.GetItemInfos(session, userID, categoryID, permission);
		}

		internal IItemInfo[] GetGroupItemInfos(object session, string groupID, string categoryID, Authority permission)
		{
			if (string.IsNullOrEmpty(categoryID))
				return _repository.GroupAuthorityToItem.GetItemInfos(session, groupID, permission);
			return _repository.GroupAuthorityToCategory.GetItemInfos(session, groupID, categoryID, permission);
		}

		#endregion

		#region Search

		/// <summary>
		/// Searches items (and, with IncludeHistory, their history) under a category. Dates are
		/// parsed as dates ("yyyy-MM-dd" and the like); an empty one leaves that end open.
		/// fileFilter is a list of wildcard patterns separated by ';' or ','.
		/// </summary>
		internal ISearchResult[] SearchItem(object session, string userName, string categoryID, string checkOutUser, string startDate, string endDate, SearchOptions options, string fileFilter, string searchText)
		{
			// The requested options are masked with those the repository reports, so an option it
			// does not list is dropped.
			options &= _repository.GetAvailableSearchOptions() | SearchOptions.None;
			// A null or empty category means the root "/".
			if (string.IsNullOrEmpty(categoryID)) categoryID = "/";

			// 0 stands for an open end, both when the date is empty and when it does not parse.
			long start = parseDate(startDate, false);
			long end = parseDate(endDate, true);
			Regex textMatcher = makeMatcher(searchText, options);
			Regex[] fileMatchers = makeFileMatchers(fileFilter);

			ArrayList categories = new ArrayList();
			categories.Add(categoryID);
			// Sub-categories come from GetCategoryInfos with its flag set to true, added after the
			// starting category.
			if ((options & SearchOptions.IncludeSubCategory) == SearchOptions.IncludeSubCategory)
			{
				foreach (ICategoryInfo c in _repository.Category.GetCategoryInfos(session, categoryID, true))
					categories.Add(c.ID);
			}

			ArrayList results = new ArrayList();
			foreach (string cid in categories)
			{
				foreach (IItemInfo item in _repository.Category.GetItemInfos(session, cid))
				{
					// The file filter is tested on the item name before any other check.
					if (!matchesFile(fileMatchers, item.Name)) continue;
					// AllCheckoutItem keeps only checked-out items. SpecificCheckoutItem keeps
					// those checked out by exactly checkOutUser, compared case-sensitively.
					if ((options & SearchOptions.AllCheckoutItem) == SearchOptions.AllCheckoutItem && string.IsNullOrEmpty(item.CheckOutUser)) continue;
					if ((options & SearchOptions.SpecificCheckoutItem) == SearchOptions.SpecificCheckoutItem && !string.Equals(item.CheckOutUser, checkOutUser)) continue;

					// The date range applies only with IncludeCheckinDate: UpdateTime for items,
					// CheckInTime for history entries.
					bool dated = (options & SearchOptions.IncludeCheckinDate) == SearchOptions.IncludeCheckinDate;
					if (!dated || inRange(item.UpdateTime, start, end))
					{
						// With no search text, every item that passes the filters matches. With
						// text, at least one selected field must match, so text given with none of
						// CheckItemName, IncludeDescription or IncludeComments matches nothing.
						if (textMatcher == null
							|| ((options & SearchOptions.CheckItemName) == SearchOptions.CheckItemName && textMatcher.IsMatch(item.Name ?? ""))
							|| ((options & SearchOptions.IncludeDescription) == SearchOptions.IncludeDescription && textMatcher.IsMatch(item.Description ?? ""))
							|| ((options & SearchOptions.IncludeComments) == SearchOptions.IncludeComments && textMatcher.IsMatch(item.Comment ?? "")))
						{
							results.Add(new OZSearchResult(item));
						}
					}

					// History is scanned for each item that passed the name and check-out filters,
					// even if the item itself failed the date or text test. History entries are
					// tested only on name and check-in comment.
					if ((options & SearchOptions.IncludeHistory) == SearchOptions.IncludeHistory && _repository.History != null)
					{
						foreach (IHistoryInfo h in _repository.History.GetHistoryInfos(session, item.ID))
						{
							if (dated && !inRange(h.CheckInTime, start, end)) continue;
							if (textMatcher == null
								|| ((options & SearchOptions.CheckItemName) == SearchOptions.CheckItemName && textMatcher.IsMatch(h.ItemName ?? ""))
								|| ((options & SearchOptions.IncludeComments) == SearchOptions.IncludeComments && textMatcher.IsMatch(h.CheckInComment ?? "")))
							{
								results.Add(new OZSearchResult(h));
							}
						}
					}
				}
			}
			return (ISearchResult[])results.ToArray(typeof(ISearchResult));
		}

		private static bool inRange(long fileTime, long start, long end)
		{
			// A 0 bound is open, and both ends are inclusive. With start 0 and end 5000, time 5000
			// passes and 5001 does not.
			return (start == 0 || fileTime >= start) && (end == 0 || fileTime <= end);
		}

		private static long parseDate(string s, bool endOfDay)
		{
			if (string.IsNullOrEmpty(s)) return 0;
			DateTime dt;
			// An unparsable date is silently treated as an open end rather than rejected.
			if (!DateTime.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt)) return 0;
			// For the end bound, a date with no time of day moves to the last tick of that day, so
			// the whole day is included. An explicit time is kept as given.
			if (endOfDay && dt.TimeOfDay == TimeSpan.Zero) dt = dt.AddDays(1).AddTicks(-1);
			return oz.util.OZSystem.CalculateTimeInMillis(dt);
		}

		private static Regex makeMatcher(string text, SearchOptions options)
		{
			if (string.IsNullOrEmpty(text)) return null;
			string pattern;
			// UseRegEx takes precedence over UseWildcard. With wildcards, "rep*" becomes "rep.*"
			// and "a?c" becomes "a.c", and everything else is matched literally.
			if ((options & SearchOptions.UseRegEx) == SearchOptions.UseRegEx)
				pattern = text;
			else if ((options & SearchOptions.UseWildcard) == SearchOptions.UseWildcard)
				pattern = Regex.Escape(text).Replace("\\*", ".*").Replace("\\?", ".");
			else
				pattern = Regex.Escape(text);
			// Whole-word search wraps the pattern in \b boundaries. The pattern is not anchored,
			// so a match anywhere in the field counts.
			if ((options & SearchOptions.MatchWholeWord) == SearchOptions.MatchWholeWord)
				pattern = "\\b(?:" + pattern + ")\\b";
			// Matching ignores case unless MatchCase is set.
			RegexOptions ro = (options & SearchOptions.MatchCase) == SearchOptions.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase;
			return new Regex(pattern, ro);
		}

		private static Regex[] makeFileMatchers(string filter)
		{
			if (string.IsNullOrEmpty(filter)) return null;
			ArrayList list = new ArrayList();
			// "*.odi; *.ozr" gives two anchored, case-insensitive patterns, "^.*\.odi$" and
			// "^.*\.ozr$". Blank parts and "*" or "*.*" are dropped. If nothing remains, null is
			// returned, which means any name.
			foreach (string part in filter.Split(';', ','))
			{
				string p = part.Trim();
				if (p.Length == 0 || p == "*" || p == "*.*") continue;
				list.Add(new Regex("^" + Regex.Escape(p).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase));
			}
			return list.Count == 0 ? null : (Regex[])list.ToArray(typeof(Regex));
		}

		private static bool matchesFile(Regex[] matchers, string name)
		{
			// A null matcher list accepts every name. Otherwise one matching pattern is enough.
			if (matchers == null) return true;
			foreach (Regex r in matchers)
				if (r.IsMatch(name ?? "")) return true;
			return false;
		}

		#endregion

		#region IRepositoryArchive

		ArchiveAccess IRepositoryArchive.AccessType
		{
			// These four flags advertise what this class handles itself. DistributeGroupUser is
			// not among them.
			get { return ArchiveAccess.Distribute | ArchiveAccess.Upload | ArchiveAccess.DistributeItems | ArchiveAccess.DistributeItemsTime; }
		}

		/// <summary>
		/// Zip of the items of a category (and its sub-categories), entries named by item path
		/// relative to that category.
		/// </summary>
		public Stream Distribute(object session, string categoryID, bool isRecursive)
		{
			if (string.IsNullOrEmpty(categoryID)) categoryID = "/";
			ArrayList ids = new ArrayList();
			if (isRecursive)
				collectItemIDs(session, categoryID, ids);
			else
				foreach (IItemInfo info in _repository.Category.GetItemInfos(session, categoryID)) ids.Add(info.ID);
			// Entry names are relative to categoryID, so the zip can be uploaded under another
			// category.
			return zip(session, (string[])ids.ToArray(typeof(string)), categoryID);
		}

		/// <summary>
		/// Zip of the given items, entries named by their full item path.
		/// </summary>
		public Stream Distribute(object session, string[] itemIDs)
		{
			return zip(session, itemIDs, "/");
		}

		/// <summary>
		/// Creates the items of a zip (as made by Distribute) under a category, with the
		/// sub-categories its entry names need. Existing items are checked in as a new version.
		/// </summary>
		public bool Upload(object session, string categoryID, Stream @in)
		{
			if (string.IsNullOrEmpty(categoryID)) categoryID = "/";
			bool allOK = true;
			// IsStreamOwner false means disposing the zip reader leaves the caller's stream open.
			using (ZipInputStream zin = new ZipInputStream(@in))
			{
				zin.IsStreamOwner = false;
				ZipEntry entry;
				while ((entry = zin.GetNextEntry()) != null)
				{
					// Directory entries are skipped; their folders come from the file entries'
					// paths.
					if (!entry.IsFile) continue;
					// Backslashes become slashes and outer slashes are trimmed.
					// "reports\\sales\\q1.odi" becomes sub-path "reports/sales" and name "q1.odi".
					string rel = entry.Name.Replace('\\', '/').Trim('/');
					int slash = rel.LastIndexOf('/');
					string cat = slash < 0 ? categoryID : ensureCategory(session, categoryID, rel.Substring(0, slash));
					string name = slash < 0 ? rel : rel.Substring(slash + 1);

					// Each entry is copied into memory and rewound, because the zip reader can
					// only read the current entry forward.
					MemoryStream content = new MemoryStream();
					IOUtil.Transfer(zin, content);
					content.Position = 0;

					OZErrorCode[] c = new OZErrorCode[1];
					string[] m = new string[1];
					string itemID = joinPath(cat, name);
					bool ok;
					// An existing item gets a new version checked in with the comment "upload".
					// Otherwise this class's CreateItems is used, so the extension check applies.
					if (_repository.Item.HasItem(session, itemID))
					{
						ok = _repository.Item.CheckIn(session, new string[] { itemID }, new Stream[] { content }, "upload", new bool[1], c, m, string.Empty)[0];
					}
					else
					{
						ok = !string.IsNullOrEmpty(CreateItems(session, new string[] { name }, new string[] { string.Empty }, new string[] { cat }, new Stream[] { content }, "upload", c, m, string.Empty)[0]);
					}
					// A failed entry is logged and the upload continues, so the result is false if
					// any entry failed. Exceptions from ensureCategory still end the upload.
					if (!ok)
					{
						allOK = false;
						log.Error("Failed to upload " + itemID + "; " + m[0]);
					}
				}
			}
			return allOK;
		}

		public Stream DistributeGroupUser(object session, string groupID, bool isRecursive)
		{
			// Always throws; this archive does not export groups.
			throw OZRepositoryException.UnknownServiceException;
		}

		/// <summary>
		/// Like Distribute(itemIDs); entries carry the items' update times.
		/// </summary>
		public Stream DistributeTime(object session, string[] itemIDs)
		{
			// This goes through the same zip call as Distribute(itemIDs), which stamps each entry
			// with the item's update time when it is known.
			return zip(session, itemIDs, "/");
		}

		private MemoryStream zip(object session, string[] itemIDs, string baseCategory)
		{
			OZErrorCode[] c = new OZErrorCode[itemIDs.Length];
			string[] m = new string[itemIDs.Length];
			// All items are fetched in one batch call before any entry is written.
			Stream[] items = _repository.Item.GetItems(session, itemIDs, c, m);

			MemoryStream mem = new MemoryStream();
			ZipOutputStream zout = new ZipOutputStream(mem);
			// Not owning the memory stream lets zout.Close finish the archive while mem stays open
			// to be returned.
			zout.IsStreamOwner = false;
			// With base "/reports", the prefix is "/reports/", and item "/reports/a/b.odi" becomes
			// entry "a/b.odi". IDs outside the prefix only lose their leading slash. With base
			// "/", "/a.odi" becomes "a.odi".
			string prefix = baseCategory.TrimEnd('/') + "/";
			for (int i = 0; i < itemIDs.Length; i++)
			{
				// The first missing item aborts the whole archive with that item's error; a
				// partial zip is never returned.
				if (items[i] == null)
				{
					zout.Close();
					throw new OZRepositoryException(c[i], m[i] ?? ("Cannot get item; " + itemIDs[i]));
				}
				string name = itemIDs[i].StartsWith(prefix) ? itemIDs[i].Substring(prefix.Length) : itemIDs[i].TrimStart('/');
				ZipEntry entry = new ZipEntry(name);
				try
				{
					// Failing to read the info is ignored, and the entry keeps the library's
					// default time.
					IItemInfo info = _repository.Item.GetItemInfo(session, itemIDs[i]);
					if (info != null && info.UpdateTime > 0) entry.DateTime = oz.util.OZSystem.ToDateTime(info.UpdateTime);
				}
				catch (Exception)
				{
				}
				zout.PutNextEntry(entry);
				IOUtil.Transfer(items[i], zout);
				items[i].Close();
				zout.CloseEntry();
			}
			// Finish writes the zip's closing directory. mem is then rewound so the caller reads
			// from the start.
			zout.Finish();
			zout.Close();
			mem.Position = 0;
			return mem;
		}

		private string ensureCategory(object session, string baseCategory, string relativePath)
		{
			// Walks the relative path one segment at a time. Each missing segment is created under
			// the current category, and empty segments from doubled slashes are skipped.
			string current = baseCategory;
			foreach (string part in relativePath.Split('/'))
			{
				if (part.Length == 0) continue;
				string next = joinPath(current, part);
				bool exists = false;
				foreach (ICategoryInfo c in _repository.Category.GetCategoryInfos(session, current, false))
				{
					// Existence is an exact ID comparison with joinPath(current, part), which is
					// case-sensitive.
					if (c.ID == next) { exists = true; break; }
				}
				if (!exists)
				{
					OZErrorCode[] cc = new OZErrorCode[1];
					string[] mm = new string[1];
					string id = _repository.Category.CreateCategories(session, new string[] { part }, new string[] { current }, "upload", cc, mm, string.Empty)[0];
					// A failed create throws with the repository's code and message and stops the
					// upload.
					if (string.IsNullOrEmpty(id)) throw new OZRepositoryException(cc[0], mm[0]);
					// The walk continues from the ID the repository returned, which may differ
					// from the joined path.
					next = id;
				}
				current = next;
			}
			return current;
		}

		#endregion

		#region Helpers

		private void collectItemIDs(object session, string categoryID, ArrayList ids)
		{
			// Items of the category come first, then each direct sub-category recursively, all
			// appended to the same list.
			foreach (IItemInfo info in _repository.Category.GetItemInfos(session, categoryID)) ids.Add(info.ID);
			foreach (ICategoryInfo c in _repository.Category.GetCategoryInfos(session, categoryID, false))
				collectItemIDs(session, c.ID, ids);
		}

		private static string joinPath(string category, string name)
		{
			// A null or "/" category yields "/name". Otherwise the trailing slash is trimmed, so
			// ("/r/", "a.odi") gives "/r/a.odi".
			return (category == null || category == "/" ? "" : category.TrimEnd('/')) + "/" + name;
		}

		private static bool isODI(string itemID)
		{
			return itemID != null && itemID.EndsWith(".odi", StringComparison.OrdinalIgnoreCase);
		}

		private static ItemOptions[] toOptions(bool[] download, int length)
		{
			ItemOptions[] options = new ItemOptions[length];
			for (int i = 0; i < length; i++)
				options[i] = download != null && i < download.Length && download[i] ? ItemOptions.Required : ItemOptions.Skip;
			return options;
		}

		private static void setError(OZErrorCode[] errCodes, string[] errMsgs, int i, Exception e)
		{
			// An OZCPException keeps its own error code; any other exception maps to
			// MNGR_REPOSITORY_GENERAL. Both arrays are bounds-checked, so null or short arrays are
			// tolerated.
			if (errCodes != null && i < errCodes.Length)
				errCodes[i] = e is oz.framework.cp.OZCPException ? ((oz.framework.cp.OZCPException)e).ErrorCode : OZErrorCode.MNGR_REPOSITORY_GENERAL;
			if (errMsgs != null && i < errMsgs.Length)
				errMsgs[i] = e.Message;
		}

		#endregion
	}
}
