/*
 * Marker attribute for properties. It may appear once per property and holds no data.
 */
using System;

namespace oz.script.js
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    sealed internal class JScriptFriendAttribute : Attribute
    {
        internal JScriptFriendAttribute() { }
    }
}
