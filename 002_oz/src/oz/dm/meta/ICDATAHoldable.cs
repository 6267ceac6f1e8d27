namespace oz.dm.meta
{
	/// <summary>
	/// Component that collects the text content (CDATA) of its ODI element. ODILoader feeds the
	/// text through AddString and calls CompleteText at the end tag.
	/// </summary>
	public interface ICDATAHoldable
	{
		void AddString(string str);

		void CompleteText();

		string GetText();
	}
}
