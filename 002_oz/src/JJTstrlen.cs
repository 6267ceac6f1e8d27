/*
 * Evaluates one String child and pushes the Length of the byte array from
 * oz.util.OZString.ToByteArray, not the character count.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTstrlen: SimpleNode {
  public JJTstrlen(int id) : base(id) { }

  public JJTstrlen(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    Object result = xyOQ.x4PQ.Pop();

    //strlenはバイト長をかえそう
    if (result is String) xyOQ.x4PQ.Push(oz.util.OZString.ToByteArray((String)result).Length);
    else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : strlen :  argument must be string :  ", result, null, null);
  }
}
