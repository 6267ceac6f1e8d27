using System;
using System.Collections;

using oz.dm.meta;
using oz.framework.cp.io;
using oz.framework.db;
using oz.util;

namespace oz.framework.dac
{
	/// <summary>
	/// One data action on a data set: its kind, the set name, an extra argument, the source and
	/// destination rows, and the master parameters (referencing fields) of the set.
	/// </summary>
	public class OZDACItem
	{
		private zDeZ m_type;
		private string m_dataSetName;
		private string m_extraArgument;
		private OZDACData[] m_source = new OZDACData[0];
		private OZDACData[] m_destination = new OZDACData[0];
		private OZFieldCollections m_referencingFields;

		public OZDACItem()
		{
		}

		internal zDeZ Type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		public string DataSetName
		{
			get { return m_dataSetName; }
			set { m_dataSetName = value; }
		}

		public string ExtraArgument
		{
			get { return m_extraArgument; }
			set { m_extraArgument = value; }
		}

		/// <summary>New values: the row of an insert, the values set by an update.</summary>
		public OZDACData[] Source
		{
			get { return m_source; }
			set { m_source = value; }
		}

		/// <summary>Condition: the key values of a delete or of the row an update changes.</summary>
		public OZDACData[] Destination
		{
			get { return m_destination; }
			set { m_destination = value; }
		}

		public OZFieldCollections ReferencingFields
		{
			get { return m_referencingFields; }
			set { m_referencingFields = value; }
		}

		/// <summary>
		/// Layout: type, set name, extra argument, source row, destination row.
		/// </summary>
		internal void Read3(OZDataStream @in)
		{
			m_type = (zDeZ)@in.ReadInt();
			m_dataSetName = @in.ReadString();
			m_extraArgument = @in.ReadString();
			m_source = readRow(@in);
			m_destination = readRow(@in);
		}

		/// <summary>
		/// Read3 followed by the master parameters: per master set a count of fields, each field
		/// as name, type and value text.
		/// </summary>
		internal void Read4(OZDataStream @in)
		{
			Read3(@in);
			int sets = @in.ReadInt();
			if (sets < 0)
			{
				m_referencingFields = null;
				return;
			}
			m_referencingFields = new OZFieldCollections(sets);
			for (int i = 0; i < sets; i++)
			{
				OZFieldCollection fields = new OZFieldCollection();
				int count = @in.ReadInt();
				for (int j = 0; j < count; j++)
				{
					OZBasicDataField field = new OZBasicDataField();
					field.FieldName = @in.ReadString();
					field.FieldType = (DataType)@in.ReadInt();
					field.Value = @in.ReadString();
					fields.Add(field);
				}
				m_referencingFields.Add(fields);
			}
		}

		private static OZDACData[] readRow(OZDataStream @in)
		{
			int count = @in.ReadInt();
			if (count < 0)
			{
				return new OZDACData[0];
			}
			OZDACData[] row = new OZDACData[count];
			for (int i = 0; i < count; i++)
			{
				row[i] = new OZDACData();
				row[i].Read(@in);
			}
			return row;
		}

		/// <summary>The client half of Read4.</summary>
		internal void Write4(OZDataStream @out)
		{
			@out.WriteInt((int)m_type);
			@out.WriteString(m_dataSetName);
			@out.WriteString(m_extraArgument);
			writeRow(@out, m_source);
			writeRow(@out, m_destination);
			if (m_referencingFields == null)
			{
				@out.WriteInt(-1);
				return;
			}
			@out.WriteInt(m_referencingFields.Count);
			for (int i = 0; i < m_referencingFields.Count; i++)
			{
				OZFieldCollection fields = m_referencingFields[i];
				@out.WriteInt(fields.Count);
				for (int j = 0; j < fields.Count; j++)
				{
					OZField field = fields[j];
					@out.WriteString(field.FieldName);
					@out.WriteInt((int)field.FieldType);
					@out.WriteString(field.Value == null ? null : field.Value.ToString());
				}
			}
		}

		private static void writeRow(OZDataStream @out, OZDACData[] row)
		{
			if (row == null)
			{
				@out.WriteInt(-1);
				return;
			}
			@out.WriteInt(row.Length);
			foreach (OZDACData data in row)
			{
				writeData(@out, data);
			}
		}

		/// <summary>One field in the layout OZDACData.Read takes.</summary>
		private static void writeData(OZDataStream @out, OZDACData data)
		{
			object value = data.FieldData;
			bool isNull = data.IsNull || value == null || value is DBNull;
			@out.WriteString(data.FieldName);
			@out.WriteInt((int)data.FieldType);
			@out.WriteBoolean(isNull);
			if (isNull)
			{
				return;
			}
			switch (data.FieldType)
			{
				case DataType.TINYINT:
				case DataType.SMALLINT:
					@out.WriteShort(Convert.ToInt16(value));
					break;
				case DataType.INTEGER:
					@out.WriteInt(Convert.ToInt32(value));
					break;
				case DataType.BIGINT:
					@out.WriteLong(Convert.ToInt64(value));
					break;
				case DataType.REAL:
					@out.WriteFloat(Convert.ToSingle(value));
					break;
				case DataType.FLOAT:
				case DataType.DOUBLE:
					@out.WriteDouble(Convert.ToDouble(value));
					break;
				case DataType.BIT:
					@out.WriteBoolean(Convert.ToBoolean(value));
					break;
				case DataType.LONGVARBINARY:
				case DataType.VARBINARY:
				case DataType.BINARY:
				case DataType.BLOB:
					IOUtil.WriteGZip(new System.IO.MemoryStream((byte[])value), @out);
					break;
				case DataType.NUMERIC:
				case DataType.DECIMAL:
					@out.WriteUTF(Convert.ToDecimal(value).ToString(System.Globalization.CultureInfo.InvariantCulture));
					break;
				case DataType.DATE:
				case DataType.TIME:
				case DataType.TIMESTAMP:
					@out.WriteLong(OZSystem.CalculateTimeInMillis(Convert.ToDateTime(value)));
					break;
				case DataType.CLOB:
					System.IO.MemoryStream text = new System.IO.MemoryStream();
					new OZDataStream(text).WriteUTF(value.ToString());
					text.Position = 0;
					IOUtil.WriteGZip(text, @out);
					break;
				default:
					@out.WriteUTF(value.ToString());
					break;
			}
		}

		/// <summary>Count, then items in Read4 layout (the client half of ReadArray2).</summary>
		internal static void WriteArray2(OZDataStream @out, OZDACItem[] items)
		{
			@out.WriteInt(items == null ? 0 : items.Length);
			if (items != null)
			{
				foreach (OZDACItem item in items)
				{
					item.Write4(@out);
				}
			}
		}

		/// <summary>Count, then items in Read3 layout.</summary>
		internal static void ReadArray(OZDataStream @in, out OZDACItem[] items)
		{
			items = new OZDACItem[Math.Max(0, @in.ReadInt())];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = new OZDACItem();
				items[i].Read3(@in);
			}
		}

		/// <summary>Count, then items in Read4 layout.</summary>
		internal static void ReadArray2(OZDataStream @in, out OZDACItem[] items)
		{
			items = new OZDACItem[Math.Max(0, @in.ReadInt())];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = new OZDACItem();
				items[i].Read4(@in);
			}
		}

		/// <summary>Count, then per item a flag telling whether master parameters follow.</summary>
		internal static void ReadArray3(OZDataStream @in, out OZDACItem[] items)
		{
			items = new OZDACItem[Math.Max(0, @in.ReadInt())];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = new OZDACItem();
				if (@in.ReadBoolean())
				{
					items[i].Read4(@in);
				}
				else
				{
					items[i].Read3(@in);
				}
			}
		}
	}
}
