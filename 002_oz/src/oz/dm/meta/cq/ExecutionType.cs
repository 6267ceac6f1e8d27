namespace oz.dm.meta.cq
{
	/// <summary>
	/// How a ClearQuest data set runs (its TYPE attribute): a stored query or SQL text.
	/// </summary>
	internal enum ExecutionType
	{
		Query = 0,
		SQL = 1
	}
}
