/*
 * Pops one value and pushes its uppercase form using the current culture's casing rules; any value
 * that is not a string, including null, raises an Error.
 */
using zjhZ = SimpleNode;
using zsjZ = Error;

class StrUpperNode : zjhZ
{
    public StrUpperNode(int id) : base(id)
    {
    }
    public StrUpperNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
        object arg = xyOQ.x4PQ.Pop();
        if (arg is string)
        {
            xyOQ.x4PQ.Push(((string)arg).ToUpper());
            return;
        }
        throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : strupper :  argument must be string :  ", arg, null, null);
    }
}
