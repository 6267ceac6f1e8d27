/*
 * Evaluates its single child and pushes its logical negation. Only a Boolean is accepted; any
 * other value, including Int32 0 or 1, throws ScriptException.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTNot: SimpleNode {
  public JJTNot(int id) : base(id) { }

  public JJTNot(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    Object result0 = xyOQ.x4PQ.Pop();

    if (result0 is Boolean) xyOQ.x4PQ.Push(!((Boolean)result0));
    else                    throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : operand must be boolean type for '!' :  ", null, " ! ", result0);
  }
}
