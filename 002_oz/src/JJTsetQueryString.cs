using System;
using Parser = ztjZ;

class JJTsetQueryString: SimpleNode {
  public JJTsetQueryString(int id) : base(id) { }

  public JJTsetQueryString(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    Object result0 = parser.evalStack.Pop();

    // Replaces the whole query string; numbers and other non-strings are rejected.
    if (result0 is String) parser.queryString = (String)result0;
    else throw new ScriptException(lineno, psCol, 2, parser.prefix + " : setQueryString :  argument must be string.");
  }
}
