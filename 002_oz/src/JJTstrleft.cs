/*
 * Evaluates a String and an Int32 count and pushes the first count characters; for example,
 * "hello" with 3 pushes "hel".
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTstrleft: SimpleNode {
  public JJTstrleft(int id) : base(id) { }

  public JJTstrleft(Parser p, Int32 id) : base(p, id) {}

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    JJTGetChild(1).Interpret();
    Object result1 = xyOQ.x4PQ.Pop();
    Object result0 = xyOQ.x4PQ.Pop();

    if (result0 is String) {
      if (result1 is Int32) {
	try {
	  // A negative count or one past the length makes the String constructor throw; the stack
	  // trace is printed and a ScriptException replaces the original exception.
	  xyOQ.x4PQ.Push(new String(((String)result0).ToCharArray(), 0, (Int32)result1));
	} catch (Exception e) {
	  Console.WriteLine(e.StackTrace);
	  throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : strleft :  out of string region. check length arguemnt");
	}
      } else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : strleft :  second arguement must be integer", result1, null, null);
    } else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : strleft :  first arguement must be string", result0, null, null);
  }
}
