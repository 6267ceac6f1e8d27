/*
 * Evaluates a String, an Int32 offset and a second String. It pushes a copy of the first String
 * with the character at the offset replaced by the first character of the third argument; for
 * example, "cat", 0, "b" pushes "bat".
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTsetchar: SimpleNode {
  public JJTsetchar(int id) : base(id) { }

  public JJTsetchar(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    JJTGetChild(1).Interpret();
    JJTGetChild(2).Interpret();

    Object arg0 = xyOQ.x4PQ.Pop();
    Object arg1 = xyOQ.x4PQ.Pop();
    Object arg2 = xyOQ.x4PQ.Pop();
    if (arg2 is String) {
      if (arg1 is Int32) {
	if (arg0 is String) {
	  Int32 offset  = (Int32)arg1;
	  char[] chars1 = ((String)arg2).ToCharArray();
	  char[] chars0 = ((String)arg0).ToCharArray();
	  // An offset outside the string, or an empty replacement string, throws
	  // IndexOutOfRangeException, which is not wrapped.
	  chars1[offset] = chars0[0];
	  xyOQ.x4PQ.Push(new String(chars1));
	} else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : setchar :  third argument must be string", arg0, null, null);
      } else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : setchar :  second argument must be integer", arg1, null, null);
    } else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : setchar :  first argument must be string", arg2, null, null);
  }
}
