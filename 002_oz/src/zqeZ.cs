using System.IO;

using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Writes the parts of an OZZ file body as zip entries after the header (SharpZipLib). The
/// target stream stays open; XKlq closes the current entry.
/// </summary>
internal class zqeZ : ZipOutputStream
{
	private bool m_entryOpen;

	internal zqeZ(Stream target) : base(target)
	{
		IsStreamOwner = false;
	}

	public new void PutNextEntry(ZipEntry entry)
	{
		base.PutNextEntry(entry);
		m_entryOpen = true;
	}

	/// <summary>
	/// Closes the entry being written, if any.
	/// </summary>
	internal void XKlq()
	{
		if (m_entryOpen)
		{
			CloseEntry();
			m_entryOpen = false;
		}
	}
}
