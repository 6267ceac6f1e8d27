using zzbZ = oz.dm.mid.ClientDataSet;
internal class CompletedDataSet : zzbZ
{
	public CompletedDataSet()
	{
		m_isCompleted = true;
	}
	
	public override void Move(int row)
	{
		if (row < 0)
		{
			return;
		}
		

		// ReadRow runs with m_currentRow one behind the target, and m_currentRow equals row afterwards. Example:
		// Move(5) runs ReadRow at 4.
		m_currentRow = row - 1;
		
		ReadRow();

		m_currentRow = row;
	}
}
