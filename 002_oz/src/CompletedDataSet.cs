using zzbZ = oz.dm.mid.ClientDataSet;
internal class CompletedDataSet : zzbZ
{
	public CompletedDataSet()
	{
		xVhQ = true;
	}
	
	public override void Move(int row)
	{
		if (row < 0)
		{
			return;
		}
		

		// XQcq runs with xQhQ one behind the target, and xQhQ equals row afterwards. Example:
		// Move(5) runs XQcq at 4.
		xQhQ = row - 1;
		
		XQcq();

		xQhQ = row;
	}
}
