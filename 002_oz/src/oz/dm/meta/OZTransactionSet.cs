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
		/// number of rows changed.
		/// </summary>
		[JScriptMethod("Execute")]
		public object GetJson(object json)
		{
			IDictionary values = json as IDictionary;
			OZConnection connection = m_dbStore.GetConnection();
			if (connection.Transaction == null)
			{
				connection.Transaction = connection.Connection.BeginTransaction();
			}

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
					object value = values != null && values.Contains(tp.Name) ? values[tp.Name] : tp.Value;
					param.Value = value == null ? DBNull.Value : value;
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
	}
}
