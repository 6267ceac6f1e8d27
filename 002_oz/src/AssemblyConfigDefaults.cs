/*
 * Holds the default assembly home path under a home-directory placeholder.
 */
using System;

internal sealed class AssemblyConfigDefaults
{
	internal const String HOME = "%OZ_HOME%/assembly";
}
