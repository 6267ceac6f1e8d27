/*
 * Adds a named cursor parameter to a SQL Server command by building a SqlParameter and appending
 * it to the command's parameter collection.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace oz.dm.meta
{
	public sealed class MSSQLParameterGenerator : ParameterGenerator
	{
		public override void AddCursorParameter(IDbCommand command, String name, ParameterDirection direction)
		{
			SqlParameter param = new SqlParameter();
			param.ParameterName = name;
			// The parameter is typed Variant and gets no size or value, so only its name, type and
			// caller-chosen direction reach the provider.
			param.SqlDbType = SqlDbType.Variant;
			param.Direction = direction;
			command.Parameters.Add(param);
		}
	}
}
