/*
 * Declares a stateless marker attribute usable once on any program element.
 */
using System;

namespace oz.util
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    internal class DenyObfuscationAttribute : Attribute
    {
        public DenyObfuscationAttribute()
        {
        }
    }
}
