/*
 * Evaluates both children, pops two values and pushes their product. Int32 times Int32 stays
 * Int32, a Double on either side makes the result Double, and a Boolean counts as 1 or 0 and takes
 * the numeric type of the other side. Two Booleans, any String, or any other type throws
 * ScriptException, which carries both operands.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTMultiply: SimpleNode {
  public JJTMultiply(int id) : base(id) { }

  public JJTMultiply(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    JJTGetChild(1).Interpret();
    // result0 comes off first and is the right-hand operand; result1 is the left.
    Object result0 = xyOQ.x4PQ.Pop();
    Object result1 = xyOQ.x4PQ.Pop();

    if (result1 is Int32) {
      // Int32 times Int32 is computed in Int32, so in C#'s default unchecked context 65536 * 65536
      // wraps to 0 instead of widening.
      if      (result0 is Int32)   xyOQ.x4PQ.Push((Int32)result1 * (Int32)result0);
      else if (result0 is Double)  xyOQ.x4PQ.Push((Int32)result1 * (Double)result0);
      else if (result0 is Boolean) xyOQ.x4PQ.Push((Int32)result1 * ((Boolean)result0 == true ? 1 : 0));
      else if (result0 is String)  throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : mutiplication with string! ", result0, " * ", result1);
      else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : multiplication invalid type :  ", result1, " * ", result0);
    } else if (result1 is Double) {
      if      (result0 is Int32)   xyOQ.x4PQ.Push((Double)result1 * (Int32)result0);
      else if (result0 is Double)  xyOQ.x4PQ.Push((Double)result1 * (Double)result0);
      else if (result0 is Boolean) xyOQ.x4PQ.Push((Double)result1 * ((Boolean)result0 == true ? (double)1 : (double)0));
      else if (result0 is String)  throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : multiplication with string! ", result0, " * ", result1);
      else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : multiplication invalid type :  ", result1, " * ", result0);
    } else if (result1 is Boolean) {
      // With a Boolean on the left, true * 4 pushes Int32 4 and false * 2.5 pushes Double 0.
      if      (result0 is Int32)   xyOQ.x4PQ.Push(((Boolean)result1 == true ? 1 : 0) * (Int32)result0);
      else if (result0 is Double)  xyOQ.x4PQ.Push(((Boolean)result1 == true ? (double)1 : (double)0) * (double)result0);
      else if (result0 is Boolean) throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : multiplication between boolean type :  ", result0, " * ", result1);
      else if (result0 is String)  throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : multiplication with string type :  ", result0, " * ", result1);
      else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : multiplication invalid type :  ", result1, " * ", result0);
    } else if (result1 is String) throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : mutiplication with string type :  ", result1, " * ", result0);
    else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : multiplication invalid type :  ", result1, " * ", result0);
  }
}
