/*
 * Hides Oracle-specific provider types behind generic ADO.NET ones: a ref cursor value becomes an
 * IDataReader, a parameter is switched to the CLOB type, and CLOB values are read as strings. Each
 * method casts its argument directly, so a value of another type raises an invalid cast.
 */
using System;
using System.Data;
using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;
using oz.framework.db;

namespace oz.util
{
	public class OracleDataReader{

    	public OracleDataReader(){			
		}

		public IDataReader GetDataReader(Object obj){
            OracleRefCursor refObj = (OracleRefCursor)obj;
            return refObj.GetDataReader();        
		}
		
		public IDataReader GetDataReader(Object obj, IDataReader reader){
            try
            {
                OracleRefCursor cursor = (OracleRefCursor)obj;
                return cursor.GetDataReader();                    
            }
            catch(InvalidOperationException)
            {
                // Only an InvalidOperationException from the cursor falls back to the caller's
                // reader; a failed cast above still propagates.
                return reader;
            }
		}
		
		public void configOracleDbType(IDbDataParameter dbParameter, DataType type){
			// Parameters of any other type are left untouched.
			if(type == DataType.CLOB){
				OracleParameter oraPara = (OracleParameter)dbParameter;
				oraPara.OracleDbType = OracleDbType.Clob;
			}
		}

        public string readData(Object data, DataType type)
        {
            // Any type other than CLOB returns this empty string without reading the data.
            String str = string.Empty;
            if (type == DataType.CLOB)
            {
                OracleClob clob = (OracleClob)data;
                str = clob.Value;
            }
            return str;
        }

	}
}
