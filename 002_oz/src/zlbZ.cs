using System.IO;
using System.IO.Compression;

/// <summary>
/// Packs one part of a report document (the form or the parameters) into the document stream,
/// GZip-compressed.
/// </summary>
internal class zlbZ
{
	internal zlbZ()
	{
	}

	/// <summary>
	/// Reads source to its end and appends it, compressed, to target. target stays open.
	/// </summary>
	internal void Write(Stream target, Stream source)
	{
		using (GZipStream gz = new GZipStream(target, CompressionMode.Compress, true))
		{
			source.CopyTo(gz);
		}
	}
}
