/*
 * Unpivots a wrapped IDataReader into rows of three fields: row index, column name and value. Each
 * source row becomes one output row per source column, so a source with 2 rows and 3 columns
 * yields 6 rows. m_index counts the output rows read so far, and the indexer and GetOrdinal derive
 * the current source row and column from it.
 */
using System;
using System.Data;

namespace oz.uds.dr
{
	/// <summary>
	/// Summary description for DynamicDataReader.
	/// </summary>
	public class DynamicDataReader : DefaultDataReader
	{
		#region Constants
		const string ROWINDEX	="ROWIDX";
		const string COLUMN		="COLUMN";
		const string VALUE		="VALUE";

		readonly string[] FIELD_NAMES={ROWINDEX,COLUMN,VALUE};
		#endregion Constants

		private IDataReader m_reader;	
		private DataTable m_schemaTable;

		private int m_index=0;
		private int m_columnCount;

		// *.Reader :DynamicDataReader 규약 
		public DynamicDataReader(IDataReader reader) 
		{
			m_reader=reader;
			// Each row of the source schema table describes one source column, so the row count is
			// the column count.
			m_schemaTable=reader.GetSchemaTable();
			// With zero columns, Read returns false.
			m_columnCount=m_schemaTable.Rows.Count;
		}

		#region Read Data
		public override DataTable GetSchemaTable()
		{  			
			DataTable schemaTable=new DataTable();				
			schemaTable.Columns.Add("ColumnName",typeof(string));
			schemaTable.Columns.Add("DataType",typeof(Type));
			schemaTable.LoadDataRow(new object[]{FIELD_NAMES[0],typeof(int)},true);
			schemaTable.LoadDataRow(new object[]{FIELD_NAMES[1],typeof(string)},true);
			schemaTable.LoadDataRow(new object[]{FIELD_NAMES[2],typeof(string)},true);
			return schemaTable;
		} 				
		
		public override  bool Read() 
		{
			// The source is advanced only when m_index is a multiple of the column count, that is,
			// before the first column of each source row. With 3 columns, Read at m_index 0 reads
			// source row 0, at 1 and 2 it returns true without reading, and at 3 it reads the next
			// row.
			if  (m_columnCount == 0 || (m_index % m_columnCount == 0 && m_reader.Read()==false))
				return false;
			m_index++;
			return true;
		}

		#endregion Read Data

		#region Get Column Value
		public override object this[int index]
		{
			get
			{
				throw new OZUDSException("not supported");
			}
		}

		public override object this[string fieldName]
		{
			get
			{
				switch (fieldName)
				{
					// After Read, m_index-1 is the zero-based output row. For example, with
					// m_index 5 and 3 columns, the source row is 4/3 = 1 and the column is 4%3 =
					// 1.
					case ROWINDEX: return (m_index-1)/m_columnCount;
					case COLUMN	:  return (m_schemaTable.Rows[(m_index-1) % m_columnCount]["ColumnName"]);
					case VALUE	:  return (m_reader[(m_index-1) % m_columnCount]);
					default		:  throw new DataException("There is no column has name '" + fieldName + "'");
				} 
			}
		}

		/// <summary>
		/// Ignores name and returns the current source row index, the same value as ROWIDX.
		/// </summary>
		public override int GetOrdinal(string name)
		{
			return (m_index-1)/m_columnCount;
		}

		/// <summary>
		/// i is passed straight to the wrapped reader, so it indexes source columns, not the three
		/// output fields.
		/// </summary>
		public override bool IsDBNull(int i)
		{
			return m_reader.IsDBNull(i);
		}

		public override  long GetBytes(int i, long fieldOffset, Byte[] buffer, int bufferoffset, int length)
		{
			return m_reader.GetBytes(i,fieldOffset,buffer,bufferoffset,length);
		}
		#endregion Get Column Value
	}
}
