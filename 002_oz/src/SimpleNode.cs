/*
 * Abstract base for parse-tree nodes. It keeps the node id, the parser xyOQ, a parent and the
 * child array xxOQ, and leaves Interpret to subclasses, which work on the operand stack through
 * xyOQ. xANQ, x1dQ and xBQ start at -1.
 */
using System;
using UtilParser = ScriptParser;

internal abstract class SimpleNode : Node
{
  protected Node[]	xxOQ;
  protected int		id;
  protected Node		parent;
  protected UtilParser	xyOQ;
  public int xANQ = -1;
  public int x1dQ = -1;
  public int xBQ = -1;

  public abstract void Interpret();
  public SimpleNode(int _id)
  {
    id = _id;
  }
  public SimpleNode(UtilParser _parser, int _id) : this(_id)
  {
    xyOQ = _parser;
  }
  /// <summary>
  /// The array grows to exactly position + 1 and copies the old children; adding at 2 to a one-slot
  /// array gives length 3 with slot 1 null, which JJTGetNumChildren still counts.
  /// </summary>
  public void JJTAddChild(Node _node, int _position)
  {
    if (xxOQ == null)
    {
      xxOQ = new Node[_position + 1];
    }
    else if (_position >= xxOQ.Length)
    {
      Node[] _nodes = new Node[_position + 1];
      System.Array.Copy(xxOQ, 0, _nodes, 0, xxOQ.Length);
      xxOQ = _nodes;
    }
    xxOQ[_position] = _node;
  }
  public void JJTClose()
  {
  }
  public Node JJTGetChild(int _childNumber)
  {
    return xxOQ[_childNumber];
  }
  public int JJTGetNumChildren()
  {
    if (xxOQ != null)
    {
      return xxOQ.Length;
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
    return UtilParserTreeConstants.jjtNodeName[id];
  }
}
