/// <summary>
/// Token of the OZ-script parser ScriptParser, made by the token manager zvjZ. xsVQ is the kind (see
/// zujZ), xuVQ the text, xoVQ/xpVQ the start line and column, xBQ the end column, and xXcQ the
/// next token once the parser has read ahead.
/// </summary>
internal class ScriptToken
{
	public int xsVQ;
	public string xuVQ;
	public int xoVQ;
	public int xpVQ;
	public int EndLine;
	public int xBQ;
	public int Position;
	public ScriptToken xXcQ;

	public override string ToString()
	{
		return xuVQ;
	}
}
