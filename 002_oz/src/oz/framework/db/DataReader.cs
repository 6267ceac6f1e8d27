/*
 * Base IDataReader for OZ readers. The virtual members supply defaults that subclasses override:
 * no rows, no next result and no schema. The name and index indexers and GetBytes throw the shared
 * not-supported exception, and the non-virtual typed getters always return zero, null or empty
 * values.
 */
using System;
using System.Data;
using System.Data.OracleClient;

using oz.framework.cp.protocol.report;

namespace oz.framework.db
{
    /// <summary>
    /// DataReader의 구현부.
    /// 구현된 값(메쏘드)은 OZ내에서 사용되는 값을 구현하고 있으며, OZ 내에서 지원이 되지 않는 값은
    /// 기존의 DataReader 를 참고 한다.
    /// </summary>
    public abstract class DataReader : System.Data.IDataReader
    {
        #region 기본 생성자

        public DataReader()
        {
        }

        #endregion

        #region IDataReaderImplementation
        /// <summary>
        /// false means there is only one result set.
        /// </summary>
        public virtual bool NextResult()
        {
            return false;
        }

        public virtual void Close()
        {
        }

        /// <summary>
        /// Returning false makes a base reader look empty, so loops over Read end at once.
        /// </summary>
        public virtual bool Read()
        {
            return false;
        }

        public virtual DataTable GetSchemaTable()
        {
            return null;
        }

        public virtual object this[string name]
        {
            get
            {
                // Throws the single shared OZServiceExceptions instance, so a subclass must
                // override this indexer to give field access.
                throw OZServiceExceptions.NotSupportedMethodException;
            }
        }

        public virtual object this[int i]
        {
            get
            {
                throw OZServiceExceptions.NotSupportedMethodException;
            }
        }

        /// <summary>
        /// -1 signals that no column name can be resolved.
        /// </summary>
        public virtual int GetOrdinal(string name)
        {
            return -1;
        }

        public virtual long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            throw OZServiceExceptions.NotSupportedMethodException;
        }

        /// <summary>
        /// Every column reads as non-null unless a subclass overrides this.
        /// </summary>
        public virtual bool IsDBNull(int i)
        {
            return false;
        }

        #endregion

        #region ImplementationReject from here

        /// <summary>
        /// Routes IDisposable to Close, so a using block also reaches an overriding subclass's
        /// Close.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// This member and the ones after it are not virtual, so a subclass cannot replace them.
        /// Through IDataReader they always give fixed values, such as 0 from GetInt32, null from
        /// GetString and false from IsClosed.
        /// </summary>
        public int RecordsAffected
        {
            get
            {
                return 0;
            }
        }
        public bool IsClosed
        {
            get
            {
                // Stays false even after Close has run.
                return false;
            }
        }
        public int Depth
        {
            get
            {
                return 0;
            }
        }
        public int GetInt32(int i)
        {
            return 0;
        }
        public object GetValue(int i)
        {
            return null;
        }
        public byte GetByte(int i)
        {
            return 0;
        }

        public Type GetFieldType(int i)
        {
            return null;
        }

        public decimal GetDecimal(int i)
        {
            return new decimal(0);
        }

        public int GetValues(object[] values)
        {
            return 0;
        }

        public string GetName(int i)
        {
            return null;
        }
        public int FieldCount
        {
            get
            {
                return 0;
            }
        }

        public long GetInt64(int i)
        {
            return 0;
        }

        public double GetDouble(int i)
        {
            return 0;
        }

        public bool GetBoolean(int i)
        {
            return false;
        }

        public Guid GetGuid(int i)
        {
            return new Guid();
        }
        
        public DateTime GetDateTime(int i)
        {
            // new DateTime() is DateTime.MinValue.
            return new DateTime();
        }

        public string GetDataTypeName(int i)
        {
            return null;
        }

        public Single GetFloat(int i)
        {
            return 0;
        }

        public IDataReader GetData(int i)
        {
            return null;
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            return 0;
        }

        public string GetString(int i)
        {
            return null;
        }

        public char GetChar(int i)
        {
            // Returns the NUL character.
            return '\x0';
        }
        public Int16 GetInt16(int i)
        {
            return 0;
        }
        #endregion
    }
}
