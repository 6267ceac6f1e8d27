/*
 * Defines two assembly-level attributes, each allowed at most once per assembly, that carry a
 * major and a minor version string. The string is set in the constructor and read back through
 * Version.
 */
using System;

namespace oz.version
{
    [AttributeUsageAttribute(AttributeTargets.Assembly, AllowMultiple = false)]
    internal sealed class MajorVersionAttribute : Attribute
    {
        public string Version { get { return _version; } }
        string _version;
        public MajorVersionAttribute(string version)
        {
            _version = version;
        }
    }

    [AttributeUsageAttribute(AttributeTargets.Assembly, AllowMultiple = false)]
    internal sealed class MinorVersionAttribute : Attribute
    {
        public string Version { get { return _version; } }
        string _version;
        public MinorVersionAttribute(string version)
        {
            _version = version;
        }
    }
}
