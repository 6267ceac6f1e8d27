/*
 * Node with an empty Interpret that changes no interpreter state.
 */
using Parser = ScriptParser;

class JJTdst: SimpleNode {
  public JJTdst(int id) : base(id) { }

  public JJTdst(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
