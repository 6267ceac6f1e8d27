/*
 * Node carrying an id string; its Interpret does nothing with it.
 */
using System;
using Parser = ScriptParser;

class JJTassn: SimpleNode {
  public String id = null;

  public JJTassn(int id) : base(id) { }

  public JJTassn(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
