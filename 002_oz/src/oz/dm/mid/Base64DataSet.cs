/*
 * Writes dataset cells as binary values on an OZDataStream for the byte-array protocol, with one
 * layout per SQL type. Integer, real, float, double and string columns carry a leading boolean
 * null flag. Tiny and small integers, dates and binaries instead mark null with a sentinel in the
 * value slot itself, and NUMERIC/DECIMAL use NULL_MARK text. writeNull and writeData pair up type
 * by type on these layouts.
 */
using System;

using oz.framework.cp.io;
using oz.framework.log;
using oz.framework.dac;
using oz.framework.db;

using oz.server;
using oz.util;

namespace oz.dm.mid {
	/// <summary>
	/// Summary description for Base64DataSet.
	/// </summary>
    internal sealed class Base64DataSet : DataSet {
        public Base64DataSet() { }

        internal override ProtocolType DataSetType => ProtocolType.ByteArraySet;

        internal override string ProtocolName => ((object)ProtocolType.ByteArraySet).ToString(); 

		#region native methods

		protected override object writeNull(OZDataStream @out, DataType type){
			switch(type){
				// TINYINT and SMALLINT have no flag: Int32.MinValue in the int slot marks null, a
				// value no byte or short can produce.
				case DataType.TINYINT: 		 @out.WriteInt(Int32.MinValue); break;
				case DataType.SMALLINT:      @out.WriteInt(Int32.MinValue); break;
				case DataType.INTEGER:       @out.WriteBoolean(true); break;
				case DataType.BIGINT:        @out.WriteBoolean(true); break;
				case DataType.REAL:          @out.WriteBoolean(true); break;
				case DataType.FLOAT:         @out.WriteBoolean(true); break;
				case DataType.DOUBLE:        @out.WriteBoolean(true); break;
				// BIT has no null flag, so a null is written as a plain false, and this case
				// returns false where the others return null.
				case DataType.BIT:           @out.WriteBoolean(false); return false;
				case DataType.LONGVARCHAR:   @out.WriteBoolean(true); break; 
				case DataType.CHAR:          @out.WriteBoolean(true); break;
				case DataType.VARCHAR:       @out.WriteBoolean(true); break;
				case DataType.NUMERIC:       @out.WriteUTF(NULL_MARK);  break;
				case DataType.DECIMAL:       @out.WriteUTF(NULL_MARK);  break;
				// Date and time nulls put Int64.MinValue where the millisecond count would go.
				case DataType.DATE:          @out.WriteLong(Int64.MinValue); break;
				case DataType.TIME:          @out.WriteLong(Int64.MinValue); break;
				case DataType.TIMESTAMP:     @out.WriteLong(Int64.MinValue); break;
				// Binary types write an int 0; writeData has no binary case, so binary values go
				// through its default text path.
				case DataType.LONGVARBINARY: @out.WriteInt(0); break;
				case DataType.VARBINARY:     @out.WriteInt(0); break;
				case DataType.BINARY:        @out.WriteInt(0); break;
				case DataType.BLOB:          @out.WriteInt(0); break;

				default                      : @out.WriteBoolean(true); break;

			}
			return null;
		}

		protected override Object writeData(OZDataStream @out, object data, DataType type) {
			switch(type){
				case DataType.TINYINT: 
					// Both types are widened to a 4-byte int on the wire with no null flag,
					// matching writeNull.
					@out.WriteInt(OZString.ParseByte(data.ToString(), (byte) 0));
					break;
				case DataType.SMALLINT: 
					@out.WriteInt(OZString.ParseShort(data.ToString(), (short) 0));
					break;
				case DataType.INTEGER: 
					@out.WriteBoolean(false);
					@out.WriteInt(OZString.ParseInt(data.ToString(), 0));
					break;
				case DataType.BIGINT: 
					@out.WriteBoolean(false);
					@out.WriteLong(OZString.ParseLong(data.ToString(), (long) 0));
					break;
				case DataType.REAL: 
					@out.WriteBoolean(false);
					@out.WriteFloat(OZString.ParseFloat(data.ToString(), 0));
					break;
				case DataType.FLOAT: 
				case DataType.DOUBLE: 
					@out.WriteBoolean(false);
					@out.WriteDouble(OZString.ParseDouble(data.ToString(), 0));
					break;
				case DataType.BIT: 
					// Written as a bare boolean, the same single slot that writeNull fills.
					@out.WriteBoolean(OZString.ParseBool(data.ToString(), false));
					break;
				case DataType.LONGVARCHAR: 
				case DataType.CHAR: 
				case DataType.VARCHAR:{
					@out.WriteBoolean(false);
					// The encoded string is both written and returned as the new data value.
					data = Encode(Convert.ToString(data));
					@out.WriteUTF((String) data);
					break;
				}
				case DataType.NUMERIC: 
				case DataType.DECIMAL:
					@out.WriteUTF(Convert.ToString(data));
					break;
				case DataType.DATE: 
				case DataType.TIME: 
				case DataType.TIMESTAMP: {
					// Parsed to DateTime and written as milliseconds from
					// OZSystem.CalculateTimeInMillis; the parsed DateTime is returned instead of
					// the input.
					DateTime tsv = OZString.ParseDateTime(data, true) ; 
					@out.WriteLong(OZSystem.CalculateTimeInMillis(tsv)) ;
					data = tsv; 
					break;
				}
				case DataType.CLOB:{
					// An empty CLOB gets the null flag true, the same bytes a null CLOB would
					// produce.
					if(OZString.IsNullOrEmpty(data.ToString())){
						@out.WriteBoolean(true);
					}else{
						@out.WriteBoolean(false);
						data = Encode(Convert.ToString(data));
						@out.WriteUTF(Convert.ToString(data));
					}
					break;
				}
				default: {
					@out.WriteBoolean(false);
					data = Encode(Convert.ToString(data));
					@out.WriteUTF((String) data);
					break;
				}
			}

			// Returns the value as written, after any encoding or date parsing.
			return data;
 		}

		#endregion

		private static OZLog logger = OZLogManager.GetLogger("ByteArraySet");
	}
}
