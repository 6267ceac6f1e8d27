using System;
using Parser = ztjZ;

class JJTstrlen: SimpleNode {
  public JJTstrlen(int id) : base(id) { }

  public JJTstrlen(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    // Unlike strlength, the count comes from OZString.ToByteArray rather than String.Length.
    Object result = parser.evalStack.Pop();

    //strlenはバイト長をかえそう
    if (result is String) parser.evalStack.Push(oz.util.OZString.ToByteArray((String)result).Length);
    else throw new ScriptException(lineno, psCol, 2, parser.prefix + " : strlen :  argument must be string :  ", result, null, null);
  }
}
