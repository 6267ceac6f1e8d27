/// <summary>
/// Plain data holders with public fields and no behaviour: a pair of integers, and a character
/// buffer with length, start and end positions.
/// </summary>
internal class IntPair
{
    public int First;
    public int Second;

    public IntPair()
    {
    }
}

internal class PathBuffer
{
    public const int MaxPath = 260;
    public int Length;
    public char[] Chars;
    public int Start;
    public int End;

    public PathBuffer()
    {
    }

    public static readonly byte[] Bytes = new byte[520];
}
