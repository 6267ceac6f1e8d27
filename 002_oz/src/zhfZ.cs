/// <summary>
/// One Client entry of the client list: its position in the file, its check-all flags and how
/// many values each group lists. Two entries are equal when they have the same position.
/// </summary>
internal sealed class zhfZ
{
	private int _index;

	internal bool NeedToCheckAllClientInfo;
	internal bool NeedToCheckAllMacAddress;
	internal bool NeedToCheckAllIPAddress;
	internal bool NeedToCheckAllHDDSerial;
	internal int MacAddressCount;
	internal int IPAddressCount;
	internal int HddSerialCount;

	internal zhfZ(int index)
	{
		_index = index;
	}

	public override bool Equals(object obj)
	{
		zhfZ other = obj as zhfZ;
		return other != null && other._index == _index;
	}

	public override int GetHashCode()
	{
		return _index;
	}
}
