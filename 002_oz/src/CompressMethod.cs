/// <summary>
/// How attached streams are compressed on the wire (AttachUtil).
/// </summary>
internal enum CompressMethod
{
	None = 0,
	Zip = 1,
	GZip = 2
}
