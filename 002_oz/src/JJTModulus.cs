/*
 * Evaluates both children, pops two values and pushes the integer remainder of result1 by result0.
 * Int32, Double and Boolean operands can be mixed: a Double is truncated to Int32 and a Boolean
 * counts as 1 or 0. Strings, two Booleans or any other type throw ScriptException. Every exception
 * raised inside the try, including those type errors, is caught, its stack trace is printed, and
 * it is replaced by one ScriptException about the dividend.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTModulus: SimpleNode {
  public JJTModulus(int id) : base(id) { }

  public JJTModulus(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    JJTGetChild(1).Interpret();
    // result0 is popped first and serves as the divisor; result1 is the dividend.
    Object result0 = xyOQ.x4PQ.Pop();
    Object result1 = xyOQ.x4PQ.Pop();

    try {
      if (result1 is Int32) {
        if      (result0 is Int32)   { xyOQ.x4PQ.Push((Int32)result1 % (Int32)result0); return; }
        else if (result0 is Double)  { xyOQ.x4PQ.Push((Int32)result1 % (Int32)(Double)result0); return; }
        else if (result0 is Boolean) { xyOQ.x4PQ.Push((Int32)result1 % ((Boolean)result0 == true ? 1 : 0)); return; }
        else if (result0 is String)  throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : modulus with string! ", result0, " % ", result1);
      } else if (result1 is Double) {
        // A Double is cast to Int32 before the remainder, which truncates toward zero: 7.9 % 2.5
        // becomes 7 % 2, which is 1.
        if      (result0 is Int32)   { xyOQ.x4PQ.Push((Int32)(Double)result1 % (Int32)result0); return; }
        else if (result0 is Double)  { xyOQ.x4PQ.Push((Int32)(Double)result1 % (Int32)(Double)result0); return; }
        else if (result0 is Boolean) { xyOQ.x4PQ.Push((Int32)(Double)result1 % ((Boolean)result0 == true ? 1 : 0)); return; }
        else if (result0 is String)  throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : modulus with string! ", result0, " % ", result1);
      } else if (result1 is Boolean) {
        if      (result0 is Int32)   { xyOQ.x4PQ.Push(((Boolean)result1 == true ? 1 : 0) % (Int32)result0); return; }
        else if (result0 is Double)  { xyOQ.x4PQ.Push(((Boolean)result1 == true ? 1 : 0) % (Int32)(Double)result0); return; }
        else if (result0 is Boolean) throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : modulus between boolean type :  ", result0, " % ", result1);
        else if (result0 is String)  throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : modulus with string type :  ", result0, " % ", result1);
      } else if (result1 is String) throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : modulus with string type :  ", result1, " % ", result0);
      throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : modulus invalid type :  ", result1, " % ", result0);
    } catch (Exception e) {
      Console.WriteLine(e.StackTrace);
      // Reached for a zero divisor, such as 5 % 0 or 5 % 0.4 (which truncates to 0), and also for
      // every ScriptException thrown above, whose message this one replaces.
      throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : devidend " + result0.ToString() + " smaller than 1");
    }
  }
}
