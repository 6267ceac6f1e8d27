/*
 * Parses a bracketed list from a JSONTokener into an ArrayList, serves items by index, appends
 * more, and prints them as compact JSON through JSONObject's helpers.
 */
using System;
using System.Collections;
using System.Text;

namespace oz.util.json
{
	/// <summary>
	/// Ordered sequence of values read from JSON text (org.json style).
	/// </summary>
	public class JSONArray
	{
		private ArrayList m_list = new ArrayList();

		public JSONArray()
		{
		}

		public JSONArray(JSONTokener x) : this()
		{
			char c = x.nextClean();
			char q;
			// A parenthesis opener is also accepted; q records the matching closer, so '(1]' is
			// rejected.
			if (c == '[')
				q = ']';
			else if (c == '(')
				q = ')';
			else
				throw x.syntaxError("A JSONArray text must start with '['");
			if (x.nextClean() == q)
				return;
			x.back();
			while (true)
			{
				// An empty slot, as in '[1,,2]', stores JSONObject.NULL; back() returns the comma
				// so the separator switch below still reads it.
				if (x.nextClean() == ',')
				{
					x.back();
					m_list.Add(JSONObject.NULL);
				}
				else
				{
					x.back();
					m_list.Add(x.nextValue());
				}
				c = x.nextClean();
				switch (c)
				{
					// A semicolon separates like a comma, and a separator just before the closer
					// ends the list, so '[1,]' holds one item.
					case ';':
					case ',':
						if (x.nextClean() == q)
							return;
						x.back();
						break;
					case ']':
					case ')':
						if (q != c)
							throw x.syntaxError("Expected a '" + q + "'");
						return;
					default:
						throw x.syntaxError("Expected a ',' or ']'");
				}
			}
		}

		public JSONArray(string source) : this(new JSONTokener(source))
		{
		}

		public int length()
		{
			return m_list.Count;
		}

		public object opt(int index)
		{
			return (index < 0 || index >= m_list.Count) ? null : m_list[index];
		}

		/// <summary>
		/// Throws JSONException when the index is out of range.
		/// </summary>
		public object get(int index)
		{
			object o = opt(index);
			if (o == null)
				throw new JSONException("JSONArray[" + index + "] not found.");
			return o;
		}

		public string getString(int index)
		{
			return JSONObject.valueText(get(index));
		}

		public JSONArray put(object value)
		{
			// Null is stored as JSONObject.NULL, which keeps get from reporting an appended null
			// as not found.
			m_list.Add(value == null ? JSONObject.NULL : value);
			return this;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("[");
			for (int i = 0; i < m_list.Count; i++)
			{
				if (i > 0)
					sb.Append(',');
				sb.Append(JSONObject.valueToString(m_list[i]));
			}
			sb.Append(']');
			return sb.ToString();
		}
	}
}
