/*
 * Two compile-time string constants named for user-defined logging and its monitor.
 */
using System;

internal sealed class UDLConstants
{
	internal const String UserDefinedLog = "OZ_USER_DEFINED_LOG";

	internal const String UDLMonitor = "OZ_UDL_MONITOR";
}
