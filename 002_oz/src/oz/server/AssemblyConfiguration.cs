/*
 * Manages the "Assembly" configuration section. It reads per-alias assembly settings, keeps them
 * as zTcZ entries in an alias-keyed collection, and writes them back as alias-prefixed properties.
 * initialize resolves and creates the assembly home directory unless running as a bare server,
 * then registers each alias group through Register; Add and Modify also use Register. Add, Remove
 * and Modify change the collection and call Save straight away. Instances are created by class
 * name, first from registered assemblies and then from any assembly loaded in the current
 * AppDomain, with a static cache recording which assembly last produced each class name.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

using oz.util;
using zRjZ = PropertiesConfigurationFile;
using zTcZ = oz.dms.AssemblyInformation;
using zUcZ = oz.server.NamedEntryCollection;
using zVcZ = AssemblyLoadException;

namespace oz.server
{
    [UseConfigurationOnLocalServer]
    internal sealed class AssemblyConfiguration : zRjZ
    {
        /// <summary>
        /// Section name reported to the base configuration class.
        /// </summary>
        internal override string Name { get { return "Assembly"; } }
        private zUcZ assemblies = new zUcZ();
        private string assemblyHome;
        /// <summary>
        /// Load compares this against Environment.Version to decide whether to log
        /// DomainBindingBugMessage.
        /// </summary>
        private static readonly Version BuggyFrameworkVersion = new Version("2.0.50727.42");
        private static readonly String DomainBindingBugMessage =
                Environment.NewLine
                    + "Current .NET Framework has a bug that assemblies are not bound to current domain"
                    + Environment.NewLine + " when the ASP.NET application is recycled by IIS. "
                    + Environment.NewLine + "(Check application pool's performance tab, whether the idle time out option is set or not)"
                    + Environment.NewLine + "See : http://support.microsoft.com/default.aspx/kb/915782"
                    + Environment.NewLine + "Resolution : " + Environment.NewLine
                    + "    1. Install .NET Framework Service Pack for current version. " + Environment.NewLine
                    + "    2. Put assembly information to OZ_HOME/conf/assembly.properties. ";

        /// <summary>
        /// Uses the default assembly config file without throwing on errors; the second constructor
        /// lets the caller choose the path and the error behavior.
        /// </summary>
        public AssemblyConfiguration()
            : base(PathFinder.AssemblyConfigFileName, null, false) { }

        public AssemblyConfiguration(string filepath, bool throwOnError)
            : base(filepath, null, throwOnError) { }

        protected internal override void initialize(OZProperties props, bool throwOnError)
        {
            // Falls back to %OZ_HOME%/assembly when no home property is set;
            // PathFinder.ReplaceOZHOME turns the token into a real path.
            string homePath = props.GetProperty("home", "%OZ_HOME%/assembly");

            // On a bare server the home directory is neither resolved nor created, so assemblyHome
            // stays null, but assemblies are still registered.
            if (OZSystem.IsBareServer == false)
            {
                xEnQ.Info("Assembly home path : " + homePath);
                assemblyHome = PathFinder.ReplaceOZHOME(homePath);

                string error;
                // If the directory cannot be created, the error is logged and initialization stops
                // with zVcZ.
                if (!OZFile.CreateDirectory(assemblyHome, out error))
                {
                    string message = "Failed to create assembly home path; " + error;
                    xEnQ.Error(message);
                    throw new zVcZ(message);
                }
            }
            AddAssemblies(OZDictionary.Split(props));
        }

        internal override void Release()
        {
            assemblies.Clear();
        }

        internal zUcZ Assemblies
        {
            get { return assemblies; }
        }
        internal void AddAssemblies(OZStringDictionaryCollection props)
        {
            foreach (String key in props.Keys)
            {
                Register(key, props[key]);
            }
        }
        /// <summary>
        /// Returns false without registering when alias is null or empty. Otherwise the new entry
        /// replaces any earlier one under the same alias. The return value reports whether its
        /// assembly loaded, so an entry that failed to load is still registered.
        /// </summary>
        internal bool Register(String alias, IStringDictionary props)
        {
            String filepath = props["filepath"];

            if (OZString.IsNullOrEmpty(alias)) return false;

            zTcZ entry = null;
            // Without a filepath, the entry is described by name, version, culture and publickey;
            // with one, those keys are not read here.
            if (OZString.IsNullOrEmpty(filepath))
            {
                entry = zTcZ.Create(alias, props["name"], props["version"], props["culture"], props["publickey"]);
            }
            else
            {
                entry = zTcZ.Create(alias, filepath);
            }
            // The full property set is kept on the entry because save writes it back unchanged.
            entry.ExtraProperties = props;
            assemblies[alias] = entry;

            return entry.IsLoaded;
        }
        internal void Add(String alias, IStringDictionary props)
        {
            if (assemblies.ContainsKey(alias))
            {
                throw new zVcZ("Specified assembly is already registered; " + alias);
            }
            Register(alias, props);
            Save();
        }
        internal void Remove(String alias)
        {
            if (!assemblies.ContainsKey(alias))
            {
                throw new zVcZ("Cannot find specified assembly; " + alias);
            }
            assemblies.Remove(alias);
            Save();
        }
        internal void Modify(String alias, String newAlias, IStringDictionary props)
        {
            // Renaming onto an alias that is already in use is rejected; keeping the same alias is
            // allowed and simply re-registers it.
            if (alias != newAlias && assemblies.ContainsKey(newAlias))
            {
                throw new zVcZ("Cannot find specified assembly; " + newAlias);
            }
            // The old alias is removed before the new one is registered, so after a rename only
            // newAlias remains.
            assemblies.Remove(alias);
            Register(newAlias, props);

            Save();
        }

        internal Object Load(String alias, String className)
        {
            // An unknown alias is logged and raised as zVcZ; a known entry whose assembly did not
            // load raises zVcZ carrying its Status text.
            zTcZ anAssembly = assemblies[alias];

            String message;
            if (null == anAssembly)
            {
                message = "Cannot resolve specified assembly alias; " + alias;
                xEnQ.Error(message);
                throw new zVcZ(message);
            }
            if (null == anAssembly.Assembly)
            {
                throw new zVcZ(anAssembly.Status);
            }

            // className must be the full type name; CreateInstance returns null rather than
            // throwing when the type is absent, and the check below turns that into zVcZ.
            Object instance = anAssembly.Assembly.CreateInstance(className);

            if (instance == null)
            {
                message = "Cannot instantiate such a class [" + className + "] from specified assembly; " + alias;
                xEnQ.Error(message);
                throw new zVcZ(message);
            }
            return instance;
        }

        internal Object Load(String className, bool throwOnError)
        {
            Object anInstance = null;
            // classCache is shared with LoadFromCurrentDomain. A cached assembly that no longer
            // yields the class has its entry set to null, and later lookups treat that like a
            // miss.
            Assembly anAssembly = (Assembly)classCache[className];
            if (null != anAssembly)
            {
                anInstance = anAssembly.CreateInstance(className);
                if (anInstance == null)
                {
                    classCache[className] = null;
                }
                else
                {
                    return anInstance;
                }
            }

            // Registered assemblies are tried in key order and the first that creates the class is
            // cached, so a class name present in two assemblies resolves to the first one found.
            foreach (String key in assemblies.Keys)
            {
                Assembly a = assemblies[key].Assembly;
                if (null != a)
                {
                    anInstance = a.CreateInstance(className);
                    if (anInstance != null)
                    {
                        classCache[className] = a;
                        break;
                    }
                }
            }

            // There's the case that assembly cannot be loaded into current domain
            // when IIS recycles the application. 
            if (anInstance == null)
            {
                xEnQ.Warn("Cannot resolve class from assembly.properties. Start to probe current domain. ");
                // Passing false selects the overload with throwOnError and no constructor
                // arguments, which leaves the decision to throw to this method.
                anInstance = LoadFromCurrentDomain(className, false);
                if (anInstance == null)
                {
                    xEnQ.Error("Failed to resolve class from current domain; " + className);
                    // The extra guidance is logged only when the running version equals
                    // BuggyFrameworkVersion exactly.
                    if (Environment.Version.Equals(BuggyFrameworkVersion))
                    {
                        xEnQ.Warn(DomainBindingBugMessage);
                    }

                    // With throwOnError false, a class found nowhere yields null after logging.
                    if (throwOnError)
                    {
                        throw new zVcZ("Cannot find class; " + className);
                    }
                }
            }
            return anInstance;
        }

        /// <summary>
        /// Throws zVcZ when the class cannot be found in registered or loaded assemblies.
        /// </summary>
        internal Object Load(String className)
        {
            return Load(className, true);
        }

        /// <summary>
        /// Writes each alias's stored properties as alias.key=value lines followed by a blank line;
        /// for example, alias "util" with filepath x gives util.filepath=x. The writer is flushed
        /// but not closed, so the stream stays with the caller.
        /// </summary>
        protected internal override void save(Stream @out)
        {
            StreamWriter writer = new StreamWriter(@out);
            foreach (String alias in assemblies.Keys)
            {
                IStringDictionary props = assemblies[alias].ExtraProperties;
                foreach (StringDictionaryEntry entry in props)
                {
                    writer.WriteLine(alias + "." + entry.Key + "=" + entry.Value);
                }
                writer.WriteLine();
            }
            writer.Flush();
        }

        /// <summary>
        /// Static map from class name to the assembly that last created it, shared by every
        /// instance and by both lookup paths; Hashtable.Synchronized locks around each single
        /// operation.
        /// </summary>
        private static IDictionary classCache = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// parameters are passed as constructor arguments, and ignoreCase is false, so className
        /// must match the full type name exactly; the cache is handled the same way as in Load.
        /// </summary>
        internal static Object LoadFromCurrentDomain(String className, bool throwOnError, params Object[] parameters)
        {
            Object anInstance = null;
            Assembly anAssembly = (Assembly)classCache[className];
            if (null != anAssembly)
            {
                anInstance = anAssembly.CreateInstance(
                        className,
                        false,
                        BindingFlags.CreateInstance,
                        null,
                        parameters,
                        System.Globalization.CultureInfo.CurrentCulture,
                        null);
                if (anInstance == null)
                {
                    classCache[className] = null;
                }
            }

            if (anInstance == null)
            {
                // Scans every assembly in the current AppDomain in the order GetAssemblies returns
                // them, and caches the first one that creates the class.
                Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (Assembly a in loadedAssemblies)
                {
                    anInstance = a.CreateInstance(
                            className,
                            false,
                            BindingFlags.CreateInstance,
                            null,
                            parameters,
                            System.Globalization.CultureInfo.CurrentCulture,
                            null);
                    if (anInstance != null)
                    {
                        classCache[className] = a;
                        break;
                    }
                }
            }

            if (anInstance == null)
            {
                if (throwOnError)
                {
                    throw new zVcZ("There's no such a class [" + className + "]");
                }
            }
            return anInstance;
        }
        /// <summary>
        /// Throws zVcZ when no cached or loaded assembly can create the class.
        /// </summary>
        internal static Object LoadFromCurrentDomain(String className, params Object[] parameters)
        {
            return LoadFromCurrentDomain(className, true, parameters);
        }
    }
}
