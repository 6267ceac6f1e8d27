/*
 * Pops a length and a string and pushes the last length characters of the string.
 */
using System;
using zjhZ = SimpleNode;
using zsjZ = Error;

class StrRightNode : zjhZ
{
    public StrRightNode(int id) : base(id)
    {
    }
    public StrRightNode(ScriptParser p, int id) : base(p, id)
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
                try
                {
                    string text = (string)sourceArg;
                    int length = (int)lengthArg;
                    // The start is text.Length - length, so "abcdef" with 2 starts at 4 and gives
                    // "ef". A negative length, or one longer than the string, makes Substring
                    // throw, and the catch reports it as an Error.
                    xyOQ.x4PQ.Push(text.Substring(text.Length - length, length));
                    return;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.StackTrace);
                    throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : strright :  out of string region. check length arguemnt");
                }
            }
            throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : strright :  second arguement must be integer", lengthArg, null, null);
        }
        throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : strright :  first arguement must be string", sourceArg, null, null);
    }
}
