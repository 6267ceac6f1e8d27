/*
 * Pops a pattern and a source string and pushes the index of the pattern's first occurrence, which
 * is -1 when it is absent and 0 for an empty pattern; IndexOf here uses the current culture's
 * comparison.
 */
using zjhZ = SimpleNode;
using zsjZ = Error;

class StrStrNode : zjhZ
{
    public StrStrNode(int id) : base(id)
    {
    }
    public StrStrNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();
        object patternArg = xyOQ.x4PQ.Pop();
        object sourceArg = xyOQ.x4PQ.Pop();
        if (sourceArg is string && patternArg is string)
        {
            xyOQ.x4PQ.Push(((string)sourceArg).IndexOf((string)patternArg));
            return;
        }
        throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : strstr :  arguements must be string type", sourceArg, null, patternArg);
    }
}
