/*
 * Holds the four version parts that StreamSorter writes, one byte each, into the sort header; each
 * part defaults to 1.
 */
using System;

class SortVersion
{
	public int Major = 1;

	public int Minor = 1;

	public int Build = 1;

	public int Revision = 1;

	public SortVersion()
	{
	}

	public SortVersion(int v0, int v1, int v2, int v3)
	{
		Major = v0;
		Minor = v1;
		Build = v2;
		Revision = v3;
	}

	public override string ToString()
	{
		return "OZ Byte Sort Version\n" + Major + ", " + Minor + ", " + Build + ", " + Revision;
	}
}
