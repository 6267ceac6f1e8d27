/*
 * Pushes its stored string when interpreted. The static decoder that resolves escape sequences in
 * constants is chosen once, on first use of the type, from the current culture.
 */
using zjhZ = SimpleNode;
using zsjZ = Error;

class StringConstNode : zjhZ
{
    internal static zmjZ decoder;
    internal string value;
    static StringConstNode()
    {
        string name = System.Globalization.CultureInfo.CurrentCulture.Name;
        // Only the exact culture names ja and ja-JP select the byte decoder; every other name gets
        // the character decoder.
        if (name.Equals("ja") || name.Equals("ja-JP"))
        {
            decoder = new JapaneseStrConstDecoder();
        }
        else
        {
            decoder = new DefaultStrConstDecoder();
        }
    }
    public static string DecodeStrConst(string _str)
    {
        return decoder.DecodeStrConst(_str);
    }
    public StringConstNode(int id) : base(id)
    {
    }
    public StringConstNode(ScriptParser p, int id) : base(p, id)
    {
    }
    public override void Interpret()
    {
        xyOQ.x4PQ.Push(value);
    }
}
