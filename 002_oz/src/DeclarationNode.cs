/*
 * A parse-tree node that carries a declared name and a type name; interpreting it does nothing and
 * pushes no value.
 */
using zjhZ = SimpleNode;
using zsjZ = Error;

class DeclarationNode : zjhZ
{
    internal string name;
    internal string typeName;
    public DeclarationNode(int id) : base(id)
    {
    }
    public DeclarationNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
    }
}
