/*
 * Holds one data-module column value, taken from the VALUE attribute, and converts it on demand.
 * Every typed getter parses the text that GetString produces, and a null value yields 0, false or
 * a zero-tick DateTime instead of throwing.
 */
using System;
using oz.util;
using FieldClassID = oz.dm.meta.OZClassID;

namespace oz.dm.meta {

	/// <summary>
	/// 데이타 모듈의 하나의 컬럼에 대한 정보를 가지는 객체
	/// </summary>
	public class OZBasicDataField : OZField{
		public OZBasicDataField() { }
		
		/// <summary>
		/// 데이터 필드의 타입을 반환한다.
		/// </summary>
		/// <returns> 데이터 필드의 타입</returns>
		public override OZFieldType Type=> OZFieldType.DATA;

		public override string GetString(){ 
			// A DateTime is formatted through OZData.Format so GetDateTime can parse the same text
			// back with OZData.ParseDate; a null value becomes an empty string.
			if(m_value != null){
				if(m_value is DateTime) return OZData.Format((DateTime) m_value);
				return m_value.ToString();
			}else return String.Empty;
		}

		public override bool IsNull{
			get{ return null == m_value; }
		}  
		public override DateTime GetDateTime(){ 
			if(IsNull) return new DateTime(0);
			return OZData.ParseDate(this.GetString()); 
		}

		public override byte   GetByte(){ 
			if(IsNull) return 0;
			// Parsing is strict, so text such as "12.5" makes GetByte, GetShort, GetInt and
			// GetLong throw a format exception.
			return Byte.Parse(GetString()); 
		}
		public override short  GetShort(){ 
			if(IsNull) return 0;
			return Int16.Parse(GetString()); 
		}
		public override int    GetInt(){ 
			if(IsNull) return 0;
			return Int32.Parse(GetString()); 
		}

		public override long  GetLong(){ 
			if(IsNull) return 0;
			return Int64.Parse(GetString()); 
		}

		public override float  GetFloat(){ 
			if(IsNull) return 0;
			return Single.Parse(GetString()); 
		}
		public override double GetDouble(){ 
			if(IsNull) return 0;
			return Double.Parse(GetString()); 
		}

		public override bool   GetBoolean(){ 
			if(IsNull) return false;
			// Only a case-insensitive "true" gives true; "1" or "yes" give false.
			return OZString.EqualsIgnoreCase("true", GetString());
		}

		internal override OZAttributeList Attribute {
			set{
				base.Attribute = value;
				// The base setter runs first, then the column value is copied from the VALUE
				// attribute of the same list.
				m_value = value["VALUE"];
			}
		}

		internal override FieldClassID ClassID => FieldClassID.BasicDataField;
		
		internal static OZBasicDataField[] ToArray(System.Collections.ICollection col){
			// Null input gives null rather than an empty array.
			if( col == null)    return null; 
        
			OZBasicDataField[] array = new OZBasicDataField[col.Count];
			col.CopyTo(array, 0);
			return array;
		}
	}
}
