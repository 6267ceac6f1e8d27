/*
 * Represents a group of data sets that share a name, protocol name, master set name and meta info.
 * ReadHeader reconstructs the sets through the factory using the parsed protocol, and the
 * ReadRecords overloads fill them either with stored positions or with a running offset. Headers
 * can be written in full, in cache form, or for a single set.
 */
using System;
using System.Collections;
using oz.framework.cp.io;
using DataSetMetaInfo = zFcZ;
using DataSetFactory = oz.framework.mid.DataSetFactory;

namespace oz.dm.mid {
    public class DataSetGroup : IEnumerable {
        private DataSetMetaInfo m_meta;
        private bool m_doSign;
        private bool m_hidden;
        private ArrayList m_dataSetList;
        /// <summary>
        /// Base value for the set IDs of this group. GetSetIDIndex adds a running counter to it, so
        /// with 100 the calls return 100, 101 and so on until ResetSetID.
        /// </summary>
        private int m_setGroupID;
        private int m_setIDIndex;
        private string m_dataSetName = string.Empty;
        private string m_protocolName = string.Empty;
        private string m_masterSetName = string.Empty;
        /// <summary>
        /// Stays at -1 unless a caller assigns it.
        /// </summary>
        private int m_rowCountForRealtimeShadow = -1;

        internal DataSetGroup() {
            m_dataSetList = new ArrayList();
            m_meta = new DataSetMetaInfo();
        }

        internal DataSetGroup(string dataSetName) : this() {
            m_dataSetName = dataSetName;
        }

        internal int RowCountForRealtimeShadow {
            get { return m_rowCountForRealtimeShadow; }
            set { m_rowCountForRealtimeShadow = value; }
        }

        internal int GetSetIDIndex() {
            return m_setGroupID + m_setIDIndex++;
        }

        internal void ResetSetID() {
            m_setIDIndex = 0;
        }

        internal int SetGroupID {
            get { return m_setGroupID; }
            set { m_setGroupID = value; }
        }

        internal string DataSetName {
            get { return m_dataSetName; }
            set { m_dataSetName = value; }
        }

        internal string ProtocolName {
            get { return m_protocolName; }
            set { m_protocolName = value; }
        }

        internal string MasterSetName {
            get { return m_masterSetName; }
            set { m_masterSetName = value; }
        }

        internal DataSetMetaInfo MetaSet {
            get { return m_meta; }
            set { m_meta = value; }
        }

        internal void AddDataSet(DataSet dataSet) {
            m_dataSetList.Add(dataSet);
        }

        internal DataSet this[int index] {
            get { return (DataSet)m_dataSetList[index]; }
        }

        internal int DataSetSize {
            get { return m_dataSetList.Count; }
        }

        internal bool DoSign {
            get { return m_doSign; }
            set { m_doSign = value; }
        }

        internal bool Hidden {
            get { return m_hidden; }
            set { m_hidden = value; }
        }

        internal void ReadRecords(OZDataStream @in) {
            foreach (DataSet dataSet in m_dataSetList) {
                dataSet.ReadRecords(@in);
            }
        }

        /// <summary>
        /// Each set is read with the current offset, then the offset moves past that set's raw
        /// data. Starting at 0 with sizes 10 and 25, the second set reads at 10 and the method
        /// returns 35.
        /// </summary>
        internal int ReadRecords(OZDataStream @in, int offset) {
            foreach (DataSet dataSet in m_dataSetList) {
                dataSet.ReadRecords(@in, offset);
                offset += dataSet.RawDataSize;
            }
            return offset;
        }

        /// <summary>
        /// Sets are appended to whatever the group already holds. The field order matches
        /// writeNames followed by the meta info, the count and the per-set headers.
        /// </summary>
        internal void ReadHeader(OZDataStream @in) {
            m_dataSetName = @in.ReadUTF();
            m_protocolName = @in.ReadUTF();
            m_masterSetName = @in.ReadUTF();
            m_meta.Read(@in);

            ProtocolType protocol;
            try {
                // The protocol name is parsed case-insensitively. An empty or unknown name makes
                // Enum.Parse throw, and the group falls back to ByteArraySet.
                protocol = (ProtocolType)Enum.Parse(typeof(ProtocolType), m_protocolName, true);
            } catch (Exception) {
                protocol = ProtocolType.ByteArraySet;
            }

            int count = @in.ReadInt();
            // A count of 0 still leaves one ByteArraySet with no header read, so the group is
            // never empty after this. A later WriteHeader will then write a count of 1.
            if (count == 0) {
                m_dataSetList.Add(DataSetFactory.GetInstance(ProtocolType.ByteArraySet));
            }
            for (int i = 0; i < count; i++) {
                DataSet dataSet = DataSetFactory.GetInstance(protocol);
                dataSet.ReadHeader(@in);
                m_dataSetList.Add(dataSet);
            }
        }

        internal void WriteRecords(OZDataStream @out) {
            foreach (DataSet dataSet in m_dataSetList) {
                // Every set is written with the Report unit.
                dataSet.WriteRecords(@out, BindingUnit.Report);
            }
        }

        internal void WriteRecords(OZDataStream @out, int index) {
            ((DataSet)m_dataSetList[index]).WriteRecords(@out, BindingUnit.Application);
        }

        internal void WriteHeader(OZDataStream @out) {
            writeNames(@out);
            m_meta.Write(@out);
            @out.WriteInt(m_dataSetList.Count);
            foreach (DataSet dataSet in m_dataSetList) {
                dataSet.WriteHeader(@out);
            }
        }

        /// <summary>
        /// Uses the same layout as WriteHeader, but the meta info and the set headers are written
        /// in their cache form.
        /// </summary>
        internal void WriteCacheHeader(OZDataStream @out) {
            writeNames(@out);
            m_meta.WriteCache(@out);
            @out.WriteInt(m_dataSetList.Count);
            foreach (DataSet dataSet in m_dataSetList) {
                dataSet.WriteCacheHeader(@out);
            }
        }

        /// <summary>
        /// Writes a one-set group: the names, the meta info in cache form, a count fixed at 1, and
        /// the full header of the chosen set. An invalid index throws.
        /// </summary>
        internal void WriteHeader(OZDataStream @out, int index) {
            writeNames(@out);
            m_meta.WriteCache(@out);
            @out.WriteInt(1);
            this[index].WriteHeader(@out);
        }

        internal void WriteData(OZDataStream @out, OZDataStream out2, int index) {
            this[index].WriteData(@out, out2);
        }

        public IEnumerator GetEnumerator() {
            return m_dataSetList.GetEnumerator();
        }

        /// <summary>
        /// The order must match the first three reads in ReadHeader.
        /// </summary>
        private void writeNames(OZDataStream @out) {
            @out.WriteUTF(m_dataSetName);
            @out.WriteUTF(m_protocolName);
            @out.WriteUTF(m_masterSetName);
        }
    }
}
