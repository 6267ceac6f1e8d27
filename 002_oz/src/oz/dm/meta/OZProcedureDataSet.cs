/*
 * Calls a stored procedure as a data set. Setting Attribute reads RETURNVALUE and TARGETPARAMETER,
 * and AddParameter collects parameters in declaration order. GetHostDataReader takes a connection
 * from the store and builds the command and its parameters. It then calls ExecuteReader when
 * result sets or a target parameter are wanted, or ExecuteNonQuery with an output-column table
 * otherwise, and wraps the result in a ProcedureDataReader. The connection stays in a field until
 * ReleaseHostDataReader closes the readers and returns it to the store.
 */
using System;
using System.Collections;
using System.Data;

using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.script.js;
using oz.util;

namespace oz.dm.meta
{
	/// <summary>
	/// Data set filled by a stored procedure (tag OZPROCEDURESET, PROCEDUREPARAMETER children).
	/// With RETURNVALUE the procedure's result sets are read; otherwise its output parameters
	/// make one row. A cursor parameter named by TargetParameter is read as the result.
	/// </summary>
	public class OZProcedureDataSet : OZRDBMultiDataSet
	{
		/// <summary>Kind of the called routine, exposed to scripts as ProcedureTypeConst.</summary>
		[JScriptMember]
		public enum ProcedureTypeConst
		{
			Procedure = 0,
			Function = 1
		}

		private ArrayList m_parameters = new ArrayList();
		private string m_targetParameter;
		private bool m_returnValue;
		private IDbCommand m_command;
		private OZConnection m_connection;

		public OZProcedureDataSet() : base()
		{
		}

		internal override OZAttributeList Attribute
		{
			set
			{
				base.Attribute = value;
				// Unless RETURNVALUE parses as true, GetHostDataReader takes the output-parameter
				// path, provided no target parameter is set.
				m_returnValue = OZString.ParseBool(value["RETURNVALUE"], false);
				m_targetParameter = value["TARGETPARAMETER"];
			}
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.ProcedureDataSet; }
		}

		internal void AddParameter(OZProcedureParameter parameter)
		{
			m_parameters.Add(parameter);
		}

		public OZProcedureParameter[] GetParamters()
		{
			return (OZProcedureParameter[])m_parameters.ToArray(typeof(OZProcedureParameter));
		}

		/// <summary>Name of the procedure: PROCEDURENAME, or the element text.</summary>
		[JScriptProperty("ProcedureName")]
		public string ProcedureName
		{
			get
			{
				string name = Attribute == null ? null : Attribute["PROCEDURENAME"];
				return OZString.IsNullOrEmpty(name) ? GetExecutableQuery() : name;
			}
		}

		/// <summary>True when the procedure returns result sets.</summary>
		public bool ReturnValue
		{
			get { return m_returnValue; }
			set { m_returnValue = value; }
		}

		/// <summary>Output (cursor) parameter whose rows are read; empty for all outputs.</summary>
		public string TargetParameter
		{
			get { return m_targetParameter; }
			set { m_targetParameter = value; }
		}

		/// <summary>Command of the last call; output values are read from its parameters.</summary>
		public IDbCommand DbCommand
		{
			get { return m_command; }
		}

		internal override IDataReader GetHostDataReader()
		{
			m_connection = m_dbStore.GetConnection();
			m_command = OZData.CreateCommand(m_connection.Connection, QueryTimeout);
			// The command joins the connection's pending transaction, if there is one, so the call
			// runs inside that transaction.
			if (m_connection.Transaction != null)
			{
				m_command.Transaction = m_connection.Transaction;
			}
			m_command.CommandType = CommandType.StoredProcedure;
			m_command.CommandText = m_dbStore.ConvertToDBMSEncoding(ProcedureName);

			VendorInfo vendorInfo = m_dbStore.VendorInfo;
			Hashtable indexes = new Hashtable();
			DataTable outputs = new DataTable();
			int index = 0;
			foreach (OZProcedureParameter p in m_parameters)
			{
				// Vendor info turns the bare name into the provider's parameter syntax; without it
				// the name is used as written.
				string name = vendorInfo == null ? p.Name : vendorInfo.MakeParameterName(p.Name);
				ParameterDirection direction = p.GetDirectionConvert();
				// A cursor parameter is one whose type name contains CURSOR in any case. The
				// provider-specific generator creates it, and it gets no value and no output
				// column.
				if (isCursor(p))
				{
					ParameterGenerator.CreateParameterGenerator(m_command).AddCursorParameter(m_command, name, direction);
				}
				else
				{
					IDbDataParameter param = m_command.CreateParameter();
					param.ParameterName = name;
					param.Direction = direction;
					param.DbType = DataTypeConvert.ToDbType(p.Type);
					// Each non-input parameter adds a column named by its unconverted name, in
					// declaration order, which gives the output table its schema.
					if (direction != ParameterDirection.Input)
					{
						param.Size = 4000;
						outputs.Columns.Add(p.Name, DataTypeConvert.ToType(p.Type));
					}
					if (direction == ParameterDirection.Input || direction == ParameterDirection.InputOutput)
					{
						// Parameter references in the value are resolved first. The text is then
						// converted with invariant culture, so "1.5" for a DOUBLE becomes 1.5 on
						// any server locale. IsNull, or a null result, sends DBNull.
						string value = DataStore.ReplaceParameters(p.Value);
						param.Value = (p.IsNull || value == null) ? (object)DBNull.Value : Convert.ChangeType(value, DataTypeConvert.ToType(p.Type), System.Globalization.CultureInfo.InvariantCulture);
					}
					m_command.Parameters.Add(param);
				}
				// The index counts every parameter, cursors included. For parameters (a in, c
				// cursor, b out) the index table maps a to 0, c to 1 and b to 2.
				p.RegisterIndex = index;
				indexes[p.Name] = index;
				index++;
			}

			ProcedureDataReader reader = new ProcedureDataReader();
			reader.InternalCommand = m_command;
			reader.SetParameterIndexes(indexes);
			// Either flag selects the reader path. TargetName is the target parameter, or the
			// procedure name when only RETURNVALUE is set.
			if (m_returnValue || !OZString.IsNullOrEmpty(m_targetParameter))
			{
				reader.TargetName = OZString.IsNullOrEmpty(m_targetParameter) ? ProcedureName : m_targetParameter;
				reader.InternalDataReader = m_command.ExecuteReader();
			}
			else
			{
				m_command.ExecuteNonQuery();
				// No rows are added to the outputs table here; the output values remain on the
				// parameters of DbCommand.
				reader.InternalDataReader = outputs.CreateDataReader();
			}
			return reader;
		}

		private static bool isCursor(OZProcedureParameter p)
		{
			// The match is by substring, so names such as "REF CURSOR" or "SYS_REFCURSOR" count as
			// cursors.
			string typeName = p.TypeName;
			return typeName != null && typeName.ToUpper().IndexOf("CURSOR") >= 0;
		}

		internal override void ReleaseHostDataReader(ref IDataReader reader)
		{
			// The inner reader held by the current ProcedureDataReader is closed first, then the
			// reader passed in.
			IDataReader results = CurrentDataReader is ProcedureDataReader ? ((ProcedureDataReader)CurrentDataReader).InternalDataReader : null;
			OZData.Finalize(ref results, true);
			OZData.Finalize(ref reader, true);
			// The connection is returned once and the field is cleared, so a second release leaves
			// the store alone.
			if (m_connection != null)
			{
				m_dbStore.ReleaseConnection(m_connection);
				m_connection = null;
			}
		}
	}
}
