/*
 * Node whose Interpret does nothing and pushes no result.
 */
using Parser = ScriptParser;

class JJTisControlled: SimpleNode {
  public JJTisControlled(int id) : base(id) { }

  public JJTisControlled(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
