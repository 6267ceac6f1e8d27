/*
 * Defines the base reader through which SAP function results are read as ADO.NET data, plus
 * SAPNCO, the factory that produces such readers. A subclass must supply Read, IsDBNull,
 * GetDateTime, GetBytes, GetSchemaTable, GetOrdinal, both indexers and GetDetailDataReader. Most
 * other IDataReader and IDataRecord members return fixed values under an error-level Obsolete
 * mark, while NextResult, Close and Dispose are overridable defaults that report no more results
 * or do nothing.
 */
using System;
using System.Data;

using oz.dm.meta;

namespace oz.framework.sap
{
	public abstract class SAPDataReader : IDataReader, IDataRecord
	{
		#region IDataReader Members

		/// <summary>
		/// Subclasses return a second reader for the detail object named objectName; what the name
		/// selects is up to the implementation.
		/// </summary>
		public abstract SAPDataReader GetDetailDataReader(string objectName);

		/// <summary>
		/// Obsolete with error set to true turns any direct call through SAPDataReader into a
		/// compile error, while calls through IDataReader still compile and get 0.
		/// </summary>
		[Obsolete("VALNOLIN Server don't use this method", true)]
		public int RecordsAffected
		{
			get
			{
				return 0;
			}
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public bool IsClosed
		{
			get
			{
				return false;
			}
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public int Depth
		{
			get
			{
				return 0;
			}
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public int FieldCount
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Callers reaching this through IDataRecord get null rather than a nested reader.
		/// </summary>
		[Obsolete("VALNOLIN Server don't use this method", true)]
		public IDataReader GetData(int i)
		{
			return null;
		}

		/// <summary>
		/// Reports that no further result set exists; a subclass overrides this to expose more than
		/// one.
		/// </summary>
		public virtual bool NextResult()
		{
			return false;
		}

		/// <summary>
		/// Implementations advance to the next row and return false once rows run out, as the
		/// IDataReader contract requires.
		/// </summary>
		public abstract bool Read();

		/// <summary>
		/// Close and Dispose do nothing here, so a subclass holding resources must override them to
		/// release anything.
		/// </summary>
		public virtual void Close()
		{
		}

		public virtual void Dispose()
		{
		}

		#endregion

		#region IDataRecord Members


		/// <summary>
		/// Every typed getter in this region is blocked the same way and returns a fixed value such
		/// as 0, null, false, an empty Guid or a zero char, whatever the column.
		/// </summary>
		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual int GetInt32(int i)
		{
			return 0;
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual string GetName(int i)
		{
			return null;
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual long GetInt64(int i)
		{
			return 0;
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual object GetValue(int i)
		{
			return null;
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual double GetDouble(int i)
		{
			return 0;
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual byte GetByte(int i)
		{
			return 0;
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual bool GetBoolean(int i)
		{
			return false;
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual Type GetFieldType(int i)
		{
			return null;
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual Guid GetGuid(int i)
		{
			return new System.Guid();
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual decimal GetDecimal(int i)
		{
			return 0;
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual string GetDataTypeName(int i)
		{
			return null;
		}

		/// <summary>
		/// Returns 0, meaning no values were copied, and never writes to the array.
		/// </summary>
		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual int GetValues(object[] values)
		{
			return 0;
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual float GetFloat(int i)
		{
			return 0;
		}

		/// <summary>
		/// Reports 0 characters read and leaves buffer untouched.
		/// </summary>
		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			return 0;
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual string GetString(int i)
		{
			return null;
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual char GetChar(int i)
		{
			return new char();
		}

		[Obsolete("VALNOLIN Server don't use this method", true)]
		public virtual short GetInt16(int i)
		{
			return 0;
		}
		/// <summary>
		/// The abstract members from here on are the part of IDataRecord a subclass must implement,
		/// with GetOrdinal mapping a column name to the index the int indexer takes.
		/// </summary>
		public abstract bool IsDBNull(int i);

		public abstract DateTime GetDateTime(int i);

		/// <summary>
		/// Per the IDataRecord contract, copies up to length bytes from fieldOffset into buffer at
		/// bufferoffset and returns how many were copied.
		/// </summary>
		public abstract long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length);

		public abstract DataTable GetSchemaTable();

		public abstract object this[string name]
		{
			get;
		}

		public abstract object this[int i]
		{
			get;
		}

		public abstract int GetOrdinal(string name);

		#endregion
	}

	/// <summary>
	/// Implementations receive the data module, store, dataset, the function name and separate name
	/// and value arrays for tables and parameters, and return a SAPDataReader.
	/// </summary>
	public abstract class SAPNCO
	{
		#region Readers
		public abstract SAPDataReader GetDataReader(OZDataModule DataModule, OZSAPDataStore store, OZSAPDataSet sapdataset, string[] m_tableNames, string[] m_tableValues, string[] m_paramNames, string[] m_paramValues, string m_functionName);
		#endregion
	}
}
