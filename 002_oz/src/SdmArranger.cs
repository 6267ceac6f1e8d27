/*
 * Rebuilds a data module frame of the same type so that each depth's set list holds its sets in
 * master-before-detail order. It copies the address and an empty frame of every set list. Then,
 * starting from the first set of each list without a master, it walks the detail sets depth first
 * and appends each one to the matching target list.
 */
using System.Collections;
using oz.dm;
using oz.util;
using DataModuleFrame = ClientDataModule;
using FileDataModuleFrame = FileBatchModule;
using MemoryDataModuleFrame = MemoryBatchModule;
using ModuleDataSet = oz.dm.mid.ClientDataSet;
using NormalDataModuleFrame = NormalBatchModule;

internal class SdmArranger {
    private DataModuleFrame m_source;
    private DataModuleFrame m_target;

    public SdmArranger() {
        m_source = null;
        m_target = null;
    }

    /// <summary>
    /// Appends the set, then recurses into each of its detail sets, which are looked up by index in
    /// the source list one depth down. For details [2, 0], it adds detail 2 and all of its
    /// descendants before it adds detail 0.
    /// </summary>
    private void addDataSetSequentially(int depth, ModuleDataSet dataSet) {
        m_target.GetSetList(depth).Add(dataSet);
        int[] detailSets = dataSet.DetailSets;
        if (OZCollection.IsNullOrEmpty(detailSets)) {
            return;
        }
        DataSetList detailList = m_source.GetSetList(depth + 1);
        for (int i = 0; i < detailSets.Length; i++) {
            // Because of the list indexer, an out-of-range detail index yields the list's first
            // set, and a negative index yields null.
            addDataSetSequentially(depth + 1, detailList[detailSets[i]]);
        }
    }

    public DataModuleFrame MakeFitToSDM(DataModuleFrame source) {
        m_source = source;
        m_target = DataModuleFrameFactory.GetInstance(m_source.Type);
        ArrayList setLists = m_source.SetLists;
        m_target.Address = m_source.Address;

        int count = setLists.Count;
        for (int i = 0; i < count; i++) {
            m_target.AddList(((DataSetList)setLists[i]).CopyFrame());
        }
        for (int depth = 0; depth < count; depth++) {
            DataSetList setList = (DataSetList)setLists[depth];
            // Only lists with no master set name are roots, and each one contributes only its
            // first set.
            if (OZString.IsNullOrEmpty(setList.MasterSetName)) {
                addDataSetSequentially(depth, setList[0]);
            }
        }
        return m_target;
    }
}

internal sealed class DataModuleFrameFactory {
    /// <summary>
    /// Any type other than Normal, Memory or File falls back to the normal frame.
    /// </summary>
    public static DataModuleFrame GetInstance(DataModuleType type) {
        switch (type) {
            case DataModuleType.Normal:
                return new NormalDataModuleFrame();
            case DataModuleType.Memory:
                return new MemoryDataModuleFrame();
            case DataModuleType.File:
                return new FileDataModuleFrame();
            default:
                return new NormalDataModuleFrame();
        }
    }
}
