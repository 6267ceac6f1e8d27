/*
 * Pops a length and a string pushed by two children and pushes the string shortened by that many
 * characters.
 */
using System;
using zjhZ = SimpleNode;
using zsjZ = Error;

class StrLeftNode : zjhZ
{
    public StrLeftNode(int id) : base(id)
    {
    }
    public StrLeftNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();
        object lengthArg = xyOQ.x4PQ.Pop();
        object sourceArg = xyOQ.x4PQ.Pop();
        if (sourceArg is string)
        {
            if (lengthArg is int)
            {
                string text = (string)sourceArg;
                int length = (int)lengthArg;
                try
                {
                    if (length > 0)
                    {
                        // A positive n drops n characters from the end, so "abcdef" with 2 gives
                        // "abcd".
                        xyOQ.x4PQ.Push(text.Substring(0, text.Length - length));
                    }
                    else
                    {
                        // A zero or negative n drops -n characters from the start: "abcdef" with
                        // -2 gives "cdef", and with 0 gives the whole string. A count past the
                        // length makes Substring throw, which is reported as an Error.
                        xyOQ.x4PQ.Push(text.Substring(-length, text.Length + length));
                    }
                    return;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.StackTrace);
                    throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : strleft :  out of string region. check length arguemnt");
                }
            }
            throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : strleft :  second arguement must be integer", lengthArg, null, null);
        }
        throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : strleft :  first arguement must be string", sourceArg, null, null);
    }
}
