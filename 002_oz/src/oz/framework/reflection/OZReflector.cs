using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace oz.framework.reflection
{
	/// <summary>
	/// Creates objects by full type name, looking first in the assemblies already loaded and then
	/// in the .dll files of a folder (and, when asked, its sub-folders), such as a database
	/// driver for a one-off conversion.
	/// </summary>
	internal class OZReflector
	{
		private readonly string m_assemblyPath;
		private readonly bool m_searchSubFolders;
		private ArrayList m_assemblies;

		internal OZReflector(string assemblyPath, bool searchSubFolders)
		{
			m_assemblyPath = assemblyPath;
			m_searchSubFolders = searchSubFolders;
		}

		/// <summary>
		/// A new instance of the type, made with its public parameterless constructor.
		/// </summary>
		internal object Load(string typeName)
		{
			Type type = findType(typeName);
			if (type == null)
				throw new TypeLoadException("Cannot find type; " + typeName);
			return Activator.CreateInstance(type);
		}

		/// <summary>
		/// Forgets the folder's assemblies (an assembly cannot be unloaded from its domain).
		/// </summary>
		internal void Release()
		{
			m_assemblies = null;
		}

		private Type findType(string typeName)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(typeName, false);
				if (type != null) return type;
			}
			foreach (Assembly assembly in folderAssemblies())
			{
				Type type = assembly.GetType(typeName, false);
				if (type != null) return type;
			}
			return null;
		}

		private ArrayList folderAssemblies()
		{
			if (m_assemblies != null) return m_assemblies;
			m_assemblies = new ArrayList();
			if (string.IsNullOrEmpty(m_assemblyPath) || !Directory.Exists(m_assemblyPath)) return m_assemblies;
			SearchOption option = m_searchSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
			foreach (string file in Directory.GetFiles(m_assemblyPath, "*.dll", option))
			{
				try
				{
					m_assemblies.Add(Assembly.LoadFrom(file));
				}
				catch (BadImageFormatException)
				{
					// not a .NET assembly
				}
			}
			return m_assemblies;
		}
	}
}
