/*
 * Marker attribute for classes; PropertiesConfigurationFile looks for it, including inherited
 * uses, when loading on a bare server.
 */
using System;

namespace oz.server
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class UseConfigurationOnLocalServerAttribute : System.Attribute
    {
        public UseConfigurationOnLocalServerAttribute()
        {
        }
    }
}
