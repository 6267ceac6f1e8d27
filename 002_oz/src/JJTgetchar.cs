/*
 * Evaluates a String child and an Int32 child and pushes the one-character substring at that
 * zero-based offset; for example, "abc" with 1 pushes "b".
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTgetchar: SimpleNode {
  public JJTgetchar(int id) : base(id) { }

  public JJTgetchar(Parser p, int id) : base (p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    JJTGetChild(1).Interpret();
    Object result1 = xyOQ.x4PQ.Pop();
    Object result0 = xyOQ.x4PQ.Pop();

    if (result0 is String) {
      if (result1 is Int32) {
	Int32 offset     = (Int32)result1;
	// Substring throws ArgumentOutOfRangeException for a negative offset or one at or past the
	// length, and that exception is not wrapped.
	String substring = ((String)result0).Substring(offset, 1);

	xyOQ.x4PQ.Push(substring);
      } else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : getchar :  second arguments must be integer", result1, null, null);
    } else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : getchar :  first arguments must be string", result0, null, null);
  }
}
