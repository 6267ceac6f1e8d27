/*
 * Base class for data modules that hold data set groups, which are read from or written to a
 * stream as address block, header, body size, records and body. It owns a raw body stream, an
 * optional separate real-time stream, and a table of hidden set streams whose keys come from the
 * subclass. Subclasses supply the reading, writing and stream access. Hidden groups are left out
 * when headers and records are written, and the header count covers only the shown groups.
 */
using System;
using System.IO;
using System.Collections;

using oz.util;
using oz.framework.log;
using oz.framework.cp.io;
using oz.dm.sdm;
using oz.dm;

namespace oz.dm.mid
{
    public abstract class DataModule : zDcZ, IEnumerable
    {
        /// <summary>
        /// Shared body stream: SetOutputStream assigns it to every data set, and its length is the
        /// fallback body size.
        /// </summary>
        protected OZDataStream m_rawData = null;
        /// <summary>
        /// Receives the real-time cache writes once SetConcurrentFlag has been called.
        /// </summary>
        protected OZDataStream m_rawRealTimeData = null;
        /// <summary>
        /// Maps keys from getShadowStreamKey to shadow set streams; CleanUpHiddenSet treats each
        /// key as a file path.
        /// </summary>
        protected Hashtable m_hiddenSetStream = null;
        protected ArrayList m_dataSetGroupList = null;
        /// <summary>
        /// Set by ReadCachedData for file modules; 0 makes BodySize fall back to the raw stream
        /// length.
        /// </summary>
        protected int m_bodySize;
        internal zmbZ m_addr = null;
        protected bool m_concurrentFlag = false;
        private bool m_RealTimeNotCaching = false;

        private ArrayList m_dbSessionIDList = null;

        //Constructor
        public DataModule()
        {
            m_hiddenSetStream = new Hashtable();
            m_dataSetGroupList = new ArrayList();
            m_addr = new zmbZ();
            m_dbSessionIDList = new ArrayList();
        }

        internal static OZLog log = OZLogManager.GetLogger("DataModule");

        protected OZDataStream m_cachedInputStream = null;

        internal Stream Body
        {
            get
            {
                if (m_rawData != null)
                {
                    return m_rawData.BaseStream;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the stored size if it is nonzero, otherwise the raw stream length cast to int,
        /// otherwise 0. Example: a stored size of 0 with a 300-byte raw stream gives 300.
        /// </summary>
        public int BodySize
        {
            get
            {
                if (m_bodySize != 0) 
                { 
                    return m_bodySize; 
                }

                if (m_rawData != null)
                { 
                    return (int)m_rawData.Length; 
                }

                return 0;
            }
        }

        public ArrayList DBSessionIDList
        {
            get { return m_dbSessionIDList; }
        }

        /// <summary>
        /// Null or empty ids are ignored; duplicates are kept.
        /// </summary>
        public void AddDBSessionID(String id)
        {
            if (OZString.IsNullOrEmpty(id))
            {
                return ;
            }

            this.m_dbSessionIDList.Add(id);
        }

        public void AddDataSetGroup(DataSetGroup dataSetGroup)
        {
            m_dataSetGroupList.Add(dataSetGroup);
        }

        /// <summary>
        /// An index at or past the end returns null; a negative index throws from the ArrayList.
        /// </summary>
        public DataSetGroup GetDataSetGroup(int index)
        {
            if (m_dataSetGroupList.Count <= index)
            {
                return null;
            }
            return (DataSetGroup)m_dataSetGroupList[index];
        }

        /// <summary>
        /// Returns the first group whose name matches by ordinal comparison, or null if none does.
        /// </summary>
        public DataSetGroup GetDataSetGroup(String name)
        {
            foreach (DataSetGroup row in m_dataSetGroupList)
            {
                if (String.Equals(row.DataSetName, name))
                {
                    return row;
                }
            }

            return null;
        }

        public int DataSetGroupSize
        {
            get
            {
                return m_dataSetGroupList.Count;
            }
        }

        /// <summary>
        /// Includes hidden groups, although the header and record writers skip them.
        /// </summary>
        public int Size
        {
            get
            {
                int bodySize = 0;
                foreach (DataSetGroup groupList in m_dataSetGroupList)
                {
                    foreach (DataSet dataSet in groupList)
                    {
                        bodySize += dataSet.RawDataSize;
                    }
                }

                return bodySize;
            }
        }

        public virtual void Flush()
        {
            if (m_rawData != null)
            {
                m_rawData.Flush();
            }

            if (m_rawRealTimeData != null)
            {
                m_rawRealTimeData.Flush();
            }
        }

        public void SetAddress(String prefix, int version, String tag, int shownListCount)
        {
            m_addr.SetAddress(prefix, version, tag, shownListCount);
        }

        internal zmbZ Address 
        {
            get 
            { 
                return m_addr; 
            }
        }

        public void ReadAddress(OZDataStream @in)
        {
            m_addr.Read(@in);
        }

        /// <summary>
        /// Appends groups after any already present instead of replacing them; the count read first
        /// says how many group headers follow.
        /// </summary>
        public void ReadHeader(OZDataStream @in)
        {
            int groupSize = @in.ReadInt();

            for (int i = 0; i < groupSize; i++)
            {
                DataSetGroup group = new DataSetGroup();

                group.ReadHeader(@in);
                m_dataSetGroupList.Add(group);
            }
        }

        public virtual void ReadRecords(OZDataStream @in, BindingUnit unit)
        {
            foreach (DataSetGroup group in m_dataSetGroupList)
            {
                group.ReadRecords(@in);
            }
        }

        public void WriteAddress(OZDataStream @out)
        {
            m_addr.Write(@out);
        }

        /// <summary>
        /// Writes the number of shown groups and then only their headers, so the count matches the
        /// headers that follow.
        /// </summary>
        public void WriteHeader(OZDataStream @out)
        {
            int cntForShown = getShownListCount();

            @out.WriteInt(cntForShown);

            foreach (DataSetGroup group in m_dataSetGroupList)
            {
                if (group.Hidden)
                {
                    continue;
                }

                group.WriteHeader(@out);
            }
        }

        private int getShownListCount()
        {
            int cntForShown = 0;
            foreach (DataSetGroup group in m_dataSetGroupList)
            {
                if (group.Hidden)
                {
                    continue;
                }

                cntForShown++;
            }
            return cntForShown;
        }

        /// <summary>
        /// Writes a count of 1 and then the named group's header limited by range; the group's
        /// Hidden flag is not checked here.
        /// </summary>
        public void WriteHeader(OZDataStream @out, String dataSetName, int range)
        {
            @out.WriteInt(1);
            DataSetGroup group = GetDataSetGroup(dataSetName);
            group.WriteHeader(@out, range);
        }
        
        public void WriteRecords(OZDataStream @out)
        {
            foreach (DataSetGroup group in m_dataSetGroupList)
            {
                if (group.Hidden)
                {
                    continue;
                }

                group.WriteRecords(@out);
            }
        }

        /// <summary>
        /// Writes everything that comes before the records. The body size is the raw stream length,
        /// or 0 without a raw stream, and unlike BodySize it ignores m_bodySize.
        /// </summary>
        public void WriteShell(OZDataStream @out)
        {
            this.WriteAddress(@out);
            this.WriteHeader(@out);

            int bodySize = m_rawData == null ? 0 : (int)m_rawData.Length;
            @out.WriteInt(bodySize);
        }

        public abstract OZDataStream GetOutputStream(bool hidden, String dataSetName);
        public abstract OZDataStream GetShadowSourceStream(String dataSetName);
        protected abstract string getShadowStreamKey(String dataSetName);
        public abstract void CleanShadowSourceStream(String dataSetName);

        public OZDataStream RealTimeOutputStream
        {
            get
            {
                return m_rawRealTimeData;
            }
        }

        /// <summary>
        /// Rewinds the stored stream's base stream and returns a new OZDataStream over it, so the
        /// reader and the stored writer share one position. Throws IOException, after logging, when
        /// no stream exists under the key.
        /// </summary>
        public OZDataStream GetShadowInputStream(String dataSetName)
        {
            OZDataStream @out = (OZDataStream)this.m_hiddenSetStream[getShadowStreamKey(dataSetName)];

            if (@out == null)
            {
                String msg = "There's no matching shadow set stream to [" + dataSetName + "]";
                log.Error(msg);
                throw new IOException(msg);
            }

            Stream baseStream = @out.BaseStream;

            baseStream.Seek(0, SeekOrigin.Begin);
            return new OZDataStream(baseStream);
        }

        public abstract DataModuleType Type { get; }

        public abstract void Read(String fileName);
        public abstract void Read(FileStream fileInput);
        public abstract void Write(FileStream fileOutput);

        public abstract void Read(OZDataStream @in);
        public abstract void Write(OZDataStream @out);

        public abstract Stream InputStream { get; }

        /// <summary>
        /// When m_rawData is null, the error is only logged and every data set is still assigned
        /// null.
        /// </summary>
        public void SetOutputStream()
        {
            if (m_rawData == null)
            {
                log.Error("[SetOutputStream] : raw data is null");
            }

            foreach (DataSetGroup group in m_dataSetGroupList)
            {
                foreach (DataSet dataSet in group)
                {
                    dataSet.OutputStream = m_rawData;
                }
            }
        }

        public abstract OZDataStream OutputStream { set; }

        public abstract void Write(OZDataStream @out, String dataSetName, int index);

        public abstract void Write(byte[] data, int length);

        public abstract void Close();

        public abstract void WriteCachedDataToOutputStream(OZDataStream @out);

        public void SetCachedStream(OZDataStream @in)
        {
            m_cachedInputStream = @in;
        }

        public abstract void WriteCachedData(OZDataStream @out, BindingType fetchMode);

        /// <summary>
        /// Copies the first data set's protocol name to each group, or uses the ByteArraySet name
        /// for a group with no data sets. TranseBatch later parses this name as a ProtocolType.
        /// </summary>
        public void FillUp()
        {
            foreach (DataSetGroup group in m_dataSetGroupList)
            {
                if (group.DataSetSize > 0)
                {
                    DataSet set = group[0];
                    group.ProtocolName = set.ProtocolName;
                }
                else
                {
                    group.ProtocolName = ProtocolType.ByteArraySet.ToString();
                }
            }
        }

        /// <summary>
        /// Closes each shadow stream and deletes the file named by its key if it exists. Failures
        /// are only logged at debug level, so later entries are still processed. The table is not
        /// cleared.
        /// </summary>
        public void CleanUpHiddenSet()
        {
            foreach (String key in m_hiddenSetStream.Keys)
            {
                OZDataStream @out = (OZDataStream)m_hiddenSetStream[key];

                try
                {
                    @out.Close();
                }
                catch (Exception e)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.Debug("Can't close " + key, e);
                    }
                }

                FileInfo file = new FileInfo(key);
                if (file.Exists)
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception e)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug("Failed to delete " + key, e);
                        }
                    }
                }
            }
        }

        public virtual void CleanUp()
        {
            // nop
        }

        /// <summary>
        /// Every real-time cache writer follows the same rule: it does nothing while
        /// RealTimeNotCaching is true, writes to m_rawData before SetConcurrentFlag, and writes to
        /// m_rawRealTimeData after it.
        /// </summary>
        public void WriteRealTimeCacheAddress()
        {
            if (m_RealTimeNotCaching)
            {
               return;
            }

            if (!m_concurrentFlag)
            {
                
                m_addr.WriteRealTimeCache(m_rawData);
            }
            else
            {
                

                this.m_addr.WriteRealTimeCache(m_rawRealTimeData);
            }

            
        }

        public void WriteRealTimeCacheInt(int value)
        {
            if (m_RealTimeNotCaching)
            {
                return;
            }

            if (!m_concurrentFlag)
            {
                this.m_rawData.WriteInt(value);
            }
            else
            {
                this.m_rawRealTimeData.WriteInt(value);
            }
        }

        public void WriteRealTimeCacheUTF(String value)
        {
            if (m_RealTimeNotCaching)
            {
                return;
            }

            if (!m_concurrentFlag)
            {
                this.m_rawData.WriteUTF(value);
            }
            else
            {
                this.m_rawRealTimeData.WriteUTF(value);
            }
        }

        public void WriteRealTimeCacheShort(short value)
        {
            if (m_RealTimeNotCaching)
            {
                return;
            }

            if (!m_concurrentFlag)
            {
                this.m_rawData.WriteShort(value);
            }
            else
            {
                this.m_rawRealTimeData.WriteShort(value);
            }
        }

        /// <summary>
        /// Convert.ToByte throws OverflowException for enum values outside 0 to 255.
        /// </summary>
        public void WriteRealTimeCacheByte(Enum value)
        {
            WriteRealTimeCacheByte(Convert.ToByte(value));
        }

        public void WriteRealTimeCacheByte(Byte value)
        {
            if (m_RealTimeNotCaching)
            {
                return;
            }

            if (!m_concurrentFlag)
            {
                ((Stream)this.m_rawData).WriteByte(value);
            }
            else
            {
                ((Stream)this.m_rawRealTimeData).WriteByte(value);
            }
        }

        public void WriteRealTimeCache(byte[] buffer, int offset, int length)
        {
            if (m_RealTimeNotCaching)
            {
                return;
            }

            if (!m_concurrentFlag)
            {
                this.m_rawData.Write(buffer, offset, length);
            }
            else
            {
                this.m_rawRealTimeData.Write(buffer, offset, length);
            }
        }

        /// <summary>
        /// Normal modules read through the subclass's Read. File modules read the address, header,
        /// stored body size and records, but not the body. Any other type reads nothing.
        /// </summary>
        public void ReadCachedData(OZDataStream @in, DataModuleType dmType)
        {
            if (DataModuleType.Normal == dmType)
            {
                Read(@in);
            }
            else if (DataModuleType.File == dmType)
            {
                ReadAddress(@in);
                ReadHeader(@in);
                // Stored so that BodySize reports the size from the stream rather than m_rawData's
                // length.
                m_bodySize = @in.ReadInt();
                ReadRecords(@in, BindingUnit.All);            
            }

        }

        public bool RealTimeNotCaching
        {
            set
            {
                m_RealTimeNotCaching = value;
            }
            get
            {
                return m_RealTimeNotCaching;
            }
        }

        public virtual void SetConcurrentFlag()
        {
            m_concurrentFlag = true;
        }

        /// <summary>
        /// Enumerates DataSetGroup entries in insertion order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_dataSetGroupList.GetEnumerator();
        }

        public abstract void ReadBody(OZDataStream @in);

        public abstract void WriteBody(OZDataStream @out);
    }
}
