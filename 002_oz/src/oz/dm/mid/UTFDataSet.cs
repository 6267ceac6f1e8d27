/*
 * Writes dataset cells as UTF text on an OZDataStream for the UTF protocol. Numbers, booleans and
 * dates become culture-invariant strings with no null flag, and their nulls become NULL_MARK.
 * Binary nulls are an int 0, and text types carry a boolean null flag before the encoded string.
 */
using System;
using System.Globalization;

using oz.framework.cp.io;
using oz.framework.log;
using oz.framework.dac;
using oz.framework.db;

using oz.server;

namespace oz.dm.mid{
	/// <summary>
	/// Summary description for UTFDataSet.
	/// </summary>
    internal sealed class UTFDataSet : DataSet {
        public UTFDataSet() { }

		internal override ProtocolType DataSetType{
			get{ return ProtocolType.UTFSet;}
		}

		internal override string ProtocolName{
			get{ return ((object)ProtocolType.UTFSet).ToString();}
		}

		#region native methods

		protected override object writeNull(OZDataStream @out, DataType type){
			switch(type){
				// Scalar types have no flag, so NULL_MARK text in the value slot is their only
				// null marker.
				case DataType.TINYINT         : @out.WriteUTF(NULL_MARK); break;
				case DataType.SMALLINT        : @out.WriteUTF(NULL_MARK); break;
				case DataType.INTEGER         : @out.WriteUTF(NULL_MARK); break;
				case DataType.BIGINT          : @out.WriteUTF(NULL_MARK); break;
				case DataType.REAL            : @out.WriteUTF(NULL_MARK); break;
				case DataType.FLOAT           : @out.WriteUTF(NULL_MARK); break;
				case DataType.DOUBLE          : @out.WriteUTF(NULL_MARK); break;
				case DataType.BIT             : @out.WriteUTF(NULL_MARK); break;
				case DataType.LONGVARBINARY   : @out.WriteInt(0); break;
				case DataType.VARBINARY       : @out.WriteInt(0); break;
				case DataType.BINARY          : @out.WriteInt(0); break;
				case DataType.NUMERIC         : @out.WriteUTF(NULL_MARK); break;
				case DataType.DECIMAL         : @out.WriteUTF(NULL_MARK); break;
				case DataType.DATE            : @out.WriteUTF(NULL_MARK); break;
				case DataType.TIME            : @out.WriteUTF(NULL_MARK); break;
				case DataType.TIMESTAMP       : @out.WriteUTF(NULL_MARK); break;
				case DataType.BLOB            : @out.WriteInt(0); break;

				// Text types, CLOB and unlisted types write flag true, matching the false flag
				// that writeData puts before their strings.
				default                        : @out.WriteBoolean(true); break;

			}
			return null;
		}

		protected override Object writeData(OZDataStream @out, object data, DataType type){
            switch (type){
                case DataType.BIT:
                case DataType.NUMERIC:
                case DataType.DECIMAL:
                case DataType.TINYINT: 
				case DataType.SMALLINT: 
				case DataType.INTEGER:
				case DataType.BIGINT: 
				case DataType.REAL: 
				case DataType.FLOAT: 
				case DataType.DOUBLE: {
						// Invariant culture keeps the decimal separator a dot, so 1.5 is written
						// as "1.5" even where the current culture uses a comma; a bool becomes
						// "True" or "False".
						data = Convert.ToString(data, CultureInfo.InvariantCulture);
						@out.WriteUTF((String) data);
						break;
					}
				case DataType.DATE: 
				case DataType.TIME: 
				case DataType.TIMESTAMP: {
						if (data is DateTime) {
							// DateTime values use a fixed pattern down to milliseconds; other
							// inputs such as strings pass through as their invariant text.
							data = ((DateTime)data).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
						}else {	
							data = Convert.ToString(data, CultureInfo.InvariantCulture);
						}

						@out.WriteUTF((String) data);
						break;
					}
				case DataType.LONGVARCHAR: 
				case DataType.CHAR: 
				case DataType.VARCHAR:
				case DataType.CLOB:{
						// Encoded before the flag is written; the encoded string is what the
						// method returns.
						data = Encode(Convert.ToString(data));
						@out.WriteBoolean(false);
						@out.WriteUTF((String) data);
						break;
					}
				default: {
						// Binary types have no case here, so their values take this text path.
						data = Encode(Convert.ToString(data));
						@out.WriteBoolean(false);
						@out.WriteUTF((String) data);
						break;
					}
            }

			return data;
		}

		#endregion

        private static OZLog logger = OZLogManager.GetLogger("UTFSet");
	}
}
