/*
 * Defines marker attributes for script binding: one without data for classes and enums, and
 * name-carrying ones for properties, fields and methods that may be applied several times. It also
 * holds a shared "Function" type-name constant.
 */
using System;

namespace oz.script.js {
    /// <summary>
    /// Takes no arguments and can be applied at most once to each class or enum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum, AllowMultiple = false)]
    public sealed class JScriptMemberAttribute : Attribute {
    }

    /// <summary>
    /// Can be repeated, so one property or field may carry several script names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    internal sealed class JScriptPropertyAttribute : Attribute {
        private string _name;

        internal JScriptPropertyAttribute(string name) {
            _name = name;
        }

        internal string Name {
            get { return _name; }
        }
    }

    /// <summary>
    /// Exposes a method (or property accessor) to scripts under the given name; repeat it for
    /// several names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    internal sealed class JScriptMethodAttribute : Attribute {
        private string _name;

        internal JScriptMethodAttribute(string name) {
            _name = name;
        }

        internal string Name {
            get { return _name; }
        }
    }
}

/// <summary>
/// Holds the type name "Function" as a shared constant.
/// </summary>
internal class JScriptNames {
    internal const string FunctionTypeName = "Function";
}
