namespace oz.dm.meta.cq
{
	/// <summary>
	/// Sort order of a ClearQuest query column (ORDERBY element).
	/// </summary>
	internal enum ClearQuestSortDirection
	{
		Ascending = 1,
		Descending = 2
	}
}
