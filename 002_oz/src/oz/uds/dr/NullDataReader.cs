/*
 * Reader with no data: Read returns false at once, and the schema table has ColumnName and
 * DataType columns but no rows. Lookups return null, -1, true or 0 as no-data answers.
 */
using System;
using System.Data;

namespace oz.uds.dr
{
	/// <summary>
	/// Summary description for NullDataReader.
	/// </summary>
	public class NullDataReader : DefaultDataReader
	{
		public override DataTable GetSchemaTable()  
		{
			DataTable schemaTable = new DataTable();				
			schemaTable.Columns.Add("ColumnName",typeof(string));
			schemaTable.Columns.Add("DataType",typeof(Type));
			return schemaTable;
		} 

		public override bool Read() { return false;} 		

		public override object this[int index] { get { return null;} }

		public override object this[string name]
		{
			get { return null;}
		}

		public override int GetOrdinal(string name) { return -1; }

		public override bool IsDBNull(int i)	
		{
			return true;
		}

		public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			return (long)0;
		}
	}
}
