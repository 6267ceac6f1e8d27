using System;
using valnolin.framework.sandboxing;
using valnolin.framework.http;

namespace valnolin.uds {
   /*
   PLEASE DON'T COMMENT OUT ANY OF OZ ANNOTATION TO SUPPORT PRE-COMPILED OZONE.
    */

    #region [Set Attributes]

    /// <summary>
    /// [JScript] set Logger instance to OZJScope instance
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class SetLoggerAttribute : Attribute { }

    /// <summary>
    /// [JScript] set OZHttpContext instance to OZJScope instance
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class SetHttpContextAttribute : Attribute { }

    /// <summary>
    /// [JScript] set OZParameterCollection instance to OZJScope instance
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class SetParameterAttribute : Attribute { }

    /// <summary>
    /// [JScript] get all alias names
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class GetAliasesAttribute : Attribute { }

    /// <summary>
    /// [JScript] make a connection map
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class SetConnectionsAttribute : Attribute { }
    #endregion

    #region [Template Attributes]

    /// <summary>
    /// [JScript] initialize a template context
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class InitAttribute : Attribute { }

    /// <summary>
    /// [JScript] insert operation
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class InsertAttribute : Attribute { }

    /// <summary>
    /// [JScript] update operation
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class UpdateAttribute : Attribute { }

    /// <summary>
    /// [JScript] delete operation
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class DeleteAttribute : Attribute { }

    /// <summary>
    /// [JScript] commit operation
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class CommitAttribute : Attribute { }

    /// <summary>
    /// [JScript] rollback operation
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class RollbackAttribute : Attribute { }

    #endregion
}
