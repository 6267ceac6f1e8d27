/*
 * Pops one value from its child and pushes its lowercase form using the current culture's casing
 * rules; any value that is not a string, including null, raises an Error.
 */
using zjhZ = SimpleNode;
using zsjZ = Error;

class StrLowerNode : zjhZ
{
    public StrLowerNode(int id) : base(id)
    {
    }
    public StrLowerNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
        object arg = xyOQ.x4PQ.Pop();
        if (arg is string)
        {
            xyOQ.x4PQ.Push(((string)arg).ToLower());
            return;
        }
        throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : strlower :  argument must be string :  ", arg, null, null);
    }
}
