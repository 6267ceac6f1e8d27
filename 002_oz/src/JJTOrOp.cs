/*
 * Short-circuit logical OR. The left child is evaluated and popped first, and when it is true the
 * right child is never interpreted, so its side effects and its type check are skipped.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTOrOp: SimpleNode {
  public JJTOrOp(int id) : base(id) { }

  public JJTOrOp(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    Object result0 = xyOQ.x4PQ.Pop();

    if (result0 is Boolean) {
      if ((Boolean)result0 == true) xyOQ.x4PQ.Push(true);
      else {
	JJTGetChild(1).Interpret();
	Object result1 = xyOQ.x4PQ.Pop();
	// Here result0 is false, so the pushed value equals result1.
	if (result1 is Boolean) xyOQ.x4PQ.Push((Boolean)result0 || (Boolean)result1);
	else                    throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : operand must be boolean type for '||' :  ", result0, " || ", result1);
      }
    } else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : operand must be boolean type for '||' :  ", result0, " || ", "...");
  }
}
