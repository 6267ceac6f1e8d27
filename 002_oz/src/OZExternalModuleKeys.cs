/// <summary>
/// Lower-case key names for an external module's activation, type flag, description and
/// implementing class.
/// </summary>
internal sealed class OZExternalModuleKeys
{
	internal const string Active = "active";
	internal const string IsExternalModule = "isexternalmodule";
	internal const string Description = "description";
	internal const string ClassName = "classname";
}
