/*
 * Tracks the nodes built during parsing on a stack, with a second stack of marks recording how
 * many nodes existed when each open scope began. Opening a scope saves the current mark. Closing
 * one pops the nodes pushed since then (or a fixed count), attaches them as children of the
 * closing node in their original order, and pushes that node back. The first node pushed onto an
 * empty stack is kept as the root.
 */
using zljZ = Node;

class ParserTreeState
{
    private int mark;
    private System.Collections.Stack marks;
    private int nodeCount;
    private bool nodeCreated;
    private System.Collections.Stack nodes;
    private zljZ rootNode;
    public ParserTreeState()
    {
        this.nodes = new System.Collections.Stack();
        this.marks = new System.Collections.Stack();
        this.nodeCount = 0;
        this.mark = 0;
        this.rootNode = null;
    }
    public zljZ RootNode()
    {
        return this.rootNode;
    }
    public void Xqrq()
    {
        // Discards every node pushed since the current scope opened, then restores the enclosing
        // scope's mark.
        while (this.nodeCount > this.mark)
        {
            this.Xwrq();
        }
        this.mark = (int)this.marks.Pop();
    }
    public void CloseNodeScope(zljZ _node, bool _condition)
    {
        if (_condition)
        {
            int arity = this.NodeArity();
            this.mark = (int)this.marks.Pop();
            // Children come off in reverse and are stored at descending indexes, so the first one
            // pushed becomes child 0. For example, with mark 2 and nodes A, B, C pushed, arity is
            // 3: C goes to index 2, B to 1 and A to 0.
            while (arity-- > 0)
            {
                zljZ child = this.Xwrq();
                child.JJTSetParent(_node);
                _node.JJTAddChild(child, arity);
            }
            _node.JJTClose();
            this.PushNode(_node);
            this.nodeCreated = true;
            return;
        }
        // With a false condition the nodes stay on the stack and now count toward the enclosing
        // scope.
        this.mark = (int)this.marks.Pop();
        this.nodeCreated = false;
    }
    public void CloseNodeScope(zljZ _node, int _number)
    {
        this.mark = (int)this.marks.Pop();
        while (_number-- > 0)
        {
            zljZ child = this.Xwrq();
            child.JJTSetParent(_node);
            _node.JJTAddChild(child, _number);
        }
        _node.JJTClose();
        this.PushNode(_node);
        this.nodeCreated = true;
    }
    public int NodeArity()
    {
        return this.nodeCount - this.mark;
    }
    public bool NodeCreated()
    {
        return this.nodeCreated;
    }
    public void OpenNodeScope(zljZ _node)
    {
        this.marks.Push(this.mark);
        this.mark = this.nodeCount;
        _node.JJTOpen();
    }
    public zljZ PeekNode()
    {
        return (zljZ)this.nodes.Peek();
    }
    public zljZ Xwrq()
    {
        // Popping below the mark means the node was pushed before the current scope opened, so the
        // previous mark is restored.
        if (--this.nodeCount < this.mark)
        {
            this.mark = (int)this.marks.Pop();
        }
        if (this.nodeCount == 0)
        {
            this.rootNode = null;
        }
        return (zljZ)this.nodes.Pop();
    }
    public void PushNode(zljZ _node)
    {
        this.nodes.Push(_node);
        this.nodeCount++;
        if (this.nodeCount == 1)
        {
            this.rootNode = _node;
        }
    }
    public void Reset()
    {
        this.nodes.Clear();
        this.marks.Clear();
        this.nodeCount = 0;
        this.mark = 0;
        this.rootNode = null;
    }
}
