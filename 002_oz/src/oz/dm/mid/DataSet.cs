/*
 * Collects one result set as bytes in m_stream and keeps, for each row, a zGcZ entry giving that
 * row's position and length. Rows are marked in one of two ways. SetStartPosition followed by Next
 * measures each row by how much the stream grew. Setting RowCount pre-creates entries that
 * SetRecordInfo then fills in order. FillData and FillDataRealTime handle nulls and binary types
 * here and pass other values to the subclass's writeNull and writeData. WriteHeader, WriteRecords
 * and WriteData emit the header, record table and row bytes.
 */
using System;
using System.IO;
using System.Data;
using System.Collections;

using oz.dm;
using oz.framework.cp.io;
using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.util;
using zskZ = IOUtil;
using zkkZ = BufPool;
using zGcZ = RecordInfo;

namespace oz.dm.mid
{
	public abstract class DataSet
	{

		internal const bool NULL_FLAG = true;

		internal const bool NOT_NULL_FLAG = false;

		protected int m_rowCount;

		protected int m_rawDataSize; // Data size for internal memory block

		protected OZDataStream m_stream; // RAW DATA SET

		private int m_index;

		protected int m_setID; // SET ID

		private zFcZ m_meta;

		private int m_tempPosition;

		private string m_dbCharSet;

		private string m_ozCharSet;

		internal zHcZ[] m_rowValues;

		internal abstract ProtocolType DataSetType { get; }
		internal abstract String ProtocolName { get; }

		protected abstract object writeNull(OZDataStream out_Renamed, DataType type);

		protected abstract object writeData(OZDataStream out_Renamed, object data, DataType type);

		internal int RawDataSize
		{
			get
			{
				return m_rawDataSize;
			}
			set
			{
				this.m_rawDataSize = value;
			}
		}

		internal OZDataStream OutputStream
		{
			set
			{
				this.m_stream = value;
			}
			get
			{
				return m_stream;
			}
		}

		internal zFcZ MetaSet
		{
			set
			{
				this.m_meta = value;
			}
			get
			{
				return m_meta;
			}
		}

		internal int SetID
		{
			set
			{
				this.m_setID = value;
			}
			get
			{
				return m_setID;
			}
		}

		internal int RowCount
		{
			set
			{
				// Setting RowCount rebuilds the list with that many blank entries, dropping any
				// spans already stored.
				m_rowCount = value;
				initRecordInfos();
			}
			get
			{
				return m_rowCount;
			}
		}

		private void  initRecordInfos()
		{
			if ( m_recordInfos != null)
				m_recordInfos.Clear();
			else
				m_recordInfos = new System.Collections.ArrayList();

			for ( int i = 0; i < m_rowCount; i++ ) 
				m_recordInfos.Add(new zGcZ() );
		}

		internal void SetRecordInfo(int length, int pos)
		{
			// With zero rows there are no entries, so the call does nothing. Otherwise it fills
			// the entry at m_index and moves on.
			if (m_rowCount == 0)
				return;

			zGcZ recInfo = (zGcZ) m_recordInfos[m_index];
			recInfo.Position = pos;
			recInfo.Length = length;
			m_index++;
		}

		internal System.Collections.IList RecordInfos
		{
			get
			{
				return m_recordInfos;
			}
			set
			{
				m_recordInfos = value;
			}
		}

		internal void Reset()
		{
			// The index wraps to 0 only after every entry has been filled; a partly filled set
			// keeps its place.
			if (m_index == m_rowCount)
				m_index = 0;
		}

		internal void  ReadRecords(OZDataStream in_Renamed)
		{
			// Entries are rebuilt when the list is missing or shorter than the row count read by
			// ReadHeader, so each row has an entry to read into.
			if (null == m_recordInfos || m_recordInfos.Count < m_rowCount)
				initRecordInfos();

			zGcZ recInfo;

			for (int row = 0; row < m_rowCount; row++)
			{
				recInfo = (zGcZ) m_recordInfos[row];
				recInfo.Read(in_Renamed);
			}
		}

		internal void  ReadRecords(OZDataStream in_Renamed, int offset)
		{

			zGcZ recInfo;
			for (int row = 0; row < m_rowCount; row++)
			{
				recInfo = (zGcZ) m_recordInfos[row];
				recInfo.Read(in_Renamed, offset);
			}
		}

		internal void  ReadHeader(OZDataStream in_Renamed)
		{
			m_rawDataSize = in_Renamed.ReadInt(); // RAW DATA SIZE
			// m_rowCount is set directly, bypassing the RowCount setter, so existing entries stay
			// until ReadRecords checks them.
			m_rowCount = in_Renamed.ReadInt(); // RECORD COUNT
			in_Renamed.ReadUTF(); // NOT USED...
		}

		internal void  WriteRecords(OZDataStream out_Renamed, BindingUnit unit)
		{
			int offset = 0;

			zGcZ rec;

			for (int i = 0; i < m_rowCount; i++)
			{
				rec = (zGcZ) m_recordInfos[i];
				// Each entry's Write result is added to offset, which is then passed to the next
				// entry.
				offset += rec.Write(out_Renamed, offset, unit);
			}
		}

		internal void  WriteHeader(OZDataStream out_Renamed)
		{
			// A raw size of 0 is replaced by the current stream length (0 with no stream) and
			// kept. For example, 5120 bytes written gives a header of 5120, the row count and an
			// empty string.
			if ( m_rawDataSize == 0 )
				m_rawDataSize = (null == m_stream) ? 0 : (int) m_stream.Length;

			out_Renamed.WriteInt(m_rawDataSize); // RAW DATA SIZE
			out_Renamed.WriteInt(m_rowCount); // RECORD COUNT
			out_Renamed.WriteUTF(String.Empty); // NOT USED...
		}

		internal void WriteCacheHeader(OZDataStream out_Renamed)
		{
			WriteHeader(out_Renamed);
		}

		internal void WriteDM(byte[] buffer, int offset, int length)
		{
			m_stream.Write(buffer, offset, length);
		}

		internal void  WriteData(OZDataStream out_Renamed, OZDataStream out2)
		{
			zGcZ rec = null;
			for (int i = 0; i < m_rowCount; i++)
			{
				rec = (zGcZ) m_recordInfos[i];
				// Copies each row's bytes from out2's base stream, at the row's Position and
				// Length, into out_Renamed in row order.
				zskZ.Transfer(out2.BaseStream, out_Renamed, rec.Position,
					rec.Length);
			}
		}

		internal void  Close()
		{
			zskZ.Finalize(m_stream);
			m_stream = null;
		}

		internal void  SetStartPosition()
		{
			m_tempPosition = (int) m_stream.Length;
		}

		internal void  Next()
		{
			if (null == m_recordInfos)
				m_recordInfos = new System.Collections.ArrayList();

			// Each row is measured from the stream growth since the last mark. Starting at 0 and
			// ending at 37 bytes gives an entry (0, 37), and the next row starts at 37.
			m_rowCount++;
			int tempEndPosition = (int) m_stream.Length;

			zGcZ rec = new zGcZ();
			rec.Position = m_tempPosition;
			rec.Length = tempEndPosition - m_tempPosition;
			m_recordInfos.Add(rec);

			m_tempPosition = tempEndPosition;
		}

		internal void  NextRealTime()
		{
			m_rowCount++;
		}

		protected System.Collections.IList m_recordInfos = new System.Collections.ArrayList();
          
		private bool m_notNeedToEncode = true;

		internal DataSet()
		{
		}

		internal DataSet(zFcZ meta)
		{
			m_meta = meta;
		}

		internal void Endup()
		{
		}

		internal Object FillData(Object data, String name, DataType type)
		{
			return FillDataRealTime(m_stream, data, name, type);
		}

		internal Object FillDataRealTime(OZDataStream out_Renamed, Object data, String name, DataType type)
		{
			// Nulls go to the subclass's writeNull, whose result is returned as is.
			if (OZData.IsNull(data))
				return writeNull(out_Renamed, type);

			switch (type)
			{
				case DataType.LONGVARBINARY :
				case DataType.VARBINARY :
				case DataType.BINARY :
				case DataType.BLOB :
					// Binary columns take byte arrays directly; other values are written as the
					// bytes of their string form, and null is returned.
					if (!(data is byte[]))
						data = OZString.ToByteArray(data.ToString());

					zskZ.Write((byte[]) data, out_Renamed);
					return null;

				default :
					return writeData(out_Renamed, data, type);
			}
		}

		internal Object FillData(IDataReader reader, String name, DataType type)
		{
			return FillDataRealTime(m_stream, reader, name, type);
		}

		internal Object FillDataRealTime(OZDataStream out_Renamed, IDataReader reader, String name, DataType type)
		{
			switch (type)
			{
				case DataType.LONGVARBINARY :
				case DataType.VARBINARY :
				case DataType.BINARY :
				case DataType.BLOB :
					break;

				default :
					Object value = reader[name];
					if (OZData.IsNull(value))
						return writeNull(out_Renamed, type);

					return writeData(out_Renamed, value, type);
			}

			int ordinal = reader.GetOrdinal(name);
			bool streamed = ordinal >= 0;

			if (streamed)
			{
				// A database null in a binary column is written as a length of 0 and nothing else.
				if (reader.IsDBNull(ordinal))
				{
					out_Renamed.WriteInt(0);
					return null;
				}

				byte[] buffer = null;
				bool pooled = false;
				bool prefixWritten = false;
				try
				{
					try
					{
						// GetBytes with a null buffer gives the value's total length. Values above
						// 8192 bytes get a buffer a quarter that size and others a pooled buffer,
						// so 20000 bytes are copied in four 5000-byte chunks after the length
						// prefix.
						int totalLength = (int) reader.GetBytes(ordinal, 0L, null, 0, 0);
						if (totalLength > 8192)
						{
							buffer = new byte[totalLength / 4];
							buffer.Initialize();
						}
						else
						{
							buffer = zkkZ.XtAq();
							pooled = true;
						}

						out_Renamed.WriteInt(totalLength);
						prefixWritten = true;

						int position = 0;
						int count = 0;
						int remaining = totalLength;
						while (remaining > 0)
						{
							count = (remaining < buffer.Length) ? remaining : buffer.Length;
							reader.GetBytes(ordinal, position, buffer, 0, count);
							out_Renamed.Write(buffer, 0, count);
							position += count;
							remaining -= count;
						}
					}
					catch (IOException)
					{
						// Output IO errors propagate. Any other failure before the length prefix is
						// written falls back to reading the whole value by name.
						throw;
					}
					catch (Exception)
					{
						// Once the length prefix is written, partial output already exists, so the
						// error is rethrown. Before that point, streamed is cleared and the value
						// is read whole below.
						if (prefixWritten)
							throw;
						streamed = false;
					}
				}
				finally
				{
					if (pooled)
						zkkZ.ReleaseBuffer(buffer);
					else
						buffer = null;
				}
			}

			if (!streamed)
			{
				Object raw = reader[name];
				if (!(raw is byte[]))
					raw = OZString.ToByteArray(raw.ToString());

				zskZ.Write((byte[]) raw, out_Renamed);
			}

			return null;
		}

		internal void FillDataForShadowORG(byte[] data, int offset, int length)
		{
			m_stream.Write(data, offset, length);
		}

		internal void  SetRowData(String name, DataType type, Object val, int length, int index)
		{
			// The array is sized by length on the first call only; later calls reuse it and update
			// existing entries through Set.
			if (null == m_rowValues )
				m_rowValues = new zHcZ[length];

			if (null == m_rowValues[index] )
				m_rowValues[index] = new zHcZ(name, type, val);
			else
				m_rowValues[index].Set(name, type, val);
		}

		internal Object  GetRowDataValue(int index)
		{
			return m_rowValues[index].Value;
		}

		internal String Encode(String src)
		{
			try
			{
				// On NotSupportedException the method returns a message string instead of the
				// converted text.
				return OZString.Encode(src, m_dbCharSet, m_ozCharSet);
			}
			catch (System.NotSupportedException e)
			{
				return "Encode/Decode Error. NotSupportedException. " + e.Message;
			}
		}

		internal String EncodeSet
		{
			set
			{
				m_dbCharSet = value;
				initEncode();
			}

		}

		internal String DecodeSet
		{
			set
			{
				m_ozCharSet = value;
				initEncode();

			}

		}

		internal bool NotNeedToEncode
		{
			get
			{
				return m_notNeedToEncode;
			}

			set
			{
				m_notNeedToEncode = value;
			}

		}

		private void initEncode()
		{
			// Encoding is skipped when either charset is unset or both are equal.
			if (null == m_dbCharSet)
			{
				m_notNeedToEncode = true;
				return ;
			}
			if (null == m_ozCharSet)
			{
				m_notNeedToEncode = true;
				return ;
			}
			if (String.Equals(m_dbCharSet, m_ozCharSet))
			{
				m_notNeedToEncode = true;
				return ;
			}
			m_notNeedToEncode = false;
		}

		internal OZDataStream GetInputStream()
		{
			// The returned reader wraps the same base stream, so it shares that stream's position
			// with m_stream.
			return new OZDataStream(m_stream.BaseStream);
		}

		internal static readonly String NULL_MARK = String.Empty;
	}
}
