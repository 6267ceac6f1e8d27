/*
 * Node whose Interpret is empty and leaves xyOQ.x4PQ unchanged.
 */
using Parser = ScriptParser;

class JJTconst: SimpleNode {
  public JJTconst(int id) : base(id) { }

  public JJTconst(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
