using System.IO;

/// <summary>
/// A named stream (an attachment): its name and the stream holding its bytes.
/// </summary>
internal interface z2eZ
{
	string Name { get; }

	Stream InputStream { get; }
}
