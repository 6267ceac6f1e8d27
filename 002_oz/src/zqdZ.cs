/// <summary>
/// Header of a form cache file table: xgtQ = size in bytes of header plus table, xhtQ = number
/// of entries. Both are written little-endian by FormCacheEncoder.
/// </summary>
internal class zqdZ
{
	internal int xgtQ;
	internal int xhtQ;
}
