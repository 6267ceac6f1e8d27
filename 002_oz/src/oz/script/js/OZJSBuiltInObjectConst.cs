/*
 * Holds five string constants, each tagged with a JScriptProperty attribute that carries a second,
 * upper-case name, for example DBCONNECTION beside OZDBConnection.
 */
namespace oz.script.js
{
	[JScriptMember]
	internal class OZJSBuiltInObjectConst
	{
		[JScriptProperty("DBCONNECTION")] public const string Connection	= "OZDBConnection";
		[JScriptProperty("REPOSITORY")] public const string Repository		= "OZRepository";
		[JScriptProperty("BINARY")] public const string Binary				= "OZBinary";
		[JScriptProperty("MAIL")] public const string Mail					= "OZMail";	
		[JScriptProperty("OZJSON")] public const string OZJSON				= "OZJSON";

	}
}
