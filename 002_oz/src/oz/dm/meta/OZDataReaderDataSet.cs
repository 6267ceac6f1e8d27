using System;
using System.Collections;
using System.Data;
using System.Text;

using oz.dm.meta.param;
using oz.framework.db;
using oz.util;

namespace oz.dm.meta
{
	/// <summary>
	/// Data set whose rows come from a query run against its store (RDB, SAP, UDS, ClearQuest).
	/// The query is the element text; "#set.field#" references in it are resolved per bind.
	/// INSERT_ROW_QUERY, UPDATE_ROW_QUERY and DELETE_ROW_QUERY give the data action commands.
	/// </summary>
	public abstract class OZDataReaderDataSet : OZDataSet, ICDATAHoldable
	{
		/// <summary>The query text as written in the ODI.</summary>
		protected string m_query = string.Empty;

		/// <summary>Parser of the query for prepared execution.</summary>
		internal ParameterHandler m_parser;

		/// <summary>Values of a prepared query; null takes those the parser resolved.</summary>
		protected object[] inValues;

		/// <summary>Debug text of the last data action.</summary>
		protected StringBuilder m_builder = new StringBuilder();

		private StringBuilder m_text = new StringBuilder();
		private bool m_useScript;
		private IDbCommand m_insertCommand;
		private IDbCommand m_updateCommand;
		private IDbCommand m_deleteCommand;

		protected OZDataReaderDataSet() : base()
		{
		}

		internal override OZAttributeList Attribute
		{
			get { return base.Attribute; }
			set
			{
				base.Attribute = value;
				m_useScript = OZString.ParseBool(value["USESCRIPT"], false);
				string query = value["QUERYSTRING"];
				if (!OZString.IsNullOrEmpty(query) && OZString.IsNullOrEmpty(m_query))
				{
					m_query = query;
				}
			}
		}

		#region query text

		public void AddString(string str)
		{
			m_text.Append(str);
		}

		public void CompleteText()
		{
			string text = m_text.ToString().Trim();
			if (text.Length > 0)
			{
				m_query = text;
			}
		}

		public string GetText()
		{
			return m_text.ToString();
		}

		/// <summary>The query as written, before parameters are resolved.</summary>
		[oz.script.js.JScriptProperty("Query")]
		public string QueryString
		{
			get { return m_query; }
			set { m_query = value == null ? string.Empty : value; }
		}

		/// <summary>
		/// True when the query is changed by scripts at run time, so a prepared query has to be
		/// parsed again before each execution.
		/// </summary>
		public bool UseScript
		{
			get { return m_useScript; }
			set { m_useScript = value; }
		}

		/// <summary>The query with its parameter references replaced by values.</summary>
		public string GetExecutableQuery()
		{
			return GetExecutableQuery(false);
		}

		/// <summary>
		/// With forPrepare the references are kept, for a parser that makes command parameters
		/// of them; otherwise they are replaced by their values.
		/// </summary>
		public string GetExecutableQuery(bool forPrepare)
		{
			if (forPrepare)
			{
				return m_query;
			}
			ParameterHandler handler = new ParameterHandler(Name);
			handler.Setup(DataModule, m_query);
			return handler.GetParsedString();
		}

		/// <summary>
		/// Parses the query once per bind so a prepared execution finds its parameters.
		/// </summary>
		public override void Init()
		{
			base.Init();
			m_parser = new ParameterHandler(Name);
			m_parser.Setup(DataModule, m_query);
		}

		#endregion

		/// <summary>The query text (script property Text).</summary>
		public string Text
		{
			get { return m_query; }
			set { QueryString = value; }
		}

		public string InsertQuery
		{
			get { return Attribute["INSERT_ROW_QUERY"]; }
			set { Attribute["INSERT_ROW_QUERY"] = value; m_insertCommand = null; }
		}

		public string UpdateQuery
		{
			get { return Attribute["UPDATE_ROW_QUERY"]; }
			set { Attribute["UPDATE_ROW_QUERY"] = value; m_updateCommand = null; }
		}

		public string DeleteQuery
		{
			get { return Attribute["DELETE_ROW_QUERY"]; }
			set { Attribute["DELETE_ROW_QUERY"] = value; m_deleteCommand = null; }
		}

		/// <summary>Data actions run as prepared commands (true) or as resolved text.</summary>
		public bool UsePreparedDataAction
		{
			get { return OZString.ParseBool(Attribute["PREPAREDDATAACTION"], true); }
			set { Attribute["PREPAREDDATAACTION"] = value.ToString(); }
		}

		/// <summary>Insert, update and delete queries are OZ scripts.</summary>
		public bool UseIScript
		{
			get { return OZString.ParseBool(Attribute["USEISCRIPT"], false); }
			set { Attribute["USEISCRIPT"] = value.ToString(); }
		}

		public bool UseUScript
		{
			get { return OZString.ParseBool(Attribute["USEUSCRIPT"], false); }
			set { Attribute["USEUSCRIPT"] = value.ToString(); }
		}

		public bool UseDScript
		{
			get { return OZString.ParseBool(Attribute["USEDSCRIPT"], false); }
			set { Attribute["USEDSCRIPT"] = value.ToString(); }
		}

		/// <summary>Client data is flushed before (start) or after (end) binding.</summary>
		public bool FlushOnStart
		{
			get { return OZString.ParseBool(Attribute["FLUSHONSTART"], false); }
			set { Attribute["FLUSHONSTART"] = value.ToString(); }
		}

		public bool FlushOnEnd
		{
			get { return OZString.ParseBool(Attribute["FLUSHONEND"], false); }
			set { Attribute["FLUSHONEND"] = value.ToString(); }
		}

		public string[] DataFieldNames
		{
			get { return _dataFields.Names; }
		}

		/// <summary>Column names of a result's schema table.</summary>
		protected abstract string[] getColumnNames(DataTable schemaTable);

		#region data action commands

		internal IDbCommand InsertCommand
		{
			get
			{
				if (m_insertCommand == null)
				{
					m_insertCommand = makeCommand("INSERT_ROW_QUERY");
				}
				return m_insertCommand;
			}
		}

		internal IDbCommand UpdateCommand
		{
			get
			{
				if (m_updateCommand == null)
				{
					m_updateCommand = makeCommand("UPDATE_ROW_QUERY");
				}
				return m_updateCommand;
			}
		}

		internal IDbCommand DeleteCommand
		{
			get
			{
				if (m_deleteCommand == null)
				{
					m_deleteCommand = makeCommand("DELETE_ROW_QUERY");
				}
				return m_deleteCommand;
			}
		}

		/// <summary>
		/// Command on the store's data action connection; each '?' of the query becomes one
		/// parameter, filled by position.
		/// </summary>
		private IDbCommand makeCommand(string key)
		{
			string query = Attribute == null ? null : Attribute[key];
			if (OZString.IsNullOrEmpty(query))
			{
				throw new InvalidOperationException("[" + Name + "] No " + key + " is defined.");
			}

			IDbCommand dac = m_dataStore.DACCommand;
			IDbCommand cmd = dac.Connection.CreateCommand();
			cmd.Transaction = dac.Transaction;

			VendorInfo vendorInfo = m_dataStore is OZRDBStore ? ((OZRDBStore)m_dataStore).VendorInfo : null;
			StringBuilder sb = new StringBuilder(query.Length);
			int index = 0;
			foreach (char c in query)
			{
				if (c != '?')
				{
					sb.Append(c);
					continue;
				}
				string name = vendorInfo == null ? "?" : vendorInfo.GenerateParameterName(ref index);
				sb.Append(name);
				IDbDataParameter p = cmd.CreateParameter();
				if (vendorInfo != null && vendorInfo.ParameterStyle == ParameterStyle.Named)
				{
					p.ParameterName = name;
				}
				p.Size = 4000;
				cmd.Parameters.Add(p);
			}
			cmd.CommandText = sb.ToString();
			return cmd;
		}

		#endregion

		public override void Dispose()
		{
			base.Dispose();
			OZData.Finalize(ref m_insertCommand);
			OZData.Finalize(ref m_updateCommand);
			OZData.Finalize(ref m_deleteCommand);
		}
	}
}
