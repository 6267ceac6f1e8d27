/*
 * Walks a JSON string with a single index that next, back and nextClean move. nextValue decides by
 * the first non-blank character: it reads a quoted string, hands the tokener to the JSONObject or
 * JSONArray constructor (which read from the same index), or collects a bare token for
 * stringToValue. Past the end, next returns '\0' but still advances the index, so one back()
 * always undoes one next().
 */
using System;
using System.Globalization;
using System.Text;

namespace oz.util.json
{
	/// <summary>
	/// Reads JSON text (org.json style). nextValue gives a JSONObject, a JSONArray, a string,
	/// bool, int, long or double, or JSONObject.NULL.
	/// </summary>
	public class JSONTokener
	{
		private string m_text;
		private int m_index;

		public JSONTokener(string s)
		{
			// Null text is read as empty, so the first nextClean returns '\0'.
			m_text = (s == null) ? string.Empty : s;
			m_index = 0;
		}

		internal bool more()
		{
			return m_index < m_text.Length;
		}

		internal char next()
		{
			if (m_index < m_text.Length)
				return m_text[m_index++];
			// Still advances so that a caller's back() after reading past the end restores the
			// index exactly.
			m_index++;
			return '\0';
		}

		internal void back()
		{
			if (m_index > 0)
				m_index--;
		}

		/// <summary>
		/// Next character that is not white space (0 at the end).
		/// </summary>
		internal char nextClean()
		{
			while (true)
			{
				char c = next();
				if (c == '\0' || c > ' ')
					return c;
			}
		}

		internal string nextString(char quote)
		{
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				char c = next();
				switch (c)
				{
					case '\0':
					// A raw line break inside a string is rejected, as is reaching the end of the
					// text.
					case '\n':
					case '\r':
						throw syntaxError("Unterminated string");
					case '\\':
						c = next();
						switch (c)
						{
							case 'b': sb.Append('\b'); break;
							case 't': sb.Append('\t'); break;
							case 'n': sb.Append('\n'); break;
							case 'f': sb.Append('\f'); break;
							case 'r': sb.Append('\r'); break;
							case 'u':
								// The four hex digits are taken straight from the text and then
								// skipped.
								if (m_index + 4 > m_text.Length)
									throw syntaxError("Illegal escape.");
								sb.Append((char)Convert.ToInt32(m_text.Substring(m_index, 4), 16));
								m_index += 4;
								break;
							case '"':
							case '\'':
							case '\\':
							case '/':
								sb.Append(c);
								break;
							default:
								throw syntaxError("Illegal escape.");
						}
						break;
					default:
						// Only the opening quote kind ends the string; the other kind is kept as
						// text, so 'a"b' reads as a"b.
						if (c == quote)
							return sb.ToString();
						sb.Append(c);
						break;
				}
			}
		}

		public object nextValue()
		{
			char c = nextClean();
			switch (c)
			{
				case '"':
				case '\'':
					return nextString(c);
				case '{':
					// Steps back so the constructor sees its own opening bracket.
					back();
					return new JSONObject(this);
				case '[':
					back();
					return new JSONArray(this);
			}

			// Unquoted text up to a delimiter: true, false, null or a number (or a bare word).
			StringBuilder sb = new StringBuilder();
			// Stops at any character below space, including the '\0' at the end, or at a
			// delimiter; back() then returns that character to the caller.
			while (c >= ' ' && ",:]}/\\\"[{;=#".IndexOf(c) < 0)
			{
				sb.Append(c);
				c = next();
			}
			back();

			string s = sb.ToString().Trim();
			if (s.Length == 0)
				throw syntaxError("Missing value");
			return stringToValue(s);
		}

		internal static object stringToValue(string s)
		{
			if (s.Equals("true", StringComparison.OrdinalIgnoreCase))
				return true;
			if (s.Equals("false", StringComparison.OrdinalIgnoreCase))
				return false;
			if (s.Equals("null", StringComparison.OrdinalIgnoreCase))
				return JSONObject.NULL;

			char b = s[0];
			if ((b >= '0' && b <= '9') || b == '-' || b == '.')
			{
				// Text without '.', 'e' or 'E' is tried as a long: "42" gives an int, "3000000000"
				// a long. Otherwise, or if that parse fails, it is tried as a double. Text that
				// fits neither, such as "-x", stays a string.
				if (s.IndexOf('.') < 0 && s.IndexOf('e') < 0 && s.IndexOf('E') < 0)
				{
					long l;
					if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
					{
						if (l >= int.MinValue && l <= int.MaxValue)
							return (int)l;
						return l;
					}
				}
				double d;
				if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					return d;
			}
			return s;
		}

		internal JSONException syntaxError(string message)
		{
			return new JSONException(message + " at character " + m_index);
		}

		public override string ToString()
		{
			return " at character " + m_index;
		}
	}

	/// <summary>
	/// Malformed JSON text, or a missing or mistyped member.
	/// </summary>
	public class JSONException : Exception
	{
		public JSONException(string message) : base(message)
		{
		}
	}
}
