/// <summary>
/// Stored SQL conditions of ODI fields (UPDATE_FIELD_QUERY).
/// </summary>
internal sealed class SQLCondition
{
    private SQLCondition()
    {
    }

    /// <summary>
    /// Text as it is used in a query: null becomes empty and surrounding white space is dropped.
    /// </summary>
    internal static string Replace(string condition)
    {
        return condition == null ? string.Empty : condition.Trim();
    }
}
