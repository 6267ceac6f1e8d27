/*
 * Runs a query through the store's session and returns the result as an IDataReader, and also
 * supplies the query details that the UDL manager traces. The Attribute setter fixes the execution
 * type and, for Query, the subtype. The filter class's Parent setter and Add attach the filter
 * tree and the sort options beforehand. GetDataReader takes one of three paths: raw SQL, a named
 * chart definition, or a query built on an entity definition with filters, fields and sorting. It
 * then executes with the MaxRow limit. startQuery and endQuery bracket the run, and endQuery turns
 * _queryExecuteTime from a start stamp into a duration.
 */
using System;
using System.Collections;

using valnolin.dm.data;
using valnolin.dm.file;
using valnolin.dm.meta;
using oz.dm.meta;
using valnolin.framework.actmgr;
using oz.framework.db;
using valnolin.framework.env;
using valnolin.framework.util;
using valnolin.framework.errorcode;
using oz.framework.errorcode;
using valnolin.framework.policy;
using oz.framework.policy;
using valnolin.framework.exception;
using valnolin.framework.log;
using oz.framework.log;
using valnolin.udl;
using oz.udl;
using valnolin.util;
using oz.util;
using System.Data;

using System.Web;
using valnolin.framework.util.file;
using OZUDLManager = UDLConfig;
using OZUDLFactory = zWjZ;

namespace oz.dm.meta.cq
{
	public class OZClearQuestDataSet : OZDataReaderDataSet, IClearQuestLogTarget
	{
		#region Constructor & Internal Method

		public OZClearQuestDataSet() : base()
		{
			_udlMngr = OZUDLFactory.UDLManager;
		}

		protected override string[] getColumnNames(DataTable schemaTable) 
		{
			return OZData.ExtractColumnNames(schemaTable);
		}

		/// <summary>
		/// The collection is created on first use; the order in which options are added becomes
		/// their sort priority.
		/// </summary>
		internal void Add(OZClearQuestSortOption sortOption)
		{
			if (_sortOptions == null)
			{
				_sortOptions = new OZClearQuestSortOptionCollection();
			}
			_sortOptions.Add(sortOption);
		}
        
		/// <summary>
		/// A root without children adds no filter. Entity queries get a new operator node; chart
		/// definitions get their top node replaced through CreateTopNode.
		/// </summary>
		private void applyFilter(IClearQuestQueryDef query, bool isDynamic)
		{   
			if (_filter == null || !_filter.HasChild)
				return;
			
			IClearQuestQueryFilter topNode = 
				isDynamic ? query.BuildFilterOperator(_filter.Operation) : query.CreateTopNode(_filter.Operation);
			foreach (OZClearQuestFilter filterOrCondition in _filter.Children)
			{
				this.applyFilter(topNode, filterOrCondition);
			}
		}

		/// <summary>
		/// A field node adds one condition with its name, operator and substituted values. A
		/// condition node with children nests a new operator node, and one without children adds
		/// nothing.
		/// </summary>
		private void applyFilter(IClearQuestQueryFilter filterNode, OZClearQuestFilter filter)
		{
			if (filter.IsField)
			{
				filterNode.BuildFilter(filter.Name, filter.Operation, filter.Values);
			}
			else if (filter.HasChild)
			{
				IClearQuestQueryFilter childNode = filterNode.BuildFilterOperator(
					filter.Operation);
			
				foreach (OZClearQuestFilter child in filter.Children)
				{	
					this.applyFilter(childNode, child);
				}
			}
		}

		#endregion

		#region OZDataReaderDataSet Implementation
		public override System.Data.IDataReader GetDataReader()
		{
            OZClearQuestStore cqStore = (OZClearQuestStore)this.DataStore;
            IClearQuestSession cqSession = cqStore.Session;

            // Called before the try so that the timing covers the whole call.
            this.startQuery();

			// Set only once a path has resolved its query, so a failure before that point traces
			// an empty string.
			string queryString = string.Empty;
			try
			{
				IClearQuestResultSet resultSet = null;

				if (log.IsDebugEnabled )
				{
					log.Debug(this.DataModule.ODIFileName + ", " + this.Name,
						"Query type : " +this._executionType);
				}

				if (ExecutionType.SQL == this._executionType)
				{
					string query= this.GetExecutableQuery();

					if ( log.IsDebugEnabled )
					{
						log.Debug(this.DataModule.ODIFileName + ", " + this.Name + this.ExecuteTime,
							"Success to execute ClearQuest SQL.");
					}
					resultSet = cqSession.BuildSQLQuery(query);
					queryString = query;
				}
				else if (
					ExecutionType.Query == this._executionType && 
					oz.dm.meta.cq.QuerySubType.Chart == this._querySubType)
				{
					// On the chart path the query name is looked up as a chart definition and the
					// filter is applied to its top node.
					string queryName = this.GetExecutableQuery();
					IClearQuestWorkspace workspace = (IClearQuestWorkspace) cqSession.GetWorkSpace();
					IClearQuestQueryDef chartDef = workspace.GetChartDef(queryName);
				
					if ( log.IsDebugEnabled )
					{
						log.Debug(this.DataModule.ODIFileName + ", " + this.Name + this.ExecuteTime,
							"Success to execute ClearQuest SQL.");
					}
	
					this.applyFilter(chartDef, false);
					resultSet = cqSession.BuildResultSet(chartDef);
					queryString = queryName;
				}
				else
				{
					string entityDefName = null;

					if (
						ExecutionType.Query == this._executionType && 
						oz.dm.meta.cq.QuerySubType.RecordID == this._querySubType)
					{
						// On the record-id path the entity name comes from the primary entity of a
						// saved query.
						string queryName = this.GetExecutableQuery();
						IClearQuestWorkspace workspace = (IClearQuestWorkspace) cqSession.GetWorkSpace();
						if ( log.IsDebugEnabled )
						{
							log.Debug(this.DataModule.ODIFileName + ", " + this.Name,
								"Retrieving record information of " + queryName);
						}
						entityDefName = workspace.GetQueryDef(queryName).GetPrimaryEntityDefName();
						queryString = queryName;
					}
					else
					{
						entityDefName = this.GetExecutableQuery();
						queryString = entityDefName;
					}
						
					if (OZString.IsNullOrEmpty(entityDefName))
						throw SecureLevelFactory.GetOZBindException(
							OZErrorCode.MDUL_DM_GENERAL,
							this.Name,
							"Cannot resolve referencing entity name. ");

					if ( log.IsDebugEnabled )
					{
						log.Debug(this.DataModule.ODIFileName + ", " + this.Name + this.ExecuteTime,
							"Constructing result of " + entityDefName);
					}
					IClearQuestQueryDef queryDef = cqSession.BuildQuery(entityDefName);
				
					this.applyFilter(queryDef, true);
					// Each data field becomes a result column, in field order.
					foreach (OZField field in this._dataFields)
					{
						queryDef.BuildField(field.Name);
					}

					if (this._sortOptions != null)
					{
						IClearQuestQueryFieldDefs queryFieldDefs = queryDef.QueryFieldDefs;
						int sortOrder = 0;
						// A sort field that is not already a column is added and fetched at
						// position Count + 1, then hidden. Example: with three columns, a sort on
						// a fourth name is built and read back at position 4.
						int lastIndex = queryFieldDefs.Count;
						
						foreach (OZClearQuestSortOption sortOption in this._sortOptions)
						{
							object name = sortOption.Name;
							IClearQuestQueryFieldDef queryFieldDef = queryFieldDefs.item(ref name);
						
							if (queryFieldDef == null)
							{
								queryDef.BuildField((string) name);
								queryFieldDef = queryDef.GetFieldByPosition((short) (++lastIndex));
								// new field was generated. So, hide column.
								queryFieldDef.IsShown = false;
							}
						
							// The first sort option gets order 0, the next 1, and so on.
							queryFieldDef.SortOrder = sortOrder++;
							queryFieldDef.SortType = (int) sortOption.Option;
						}
					}

					resultSet = cqSession.BuildResultSet(queryDef);

					if ( log.IsDebugEnabled )
					{
						log.Debug(this.DataModule.ODIFileName + ", " + this.Name + this.ExecuteTime,
							"Success to execute ClearQuest SQL.");
					}
				}

                resultSet.MaxRowsInMemory = MaxRow;
                resultSet.Execute();
				// The adapter keeps the session and result set and maps rows to the data set's
				// fields.
				OZDataReaderAdapter adapter = new OZDataReaderAdapter(cqSession, resultSet, this.DataFields);
				return adapter;
			}
			catch (Exception e)
			{
				string msg = "Failed to create result set; " + e.Message;
				log.Error(msg, e);
				if (this._udlMngr.IsUDLLoggerActivated)
				{
					// Recorded only when tracing is on; QueryState then reports "false:" followed
					// by the message.
					this._queryState = "false:" + e.Message;
				}
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_RDB_EXECUTE_QUERY, 
					this.Name, msg, e);
			}
			finally
			{
				// Runs on success and failure, but only while tracing is on; otherwise
				// _queryExecuteTime keeps its start stamp.
				if (this._udlMngr.IsUDLLoggerActivated)
				{
					this.endQuery(this._executionType.ToString(), this._querySubType.ToString(), queryString);
				}
			}
		}

		public override void ReleaseDataReader(ref System.Data.IDataReader reader)
		{
		}
		#endregion

		#region OZComponent Implementation

		internal override OZAttributeList Attribute
		{
			set 
			{
				base.Attribute = value;

				// TYPE is parsed case-insensitively; Enum.Parse throws on an unknown name. SUBTYPE
				// is read only for Query.
				this._executionType = (ExecutionType) Enum.Parse(
					typeof(ExecutionType), value["TYPE"], true);
				if (ExecutionType.Query == this._executionType)
				{
					this._querySubType = (QuerySubType) Enum.Parse(
						typeof (QuerySubType), value["SUBTYPE"], true);
				}
			}
		}

		internal override OZClassID ClassID
		{
			get
			{
				return OZClassID.ClearQuestDataSet;
			}
		}
		#endregion
		
		#region Private Method

		/// <summary>
		/// Milliseconds since startQuery; it is meaningful only before endQuery turns the field
		/// into a duration.
		/// </summary>
		private string ExecuteTime
		{
			get { 
				return ", " + 
					(int)(DateTime.Now - DateTime.FromFileTime(
						_queryExecuteTime)).TotalMilliseconds + "msec"; }
		}

		private void startQuery()
		{
			_queryState = null;
			_queryExecuteTime = DateTime.Now.ToFileTime();
		}

		private void endQuery(string executeType, string querySubType, string query)
		{
			_executeType = executeType;
			_querySubTypeStr = querySubType;
			_query = query;
			// The duration is in FileTime units of 100 nanoseconds.
			_queryExecuteTime = DateTime.Now.ToFileTime() - _queryExecuteTime;
			
			this._udlMngr.TraceUDLUsage(this);
		}

		#endregion

		#region Implement IClearQuestLogTarget

		public string ExecuteType
		{
			get { return _executeType; }
		}

		public string QuerySubType
		{
			get { return _querySubTypeStr; }
		}

		public string Query
		{
			get { return _query; }
		}

		/// <summary>
		/// Reports "True", from bool.ToString, when no failure has been recorded since startQuery.
		/// </summary>
		public string QueryState
		{
			get 
			{ 
				if (_queryState != null)
				{
					return _queryState;
				}
				else 
				{
					return (true).ToString();
				}
			}
		}

		public long QueryExecuteTime
		{
			get { return _queryExecuteTime; }
		}

		public string ODIName 
		{
			get { return this.DataModule.ODIFileName; }
		}

		public string DataSetName 
		{
			get { return ""; }
		}

		public string DataStoreName 
		{
			get { return this.DataStore.Name; }
		}

		public IDictionary Parameters 
		{
			get { return this.DataModule.ParameterSet.ToHashtable(); }
		}

		public string IPAddress 
		{
			get { return this.DataModule.IPAddress; }
		}

		public HttpRequest HttpRequest 
		{
			get 
			{
				if (DataModule.CurrentHttpContext != null) 
				{
					return DataModule.CurrentHttpContext.Request;
				}
				else 
				{
					return null;
				}
			}
		}

		public HttpContext HttpContext 
		{
			get { return this.DataModule.CurrentHttpContext; }
		}

		public string UserID
		{
			get { return this.DataModule.UserID; }
		}

		public string ProcessorID 
		{
			get { return this.DataModule.ProcessorID; }
		}

		#endregion

		#region Variable

		private ExecutionType _executionType;
		private OZClearQuestSortOptionCollection _sortOptions;
		private OZClearQuestFilter _filter;
		private QuerySubType _querySubType;
		private OZUDLManager _udlMngr;

		private string _executeType;
		private string _querySubTypeStr;
		private string _query;
		private string _queryState;
		private long _queryExecuteTime;

		internal OZClearQuestFilter Filter {
			set { this._filter = value; }
		}

		#endregion
	}

	/// <summary>
	/// The indexers cast the stored components back to sort options.
	/// </summary>
	internal sealed class OZClearQuestSortOptionCollection : OZComponentCollection
	{
		internal new OZClearQuestSortOption this[int index]
		{
			get
			{
				return (OZClearQuestSortOption) this._components[index];
			}
		}

		internal new OZClearQuestSortOption this[string name]
		{
			get
			{
				return (OZClearQuestSortOption) this._components[name];
			}
		}

        internal void Add(OZClearQuestSortOption sortOption)
        {
            this.add(sortOption);
        }
    }
}
