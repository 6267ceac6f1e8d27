/// <summary>
/// Kind of a data action item (the TYPE of a DATAACTIONINFO: Insert, Delete, RowUpdate). Sent
/// as an int.
/// </summary>
internal enum zDeZ
{
	/// <summary>Insert</summary>
	xwAQ = 0,
	/// <summary>Delete</summary>
	xxAQ = 1,
	/// <summary>RowUpdate: Source holds the old row, Destination the new one.</summary>
	xzAQ = 2
}
