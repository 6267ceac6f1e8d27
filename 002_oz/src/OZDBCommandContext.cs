/*
 * Bundles a database command with its OZConnection and the transaction in force. Callers can end
 * the current transaction and at once open the next one on the same connection, and the command
 * stays attached to it.
 */
using System.Data;
using oz.framework.db;
using oz.util;
internal sealed class OZDBCommandContext
{
	private readonly IDbCommand _command;
	private IDbTransaction _transaction;
	private string _userName;
	private OZConnection _ozConn;
	public IDbCommand Command
	{
		get
		{
			return this._command;
		}
	}
	public string SessionID
	{
		get
		{
			return this._ozConn.SessionID;
		}
	}
	public IDbTransaction Transaction
	{
		get
		{
			return this._transaction;
		}
		// Sets only this field; the command's own Transaction is left unchanged.
		set
		{
			this._transaction = value;
		}
	}
	internal string UserName
	{
		get
		{
			return this._userName;
		}
		set
		{
			this._userName = value;
		}
	}
	internal OZConnection OZConn
	{
		get
		{
			return this._ozConn;
		}
	}
	public OZDBCommandContext(IDbCommand cmd, OZConnection ozcon)
	{
		this._command = cmd;
		this._ozConn = ozcon;
	}
	/// <summary>
	/// The command must already have a transaction. The new one is stored both here and on the
	/// command so the two stay in step.
	/// </summary>
	internal void CommitAndBeginTransaction()
	{
		this._command.Transaction.Commit();
		this._transaction = this._command.Connection.BeginTransaction();
		this._command.Transaction = this._transaction;
	}
	internal void RollbackAndBeginTransaction()
	{
		this._command.Transaction.Rollback();
		this._transaction = this._command.Connection.BeginTransaction();
		this._command.Transaction = this._transaction;
	}
}
