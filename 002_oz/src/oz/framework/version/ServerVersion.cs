/*
 * Reads the major and minor version strings once from attributes on the executing assembly and
 * exposes them, and their dotted join, as static properties.
 */
using System;
using System.Reflection;
using oz.util;
using oz.version;

namespace oz.framework.version
{
    internal class ServerVersion
    {
        private static readonly string major_;
        private static readonly string minor_;

        /// <summary>
        /// Runs once before first use. A missing attribute throws here, and the runtime then
        /// reports TypeInitializationException on every later access to the class.
        /// </summary>
        static ServerVersion()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Object[] major = assembly.GetCustomAttributes(typeof(MajorVersionAttribute), true);
            Object[] minor = assembly.GetCustomAttributes(typeof(MinorVersionAttribute), true);

            if (OZCollection.IsNullOrEmpty(major))
            {
                throw new Exception("Illegal version information. Cannot find major version attribute");
            }
            if(OZCollection.IsNullOrEmpty(minor))
            {
                throw new Exception("Illegal version information. Cannot find minor version attribute");
            }

            // Only the first attribute of each kind is read.
            major_ = ((MajorVersionAttribute)major[0]).Version;
            minor_ = ((MinorVersionAttribute)minor[0]).Version;
        }

        public static string Major { get { return major_; } }
        public static string Minor { get { return minor_; } }
        /// <summary>
        /// Joins the two parts with a dot, so major 5 and minor 2 give 5.2.
        /// </summary>
        public static string Version { get { return Major + "." + Minor; } }
    }
}
