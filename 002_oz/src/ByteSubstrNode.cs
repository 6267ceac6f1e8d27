/*
 * Implements a byte-based substring. Three child expressions push a string, a start and a length.
 * The string is turned into bytes, the requested byte range is copied out and decoded back to a
 * string, and that string is pushed in their place. Start and length count bytes from
 * OZString.ToByteArray, not characters.
 */
using System;
using System.Text;
using zjhZ = SimpleNode;
using zsjZ = Error;

class ByteSubstrNode : zjhZ
{
    public ByteSubstrNode(int id) : base(id)
    {
    }
    public ByteSubstrNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        JJTGetChild(0).Interpret();
        JJTGetChild(1).Interpret();
        JJTGetChild(2).Interpret();
        // Children push in order, so the pops come back reversed, with the last argument first.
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
                        byte[] bytes = oz.util.OZString.ToByteArray((string)sourceArg);
                        byte[] result = new byte[bytes.Length];
                        int start = (int)startArg;
                        int length = (int)lengthArg;
                        // Array.Copy throws when start or length is negative or when start +
                        // length passes the byte count, and the catch turns that into an Error.
                        // For example, with 6 bytes, start 2 and length 3 copies bytes 2 to 4.
                        Array.Copy(bytes, start, result, 0, length);
                        string text = Encoding.Default.GetString(result, 0, length);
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
