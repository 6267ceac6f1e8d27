/*
 * Node whose Interpret does nothing and pushes no value.
 */
using Parser = ScriptParser;

class JJTstream: SimpleNode {
  public JJTstream(int id) : base(id) { }

  public JJTstream(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
