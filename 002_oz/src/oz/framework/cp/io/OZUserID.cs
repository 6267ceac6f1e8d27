namespace oz.framework.cp.io
{
	/// <summary>
	/// Fixed int user IDs of the repository protocol.
	/// </summary>
	internal enum OZUserID
	{
		Administrator = 0x100000,
		Guest = 0x100001
	}
}
