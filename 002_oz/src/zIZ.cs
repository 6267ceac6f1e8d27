/// <summary>
/// Index node held in memory: AVL links to parent, left and right nodes and the balance.
/// </summary>
internal class zIZ : IndexNode
{
    protected IndexNode xVcQ;   // parent
    protected IndexNode xTcQ;   // left
    protected IndexNode xUcQ;   // right
    protected int m_balance;

    /// <summary>
    /// For nodes that set their row themselves (CachedNode).
    /// </summary>
    internal zIZ()
    {
    }

    internal zIZ(zOZ row)
    {
        nodeRow = row;
    }

    internal override void Delete()
    {
        nodeKey = -2;
        xVcQ = null;
        xTcQ = xUcQ = null;
        nodeRow = null;
    }

    internal override int Key
    {
        get { return nodeKey; }
        set { nodeKey = value; }
    }

    internal override zOZ GetRow()
    {
        return nodeRow;
    }

    internal override IndexNode Left
    {
        get { return xTcQ; }
        set { xTcQ = value; }
    }

    internal override IndexNode Right
    {
        get { return xUcQ; }
        set { xUcQ = value; }
    }

    internal override IndexNode RightPointer
    {
        get { return xUcQ; }
    }

    internal override bool IsRoot
    {
        get { return xVcQ == null; }
    }

    internal override IndexNode Parent
    {
        get { return xVcQ; }
        set { xVcQ = value; }
    }

    internal override int Balance
    {
        get { return m_balance; }
        set { m_balance = value; }
    }

    /// <summary>
    /// True for a leaf (no left and no right node).
    /// </summary>
    internal override bool From()
    {
        return Left == null && Right == null;
    }

    internal override object[] Data
    {
        get { return GetRow().Data; }
    }

    internal override bool Equals(IndexNode n)
    {
        return this == n;
    }

    /// <summary>
    /// Balance, then the keys of the left, right and parent nodes (NoPosition for none).
    /// </summary>
    internal override void Write(zDZ output)
    {
        output.WriteInt(m_balance);
        output.WriteInt(Left == null ? NoPosition : Left.Key);
        output.WriteInt(RightPointer == null ? NoPosition : RightPointer.Key);
        output.WriteInt(Parent == null ? NoPosition : Parent.Key);
    }
}
