/*
 * Loads the user-defined-resource settings from the UDR configuration file and keeps one
 * OZUDRClass per configured name. initialize groups the properties by name and reads each group's
 * class, dbaliasname, props and active values. A second pass then deactivates entries whose class
 * name is empty or whose class does not load as an IOZUserDefinedResource. getUDRService and
 * getUDRClass read the resulting table, Write serializes it, and Release empties it.
 */
using System;
using System.Collections;

using oz.framework.cp.io;

using oz.server;
using oz.udr;
using oz.util;
using oz.framework.log;
using oz.framework.udr;
using OZConfiguration = PropertiesConfigurationFile;
using OZServerRuntime = zWjZ;
using OZStringDictionary = oz.util.IStringDictionary;

namespace oz.framework.udr
{
	[UseConfigurationOnLocalServer()]
	internal class OZUDRConfiguration : OZConfiguration
	{
		private IDictionary m_udrClasses;
		internal override string Name
		{
			get {
				return "UDR";
			}
		}

		internal OZLog Log
		{
			get
			{
				return m_log;
			}
		}
		
		internal OZUDRConfiguration(): base(PathFinder.UDRConfigFileName, OZBareServerConfiguration.Null, false)
		{
		}
		
		protected internal override void initialize(OZProperties props, bool throwOnError)
		{
			// A new table is built on each initialize, so a reload drops names that are no longer
			// configured.
			m_udrClasses = new Hashtable();
			OZStringDictionaryCollection col = OZDictionary.Split((IStringDictionary) props);
			OZUDRClass udrClass;
			bool active;
			
			foreach (string udrName in col.Keys)
			{
				// Groups with an empty name are ignored.
				if (!OZString.IsNullOrEmpty(udrName))
				{
					OZStringDictionary dic = col[udrName];

					udrClass = new OZUDRClass(udrName);

					udrClass.ClassName = col[udrName]["class"];
					udrClass.DbAliasName = col[udrName]["dbaliasname"];
					udrClass.Props = col[udrName]["props"];

					active = OZString.ParseBool(col[udrName]["active"]);
					udrClass.isActive = active;
					if (!udrClass.isActive) {
						m_log.Debug("Disable " + udrName + " oz user defined resources service.");
					}
					
					m_udrClasses[udrName] = udrClass;
				}
			}

			object o = null;
			string udrName1;
			// The second pass runs over the finished table and changes only isActive on the stored
			// objects, so enumerating the Hashtable meanwhile is allowed.
			foreach(DictionaryEntry entry in m_udrClasses)
			{
				o = null;
				udrName1 = (string) entry.Key;
				udrClass = (OZUDRClass)entry.Value;
				
				if (udrClass.isActive)
				{
					if (udrClass.ClassName == null || "".Equals(udrClass.ClassName))
					{
						udrClass.isActive = false;
						m_log.Debug("oz user defined resources [" + udrName1 + "] classname is empty.");
					}
					else
					{
						try
						{
							// The loaded object is only type-checked and not kept; any load
							// exception simply deactivates the entry.
							o = OZServerRuntime.AssemblyManager.Load(udrClass.ClassName);

							if (o is IOZUserDefinedResource)
							{
								m_log.Debug("oz user defined resources service class loading : " + udrClass.ClassName);
							}
							else
							{
								udrClass.isActive = false;
								m_log.Debug("oz user defined resources service class loading error : ");
							}
						}
						catch (Exception)
						{
							udrClass.isActive = false;
							m_log.Debug("oz user defined resources service class loading error : ");
						}
					}
				}
			}
			
		}

		internal ArrayList getUDRService()
		{
			ArrayList udrServices = new ArrayList();
			
			foreach(DictionaryEntry entry in m_udrClasses)
			{
				string udrName = (string) entry.Key;
				OZUDRClass udrClass = (OZUDRClass)entry.Value;
				// Collects the Alias of each active entry, not the table key.
				if (udrClass.isActive)
					udrServices.Add(udrClass.Alias);
			}

			return udrServices;
		}

		internal OZUDRClass getUDRClass(string alias)
		{
			// Looks up by the name the entry was stored under in initialize; an unknown name
			// returns null.
			return (OZUDRClass)m_udrClasses[alias];
		}

		internal override void Release()
		{
			m_udrClasses.Clear();
		}

		internal void Write(OZDataStream @out)
		{
			// Every entry is written after the count, inactive ones included, as alias, active
			// flag, class name, DB alias and props. An empty table writes only a zero count.
			if (m_udrClasses.Count > 0)
			{
				@out.WriteInt(m_udrClasses.Count);
				foreach(DictionaryEntry entry in m_udrClasses)
				{
					string udrName = (string) entry.Key;
					OZUDRClass udrClass = (OZUDRClass)entry.Value;

					@out.WriteString(udrClass.Alias);
					@out.WriteBoolean(udrClass.isActive);
					@out.WriteString(udrClass.ClassName);
					@out.WriteString(udrClass.DbAliasName);
					@out.WriteString(udrClass.Props);
				}
			}
			else
			{
				@out.WriteInt(0);
			}
		}
	}
}
