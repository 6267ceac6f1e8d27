using System;
using System.Collections;
using System.Data;
using System.Text;

using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.policy;
using oz.util;

namespace oz.dm.meta.param
{
	/// <summary>
	/// Resolves parameter references in a text of a data module. A reference is written
	/// "#set.field#": the field of that data set (the parameter set "OZParam" gives the report
	/// parameters). GetParsedString puts the values into the text; SetupPreparedQuery turns each
	/// reference into a command parameter instead, and SetPreparedValue fills them.
	/// </summary>
	internal sealed class ParameterHandler
	{
		private static readonly OZLog log = OZLogManager.GetLogger("DataModule");

		private readonly string m_name;
		private zrcZ[] m_tokens = new zrcZ[0];
		private object[] m_values = new object[0];
		private string m_source = string.Empty;

		/// <param name="name">Name of the component the text belongs to (for messages).</param>
		internal ParameterHandler(string name)
		{
			m_name = name;
		}

		/// <summary>
		/// Parses the text and resolves every reference against the module.
		/// </summary>
		internal void Setup(OZDataModule dm, string text)
		{
			m_source = text == null ? string.Empty : text;
			try
			{
				m_tokens = new ParameterParser().parse(m_source);
			}
			catch (ParameterParseException e)
			{
				// Text that is not a valid reference list (a lone '#', for example) is used as is.
				if (log.IsDebugEnabled)
				{
					log.Debug(m_name, "Text is used without parameters; " + e.Message);
				}
				m_tokens = new zrcZ[] { new zrcZ(m_source) };
			}

			ArrayList values = new ArrayList();
			foreach (zrcZ token in m_tokens)
			{
				if (token.IsFunction)
				{
					values.Add(resolve(dm, token.FunctionName, token.Argument));
				}
			}
			m_values = values.ToArray();
		}

		/// <summary>Resolved values, one per reference, in text order.</summary>
		internal object[] Values
		{
			get { return m_values; }
		}

		/// <summary>
		/// The text with every reference replaced by its value (null becomes empty).
		/// </summary>
		internal string GetParsedString()
		{
			StringBuilder sb = new StringBuilder(m_source.Length);
			int v = 0;
			foreach (zrcZ token in m_tokens)
			{
				if (token.IsFunction)
				{
					object value = m_values[v++];
					sb.Append(value == null ? string.Empty : Convert.ToString(value));
				}
				else
				{
					sb.Append(token.Value);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Sets the command text with one vendor parameter per reference and adds the parameters.
		/// </summary>
		internal void SetupPreparedQuery(IDbCommand cmd, VendorInfo vendorInfo)
		{
			StringBuilder sb = new StringBuilder(m_source.Length);
			cmd.Parameters.Clear();
			int index = 0;
			foreach (zrcZ token in m_tokens)
			{
				if (token.IsFunction)
				{
					string name = vendorInfo == null ? "@p" + index : vendorInfo.MakeParameterName("p" + index);
					sb.Append(name);
					IDbDataParameter p = cmd.CreateParameter();
					if (vendorInfo == null || vendorInfo.ParameterStyle == ParameterStyle.Named)
					{
						p.ParameterName = name;
					}
					cmd.Parameters.Add(p);
					index++;
				}
				else
				{
					sb.Append(token.Value);
				}
			}
			cmd.CommandText = sb.ToString();
		}

		/// <summary>
		/// Fills the command parameters; null values takes the values resolved at Setup.
		/// </summary>
		internal void SetPreparedValue(IDbCommand cmd, object[] values)
		{
			if (values == null)
			{
				values = m_values;
			}
			IList parameters = cmd.Parameters;
			for (int i = 0; i < parameters.Count && i < values.Length; i++)
			{
				((IDbDataParameter)parameters[i]).Value = values[i] == null ? DBNull.Value : values[i];
			}
		}

		private object resolve(OZDataModule dm, string setName, string fieldName)
		{
			if (dm == null)
			{
				return null;
			}

			OZDataSet set = dm.GetDataSet(setName);
			if (set == null && dm.ParameterSet != null && setName == dm.ParameterSet.Name)
			{
				set = dm.ParameterSet;
			}

			OZField field = set == null ? null : set.GetField(fieldName);
			if (field != null)
			{
				// A session field reads the HTTP session of the request, when there is one.
				OZSessionDataField sessionField = field as OZSessionDataField;
				return sessionField != null ? sessionField.GetString() : field.Value;
			}

			if (set == dm.ParameterSet || setName == OZParameterSet.DEFAULT_NAME)
			{
				if (dm.Parameters != null && dm.Parameters.Contains(fieldName))
				{
					return dm.Parameters[fieldName];
				}
			}

			string msg = "Cannot resolve the parameter; " + setName + "." + fieldName;
			log.Error(m_name, msg);
			throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_NO_PARAM_VALUE, m_name, msg);
		}
	}
}
