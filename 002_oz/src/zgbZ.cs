/// <summary>
/// Model of an OZZ file: its header and the merged modification document.
/// </summary>
internal class zgbZ
{
	private zdbZ m_header = new zdbZ();
	private byte[] m_modification;

	internal zdbZ Header
	{
		get { return m_header; }
	}

	internal byte[] Modification
	{
		get { return m_modification; }
		set { m_modification = value; }
	}
}
