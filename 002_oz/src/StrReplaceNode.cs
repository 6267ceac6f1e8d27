/*
 * Pops three strings pushed by its children (source, match and replacement) and pushes the source
 * with every occurrence of the match replaced; a value that is not a string in any position raises
 * an Error.
 */
using zjhZ = SimpleNode;
using zsjZ = Error;

class StrReplaceNode : zjhZ
{
    public static string Replace(string _src, string _mat, string _dst)
    {
        // String.Replace compares ordinally and throws ArgumentException for an empty match, which
        // is not caught here.
        return _src.Replace(_mat, _dst);
    }
    public StrReplaceNode(int id) : base(id)
    {
    }
    public StrReplaceNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();
        JJTGetChild(2).Interpret();
        object dstArg = xyOQ.x4PQ.Pop();
        object matArg = xyOQ.x4PQ.Pop();
        object srcArg = xyOQ.x4PQ.Pop();
        if (srcArg is string && matArg is string && dstArg is string)
        {
            string text = (string)srcArg;
            string mat = (string)matArg;
            string dst = (string)dstArg;
            xyOQ.x4PQ.Push(Replace(text, mat, dst));
            return;
        }
        throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : strreplace :  arquments type must be string :  ", srcArg, matArg, dstArg);
    }
}
