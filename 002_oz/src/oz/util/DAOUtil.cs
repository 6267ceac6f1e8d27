/*
 * Provides shared data-access helpers: a parameter type whose only working member is Value,
 * dictionary utilities for splitting dotted keys and for serializing to an OZDataStream, file and
 * directory helpers, and ADO.NET helpers for disposing objects, building schema tables and
 * creating commands and parameters. Write puts a count followed by key/value string pairs on the
 * stream. Read and ReadDummy consume that same layout, so all three must stay in step. OZData's
 * schema builders and ExtractColumnNames share the COLUMN_NAME and DATA_TYPE column names. Apart
 * from the parameter's stored value, the helpers are static and keep no shared state.
 */
using System;
using System.IO;
using System.Data;
using System.Collections;

using oz.framework.cp.config;
using oz.framework.cp.util;
using oz.framework.util;
using oz.framework.cp.io;
using oz.framework.db;
using oz.framework.cp.db;
using HashProperties = oz.util.HashStringDictionary;

/// <summary>
/// Only Value works. Every other IDbDataParameter member throws the error that HsqlErrors.Error
/// builds for the NamedParameter reason. Because Obsolete is set with error=true, using those
/// members through the HsqlParameter type fails at compile time, while using them through the
/// interface compiles and throws at run time.
/// </summary>
sealed class HsqlParameter : System.Data.IDbDataParameter
{
    /// <summary>
    /// Holds whatever was last assigned to Value, and is null until a value is set.
    /// </summary>
    private object paramValue;

    /// <summary>
    /// Internal, so only code in the same assembly can create instances.
    /// </summary>
    internal HsqlParameter()
    {
    }

    public object Value
    {
        get
        {
            return paramValue;
        }
        set
        {
            paramValue = value;
        }
    }

    /// <summary>
    /// The same pattern repeats for Scale, Size, Direction, DbType, IsNullable, SourceVersion,
    /// ParameterName and SourceColumn: both the getter and the setter throw.
    /// </summary>
    [Obsolete("VALNOLIN HSQL does not support named parameter", true)]
    public byte Precision
    {
        get
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }

        set
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }
    }

    [Obsolete("VALNOLIN HSQL does not support named parameter", true)]
    public byte Scale
    {
        get
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }

        set
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }
    }

    [Obsolete("VALNOLIN HSQL does not support named parameter", true)]
    public int Size
    {
        get
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }

        set
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }
    }

    [Obsolete("VALNOLIN HSQL does not support named parameter", true)]
    public ParameterDirection Direction
    {
        get
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }

        set
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }
    }

    [Obsolete("VALNOLIN HSQL does not support named parameter", true)]
    public DbType DbType
    {
        get
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }

        set
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }
    }

    [Obsolete("VALNOLIN HSQL does not support named parameter", true)]
    public bool IsNullable
    {
        get
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }

        set
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }
    }

    [Obsolete("VALNOLIN HSQL does not support named parameter", true)]
    public DataRowVersion SourceVersion
    {
        get
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }

        set
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }
    }

    [Obsolete("VALNOLIN HSQL does not support named parameter", true)]
    public string ParameterName
    {
        get
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }

        set
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }
    }

    [Obsolete("VALNOLIN HSQL does not support named parameter", true)]
    public string SourceColumn
    {
        get
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }

        set
        {
            throw HsqlErrors.Error(HsqlErrors.ReasonJdbc.NamedParameter);
        }
    }
}

namespace oz.util
{
    /// <summary>
    /// <code>Dictinary</code>に対する汎用処理を集めたユーティリティクラスです.
    /// </summary>
    public sealed class OZDictionary
    {
        /// <summary>
        /// <code>private</code>コンストラクタです。
        /// </summary>
        private OZDictionary()
        {
        }

        /// <summary>
        /// Groups entries by the text before the last dot. For example, "db.main.url"=x becomes
        /// group "db.main" with key "url", and "a."=y becomes group "a" with key "". Keys without a
        /// dot go into one default dictionary, which is stored under "" only if it is non-empty;
        /// when stored it replaces any "" group made from keys such as ".b". Null keys are skipped,
        /// and a later duplicate overwrites an earlier one.
        /// </summary>
        public static OZStringDictionaryCollection Split(IStringDictionary dictionary)
        {
            OZStringDictionaryCollection c = new OZStringDictionaryCollection();
            IStringDictionary defDict = new HashProperties();

            String[] sp = new String[2];
            int pos = -1;
            IStringDictionary dict;
            foreach (StringDictionaryEntry entry in dictionary)
            {
                if (null == entry.Key)
                {
                    continue;
                }

                // LastIndexOf, not IndexOf, so that only the final segment becomes the inner key
                // and every earlier dot stays in the group name.
                pos = entry.Key.LastIndexOf('.');
                if (-1 == pos)
                {
                    defDict[entry.Key] = entry.Value;
                    continue;
                }

                sp[0] = entry.Key.Substring(0, pos);
                sp[1] = entry.Key.Substring(pos + 1);

                // A null lookup result is treated as a missing group, so a new dictionary is
                // created and registered before the value is stored.
                dict = c[sp[0]];
                if (null == dict)
                {
                    dict = new HashProperties();
                    c[sp[0]] = dict;
                }

                dict[sp[1]] = entry.Value;
            }

            if (defDict.Count > 0)
            {
                c[""] = defDict;
            }

            return c;
        }

        /// <summary>
        /// Same grouping as the one-argument Split. When isOrder is true, the default dictionary
        /// and every group dictionary are OZProperties instead of HashProperties.
        /// </summary>
        public static OZStringDictionaryCollection Split(IStringDictionary dictionary, bool isOrder)
        {
            OZStringDictionaryCollection c = new OZStringDictionaryCollection();

            IStringDictionary defDict = null;
            if (!isOrder)
            {
                defDict = new HashProperties();
            }
            else
            {
                defDict = new OZProperties();
            }

            String[] sp = new String[2];
            int pos = -1;
            IStringDictionary dict;
            foreach (StringDictionaryEntry entry in dictionary)
            {
                if (null == entry.Key)
                {
                    continue;
                }

                pos = entry.Key.LastIndexOf('.');
                if (-1 == pos)
                {
                    defDict[entry.Key] = entry.Value;
                    continue;
                }

                sp[0] = entry.Key.Substring(0, pos);
                sp[1] = entry.Key.Substring(pos + 1);

                dict = c[sp[0]];
                if (null == dict)
                {
                    if (!isOrder)
                    {
                        dict = new HashProperties();
                    }
                    else
                    {
                        dict = new OZProperties();
                    }
                    c[sp[0]] = dict;
                }

                dict[sp[1]] = entry.Value;
            }

            if (defDict.Count > 0)
            {
                c[""] = defDict;
            }

            return c;
        }

        /// <summary>
        /// Consumes one dictionary in the layout Write produces (an int count, then count key/value
        /// string pairs) without keeping anything, so the stream is left positioned after it. A
        /// count of zero or less reads nothing more.
        /// </summary>
        public static void ReadDummy(OZDataStream @in)
        {
            if (null == @in)
            {
                throw new ArgumentException("Argument must not be null");
            }

            int n = @in.ReadInt();
            for (int i = 0; i < n; i++)
            {
                @in.ReadString();
                @in.ReadString();
            }
        }

        /// <summary>
        /// Clears the target first, so afterwards it holds only what the stream contained. If a key
        /// repeats in the stream, the last value read wins.
        /// </summary>
        public static void Read(IStringDictionary dic, OZDataStream @in)
        {
            if (null == dic || null == @in)
            {
                throw new ArgumentException("Argument must not be null");
            }

            // Without the Clear, entries already in dic would survive and be mixed with the stream
            // contents.
            dic.Clear();

            int n = @in.ReadInt();
            for (int i = 0; i < n; i++)
            {
                // The key is read before the value, because C# evaluates the indexer argument
                // before the right-hand side; this matches the key-then-value order Write uses.
                dic[@in.ReadString()] = @in.ReadString();
            }
        }

        public static void Write(IStringDictionary dic, OZDataStream @out)
        {
            if (null == dic)
            {
                WriteNull(@out);
                return;
            }

            if (null == @out)
            {
                throw new ArgumentException("Argument must not be null");
            }

            // The count goes first so readers know how many pairs follow. Each pair is written key
            // then value.
            int number = dic.Count;
            @out.WriteInt(number);
            foreach (StringDictionaryEntry entry in dic)
            {
                @out.WriteString(entry.Key);
                @out.WriteString(entry.Value);
            }

            if (dic.Count != number)
            {
                new InvalidOperationException("Dictionary was changed during writing");
            }
        }

        /// <summary>
        /// Writes only a zero count; this is the same layout as an empty dictionary.
        /// </summary>
        public static void WriteNull(OZDataStream @out)
        {
            @out.WriteInt(0);
        }

        /// <summary>
        /// Each entry is rendered as ".[key=value]" in enumeration order, so {a=1, b=2} gives
        /// ".[a=1].[b=2]" and an empty dictionary gives "". The 1024 is only the builder's starting
        /// capacity.
        /// </summary>
        public static String ToString(System.Collections.Specialized.StringDictionary dic)
        {
            System.Text.StringBuilder buff = new System.Text.StringBuilder(1024);
            foreach (System.Collections.DictionaryEntry de in dic)
            {
                buff.Append(".[" + de.Key + "=" + de.Value + "]");
            }

            return buff.ToString();
        }

        /// <summary>
        /// Writes one "key=value" line per entry. StreamWriter(string) creates the file or
        /// overwrites an existing one and encodes as UTF-8. The using block closes the file even if
        /// writing throws.
        /// </summary>
        public static void Save(IStringDictionary dic, string fileName)
        {
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName))
            {
                foreach (StringDictionaryEntry e in dic)
                {
                    sw.WriteLine(e.Key + "=" + e.Value);
                }

                sw.Flush();
            }
        }

        /// <summary>
        /// Does nothing if either side is null. Existing target keys are overwritten, and keys
        /// found only in the target are kept.
        /// </summary>
        public static void Copy(System.Collections.IDictionary source, System.Collections.IDictionary target)
        {
            if (null == source || null == target)
            {
                return;
            }

            foreach (System.Collections.DictionaryEntry entry in source)
            {
                target[entry.Key] = entry.Value;
            }
        }

        /// <summary>
        /// Also returns when source and target are the same instance, so the loop never assigns
        /// into the dictionary it is enumerating.
        /// </summary>
        public static void Copy(IStringDictionary source, IStringDictionary target)
        {
            if (null == source || null == target
                || object.ReferenceEquals(source, target))
            {
                return;
            }

            foreach (StringDictionaryEntry entry in source)
            {
                target[entry.Key] = entry.Value;
            }
        }

        /// <summary>
        /// Pairs keys[i] with values[i]. A null values list maps every key to null. A null keys
        /// list, or lists of different lengths, leaves dic untouched.
        /// </summary>
        public static void Insert(System.Collections.IDictionary dic, System.Collections.IList keys, System.Collections.IList values)
        {
            if (null == keys
                || (null != values && keys.Count != values.Count))
            {
                return;
            }

            for (int i = 0, n = keys.Count; i < n; i++)
            {
                dic[keys[i]] = (null != values ? values[i] : null);
            }
        }

        /// <summary>
        /// Removes the key only when its lookup gave a non-null value. An absent key and a key
        /// mapped to null both return null and leave the dictionary as it was.
        /// </summary>
        public static System.String Pop(IStringDictionary dic, System.String key)
        {
            System.String obj = dic[key];
            if (null != obj)
            {
                dic.Remove(key);
            }

            return obj;
        }

        public static System.String Pop(IStringDictionary dic, System.String key, System.String @default)
        {
            System.String obj = Pop(dic, key);
            if (null != obj)
            {
                return obj;
            }
            else
            {
                return @default;
            }
        }
    }

    /// <summary>
    /// Static file helpers; the private constructor prevents instances.
    /// </summary>
    class OZFile
    {
        private OZFile()
        {
        }

        /// <summary>
        /// Returns 0 for a null or empty path or a missing file. Otherwise it returns the local
        /// last-write time converted by OZSystem.CalculateTimeInMillis.
        /// </summary>
        internal static long GetLastModifiedTime(string filePath)
        {
            if (OZString.IsNullOrEmpty(filePath))
            {
                return 0;
            }

            System.IO.FileInfo file = new System.IO.FileInfo(filePath);
            if (!file.Exists)
            {
                return 0;
            }

            return OZSystem.CalculateTimeInMillis(file.LastWriteTime);
        }

        /// <summary>
        /// Same zero rules as GetLastModifiedTime, but returns DateTime.ToFileTime of the
        /// last-write time: 100-nanosecond intervals since 1601 UTC.
        /// </summary>
        internal static long ToFileTime(string filePath)
        {
            if (OZString.IsNullOrEmpty(filePath))
            {
                return 0;
            }

            FileInfo file = new FileInfo(filePath);
            if (!file.Exists)
            {
                return 0;
            }

            return file.LastWriteTime.ToFileTime();
        }

        /// <summary>
        /// FileShare.ReadWrite lets other handles keep reading and writing the file while this
        /// read-only stream is open.
        /// </summary>
        internal static System.IO.FileStream OpenFile(string fullPath)
        {
            return new System.IO.FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        /// <summary>
        /// FileShare.None makes the open fail with an IOException while any other handle has the
        /// file open, and it blocks other opens while this stream lives.
        /// </summary>
        internal static System.IO.FileStream OpenFileExclusively(string fullPath)
        {
            return new System.IO.FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.None);
        }

        internal static System.IO.FileStream OpenFile(FileInfo fi)
        {
            return fi.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        /// <summary>
        /// Creates the parent directory first, because FileStream does not. FileMode.Create
        /// truncates an existing file to zero length.
        /// </summary>
        internal static System.IO.FileStream CreateFile(string fullPath)
        {
            String dir = System.IO.Path.GetDirectoryName(fullPath);
            if (!System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }

            return new System.IO.FileStream(fullPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
        }

        /// <summary>
        /// Unlike the path overload, this does not create the parent directory, so that directory
        /// must already exist.
        /// </summary>
        internal static System.IO.FileStream CreateFile(System.IO.FileInfo fi)
        {
            return fi.Open(System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
        }

        /// <summary>
        /// Returns false for a null or empty path or when Delete throws. Otherwise the result is
        /// the Exists value read from the FileInfo after the delete.
        /// </summary>
        internal static bool Remove(string fullPath)
        {
            if (OZString.IsNullOrEmpty(fullPath))
            {
                return false;
            }

            FileInfo fi = new FileInfo(fullPath);
            try
            {
                fi.Delete();
            }
            catch (System.Exception)
            {
                return false;
            }

            return !fi.Exists;
        }

        /// <summary>
        /// Reads through OpenFile's shared mode, decoding as UTF-8.
        /// </summary>
        internal static System.IO.StreamReader OpenReader(string fullPath)
        {
            return new System.IO.StreamReader(OpenFile(fullPath), System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Creates or truncates the file through CreateFile, so missing parent directories are
        /// made. Output is UTF-8 through a 2048-character buffer.
        /// </summary>
        internal static System.IO.StreamWriter CreateWriter(string fullPath)
        {
            return new System.IO.StreamWriter(CreateFile(fullPath), System.Text.Encoding.UTF8, 2048);
        }

        /// <summary>
        /// The result comes from the final existence check, not from whether an exception occurred.
        /// message stays empty unless CreateDirectory throws, in which case it holds the exception
        /// text.
        /// </summary>
        internal static bool CreateDirectory(string fullPath, out string message)
        {
            message = String.Empty;

            try
            {
                if (false == System.IO.Directory.Exists(fullPath))
                {
                    System.IO.Directory.CreateDirectory(fullPath);
                }
            }
            catch (System.Exception e)
            {
                message = e.Message;
            }

            return System.IO.Directory.Exists(fullPath);
        }

        /// <summary>
        /// Returns whether the file's parent directory exists afterwards, creating it when needed.
        /// A path with no parent gives a null Directory; the resulting exception is caught and
        /// reported through message, and the method returns false.
        /// </summary>
        internal static bool CreateParentDirectory(string fileFullPath, out string message)
        {
            message = String.Empty;

            System.IO.DirectoryInfo d = null;
            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(fileFullPath);
                d = fi.Directory;
                if (!d.Exists)
                {
                    d.Create();
                    // Fetches a fresh DirectoryInfo after Create, so the Exists check below sees
                    // the directory that was just made.
                    d = fi.Directory;
                }
            }
            catch (System.Exception e)
            {
                message = e.Message;
            }

            return (null != d && d.Exists);
        }

        /// <summary>
        /// Leaves each listed directory existing and empty. An existing directory is emptied: each
        /// subdirectory is cleared recursively and then deleted, and then the files are deleted. A
        /// missing directory is created. A null or empty paths array returns true. Any uncaught
        /// exception stops the work, puts its text in message and returns false.
        /// </summary>
        internal static bool InitializeDirectory(out string message, params string[] paths)
        {
            message = String.Empty;

            bool isSucceeded = false;
            try
            {
                System.IO.DirectoryInfo di;
                System.IO.DirectoryInfo[] subDirs;
                System.IO.FileInfo[] files;

                for (int i = 0, n = (null == paths ? 0 : paths.Length); i < n; i++)
                {
                    if (System.IO.Directory.Exists(paths[i]))
                    {
                        di = new System.IO.DirectoryInfo(paths[i]);
                        subDirs = di.GetDirectories();
                        foreach (System.IO.DirectoryInfo subDir in subDirs)
                        {
                            // The recursive call reuses message, so a failure deep in the tree is
                            // reported as is. The first failing subtree ends the whole call, and
                            // later paths are not processed.
                            if (!InitializeDirectory(out message, subDir.FullName))
                            {
                                return false;
                            }

                            try
                            {
                                // Directory.Delete without recursion needs an empty directory,
                                // which the recursive call above has just produced. A failure is
                                // retried once after 100 ms. If the retry throws, the exception
                                // goes to the outer catch.
                                subDir.Delete();
                            }
                            catch (System.Exception)
                            {
                                System.Threading.Thread.Sleep(100);
                                subDir.Delete();
                            }
                        }

                        files = di.GetFiles();
                        foreach (System.IO.FileInfo file in files)
                        {
                            file.Delete();
                        }
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(paths[i]);
                    }
                }

                isSucceeded = true;
            }
            catch (System.Exception e)
            {
                message = e.Message;
            }

            return isSucceeded;
        }
    }

    /// <summary>
    /// This class holds utility methods freqently used.
    /// </summary>
    public sealed class OZData
    {
        /// <summary>
        /// Column names shared by CreateSchemaTable, CreateSimpleSchemaTable and
        /// ExtractColumnNames.
        /// </summary>
        public const string COLUMN_NAME = "ColumnName";

        public const string DATA_TYPE = "DataType";

        /// <summary>
        /// A newly constructed DateTimeFormatInfo carries invariant-culture settings, so ParseExact
        /// does not depend on the current culture.
        /// </summary>
        private static readonly System.IFormatProvider s_dateFormatProvider = new System.Globalization.DateTimeFormatInfo();

        /// <summary>
        /// The fallback format for ParseDate, also used by Format. Milliseconds follow a colon
        /// rather than a dot.
        /// </summary>
        private const string s_specialPattern = "yyyy-MM-dd HH:mm:ss:fff";

        /// <summary>
        /// The Size given to string parameters in AddParameter.
        /// </summary>
        internal const int DefaultStringMaxLength = 4000;

        /// <summary>
        /// Never throws on close failure; returns false instead.
        /// </summary>
        public static bool Finalize(ref IDataReader reader)
        {
            return Finalize(ref reader, false);
        }

        /// <summary>
        /// A null reader returns true. If Dispose or Close throws, the method rethrows when
        /// throwError is set and returns false otherwise. In every case the finally block nulls the
        /// caller's variable through the ref.
        /// </summary>
        public static bool Finalize(ref IDataReader reader, bool throwError)
        {
            if (null != reader)
            {
                try
                {
                    reader.Dispose();
                    reader.Close();
                }
                catch (System.Exception)
                {
                    if (throwError)
                    {
                        throw;
                    }
                    else
                    {
                        return false;
                    }
                }
                finally
                {
                    reader = null;
                }
            }

            return true;
        }

        /// <summary>
        /// All exceptions from Dispose or Close are swallowed, and the caller's variable is always
        /// set to null.
        /// </summary>
        public static void Finalize(ref IDbConnection con)
        {
            if (null != con)
            {
                try
                {
                    con.Dispose();
                    con.Close();
                }
                catch
                {
                }
                finally
                {
                    con = null;
                }
            }
        }

        /// <summary>
        /// Swallows any exception from Dispose and always nulls the caller's variable. A null
        /// command is simply left null.
        /// </summary>
        public static void Finalize(ref IDbCommand cmd)
        {
            try
            {
                if (null != cmd)
                {
                    cmd.Dispose();
                }
            }
            catch
            {
            }

            cmd = null;
        }

        /// <summary>
        /// Returns one name per schema row, in row order. DBNull converts to "", and a null cell
        /// would throw.
        /// </summary>
        public static string[] ExtractColumnNames(DataTable schemaTable)
        {
            DataRowCollection rows = schemaTable.Rows;
            int n = rows.Count;
            String[] columnNames = new String[n];
            for (int i = 0; i < n; i++)
            {
                columnNames[i] = rows[i][COLUMN_NAME].ToString();
            }

            return columnNames;
        }

        /// <summary>
        /// Treats both DBNull.Value and a null reference as null data.
        /// </summary>
        public static bool IsNull(object data)
        {
            return (System.DBNull.Value == data || null == data);
        }

        /// <summary>
        /// First tries culture-aware DateTime.Parse. Only if that throws does it parse with the
        /// fixed pattern, and an exception from ParseExact reaches the caller. A null value makes
        /// both calls throw, so the ArgumentNullException comes from ParseExact.
        /// </summary>
        public static DateTime ParseDate(string value)
        {
            try
            {
                return DateTime.Parse(value);
            }
            catch (System.Exception)
            {
            }

            return DateTime.ParseExact(value, s_specialPattern, s_dateFormatProvider);
        }

        /// <summary>
        /// Uses the same pattern that ParseDate falls back to.
        /// </summary>
        public static string Format(System.DateTime value)
        {
            return value.ToString(s_specialPattern);
        }

        /// <summary>
        /// Builds an empty table with the column layout of a reader schema table. A capacity of
        /// zero or less keeps the default MinimumCapacity. Only ColumnOrdinal (default 0) and
        /// IsLong (default false) get defaults; every other column starts as DBNull in new rows.
        /// </summary>
        public static DataTable CreateSchemaTable(int capacity)
        {
            DataTable table = new DataTable("SchemaTable");
            if (0 < capacity)
            {
                table.MinimumCapacity = capacity;
            }

            DataColumnCollection columns = table.Columns;
            addColumn(columns, null, COLUMN_NAME, typeof(System.String));
            addColumn(columns, 0, "ColumnOrdinal", typeof(System.Int32));
            addColumn(columns, null, "ColumnSize", typeof(System.Int32));
            addColumn(columns, null, "NumericPrecision", typeof(System.Int16));
            addColumn(columns, null, "NumericScale", typeof(System.Int16));
            addColumn(columns, null, "IsUnique", typeof(System.Boolean));
            addColumn(columns, null, "IsKey", typeof(System.Boolean));
            addColumn(columns, null, "BaseServerName", typeof(System.String));
            addColumn(columns, null, "BaseCatalogName", typeof(System.String));
            addColumn(columns, null, "BaseColumnName", typeof(System.String));
            addColumn(columns, null, "BaseSchemaName", typeof(System.String));
            addColumn(columns, null, "BaseTableName", typeof(System.String));
            addColumn(columns, null, DATA_TYPE, typeof(System.Object));
            addColumn(columns, null, "AllowDBNull", typeof(System.Boolean));
            addColumn(columns, null, "ProviderType", typeof(System.Int32));
            addColumn(columns, null, "IsAliased", typeof(System.Boolean));
            addColumn(columns, null, "IsExpression", typeof(System.Boolean));
            addColumn(columns, null, "IsIdentity", typeof(System.Boolean));
            addColumn(columns, null, "IsAutoIncrement", typeof(System.Boolean));
            addColumn(columns, null, "IsRowVersion", typeof(System.Boolean));
            addColumn(columns, null, "IsHidden", typeof(System.Boolean));
            addColumn(columns, false, "IsLong", typeof(System.Boolean));
            addColumn(columns, null, "IsReadOnly", typeof(System.Boolean));

            return table;
        }

        /// <summary>
        /// Ignores a name that already exists. A null default leaves the column's default as
        /// DBNull.
        /// </summary>
        private static void addColumn(DataColumnCollection columns, object defaultValue, string name, Type type)
        {
            if (columns.Contains(name))
            {
                return;
            }

            DataColumn column = new DataColumn(name, type);
            if (null != defaultValue)
            {
                column.DefaultValue = defaultValue;
            }
            columns.Add(column);
        }

        /// <summary>
        /// Throws for a null connection. The timeout is passed to IDbCommand.CommandTimeout, which
        /// is in seconds.
        /// </summary>
        internal static IDbCommand CreateCommand(IDbConnection con, int timeout)
        {
            if (null == con)
            {
                throw new System.ArgumentException("Parameter must not be null");
            }

            IDbCommand command = con.CreateCommand();
            command.CommandTimeout = timeout;
            return command;
        }

        /// <summary>
        /// Also sets the transaction, which may be null for a command outside a transaction.
        /// </summary>
        internal static IDbCommand CreateCommand(IDbConnection con, IDbTransaction tx, int timeout)
        {
            IDbCommand command = CreateCommand(con, timeout);
            command.Transaction = tx;
            return command;
        }

        /// <summary>
        /// Input parameter with no value.
        /// </summary>
        internal static void AddParameter(IDbCommand command, string name, DataType type)
        {
            AddParameter(command, name, type, ParameterDirection.Input, null);
        }

        internal static void AddParameter(IDbCommand command, string name, DataType type, object value)
        {
            AddParameter(command, name, type, ParameterDirection.Input, value);
        }

        /// <summary>
        /// Given direction, no value.
        /// </summary>
        internal static void AddParameter(IDbCommand command, string name, DataType type, ParameterDirection direction)
        {
            AddParameter(command, name, type, direction, null);
        }

        /// <summary>
        /// Maps the DataType to a DbType through DataTypeConvert, then sets sizes by type: decimals
        /// get precision 38, strings get size 4000 and binaries get int.MaxValue. A null value
        /// leaves Value at whatever the provider's new parameter starts with.
        /// </summary>
        internal static void AddParameter(IDbCommand command, string name, DataType type, ParameterDirection direction, object value)
        {
            IDbDataParameter param = command.CreateParameter();
            param.ParameterName = name;
            param.DbType = DataTypeConvert.ToDbType(type);
            if (DbType.Decimal == param.DbType)
            {
                param.Precision = 38;
            }
            else if (DbType.String == param.DbType)
            {
                param.Size = DefaultStringMaxLength;
            }
            else if (DbType.Binary == param.DbType)
            {
                param.Size = int.MaxValue;
            }

            param.Direction = direction;
            if (null != value)
            {
                param.Value = value;
            }

            command.Parameters.Add(param);
        }

        /// <summary>
        /// Creates a simple structure DataTable to explain table / view structure.
        /// </summary>
        /// <param name="informations">A collection contains column informations.</param>
        /// <returns>A structure information table.</returns>
        public static DataTable CreateSimpleSchemaTable(IDictionary informations)
        {
            // Produces one row per entry with the key's text and a Type. For example, {"ID":
            // typeof(int), "NAME": null} yields rows (ID, Int32) and (NAME, String). Any failure,
            // including null informations or a null key, is rethrown as a DataException with a
            // fixed message, and the original exception is dropped.
            DataTable table = new DataTable();
            try
            {
                table.Columns.Add(OZData.COLUMN_NAME, typeof(System.String));
                table.Columns.Add(OZData.DATA_TYPE, typeof(System.Type));

                string columnName;
                Type type;
                foreach (DictionaryEntry entry in informations)
                {
                    columnName = (entry.Key is string ? (string)entry.Key : entry.Key.ToString());

                    // A null value means String and a Type is used directly. Anything else falls
                    // through to the DataTypeConvert branches below: a DataType value uses the
                    // enum overload, and any other value is converted from its text.
                    type = null == entry.Value ? typeof(System.String) : (entry.Value as Type);
                    if (null == type)
                    {
                        if (entry.Value is DataType)
                        {
                            type = DataTypeConvert.ToType((DataType)entry.Value);
                        }
                        else
                        {
                            type = DataTypeConvert.ToType(entry.Value.ToString());
                        }
                    }

                    // Passing true to LoadDataRow accepts changes, so each added row is in the
                    // Unchanged state.
                    table.LoadDataRow(new object[] { columnName, type }, true);
                }
            }
            catch (System.Exception)
            {
                throw new DataException("Failed to get schema table");
            }

            return table;
        }
    }

}
