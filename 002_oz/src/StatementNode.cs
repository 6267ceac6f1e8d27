/*
 * Interprets only its first child; any further children are not evaluated here.
 */
using zjhZ = SimpleNode;
using zsjZ = Error;

class StatementNode : zjhZ
{
    public StatementNode(int id) : base(id)
    {
    }
    public StatementNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
    }
}
