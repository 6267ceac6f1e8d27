/*
 * Encodes and decodes Ex repository values on an OZDataStream as fixed sequences of fields, with
 * no tags or names. Every Read method mirrors its Write overload field by field. Adding, removing
 * or reordering a field on one side needs the same change on the other, or every later field is
 * misread. Strings and primitive arrays are the bottom layer, and the info writers are built on
 * them. The generic array helpers then wrap the info writers. Readers always build the concrete
 * OZ*Info classes, whatever implementation was written.
 */
using System;
using System.Collections;
using System.IO;

using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex.adapter.impl;
using oz.framework.repositoryex.info;

namespace oz.framework.cp.message.repositoryex
{
    /// <summary>
    /// Wire format of the Ex repository messages. Unlike OZDataStream.WriteString, a null string,
    /// array, stream or info is kept as null: strings and infos carry a presence flag, arrays a
    /// count of -1. Passwords of user infos are never sent.
    /// </summary>
    internal static class InfoSerializer
    {
        #region -- Strings, arrays and streams -------------------------------
        internal static void WriteString(OZDataStream @out, String value)
        {
            // The flag goes first, and the reader checks it before it reads any string. For
            // example, null is one false boolean, and "ab" is true followed by OZDataStream's own
            // string encoding.
            @out.WriteBoolean(value != null);
            if (value != null) @out.WriteString(value);
        }

        internal static String ReadString(OZDataStream @in)
        {
            return @in.ReadBoolean() ? @in.ReadString() : null;
        }

        internal static void Write(OZDataStream @out, String[] values)
        {
            // Null is sent as count -1 and an empty array as 0 with no elements, so the reader can
            // tell the two apart. Each element goes through WriteString, so null entries survive.
            @out.WriteInt(values == null ? -1 : values.Length);
            for (int i = 0; values != null && i < values.Length; i++) WriteString(@out, values[i]);
        }

        internal static String[] ReadStrings(OZDataStream @in)
        {
            // Any negative count reads as null, and a count of 0 gives an empty array, not null.
            int n = @in.ReadInt();
            if (n < 0) return null;
            String[] values = new String[n];
            for (int i = 0; i < n; i++) values[i] = ReadString(@in);
            return values;
        }

        internal static void Write(OZDataStream @out, bool[] values)
        {
            @out.WriteInt(values == null ? -1 : values.Length);
            // Booleans carry no presence flag because they cannot be null.
            for (int i = 0; values != null && i < values.Length; i++) @out.WriteBoolean(values[i]);
        }

        internal static bool[] ReadBooleans(OZDataStream @in)
        {
            int n = @in.ReadInt();
            if (n < 0) return null;
            bool[] values = new bool[n];
            for (int i = 0; i < n; i++) values[i] = @in.ReadBoolean();
            return values;
        }

        internal static void Write(OZDataStream @out, long[] values)
        {
            @out.WriteInt(values == null ? -1 : values.Length);
            for (int i = 0; values != null && i < values.Length; i++) @out.WriteLong(values[i]);
        }

        internal static long[] ReadLongs(OZDataStream @in)
        {
            int n = @in.ReadInt();
            if (n < 0) return null;
            long[] values = new long[n];
            for (int i = 0; i < n; i++) values[i] = @in.ReadLong();
            return values;
        }

        internal static void Write(OZDataStream @out, OZErrorCode[] values)
        {
            @out.WriteInt(values == null ? -1 : values.Length);
            // Codes travel as their int values.
            for (int i = 0; values != null && i < values.Length; i++) @out.WriteInt((int)values[i]);
        }

        internal static OZErrorCode[] ReadErrorCodes(OZDataStream @in)
        {
            int n = @in.ReadInt();
            if (n < 0) return null;
            OZErrorCode[] values = new OZErrorCode[n];
            // The cast does not check the value, so a code the reader's enum lacks arrives as a
            // bare number inside OZErrorCode.
            for (int i = 0; i < n; i++) values[i] = (OZErrorCode)@in.ReadInt();
            return values;
        }

        /// <summary>
        /// A stream goes as presence flag, byte count and bytes, from its current position.
        /// </summary>
        internal static void Write(OZDataStream @out, Stream value)
        {
            // The remaining content is copied into memory first, so the byte count is known before
            // the bytes are written. The source stream is not closed here; Close does that.
            @out.WriteBoolean(value != null);
            if (value == null) return;
            MemoryStream buffer = new MemoryStream();
            IOUtil.Transfer(value, buffer);
            IOUtil.Write(buffer.ToArray(), @out);
        }

        internal static Stream ReadStream(OZDataStream @in)
        {
            if (!@in.ReadBoolean()) return null;
            byte[] data;
            IOUtil.Read(out data, @in);
            // The received bytes are wrapped read-only (writable false), and publiclyVisible is
            // true so GetBuffer works. Position starts at 0.
            return new MemoryStream(data, 0, data.Length, false, true);
        }

        internal static void Write(OZDataStream @out, Stream[] values)
        {
            @out.WriteInt(values == null ? -1 : values.Length);
            // Each element gets its own presence flag, so null entries come back as null.
            for (int i = 0; values != null && i < values.Length; i++) Write(@out, values[i]);
        }

        internal static Stream[] ReadStreams(OZDataStream @in)
        {
            int n = @in.ReadInt();
            if (n < 0) return null;
            Stream[] values = new Stream[n];
            for (int i = 0; i < n; i++) values[i] = ReadStream(@in);
            return values;
        }
        /// <summary>
        /// Closes the streams a reply has sent (server side, after writing).
        /// </summary>
        internal static void Close(params Stream[] values)
        {
            // A null array and null entries are both skipped. Because the parameter is params, a
            // single stream can be passed directly.
            for (int i = 0; values != null && i < values.Length; i++)
            {
                if (values[i] != null) values[i].Close();
            }
        }
        #endregion

        #region -- Infos -----------------------------------------------------
        internal static void Write(OZDataStream @out, IItemInfo info)
        {
            // Order is presence flag, eleven strings with UpdateTime fourth from the start, then
            // Permission as int, Size as long and two flags.
            @out.WriteBoolean(info != null);
            if (info == null) return;
            WriteString(@out, info.ID);
            WriteString(@out, info.Name);
            WriteString(@out, info.CategoryID);
            WriteString(@out, info.CategoryName);
            @out.WriteLong(info.UpdateTime);
            WriteString(@out, info.Description);
            WriteString(@out, info.Comment);
            WriteString(@out, info.CreatedUserID);
            WriteString(@out, info.CreatedUserName);
            WriteString(@out, info.CheckOutUser);
            WriteString(@out, info.CheckOutLocalPath);
            @out.WriteInt((int)info.Permission);
            @out.WriteLong(info.Size);
            @out.WriteBoolean(info.IsCheckedOut);
            @out.WriteBoolean(info.IsDeletable);
        }

        internal static IItemInfo ReadItemInfo(OZDataStream @in)
        {
            if (!@in.ReadBoolean()) return null;
            // Field order must match Write(IItemInfo) exactly. The permission int is cast back to
            // Authority without checking.
            OZItemInfo info = new OZItemInfo();
            info.ID = ReadString(@in);
            info.Name = ReadString(@in);
            info.CategoryID = ReadString(@in);
            info.CategoryName = ReadString(@in);
            info.UpdateTime = @in.ReadLong();
            info.Description = ReadString(@in);
            info.Comment = ReadString(@in);
            info.CreatedUserID = ReadString(@in);
            info.CreatedUserName = ReadString(@in);
            info.CheckOutUser = ReadString(@in);
            info.CheckOutLocalPath = ReadString(@in);
            info.Permission = (Authority)@in.ReadInt();
            info.Size = @in.ReadLong();
            info.IsCheckedOut = @in.ReadBoolean();
            info.IsDeletable = @in.ReadBoolean();
            return info;
        }

        internal static void Write(OZDataStream @out, ICategoryInfo info)
        {
            // The order differs from the item info: Comment comes before Description, and
            // UpdateTime follows them.
            @out.WriteBoolean(info != null);
            if (info == null) return;
            WriteString(@out, info.ID);
            WriteString(@out, info.Name);
            WriteString(@out, info.ParentID);
            WriteString(@out, info.ParentName);
            WriteString(@out, info.Comment);
            WriteString(@out, info.Description);
            @out.WriteLong(info.UpdateTime);
            WriteString(@out, info.CreatedUserID);
            WriteString(@out, info.CreatedUserName);
            @out.WriteInt((int)info.Permission);
        }

        internal static ICategoryInfo ReadCategoryInfo(OZDataStream @in)
        {
            if (!@in.ReadBoolean()) return null;
            OZCategoryInfo info = new OZCategoryInfo();
            info.ID = ReadString(@in);
            info.Name = ReadString(@in);
            info.ParentID = ReadString(@in);
            info.ParentName = ReadString(@in);
            info.Comment = ReadString(@in);
            info.Description = ReadString(@in);
            info.UpdateTime = @in.ReadLong();
            info.CreatedUserID = ReadString(@in);
            info.CreatedUserName = ReadString(@in);
            info.Permission = (Authority)@in.ReadInt();
            return info;
        }

        /// <summary>
        /// Administrators go as count and (key, value) string pairs.
        /// </summary>
        internal static void Write(OZDataStream @out, IGroupInfo info)
        {
            // Administrators are written after Permission.
            @out.WriteBoolean(info != null);
            if (info == null) return;
            WriteString(@out, info.ID);
            WriteString(@out, info.Name);
            WriteString(@out, info.ParentID);
            WriteString(@out, info.ParentName);
            WriteString(@out, info.Description);
            @out.WriteLong(info.UpdateTime);
            @out.WriteInt((int)info.Permission);
            IDictionary admins = info.Administrators;
            // A null dictionary is sent as count 0, so it reads back as an empty dictionary and
            // not null.
            @out.WriteInt(admins == null ? 0 : admins.Count);
            if (admins == null) return;
            foreach (DictionaryEntry entry in admins)
            {
                // Keys and values are sent through ToString, so non-string entries arrive as
                // strings.
                WriteString(@out, entry.Key == null ? null : entry.Key.ToString());
                WriteString(@out, entry.Value == null ? null : entry.Value.ToString());
            }
        }

        internal static IGroupInfo ReadGroupInfo(OZDataStream @in)
        {
            if (!@in.ReadBoolean()) return null;
            OZGroupInfo info = new OZGroupInfo();
            info.ID = ReadString(@in);
            info.Name = ReadString(@in);
            info.ParentID = ReadString(@in);
            info.ParentName = ReadString(@in);
            info.Description = ReadString(@in);
            info.UpdateTime = @in.ReadLong();
            info.Permission = (Authority)@in.ReadInt();
            // The count comes from the stream; 0 or a negative number adds no administrators.
            int n = @in.ReadInt();
            for (int i = 0; i < n; i++)
            {
                String key = ReadString(@in);
                String value = ReadString(@in);
                // This writes into the Administrators dictionary of the new OZGroupInfo. Pairs
                // with a null key are dropped, and a repeated key keeps its last value.
                if (key != null) info.Administrators[key] = value;
            }
            return info;
        }

        internal static void Write(OZDataStream @out, IUserInfo info)
        {
            // Only the fields listed below are sent; there is no password field. IsLoggedIn and
            // IsLoginEnabled sit between string fields, so their position matters.
            @out.WriteBoolean(info != null);
            if (info == null) return;
            WriteString(@out, info.ID);
            WriteString(@out, info.Name);
            WriteString(@out, info.GroupID);
            WriteString(@out, info.GroupName);
            WriteString(@out, info.Description);
            @out.WriteLong(info.UpdateTime);
            @out.WriteBoolean(info.IsLoggedIn);
            WriteString(@out, info.SessionID);
            @out.WriteBoolean(info.IsLoginEnabled);
            WriteString(@out, info.LoginIP);
            @out.WriteLong(info.LastLoginTime);
            WriteString(@out, info.Allowip);
            @out.WriteInt((int)info.Permission);
        }

        internal static IUserInfo ReadUserInfo(OZDataStream @in)
        {
            if (!@in.ReadBoolean()) return null;
            OZUserInfo info = new OZUserInfo();
            info.ID = ReadString(@in);
            info.Name = ReadString(@in);
            info.GroupID = ReadString(@in);
            info.GroupName = ReadString(@in);
            info.Description = ReadString(@in);
            info.UpdateTime = @in.ReadLong();
            info.IsLoggedIn = @in.ReadBoolean();
            info.SessionID = ReadString(@in);
            info.IsLoginEnabled = @in.ReadBoolean();
            info.LoginIP = ReadString(@in);
            info.LastLoginTime = @in.ReadLong();
            info.Allowip = ReadString(@in);
            info.Permission = (Authority)@in.ReadInt();
            return info;
        }

        internal static void Write(OZDataStream @out, IHistoryInfo info)
        {
            // Version goes as int and CheckInTime as long, between the item and check-in strings.
            @out.WriteBoolean(info != null);
            if (info == null) return;
            WriteString(@out, info.ItemID);
            WriteString(@out, info.ItemName);
            @out.WriteInt(info.Version);
            @out.WriteLong(info.CheckInTime);
            WriteString(@out, info.CheckInUser);
            WriteString(@out, info.CheckInComment);
        }

        internal static IHistoryInfo ReadHistoryInfo(OZDataStream @in)
        {
            if (!@in.ReadBoolean()) return null;
            OZHistoryInfo info = new OZHistoryInfo();
            info.ItemID = ReadString(@in);
            info.ItemName = ReadString(@in);
            info.Version = @in.ReadInt();
            info.CheckInTime = @in.ReadLong();
            info.CheckInUser = ReadString(@in);
            info.CheckInComment = ReadString(@in);
            return info;
        }

        /// <summary>
        /// A search hit is an item info or a history info, told apart by a flag.
        /// </summary>
        internal static void Write(OZDataStream @out, ISearchResult result)
        {
            // Two flags go out: presence, then kind. Kind true means an item info follows, and
            // false means a history info.
            @out.WriteBoolean(result != null);
            if (result == null) return;
            @out.WriteBoolean(result.IsItemInfo);
            if (result.IsItemInfo) Write(@out, result.ItemInfo);
            else Write(@out, result.HistoryInfo);
        }

        internal static ISearchResult ReadSearchResult(OZDataStream @in)
        {
            if (!@in.ReadBoolean()) return null;
            // The nested info has its own presence flag, so a result whose inner info is null
            // comes back as an OZSearchResult holding null.
            if (@in.ReadBoolean()) return new OZSearchResult(ReadItemInfo(@in));
            return new OZSearchResult(ReadHistoryInfo(@in));
        }
        #endregion

        #region -- Info arrays -----------------------------------------------
        // An array goes as its length (-1 for null), then each element.
        private static void writeArray<T>(OZDataStream @out, T[] infos, Action<OZDataStream, T> write)
        {
            @out.WriteInt(infos == null ? -1 : infos.Length);
            for (int i = 0; infos != null && i < infos.Length; i++) write(@out, infos[i]);
        }

        private static T[] readArray<T>(OZDataStream @in, Func<OZDataStream, T> read)
        {
            // A negative length gives null. Each element is read by the given reader, which
            // consumes that element's own presence flag.
            int n = @in.ReadInt();
            if (n < 0) return null;
            T[] infos = new T[n];
            for (int i = 0; i < n; i++) infos[i] = read(@in);
            return infos;
        }

        /// <summary>
        /// The method group Write resolves to the overload for the element type, so each typed pair
        /// below reuses the single-info encoders.
        /// </summary>
        internal static void Write(OZDataStream @out, IItemInfo[] infos) { writeArray(@out, infos, Write); }
        internal static IItemInfo[] ReadItemInfos(OZDataStream @in) { return readArray(@in, ReadItemInfo); }

        internal static void Write(OZDataStream @out, ICategoryInfo[] infos) { writeArray(@out, infos, Write); }
        internal static ICategoryInfo[] ReadCategoryInfos(OZDataStream @in) { return readArray(@in, ReadCategoryInfo); }

        internal static void Write(OZDataStream @out, IGroupInfo[] infos) { writeArray(@out, infos, Write); }
        internal static IGroupInfo[] ReadGroupInfos(OZDataStream @in) { return readArray(@in, ReadGroupInfo); }

        internal static void Write(OZDataStream @out, IUserInfo[] infos) { writeArray(@out, infos, Write); }
        internal static IUserInfo[] ReadUserInfos(OZDataStream @in) { return readArray(@in, ReadUserInfo); }

        internal static void Write(OZDataStream @out, IHistoryInfo[] infos) { writeArray(@out, infos, Write); }
        internal static IHistoryInfo[] ReadHistoryInfos(OZDataStream @in) { return readArray(@in, ReadHistoryInfo); }

        internal static void Write(OZDataStream @out, ISearchResult[] infos) { writeArray(@out, infos, Write); }
        internal static ISearchResult[] ReadSearchResults(OZDataStream @in) { return readArray(@in, ReadSearchResult); }
        #endregion
    }
}
