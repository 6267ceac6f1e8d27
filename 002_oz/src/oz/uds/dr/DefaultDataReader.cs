/*
 * Abstract base for IDataReader implementations that leaves subclasses only Read, GetSchemaTable,
 * the two indexers, GetOrdinal, GetBytes and IsDBNull to write. Every other IDataReader member
 * returns a fixed default and is marked Obsolete with error set to true. Calls to them through
 * this class or a subclass type fail to compile, but calls through the IDataReader interface still
 * compile and receive the defaults. NextResult, Close and Dispose are virtual so subclasses can
 * replace their default behaviour.
 */
using System;
using System.Data;

namespace oz.uds.dr
{
	/// <summary>
	/// Summary description for DefaultDataReader.
	/// </summary>
	public abstract class DefaultDataReader : IDataReader
	{
		#region Read Data 
		// usable methods
		public abstract bool Read();
		/// <summary>
		/// Returns false, which reports a single result set; readers with more result sets must
		/// override it.
		/// </summary>
		public virtual bool NextResult()
		{
			return false;
		}
		public abstract DataTable GetSchemaTable();
		#endregion Read Data

		#region Get Column Value
		// usable methods
		public abstract object this[string name]	{ get;		}
		public abstract object this[int i]			{ get;		}		
		public abstract int GetOrdinal(string name);
		public abstract long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length);

		/// <summary>
		/// Because of the error flag, direct calls are compile errors, while IDataReader callers
		/// still reach these members and get null, zero or default values rather than data.
		/// </summary>
		[Obsolete("OZ Server don't use this method", true)]
		public IDataReader GetData(int i)			{			return null;	}
		[Obsolete("OZ Server don't use this method", true)]
		public virtual int GetInt32(int i)			{ return 0;		}
		[Obsolete("OZ Server don't use this method", true)]
		public virtual object GetValue(int i)		{ return null;	}
		[Obsolete("OZ Server don't use this method", true)]
		public virtual byte GetByte(int i)			{ return 0;		}
		[Obsolete("OZ Server don't use this method", true)]
		public virtual Type GetFieldType(int i)		{ return null;	}
		[Obsolete("OZ Server don't use this method", true)]
		public virtual decimal GetDecimal(int i)	{ return 0m;	}
		[Obsolete("OZ Server don't use this method", true)]
		public virtual int GetValues(object[] values)
		{
			return 0;
		}
		[Obsolete("OZ Server don't use this method", true)]
		public virtual string GetName(int i)		{ return null;	}
		[Obsolete("OZ Server don't use this method", true)]
		public virtual long GetInt64(int i)			{ return 0L;	}
		[Obsolete("OZ Server don't use this method", true)]
		public virtual double GetDouble(int i)		{ return 0.0d;	}
		[Obsolete("OZ Server don't use this method", true)]
		public virtual bool GetBoolean(int i)		{ return false; }
		[Obsolete("OZ Server don't use this method", true)]
		public virtual Guid GetGuid(int i)			{ return new Guid();	}
		[Obsolete("OZ Server don't use this method", true)]
		public virtual DateTime GetDateTime(int i)	{ return new DateTime();}	
		[Obsolete("OZ Server don't use this method", true)]
		public virtual string GetDataTypeName(int i){ return null; }
		[Obsolete("OZ Server don't use this method", true)]
		public virtual float GetFloat(int i)		{ return 0.0f; }
		[Obsolete("OZ Server don't use this method", true)]
		public virtual long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			return 0L;
		}
		[Obsolete("OZ Server don't use this method", true)]
		public virtual string GetString(int i)		{ return null; }
		[Obsolete("OZ Server don't use this method", true)]
		public virtual char GetChar(int i)			{ return (char)0; }
		[Obsolete("OZ Server don't use this method", true)]
		public virtual Int16 GetInt16(int i)		{ return 0; }
		#endregion Get Column Value

		#region Column metadata
		// usable methods		
		public abstract bool IsDBNull(int i);
		/// <summary>
		/// RecordsAffected, IsClosed, Depth and FieldCount are constants. FieldCount reports 0
		/// whatever the schema holds, so interface callers that size arrays from it see no columns.
		/// </summary>
		[Obsolete("OZ Server don't use this method", true)]
		public int RecordsAffected	{	get		{ return 0;	}	}	
		[Obsolete("OZ Server don't use this method", true)]
		public bool IsClosed		{	get		{ return false;	}}			
		[Obsolete("OZ Server don't use this method", true)]
		public int Depth			{	get 	{ return 0;}	}				
		[Obsolete("OZ Server don't use this method", true)]
		public int FieldCount		{	get		{ return 0;	}	}
		#endregion Column metadata

		#region Close/Dispose methods
		/// <summary>
		/// Both do nothing here, so a subclass that holds a resource must override them to release
		/// it.
		/// </summary>
		public virtual void Close()		{}
		public virtual void Dispose()	{}
		#endregion
	}
}
