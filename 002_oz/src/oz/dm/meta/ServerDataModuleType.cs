using oz.script.js;

namespace oz.dm.meta
{
	/// <summary>
	/// Server-side data module kinds, seen by data-module scripts as ODIServerDMTypeConst. The
	/// values are those of the matching oz.dm.DataModuleType members.
	/// </summary>
	[JScriptMember]
	internal enum ServerDataModuleType
	{
		[JScriptProperty("Normal")] Normal = (int)oz.dm.DataModuleType.Normal,
		[JScriptProperty("MemoryCache")] MemoryCache = (int)oz.dm.DataModuleType.MemoryCache,
		[JScriptProperty("FileCache")] FileCache = (int)oz.dm.DataModuleType.FileCache,
		[JScriptProperty("SharedMemoryCache")] SharedMemoryCache = (int)oz.dm.DataModuleType.SharedMemoryCache,
	}
}
