/*
 * Pushes the boolean true, the type WhileNode requires of its condition.
 */
using zjhZ = SimpleNode;
using zsjZ = Error;

class TrueNode : zjhZ
{
    public TrueNode(int id) : base(id)
    {
    }
    public TrueNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        xyOQ.x4PQ.Push(true);
    }
}
