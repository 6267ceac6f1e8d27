/*
 * Node whose Interpret is empty, so it produces no value and no output.
 */
using Parser = ScriptParser;

class JJTalert: SimpleNode {
  public JJTalert(int id) : base(id) { }

  public JJTalert(Parser p, int id) : base(p, id) { }

  public override void Interpret() {

  }
}
