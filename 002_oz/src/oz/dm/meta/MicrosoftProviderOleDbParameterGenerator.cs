/*
 * Adds a named cursor parameter to an OLE DB command by appending an OleDbParameter typed Variant,
 * with the direction the caller passes.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace oz.dm.meta
{
	public sealed class MicrosoftProviderOleDbParameterGenerator : ParameterGenerator
	{
		public override void AddCursorParameter(IDbCommand command, String name, ParameterDirection direction)
		{
			// The command must come from the OLE DB provider, since its parameter collection
			// accepts only OleDbParameter objects.
			OleDbParameter param = new OleDbParameter();
			param.ParameterName = name;
			param.OleDbType = OleDbType.Variant;
			param.Direction = direction;
			command.Parameters.Add(param);
		}
	}
}
