// All AST nodes must implement this interface.  It provides basic
// machinery for constructing the parent and child relationships
// between nodes.

internal interface Node
{

  void JJTOpen();
  void JJTClose();
  void JJTSetParent(Node n);
  Node JJTGetParent();
  /// <summary>
  /// i is the child's slot, the same index later passed to JJTGetChild.
  /// </summary>
  void JJTAddChild(Node n, int i);
  Node JJTGetChild(int i);
  int JJTGetNumChildren();
  /// <summary>
  /// The expression nodes shown push their result on the parser's m_Stack for the parent to pop.
  /// </summary>
  void Interpret();
}
