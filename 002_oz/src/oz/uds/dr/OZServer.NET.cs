/*
 * Adapts several data sources to data-reader form and exposes marked members to a JScript engine.
 * PivotingDataReader turns each source row into one output row per field with row index, field
 * name and value. ProcedureDataReader serves either a single row of returned and output-parameter
 * values or the rows of an inner reader. ArrayDataReader reads rows from a jagged or rectangular
 * string array. OZJSWrapper.Initialize fills static per-type caches of attribute-marked members;
 * it must run before any wrapper is built, because construction reads those caches and script
 * calls are then resolved through them. ParameterGenerator picks a cursor-parameter builder from
 * the namespace of the command's runtime type.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.OracleClient;
using ManagedOracleParameterGenerator = oz.dm.meta.OracleManagedParameterGenerator;
using JSWrapperMethodInfo = Chain;
using JSWrapperPropertyInfo = PropertyChain;
using OZScriptArray = OZServer.JScript.ClientQuery;
/// <summary>
/// Emits one output row per source field. With fields A and B and a start index of 0, one source
/// row becomes (0, A, value of A) and (0, B, value of B).
/// </summary>
class PivotingDataReader : oz.framework.db.DataReader
{
	private const string RowIndexColumn = "ROWIDX";
    private IDataReader m_sourceDataReader;
    private string[] m_fieldNames;
	/// <summary>
	/// The order of these names matches the order of the rows that GetSchemaTable produces.
	/// </summary>
	private readonly string[] m_columnNames = new string[] {RowIndexColumn, "COLUMN", "VALUE"};
	/// <summary>
	/// Added to every reported row index. It defaults to 0, so the first source row is reported as
	/// 0 unless StartIndex is set.
	/// </summary>
	private int m_startIndex;
    /// <summary>
    /// Counts the Read calls that returned true. Both the row index and the column index are
    /// derived from it.
    /// </summary>
    private int m_readCount;
    private int m_fieldCount;
    private string m_name = "PivotingDataReader";
	public PivotingDataReader()
	{
	}
	/// <summary>
	/// The names must match fields of the source reader, because VALUE is read from the source by
	/// name. The field count is taken from the array length.
	/// </summary>
	public PivotingDataReader(IDataReader sourceDataReader, string[] sourceFieldNames)
	{
		this.m_sourceDataReader = sourceDataReader;
		this.m_fieldNames = sourceFieldNames;
		this.m_fieldCount = this.m_fieldNames.Length;
	}
	/// <summary>
	/// The source must already be set, because the field names come from its schema.
	/// </summary>
	public PivotingDataReader(IDataReader sourceDataReader)
	{
        this.m_sourceDataReader = sourceDataReader;
        this.InitializeFieldNames();
	}
	public string Name
	{
		get
		{
			return this.m_name;
		}
		set
		{
			this.m_name = value;
		}
	}
	public int StartIndex
	{
		set
		{
			this.m_startIndex = value;
		}
	}
	public IDataReader SourceDataReader
	{
		set
		{
			this.m_sourceDataReader = value;
		}
	}
	/// <summary>
	/// Any failure, including a missing source reader, is rethrown as a bind exception that carries
	/// Name. The field count is updated only when extraction succeeds.
	/// </summary>
	public void InitializeFieldNames()
	{
		try
		{
            this.m_fieldNames = oz.util.OZData.ExtractColumnNames(this.m_sourceDataReader.GetSchemaTable());
		}
		catch (Exception)
		{
            throw oz.framework.policy.SecureLevelFactory.GetOZBindException(this.Name, "Failed to make field information");
		}
		this.m_fieldCount = this.m_fieldNames.Length;
	}
    public IDataReader GetDataReader() {
        return m_sourceDataReader;
    }
	/// <summary>
	/// Advances the source only when m_readCount is a multiple of the field count, which is at the
	/// start of each group. With 3 fields, calls 1, 4 and 7 move the source while calls 2 and 3
	/// reuse the current source row. The method returns false once the source is exhausted at a
	/// group boundary.
	/// </summary>
	public override bool Read()
	{
		// This guard keeps the modulo and division below from dividing by zero. It also trips when
		// no field names were ever set, as with the parameterless constructor.
		if (this.m_fieldCount <= 0)
		{
			throw oz.framework.policy.SecureLevelFactory.GetOZBindException(oz.framework.errorcode.OZErrorCode.MDUL_DM_GENERAL_READ_FROM_RESULTSET, this.Name, "Original data reader has no field");
		}
		if (this.m_readCount % this.m_fieldCount == 0 && !this.m_sourceDataReader.Read())
		{
			return false;
		}
		this.m_readCount++;
		return true;
	}
	/// <summary>
	/// Valid only after Read has returned true. With 3 fields and m_readCount 5, (5 - 1) / 3 = 1,
	/// so the row index is 1 plus the start index.
	/// </summary>
	private int getRowIndex()
	{
		return (this.m_readCount - 1) / this.m_fieldCount + this.m_startIndex;
	}
	/// <summary>
	/// With 3 fields and m_readCount 5, (5 - 1) % 3 = 1, which selects the second field name.
	/// </summary>
	private int getColumnIndex()
	{
		return (this.m_readCount - 1) % this.m_fieldCount;
	}
	/// <summary>
	/// Describes only the three pivot columns, typed int, string and string, whatever the source
	/// types are. VALUE still returns the source's raw object.
	/// </summary>
	public override DataTable GetSchemaTable()
	{
        DataTable schemaTable = new DataTable();
		schemaTable.Columns.Add("ColumnName", typeof(string));
		schemaTable.Columns.Add("DataType", typeof(Type));
		schemaTable.LoadDataRow(new object[] { this.m_columnNames[0], typeof(int) }, true);
		schemaTable.LoadDataRow(new object[] { this.m_columnNames[1], typeof(string) }, true);
		schemaTable.LoadDataRow(new object[] { this.m_columnNames[2], typeof(string) }, true);
        return schemaTable;
	}
	/// <summary>
	/// Does nothing, so the source reader is not closed here and stays open until its owner closes
	/// it.
	/// </summary>
	public override void Close()
	{
	}
	/// <summary>
	/// Names are compared exactly and case-sensitively. A null or unknown name ends in the bind
	/// exception below.
	/// </summary>
	public override object this[string name]
	{
		get
		{
			if (name != null)
			{
				if (name == RowIndexColumn)
				{
					return this.getRowIndex();
				}
				if (name == "COLUMN")
				{
					return this.m_fieldNames[this.getColumnIndex()];
				}
				if (name == "VALUE")
				{
					// Reads the current source row by field name, using the field that the column
					// index selects.
					return ((IDataRecord)this.m_sourceDataReader)[this.m_fieldNames[this.getColumnIndex()]];
				}
			}
			throw oz.framework.policy.SecureLevelFactory.GetOZBindException("There is no column has name '" + name + "'");
		}
	}
	/// <summary>
	/// Only a single result set is exposed.
	/// </summary>
	public override bool NextResult()
	{
		return false;
	}
}
/// <summary>
/// The mode is chosen by TargetName. When it is empty, the reader yields one row whose values come
/// from the returned value and the output parameters of InternalCommand. Otherwise, rows come from
/// the inner reader.
/// </summary>
class ProcedureDataReader : oz.framework.db.DataReader
{
	private IDataReader m_internalDataReader;
	private IDataReader m_currentDataReader;
	private IDbCommand m_internalCommand;
	private Queue m_resolveOrder;
	/// <summary>
	/// Holds names in the order they are asked for. The returned value is handed out once, when its
	/// name is at the head of the queue.
	/// </summary>
	private Queue m_returnOrder;
	private string m_targetName;
	private int m_readCount;
	private object m_returnedValue;
	/// <summary>
	/// Maps a name to its position in the command's Parameters collection.
	/// </summary>
	private IDictionary m_parameterIndexes;
	public ProcedureDataReader()
	{
	}
	/// <summary>
	/// Makes the inner reader current. Read, NextResult and the indexer in target mode use
	/// m_currentDataReader, so in that mode this must be called first or they fail.
	/// </summary>
	public override DataTable GetSchemaTable()
	{
		this.m_currentDataReader = this.m_internalDataReader;
		return this.m_currentDataReader.GetSchemaTable();
	}
	internal IDataReader InternalDataReader
	{
		get
		{
			return this.m_internalDataReader;
		}
		set
		{
			this.m_internalDataReader = value;
		}
	}
	internal IDbCommand InternalCommand
	{
		get
		{
			return this.m_internalCommand;
		}
		set
		{
			this.m_internalCommand = value;
		}
	}
	/// <summary>
	/// Set when the rows come from the returned result set (or cursor) rather than from the
	/// output parameters.
	/// </summary>
	internal string TargetName
	{
		get
		{
			return this.m_targetName;
		}
		set
		{
			this.m_targetName = value;
		}
	}
	internal void SetParameterIndexes(IDictionary indexes)
	{
		this.m_parameterIndexes = indexes;
	}
	internal void SetResolveOrder(Queue order)
	{
		this.m_resolveOrder = order;
	}
	internal void SetReturnOrder(Queue order)
	{
		this.m_returnOrder = order;
	}
	internal void SetReturnedValue(object value)
	{
		this.m_returnedValue = value;
	}
	/// <summary>
	/// Delegates to the current reader, which is set only by GetSchemaTable.
	/// </summary>
	public override bool NextResult()
	{
		return this.m_currentDataReader.NextResult();
	}
	/// <summary>
	/// The counter is incremented before the test. In parameter mode, the first call returns true
	/// and every later call returns false, so exactly one row is produced.
	/// </summary>
	public override bool Read()
	{
		this.m_readCount++;
		if (oz.util.OZString.IsNullOrEmpty(this.m_targetName))
		{
			return this.m_readCount <= 1;
		}
		if (this.m_currentDataReader != null)
		{
			return this.m_currentDataReader.Read();
		}
		throw new DataException("Accessable data is not found. ");
	}
	public override object this[string name]
	{
		get
		{
			if (oz.util.OZString.IsNullOrEmpty(this.m_targetName))
			{
				// Example: with a queue of ["RET"], the first this["RET"] returns the stored value
				// and dequeues it. A second request for "RET" falls through to the parameter
				// lookup, or throws if there is no parameter of that name.
				if (this.m_returnOrder != null && this.m_returnOrder.Count > 0 && name == (string)this.m_returnOrder.Peek())
				{
					this.m_returnOrder.Dequeue();
					return this.m_returnedValue;
				}
				if (this.m_parameterIndexes != null && this.m_parameterIndexes.Contains(name))
				{
					int index = (int)this.m_parameterIndexes[name];
					// Parameters is cast to IList and indexed by the stored position, and the
					// parameter's current Value is returned.
					return ((IDbDataParameter)((IList)this.m_internalCommand.Parameters)[index]).Value;
				}
			}
			else if (this.m_currentDataReader != null)
			{
				// Target mode reads the current row of the inner reader by name.
				return ((IDataRecord)this.m_currentDataReader)[name];
			}
			throw new DataException("Accessable data is not found. ");
		}
	}
}
namespace oz.uds.dr
{
    using oz.util;

    /// <summary>
    /// ArrayDataReader provides wrapper IDataReader instance 
    /// on a 2-dimension array.
    /// ArrayDataReader holds 2-dimension array which can be a[][] or a[,]. 
    /// On ArrayDataReader class, two kind of this[] operators are defined.
    /// </summary>
    public sealed class ArrayDataReader : DefaultDataReader
    {
        private string[] m_fieldNames;
        /// <summary>
        /// May be null when a constructor without types was used.
        /// </summary>
        private Type[] m_fieldTypes;

        // Provides two kinds of 2-dimension array data.
        private string[][] m_jaggedArrayData;
        /// <summary>
        /// Each instance sets only one of the two arrays, and every accessor checks the rectangular
        /// array first.
        /// </summary>
        private string[,] m_rectangularArrayData;

        /// <summary>
        /// A value of -1 means Read has not been called yet. Each Read moves it one row forward.
        /// </summary>
        private int m_rowIndex;
        /// <summary>
        /// Fixed at construction, and used as the upper bound for Read and checkBoundary.
        /// </summary>
        private int m_rowCount;

        // Holds column index of each field name.
        private Hashtable m_fieldIndexes;

        /// <summary>
        /// Constructs a new instance of ArrayDataReader do not provides
        /// data type metainformation.
        /// </summary>
        /// <param name="fieldNames">names of each data column
        /// concurrenced with data array. </param>
        /// <param name="data">data represented by 2-dimension rectangular array. </param>
        public ArrayDataReader(string[] fieldNames, string[,] data)
            : this(fieldNames, null, data)
        {
        }

        /// <summary>
        /// Constructs a new instance of ArrayDataReader which 
        /// provides data type metainformation.
        /// </summary>
        /// <param name="fieldNames">names of each data column
        /// concurrenced with data array. </param>
        /// <param name="types">data types of corresponding 
        /// data array columns.</param>
        /// <param name="data">data represented by 2-dimension rectangular array. </param>
        public ArrayDataReader(string[] fieldNames, Type[] types, string[,] data)
        {
            // fieldNames must not be null, because constructMetaData reads its Length.
            constructMetaData(fieldNames, types);
            m_rectangularArrayData = data;
            m_rowIndex = -1;
            // A null array gives zero rows, so the first Read returns false.
            m_rowCount = data == null ? 0 : data.GetLength(0);
        }

        /// <summary>
        /// Constructs a new instance of ArrayDataReader do not provides
        /// data type metainformation.
        /// </summary>
        /// <param name="fieldNames">names of each data column
        /// concurrenced with data array. </param>
        /// <param name="data">data represented by 2-dimension jagged array. </param>
        public ArrayDataReader(string[] fieldNames, string[][] data)
            : this(fieldNames, null, data)
        {
        }

        /// <summary>
        /// Constructs a new instance of ArrayDataReader which 
        /// provides data type metainformation.
        /// </summary>
        /// <param name="fieldNames">names of each data column
        /// concurrenced with data array. </param>
        /// <param name="types">data types of corresponding 
        /// data array columns.</param>
        /// <param name="data">data represented by 2-dimension jagged array. </param>
        public ArrayDataReader(string[] fieldNames, Type[] types, string[][] data)
        {
            constructMetaData(fieldNames, types);
            m_jaggedArrayData = data;
            m_rowIndex = -1;
            m_rowCount = OZCollection.GetLength(data);
        }

        /// <summary>
        /// Ancillary method for constructor to construct meta-data 
        /// about this data reader.
        /// </summary>
        /// <param name="fieldNames">names of each data column
        /// concurrenced with data array. </param>
        /// <param name="types">data types of corresponding 
        /// data array columns.</param>
        private void constructMetaData(string[] fieldNames, Type[] types)
        {
            m_fieldNames = fieldNames;
            m_fieldTypes = types;

            // hash field names - each name corresponds to its 
            // column index
            m_fieldIndexes = new Hashtable(fieldNames.Length);
            // Walks from the last name to the first, so when a name repeats it ends up mapped to
            // its lowest index. Example: ["A", "B", "A"] maps A to 0.
            for (int i = fieldNames.Length - 1; i >= 0; i--)
                m_fieldIndexes[fieldNames[i]] = i;
        }

        /// <summary>
        /// Generate a schema table. 
        /// </summary>
        /// <returns>A System.Data.DataTable that describes the column metadata.</returns>
        public override DataTable GetSchemaTable() {
            // The schema rows follow the order of m_fieldNames, paired with m_fieldTypes.
            IDictionary dictionary = new OZOrderedDictionary();
            OZDictionary.Insert(dictionary, m_fieldNames, m_fieldTypes);
            return OZData.CreateSimpleSchemaTable(dictionary);
        }

        /// <summary>
        /// Advances rows - returns true if there is another row, false if not.
        /// </summary>
        /// <returns>true if there is another row, false if not.</returns> 
        public override bool Read()
        {
            // Uses pre-increment, so the first call moves the index from -1 to 0. With 2 rows,
            // calls return true, true, false. The index then stays at or past m_rowCount, so the
            // indexers keep throwing "no data".
            return ++m_rowIndex < m_rowCount;
        }

        /// <summary>
        /// Get field value indexed by given ordinal.
        /// </summary>									
        /// <exception cref="Exception">
        /// The specified column index is not
        /// available in this data reader instance.
        /// </exception>
        /// <exception cref="Exception">
        /// Invalid method call, if applicable. 
        /// </exception>
        public override object this[int index] {
            get {
                // Only the row position is checked. A column index out of range raises the array's
                // IndexOutOfRangeException.
                checkBoundary();

                if (null != m_rectangularArrayData)
                    return m_rectangularArrayData[m_rowIndex, index];
                else if (null != m_jaggedArrayData)
                    return m_jaggedArrayData[m_rowIndex][index];
                else
                    throw new DataException("There's no data to read. ");
            }
        }

        /// <summary>
        /// Get field value indexed by given name.
        /// </summary>
        /// <exception cref="Exception">
        /// The specified column name is not
        /// available in this data reader instance.
        /// </exception>
        /// <exception cref="Exception">
        /// Invalid method call, if applicable. 
        /// </exception>
        public override object this[string fieldName] {
            get {
                checkBoundary();

                // An unknown name makes the Hashtable return null, and unboxing null to int throws
                // NullReferenceException. GetOrdinal returns -1 for that case instead.
                if (null != m_rectangularArrayData)
                    return m_rectangularArrayData[m_rowIndex, (int)m_fieldIndexes[fieldName]];
                else if (null != m_jaggedArrayData)
                    return m_jaggedArrayData[m_rowIndex][(int) m_fieldIndexes[fieldName]];
                else
                    throw new DataException("There's no data to read. ");
            }
        }

        /// <summary>
        /// Ancillary method for this[] method which means checking boundary 
        /// of reading data.
        /// </summary>
        private void checkBoundary() {
            // Rejects reads before the first Read and reads after the last row.
            if (-1 == m_rowIndex)
                throw new DataException("DataReader is not started to read. Call Read() in advance. ");
            if (m_rowIndex >= m_rowCount)
                throw new DataException("There's no data to read. ");
        }

        /// <summary>
        /// Gets the column ordinal, given the name.
        /// </summary>
        /// <param name="name">name of column which index is returned</param>
        /// <returns>index of given column name wrapped by 
        /// System.Data.IDataRecord.</returns>
        public override int GetOrdinal(string name)
        {
            // Hashtable returns null for a missing key, and that null becomes -1.
            object indexObject = m_fieldIndexes[name];
            if (null != indexObject)
                return (int)indexObject;
            else
                return -1;
        }

        /// <summary>
        /// Determines whether give column contains a null value.
        /// </summary>
        /// <param name="index">column index</param>
        /// <returns>true if there is no data on given column index.</returns>
        public override bool IsDBNull(int index)
        {
            checkBoundary();

            if (null != m_rectangularArrayData)
                return null == m_rectangularArrayData[m_rowIndex, index];
            // When neither array is set, this reports null instead of throwing, unlike the
            // indexers.
            return null == m_jaggedArrayData || null == m_jaggedArrayData[m_rowIndex][index];
        }

        /// <summary>
        /// Invalid method in ArrayDataReader. 
        /// </summary>
        public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset,
            int length)
        {
            // Reports that 0 bytes were read and leaves the buffer untouched.
            return 0;
        }
    }
}
namespace oz.script.js.wrapper
{
    /// <summary>
    /// Each script-visible property forwards to the wrapped dataset under the script name given in
    /// its attribute. For example, MaxRowCount reads and writes MaxRow.
    /// </summary>
    [JScriptMember]
	public class OZDBDataSet
	{
        private oz.dm.meta.OZRDBDataSet m_source;
        /// <summary>
        /// The source is not checked, and every member dereferences it.
        /// </summary>
        public OZDBDataSet(oz.dm.meta.OZRDBDataSet _set) { m_source = _set;
		}
		[JScriptProperty("ConcurrentFetchSize")]
		public int ConcurrentFetchSize
		{
			get
			{
				return this.m_source.ConcurrentFetchSize;
			}
			set
			{
				this.m_source.ConcurrentFetchSize = value;
			}
		}
		[JScriptProperty("ConcurrentFirstRow")]
		public int ConcurrentFirstRow
		{
			get
			{
				return this.m_source.ConcurrentFirstRow;
			}
			set
			{
				this.m_source.ConcurrentFirstRow = value;
			}
		}
		[JScriptProperty("Hidden")]
		public bool Hidden
		{
			get
			{
				return this.m_source.IsHidden;
			}
			set
			{
				this.m_source.IsHidden = value;
			}
		}
		[JScriptProperty("MaxRowCount")]
		public int MaxRowCount
		{
			get
			{
				return this.m_source.MaxRow;
			}
			set
			{
				this.m_source.MaxRow = value;
			}
		}
		[JScriptProperty("UseCompiledSQL")]
		public bool UseCompiledSQL
		{
			get
			{
				return this.m_source.UsePrepared;
			}
			set
			{
			}
		}
		[JScriptProperty("UseOZScript")]
		public bool UseOZScript
		{
			get
			{
				return this.m_source.UseScript;
			}
			set
			{
			}
		}
		[JScriptProperty("QueryString")]
		public string QueryString
		{
			get
			{
				return this.m_source.Text;
			}
			set
			{
			}
		}
		[JScriptProperty("UseCompiledDataAction")]
		public bool UseCompiledDataAction
		{
			get
			{
				return this.m_source.UsePreparedDataAction;
			}
			set
			{
				this.m_source.UsePreparedDataAction = value;
			}
		}
		[JScriptProperty("UseOZScriptOnInsert")]
		public bool UseOZScriptOnInsert
		{
			get
			{
				return this.m_source.UseIScript;
			}
			set
			{
				this.m_source.UseIScript = value;
			}
		}
		[JScriptProperty("UseOZScriptOnDelete")]
		public bool UseOZScriptOnDelete
		{
			get
			{
				return this.m_source.UseDScript;
			}
			set
			{
				this.m_source.UseDScript = value;
			}
		}
		[JScriptProperty("UseOZScriptOnUpdate")]
		public bool UseOZScriptOnUpdate
		{
			get
			{
				return this.m_source.UseUScript;
			}
			set
			{
				this.m_source.UseUScript = value;
			}
		}
		[JScriptProperty("InsertQueryString")]
		public string InsertQueryString
		{
            get { return this.m_source.InsertQuery; }
			set { this.m_source.InsertQuery = value; }
		}
		[JScriptProperty("DeleteQueryString")]
		public string DeleteQueryString
		{
            get { return this.m_source.DeleteQuery; }
			set { this.m_source.DeleteQuery = value; }
		}
		[JScriptProperty("UpdateQueryString")]
		public string UpdateQueryString
		{
            get { return this.m_source.UpdateQuery; }
			set { this.m_source.UpdateQuery = value; }
		}
		[JScriptProperty("FlushDataBeforeBinding")]
		public bool FlushDataBeforeBinding
		{
			get
			{
				return this.m_source.FlushOnStart;
			}
			set
			{
				this.m_source.FlushOnStart = value;
			}
		}
		[JScriptProperty("FlushDataAfterBinding")]
		public bool FlushDataAfterBinding
		{
			get
			{
				return this.m_source.FlushOnEnd;
			}
			set
			{
				this.m_source.FlushOnEnd = value;
			}
		}
		/// <summary>
		/// Only procedure datasets carry a target parameter. Other datasets return null here, and
		/// setting the value does nothing.
		/// </summary>
		[JScriptProperty("TargetParameter")]
		public string TargetParameter
		{
			get
			{
                if (this.m_source is oz.dm.meta.OZProcedureDataSet) {
                    return ((oz.dm.meta.OZProcedureDataSet) this.m_source).TargetParameter;
                }
                return null;
			}
			set
			{
                if (this.m_source is oz.dm.meta.OZProcedureDataSet) {
                    ((oz.dm.meta.OZProcedureDataSet) this.m_source).TargetParameter = value;
				}
			}
		}
		[JScriptProperty("QueryTimeout")]
		public int QueryTimeout
		{
			get
			{
				return this.m_source.QueryTimeout;
			}
			set
			{
			}
		}
		[JScriptProperty("IgnoreQueryError")]
		public bool IgnoreQueryError
		{
			get
			{
				return this.m_source.IgnoreQueryError;
			}
			set
			{
			}
		}
		[JScriptMethod("GetDataModule")]
        public oz.dm.meta.OZDataModule GetDataModule() {
			return this.m_source.DataModule;
		}
		[JScriptMethod("GetName")]
		public string GetName()
		{
			return this.m_source.Name;
		}
		[JScriptMethod("GetDataStore")]
        public oz.dm.meta.OZDataStore GetDataStore() {
			return this.m_source.DataStore;
		}
		[JScriptMethod("GetMasterDataSetName")]
		public string GetMasterDataSetName()
		{
			return this.m_source.MasterSetName;
		}
		[JScriptMethod("IsMasterDataSet")]
		public bool IsMasterDataSet()
		{
			return this.m_source.IsMaster;
		}
		[JScriptMethod("GetDetailDataSets")]
        public oz.dm.meta.OZDataSetCollection GetDetailDataSets() {
			return this.m_source.DetailSets;
		}
		[JScriptMethod("GetDataFieldNames")]
		public string[] GetDataFieldNames()
		{
			return this.m_source.DataFieldNames;
		}
		[JScriptMethod("GetCalculatedFieldNames")]
		public string[] GetCalculatedFieldNames()
		{
            return this.m_source.CalculatedFields.Names;
		}
		/// <summary>
		/// Data fields are searched before calculated fields, so a data field hides a calculated
		/// field with the same name.
		/// </summary>
		[JScriptMethod("GetField")]
        public oz.dm.meta.OZField GetField(string fieldName) {
            oz.dm.meta.OZField field = this.m_source.DataFields[fieldName];
            if (field == null) {
                field = this.m_source.CalculatedFields[fieldName];
            }
            return field;
		}
		[JScriptMethod("GetMultiDataSet")]
        public oz.dm.meta.OZRDBMultiDataSet GetMultiDataSet() {
            if (this.m_source is oz.dm.meta.OZRDBMultiDataSet) {
                return (oz.dm.meta.OZRDBMultiDataSet) this.m_source;
			}
			return null;
		}
		/// <summary>
		/// Returns -1 when the source is not a multi dataset.
		/// </summary>
		[JScriptMethod("GetDrivenDataSetIndex")]
		public int GetDrivenDataSetIndex()
		{
            if (this.m_source is oz.dm.meta.OZRDBMultiDataSet) {
                return ((oz.dm.meta.OZRDBMultiDataSet) this.m_source).Index;
			}
			return -1;
		}
		[JScriptMethod("GetProcedureDataSet")]
        public oz.dm.meta.OZProcedureDataSet GetProcedureDataSet() {
            if (this.m_source is oz.dm.meta.OZProcedureDataSet) {
                return (oz.dm.meta.OZProcedureDataSet) this.m_source;
			}
			return null;
		}
	}
}
namespace oz.script.js
{
    /// <summary>
    /// Implements IReflect so a script engine finds members through GetMethods and GetProperties
    /// and calls them through InvokeMember. The other lookup methods return null.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class OZJSWrapper : IReflect
    {
        /// <summary>
        /// Keyed by Type and shared by all instances. Each entry maps a script method name to a
        /// MethodInfo, or to an ArrayList of overloads with differing signatures.
        /// </summary>
        private static IDictionary s_methodCache;
        /// <summary>
        /// Maps each script property name to the member that carries the JScriptProperty attribute.
        /// </summary>
        private static IDictionary s_propertyCache;
        /// <summary>
        /// Lists the properties marked JScriptFriend. Their values' members are merged into the
        /// wrapper of the declaring type.
        /// </summary>
        private static IDictionary s_friendCache;
        /// <summary>
        /// Maps each script name to the Chain or PropertyChain bound to the wrapped object.
        /// </summary>
        private IDictionary _members;
        private MethodInfo[] _methodInfos;
        private PropertyInfo[] _propertyInfos;
        private Type _underlyingType;
        private object _object;
        private static oz.framework.log.OZLog log = oz.framework.log.OZLogManager.GetLogger("JScriptWrapper");
		/// <summary>
		/// Scans the executing assembly for types that carry JScriptMember, including inherited
		/// attributes, and replaces all three caches on each call. Exceptions are only logged, so
		/// the caches can be left partly filled. A type missing from them gets a wrapper with no
		/// members.
		/// </summary>
		internal static void Initialize()
		{
			try
			{
				OZJSWrapper.log.Info("Initializing JavaScript resources. ");
				OZJSWrapper.s_methodCache = new Hashtable();
				OZJSWrapper.s_propertyCache = new Hashtable();
				OZJSWrapper.s_friendCache = new Hashtable();
				Type[] types = Assembly.GetExecutingAssembly().GetTypes();
                foreach (Type type in types)
                {
                    object[] memberAttributes = type.GetCustomAttributes(typeof(JScriptMemberAttribute), true);
                    if (!oz.util.OZCollection.IsNullOrEmpty(memberAttributes))
                    {
                        IDictionary methodInfos = new Hashtable();
                        IDictionary propertyInfos = new Hashtable();
                        IList list = new ArrayList();
                        MemberInfo[] members = type.GetMembers(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        foreach (MemberInfo memberInfo in members)
                        {
                            if (memberInfo is MethodInfo)
                            {
                                OZJSWrapper.constructMethodInfo(methodInfos, memberInfo as MethodInfo);
                            }
                            else
                            {
                                if (memberInfo is PropertyInfo)
                                {
                                    // Accessors, non-public ones included, are registered as
                                    // script methods only when they carry JScriptMethod. A missing
                                    // accessor arrives as null and is skipped.
                                    OZJSWrapper.constructMethodInfo(methodInfos, ((PropertyInfo)memberInfo).GetGetMethod(true));
                                    OZJSWrapper.constructMethodInfo(methodInfos, ((PropertyInfo)memberInfo).GetSetMethod(true));
                                    object[] customAttributes = memberInfo.GetCustomAttributes(typeof(JScriptFriendAttribute), true);
                                    if (customAttributes != null && 0 < customAttributes.Length)
                                    {
                                        list.Add((PropertyInfo)memberInfo);
                                    }
                                }
                                // Called for every member that is not a method, so properties and
                                // any other member kinds are checked for JScriptProperty.
                                OZJSWrapper.constructPropertyInfo(propertyInfos, memberInfo);
                            }
                        }
                        OZJSWrapper.s_methodCache[type] = methodInfos;
                        OZJSWrapper.s_propertyCache[type] = propertyInfos;
                        OZJSWrapper.s_friendCache[type] = list;
                    }
                }
                OZJSWrapper.log.Info("Success to initialize JavaScript resources. ");
			}
			catch (Exception exception)
			{
				OZJSWrapper.log.Error(exception.Message);
			}
		}
		/// <summary>
		/// The first method under a name is stored alone. A later one with a different signature
		/// turns the entry into an ArrayList holding both, while one with an identical signature is
		/// skipped. The break also stops any further attribute names of that method. Example:
		/// Foo(int) then Foo(string) gives [Foo(int), Foo(string)].
		/// </summary>
		private static void constructMethodInfo(IDictionary storage, MethodInfo method)
		{
			if (null == method)
			{
				return;
			}
			JScriptMethodAttribute[] array = (JScriptMethodAttribute[])method.GetCustomAttributes(typeof(JScriptMethodAttribute), true);
			if (!oz.util.OZCollection.IsNullOrEmpty(array))
			{
				ArrayList arrayList;
                foreach (JScriptMethodAttribute jScriptMethodAttribute in array)
                {
					if (storage.Contains(jScriptMethodAttribute.Name))
					{
						arrayList = (storage[jScriptMethodAttribute.Name] as ArrayList);
						if (arrayList == null)
						{
							if (OZJSWrapper.parameterMatches(storage[jScriptMethodAttribute.Name] as MethodInfo, method, method.GetParameters()))
							{
								break;
							}
							arrayList = new ArrayList();
							arrayList.Add(storage[jScriptMethodAttribute.Name]);
							storage[jScriptMethodAttribute.Name] = arrayList;
						}
						if (!OZJSWrapper.contains(arrayList, method))
						{
							arrayList.Add(method);
						}
					}
					else
					{
						storage[jScriptMethodAttribute.Name] = method;
					}
				}
			}
		}
		/// <summary>
		/// True when any listed method has exactly the candidate's parameter types.
		/// </summary>
		private static bool contains(IList methodInfos, MethodInfo candidate)
		{
			ParameterInfo[] candidateParameters = candidate.GetParameters();
			
			foreach (MethodInfo method in methodInfos)
			{
				if (OZJSWrapper.parameterMatches(method, candidate, candidateParameters))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Compares parameter counts, then parameter types position by position, using exact type
		/// equality. Return types and parameter names are ignored.
		/// </summary>
		private static bool parameterMatches(MethodInfo methodInfo, MethodInfo candidate, ParameterInfo[] candidateParameters)
		{
			ParameterInfo[] parameters = methodInfo.GetParameters();
			if (candidateParameters.Length != parameters.Length)
			{
				return false;
			}
			bool result = true;
            for (int i = 0; i < candidateParameters.Length; i++) {
                if (candidateParameters[i].ParameterType != parameters[i].ParameterType) {
                    result = false;
                    break;
                }
            }
            return result;
		}
		/// <summary>
		/// Each JScriptProperty name maps to this member, and a later member with the same name
		/// overwrites an earlier one.
		/// </summary>
		private static void constructPropertyInfo(IDictionary storage, MemberInfo member)
		{
			if (null == member)
			{
				return;
			}
			JScriptPropertyAttribute[] array = (JScriptPropertyAttribute[])member.GetCustomAttributes(typeof(JScriptPropertyAttribute), true);
            for (int i = 0, n = oz.util.OZCollection.GetLength(array); i < n; i++)
            {
				storage[array[i].Name] = member;
			}
		}
		/// <summary>
		/// A single wrapper is returned unchanged. A merged wrapper has no _object or
		/// _underlyingType set, so RawObject and UnderlyingSystemType return null on it.
		/// </summary>
		internal static OZJSWrapper Merge(params OZJSWrapper[] wrappers)
		{
			if (oz.util.OZCollection.IsNullOrEmpty(wrappers))
			{
				throw new ArgumentException("Argument must not be null");
			}
			if (1 == wrappers.Length)
			{
				return wrappers[0];
			}
			OZJSWrapper merged = new OZJSWrapper();
			ArrayList methodInfos = new ArrayList();
			ArrayList propertyInfos = new ArrayList();
			// Sets the capacity from the first wrapper's member count times the number of
			// wrappers.
			merged._members = new Hashtable(wrappers[0]._members.Count * wrappers.Length);
            foreach (OZJSWrapper wrapper in wrappers) {
                oz.util.OZDictionary.Copy(wrapper._members, merged._members);
				methodInfos.AddRange(wrapper._methodInfos);
				propertyInfos.AddRange(wrapper._propertyInfos);
			}
			merged._methodInfos = new MethodInfo[methodInfos.Count];
			methodInfos.CopyTo(merged._methodInfos);
			merged._propertyInfos = new PropertyInfo[propertyInfos.Count];
			propertyInfos.CopyTo(merged._propertyInfos);
			return merged;
		}
		private OZJSWrapper()
		{
		}
		/// <summary>
		/// Builds one Chain per script name, bound to target, and appends overloads in cache order.
		/// Friend properties are then read and their non-null values are recursed into with their
		/// runtime type, filling the same dictionaries. A friend's member therefore overwrites an
		/// outer member of the same name.
		/// </summary>
		private static void constructMembers(object target, Type type, IDictionary methods, IDictionary properties)
		{
			IDictionary methodCache = OZJSWrapper.s_methodCache[type] as IDictionary;
			IDictionary propertyCache = OZJSWrapper.s_propertyCache[type] as IDictionary;
			IList friends = OZJSWrapper.s_friendCache[type] as IList;
			// A type missing from any of the three caches contributes nothing.
			if (methodCache == null || propertyCache == null || friends == null)
			{
				return;
			}
            foreach (DictionaryEntry entry in methodCache) {
				JSWrapperMethodInfo jSWrapperMethodInfo = null;
				IList overloads = entry.Value as IList;
				if (overloads == null)
				{
                    jSWrapperMethodInfo = new JSWrapperMethodInfo(entry.Key as string, target, entry.Value as MethodInfo);
				}
				else
				{
					foreach (MethodInfo methodInfo in overloads)
					{
						if (null == jSWrapperMethodInfo)
						{
							jSWrapperMethodInfo = new JSWrapperMethodInfo(entry.Key as string, target, methodInfo);
						}
						else
						{
							jSWrapperMethodInfo.AppendMethod(new JSWrapperMethodInfo(entry.Key as string, target, methodInfo));
						}
					}
				}
				methods[entry.Key] = jSWrapperMethodInfo;
			}
            foreach (DictionaryEntry entry in propertyCache) {
                properties[entry.Key] = new JSWrapperPropertyInfo(entry.Key as string, target, entry.Value as MemberInfo);
            }
			
			foreach (PropertyInfo propertyInfo in friends)
			{
				// The friend's value is read once, at construction, so later changes to that
				// property do not reach this wrapper.
				object value = propertyInfo.GetValue(target, null);
				if (value != null)
				{
					OZJSWrapper.constructMembers(value, value.GetType(), methods, properties);
				}
			}
		}
        internal OZJSWrapper(object source)
            : this(source, source.GetType())
        {
        }
        /// <summary>
        /// type selects which cache entries are used, and source is the object that every chain
        /// calls into.
        /// </summary>
        internal OZJSWrapper(object source, Type type)
        {
            _underlyingType = type;
            _object = source;

            IDictionary dictionary = new Hashtable();
            IDictionary dictionary2 = new Hashtable();
            OZJSWrapper.constructMembers(source, type, dictionary, dictionary2);
            _methodInfos = new MethodInfo[dictionary.Count];
            dictionary.Values.CopyTo(_methodInfos, 0);
            _propertyInfos = new PropertyInfo[dictionary2.Count];
            dictionary2.Values.CopyTo(_propertyInfos, 0);
            _members = new Hashtable(dictionary.Count + dictionary2.Count);
            oz.util.OZDictionary.Copy(dictionary, _members);
            oz.util.OZDictionary.Copy(dictionary2, _members);
		}
		internal object RawObject
		{
			get
			{
				return this._object;
			}
		}
		/// <summary>
		/// Null stays null, and an OZComponent gets its own wrapper. An object[] or
		/// OZComponentCollection has its component elements wrapped and the rest kept, and is then
		/// passed to OZScriptArray.Wrap. Any other value is returned as is.
		/// </summary>
		private static object wrap(object target)
		{
			if (target == null)
			{
				return null;
			}
			if (target is oz.dm.meta.OZComponent)
			{
				return new OZJSWrapper(target, target.GetType());
			}
			object[] array = target as object[];
			oz.dm.meta.OZComponentCollection oZComponentCollection = target as oz.dm.meta.OZComponentCollection;
			if (oZComponentCollection != null)
			{
				array = new object[oZComponentCollection.Count];
				oZComponentCollection.CopyTo(array, 0);
			}
			else if (array == null)
			{
				return target;
			}
			int num = array.Length;
			object[] wrapped = new object[num];
			for (int i = 0; i < num; i++)
			{
				if (array[i] is oz.dm.meta.OZComponent)
				{
					wrapped[i] = new OZJSWrapper(array[i], array[i].GetType());
				}
				else
				{
					wrapped[i] = array[i];
				}
			}
			return OZScriptArray.Wrap(wrapped);
		}
		/// <summary>
		/// Resolves only by name through _members. The target, modifiers and namedParameters
		/// arguments are not used.
		/// </summary>
		public object InvokeMember(string name, BindingFlags invokeAttr, Binder binder, object target, object[] parameters, ParameterModifier[] modifiers, System.Globalization.CultureInfo culture, string[] namedParameters)
		{
			object member = this._members[name];
			JSWrapperMethodInfo jSWrapperMethodInfo = member as JSWrapperMethodInfo;
			JSWrapperPropertyInfo jSWrapperPropertyInfo = member as JSWrapperPropertyInfo;
			if (null != jSWrapperMethodInfo)
			{
				if (!jSWrapperMethodInfo.HasOverloadedMethods)
				{
                    // When IsNull is called on an OZCalculatedFieldEx while its module's
                    // ExecuteEventID is 4001, the field's isNullError flag is set before the call
                    // runs.
                    if (name == "IsNull" && jSWrapperMethodInfo.TargetObject is oz.dm.meta.OZCalculatedFieldEx && ((oz.dm.meta.OZCalculatedFieldEx)jSWrapperMethodInfo.TargetObject).DataModule.ScriptModule.ExecuteEventID == 4001)
                    {
                        ((oz.dm.meta.OZCalculatedFieldEx)jSWrapperMethodInfo.TargetObject).isNullError = true;
                    }
					return OZJSWrapper.wrap(jSWrapperMethodInfo.Invoke(invokeAttr, binder, parameters, culture));
				}
				// Overloads are tried in chain order, and the first with the same argument count
				// whose arguments fit is invoked. An argument fits when it is null or when its
				// runtime type can be assigned to the parameter type, because IsAssignableFrom is
				// called on the parameter's type.
				while (true)
				{
					ParameterInfo[] methodParameters = jSWrapperMethodInfo.GetParameters();
					if (parameters.Length == methodParameters.Length)
					{
						bool matched = true;
						for (int i = 0; i < parameters.Length; i++)
						{
							object parameter = parameters[i];
							if (parameter != null && !methodParameters[i].ParameterType.IsAssignableFrom(parameter.GetType()))
							{
								matched = false;
								break;
							}
						}
						if (matched)
						{
							return OZJSWrapper.wrap(jSWrapperMethodInfo.Invoke(invokeAttr, binder, parameters, culture));
						}
					}
					// The search stops when the chain has no next method, which leads to the
					// COMException below.
					if (null == jSWrapperMethodInfo.NextMethod || null == (jSWrapperMethodInfo = jSWrapperMethodInfo.NextMethod))
					{
						break;
					}
				}
				throw new System.Runtime.InteropServices.COMException("Cannot find proper method of " + name);
			}
			if (null != jSWrapperPropertyInfo)
			{
				// The property's result is wrapped the same way as method results.
				return OZJSWrapper.wrap(jSWrapperPropertyInfo.Invoke(invokeAttr, binder, parameters, culture));
			}
			throw new System.Runtime.InteropServices.COMException("Unknown member name. " + name);
		}
		public Type UnderlyingSystemType
		{
			get
			{
                return this._underlyingType;
			}
		}
		/// <summary>
		/// bindingAttr is ignored. The cached array is returned as is.
		/// </summary>
		public PropertyInfo[] GetProperties(BindingFlags bindingAttr)
		{
            return _propertyInfos;
		}
		public MethodInfo[] GetMethods(BindingFlags bindingAttr)
		{
			return this._methodInfos;
		}
		/// <summary>
		/// The remaining IReflect lookups all return null, so member access goes through
		/// InvokeMember alone.
		/// </summary>
		public PropertyInfo GetProperty(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers)
		{
			return null;
		}
		public PropertyInfo GetProperty(string name, BindingFlags bindingAttr)
		{
			return null;
		}
		public FieldInfo[] GetFields(BindingFlags bindingAttr)
		{
			return null;
		}
		public FieldInfo GetField(string name, BindingFlags bindingAttr)
		{
			return null;
		}
		public MemberInfo[] GetMembers(BindingFlags bindingAttr)
		{
			return null;
		}
		public MethodInfo GetMethod(string name, BindingFlags bindingAttr)
		{
			return null;
		}
		MethodInfo IReflect.GetMethod(string name, BindingFlags bindingAttr, Binder binder, Type[] types, ParameterModifier[] modifiers)
		{
			return null;
		}
		public MemberInfo[] GetMember(string name, BindingFlags bindingAttr)
		{
			return null;
		}
	}
}
namespace oz.dm.meta {
    using oz.util;

    /// <summary>
    /// An abstract factory for cursor related operation. 
    /// It's different operation by each DB provider.  
    /// </summary>
    public abstract class ParameterGenerator {
        /// <summary>
        /// Matches the exact namespace string of the command's runtime type and creates a new
        /// generator on each call. For example, a SqlCommand has the namespace
        /// "System.Data.SqlClient" and gets an MSSQLParameterGenerator.
        /// </summary>
        public static ParameterGenerator CreateParameterGenerator(IDbCommand cmd) {
            string ns = cmd.GetType().Namespace;
            if (ns == "System.Data.OracleClient")
                return new MicrosoftProvidedOracleParameterGenerator();
            else if (ns == "Oracle.DataAccess.Client")
                return new OracleProvidedOracleParameterGenerator();
            else if (ns == "Oracle.ManagedDataAccess.Client")
                return new ManagedOracleParameterGenerator();
            else if (ns == "System.Data.SqlClient")
                return new MSSQLParameterGenerator();
            else if (ns == "System.Data.OleDb")
                return new MicrosoftProviderOleDbParameterGenerator();
            else if (ns == "OZTibero5.DbAccess")
                return new Tibero5ProviderOleDbParameterGenerator();
            else if (ns == "IBM.Data.DB2")
                return new DB2ParameterGenerator();
            // Any namespace not listed above is rejected, and the message names that namespace.
            throw new NotSupportedException("Not supported namespace; " + ns);
        }

        /// <summary>
        /// Implementations add a cursor-typed parameter with the given name and direction to the
        /// command.
        /// </summary>
        public abstract void AddCursorParameter(IDbCommand command, string name, ParameterDirection direction);
    }

    /// <summary>
    /// An concrete factory for cursor related operation on OracleClient namespace.
    /// </summary>
    public sealed class MicrosoftProvidedOracleParameterGenerator : ParameterGenerator
    {
        /// <summary>
        /// System.Data.OracleClient marks a cursor with OracleType.Cursor.
        /// </summary>
        public override void AddCursorParameter(IDbCommand command, string name, ParameterDirection direction)
        {
            OracleParameter cursor = new OracleParameter();
            cursor.ParameterName = name;
            cursor.OracleType = OracleType.Cursor;
            cursor.Direction = direction;
            command.Parameters.Add(cursor);
        }
    }

    /// <summary>
    /// An concrete factory for cursor related operation on Oracle.DataAccess.Client namespace.
    /// </summary>
    public sealed class OracleProvidedOracleParameterGenerator : ParameterGenerator
    {
        /// <summary>
        /// Oracle.DataAccess.Client marks a cursor with OracleDbType.RefCursor.
        /// </summary>
        public override void AddCursorParameter(IDbCommand command, string name, ParameterDirection direction)
        {
            Oracle.DataAccess.Client.OracleParameter cursor = new Oracle.DataAccess.Client.OracleParameter();
            cursor.ParameterName = name;
            cursor.OracleDbType = Oracle.DataAccess.Client.OracleDbType.RefCursor;
            cursor.Direction = direction;
            command.Parameters.Add(cursor);
        }
    }
}
