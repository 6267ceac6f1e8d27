/*
 * Decodes one column value at a time from an OZDataStream into Value, using a Reader delegate
 * fixed when the field is built. The static constructor builds two type-to-reader tables, one for
 * the UTFSet protocol and one for all other protocols. A type missing from the chosen table falls
 * back to readString. Field descriptions travel in the layout Write produces and
 * GetField(ProtocolType, OZDataStream) reads back, while GetField(ProtocolType, RawField[]) builds
 * fields from RawField objects.
 */
using System;
using System.Collections;

using oz.dm;
using oz.framework.cp.io;
using oz.framework.db;
using oz.util;
using zskZ = IOUtil;

namespace oz.dm.mid
{
	internal class DataField : ITransportable
	{
		private delegate void Reader(DataField field, OZDataStream @in);

		private static Reader defaultReader;
		private static IDictionary utfReaders;
		private static IDictionary binaryReaders;

		internal static readonly string NULL_MARK;

		private static void readBinary(DataField field, OZDataStream @in)
		{
			byte[] data;
			zskZ.Read(out data, @in);
			// An empty byte array becomes null, so zero-length and null values read the same.
			field.Value = (data.Length == 0) ? null : (object) data;
		}

		private static void readUTF(DataField field, OZDataStream @in)
		{
			string val = @in.ReadUTF();
			// A value equal to NULL_MARK, which is DataSet.NULL_MARK, is stored as string.Empty.
			field.Value = (NULL_MARK.Equals(val)) ? string.Empty : val;
		}

		private static void readString(DataField field, OZDataStream @in)
		{
			// Flagged readers read a bool first, where NULL_FLAG (true) means null. A null string
			// becomes string.Empty, and readInt, readLong, readFloat and readDouble turn null into
			// zero of their type.
			bool isNull = @in.ReadBoolean();
			field.Value = (isNull) ? string.Empty : (object) @in.ReadUTF();
		}

		private static void readShort(DataField field, OZDataStream @in)
		{
			// This reader has no flag: a four-byte int equal to int.MinValue marks null and is
			// read as 0. TINYINT and SMALLINT use it in the byte array protocol.
			int val = @in.ReadInt();
			field.Value = (int.MinValue == val) ? 0 : (object) val;
		}

		private static void readInt(DataField field, OZDataStream @in)
		{
			bool isNull = @in.ReadBoolean();
			field.Value = (isNull) ? 0 : (object) @in.ReadInt();
		}

		private static void readLong(DataField field, OZDataStream @in)
		{
			bool isNull = @in.ReadBoolean();
			field.Value = (isNull) ? (object) (0L) : @in.ReadLong();
		}

		private static void readFloat(DataField field, OZDataStream @in)
		{
			bool isNull = @in.ReadBoolean();
			field.Value = (isNull) ? 0f : (object) @in.ReadFloat();
		}

		private static void readDouble(DataField field, OZDataStream @in)
		{
			bool isNull = @in.ReadBoolean();
			field.Value = (isNull) ? 0d : (object) @in.ReadDouble();
		}

		private static void readBool(DataField field, OZDataStream @in)
		{
			// BIT values carry no null flag in the byte array protocol.
			field.Value = @in.ReadBoolean();
		}

		private static void readDateTime(DataField field, OZDataStream @in)
		{
			long data = @in.ReadLong();

			// long.MinValue marks a null date, which yields null rather than a default value as
			// the numeric readers do.
			if (long.MinValue == data)
			{
				field.Value = null;
				return ;
			}
			field.Value = OZSystem.ToDateTime(data);
		}

		static DataField()
		{
			NULL_MARK = DataSet.NULL_MARK;

			//String Reader
			defaultReader = new Reader(readString);

			utfReaders = new Hashtable();
			binaryReaders = new Hashtable();

			// UTF protocol
			Reader utfReader = new Reader(readUTF);
			// In the UTF protocol every numeric, bit and date type arrives as text and keeps the
			// string readUTF returns.
			foreach (DataType type in new DataType[] {
				DataType.TINYINT, DataType.SMALLINT, DataType.INTEGER, DataType.BIGINT,
				DataType.REAL, DataType.FLOAT, DataType.DOUBLE, DataType.BIT,
				DataType.NUMERIC, DataType.DECIMAL, DataType.DATE, DataType.TIME, DataType.TIMESTAMP })
			{
				utfReaders[type] = utfReader;
			}

			Reader utfBinaryReader = new Reader(readBinary);
			foreach (DataType type in new DataType[] {
				DataType.BLOB, DataType.BINARY, DataType.VARBINARY, DataType.LONGVARBINARY })
			{
				utfReaders[type] = utfBinaryReader;
			}

			// Byte array protocol
			Reader shortReader = new Reader(readShort);
			binaryReaders[DataType.TINYINT] = shortReader;
			binaryReaders[DataType.SMALLINT] = shortReader;
			binaryReaders[DataType.INTEGER] = new Reader(readInt);
			binaryReaders[DataType.BIGINT] = new Reader(readLong);
			binaryReaders[DataType.REAL] = new Reader(readFloat);

			Reader doubleReader = new Reader(readDouble);
			binaryReaders[DataType.FLOAT] = doubleReader;
			binaryReaders[DataType.DOUBLE] = doubleReader;
			binaryReaders[DataType.BIT] = new Reader(readBool);

			Reader binaryReader = new Reader(readBinary);
			foreach (DataType type in new DataType[] {
				DataType.BLOB, DataType.BINARY, DataType.VARBINARY, DataType.LONGVARBINARY })
			{
				binaryReaders[type] = binaryReader;
			}

			// NUMERIC and DECIMAL are read as text in both protocols.
			Reader numericReader = new Reader(readUTF);
			binaryReaders[DataType.NUMERIC] = numericReader;
			binaryReaders[DataType.DECIMAL] = numericReader;

			Reader dateTimeReader = new Reader(readDateTime);
			binaryReaders[DataType.DATE] = dateTimeReader;
			binaryReaders[DataType.TIME] = dateTimeReader;
			binaryReaders[DataType.TIMESTAMP] = dateTimeReader;
		}

		internal DataField(ProtocolType protocolType, OZFieldType fieldType, DataType dataType, string fieldName, bool isParameter) : base()
		{
			this.m_fieldType = fieldType;
			this.m_dataType = dataType;
			this.m_fieldName = fieldName;
			this.m_isParameter = isParameter;

			IDictionary readerMap = (ProtocolType.UTFSet == protocolType) ? utfReaders : binaryReaders;
			// A VARCHAR field, for example, gets readString under either protocol, since neither
			// table holds VARCHAR.
			m_reader = readerMap[dataType] as Reader;
			if (m_reader == null)
			{
				m_reader = defaultReader;
			}
		}

		private string m_fieldName;

		internal string FieldName
		{
			get
			{
				return m_fieldName;
			}
			set
			{
				m_fieldName = value;
			}
		}

		private bool m_isParameter;

		internal bool IsParameter
		{
			get
			{
				return m_isParameter;
			}
			set
			{
				m_isParameter = value;
			}
		}

		private DataType m_dataType;

		internal DataType DataType
		{
			get
			{
				return m_dataType;
			}
		}

		private object m_value;

		internal object Value
		{
			get
			{
				return m_value;
			}
			set
			{
				m_value = value;
			}
		}

		internal string Name
		{
			get
			{
				return FieldName;
			}
		}

		private OZFieldType m_fieldType;

		internal OZFieldType FieldType
		{
			get
			{
				return m_fieldType;
			}
		}

		private string m_expression;

		internal string Expression
		{
			set
			{
				m_expression = value;
			}
		}

		internal DateTime GetDateTime()
		{
			// Value must be a DateTime or a boxed long; any other content makes the cast throw.
			return (m_value is DateTime) ? ((DateTime) m_value) : OZSystem.ToDateTime((long) m_value);
		}

		internal string GetString()
		{
			// Calculated Field
			if (OZFieldType.CALCULEATED == m_fieldType)
			{
				return m_expression;
			}

			// Data Field
			return (m_value == null) ? string.Empty : m_value.ToString();
		}

		private Reader m_reader;

		public void Read(OZDataStream @in)
		{
			m_reader(this, @in);
		}

		internal static DataField[] GetField(ProtocolType protocolType, RawField[] rawFields)
		{
			int rawFieldCount = OZCollection.GetLength(rawFields);
			DataField[] fields = new DataField[rawFieldCount];

			for (int i = 0; i < rawFieldCount; i++)
			{
				fields[i] = new DataField(protocolType, rawFields[i].FieldType, rawFields[i].DataType, rawFields[i].Name, rawFields[i].IsParameter);
				// Every raw field's Expression is copied, even for non-calculated fields, though
				// Write sends it only for calculated ones.
				fields[i].Expression = rawFields[i].Expression;
			}

			return fields;
		}

		internal static DataField GetField(ProtocolType protocolType, OZDataStream @in)
		{
			// The read order matches Write: field type, data type, name, parameter flag, then an
			// expression only for calculated fields.
			OZFieldType fieldType = (OZFieldType) @in.ReadInt();
			DataType dataType = (DataType) @in.ReadInt();
			string fieldName = @in.ReadUTF();
			bool isParameter = @in.ReadBoolean();

			DataField field = new DataField(protocolType, fieldType, dataType, fieldName, isParameter);

			if (OZFieldType.CALCULEATED == fieldType)
			{
				field.Expression = @in.ReadUTF();
			}

			return field;
		}

		public void Write(OZDataStream @out)
		{
			@out.WriteInt((System.Enum) m_fieldType);
			@out.WriteInt((System.Enum) m_dataType);
			@out.WriteUTF(m_fieldName);
			@out.WriteBoolean(m_isParameter);
			if (OZFieldType.CALCULEATED == m_fieldType)
			{
				@out.WriteUTF(m_expression);
			}
		}

		/// <summary>
		/// These constants name the bool prefix the flagged readers consume.
		/// </summary>
		internal const bool NULL_FLAG = true;
		internal const bool NOT_NULL_FLAG = false;
	}
}
