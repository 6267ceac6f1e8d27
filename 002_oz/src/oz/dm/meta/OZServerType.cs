using oz.script.js;

namespace oz.dm.meta
{
	/// <summary>
	/// Platform of the server running a data-module script (OZServerTypeConst in scripts). This
	/// server is NET.
	/// </summary>
	[JScriptMember]
	internal enum OZServerType
	{
		[JScriptProperty("JAVA")] JAVA = 1,
		[JScriptProperty("NET")] NET = 2,
	}
}
