/*
 * Wraps an OZConnection as an IDbConnection, passing transactions, command creation, Open,
 * timeout, database name and state straight to the wrapped connection. Close, Dispose,
 * ChangeDatabase and ConnectionString do nothing and are marked obsolete as errors, so closing
 * this wrapper never closes the underlying connection. GetOleDbSchemaTable adds schema reads, for
 * OLE DB connections only.
 */
using System;
using System.Data;
using System.Data.Common;

using oz.framework.db;

namespace oz.uds
{
	public sealed class OZUDSConnection :IDbConnection
	{
		private OZConnection m_ozcon;

		#region properties
		/// <summary>
		/// IDbConnection type instance reference
		/// </summary>
		public IDbConnection Connection
		{
			get
			{
				return this.m_ozcon.Connection;
			}
		}

		internal String SessionID
		{
			get
			{
				return this.m_ozcon.SessionID;
			}
		}

		public OZConnection OZConnection
		{
			get
			{
				return m_ozcon;
			}
		}
		#endregion

		/// <summary>
		/// ozcon is not checked, so a null here makes every member throw NullReferenceException on
		/// first use.
		/// </summary>
		internal OZUDSConnection(OZConnection ozcon)
		{
			m_ozcon = ozcon;
		}

		public System.Data.IDbTransaction BeginTransaction()
		{
			return m_ozcon.Connection.BeginTransaction();
		}

		public System.Data.IDbTransaction BeginTransaction(System.Data.IsolationLevel il)
		{
			return m_ozcon.Connection.BeginTransaction(il);
		}

		public int ConnectionTimeout
		{
			get 
			{
				return m_ozcon.Connection.ConnectionTimeout;
			}
		}

		public System.Data.IDbCommand CreateCommand()
		{
			return m_ozcon.Connection.CreateCommand();
		}

		public string Database
		{
			get 
			{
				return m_ozcon.Connection.Database;
			}
		}

		public void Open()
		{
			m_ozcon.Connection.Open();
		}

		public System.Data.ConnectionState State
		{
			get 
			{
				return m_ozcon.Connection.State;
			}
		}

		#region NotSupported Methods
		[Obsolete("Not supported method", true)]
		public void ChangeDatabase(string databaseName)
		{
		}

		[Obsolete("Not supported method", true)]
		public string ConnectionString
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		/// <summary>
		/// Calls made through IDbConnection still compile and return without closing anything.
		/// </summary>
		[Obsolete("Not supported method", true)]
		public void Close()
		{
		}

		[Obsolete("Not supported method", true)]
		public void Dispose()
		{
		}

		#endregion

		public DataTable GetOleDbSchemaTable( Guid schema, Object[] restrictions )
		{
			// The as cast yields null for any connection that is not OLE DB, for instance a
			// SqlConnection, which then takes the NotSupportedException branch.
			System.Data.OleDb.OleDbConnection oleDbCon = m_ozcon.Connection as System.Data.OleDb.OleDbConnection;
			if(oleDbCon == null)
			{
				throw new System.NotSupportedException("Schema extraction is not supported");
			}
			else
			{
				// schema is one of the OleDbSchemaGuid values, and restrictions filters its
				// columns, with a null entry meaning no filter on that column.
				return oleDbCon.GetOleDbSchemaTable(schema,restrictions);
			}
		}
	}
}
