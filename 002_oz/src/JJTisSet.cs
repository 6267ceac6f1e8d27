/*
 * Node holding an id string, with an Interpret that does nothing.
 */
using System;
using Parser = ScriptParser;

class JJTisSet: SimpleNode {
  public String id = null;

  public JJTisSet(int id) : base(id) { }

  public JJTisSet(Parser p, int id) : base(p, id) { }

  public override void Interpret() {}
}
