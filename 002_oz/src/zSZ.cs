using System.Collections;
using oz.framework.db;

/// <summary>
/// Table of the embedded row store: column types, the kind of index nodes its rows get, and the
/// stored (cached) rows by file position.
/// </summary>
internal class zSZ
{
    /// <summary>Index nodes kept in memory (zIZ).</summary>
    internal const int MemoryIndex = 0;
    /// <summary>Index nodes read from and written to a file (zrZ).</summary>
    internal const int DiskIndex = 1;
    /// <summary>Index nodes that only hold row positions (CachedNode).</summary>
    internal const int CachedIndex = 2;

    private readonly DataType[] m_columnTypes;
    private readonly int m_indexType;
    private readonly Hashtable m_rows = new Hashtable();

    internal zSZ(DataType[] columnTypes, int indexType)
    {
        m_columnTypes = columnTypes;
        m_indexType = indexType;
    }

    internal DataType[] ColumnTypes
    {
        get { return m_columnTypes; }
    }

    internal int IndexType
    {
        get { return m_indexType; }
    }

    /// <summary>
    /// The row stored at position, or null.
    /// </summary>
    internal zOZ GetRow(int position)
    {
        return (zOZ)m_rows[position];
    }

    /// <summary>
    /// Registers a row under its position; a row without a position (-1) is not kept.
    /// </summary>
    internal void PutRow(zhZ row)
    {
        if (row.Position != IndexNode.NoPosition)
        {
            m_rows[row.Position] = row;
        }
    }
}
