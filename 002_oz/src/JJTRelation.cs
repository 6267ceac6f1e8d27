/*
 * Node with an empty Interpret; evaluating it has no effect.
 */
using Parser = ScriptParser;

class JJTRelation: SimpleNode {
  public JJTRelation(int id) : base(id) { }

  public JJTRelation(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
