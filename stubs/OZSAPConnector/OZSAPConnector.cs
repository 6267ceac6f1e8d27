// Stand-in for the OZSAPConnector assembly (SAP .NET connector for the OZ server). There is no SAP
// system here: OZSAPNCO answers a function call with one row per input parameter
// (FUNCTION, PARAMETER, VALUE) and one row per input table (PARAMETER "table:<name>").
using System;
using System.Data;
using oz.dm.meta;
using oz.framework.sap;

namespace oz.sap.net
{
	/// <summary>Client manager of the connector; the stand-in holds no SAP clients.</summary>
	public class OZSAPClientManager : SAPClientManager
	{
	}

	/// <summary>Runs a SAP function: here, echoes its input.</summary>
	public class OZSAPNCO : SAPNCO
	{
		public override SAPDataReader GetDataReader(OZDataModule DataModule, OZSAPDataStore store, OZSAPDataSet sapdataset, string[] m_tableNames, string[] m_tableValues, string[] m_paramNames, string[] m_paramValues, string m_functionName)
		{
			DataTable table = new DataTable(m_functionName);
			table.Columns.Add("FUNCTION", typeof(string));
			table.Columns.Add("PARAMETER", typeof(string));
			table.Columns.Add("VALUE", typeof(string));
			for (int i = 0; m_paramNames != null && i < m_paramNames.Length; i++)
			{
				string value = m_paramValues != null && i < m_paramValues.Length ? m_paramValues[i] : null;
				table.Rows.Add(m_functionName, m_paramNames[i], value);
			}
			for (int i = 0; m_tableNames != null && i < m_tableNames.Length; i++)
			{
				string value = m_tableValues != null && i < m_tableValues.Length ? m_tableValues[i] : null;
				table.Rows.Add(m_functionName, "table:" + m_tableNames[i], value);
			}
			SAPTableReader reader = new SAPTableReader(table);
			store.Register(m_functionName, sapdataset.MappingKey, reader);
			return reader;
		}
	}

	/// <summary>A SAPDataReader over a DataTable.</summary>
	public class SAPTableReader : SAPDataReader
	{
		private readonly DataTable m_table;
		private int m_row = -1;

		public SAPTableReader(DataTable table)
		{
			m_table = table;
		}

		public override SAPDataReader GetDetailDataReader(string objectName)
		{
			return new SAPTableReader(m_table.Clone());
		}

		public override bool Read()
		{
			return ++m_row < m_table.Rows.Count;
		}

		public override bool IsDBNull(int i)
		{
			return m_table.Rows[m_row].IsNull(i);
		}

		public override DateTime GetDateTime(int i)
		{
			return Convert.ToDateTime(this[i]);
		}

		public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			return 0;
		}

		public override DataTable GetSchemaTable()
		{
			DataTable schema = new DataTable();
			schema.Columns.Add("ColumnName", typeof(string));
			schema.Columns.Add("DataType", typeof(Type));
			foreach (DataColumn c in m_table.Columns)
			{
				schema.Rows.Add(c.ColumnName, c.DataType);
			}
			return schema;
		}

		public override object this[string name]
		{
			get { return m_table.Rows[m_row][name]; }
		}

		public override object this[int i]
		{
			get { return m_table.Rows[m_row][i]; }
		}

		public override int GetOrdinal(string name)
		{
			return m_table.Columns.IndexOf(name);
		}
	}
}
