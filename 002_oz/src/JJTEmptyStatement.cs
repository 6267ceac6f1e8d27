/*
 * Node whose Interpret does nothing, so evaluating it changes no interpreter state.
 */
using Parser = ScriptParser;

class JJTEmptyStatement: SimpleNode {
  public JJTEmptyStatement(int id) : base(id) { }

  public JJTEmptyStatement(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
