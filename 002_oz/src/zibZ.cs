/// <summary>
/// Four-part version of an OZZ file, e.g. 1.1.1.3, stored as four bytes.
/// </summary>
internal class zibZ
{
	private byte[] m_parts;

	internal zibZ(int major, int minor, int build, int revision)
	{
		m_parts = new byte[] { (byte)major, (byte)minor, (byte)build, (byte)revision };
	}

	internal byte[] GetBytes()
	{
		return (byte[])m_parts.Clone();
	}

	public override string ToString()
	{
		return m_parts[0] + "." + m_parts[1] + "." + m_parts[2] + "." + m_parts[3];
	}
}
