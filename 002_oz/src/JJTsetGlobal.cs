/*
 * Evaluates a key child and a value child, both Strings, and stores the value in the static
 * ScriptParser.xAPQ under the key prefixed with xyOQ.xYPQ.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTsetGlobal: SimpleNode {
  public JJTsetGlobal(int id) : base(id) { }

  public JJTsetGlobal(Parser p, int id) : base(p, id) {}

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    JJTGetChild(1).Interpret();
    Object result0 = xyOQ.x4PQ.Pop();
    Object result1 = xyOQ.x4PQ.Pop();

    if (result1 is String && result0 is String) ScriptParser.xAPQ[xyOQ.xYPQ + (String)result1] = result0;
    else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : setglobal :  arguments must be string :  ", result1, " ", result0);
  }
}
