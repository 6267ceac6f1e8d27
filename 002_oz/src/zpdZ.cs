/// <summary>
/// One form cache table entry: xctQ = path length in characters, xdtQ = the path, xetQ = offset
/// of the data after the table, xftQ = data size. The path is padded to 260 UTF-16 characters
/// with zeros taken from xbtQ.
/// </summary>
internal class zpdZ
{
	/// <summary>
	/// Zero bytes for padding a path (260 characters of 2 bytes).
	/// </summary>
	internal static readonly byte[] xbtQ = new byte[260 * 2];

	internal int xctQ;
	internal char[] xdtQ;
	internal int xetQ;
	internal int xftQ;
}
