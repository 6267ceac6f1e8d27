using System.IO;

/// <summary>
/// Source text of one OZ script for the token manager zvjZ. The whole text is read at (re)start;
/// line and column count from the given start values.
/// </summary>
internal sealed class SimpleCharStream
{
	internal string Text = string.Empty;
	internal int StartLine = 1;
	internal int StartColumn = 1;

	public SimpleCharStream(TextReader _reader, int _line, int _column)
	{
		ReInit(_reader, _line, _column);
	}

	public void ReInit(TextReader _reader, int _line, int _column)
	{
		Text = _reader == null ? string.Empty : _reader.ReadToEnd();
		StartLine = _line;
		StartColumn = _column;
	}

	public void ReInit(Stream _stream, int _line, int _column)
	{
		ReInit(new StreamReader(_stream), _line, _column);
	}
}
