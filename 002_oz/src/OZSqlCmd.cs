using System;
using System.Data;

using oz.framework.db;

/// <summary>
/// Repository DB command: one ADO.NET command, its transaction and the pooled connection it runs
/// on (created by OZRDB.Xmoq, given back to the pool by OZRDB.Commit/Rollback/Release).
/// </summary>
internal class OZSqlCmd
{
	private IDbCommand command;
	private IDbTransaction transaction;
	private OZConnection ozConn;

	internal OZSqlCmd(IDbCommand command, OZConnection ozConn)
	{
		this.command = command;
		this.ozConn = ozConn;
	}

	internal IDbCommand Command
	{
		get { return command; }
	}

	internal IDbTransaction Transaction
	{
		get { return transaction; }
		set { transaction = value; }
	}

	internal OZConnection OZConn
	{
		get { return ozConn; }
	}

	/// <summary>
	/// Commits the work done so far and keeps the command usable in a new transaction.
	/// </summary>
	internal void Commit()
	{
		if (transaction == null) return;
		transaction.Commit();
		restart();
	}

	/// <summary>
	/// Rolls back the work done so far and keeps the command usable in a new transaction.
	/// </summary>
	internal void Rollback()
	{
		if (transaction == null) return;
		transaction.Rollback();
		restart();
	}

	private void restart()
	{
		transaction = command.Connection.BeginTransaction();
		command.Transaction = transaction;
	}
}
