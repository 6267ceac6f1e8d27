namespace oz.framework.ws
{
	/// <summary>
	/// One PARAM (or data-set entry) read from a web-service request: name, type, value and, for
	/// MAXROWSOFSET entries, the row limit.
	/// </summary>
	internal sealed class RequestParam
	{
		internal string Name;
		internal string Type;
		internal string Value;
		internal int Max;

		internal RequestParam()
		{
		}
	}
}
