// Stands in for Oracle.DataAccess.Types (unmanaged ODP.NET): the REF CURSOR and CLOB values a
// procedure hands back through its output parameters.
using System;
using System.Data;

namespace Oracle.DataAccess.Types
{
	/// <summary>A REF CURSOR output value; gives the rows it points at as a data reader.</summary>
	public sealed class OracleRefCursor : IDisposable
	{
		private IDataReader m_reader;

		public OracleRefCursor(IDataReader reader)
		{
			m_reader = reader;
		}

		/// <summary>Throws InvalidOperationException once the cursor has no rows to give.</summary>
		public IDataReader GetDataReader()
		{
			if (m_reader == null || m_reader.IsClosed)
			{
				throw new InvalidOperationException("The REF CURSOR is closed or holds no rows.");
			}
			return m_reader;
		}

		public void Dispose()
		{
			if (m_reader != null)
			{
				m_reader.Dispose();
				m_reader = null;
			}
		}
	}

	/// <summary>A CLOB value; Value is its whole text.</summary>
	public sealed class OracleClob : IDisposable
	{
		private string m_value;

		public OracleClob(string value)
		{
			m_value = value;
		}

		public string Value
		{
			get { return m_value ?? string.Empty; }
		}

		public void Dispose()
		{
			m_value = null;
		}
	}
}
