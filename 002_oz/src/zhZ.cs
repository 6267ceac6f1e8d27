/// <summary>
/// Row of a cached table: it knows its table and its position in the table's file (-1 until it
/// is written).
/// </summary>
internal class zhZ : zOZ
{
    private readonly zSZ m_table;
    private int m_position = IndexNode.NoPosition;

    internal zhZ(zSZ table, object[] data) : base(data)
    {
        m_table = table;
    }

    internal zSZ AssignedTable
    {
        get { return m_table; }
    }

    internal int Position
    {
        get { return m_position; }
        set
        {
            m_position = value;
            m_table.PutRow(this);
        }
    }
}
