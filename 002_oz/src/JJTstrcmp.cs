using System;
using Parser = ztjZ;

class JJTstrcmp: SimpleNode {
  public JJTstrcmp(int id) : base(id) {}

  public JJTstrcmp(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    JJTGetChild(1).Interpret();
    Object arg1 = parser.evalStack.Pop();
    Object arg0 = parser.evalStack.Pop();

    if (arg0 is String) {
      // Pushes a Boolean, not an ordering. The comparison is ordinal and case-sensitive, so ("a",
      // "A") gives false.
      if (arg1 is String) parser.evalStack.Push(((String)arg0).Equals((String)arg1));
      else throw new ScriptException(lineno, psCol, 2, parser.prefix + " : strcmp :  second argument must be string :  ", arg1, null, null);
    } else throw new ScriptException(lineno, psCol, 2, parser.prefix + " : strcmp :  first argument must be string :  ", arg0, null, null);
  }
}
