/*
 * Index node of a disk table whose Left, Right and Parent links fall back to stored row positions.
 * A node held in memory wins; otherwise find asks the table for the row at that position and takes
 * that row's node for this index id. Each link setter records both the node and its Key, so the
 * position is still there when no node is held.
 */
using zCZ = RowDataReader;

/// <summary>
/// Index node of a disk table: links are kept as row positions and resolved through the table
/// when the linked node is not in memory.
/// </summary>
internal class zrZ : zIZ
{
    private readonly int m_indexId;
    private readonly zSZ m_table;
    private int m_leftPosition = NoPosition;
    private int m_rightPosition = NoPosition;
    private int m_parentPosition = NoPosition;

    internal zrZ(zhZ row, int id) : base(row)
    {
        m_indexId = id;
        m_table = row.AssignedTable;
        nodeKey = row.Position;
    }

    /// <summary>
    /// Reads the links in the layout zIZ.Write produces.
    /// </summary>
    internal zrZ(zhZ row, zCZ input, int id) : this(row, id)
    {
        // Reading order must match the write layout exactly: balance, then left, right and parent
        // positions.
        m_balance = input.ReadInt();
        m_leftPosition = input.ReadInt();
        m_rightPosition = input.ReadInt();
        m_parentPosition = input.ReadInt();
    }

    private IndexNode find(int position)
    {
        if (position == NoPosition)
        {
            return null;
        }
        // A position with no row yields null, so that link reads as empty.
        zOZ row = m_table.GetRow(position);
        return row == null ? null : row.GetNode(m_indexId);
    }

    internal override int Key
    {
        get { return nodeRow == null ? nodeKey : ((zhZ)nodeRow).Position; }
        set { nodeKey = value; }
    }

    internal override IndexNode Left
    {
        get { return xTcQ != null ? xTcQ : find(m_leftPosition); }
        // A node whose row has not been written yet has Key NoPosition, so the position link stays
        // empty.
        set { xTcQ = value; m_leftPosition = value == null ? NoPosition : value.Key; }
    }

    internal override IndexNode Right
    {
        get { return xUcQ != null ? xUcQ : find(m_rightPosition); }
        set { xUcQ = value; m_rightPosition = value == null ? NoPosition : value.Key; }
    }

    internal override IndexNode RightPointer
    {
        get { return Right; }
    }

    internal override IndexNode Parent
    {
        get { return xVcQ != null ? xVcQ : find(m_parentPosition); }
        set { xVcQ = value; m_parentPosition = value == null ? NoPosition : value.Key; }
    }

    internal override bool IsRoot
    {
        // Parent falls back to find, so this check also holds for nodes read from disk.
        get { return Parent == null; }
    }
}
