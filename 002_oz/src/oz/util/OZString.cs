using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace oz.util
{
	/// <summary>
	/// Null-safe string helpers shared by the whole server. "Default encoding" below means
	/// Encoding.Default (the system ANSI code page), the inverse of which is ToString(byte[]).
	/// Repository paths ("categories") are "/"-separated and start with "/"; the root is "/".
	/// </summary>
	public static class OZString
	{
		private const char PathSeparator = '/';

		#region null / compare

		public static bool IsNullOrEmpty(string value)
		{
			return value == null || value.Length == 0;
		}

		// True when every value is null or empty (also for no values at all).
		public static bool AreNullOrEmpty(params string[] values)
		{
			if (values == null) return true;
			foreach (string v in values)
			{
				if (!IsNullOrEmpty(v)) return false;
			}
			return true;
		}

		// A value counts as null when it is null, blank, or the literal "null" in any case.
		public static bool IsNull(string value)
		{
			if (value == null) return true;
			string t = value.Trim();
			return t.Length == 0 || string.Equals(t, "null", StringComparison.OrdinalIgnoreCase);
		}

		// Ordinal, case-insensitive; two nulls are equal, null and non-null are not.
		public static bool EqualsIgnoreCase(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		// Element-wise comparison of two char arrays; two nulls are equal.
		public static bool Equals(char[] a, char[] b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (a == null || b == null || a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i]) return false;
			}
			return true;
		}

		public static bool StartsWith(string value, string prefix, bool ignoreCase)
		{
			if (value == null || prefix == null) return false;
			return value.StartsWith(prefix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}

		public static bool EndsWith(string value, string suffix, bool ignoreCase)
		{
			if (value == null || suffix == null) return false;
			return value.EndsWith(suffix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}

		// True when value equals (ordinal, case-sensitive) one of the candidates.
		public static bool IsIncluded(string value, params string[] candidates)
		{
			if (candidates == null) return false;
			foreach (string c in candidates)
			{
				if (string.Equals(value, c, StringComparison.Ordinal)) return true;
			}
			return false;
		}

		public static int GetLength(string value)
		{
			return value == null ? 0 : value.Length;
		}

		#endregion

		#region parse (lenient: null, blank or malformed text gives the default)

		public static int ParseInt(string value)
		{
			return ParseInt(value, 0);
		}

		// Also accepts a decimal text such as "12.0" (truncated) when it fits in an int.
		public static int ParseInt(string value, int @default)
		{
			long l;
			return (tryParseLong(value, out l) && l >= int.MinValue && l <= int.MaxValue) ? (int)l : @default;
		}

		public static long ParseLong(string value)
		{
			return ParseLong(value, 0L);
		}

		public static long ParseLong(string value, long @default)
		{
			long l;
			return tryParseLong(value, out l) ? l : @default;
		}

		public static short ParseShort(string value, short @default)
		{
			long l;
			return (tryParseLong(value, out l) && l >= short.MinValue && l <= short.MaxValue) ? (short)l : @default;
		}

		public static byte ParseByte(string value)
		{
			return ParseByte(value, (byte)0);
		}

		public static byte ParseByte(string value, byte @default)
		{
			long l;
			return (tryParseLong(value, out l) && l >= byte.MinValue && l <= byte.MaxValue) ? (byte)l : @default;
		}

		public static float ParseFloat(string value, float @default)
		{
			double d;
			return tryParseDouble(value, out d) ? (float)d : @default;
		}

		public static double ParseDouble(string value, double @default)
		{
			double d;
			return tryParseDouble(value, out d) ? d : @default;
		}

		public static bool ParseBool(string value)
		{
			return ParseBool(value, false);
		}

		// true/yes/y/on/1 and false/no/n/off/0, any case; anything else gives the default.
		public static bool ParseBool(string value, bool @default)
		{
			if (IsNullOrEmpty(value)) return @default;
			switch (value.Trim().ToLowerInvariant())
			{
				case "true": case "yes": case "y": case "on": case "1": return true;
				case "false": case "no": case "n": case "off": case "0": return false;
				default: return @default;
			}
		}

		// Name (any case) or number of a member of @default's enum type; otherwise @default.
		public static Enum ParseEnum(string value, Enum @default)
		{
			if (@default == null) throw new ArgumentNullException("default");
			if (IsNullOrEmpty(value)) return @default;
			try
			{
				return (Enum)Enum.Parse(@default.GetType(), value.Trim(), true);
			}
			catch (ArgumentException)
			{
				return @default;
			}
			catch (OverflowException)
			{
				return @default;
			}
		}

		private static readonly string[] s_dateFormats = new string[] {
			"yyyy-MM-dd HH:mm:ss:fff", "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd",
			"yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd", "yyyy.MM.dd HH:mm:ss", "yyyy.MM.dd",
			"yyyyMMddHHmmssfff", "yyyyMMddHHmmss", "yyyyMMddHHmm", "yyyyMMdd", "HH:mm:ss", "HH:mm:ss.fff" };

		// DateTime as is; a number is Java-style milliseconds since 1970-01-01 (local); text is parsed.
		// Unparsable input throws FormatException when throwOnError, else gives DateTime.MinValue.
		public static DateTime ParseDateTime(object value, bool throwOnError)
		{
			if (value is DateTime) return (DateTime)value;
			if (value is DateTimeOffset) return ((DateTimeOffset)value).LocalDateTime;
			if (value is long || value is int || value is short)
			{
				return TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddMilliseconds(Convert.ToInt64(value));
			}
			string text = (value == null || value is DBNull) ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
			if (!IsNullOrEmpty(text))
			{
				text = text.Trim();
				DateTime dt;
				if (DateTime.TryParseExact(text, s_dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt)) return dt;
				if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dt)) return dt;
				if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt)) return dt;
			}
			if (throwOnError) throw new FormatException("Cannot convert to a date/time; " + (text ?? "null"));
			return DateTime.MinValue;
		}

		// "10MB" -> 10485760. Units B, K/KB, M/MB, G/GB, T/TB (1024-based, any case); no unit means bytes.
		public static long ConvertSize(string value)
		{
			if (value == null) throw new ArgumentNullException("value");
			string t = value.Trim().ToUpperInvariant();
			long factor = 1;
			if (t.EndsWith("B")) t = t.Substring(0, t.Length - 1);
			if (t.EndsWith("K")) { factor = 1024L; }
			else if (t.EndsWith("M")) { factor = 1024L * 1024; }
			else if (t.EndsWith("G")) { factor = 1024L * 1024 * 1024; }
			else if (t.EndsWith("T")) { factor = 1024L * 1024 * 1024 * 1024; }
			if (factor != 1) t = t.Substring(0, t.Length - 1);
			t = t.Trim();
			double number;
			if (!double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out number) || number < 0)
			{
				throw new FormatException("Invalid size; " + value);
			}
			return (long)(number * factor);
		}

		private static bool tryParseDouble(string value, out double d)
		{
			d = 0;
			if (IsNullOrEmpty(value)) return false;
			string t = value.Trim();
			return double.TryParse(t, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d)
				|| double.TryParse(t, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out d);
		}

		private static bool tryParseLong(string value, out long l)
		{
			l = 0;
			if (IsNullOrEmpty(value)) return false;
			string t = value.Trim();
			if (long.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return true;
			decimal d;
			if (!decimal.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out d) || d < long.MinValue || d > long.MaxValue) return false;
			l = (long)decimal.Truncate(d);
			return true;
		}

		#endregion

		#region replace / split / trim

		// Ordinal replace of every occurrence; null source gives null, empty oldValue changes nothing.
		public static string Replace(string source, string oldValue, string newValue)
		{
			if (IsNullOrEmpty(source) || IsNullOrEmpty(oldValue)) return source;
			return source.Replace(oldValue, newValue ?? string.Empty);
		}

		public static void Replace(ref string source, string oldValue, string newValue)
		{
			source = Replace(source, oldValue, newValue);
		}

		// Splits at every whole-string delimiter, keeping empty parts: ("a,,b", ",") gives {"a","","b"}.
		// Null or empty input gives an empty array.
		public static string[] Split(string value, string delimiter)
		{
			if (IsNullOrEmpty(value)) return new string[0];
			if (IsNullOrEmpty(delimiter)) return new string[] { value };
			return value.Split(new string[] { delimiter }, StringSplitOptions.None);
		}

		// Splits a repository path at its last "/": "/a/b/x.odi" gives "/a/b" and "x.odi".
		public static void Split(string path, out string categoryName, out string itemName)
		{
			string[] pair = GetCategoryAndItem(path);
			categoryName = pair[0];
			itemName = pair[1];
		}

		// Like Split but drops empty tokens: ("/a//b/", "/") gives {"a","b"}.
		public static string[] TokenSplit(string value, string delimiter)
		{
			if (IsNullOrEmpty(value)) return new string[0];
			if (IsNullOrEmpty(delimiter)) return new string[] { value };
			return value.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
		}

		// Same as TokenSplit.
		public static string[] Tokenize(string value, string delimiter)
		{
			return TokenSplit(value, delimiter);
		}

		// Text after the last occurrence of delimiter; null when value is null or has no delimiter.
		public static string ExtractRight(string value, string delimiter)
		{
			if (value == null || IsNullOrEmpty(delimiter)) return null;
			int index = value.LastIndexOf(delimiter, StringComparison.Ordinal);
			return index < 0 ? null : value.Substring(index + delimiter.Length);
		}

		// Drops the text from the last occurrence of delimiter on: ("/a/b", "/") gives "/a", ("/a", "/") gives "".
		// Without the delimiter the value is returned unchanged.
		public static string TrimRight(string value, string delimiter)
		{
			if (value == null || IsNullOrEmpty(delimiter)) return value;
			int index = value.LastIndexOf(delimiter, StringComparison.Ordinal);
			return index < 0 ? value : value.Substring(0, index);
		}

		public static void TrimRight(ref string value, string delimiter)
		{
			value = TrimRight(value, delimiter);
		}

		// Drops the text up to and including the first occurrence of delimiter: ("ozp://a/b", "ozp://") gives "a/b".
		// Without the delimiter the value is returned unchanged.
		public static string TrimLeft(string value, string delimiter)
		{
			if (value == null || IsNullOrEmpty(delimiter)) return value;
			int index = value.IndexOf(delimiter, StringComparison.Ordinal);
			return index < 0 ? value : value.Substring(index + delimiter.Length);
		}

		// Removes a trailing extension ("odi" or ".odi", any case): "a.ODI" gives "a".
		public static string TrimExtension(string name, string extension)
		{
			string ext = dotted(extension);
			if (name == null || ext == null || !name.EndsWith(ext, StringComparison.OrdinalIgnoreCase)) return name;
			return name.Substring(0, name.Length - ext.Length);
		}

		public static void TrimExtension(ref string name, string extension)
		{
			name = TrimExtension(name, extension);
		}

		// Appends the extension ("odi" or ".odi") unless the name already ends with it (any case).
		public static string AttachExtension(string name, string extension)
		{
			string ext = dotted(extension);
			if (name == null || ext == null || name.EndsWith(ext, StringComparison.OrdinalIgnoreCase)) return name;
			return name + ext;
		}

		public static void AttachExtension(ref string name, string extension)
		{
			name = AttachExtension(name, extension);
		}

		private static string dotted(string extension)
		{
			if (IsNullOrEmpty(extension)) return null;
			return extension[0] == '.' ? extension : "." + extension;
		}

		#endregion

		#region repository and file paths

		// Joins the parts into one repository path: "\" becomes "/", repeated "/" collapse, a leading
		// "/" is added and a trailing one dropped. ("/", "a") gives "/a"; ("/a/", "/b/c") gives "/a/b/c".
		public static string MakeCategoryPath(params string[] parts)
		{
			StringBuilder sb = new StringBuilder();
			if (parts != null)
			{
				foreach (string part in parts)
				{
					if (IsNullOrEmpty(part)) continue;
					sb.Append(PathSeparator).Append(part);
				}
			}
			sb.Replace('\\', PathSeparator);
			StringBuilder result = new StringBuilder(sb.Length + 1);
			result.Append(PathSeparator);
			for (int i = 0; i < sb.Length; i++)
			{
				char c = sb[i];
				if (c == PathSeparator && result[result.Length - 1] == PathSeparator) continue;
				result.Append(c);
			}
			if (result.Length > 1 && result[result.Length - 1] == PathSeparator) result.Length--;
			return result.ToString();
		}

		// Normalizes a repository path in place the same way as MakeCategoryPath; null stays null.
		public static void Normalize(ref string path)
		{
			if (path != null) path = MakeCategoryPath(path);
		}

		// True for the root category: null, empty or only separators ("/").
		public static bool IsRootCategory(string categoryID)
		{
			return IsNullOrEmpty(categoryID) || categoryID.Trim('/', '\\').Length == 0;
		}

		// Parent of a category or item path: "/a/b" gives "/a", "/a" gives "/"; the root gives null.
		public static string GetParentCategory(string path)
		{
			if (IsRootCategory(path)) return null;
			string p = MakeCategoryPath(path);
			int index = p.LastIndexOf(PathSeparator);
			return index <= 0 ? "/" : p.Substring(0, index);
		}

		// Last segment of a category or item path: "/a/b" gives "b"; the root gives "/".
		public static string GetCategoryName(string path)
		{
			if (path == null) return null;
			if (IsRootCategory(path)) return "/";
			string p = MakeCategoryPath(path);
			return p.Substring(p.LastIndexOf(PathSeparator) + 1);
		}

		// {category, item} of an item path: "/a/b/x.odi" gives {"/a/b", "x.odi"}, "x.odi" gives {"/", "x.odi"}.
		public static string[] GetCategoryAndItem(string path)
		{
			if (IsRootCategory(path)) return new string[] { "/", string.Empty };
			return new string[] { GetParentCategory(path), GetCategoryName(path) };
		}

		// Joins file system path parts. Separators at each joint are merged into one (the style of the
		// base, "\" if it has only backslashes, else "/"), runs of "/" collapse, and a trailing "/" is
		// dropped. Backslashes are kept, so a UNC base such as \\server\share stays UNC.
		public static string MakeFilePath(params string[] parts)
		{
			StringBuilder sb = new StringBuilder();
			if (parts != null)
			{
				foreach (string part in parts)
				{
					if (IsNullOrEmpty(part)) continue;
					if (sb.Length == 0)
					{
						sb.Append(part);
						continue;
					}
					string s = sb.ToString();
					char sep = (s.IndexOf('\\') >= 0 && s.IndexOf('/') < 0) ? '\\' : '/';
					while (sb.Length > 0 && (sb[sb.Length - 1] == '/' || sb[sb.Length - 1] == '\\')) sb.Length--;
					sb.Append(sep).Append(part.TrimStart('/', '\\'));
				}
			}
			StringBuilder result = new StringBuilder(sb.Length);
			for (int i = 0; i < sb.Length; i++)
			{
				char c = sb[i];
				if (c == '/' && result.Length > 0 && result[result.Length - 1] == '/') continue;
				result.Append(c);
			}
			int n = result.Length;
			if (n > 1 && result[n - 1] == '/' && result[n - 2] != ':') result.Length--;
			return result.ToString();
		}

		// Expands %OZ_HOME% and environment variables; a relative local path is resolved against
		// OZ_HOME. URLs ("scheme://...") and rooted paths are returned as they are.
		public static string GetAbsolutePathConvert(string path)
		{
			if (IsNullOrEmpty(path)) return path;
			string p = Environment.ExpandEnvironmentVariables(oz.server.PathFinder.ReplaceOZHOME(path.Trim()));
			int scheme = p.IndexOf("://", StringComparison.Ordinal);
			if (scheme > 1) return p;
			try
			{
				if (Path.IsPathRooted(p)) return p;
				string home = oz.server.PathFinder.HOME;
				return Path.GetFullPath(Path.Combine(IsNullOrEmpty(home) ? AppDomain.CurrentDomain.BaseDirectory : home, p));
			}
			catch (ArgumentException)
			{
				return p;
			}
			catch (NotSupportedException)
			{
				return p;
			}
		}

		#endregion

		#region encoding / bytes

		// Default encoding (system ANSI code page) for null or empty names; Java-style names such as
		// UTF8, MS949, KSC5601, ISO8859_1 or Cp1252 are accepted. Unknown names throw NotSupportedException.
		public static Encoding GetEncoding(string charSetName)
		{
			if (IsNullOrEmpty(charSetName) || charSetName.Trim().Length == 0) return Encoding.Default;
			string name = charSetName.Trim();
			Encoding e = tryGetEncoding(name);
			if (e != null) return e;
			string upper = name.ToUpperInvariant().Replace('_', '-');
			switch (upper)
			{
				case "UTF8": e = Encoding.UTF8; break;
				case "UNICODE": case "UTF16": e = Encoding.Unicode; break;
				case "KSC5601": case "KSC-5601": case "KS-C-5601": case "MS949": case "X-WINDOWS-949": e = tryGetEncoding("ks_c_5601-1987"); break;
				case "EUCKR": e = tryGetEncoding("euc-kr"); break;
				case "SJIS": case "MS932": case "WINDOWS-31J": e = tryGetEncoding("shift_jis"); break;
				case "EUCJP": e = tryGetEncoding("euc-jp"); break;
				default:
					e = tryGetEncoding(upper);
					if (e == null && upper.StartsWith("ISO8859-")) e = tryGetEncoding("ISO-8859-" + upper.Substring(8));
					if (e == null && (upper.StartsWith("CP") || upper.StartsWith("MS")))
					{
						int cp;
						if (int.TryParse(upper.Substring(2), NumberStyles.None, CultureInfo.InvariantCulture, out cp)) e = tryGetCodePage(cp);
					}
					if (e == null)
					{
						int cp;
						if (int.TryParse(upper, NumberStyles.None, CultureInfo.InvariantCulture, out cp)) e = tryGetCodePage(cp);
					}
					break;
			}
			if (e == null) throw new NotSupportedException("Unsupported character set; " + charSetName);
			return e;
		}

		private static Encoding tryGetEncoding(string name)
		{
			try { return Encoding.GetEncoding(name); }
			catch (ArgumentException) { return null; }
			catch (NotSupportedException) { return null; }
		}

		private static Encoding tryGetCodePage(int codePage)
		{
			try { return Encoding.GetEncoding(codePage); }
			catch (ArgumentException) { return null; }
			catch (NotSupportedException) { return null; }
		}

		// Re-reads text: the bytes of src in fromCharSet decoded as toCharSet (Java's
		// new String(src.getBytes(from), to)). Unchanged when src is null or either charset is empty.
		public static string Encode(string src, string fromCharSet, string toCharSet)
		{
			if (src == null || IsNullOrEmpty(fromCharSet) || IsNullOrEmpty(toCharSet)) return src;
			Encoding from = GetEncoding(fromCharSet);
			Encoding to = GetEncoding(toCharSet);
			if (from.CodePage == to.CodePage) return src;
			return to.GetString(from.GetBytes(src));
		}

		// Bytes in the default encoding; null gives an empty array.
		public static byte[] ToByteArray(string value)
		{
			return value == null ? new byte[0] : Encoding.Default.GetBytes(value);
		}

		public static byte[] ToUTF8ByteArray(string value)
		{
			return value == null ? new byte[0] : Encoding.UTF8.GetBytes(value);
		}

		// Text from bytes in the default encoding; null gives "".
		public static string ToString(byte[] bytes)
		{
			return bytes == null ? string.Empty : Encoding.Default.GetString(bytes);
		}

		// Base64 of the default-encoding bytes; null gives "".
		public static string ToBase64String(string value)
		{
			return value == null ? string.Empty : Convert.ToBase64String(ToByteArray(value));
		}

		// Inverse of ToBase64String; null gives null.
		public static string FromBase64String(string value)
		{
			return value == null ? null : ToString(Convert.FromBase64String(value.Trim()));
		}

		// Lower-case hex, two digits per byte: {0x0a, 0xff} gives "0aff".
		public static string ToHexString(byte[] bytes)
		{
			if (bytes == null) return string.Empty;
			StringBuilder sb = new StringBuilder(bytes.Length * 2);
			foreach (byte b in bytes) sb.Append(b.ToString("x2", CultureInfo.InvariantCulture));
			return sb.ToString();
		}

		// Like Java's Integer.toHexString: lower case, no padding, negatives as unsigned 32-bit.
		public static string ToHexString(int value)
		{
			return ((uint)value).ToString("x", CultureInfo.InvariantCulture);
		}

		// Decodes hex text given as ASCII bytes ("0aff" -> {0x0a, 0xff}); whitespace is skipped.
		public static byte[] ToHexBytes(byte[] hexText)
		{
			if (hexText == null) return new byte[0];
			MemoryStream result = new MemoryStream(hexText.Length / 2);
			int high = -1;
			foreach (byte b in hexText)
			{
				if (b == ' ' || b == '\t' || b == '\r' || b == '\n') continue;
				int v = hexValue(b);
				if (v < 0) throw new FormatException("Invalid hex character; " + (char)b);
				if (high < 0) high = v;
				else { result.WriteByte((byte)((high << 4) | v)); high = -1; }
			}
			if (high >= 0) throw new FormatException("Odd number of hex digits.");
			return result.ToArray();
		}

		private static int hexValue(byte b)
		{
			if (b >= '0' && b <= '9') return b - '0';
			if (b >= 'a' && b <= 'f') return b - 'a' + 10;
			if (b >= 'A' && b <= 'F') return b - 'A' + 10;
			return -1;
		}

		#endregion

		#region to text

		// SQL string literal with quotes doubled: O'Neil gives 'O''Neil'; null gives NULL.
		public static string ToQueryString(string value)
		{
			return value == null ? "NULL" : "'" + value.Replace("'", "''") + "'";
		}

		// Items joined with ",".
		public static string ToString(IEnumerable items)
		{
			return ToString(",", items);
		}

		// Items joined with separator; a null item is written as "".
		public static string ToString(string separator, IEnumerable items)
		{
			if (items == null) return string.Empty;
			StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (object item in items)
			{
				if (!first) sb.Append(separator);
				first = false;
				sb.Append(item == null ? string.Empty : item.ToString());
			}
			return sb.ToString();
		}

		// "k1,v1;k2,v2" for (dict, ';', ','): entries joined with entrySeparator, key and value with
		// keyValueSeparator. Takes an IStringDictionary, an IDictionary or a list of Key/Value items.
		public static string ToString(object dictionary, char entrySeparator, char keyValueSeparator)
		{
			if (dictionary == null) return string.Empty;
			StringBuilder sb = new StringBuilder();
			IStringDictionary sd = dictionary as IStringDictionary;
			if (sd != null)
			{
				foreach (object key in sd.Keys)
				{
					string k = key == null ? null : key.ToString();
					appendEntry(sb, k, k == null ? null : sd[k], entrySeparator, keyValueSeparator);
				}
				return sb.ToString();
			}
			IDictionary d = dictionary as IDictionary;
			if (d != null)
			{
				foreach (DictionaryEntry e in d) appendEntry(sb, e.Key, e.Value, entrySeparator, keyValueSeparator);
				return sb.ToString();
			}
			IEnumerable list = dictionary as IEnumerable;
			if (list != null && !(dictionary is string))
			{
				foreach (object item in list)
				{
					if (item is DictionaryEntry) appendEntry(sb, ((DictionaryEntry)item).Key, ((DictionaryEntry)item).Value, entrySeparator, keyValueSeparator);
					else if (item is StringDictionaryEntry) appendEntry(sb, ((StringDictionaryEntry)item).Key, ((StringDictionaryEntry)item).Value, entrySeparator, keyValueSeparator);
					else if (item != null && item.GetType().GetProperty("Key") != null)
						appendEntry(sb, propertyValue(item, "Key"), propertyValue(item, "Value"), entrySeparator, keyValueSeparator);
					else appendEntry(sb, item, null, entrySeparator, null);
				}
				return sb.ToString();
			}
			return dictionary.ToString();
		}

		private static object propertyValue(object item, string name)
		{
			PropertyInfo p = item.GetType().GetProperty(name);
			return (p == null || p.GetIndexParameters().Length != 0) ? null : p.GetValue(item, null);
		}

		private static void appendEntry(StringBuilder sb, object key, object value, char entrySeparator, char? keyValueSeparator)
		{
			if (sb.Length > 0) sb.Append(entrySeparator);
			sb.Append(key);
			if (keyValueSeparator.HasValue) sb.Append(keyValueSeparator.Value).Append(value);
		}

		// Appends the items to builder joined with ", " and returns the builder.
		public static StringBuilder BuildString(StringBuilder builder, IList items)
		{
			if (builder == null) builder = new StringBuilder();
			if (items == null) return builder;
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0) builder.Append(", ");
				builder.Append(items[i]);
			}
			return builder;
		}

		// 1 -> "1st", 2 -> "2nd", 3 -> "3rd", 11 -> "11th", 22 -> "22nd".
		public static string GetOrdinal(int number)
		{
			int n = Math.Abs(number);
			string suffix = "th";
			if (n % 100 < 11 || n % 100 > 13)
			{
				switch (n % 10)
				{
					case 1: suffix = "st"; break;
					case 2: suffix = "nd"; break;
					case 3: suffix = "rd"; break;
				}
			}
			return number.ToString(CultureInfo.InvariantCulture) + suffix;
		}

		// The [Description] text of an enum member if it has one, else the member name (or the number).
		public static string GetDescription(Enum value)
		{
			if (value == null) return string.Empty;
			string name = value.ToString();
			FieldInfo field = value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static);
			if (field != null)
			{
				DescriptionAttribute[] attrs = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (attrs.Length > 0 && !IsNullOrEmpty(attrs[0].Description)) return attrs[0].Description;
			}
			return name;
		}

		// File extension of an HTML5-viewer export format code (fm): 1 .html, 2 .mht, 3 .pdf, 4 .doc,
		// 5 .ppt, 6 .xls, 7 .hwp, 8 .tif, 9 .csv, 10 .txt, 11 .jpg, 12 .gif, 13 .png, 14 .svg, 15 .xlsx,
		// 16 .zip; "" for other codes.
		public static string mapTypeToFormat(int type)
		{
			switch (type)
			{
				case 1: return ".html";
				case 2: return ".mht";
				case 3: return ".pdf";
				case 4: return ".doc";
				case 5: return ".ppt";
				case 6: return ".xls";
				case 7: return ".hwp";
				case 8: return ".tif";
				case 9: return ".csv";
				case 10: return ".txt";
				case 11: return ".jpg";
				case 12: return ".gif";
				case 13: return ".png";
				case 14: return ".svg";
				case 15: return ".xlsx";
				case 16: return ".zip";
				default: return string.Empty;
			}
		}

		#endregion

		#region IP allow lists

		// True when ip lies in [start, end]; an end of 0 means the single address start.
		public static bool IsIPinScope(long start, long end, string ip)
		{
			long value = ipToLong(ip);
			if (end == 0) return start == value;
			return start <= value && value <= end;
		}

		// Parses an allow list such as "10.0.0.1;192.168.0.1-192.168.0.255, 172.16.*.*" into
		// {start, end} pairs (end 0 for a single address). Entries are separated by ";", ",", "|" or
		// white space; a range uses "-" or "~"; "*" in an octet means 0..255. Invalid entries are
		// skipped; null or empty gives an empty array.
		public static long[][] GetAllowip(string allowList)
		{
			ArrayList result = new ArrayList();
			if (!IsNullOrEmpty(allowList))
			{
				string[] entries = allowList.Split(new char[] { ';', ',', '|', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string entry in entries)
				{
					string[] ends = entry.Split(new char[] { '-', '~' }, StringSplitOptions.RemoveEmptyEntries);
					long start, end;
					if (ends.Length == 1 && ends[0].IndexOf('*') >= 0)
					{
						if (!tryParseIp(ends[0].Replace("*", "0"), out start) || !tryParseIp(ends[0].Replace("*", "255"), out end)) continue;
					}
					else if (ends.Length == 1)
					{
						if (!tryParseIp(ends[0], out start)) continue;
						end = 0;
					}
					else if (ends.Length == 2)
					{
						if (!tryParseIp(ends[0].Replace("*", "0"), out start) || !tryParseIp(ends[1].Replace("*", "255"), out end)) continue;
						if (end < start) { long t = start; start = end; end = t; }
					}
					else continue;
					result.Add(new long[] { start, end });
				}
			}
			return (long[][])result.ToArray(typeof(long[]));
		}

		// Dotted IPv4 text to its 32-bit value; anything unparsable gives 0.
		private static long ipToLong(string ip)
		{
			long value;
			return tryParseIp(ip, out value) ? value : 0;
		}

		private static bool tryParseIp(string ip, out long value)
		{
			value = 0;
			if (IsNullOrEmpty(ip)) return false;
			string[] octets = ip.Trim().Split('.');
			if (octets.Length != 4) return false;
			foreach (string o in octets)
			{
				int b;
				if (!int.TryParse(o.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out b) || b > 255) return false;
				value = (value << 8) | (long)b;
			}
			return true;
		}

		#endregion
	}
}
