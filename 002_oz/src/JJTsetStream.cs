/*
 * Node whose Interpret is empty, so it has no effect.
 */
using Parser = ScriptParser;

class JJTsetStream: SimpleNode {
  public JJTsetStream(int id) : base(id) { }

  public JJTsetStream(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
