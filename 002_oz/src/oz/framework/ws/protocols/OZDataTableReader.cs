/*
 * Reads one DataTable forward only. The rows are captured with Select at construction, Read
 * advances a cursor that starts before the first row, and the indexers and accessors read the row
 * under the cursor. Only the indexers, GetValue, IsDBNull, GetOrdinal, GetBytes and GetSchemaTable
 * return table data; most other typed getters throw NotSupportedMethodException.
 */
using OZErrors = OZServiceExceptions;
namespace oz.framework.ws.protocols {
	using System;
	using System.Data;

	/// <summary>
	/// Forward-only reader over the rows of a single table.
	/// </summary>
	internal class OZDataTableReader : IDataReader, IDisposable, IDataRecord {
		DataTable m_table;
		DataRow[] m_rows;
		bool m_closed;
		int m_rowIndex;

		public OZDataTableReader(DataTable dt) {
			m_table = dt;
			// Select with no filter takes the table's rows as they are at this moment, so rows
			// added to the table later are not seen.
			m_rows = m_table.Select();
			// Starts at -1, so the first Read moves to row 0. The indexers must not be used before
			// Read has returned true.
			m_rowIndex = -1;
			m_closed = false;
		}

		public bool IsClosed {
			get { return m_closed; }
		}

		public bool NextResult() {
			return false;
		}

		/// <summary>
		/// Only sets the flag; reading still works after Close.
		/// </summary>
		public void Close() {
			m_closed = true;
		}

		public bool Read() {
			if(m_rows != null) {
				m_rowIndex++;
				// Past the end it returns false and keeps counting. For example, with 2 rows the
				// third Read moves to index 2 and returns false.
				return m_rowIndex < m_rows.Length;
			}
			return false;
		}

		public void Dispose() {
			// Disposes the underlying table, not just this reader.
			m_table.Dispose();
		}

		public int GetInt32(int i) {
			return 0;
		}

		public object this[string name] {
			get { return m_rows[m_rowIndex][name]; }
		}

		object IDataRecord.this[int i] {
			get { return m_rows[m_rowIndex][i]; }
		}

		public object GetValue(int i) {
			return m_rows[m_rowIndex][i];
		}

		/// <summary>
		/// Builds a two-column description, ColumnName and DataType, with one row per table column
		/// in column order.
		/// </summary>
		public DataTable GetSchemaTable() {
			DataTable dt = new DataTable();
			dt.Columns.Add("ColumnName", typeof(string));
			dt.Columns.Add("DataType", typeof(Type));

			DataColumnCollection dcc = m_table.Columns;
			for(int i = 0 ; i < dcc.Count ; i++) {
				dt.LoadDataRow(
					new object[] {dcc[i].ColumnName, dcc[i].DataType}, true);
			}
			return dt;
		}

		public bool IsDBNull(int i) {
			return m_rows[m_rowIndex].IsNull(i);
		}

		public int GetOrdinal(string name) {
			// Returns -1 when no column has that name.
			return m_table.Columns.IndexOf(name);
		}

		/// <summary>
		/// With a null buffer it returns the value's full length; otherwise it copies from
		/// fieldOffset. For example, a 10-byte value with fieldOffset 8 and length 5 copies 2 bytes
		/// and returns 2. A value that is not a byte array gives 0.
		/// </summary>
		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) {
			byte[] bBuf = m_rows[m_rowIndex][i] as byte[];
			if(bBuf != null) {
				if(buffer == null)
					return bBuf.Length;
				// Copies at most length bytes from fieldOffset, fewer at the end of the value.
				if (fieldOffset >= bBuf.Length)
					return 0;
				long count = Math.Min((long) length, bBuf.Length - fieldOffset);
				Array.Copy(bBuf, fieldOffset, buffer, (long) bufferoffset, count);
				return count;
			}
			return 0;
		}

		public int RecordsAffected {
			get { throw OZErrors.NotSupportedMethodException; }
		}

		public int Depth {
			get { throw OZErrors.NotSupportedMethodException; }
		}

		public byte GetByte(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public Type GetFieldType(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public decimal GetDecimal(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public int GetValues(object[] values) {
			throw OZErrors.NotSupportedMethodException;
		}

		public string GetName(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public int FieldCount {
			get { throw OZErrors.NotSupportedMethodException; }
		}

		public long GetInt64(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public double GetDouble(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public bool GetBoolean(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public Guid GetGuid(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public DateTime GetDateTime(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public string GetDataTypeName(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public float GetFloat(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public IDataReader GetData(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) {
			throw OZErrors.NotSupportedMethodException;
		}

		public string GetString(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public char GetChar(int i) {
			throw OZErrors.NotSupportedMethodException;
		}

		public short GetInt16(int i) {
			throw OZErrors.NotSupportedMethodException;
		}
	}
}
