/*
 * Presents a DataSet as a multi-result reader in which each table is one result set, read through
 * an OZDataTableReader starting with the first table. NextResult moves to the next table by index
 * and returns false once past the last one, which is how later sets of a web-service group reach
 * their tables.
 */
namespace oz.framework.ws.protocols {
	using System;
	using System.Data;
	using oz.framework.db;

	/// <summary>
	/// Reads the tables of a data set one after another.
	/// </summary>
	internal class OZDataReader : DataReader {
		DataSet m_ds;

		// current table's index.
		int m_iTable = 0;
		// reader of the current table.
		OZDataTableReader m_current;

		public OZDataReader() {
		}

		/// <summary>
		/// Positions on table 0 at once, so a DataSet with no tables makes this constructor throw.
		/// </summary>
		public OZDataReader(DataSet dataSet) {
			m_ds = dataSet;
			m_current = new OZDataTableReader(m_ds.Tables[m_iTable]);
		}
		
		#region overriden methods. 

		public override DataTable GetSchemaTable() {
			return m_current.GetSchemaTable();
		}

		public override bool NextResult() {
			// The index grows even when no table is left, so once false has been returned later
			// calls keep returning false. In that case the current table reader stays as it was.
			m_iTable ++;
			try {
				DataTable dt = m_ds.Tables[m_iTable];
				m_current = new OZDataTableReader(dt);
				return true;
			} catch(IndexOutOfRangeException) {
				return false;
			}
		}
		
		public override bool Read() {
			return m_current.Read();
		}

		public override object this[string name] {
			get {
				if(m_current != null) {
					return m_current[name];
				}
				throw new DataException("Accessable data is not found. ");
			}
		}

		public override int GetOrdinal(string name) {
			return m_current.GetOrdinal(name);
		}

		public override bool IsDBNull(int i) {
			return m_current.IsDBNull(i);
		}

		public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length) {
			return m_current.GetBytes(i, fieldOffset, buffer, bufferOffset, length);
		}
				
		#endregion
	}
}
