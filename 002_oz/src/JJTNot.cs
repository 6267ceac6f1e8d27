using System;
using Parser = ztjZ;

class JJTNot: SimpleNode {
  public JJTNot(int id) : base(id) { }

  public JJTNot(Parser p, int id) : base(p, id) { }

  /// <summary>
  /// Only Boolean operands are accepted; numbers and strings are not treated as truthy.
  /// </summary>
  public override void Interpret() {
    JJTGetChild(0).Interpret();
    Object result0 = parser.evalStack.Pop();

    if (result0 is Boolean) parser.evalStack.Push(!((Boolean)result0));
    else                    throw new ScriptException(lineno, psCol, 2, parser.prefix + " : operand must be boolean type for '!' :  ", null, " ! ", result0);
  }
}
