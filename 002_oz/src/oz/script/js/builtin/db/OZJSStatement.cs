/*
 * Runs SQL text from a script on one wrapped IDbCommand, which every execute call reuses after
 * overwriting its text and setting it to plain text. After Close disposes the command, any further
 * call throws DataException.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;

namespace oz.script.js.builtin.db
{
	/// <summary>
	/// Statement made by OZJSConnection.CreateStatement: runs SQL text the script passes on the
	/// connection (and transaction) of that command.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class OZJSStatement
	{
		private IDbCommand m_command;

		internal OZJSStatement(IDbCommand cmd)
		{
			m_command = cmd;
		}

		private IDbCommand Command(string _sql)
		{
			if (m_command == null)
				throw new DataException("Command is null. ");
			m_command.CommandText = _sql;
			m_command.CommandType = CommandType.Text;
			return m_command;
		}

		public OZJSResultSet ExecuteQuery(string sql)
		{
			return new OZJSResultSet(Command(sql).ExecuteReader());
		}

		public int ExecuteUpdate(string sql)
		{
			return Command(sql).ExecuteNonQuery();
		}

		/// <summary>
		/// Runs the SQL as a non-query and returns false whatever it did, so callers get no result
		/// set from it.
		/// </summary>
		public bool Execute(string sql)
		{
			Command(sql).ExecuteNonQuery();
			return false;
		}

		public void Close()
		{
			if (m_command != null)
			{
				m_command.Dispose();
				m_command = null;
			}
		}
	}
}
