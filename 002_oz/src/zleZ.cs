using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// One named part of an OZZ file body (a zip entry, SharpZipLib).
/// </summary>
internal class zleZ : ZipEntry
{
	internal zleZ(string name) : base(name)
	{
	}
}
