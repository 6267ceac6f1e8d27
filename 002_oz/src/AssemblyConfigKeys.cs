/*
 * Names the property keys read for assembly settings, such as home, name, version, culture, public
 * key and file path.
 */
using System;

internal sealed class AssemblyConfigKeys
{
    internal const String HOME = "home";
    internal const String NAME = "name";
    internal const String VERSION = "version";
    internal const String CULTURE = "culture";
    internal const String PUBLIC_KEY = "publickey";
    internal const String FILE_PATH = "filepath";
}
