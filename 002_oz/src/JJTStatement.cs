/*
 * Statement node whose Interpret performs no work and touches no state.
 */
using Parser = ScriptParser;

class JJTStatement: SimpleNode {
  public JJTStatement(int id) : base(id) { }

  public JJTStatement(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
