/*
 * Node with two constructors whose Interpret takes no action.
 */
using Parser = ScriptParser;

class JJTcall: SimpleNode {
  public JJTcall(int id) : base(id) { }

  public JJTcall(Parser p, int id) : base(p, id) {}

  public override void Interpret() {}
}
