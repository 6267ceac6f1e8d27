using System;
using Parser = ztjZ;

class JJTOrOp: SimpleNode {
  public JJTOrOp(int id) : base(id) { }

  public JJTOrOp(Parser p, int id) : base(p, id) { }

  /// <summary>
  /// Short-circuits: the right child runs only when the left is false. A true left skips the right
  /// side's effects and its type check.
  /// </summary>
  public override void Interpret() {
    JJTGetChild(0).Interpret();
    Object result0 = parser.evalStack.Pop();

    if (result0 is Boolean) {
      if ((Boolean)result0 == true) parser.evalStack.Push(true);
      else {
	JJTGetChild(1).Interpret();
	Object result1 = parser.evalStack.Pop();
	if (result1 is Boolean) parser.evalStack.Push((Boolean)result0 || (Boolean)result1);
	else                    throw new ScriptException(lineno, psCol, 2, parser.prefix + " : operand must be boolean type for '||' :  ", result0, " || ", result1);
      }
    } else throw new ScriptException(lineno, psCol, 2, parser.prefix + " : operand must be boolean type for '||' :  ", result0, " || ", "...");
  }
}
