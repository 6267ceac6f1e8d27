/*
 * Gives read access to one result set held in an OZDataStream. Each row's byte span is a zGcZ
 * entry in m_recordInfos, and Next decodes the row at m_currentRow into the DataField objects of
 * m_metaSet, where callers read the values. ReadRow waits through zxkZ.Wait until the row's span
 * is set and the stream is long enough to hold it. The ThreadFailure and IsFilled setters call
 * zxkZ.WakeUp to release such waits. WriteHeader and WriteRecords emit a header and record table
 * in the layout DataSet.ReadHeader reads.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;

using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.dm;
using oz.util;
using zGcZ = RecordInfo;
using zskZ = IOUtil;
using zxkZ = MonitorHelper;
using zybZ = DataSetReader;

namespace oz.dm.mid 
{
	internal abstract class ClientDataSet
	{

		public abstract void Move(int row);

		public void Close()
		{
		}


		protected int m_rowCount;

		protected int m_rawDataSize;

		protected IList m_recordInfos;

		protected zGcZ[] m_dummyRecordInfos;

		protected SetListMetaInfo m_metaSet;

		protected Hashtable m_table;

		protected int m_currentRow;

		protected bool m_isFilled;
		protected int m_dummyIndex;

		protected bool m_threadFailure;

		protected bool m_isCompleted;

		protected OZDataStream m_stream;

		protected ProtocolType m_protocolType = ProtocolType.ByteArraySet;
		public ProtocolType ProtocolType
		{
			get
			{
				return m_protocolType;
			}
			set
			{
				this.m_protocolType = value;
			}
		}

		protected string m_name = string.Empty;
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

		public int RawDataSize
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

		public IList RecordInfos
		{
			get
			{
				return m_recordInfos;
			}
			set
			{
				this.m_recordInfos = value;
			}
		}

		public virtual int RowCount
		{
			get
			{
				return m_rowCount;
			}
			set
			{
				this.m_rowCount = value;
			}
		}

		public int CurrentRowIndex
		{
			get
			{
				return m_currentRow;
			}
			set
			{
				this.m_currentRow = value;
			}
		}

		public SetListMetaInfo MetaSet
		{
			get
			{
				return m_metaSet;
			}
			set
			{
				this.m_metaSet = value;
			}
		}

		public OZDataStream InputStream
		{
			get
			{
				return m_stream;
			}
			set
			{
				this.m_stream = value;
			}
		}

		public bool ThreadFailure
		{
			get
			{
				return m_threadFailure;
			}
			set
			{
				this.m_threadFailure = value;
				// Setting true also calls zxkZ.WakeUp on this object, which is the object ReadRow
				// passes to zxkZ.Wait, so a waiting read re-checks the flag and throws.
				if (value) zxkZ.WakeUp(this);
			}
		}

		private object m_lock;
		public object Lock
		{
			set
			{
				this.m_lock = value;
			}
		}

		public bool IsFilled
		{
			get
			{
				return m_isFilled;
			}
			set
			{
				this.m_isFilled = value;
				// zxkZ.WakeUp is called only when a lock object was supplied through Lock and the
				// flag becomes true; setting false wakes nothing.
				if (m_lock != null)
				{
					if (value) zxkZ.WakeUp(m_lock);
				}
			}
		}

		public virtual bool IsEOF
		{
			get
			{
				// m_currentRow counts the rows Next has already read, so a set of 3 rows reaches
				// EOF once it becomes 3.
				return m_currentRow >= m_rowCount;
			}
		}

		public virtual bool IsCompleted
		{
			get
			{
				return m_isCompleted;
			}
		}

		public virtual bool ContainsData
		{
			get
			{
				return (m_rowCount > 0);
			}
		}

		protected int m_masterSetNumber = -1;

		public int MasterSetNumber
		{
			get
			{
				return m_masterSetNumber;
			}
			set
			{
				this.m_masterSetNumber = value;
			}
		}

		protected int[] m_detailSets = new int[0];

		public int[] DetailSets
		{
			get
			{
				return m_detailSets;
			}
			set
			{
				this.m_detailSets = value;
			}
		}

		public IDataReader GetDataReader()
		{
			return new zybZ(this);
		}

		public DataField GetField(string name)
		{
			DataField[] fields = m_metaSet.DataFields;
			DataField[] calcs = m_metaSet.CalculatedFields;

			// Data fields are searched before calculated fields using case-sensitive string
			// equality. When both hold the same name, the data field is returned; no match gives
			// null.
			for (int i = 0; fields != null && i < fields.Length; i++)
			{
				if (object.Equals(fields[i].Name, name))
					return fields[i];
			}

			for (int i = 0; calcs != null && i < calcs.Length; i++)
			{
				if (object.Equals(calcs[i].Name, name))
					return calcs[i];
			}

			return null;
		}

		public int FieldCount
		{
			get
			{
				return m_metaSet.DataFields.Length + m_metaSet.CalculatedFields.Length;
			}
		}

		public DataField[] Fields
		{
			get
			{
				return (DataField[]) OZCollection.Merge(typeof(DataField), new Array[] {m_metaSet.DataFields, m_metaSet.CalculatedFields});                 
			}
		}

		public DataField[] CalculatedFields
		{
			get
			{
				return m_metaSet.CalculatedFields;
			}
		}

		public int GetRecordLength(int index)
		{
			zGcZ recInfo = (zGcZ) m_recordInfos[index];
			return recInfo.Length;
		}

		public MemoryStream GetRecordData(int index)
		{
			zGcZ recInfo = (zGcZ) m_recordInfos[index];
			return zskZ.Extract(m_stream, recInfo.Position, recInfo.Length);
		}

		public void SetDummyRecordInfo(int position, int length)
		{
			// Spans are filled in call order: the first call creates m_rowCount entries, and each
			// call writes the next entry at m_dummyIndex.
			if (OZCollection.IsNullOrEmpty(m_dummyRecordInfos)) 
			{
				m_dummyRecordInfos = (zGcZ[]) OZCollection.CreateInstanceArray(typeof(zGcZ), m_rowCount);
			}

			m_dummyRecordInfos[m_dummyIndex].Length = length;
			m_dummyRecordInfos[m_dummyIndex].Position = position;
			m_dummyIndex++;
		}

		public void WriteHeader(OZDataStream @out)
		{
			@out.WriteInt(m_rawDataSize);
			@out.WriteInt(m_rowCount);
			@out.WriteUTF(string.Empty); 
		}

		public void WriteRecords(OZDataStream @out)
		{
			// Once any dummy span has been set, the dummy table is written in place of
			// m_recordInfos.
			if (m_dummyRecordInfos == null)
			{
				if (m_recordInfos != null) 
				{
					IEnumerator it = m_recordInfos.GetEnumerator();
                    while (it.MoveNext())
                    { 
						zGcZ recInfo = (zGcZ) it.Current; 
						recInfo.Write(@out);
					}
				}
			} 
			else 
			{
				foreach (zGcZ recInfo in m_dummyRecordInfos)
				{ 
					recInfo.Write(@out); 
				}
			}
		}

		public void Rewind()
		{
			m_currentRow = 0;
		}

		public bool Next()
		{
			// Next decodes the row at the current index and only then advances, so after Rewind
			// the first call reads row 0.
			if (IsEOF || m_metaSet.DataFields == null) return false;

			ReadRow();
			m_currentRow++;
			return true;
		}

		protected void ReadRow()
		{
			int rawFieldCount = m_metaSet.DataFields.Length;

			try
			{
				int offset;
				int length;
				// A negative Position or Length means the span is not set yet, and a stream
				// shorter than Position + Length (100 + 40 against 120 bytes) means the bytes are
				// incomplete. Both cases wait and retry, with m_threadFailure checked on each
				// pass.
				while (true)
				{
					if (m_threadFailure) throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_HC_READ_AGENT, Name, "the error occurred in the read agent thread.");

					zGcZ recInfo = (zGcZ) m_recordInfos[m_currentRow];

					offset = recInfo.Position;
					length = recInfo.Length;

					if (offset < 0 || length < 0)
					{
						zxkZ.Wait(this);
						continue;
					}

					if (m_stream.Length >= offset + length) break;
					zxkZ.Wait(this);
				}

				// The position is saved and restored after decoding, so reading a row leaves
				// m_stream.Position unchanged.
				long orgPosition = m_stream.Position;
				m_stream.Seek(offset, SeekOrigin.Begin);

				for (int i = 0; i < rawFieldCount; i++)
					m_metaSet.DataFields[i].Read(m_stream);
				// Values of calculated fields the server bound follow in the same record.
				DataField[] calcs = m_metaSet.CalculatedFields;
				// Calculated values are read only while the position lies inside the record. With
				// offset 100 and length 40, data fields ending at 140 mean no calculated field is
				// read, and each keeps its earlier value.
				for (int i = 0; calcs != null && i < calcs.Length && m_stream.Position < offset + length; i++)
					calcs[i].Read(m_stream);

				m_stream.Seek(orgPosition, SeekOrigin.Begin);
			}
			catch (IOException e)
			{
				// IO errors from waiting or decoding are rethrown as a bind exception carrying the
				// set's Name.
				throw SecureLevelFactory.GetOZBindException(OZErrorCode.MDUL_DM_HC_READ_AGENT, Name, e.Message);
			}
		}

		private Hashtable m_calcFieldsForScript;
		public Hashtable CalcFieldsForScript
		{
			get
			{
				return m_calcFieldsForScript;
			}
			set
			{
				this.m_calcFieldsForScript = value;
			}
		}
		
		public ClientDataSet() : base()
		{
			m_table = new Hashtable();
		}
	}
}
