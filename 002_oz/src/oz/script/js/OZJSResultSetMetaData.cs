/*
 * Copies column names and type codes out of a schema DataTable and serves them through 1-based
 * accessors. Each schema row describes one column and is read from its ColumnName and DataType
 * entries. A null DataType is stored as 12. Otherwise DataTypeConvert.ToDataType supplies the
 * code, and if it throws, the value is cast straight to oz.framework.db.DataType. GetColumnType
 * turns a stored code back into a name through DataTypeConvert.ToTypeName.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;

using oz.framework.db;
using oz.util;

namespace oz.script.js
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class OZJSResultSetMetaData
	{
		private String[]	columnNames;
		private int			columnCount;
		private int[]		columnTypes;

		public OZJSResultSetMetaData(DataTable schemaTable)
		{
			DataRowCollection metaInfo = schemaTable.Rows;

			columnCount = metaInfo.Count;
			columnNames = new String[columnCount];
			columnTypes = new int   [columnCount];

			Object   type = null;
			int      i    = 0;

			foreach (DataRow row in metaInfo) 
			{
				columnNames[i] = row["ColumnName"].ToString ();
				
				type = row["DataType"];

				if (OZData.IsNull (type)) 
					columnTypes[i] = 12;
				else 
				{
					try { columnTypes[i] = (int) DataTypeConvert.ToDataType ((Type) type); }
					catch (Exception) { columnTypes[i] = (int) (oz.framework.db.DataType) type; }
				}
				
				++i;
			}
		}

		
		public int GetColumnCount ()
		{
			return columnCount;
		}


		public String GetColumnType (int index)
		{
			// Indexes are 1-based: with 3 columns, 1 to 3 are valid and map to slots 0 to 2, while
			// 0 or 4 throws DataException.
			if (1 > index || index > columnCount) 
				throw new DataException ("Illegal Column Index.[" + index + "]");

			return DataTypeConvert.ToTypeName (columnTypes[index - 1]);
		}


		public String GetColumnName (int index)
		{
			if (1 > index || index > columnCount) 
				throw new DataException("Illegal Column Index.["+index+"]");

			return columnNames[index - 1];
		}
	}
}
