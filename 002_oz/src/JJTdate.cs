/*
 * Tree node type with an Interpret that does nothing when called.
 */
using Parser = ScriptParser;

class JJTdate: SimpleNode {
  public JJTdate(int id) : base(id) { }

  public JJTdate(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
