/*
 * Node whose Interpret is empty, so evaluating it does nothing.
 */
using Parser = ScriptParser;

class JJTsysexec: SimpleNode {
  public JJTsysexec(int id) : base(id) { }

  public JJTsysexec(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
