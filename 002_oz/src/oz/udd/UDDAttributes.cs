/*
 * Declares eight sealed marker attributes with no members, each allowed at most once per target.
 * Seven can only mark methods, and the last can also mark properties. They carry no data, so their
 * presence on a member is the only thing they signal.
 */
using System;

namespace oz.udd
{

    /// <summary>
    /// With AllowMultiple set to false, the compiler rejects a second copy of this attribute on the
    /// same method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class InitAttribute : System.Attribute
    {
    };

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class CloseAttribute : System.Attribute
    {
    };

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class InsertAttribute : System.Attribute
    {
    };

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class UpdateAttribute : System.Attribute
    {
    };

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class DeleteAttribute : System.Attribute
    {
    };

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class CommitAttribute : System.Attribute
    {
    };

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class RollbackAttribute : System.Attribute
    {
    };

    /// <summary>
    /// Unlike the seven above, this one may also be placed on a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class LoggerRefAttribute : System.Attribute
    {
    };
}
