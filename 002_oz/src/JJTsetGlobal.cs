using System;
using Parser = ztjZ;

class JJTsetGlobal: SimpleNode {
  public JJTsetGlobal(int id) : base(id) { }

  public JJTsetGlobal(Parser p, int id) : base(p, id) {}

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    JJTGetChild(1).Interpret();
    Object result0 = parser.evalStack.Pop();
    Object result1 = parser.evalStack.Pop();

    // The first argument names the key, prefixed with globalPrefix, and the second is the stored
    // value.
    if (result1 is String && result0 is String) Parser.s_globals.Add(parser.globalPrefix + (String)result1, result0);
    else throw new ScriptException(lineno, psCol, 2, parser.prefix + " : setglobal :  arguments must be string :  ", result1, " ", result0);
  }
}
