/// <summary>
/// Row of the embedded row store: its values and one index node per index of its table.
/// </summary>
internal class zOZ
{
    protected object[] m_data;
    protected IndexNode[] m_nodes;

    internal zOZ(object[] data)
    {
        m_data = data;
        m_nodes = new IndexNode[0];
    }

    internal object[] Data
    {
        get { return m_data; }
    }

    internal IndexNode GetNode(int index)
    {
        return (index < 0 || index >= m_nodes.Length) ? null : m_nodes[index];
    }
}
