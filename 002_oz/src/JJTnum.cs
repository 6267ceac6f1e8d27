/*
 * Node holding a value string, with an Interpret that does nothing.
 */
using System;
using Parser = ScriptParser;

class JJTnum: SimpleNode {
  public String value = null;

  public JJTnum(int id) : base(id) {}

  public JJTnum(Parser p, int id) : base(p, id) {}

  public override void Interpret() {}
}
