/*
 * Holds an ordered list of module data sets that share a name, protocol, master set name and meta
 * info. It serializes the header information before the records, and it offers a cursor through
 * Init and Next. Setting the binding state to BOUND wakes any threads waiting on the list's
 * monitor. The factory at the end picks the concrete list type from the binding type.
 */
using System.Collections;
using oz.dm;
using oz.framework.cp.io;
using oz.util;
using BatchDataSetList = NormalDataSetGroup;
using ConcurrentDataSetList = RealTimeDataSetGroup;
using ModuleDataSet = oz.dm.mid.ClientDataSet;

internal abstract class DataSetList : IEnumerable {
    protected string m_dataSetName;
    protected bool m_doSign;
    protected OZBindingState m_bindingState;
    /// <summary>
    /// NextSetID hands out IDs from the front of this list before it takes new values from
    /// m_nextSetID.
    /// </summary>
    private ArrayList m_freeSetIDs;
    private int m_nextSetID;
    protected SetListMetaInfo m_meta;
    protected int m_aliasID;
    protected bool m_threadFailure;
    protected ArrayList m_dataSets = new ArrayList();
    protected oz.dm.ProtocolType m_protocolType = oz.dm.ProtocolType.ByteArraySet;
    protected string m_masterSetName = string.Empty;
    /// <summary>
    /// A value of -1 means the cursor sits before the first set. Init restores this value and Next
    /// advances the cursor.
    /// </summary>
    protected int m_cursor = -1;
    protected string m_tag = string.Empty;

    public abstract DataModuleType GetType(DataModuleType moduleType);

    public abstract DataSetList CopyFrame();

    public DataSetList() : this(string.Empty) {
    }

    public DataSetList(string name) {
        m_dataSetName = name;
        m_doSign = false;
        m_meta = new SetListMetaInfo();
        m_freeSetIDs = new ArrayList();
    }

    public string DataSetName {
        get { return m_dataSetName; }
        set { m_dataSetName = value; }
    }

    public bool DoSign {
        get { return m_doSign; }
        set { m_doSign = value; }
    }

    public oz.dm.ProtocolType ProtocolType {
        get { return m_protocolType; }
        set { m_protocolType = value; }
    }

    public SetListMetaInfo MetaSet {
        get { return m_meta; }
        set { m_meta = value; }
    }

    public string MasterSetName {
        get { return m_masterSetName; }
        set { m_masterSetName = OZString.IsNullOrEmpty(value) ? string.Empty : value; }
    }

    public int AliasID {
        get { return m_aliasID; }
        set { m_aliasID = value; }
    }

    public OZBindingState BindingState {
        // The property is write-only. Setting BOUND pulses every thread that waits on this list's
        // monitor through MonitorHelper, so those threads can recheck the state.
        set {
            m_bindingState = value;
            if (value == OZBindingState.BOUND) {
                MonitorHelper.WakeUp(this);
            }
        }
    }

    public bool ThreadFailure {
        get { return m_threadFailure; }
        // The flag goes to each set in the list at the time of the call. Sets added later keep
        // their own value.
        set {
            m_threadFailure = value;
            foreach (ModuleDataSet dataSet in m_dataSets) {
                dataSet.ThreadFailure = value;
            }
        }
    }

    public int Size {
        get { return m_dataSets == null ? 0 : m_dataSets.Count; }
    }

    /// <summary>
    /// With free IDs [5, 2] and a counter at 0, successive calls return 5, 2, 0, 1 and so on.
    /// </summary>
    public int NextSetID() {
        if (m_freeSetIDs.Count > 0) {
            int id = (int)m_freeSetIDs[0];
            m_freeSetIDs.RemoveAt(0);
            return id;
        }
        return m_nextSetID++;
    }

    public void Add(ModuleDataSet dataSet) {
        m_dataSets.Add(dataSet);
    }

    public void SetDataSet(ModuleDataSet dataSet, int index) {
        m_dataSets[index] = dataSet;
    }

    /// <summary>
    /// The layout is three UTF strings (name, protocol enum text, master name), then the meta info,
    /// the set count and each set's header. The same order of names, meta, count and set headers is
    /// what DataSetGroup.ReadHeader consumes.
    /// </summary>
    public void WriteHeader(OZDataStream @out) {
        @out.WriteUTF(m_dataSetName);
        @out.WriteUTF(m_protocolType.ToString());
        @out.WriteUTF(m_masterSetName);
        m_meta.Write(@out);
        @out.WriteInt(m_dataSets.Count);
        foreach (ModuleDataSet dataSet in m_dataSets) {
            dataSet.WriteHeader(@out);
        }
    }

    public void WriteRecords(OZDataStream @out) {
        foreach (ModuleDataSet dataSet in m_dataSets) {
            dataSet.WriteRecords(@out);
        }
    }

    public virtual ModuleDataSet this[int index] {
        get {
            // A negative index gives null. An index past the end falls back to set 0, so index 7
            // on a list of three sets returns the first set. An empty list still throws.
            if (index < 0) {
                return null;
            }
            if (index >= m_dataSets.Count) {
                index = 0;
            }
            return (ModuleDataSet)m_dataSets[index];
        }
        set {
            // An index at or beyond Count appends the value. Any smaller index inserts before the
            // existing element and shifts it up rather than replacing it. SetDataSet does the
            // replacing.
            if (index >= m_dataSets.Count) {
                m_dataSets.Add(value);
            } else {
                m_dataSets.Insert(index, value);
            }
        }
    }

    public virtual int DataSetCount {
        get { return Size; }
    }

    public virtual void Init() {
        m_cursor = -1;
    }

    /// <summary>
    /// Returns true once the cursor has moved past the last set, which means the list is exhausted.
    /// For Size 2 after Init, the calls return false, false, then true.
    /// </summary>
    public virtual bool Next() {
        return ++m_cursor >= Size;
    }

    public IEnumerator GetEnumerator() {
        return m_dataSets.GetEnumerator();
    }
}

internal class DataSetListFactory {
    /// <summary>
    /// Concurrent and Batch get named lists of their own kind. Any other binding type gets an
    /// unnamed batch list.
    /// </summary>
    public static DataSetList GetInstance(BindingType type, string name) {
        switch (type) {
            case BindingType.Concurrent:
                return new ConcurrentDataSetList(name);
            case BindingType.Batch:
                return new BatchDataSetList(name);
            default:
                return new BatchDataSetList();
        }
    }
}
