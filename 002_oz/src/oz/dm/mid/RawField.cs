/*
 * Holds one field's type, name, parameter flag and expression, and reads or writes them in the
 * same order as DataField.Write and DataField.GetField. DataField.GetField turns an array of these
 * into decoding fields.
 */
using oz.dm;
using oz.framework.cp.io;
using oz.framework.db;
using oz.util;

namespace oz.dm.mid
{
	internal class RawField : ITransportable
	{

		private OZFieldType m_fieldType;

		private string m_name;

		private bool m_isParameter;

		public OZFieldType FieldType
		{
			get
			{
				return m_fieldType;
			}
			set
			{
				this.m_fieldType = value;
			}
		}

		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				this.m_name = value;
			}
		}

		/// <summary>
		/// New fields default to VARCHAR with an empty expression.
		/// </summary>
		private DataType m_dataType = DataType.VARCHAR;

		public DataType DataType
		{
			get
			{
				return m_dataType;
			}
			set
			{
				this.m_dataType = value;
			}
		}

		public bool IsParameter
		{
			get
			{
				return m_isParameter;
			}
			set
			{
				this.m_isParameter = value;
			}
		}

		private string m_expression = string.Empty;

		public string Expression
		{
			get
			{
				return m_expression;
			}
			set
			{
				m_expression = value;
			}
		}

		public RawField() : base()
		{
		}

		/// <summary>
		/// Set leaves Expression unchanged.
		/// </summary>
		public void Set(OZFieldType fieldType, string name, DataType dataType, bool isParam)
		{
			this.m_fieldType = fieldType;
			this.m_name = name;
			this.m_dataType = dataType;
			this.m_isParameter = isParam;
		}

		public void Read(OZDataStream @in)
		{
			this.m_fieldType = (OZFieldType) @in.ReadInt();
			this.m_dataType = (DataType) @in.ReadInt();
			this.m_name = @in.ReadUTF();
			this.m_isParameter = @in.ReadBoolean();
			// The expression is read only for calculated fields; otherwise the current value,
			// empty by default, stays.
			if (m_fieldType == OZFieldType.CALCULEATED)
			{
				m_expression = @in.ReadUTF();
			}
		}

		public void Write(OZDataStream @out)
		{
			@out.WriteInt((int) m_fieldType);
			@out.WriteInt((int) m_dataType);
			@out.WriteUTF(m_name);
			@out.WriteBoolean(m_isParameter);
			if (m_fieldType == OZFieldType.CALCULEATED)
			{
				@out.WriteUTF(m_expression);
			}
		}
	}
}
