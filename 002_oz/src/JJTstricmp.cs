/*
 * Evaluates two String children and pushes true when String.Compare with ignoreCase returns 0, so
 * "Abc" and "aBC" match. That overload follows current-culture rules, so some letters can compare
 * differently between cultures.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTstricmp: SimpleNode {
  public JJTstricmp(int id) : base(id) { }

  public JJTstricmp(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    JJTGetChild(1).Interpret();
    Object result1 = xyOQ.x4PQ.Pop();
    Object result0 = xyOQ.x4PQ.Pop();

    if (result0 is String) {
      if (result1 is String) xyOQ.x4PQ.Push(String.Compare(((String)result0), ((String)result1), true) == 0);
      else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : stricmp :  second argument must be string :  ", result1, null, null);
    } else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : stricmp :  first argument must be string :  ", result0, null, null);
  }
}
