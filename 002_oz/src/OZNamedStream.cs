/*
 * Pairs a name with an input stream, both read-only after construction. The stream is held by
 * reference and never closed here.
 */
using System.IO;
internal class OZNamedStream : z2eZ
{
	private string _name;
	private Stream _inputStream;
	public string Name
	{
		get
		{
			return this._name;
		}
	}
	public Stream InputStream
	{
		get
		{
			return this._inputStream;
		}
	}
	internal OZNamedStream(string name, Stream @in)
	{
		this._name = name;
		this._inputStream = @in;
	}
}
