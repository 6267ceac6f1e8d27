/*
 * Holds the shared plumbing for the database repository classes. Every query goes through prepare,
 * which binds args as provider-specific parameters and rewrites the {n} placeholders; Scalar, Exec
 * or Rows then run it and clear the parameters in finally. Path helpers normalize the
 * slash-separated full paths that serve as IDs, lookups map them to numeric IDs of original rows,
 * and the To* methods turn column-ordered rows into info objects. ItemFile and HistoryFile choose
 * between a numeric-id layout under the adapter root and a hybrid layout that mirrors item paths.
 * _repository must be set before Cmd, UserOf or the non-hybrid paths are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex.adapter.impl;
using oz.framework.repositoryex.info;
using ICommand = OZSqlCmd;
using OZRDBPermissionChecker = oz.framework.repositoryex.adapter.ZOZPermissionCheckor;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter.rdb
{
	/// <summary>
	/// Shared part of the RDB repository objects: the DB access (OZRDB), the owning adapter (which
	/// turns a session into its user name and command), the permission checker, the hybrid file
	/// settings, and parameterized SQL: "{0}", "{1}"... in a query become parameter markers of the
	/// connection's provider (":pN" for Oracle, "?" for OLE DB / ODBC, "@pN" otherwise).
	/// </summary>
	public abstract class OZRDBRepositoryObject
	{
		internal const int AdminID = 0x100000;
		/// <summary>
		/// Stands for the guest account: UserIdOf returns it without a query, and userName maps it
		/// back to guest.
		/// </summary>
		internal const int GuestID = 0x100001;

		internal OZRDB db;
		internal OZRDBRepositoryAdapter _repository;
		internal OZRDBPermissionChecker _security;
		/// <summary>
		/// Hybrid layout applies only when this flag is set and _hybridPath is not empty.
		/// </summary>
		internal bool _isHybrid;
		internal string _hybridPath;

		internal OZRDBRepositoryObject(string alias)
		{
			db = new OZRDB(alias);
		}

		internal OZRDBPermissionChecker PermissionChecker
		{
			get { return _security; }
			set { _security = value; }
		}

		internal OZRDBRepositoryAdapter Repository
		{
			get { return _repository; }
			set { _repository = value; }
		}

		internal void setHybrid(bool isHybrid)
		{
			_isHybrid = isHybrid;
		}

		internal void setHybridPath(string path)
		{
			_hybridPath = path;
		}

		internal ICommand Cmd(object session)
		{
			return _repository.GetCommand(session);
		}

		internal string UserOf(object session)
		{
			return _repository.GetUserName(session);
		}

		#region Parameterized SQL

		private static string marker(IDbCommand command, int index)
		{
			// The provider is judged from the command's type name; for example, a type containing
			// Oracle gets :p0, :p1 and so on.
			string type = command.GetType().FullName;
			if (type.IndexOf("Oracle", StringComparison.OrdinalIgnoreCase) >= 0) return ":p" + index;
			if (type.IndexOf("OleDb", StringComparison.OrdinalIgnoreCase) >= 0 || type.IndexOf("Odbc", StringComparison.OrdinalIgnoreCase) >= 0) return "?";
			return "@p" + index;
		}

		private static void prepare(ICommand cmd, string sql, object[] args)
		{
			IDbCommand command = cmd.Command;
			command.Parameters.Clear();
			string[] markers = new string[args == null ? 0 : args.Length];
			for (int i = 0; i < markers.Length; i++)
			{
				markers[i] = marker(command, i);
				IDbDataParameter p = command.CreateParameter();
				// Parameter names drop the marker's prefix, giving p0, p1 and so on. For ? markers
				// the provider binds by position, so with those providers each {n} must appear
				// once and in ascending order.
				p.ParameterName = markers[i] == "?" ? "p" + i : markers[i].Substring(1);
				object v = args[i];
				// Bool values are sent as 1 or 0; null becomes DBNull typed as String.
				if (v is bool) v = (bool)v ? 1 : 0;
				p.Value = v ?? DBNull.Value;
				if (v is string || v == null) p.DbType = DbType.String;
				command.Parameters.Add(p);
			}
			// With no arguments the SQL is used as is; otherwise string.Format fills in {n}, so
			// literal braces in a query with arguments would need doubling.
			command.CommandText = markers.Length == 0 ? sql : string.Format(sql, markers);
		}

		private static void finish(ICommand cmd)
		{
			cmd.Command.Parameters.Clear();
		}

		internal static object Scalar(ICommand cmd, string sql, params object[] args)
		{
			prepare(cmd, sql, args);
			try
			{
				object v = cmd.Command.ExecuteScalar();
				// DBNull becomes null, so Int on an empty result gives -1.
				return v is DBNull ? null : v;
			}
			catch (Exception e)
			{
				// Provider errors are rewrapped with the SQL text; parameters are cleared in
				// finally either way.
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Failed to execute query; " + sql + "; " + e.Message, e);
			}
			finally
			{
				finish(cmd);
			}
		}

		internal static int Exec(ICommand cmd, string sql, params object[] args)
		{
			prepare(cmd, sql, args);
			try
			{
				return cmd.Command.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Failed to execute query; " + sql + "; " + e.Message, e);
			}
			finally
			{
				finish(cmd);
			}
		}

		/// <summary>
		/// All rows, read to the end before returning, so the connection is free for the next
		/// query.
		/// </summary>
		internal static List<object[]> Rows(ICommand cmd, string sql, params object[] args)
		{
			prepare(cmd, sql, args);
			List<object[]> rows = new List<object[]>();
			try
			{
				using (IDataReader reader = cmd.Command.ExecuteReader())
				{
					while (reader.Read())
					{
						object[] row = new object[reader.FieldCount];
						reader.GetValues(row);
						for (int i = 0; i < row.Length; i++) if (row[i] is DBNull) row[i] = null;
						rows.Add(row);
					}
				}
				return rows;
			}
			catch (Exception e)
			{
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Failed to execute query; " + sql + "; " + e.Message, e);
			}
			finally
			{
				finish(cmd);
			}
		}

		internal static int Int(object v)
		{
			// Null maps to -1, the not-found value used by IdOf and the row checks; Convert also
			// handles decimal or long column types.
			return v == null ? -1 : Convert.ToInt32(v);
		}

		internal static string Str(object v)
		{
			return v == null ? null : Convert.ToString(v);
		}

		internal static long Time(object v)
		{
			// DateTime columns and parsable strings become milliseconds via CalculateTimeInMillis;
			// null or unparsable values give 0.
			if (v is DateTime) return oz.util.OZSystem.CalculateTimeInMillis(((DateTime)v));
			DateTime dt;
			if (v != null && DateTime.TryParse(Convert.ToString(v), out dt)) return oz.util.OZSystem.CalculateTimeInMillis(dt);
			return 0;
		}

		#endregion

		#region Paths and lookups

		internal static string ParentOf(string path)
		{
			// For example, /a/b gives /a, /a gives / because its slash is at index 0, and empty
			// gives /.
			if (string.IsNullOrEmpty(path) || path == "/") return "/";
			path = path.TrimEnd('/');
			int idx = path.LastIndexOf('/');
			return idx <= 0 ? "/" : path.Substring(0, idx);
		}

		internal static string NameOf(string path)
		{
			// Trailing slashes are dropped first, so /a/b/ gives b; root or empty gives /.
			if (string.IsNullOrEmpty(path) || path == "/") return "/";
			path = path.TrimEnd('/');
			return path.Substring(path.LastIndexOf('/') + 1);
		}

		internal static string Join(string parent, string name)
		{
			// A root or empty parent yields /name; otherwise trailing slashes are trimmed, so /a/
			// and x give /a/x.
			return (string.IsNullOrEmpty(parent) || parent == "/" ? "" : parent.TrimEnd('/')) + "/" + name;
		}

		internal static string Normalize(string path)
		{
			// For example, a\b\ becomes /a/b; null or empty becomes the root /, and only the root
			// keeps a trailing slash.
			if (string.IsNullOrEmpty(path)) return "/";
			path = path.Replace('\\', '/');
			if (!path.StartsWith("/")) path = "/" + path;
			if (path.Length > 1) path = path.TrimEnd('/');
			return path;
		}

		/// <summary>
		/// Numeric ID of the original (org = 1) row with this full path, or -1.
		/// </summary>
		internal static int IdOf(ICommand cmd, string table, string fullPath)
		{
			// The table name is concatenated into the SQL text; only the path is bound as a
			// parameter.
			return Int(Scalar(cmd, "SELECT id FROM " + table + " WHERE full_path = {0} AND org = 1", Normalize(fullPath)));
		}

		internal static int MustIdOf(ICommand cmd, string table, string fullPath, string what)
		{
			int id = IdOf(cmd, table, fullPath);
			if (id == -1) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, what + " does not exist; " + fullPath);
			return id;
		}

		internal static int UserIdOf(ICommand cmd, string userName)
		{
			// Guest users need no oz_user row; any other unknown name throws USER_NOT_EXISTS.
			if (OZRDB.isAccessGuest(userName)) return GuestID;
			int id = Int(Scalar(cmd, "SELECT id FROM oz_user WHERE name = {0}", userName));
			if (id == -1) throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_USER_NOT_EXISTS, "Name is not exist ;" + userName);
			return id;
		}

		internal static void SetError(OZErrorCode[] errCodes, string[] errMsgs, int i, Exception e)
		{
			// Writes only when the arrays exist and are long enough; the code comes from an
			// OZCPException, else GENERAL.
			if (errCodes != null && i < errCodes.Length)
				errCodes[i] = e is oz.framework.cp.OZCPException ? ((oz.framework.cp.OZCPException)e).ErrorCode : OZErrorCode.MNGR_REPOSITORY_GENERAL;
			if (errMsgs != null && i < errMsgs.Length)
				errMsgs[i] = e.Message;
		}

		#endregion

		#region Info rows

		internal const string CategoryColumns = "id, p_id, name, full_path, description, update_time, u_id";
		/// <summary>
		/// The To* methods index rows by position in these lists, so changing the order changes
		/// what they read.
		/// </summary>
		internal const string ItemColumns = "id, p_id, name, full_path, description, update_time, u_id, is_chked_out, chkout_folder, chkout_uid, version, chkout_cmt";
		internal const string UserColumns = "id, p_id, name, full_path, description, update_time, user_session, is_logged_in, login_ip, login_enabled, last_login_time, allow_ip, admin_id";

		internal static OZCategoryInfo ToCategory(object[] r, Authority permission)
		{
			OZCategoryInfo info = new OZCategoryInfo();
			info.ID = Str(r[3]);
			info.Name = Str(r[2]);
			// A row with id 0 is treated as the root and gets no parent.
			if (Int(r[0]) != 0)
			{
				info.ParentID = ParentOf(info.ID);
				info.ParentName = NameOf(info.ParentID);
			}
			info.Description = Str(r[4]) ?? string.Empty;
			info.Comment = string.Empty;
			info.UpdateTime = Time(r[5]);
			// Here the creator is reported as the numeric user id, or empty when the column is
			// null.
			info.CreatedUserID = Int(r[6]) == -1 ? string.Empty : Int(r[6]).ToString();
			info.CreatedUserName = string.Empty;
			info.Permission = permission;
			return info;
		}

		internal static OZGroupInfo ToGroup(object[] r, Authority permission)
		{
			OZGroupInfo info = new OZGroupInfo();
			info.ID = Str(r[3]);
			info.Name = Str(r[2]);
			if (Int(r[0]) != 0)
			{
				info.ParentID = ParentOf(info.ID);
				info.ParentName = NameOf(info.ParentID);
			}
			info.Description = Str(r[4]) ?? string.Empty;
			info.UpdateTime = Time(r[5]);
			info.Permission = permission;
			return info;
		}

		internal OZItemInfo ToItem(ICommand cmd, object[] r, Authority permission)
		{
			OZItemInfo info = new OZItemInfo();
			info.ID = Str(r[3]);
			info.Name = Str(r[2]);
			info.CategoryID = ParentOf(info.ID);
			info.CategoryName = NameOf(info.CategoryID);
			info.NumericCategoryID = Int(r[1]);
			info.Description = Str(r[4]) ?? string.Empty;
			info.UpdateTime = Time(r[5]);
			info.IsCheckedOut = Int(r[7]) == 1;
			info.CheckOutLocalPath = Str(r[8]);
			// User columns hold numeric ids; names are looked up per row, and a missing user gives
			// an empty name.
			info.CheckOutUser = info.IsCheckedOut ? userName(cmd, Int(r[9])) : null;
			info.Version = Int(r[10]);
			info.Comment = Str(r[11]) ?? string.Empty;
			info.CreatedUserID = Int(r[6]) == -1 ? string.Empty : userName(cmd, Int(r[6]));
			info.CreatedUserName = info.CreatedUserID;
			// Only items not checked out are reported deletable; the size is read from the disk
			// file, or 0 if the file is absent.
			info.IsDeletable = !info.IsCheckedOut;
			info.Permission = permission;
			string file = ItemFile(cmd, Int(r[0]), info.ID);
			info.Size = File.Exists(file) ? new FileInfo(file).Length : 0;
			return info;
		}

		internal static OZUserInfo ToUser(ICommand cmd, object[] r, Authority permission)
		{
			OZUserInfo info = new OZUserInfo(Str(r[2]), Str(r[2]));
			info.GroupID = ParentOf(Str(r[3]));
			info.GroupName = NameOf(info.GroupID);
			info.Description = Str(r[4]) ?? string.Empty;
			info.UpdateTime = Time(r[5]);
			// Convert.ToString turns a null session into an empty string rather than null.
			info.SessionID = Convert.ToString(r[6]);
			info.IsLoggedIn = Int(r[7]) == 1;
			info.LoginIP = Str(r[8]) ?? string.Empty;
			info.IsLoginEnabled = Int(r[9]) == 1;
			info.LastLoginTime = Time(r[10]);
			info.Allowip = Str(r[11]) ?? string.Empty;
			info.Permission = permission;
			return info;
		}

		private static string userName(ICommand cmd, int id)
		{
			if (id == GuestID) return "guest";
			return Str(Scalar(cmd, "SELECT name FROM oz_user WHERE id = {0}", id)) ?? string.Empty;
		}

		#endregion

		#region Item files

		/// <summary>
		/// Disk file of an item: REPOSITORY_FILE_PATH/&lt;numeric id&gt;.item, or in hybrid mode the
		/// category tree under REPOSITORY_HYBRID_FILE_PATH (root + item path).
		/// </summary>
		internal string ItemFile(ICommand cmd, int numericID, string itemID)
		{
			if (_isHybrid && !string.IsNullOrEmpty(_hybridPath))
				return _hybridPath.TrimEnd('/', '\\') + Normalize(itemID);
			return Path.Combine(_repository._root, numericID + ".item");
		}

		/// <summary>
		/// Disk file of a history version: REPOSITORY_FILE_PATH/history/&lt;numeric id&gt;/&lt;version&gt;.item
		/// (hybrid: .ozhistory + item path + /&lt;version&gt;.item).
		/// </summary>
		internal string HistoryFile(int numericID, string itemID, int version)
		{
			if (_isHybrid && !string.IsNullOrEmpty(_hybridPath))
				return Path.Combine(_hybridPath.TrimEnd('/', '\\') + "/.ozhistory" + Normalize(itemID), version + ".item");
			// For example, id 42 and version 3 give root/history/42/3.item; every version of one
			// item shares that folder, which rename and delete rely on.
			return Path.Combine(Path.Combine(Path.Combine(_repository._root, "history"), numericID.ToString()), version + ".item");
		}

		internal static void WriteFile(string file, Stream content)
		{
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
			// FileMode.Create truncates an existing file; null content leaves it empty.
			using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write))
			{
				if (content != null) IOUtil.Transfer(content, fs);
			}
		}

		internal static MemoryStream ReadFile(string file)
		{
			if (!File.Exists(file))
				throw new OZRepositoryException(OZErrorCode.MNGR_REPOSITORY_GENERAL, "Item file is missing; " + file);
			// The whole file is loaded into memory, so the returned stream does not depend on the
			// file staying open.
			return new MemoryStream(File.ReadAllBytes(file));
		}

		#endregion
	}
}
