/*
 * Parses and builds JSON objects. The JSONTokener constructor reads pairs one by one and stores
 * each through put, which keeps a key list in first-insertion order beside a hashtable of values.
 * opt yields null for an absent key and the NULL sentinel for a JSON null. get throws only when
 * the key is absent, and the optString overloads fold both cases into a default. ToString walks
 * the key list, writing keys through quote and values through valueToString, so output order
 * matches insertion order.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace oz.util.json
{
	/// <summary>
	/// Unordered name/value pairs read from JSON text (org.json style). Insertion order is kept
	/// for keys() and ToString().
	/// </summary>
	public class JSONObject
	{
		private sealed class Null
		{
			public override bool Equals(object o)
			{
				// Equal to null as well as to itself, so NULL.Equals(x) is true both for a missing
				// value and for the sentinel.
				return o == null || o == this;
			}

			public override int GetHashCode()
			{
				return 0;
			}

			public override string ToString()
			{
				return "null";
			}
		}

		/// <summary>
		/// Stands for JSON null, so that a present null differs from an absent key.
		/// </summary>
		public static readonly object NULL = new Null();

		/// <summary>
		/// Keys in the order they were first put; putting a key again keeps its original place.
		/// Must hold the same keys as m_map.
		/// </summary>
		private ArrayList m_keys = new ArrayList();
		private Hashtable m_map = new Hashtable();

		public JSONObject()
		{
		}

		public JSONObject(JSONTokener x) : this()
		{
			// Besides ':', a key may be followed by '=' or '=>', and pairs may be separated by ';'
			// as well as ','. A separator right before '}' is accepted, so {"a":1,} parses.
			if (x.nextClean() != '{')
				throw x.syntaxError("A JSONObject text must begin with '{'");
			while (true)
			{
				char c = x.nextClean();
				switch (c)
				{
					// nextClean returns '\0' once the text is used up, so reaching the end before
					// '}' lands here.
					case '\0':
						throw x.syntaxError("A JSONObject text must end with '}'");
					case '}':
						return;
					default:
						x.back();
						// Keys are read through nextValue, so unquoted keys are accepted too; a
						// number-like key becomes the ToString text of the parsed number.
						string key = x.nextValue().ToString();
						c = x.nextClean();
						if (c == '=')
						{
							// Consumes the '>' of '=>' if present, otherwise steps back so that
							// character is read as the start of the value.
							if (x.next() != '>')
								x.back();
						}
						else if (c != ':')
						{
							throw x.syntaxError("Expected a ':' after a key");
						}
						put(key, x.nextValue());
						break;
				}
				switch (x.nextClean())
				{
					case ';':
					case ',':
						// Looks past the separator: a '}' ends the object, anything else is put
						// back for the next key.
						if (x.nextClean() == '}')
							return;
						x.back();
						break;
					case '}':
						return;
					default:
						throw x.syntaxError("Expected a ',' or '}'");
				}
			}
		}

		public JSONObject(string source) : this(new JSONTokener(source))
		{
		}

		public JSONObject put(string key, object value)
		{
			if (key == null)
				throw new JSONException("Null key.");
			// A null value removes the key instead of storing it; to keep a JSON null, store NULL.
			if (value == null)
			{
				remove(key);
				return this;
			}
			if (!m_map.ContainsKey(key))
				m_keys.Add(key);
			m_map[key] = value;
			return this;
		}

		public object remove(string key)
		{
			// Hashtable's indexer yields null for a missing key, so removing an absent key returns
			// null and the ArrayList removal does nothing.
			object o = m_map[key];
			m_map.Remove(key);
			m_keys.Remove(key);
			return o;
		}

		public bool has(string key)
		{
			return key != null && m_map.ContainsKey(key);
		}

		public int length()
		{
			return m_keys.Count;
		}

		public IEnumerator keys()
		{
			// Enumerates a copy, so callers may put or remove while iterating.
			return ((ArrayList)m_keys.Clone()).GetEnumerator();
		}

		public object opt(string key)
		{
			return key == null ? null : m_map[key];
		}

		public object get(string key)
		{
			object o = opt(key);
			if (o == null)
				throw new JSONException("JSONObject[" + quote(key) + "] not found.");
			return o;
		}

		public string getString(string key)
		{
			return get(key).ToString();
		}

		public string optString(string key)
		{
			return optString(key, "");
		}

		/// <summary>
		/// The value as text, or defaultValue when the key is absent or null.
		/// </summary>
		public string optString(string key, string defaultValue)
		{
			object o = opt(key);
			if (o == null || NULL.Equals(o))
				return defaultValue;
			return valueText(o);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			bool first = true;
			foreach (string key in m_keys)
			{
				if (!first)
					sb.Append(',');
				first = false;
				sb.Append(quote(key));
				sb.Append(':');
				sb.Append(valueToString(m_map[key]));
			}
			sb.Append('}');
			return sb.ToString();
		}

		/// <summary>
		/// A plain value as text: strings as they are, numbers in invariant culture, booleans as
		/// "true"/"false".
		/// </summary>
		internal static string valueText(object o)
		{
			// bool is handled first because its own ToString gives "True"/"False". Formattable
			// values use invariant culture, so 1.5 is written as "1.5", never "1,5".
			if (o is bool)
				return ((bool)o) ? "true" : "false";
			if (o is IFormattable)
				return ((IFormattable)o).ToString(null, CultureInfo.InvariantCulture);
			return o.ToString();
		}

		internal static string valueToString(object o)
		{
			if (o == null || NULL.Equals(o))
				return "null";
			if (o is string)
				return quote((string)o);
			if (o is JSONObject || o is JSONArray)
				return o.ToString();
			if (o is JSONString)
				return ((JSONString)o).toJSONString();
			return valueText(o);
		}

		public static string quote(string s)
		{
			if (s == null || s.Length == 0)
				return "\"\"";
			StringBuilder sb = new StringBuilder(s.Length + 4);
			sb.Append('"');
			char prev = '\0';
			foreach (char c in s)
			{
				switch (c)
				{
					case '\\':
					case '"':
						sb.Append('\\').Append(c);
						break;
					case '/':
						// A '/' right after '<' is escaped, so "</" is written as "<\/".
						if (prev == '<')
							sb.Append('\\');
						sb.Append(c);
						break;
					case '\b': sb.Append("\\b"); break;
					case '\t': sb.Append("\\t"); break;
					case '\n': sb.Append("\\n"); break;
					case '\f': sb.Append("\\f"); break;
					case '\r': sb.Append("\\r"); break;
					default:
						if (c < ' ' || (c >= '\u0080' && c < '\u00a0') || (c >= '\u2000' && c < '\u2100'))
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
				prev = c;
			}
			sb.Append('"');
			return sb.ToString();
		}
	}
}
