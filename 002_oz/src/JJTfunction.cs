/*
 * Node carrying a name string, with an Interpret that performs no action.
 */
using System;
using Parser = ScriptParser;

class JJTfunction: SimpleNode {
  public String name = null;

  public JJTfunction(int id) : base(id) { }

  public JJTfunction(Parser p, int id) : base(p, id) { }

  public override void Interpret() {

  }
}
