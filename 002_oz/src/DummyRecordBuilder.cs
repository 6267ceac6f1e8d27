/*
 * Produces dummy record offsets and bodies for a master/detail hierarchy of set lists, where depth
 * 0 is the master and each deeper list holds one data set per parent row. The constructor records,
 * for each depth, the row count that each parent row's set contributes. Next then advances
 * per-depth row indexes like an odometer and records the shallowest depth that changed.
 * ProcessRecordInfo and ProcessBody handle only the depths from that point down, so callers
 * alternate Next with these methods.
 */
using System.Collections;
using System.IO;
using oz.framework.cp.io;
using ModuleDataSet = oz.dm.mid.ClientDataSet;

internal class DummyRecordBuilder {
    /// <summary>
    /// Current row at each depth. A value of -1 marks a placeholder entry that has no data set.
    /// </summary>
    private int[] m_rowIndexes;
    /// <summary>
    /// Shallowest depth whose row changed on the last successful Next. The process methods start
    /// from here.
    /// </summary>
    private int m_startDepth;
    /// <summary>
    /// Counts the placeholders met at each depth, so that the count-list position can be turned
    /// into an index into the set list.
    /// </summary>
    private int[] m_skipCounts;
    private ArrayList m_setLists;
    private ArrayList m_rowCounts;

    public DummyRecordBuilder(ArrayList setLists) {
        m_rowCounts = new ArrayList();
        m_setLists = setLists;
        int depthCount = m_setLists.Count;
        m_skipCounts = new int[depthCount];
        m_rowIndexes = new int[depthCount];
        collectRowCounts();
    }

    /// <summary>
    /// Depth 0 gets one entry, the row count of the first master set. At each deeper depth, every
    /// parent entry adds one count per parent row, taken from the next set in order. For example,
    /// master rows 2 with detail sets of 3 and 0 rows give depth 1 the counts [3, 0].
    /// </summary>
    private void collectRowCounts() {
        RowCountList counts = new RowCountList();
        DataSetList setList = (DataSetList)m_setLists[0];
        counts.Add(setList[0].RowCount);
        m_rowCounts.Add(counts);

        int depthCount = m_setLists.Count;
        for (int depth = 1; depth < depthCount; depth++) {
            setList = (DataSetList)m_setLists[depth];
            int setIndex = 0;
            counts = new RowCountList();
            foreach (int parentRows in (RowCountList)m_rowCounts[depth - 1]) {
                // A parent with no rows, or a placeholder parent, has no detail sets, so it adds a
                // single -1 instead of consuming any sets.
                if (parentRows == 0 || parentRows == -1) {
                    counts.Add(-1);
                    continue;
                }
                for (int row = 0; row < parentRows; row++) {
                    counts.Add(setList[setIndex++].RowCount);
                }
            }
            m_rowCounts.Add(counts);
        }
    }

    /// <summary>
    /// Returns true when the depth should be skipped. This happens for a placeholder row (which
    /// also bumps the skip count), an empty set list, or a set with no rows. Otherwise it outputs
    /// the set for the current position.
    /// </summary>
    private bool determineContinuation(int depth, out ModuleDataSet dataSet) {
        dataSet = null;
        if (m_rowIndexes[depth] == -1) {
            m_skipCounts[depth]++;
            return true;
        }
        DataSetList setList = (DataSetList)m_setLists[depth];
        if (setList.DataSetCount <= 0) {
            return true;
        }
        dataSet = setList[((RowCountList)m_rowCounts[depth]).CurrentPosition - m_skipCounts[depth]];
        return dataSet.RowCount <= 0;
    }

    /// <summary>
    /// Assigns each visited record its offset, which starts from totalSize, and returns the total
    /// grown by those record lengths. For a start of 100 and lengths 20 and 30, the offsets are 100
    /// and 120 and the method returns 150.
    /// </summary>
    public int ProcessRecordInfo(int totalSize) {
        ModuleDataSet dataSet;
        for (int depth = m_startDepth; depth < m_setLists.Count; depth++) {
            if (determineContinuation(depth, out dataSet)) {
                continue;
            }
            int length = dataSet.GetRecordLength(m_rowIndexes[depth]);
            dataSet.SetDummyRecordInfo(length, totalSize);
            totalSize += length;
        }
        return totalSize;
    }

    /// <summary>
    /// Copies the raw bytes of the current record at each visited depth, in the same depth order
    /// that ProcessRecordInfo used for the offsets.
    /// </summary>
    public void ProcessBody(OZDataStream @out) {
        ModuleDataSet dataSet;
        for (int depth = m_startDepth; depth < m_setLists.Count; depth++) {
            if (determineContinuation(depth, out dataSet)) {
                continue;
            }
            MemoryStream record = dataSet.GetRecordData(m_rowIndexes[depth]);
            @out.Write(record.GetBuffer(), 0, (int)record.Length);
        }
    }

    /// <summary>
    /// Advances the row at the given depth. When that depth's last row has been reached, it moves
    /// to the next count entry, resets the row to 0 (or -1 for a placeholder), and carries into the
    /// parent depth. It returns false once the carry passes depth 0.
    /// </summary>
    public bool Next(int index) {
        if (index < 0) {
            return false;
        }
        RowCountList counts = (RowCountList)m_rowCounts[index];
        int row = m_rowIndexes[index]++;
        // The row value was read before the increment. With a count of 3, rows 0 and 1 simply
        // advance, and row 2 triggers the carry.
        if (row >= counts.CurrentRowCount - 1) {
            counts.Next();
            m_rowIndexes[index] = counts.CurrentRowCount == -1 ? -1 : 0;
            return Next(index - 1);
        }
        m_startDepth = index;
        return true;
    }
}

/// <summary>
/// A sequence of row counts with a position that Next moves forward but never past the last entry.
/// </summary>
internal sealed class RowCountList : IEnumerable {
    private ArrayList m_rowCounts;
    private int m_position;

    public RowCountList() {
        m_position = 0;
        m_rowCounts = new ArrayList();
    }

    public int CurrentRowCount {
        get { return (int)m_rowCounts[m_position]; }
    }

    public int CurrentPosition {
        get { return m_position; }
    }

    /// <summary>
    /// At the final entry Next leaves the position unchanged, so CurrentRowCount keeps returning
    /// the last count.
    /// </summary>
    public void Next() {
        if (m_position + 1 != m_rowCounts.Count) {
            m_position++;
        }
    }

    public void Add(int rowCount) {
        m_rowCounts.Add(rowCount);
    }

    public int Size {
        get { return m_rowCounts.Count; }
    }

    public int this[int index] {
        get { return (int)m_rowCounts[index]; }
    }

    public void Reset() {
        m_position = 0;
    }

    public IEnumerator GetEnumerator() {
        return m_rowCounts.GetEnumerator();
    }
}
