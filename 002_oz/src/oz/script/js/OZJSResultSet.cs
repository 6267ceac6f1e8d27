/*
 * Gives scripts a read-only, forward view of an IDataReader. Every read goes through Reader, which
 * throws DataException once Close has cleared the reader. Ordinal turns a column name or a 1-based
 * index into the reader's ordinal. The typed getters all go through GetObject. GetResultSet
 * returns the raw reader, or null after Close.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;

namespace oz.script.js
{
	/// <summary>
	/// Script view of an open data reader (JDBC ResultSet style: Next, Get*, column index from 1).
	/// A script may return it from a query event; the data set then reads GetResultSet().
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class OZJSResultSet
	{
		/// <summary>Result-set constants scripts see as OZJSResultSetConst.</summary>
		[JScriptMember]
		public enum OZJSResultSetConst
		{
			[JScriptProperty("TYPE_FORWARD_ONLY")] TYPE_FORWARD_ONLY = 1003,
			[JScriptProperty("TYPE_SCROLL_INSENSITIVE")] TYPE_SCROLL_INSENSITIVE = 1004,
			[JScriptProperty("TYPE_SCROLL_SENSITIVE")] TYPE_SCROLL_SENSITIVE = 1005,
			[JScriptProperty("CONCUR_READ_ONLY")] CONCUR_READ_ONLY = 1007,
			[JScriptProperty("CONCUR_UPDATABLE")] CONCUR_UPDATABLE = 1008,
		}

		private IDataReader m_reader;

		internal OZJSResultSet(IDataReader _reader)
		{
			m_reader = _reader;
		}

		internal IDataReader GetResultSet()
		{
			return m_reader;
		}

		private IDataReader Reader
		{
			get
			{
				if (m_reader == null)
					throw new DataException("ResultSet is closed. ");
				return m_reader;
			}
		}

		/// <summary>
		/// A string is looked up by name; any other value is converted to an int and taken as
		/// 1-based, so 1 reads ordinal 0. A numeric string such as "2" is still looked up as a
		/// column name.
		/// </summary>
		private int Ordinal(object _column)
		{
			if (_column is string)
				return Reader.GetOrdinal((string)_column);
			return Convert.ToInt32(_column) - 1;
		}

		public bool Next()
		{
			return Reader.Read();
		}

		public object GetObject(object column)
		{
			object value = Reader.GetValue(Ordinal(column));
			// Turning DBNull into null lets the typed getters return their defaults: GetInt 0,
			// GetDouble 0.0, GetBoolean false and GetString null.
			return value is DBNull ? null : value;
		}

		public string GetString(object column)
		{
			object value = GetObject(column);
			return value == null ? null : Convert.ToString(value);
		}

		public int GetInt(object column)
		{
			object value = GetObject(column);
			return value == null ? 0 : Convert.ToInt32(value);
		}

		public double GetDouble(object column)
		{
			object value = GetObject(column);
			return value == null ? 0.0 : Convert.ToDouble(value);
		}

		public bool GetBoolean(object column)
		{
			object value = GetObject(column);
			return value != null && Convert.ToBoolean(value);
		}

		public object GetDate(object column)
		{
			return GetObject(column);
		}

		public bool IsNull(object column)
		{
			return Reader.IsDBNull(Ordinal(column));
		}

		public OZJSResultSetMetaData GetMetaData()
		{
			return new OZJSResultSetMetaData(Reader.GetSchemaTable());
		}

		public void Close()
		{
			// Clearing the field makes a second Close do nothing, and makes every later call
			// through Reader throw DataException.
			if (m_reader != null)
			{
				m_reader.Close();
				m_reader = null;
			}
		}
	}
}
