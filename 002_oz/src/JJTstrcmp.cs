/*
 * Evaluates two String children and pushes true when String.Equals finds them identical. The
 * comparison is ordinal and case-sensitive, so "ab" against "AB" pushes false, and no ordering
 * value is produced.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTstrcmp: SimpleNode {
  public JJTstrcmp(int id) : base(id) {}

  public JJTstrcmp(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    JJTGetChild(1).Interpret();
    Object arg1 = xyOQ.x4PQ.Pop();
    Object arg0 = xyOQ.x4PQ.Pop();

    if (arg0 is String) {
      if (arg1 is String) xyOQ.x4PQ.Push(((String)arg0).Equals((String)arg1));
      else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : strcmp :  second argument must be string :  ", arg1, null, null);
    } else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : strcmp :  first argument must be string :  ", arg0, null, null);
  }
}
