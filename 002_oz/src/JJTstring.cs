/*
 * Node type whose Interpret is empty and has no effect.
 */
using Parser = ScriptParser;

class JJTstring: SimpleNode {
  public JJTstring(int id) : base(id) { }

  public JJTstring(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
