/*
 * Evaluates one child and stores it in xyOQ.queryString when it is a String; any other type throws
 * before queryString changes.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTsetQueryString: SimpleNode {
  public JJTsetQueryString(int id) : base(id) { }

  public JJTsetQueryString(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    Object result0 = xyOQ.x4PQ.Pop();

    if (result0 is String) xyOQ.queryString = (String)result0;
    else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : setQueryString :  argument must be string.");
  }
}
