/*
 * Node whose Interpret has no body, so evaluating it is a no-op.
 */
using Parser = ScriptParser;

class JJTdebug: SimpleNode {
  public JJTdebug(int id) : base(id) { }

  public JJTdebug(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
