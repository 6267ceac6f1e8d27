/*
 * Holds a database query log event and exposes it read-only through IRDBLogTarget and
 * IDMLogTarget. The internal constructor reads every value from another IRDBLogTarget once and
 * passes the IP address, user, request, context and processor ID to the base class. Later changes
 * to the source are not reflected in the scalar fields. The PreparedQueryValues list and the
 * Parameters dictionary are kept as the references the source returned.
 */
using System.Collections;

namespace oz.udl
{
	/// <summary>
	/// 			            Define RDBLogTarget for extend.<br /> 
	/// 			            RDBLogTarget interface 을 상속받아 확장 가능하도록 OZRDBLogTarget 를 정의하다.
	/// </summary>
	public class OZRDBLogTarget : OZUserDefinedLogTarget, IRDBLogTarget, IDMLogTarget
	{
		private string _alias;
		private string _query;
		private string _queryState;
		private string _odiName;
		private string _setName;
		private string _storeName;
		private string _processorid;
		private long _exeTime;
		private bool _isPrepared = false;
		private IList _preparedValues;
		private QueryType _type;
		private IDictionary _params;

		/// <summary>
		/// ProcessorID goes to the base constructor and is also stored here, because the
		/// ProcessorID property below hides the base one.
		/// </summary>
		internal OZRDBLogTarget(IRDBLogTarget target):
			base (target.IPAddress, target.UserID, target.HttpRequest, target.HttpContext,target.ProcessorID)
		{
			this._alias = target.Alias;
			this._query = target.Query;
			this._queryState = target.QueryState;
			this._exeTime = target.QueryExecutionTime;
			this._isPrepared = target.IsPrepared;
			this._preparedValues = target.PreparedQueryValues;
			this._type = target.QueryType;
			this._odiName = target.ODIName;
			this._setName = target.DataSetName;
			this._storeName = target.DataStoreName;
			this._params = target.Parameters;
			this._processorid = target.ProcessorID;
		}

		// implemented
		public string Alias
		{
			get
			{
				return _alias;
			}
		}

		// implemented
		public string Query
		{
			get
			{
				return _query;
			}
		}

		// implemented
		public string QueryState
		{
			get
			{
				return _queryState;
			}
		}

		// implemented
		public long QueryExecutionTime
		{
			get
			{
				return _exeTime;
			}
		}

		// implemented
		public bool IsPrepared
		{
			get
			{
				return _isPrepared;
			}
		}

		// implemented
		public IList PreparedQueryValues
		{
			get
			{
				return _preparedValues;
			}
		}

		// implemented
		public QueryType QueryType
		{
			get
			{
				return _type;
			}
		}

		// implemented
		public string ODIName
		{
			get
			{
				return _odiName;
			}
		}

		// implemented
		public string DataSetName
		{
			get
			{
				return _setName;
			}
		}

		// implemented
		public string DataStoreName
		{
			get
			{
				return _storeName;
			}
		}

		// implemented
		public IDictionary Parameters
		{
			get
			{
				return _params;
			}
		}

		// implemented
		public new string ProcessorID
		{
			get
			{
				return _processorid;
			}
		}
	}
}
