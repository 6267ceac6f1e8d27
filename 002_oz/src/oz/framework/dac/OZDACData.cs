/*
 * Carries one field of a DAC response: its name, SQL type, null flag and value. Read fills these
 * from a stream in that order and decodes the value by type. Write is unsupported, so the object
 * is only received, never sent. FieldData, ToString and Encode then expose or rework the decoded
 * value.
 */
using System;

using oz.framework.cp.io;
using oz.framework.db;
using oz.util;
using OZExceptionFactory = OZServiceExceptions;
using OZCompressUtil = IOUtil;

namespace oz.framework.dac {

    /// <summary>
    /// DAC 응답에 대한 전송 객체
    /// </summary>
    public class OZDACData : ITransportable {
        /// <summary>
        /// 필드명
        /// </summary>
        private string m_fieldName;
        /// <summary>
        /// 필드 데이트 타입
        /// </summary>
        private DataType m_fieldType;
        /// <summary>
        /// NULL flag
        /// </summary>
        private bool m_isNull;
        /// <summary>
        /// field data
        /// </summary>
        private object m_data;

        /// <summary> 기본 생성자 </summary>
        public OZDACData() { }

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="fieldName">필드명</param>
        /// <param name="fieldType">필드 데이트 타입</param>
        /// <param name="isNull">NULL flag</param>
        /// <param name="data">field data</param>
        internal OZDACData(string fieldName, DataType fieldType, bool isNull, object data) {
            m_fieldName = fieldName;
            m_fieldType = fieldType;
            // The null flag is kept apart from data, so a field can report null even when a data
            // object is set.
            m_isNull = isNull;
            m_data = data;
        }

        /// <summary>
        /// 필드명을 가져오거나 설정한다.
        /// </summary>
        public string FieldName {
            get { return m_fieldName; }
            set { m_fieldName = value; }
        }

        /// <summary>
        /// 필드 데이트 타입을 가져오거나 설정한다.
        /// </summary>
        public DataType FieldType {
            get { return m_fieldType; }
            set { m_fieldType = value; }
        }
        
        /// <summary>
        /// NULL flag를 가져오거나 설정한다.
        /// </summary>
        public bool IsNull {
            get { return m_isNull; }
            set { m_isNull = value; }
        }

        /// <summary>
        /// field data를 가져오거나 설정한다.
        /// </summary>
        public Object FieldData {
            get {
                // A null field reports DBNull.Value rather than null, and m_data is ignored while
                // the flag is set.
                if(!m_isNull) return m_data;
                return System.DBNull.Value;
            }
            set { m_data = value; }
        }

        #region ITransportable Members
        /// <summary>
        /// 문자열로 변환한다.
        /// </summary>
        /// <returns>문자열</returns>
        public override string ToString() {
            // Returns null, not an empty string, for a null field.
            if(m_isNull) return null;

            switch(m_fieldType) {
            case DataType.BIT:
                // Expects m_data to be a boxed bool, as read produces for BIT; true gives "1".
                if((bool) m_data) return "1";
                return "0";
            case DataType.TINYINT:
            // These break out to the general ToString below, the same as unlisted types.
            case DataType.BIGINT:
                break;
            case DataType.BINARY:
            case DataType.VARBINARY:
            case DataType.LONGVARBINARY:
            case DataType.BLOB:
                // Binary content is never rendered; a fixed placeholder text is returned.
                return "<BinaryData>";
            }

            return m_data.ToString();
        }

        /// <summary>
        /// 문자열을 지정된 character set으로 인코딩한다.
        /// </summary>
        /// <param name="decode">디코드할 charset</param>
        /// <param name="encode">인코딩할 charset</param>
        internal void Encode(String decode, String encode){
            // Re-encodes only text-like types. CHAR, VARCHAR, LONGVARCHAR, CLOB and any type not
            // listed fall to default, while numbers, dates and binaries keep their value.
            switch(m_fieldType){
                case DataType.DECIMAL          : break;
                case DataType.TINYINT          : break;
                case DataType.SMALLINT         : break;
                case DataType.INTEGER          : break;
                case DataType.BIGINT           : break;
                case DataType.REAL             : break;
                case DataType.FLOAT            : break;
                case DataType.DOUBLE           : break;
                case DataType.BIT              : break;
                case DataType.LONGVARBINARY    : break;
                case DataType.VARBINARY        : break;
                case DataType.BINARY           : break;
                case DataType.NUMERIC          : break;
                case DataType.DATE             : break;
                case DataType.TIME             : break;
                case DataType.TIMESTAMP        : break;
                case DataType.BLOB             : break;

                default                        :
                    // Calls ToString on m_data, so the field must hold a non-null value here.
                    m_data = OZString.Encode(m_data.ToString(), decode, encode);
                    break;

            }
        }

        ///<summary>
        /// 입력 스트림에서부터 데이타를 읽는다.
        /// XmlDataSet의 read와 동일
        ///</summary>
        ///<param name="in">입력 스트림</param>
        public void Read(OZDataStream @in) {
            // Wire order is the name string, the type as an int, the null flag, and then the value
            // only when the flag is false.
            m_fieldName = @in.ReadString();
            m_fieldType = (DataType) @in.ReadInt();
            m_isNull = @in.ReadBoolean();
            if(!m_isNull) m_data = read(m_fieldType, @in);
        }

        /// <summary>
        /// 지원하지 않음
        /// </summary>
        /// <param name="out">지원하지 않음</param>
        public void Write(OZDataStream @out) {
            throw OZExceptionFactory.NotSupportedMethodException;
        }

        #endregion

        #region internal static methods
        /// <summary>
        /// 입력 스트림에서부터 지정한 SQL 타입으로 값을 읽는다.
        /// </summary>
        /// <param name="fieldType">SQL 타입</param>
        /// <param name="in">입력 스트림</param>
        /// <returns>읽어들인 데이타</returns>
        private static Object read(DataType fieldType, OZDataStream @in) {
            switch(fieldType){
                // TINYINT is read as a short, like SMALLINT, so both come back boxed as short.
                case DataType.TINYINT     : return @in.ReadShort();
                case DataType.SMALLINT    : return @in.ReadShort();
                case DataType.INTEGER     : return @in.ReadInt();
                case DataType.BIGINT      : return @in.ReadLong();
                case DataType.REAL        : return @in.ReadFloat();
                // FLOAT is read as a double, like DOUBLE; only REAL is single precision.
                case DataType.FLOAT       : return @in.ReadDouble();
                case DataType.DOUBLE      : return @in.ReadDouble();
                case DataType.BIT         : return @in.ReadBoolean();
                case DataType.LONGVARBINARY: 
                case DataType.VARBINARY:
                case DataType.BINARY:
                case DataType.BLOB: 
                    // Binary payloads arrive as gzip data and are decompressed into a byte array.
                    return OZCompressUtil.ReadGZip(@in).ToArray();
                case DataType.NUMERIC:
                case DataType.DECIMAL:
                    string text = @in.ReadUTF(); 
                    // Empty text gives a boxed int 0 rather than a decimal; other text goes
                    // through decimal.Parse with the current culture.
                    return OZString.IsNullOrEmpty(text) ? (object)0 : decimal.Parse(text);
                case DataType.DATE        :
                case DataType.TIME        :
                case DataType.TIMESTAMP   :
                    // Dates arrive as a long and are converted by OZSystem.ToDateTime, so all
                    // three types yield a DateTime.
                    return OZSystem.ToDateTime(@in.ReadLong());
                case DataType.CLOB        :
                    // A CLOB is a gzip block whose decompressed bytes hold one UTF string, read
                    // through a second stream.
                    return new OZDataStream(OZCompressUtil.ReadGZip(@in)).ReadUTF();
                // Character and any other types arrive as a single UTF string.
                default                   : return @in.ReadUTF();
            }
        }

        #endregion
    }
}
