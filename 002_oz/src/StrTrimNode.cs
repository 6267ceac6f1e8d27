/*
 * Pops one value and pushes it with leading and trailing white space removed; any value that is
 * not a string, including null, raises an Error.
 */
using zjhZ = SimpleNode;
using zsjZ = Error;

class StrTrimNode : zjhZ
{
    public StrTrimNode(int id) : base(id)
    {
    }
    public StrTrimNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
        object arg = xyOQ.x4PQ.Pop();
        if (arg is string)
        {
            xyOQ.x4PQ.Push(((string)arg).Trim());
            return;
        }
        throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : strtrim :  argument must be string :  ", arg, null, null);
    }
}
