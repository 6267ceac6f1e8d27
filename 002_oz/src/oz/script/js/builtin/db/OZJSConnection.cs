using System;
using System.Data;
using System.Collections;
using System.Runtime.InteropServices;

using oz.framework.db;
using oz.util;

namespace oz.script.js.builtin.db
{
	/// <summary>
	/// DB connection을 OZJS에서 제어할 수 있게 만든 클래스
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None)]
	public class OZJSConnection : IBuiltinObject
    {
		ArrayList m_prepared;
		ArrayList m_statements;

		private OZConnection m_ozcon;
		private int m_querytimeout;

		// DBConnection의 자동커밋 여부
		private bool m_autoCommit = true;

		/// <summary>
		/// Leaves m_ozcon null, so every method that needs a connection throws or fails.
		/// </summary>
		internal OZJSConnection()
		{
			m_prepared = new ArrayList();
			m_statements = new ArrayList();
		}

		internal OZJSConnection(OZConnection con, int timeout)
		{
			m_prepared = new ArrayList();
			m_statements = new ArrayList();

			m_ozcon = con;
			m_querytimeout = timeout;
		}

		/// <summary>
		/// 트랜잭션 객체를 리턴한다.
		/// transaction을 생성하지 않은 경우 null인 상태로 
		/// JS에 리턴된다.
		/// </summary>
		/// <returns>트랜잭션 객체</returns>
        public IDbTransaction GetTransaction() 
        {
			return m_ozcon.Transaction;
		}
	
		/// <summary>
		/// 자동커밋의 상태를 리턴한다.
		/// 별도의 설정을 하지 않은 경우 TRUE 이다.
		/// </summary>
		/// <returns>true - 자동 커밋 상태<br>false - 트랜잭션 상태</returns>
		public bool GetAutoCommit() 
        {
			return m_autoCommit;
		}
	
		/// <summary>
		/// 자동커밋 상태를 설정한다.<br>
		/// 자동커밋 상태인 경우<br>각각의 SQL문들은 개별적으로 트랜잭션이
		/// 적용되서 실행된다.
		/// </summary>
		/// <param name="autoCommit">자동 커밋 여부</param>
		public void SetAutoCommit(bool autoCommit) 
        {
			// The flag is updated before the null check, so it changes even when the call then
			// throws.
			m_autoCommit = autoCommit;

			if(m_ozcon != null)
			{
				if(m_ozcon.Transaction == null)
				{
					// Turning auto-commit off with no transaction open starts one; turning it on
					// with none open does nothing.
					m_ozcon.Transaction = autoCommit ? null : m_ozcon.Connection.BeginTransaction();
				}
				else if(autoCommit)
				{
					// Turning auto-commit back on commits pending work rather than discarding it.
					m_ozcon.Transaction.Commit();
					m_ozcon.Transaction = null;
				}
			}
			else
			{
				throw new DataException("Connection is null.");
			}
		}

		/// <summary>
		/// 트랜잭션을 commit한다.
		/// </summary>
		public void Commit() 
        {
			if ( m_ozcon != null && m_ozcon.Transaction != null )
			{
				m_ozcon.Transaction.Commit();
				// Cleared so that, with auto-commit off, the next statement starts a new
				// transaction.
				m_ozcon.Transaction = null;
			}
			else
			{
				throw new DataException("Transaction is not started. Check if the connection is made.");
			}
		}
	
		/// <summary>
		/// 트랜잭션을 rollback한다.
		/// </summary>
		public void Rollback() 
        {
			if ( m_ozcon != null && m_ozcon.Transaction != null )
			{
				m_ozcon.Transaction.Rollback();
				m_ozcon.Transaction = null;
			}
			else
			{
				throw new DataException("Transaction is not started. Check if the connection is made.");
			}
		}

		/// <summary>
		/// SQL문장을 실행하는 Statement 오브젝트를 생성한다.<br>
		/// 생성된 Statement 오브젝트는 Release() 메소드 또는
		/// 명시적으로 Statement의 Close() 메소드를 호출함으로써 닫게된다.
		/// </summary>
		/// <param name="resultSetType">미지원</param>
		/// <param name="resultSetConcurrency">미지원</param>
		/// <param name="resultSetHoldability">미지원</param>
		public OZJSStatement CreateStatement([Optional]object resultSetType, [Optional]object resultSetConcurrency, [Optional]object resultSetHoldability)	
        {
			if(m_ozcon != null && m_ozcon.Connection != null) 
			{
				IDbCommand cmd = OZData.CreateCommand(m_ozcon.Connection, m_querytimeout);
				// Without auto-commit, the first statement after a Commit or Rollback starts the next transaction.
				if ( !m_autoCommit && m_ozcon.Transaction == null )
					m_ozcon.Transaction = m_ozcon.Connection.BeginTransaction();
				// The command gets both the connection and the transaction, because a transaction
				// only applies to commands on its own connection.
				if ( m_ozcon.Transaction != null ) 
				{
					cmd.Connection = m_ozcon.Connection;
					cmd.Transaction = m_ozcon.Transaction;
				}

				OZJSStatement statement =  new OZJSStatement(cmd);
				m_statements.Add(statement);
				return statement;
			}
			else
			{
				throw new DataException("Connection is null.");
			}
		}

		/// <summary>
		/// 이미 생성된 Statement 오브젝트 및 PreparedStatement 오브젝트가 
		/// 있다면 해당 오브젝트들을 닫는다.
		/// </summary>
		public void Release() 
        {
			// Prepared statements are closed first, then plain ones. The lists are not emptied.
			foreach (OZJSPreparedStatement prepare in m_prepared) 
			{
				prepare.Close();
			}

			foreach (OZJSStatement statement in m_statements) 
			{
				statement.Close();
			}

			this.Close();
		}

		/// <summary>
		/// Intentionally empty: the underlying OZConnection is not closed from script.
		/// </summary>
		public void Close() 
        {
		}

		/// <summary>
		/// 쿼리문을 담은 OZJSPreparedStatement 오브젝트를 생성한다.
		/// </summary>
		/// <param name="query">쿼리문</param>
		/// <param name="resultSetType">미지원</param>
		/// <param name="resultSetConcurrency">미지원</param>
		/// <param name="resultSetHoldability">미지원</param>
		/// <returns>SQL문이 저장되는 OZJSPreparedStatement 객체</returns>
		public OZJSPreparedStatement PrepareStatement(String query, [Optional]object resultSetType, [Optional]object resultSetConcurrency, [Optional]object resultSetHoldability) 
        {
			if(m_ozcon != null && m_ozcon.Connection != null) 
			{
				IDbCommand cmd = OZData.CreateCommand(m_ozcon.Connection, m_querytimeout);
				// Without auto-commit, the first statement after a Commit or Rollback starts the next transaction.
				if ( !m_autoCommit && m_ozcon.Transaction == null )
					m_ozcon.Transaction = m_ozcon.Connection.BeginTransaction();
				if ( m_ozcon.Transaction != null ) 
				{
					cmd.Connection = m_ozcon.Connection;
					cmd.Transaction = m_ozcon.Transaction;
				}
				// The query is fixed on the command here; the prepared statement only wraps it.
				cmd.CommandText = query;

				OZJSPreparedStatement statement = new OZJSPreparedStatement(cmd);
				m_prepared.Add(statement);
				return statement;
			}
			else
			{
				throw new DataException("Connection is null.");
			}
		}
	}
}
