/// <summary>
/// How a log file is rolled: xnCQ by size ("RollingFile"), xoCQ by date pattern
/// ("DailyRollingFile").
/// </summary>
public enum zZeZ
{
	xnCQ,
	xoCQ
}
