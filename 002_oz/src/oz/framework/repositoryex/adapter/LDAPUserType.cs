/*
 * Declares five string constants for user types; the class holds no state and has no behavior
 * beyond these values.
 */
using oz.framework.db;
using oz.util;

namespace oz.framework.repositoryex.adapter
{
    internal sealed class LDAPUserType
    {
        internal const string NONE = "NONE";
        internal const string BUILTIN = "BUILTIN";
        internal const string BOSS = "xOIQ";
        internal const string USER = "USER";
        internal const string DISABLED = "xQIQ";
    }
}
