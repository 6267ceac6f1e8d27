/*
 * Node whose Interpret pushes a new OZNull instance, aliased here as JJTNow, onto xyOQ.x4PQ.
 */
using Parser = ScriptParser;
using JJTNow = OZNull;

class ASTNow: SimpleNode {
  public ASTNow(int id) : base(id) { }

  public ASTNow(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    xyOQ.x4PQ.Push(new JJTNow());
  }
}
