/*
 * Evaluates one String child and pushes its Length in UTF-16 code units, so a surrogate pair
 * counts as two; a non-string throws with the strlen message.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTstrlength: SimpleNode {
  public JJTstrlength(int id) : base(id) { }

  public JJTstrlength(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    Object result = xyOQ.x4PQ.Pop();

    if (result is String) xyOQ.x4PQ.Push(((String)result).Length);
    else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : strlen :  argument must be string :  ", result, null, null);
  }
}
