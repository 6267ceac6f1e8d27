using System;

internal abstract class SimpleNode : Node
{
  protected Node[]	children;
  protected int		id;
  protected Node		parent;
  protected UtilParser	parser;
  /// <summary>
  /// -1 marks a position the parser never set.
  /// </summary>
  public int row = -1;
  public int startColumn = -1;
  public int endColumn = -1;

  public abstract void Interpret();
  public SimpleNode(int _id)
  {
    id = _id;
  }
  public SimpleNode(UtilParser _parser, int _id) : this(_id)
  {
    parser = _parser;
  }
  /// <summary>
  /// Grows the array to exactly position + 1 slots. Skipped positions stay null, and
  /// JJTGetNumChildren counts them.
  /// </summary>
  public void JJTAddChild(Node _node, int _position)
  {
    if (children == null)
    {
      children = new Node[_position + 1];
    }
    else if (_position >= children.Length)
    {
      Node[] _nodes = new Node[_position + 1];
      System.Array.Copy(children, 0, _nodes, 0, children.Length);
      children = _nodes;
    }
    children[_position] = _node;
  }
  public void JJTClose()
  {
  }
  public Node JJTGetChild(int _childNumber)
  {
    // No range check; an index outside the array throws.
    return children[_childNumber];
  }
  public int JJTGetNumChildren()
  {
    if (children != null)
    {
      return children.Length;
    }
    return 0;
  }
  public Node JJTGetParent()
  {
    return parent;
  }
  public void JJTOpen()
  {
  }
  public void JJTSetParent(Node _node)
  {
    parent = _node;
  }
  public override String ToString()
  {
    // id must lie within jjtNodeName, 0 through 123.
    return UtilParserTreeConstants.jjtNodeName[id];
  }
}
