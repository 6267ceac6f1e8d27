/// <summary>
/// Header of an OZZ file: version, option flag and the digests of its parts. Flag bit 0 tells
/// that a password is set, bit 1 that memos are allowed.
/// </summary>
internal class zdbZ
{
	private const byte PasswordBit = 0x01;
	private const byte MemoBit = 0x02;

	private zibZ m_version;
	private byte m_flag;

	internal zibZ Version
	{
		get { return m_version; }
		set { m_version = value; }
	}

	internal byte Flag
	{
		get { return m_flag; }
	}

	internal bool HasPassword
	{
		get { return (m_flag & PasswordBit) != 0; }
		set { m_flag = value ? (byte)(m_flag | PasswordBit) : (byte)(m_flag & ~PasswordBit); }
	}

	internal bool MemoAllowed
	{
		get { return (m_flag & MemoBit) != 0; }
		set { m_flag = value ? (byte)(m_flag | MemoBit) : (byte)(m_flag & ~MemoBit); }
	}

	internal byte[] VersionMessageDigest;
	internal byte[] PasswordMessageDigest;
	internal byte[] FormMessageDigest;
	internal byte[] DataMessageDigest;
	internal byte[] ModificationMessageDigest;
	internal byte[] ParameterMessageDigest;
}
