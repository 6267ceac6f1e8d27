/*
 * Groups a DB alias, an object instance, a reflected trace method and an IUserDefinedLogger into
 * one record, all set by the constructor.
 */
using System.Reflection;
using oz.udl;

internal class UserDefinedLoggerInfo
{
	internal string DbAlias;
	internal object Instance;
	internal MethodInfo TraceMethod;
	internal IUserDefinedLogger Logger;

	internal UserDefinedLoggerInfo(string alias, object @object, MethodInfo trace, IUserDefinedLogger impl)
	{
		DbAlias = alias;
		Instance = @object;
		TraceMethod = trace;
		Logger = impl;
	}
}
