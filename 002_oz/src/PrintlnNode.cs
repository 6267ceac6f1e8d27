/*
 * Evaluates each child in turn and writes its value to standard output, writing all but the last
 * without a separator and the last followed by a newline.
 */
using System;
using zjhZ = SimpleNode;
using zsjZ = Error;

class PrintlnNode : zjhZ
{
    public PrintlnNode(int id) : base(id)
    {
    }
    public PrintlnNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        int i = 0;
        object value = null;
        while (i < xxOQ.Length - 1)
        {
            JJTGetChild(i).Interpret();
            value = xyOQ.x4PQ.Pop();
            Console.Out.Write(value);
            i++;
        }
        JJTGetChild(i).Interpret();
        value = xyOQ.x4PQ.Pop();
        Console.Out.WriteLine(value);
    }
}
