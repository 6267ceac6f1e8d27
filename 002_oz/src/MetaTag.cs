/// <summary>
/// Holds the CONDITION and FIELD tag names as string constants.
/// </summary>
internal class MetaTag
{
    internal const string Condition = "CONDITION";
    internal const string Field = "FIELD";
}
