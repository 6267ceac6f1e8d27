/*
 * Tree node whose Interpret is empty, so it pushes and pops nothing.
 */
using Parser = ScriptParser;

class ASTArguments: SimpleNode {
  public ASTArguments(int id) : base(id) { }

  public ASTArguments(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
