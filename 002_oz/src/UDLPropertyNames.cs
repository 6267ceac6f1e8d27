/// <summary>
/// Five lowercase string constants, one per property name, each equal to its own text.
/// </summary>
internal sealed class UDLPropertyNames
{
	internal const string Alias = "alias";
	internal const string Active = "active";
	internal const string Class = "class";
	internal const string DbAliasName = "dbaliasname";
	internal const string Props = "props";
}
