using System;
using System.Collections;
using System.Data;
using System.Text;

using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.script.js;
using oz.util;

namespace oz.dm.meta
{
	/// <summary>
	/// SQL statement run by a transaction script (tag OZTRANSACTIONSET, OZTRANSACTIONPARAMETER
	/// children). Each '?' of the statement takes one parameter, in order; a value given by the
	/// script under the parameter's name replaces the parameter's own value.
	/// </summary>
	public class OZTransactionSet : OZRDBDataSet
	{
		private ArrayList m_parameters = new ArrayList();
		private bool m_rollBack;

		public OZTransactionSet() : base()
		{
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.TransactionSet; }
		}

		internal void AddParameter(OZTransactionParameter parameter)
		{
			m_parameters.Add(parameter);
		}

		/// <summary>True while the set has changes that a failure must roll back.</summary>
		public bool RollBack
		{
			get { return m_rollBack; }
			set { m_rollBack = value; }
		}

		/// <summary>
		/// Runs the statement in the store's transaction (begun on first use) and returns the
		/// number of rows changed. The argument is the object ExecuteTransaction gets from
		/// ozjson.GetJSON: each member that is itself an object is one row of parameter values
		/// ({r1:{id:"1"},r2:{id:"2"}} runs the statement twice); an object without such members is
		/// one row; no object runs it once with the parameters' own values.
		/// </summary>
		[JScriptMethod("Execute")]
		public object GetJson(object json)
		{
			ArrayList rows = new ArrayList();
			if (json is IEnumerable && !(json is string))
			{
				foreach (object key in (IEnumerable)json)
				{
					object row = getMember(json, key as string);
					if (row is Microsoft.JScript.ScriptObject || row is IDictionary)
					{
						rows.Add(row);
					}
				}
				if (rows.Count == 0)
				{
					rows.Add(json);
				}
			}
			else
			{
				rows.Add(null);
			}

			OZConnection connection = m_dbStore.GetConnection();
			if (connection.Transaction == null)
			{
				connection.Transaction = connection.Connection.BeginTransaction();
			}
			int changed = 0;
			foreach (object row in rows)
			{
				changed += execute(connection, row);
			}
			return changed;
		}

		private static object getMember(object json, string key)
		{
			if (key == null)
			{
				return null;
			}
			if (json is Microsoft.JScript.ScriptObject)
			{
				return ((Microsoft.JScript.ScriptObject)json)[key];
			}
			IDictionary values = json as IDictionary;
			return values != null && values.Contains(key) ? values[key] : null;
		}

		/// <summary>
		/// Each '?' of the statement takes one parameter, in order: the row's value of that name,
		/// else the parameter's own value, converted to the parameter's type.
		/// </summary>
		private int execute(OZConnection connection, object row)
		{
			IDbCommand cmd = OZData.CreateCommand(connection.Connection, QueryTimeout);
			try
			{
				cmd.Transaction = connection.Transaction;
				VendorInfo vendorInfo = m_dbStore.VendorInfo;
				string query = GetExecutableQuery();
				StringBuilder sb = new StringBuilder(query.Length);
				int index = 0;
				int p = 0;
				foreach (char c in query)
				{
					if (c != '?' || p >= m_parameters.Count)
					{
						sb.Append(c);
						continue;
					}
					OZTransactionParameter tp = (OZTransactionParameter)m_parameters[p++];
					string name = vendorInfo == null ? "?" : vendorInfo.GenerateParameterName(ref index);
					sb.Append(name);
					IDbDataParameter param = cmd.CreateParameter();
					if (vendorInfo != null && vendorInfo.ParameterStyle == ParameterStyle.Named)
					{
						param.ParameterName = name;
					}
					object value = getMember(row, tp.Name);
					param.Value = convert(value == null ? tp.Value : value, tp.Type);
					cmd.Parameters.Add(param);
				}
				cmd.CommandText = m_dbStore.ConvertToDBMSEncoding(sb.ToString());
				m_rollBack = true;
				return cmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				string msg = "Failed to execute transaction set; " + e.Message;
				log.Error(Name, msg, e);
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.OZTRANSACTION_EXEC_ERROR, Name, msg, e);
			}
			finally
			{
				OZData.Finalize(ref cmd);
			}
		}

		/// <summary>
		/// Script and JSON values arrive as text; the parameter's type gives the value its
		/// column type. Null stays DBNull.
		/// </summary>
		private static object convert(object value, DataType type)
		{
			if (value == null || value is DBNull)
			{
				return DBNull.Value;
			}
			string text = value as string;
			if (text == null)
			{
				return value;
			}
			System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;
			switch (type)
			{
				case DataType.TINYINT:
				case DataType.SMALLINT:
					return Convert.ToInt16(text, invariant);
				case DataType.INTEGER:
					return Convert.ToInt32(text, invariant);
				case DataType.BIGINT:
					return Convert.ToInt64(text, invariant);
				case DataType.REAL:
					return Convert.ToSingle(text, invariant);
				case DataType.FLOAT:
				case DataType.DOUBLE:
					return Convert.ToDouble(text, invariant);
				case DataType.NUMERIC:
				case DataType.DECIMAL:
					return Convert.ToDecimal(text, invariant);
				case DataType.BIT:
					return "1".Equals(text) || OZString.ParseBool(text, false);
				case DataType.DATE:
				case DataType.TIME:
				case DataType.TIMESTAMP:
					return OZData.ParseDate(text);
				default:
					return text;
			}
		}
	}
}
