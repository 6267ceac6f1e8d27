/*
 * Tree node with two constructors and an Interpret that takes no action.
 */
using Parser = ScriptParser;

class ASTArgument: SimpleNode {
  public ASTArgument(int id) : base(id) { }

  public ASTArgument(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
