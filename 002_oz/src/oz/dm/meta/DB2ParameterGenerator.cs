/*
 * Fulfils the ParameterGenerator cursor hook without adding anything, so the command's parameters
 * stay unchanged.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace oz.dm.meta
{
	public sealed class DB2ParameterGenerator : ParameterGenerator
	{
		public override void AddCursorParameter(IDbCommand command, String name, ParameterDirection direction)
		{
		}
	}
}
