using System;
using Parser = ztjZ;

class JJTstrlength: SimpleNode {
  public JJTstrlength(int id) : base(id) { }

  public JJTstrlength(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    Object result = parser.evalStack.Pop();

    // Counts UTF-16 code units, so a surrogate pair counts as two.
    if (result is String) parser.evalStack.Push(((String)result).Length);
    else throw new ScriptException(lineno, psCol, 2, parser.prefix + " : strlen :  argument must be string :  ", result, null, null);
  }
}
