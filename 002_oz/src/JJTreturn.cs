/*
 * Evaluates its child, pops the result and stores it in xyOQ.returnValue, leaving nothing pushed.
 */
using System;
using Parser = ScriptParser;

class JJTreturn: SimpleNode {
  public JJTreturn(int id) : base(id) {}

  public JJTreturn(Parser p, int id) : base(p, id) {}

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    Object result = xyOQ.x4PQ.Pop();
    xyOQ.returnValue = result;
  }
}
