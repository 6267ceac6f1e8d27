/*
 * Pops a length, a start and a string pushed by three children and pushes the character substring.
 * Each argument's type is checked in turn, and the first mismatch names that argument in the
 * Error.
 */
using System;
using zjhZ = SimpleNode;
using zsjZ = Error;

class SubstrNode : zjhZ
{
    public SubstrNode(int id) : base(id)
    {
    }
    public SubstrNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();
        JJTGetChild(2).Interpret();
        object lengthArg = xyOQ.x4PQ.Pop();
        object startArg = xyOQ.x4PQ.Pop();
        object sourceArg = xyOQ.x4PQ.Pop();
        if (sourceArg is string)
        {
            if (startArg is int)
            {
                if (lengthArg is int)
                {
                    try
                    {
                        // Start and length count characters, so "abcdef", 1, 3 gives "bcd". A
                        // negative value, or start + length past the end, makes Substring throw,
                        // and this is reported as an out-of-region Error.
                        string text = ((string)sourceArg).Substring((int)startArg, (int)lengthArg);
                        xyOQ.x4PQ.Push(text);
                        return;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.StackTrace);
                        throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : substr :  out of string region, check start & length arguemnt");
                    }
                }
                throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : substr :  third argument must be integer", lengthArg, null, null);
            }
            throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : substr :  second arguement must be integer", startArg, null, null);
        }
        throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : substr :  first arguement must be string", sourceArg, null, null);
    }
}
