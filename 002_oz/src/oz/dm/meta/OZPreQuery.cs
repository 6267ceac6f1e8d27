/*
 * Holds one SQL statement that an OZRDBStore runs before or after its main query; the constructor
 * flag decides which. The query text arrives in pieces through AddString and is fixed by
 * CompleteText, or it is set through Query. The SCRIPT attribute decides whether Init compiles
 * that text as a script. Assigning Parent registers the object with its store. The store then
 * supplies the data module, the command timeout and the error policy that Execute uses.
 */
using System;
using System.Data;
using System.Text;
using oz.dm.meta.param;
using oz.util;
using oz.framework;
using oz.framework.errorcode;
using oz.framework.policy;
using ComponentClassID = oz.dm.meta.OZClassID;
using ITypedText = oz.dm.meta.ICDATAHoldable;
using OZErrorMessage = zikZ;

namespace oz.dm.meta
{
	/// <summary>
	/// Pre-Query 혹은 Post-Query 객체
	/// </summary>
	internal sealed class OZPreQuery : OZComponent, ITypedText
	{
		private const string c_preQueryName = "Pre-Query";
		private const string c_postQueryName = "Post-Query";

		private string m_query;
		private OZRDBStore m_store;
		private IDbCommand m_cmd;

		private bool m_useScript;
		private oz.dm.meta.script.ODIScript m_sqlScript;

		private StringBuilder m_queryBuilder = new StringBuilder(1024);
		
		/// <summary>
		/// Decides both the name the object reports and whether the Parent setter adds it to the
		/// store's pre-query list or its post-query list.
		/// </summary>
		private bool m_isPreQuery;
		private string m_preOrPostQueryName;
		
		public OZPreQuery(bool isPreQuery)
		{
			this.m_isPreQuery = isPreQuery;
			this.m_preOrPostQueryName = (isPreQuery)? c_preQueryName: c_postQueryName;
		}
		
		/// <summary>
		/// Must run after Attribute and the query text are set and before Execute. Execute
		/// evaluates m_sqlScript without building it, so skipping Init leaves script mode with
		/// nothing to evaluate.
		/// </summary>
		public void Init()
		{
			if (m_useScript)
			{
				// [OZPreQuery에서 호출] ScriptableHiddenVariable interpretation
				try
				{
					m_sqlScript = new oz.dm.meta.script.ODIScript(this.DataModule, null, "ScriptedQuery", m_query);
					m_sqlScript.Compile();
					m_sqlScript.Interpret();
				}
				catch(Exception ex)
				{
					string errMsg = "[Script : " + this.m_query + "] Error in compiling this script.";
					log.Error(OZErrorMessage.CreateMessage(OZErrorCode.MDUL_DM_GENERAL_SCRIPT_COMPLIE, this.DataModule.ODIFileName, this.Name, errMsg), ex); 
					throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_GENERAL_SCRIPT_COMPLIE, this.Name, errMsg , ex);
				}
			}
		}
		
		public override string Name
		{
			get { return this.m_preOrPostQueryName; }
		}
		
		public void Execute(IDbConnection connection)
		{
			string message = string.Empty;
			try
			{
				// A new command is created on each call on the caller's connection, using the
				// store's query timeout.
				this.m_cmd = OZData.CreateCommand(connection, this.m_store.QueryTimeout);
				
				if (this.m_useScript)
				{
					message = this.m_sqlScript.Evaluate();
				}
				else
				{
					// In plain mode, parameter references in the stored text are resolved against
					// the store's data module to produce the final SQL.
					ParameterHandler hi = new ParameterHandler(this.Name);
					hi.Setup(this.m_store.DataModule, this.m_query);
					message = hi.GetParsedString();
				}

				log.Info(DataModule.ODIFileName + ", " + this.Name, "Query to run : " + message);

				this.m_cmd.CommandText = message;
				this.m_cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				string errMsg = "[SQL : " + message + "] Failed to execute this query";
				log.Error(OZErrorMessage.CreateMessage(DataModule.ODIFileName, this.Name, errMsg), ex);
				// The error is rethrown when the data module runs in QD execution mode or when the
				// store does not ignore query errors. Otherwise it is only logged and the caller
				// carries on as if the statement succeeded.
				if (this.DataModule.IsQDExecute || !this.m_store.IgnoreQueryError) 
                    throw SecureLevelFactory.GetOZBindException(Name, errMsg, ex);
			}
		}
		
		// Script Evaluation에 사용되므로 Hidden하지 않아야 함
		internal override OZDataModule DataModule
		{
			// Resolved through the store, so Parent must be assigned before Init, Execute or
			// logging touch this property.
			get { return this.m_store.DataModule; }
		}
		#region ITypedText Members
		/// <summary>
		/// Setup query text.
		/// </summary>
		/// <param name="str"></param>
		public void AddString(string str)
		{
			this.m_queryBuilder.Append(str);
		}

		/// <summary>
		/// Complete creating query text from datafile.
		/// </summary>
		public void CompleteText()
		{
			// Takes a snapshot of everything appended so far; later AddString calls change the
			// builder but not m_query until this runs again.
			this.m_query = this.m_queryBuilder.ToString();
		}

		/// <summary>
		/// Get query.
		/// </summary>
		/// <returns></returns>
		public string GetText()
		{
			// Reads the builder, not m_query, so text assigned through Query does not show up
			// here.
			return this.m_queryBuilder.ToString();
		}

		/// <summary>
		/// Set query directly
		/// </summary>
		public string Query
		{
			set
			{
				this.m_query = value;
			}
		}
		#endregion
		internal override OZComponent Parent
		{
			get { return this.m_store; }
			set
			{
				// A parent that is not an OZRDBStore becomes null here before the registration
				// call.
				this.m_store = (value as OZRDBStore);
				if (this.m_isPreQuery)
					this.m_store.AddPreQuery(this);
				else
					this.m_store.AddPostQuery(this);
			}
		}
		
		public override string ToString()
		{
			return string.Format("<{0}> [Query:{1}]", this.m_preOrPostQueryName, this.m_query);
		}

		internal override oz.util.OZAttributeList Attribute
		{
			set
			{
				base.Attribute = value;
				this.m_useScript = OZString.ParseBool(value["SCRIPT"]);
			}
		}
		
		internal override ComponentClassID ClassID
		{
			get { return ComponentClassID.PreQuery; }
		}
	}
}
