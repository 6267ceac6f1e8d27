/*
 * Holds and serializes the results of administrative configuration requests, keyed by the
 * MessageCode the request used. FetchMessage fills Properties, Dictionary, IsExtreralModule or
 * SecretKey, and WriteInternal writes them out. For several list codes, WriteInternal reads
 * directly from the managers behind OZServerContext at write time. ReadInternal decodes each
 * layout back into Properties, Dictionary, ExternalPropertyNames, IsExtreralModule or the secret
 * key field, so each code's layout in WriteInternal must match its case in ReadInternal.
 */
using System;
using System.Collections;
using oz.framework.cp.io;
using oz.util;
using OZAssemblyInfo = oz.dms.AssemblyInformation;
using OZCPResponse = OZMessage;
using OZServerContext = zWjZ;
using OZPropertyTable = oz.util.HashStringDictionary;
using OZStrings = IOUtil;

namespace oz.framework.cp.message
{
	[DenyObfuscation()]
	internal class FrameworkResponseProperties : OZCPResponse
	{
		/// <summary>
		/// Only ReadInternal fills this, for GET_EXTERNAL_PROPERTY_LIST; the write side sends
		/// ExternalModuleManager.KnownPropertyNames directly.
		/// </summary>
		private string [] _externalPropertyNames;
		private oz.util.IStringDictionary _properties;
		/// <summary>
		/// The value type depends on the code: an IStringDictionary per name for alias and module
		/// lists, and a string array per name for GET_DATASOURCE_PROPERTY_LIST.
		/// </summary>
		private IDictionary _dictionary;
        private bool _isExteral_module;
        private System.Collections.ArrayList _schedulerList;
        private string _secretKey;

		internal string [] ExternalPropertyNames
		{
			get
			{
				return _externalPropertyNames;
			}
			set
			{
				_externalPropertyNames = value;
			}
		}

		internal oz.util.IStringDictionary Properties
		{
			get
			{
				return _properties;
			}
			set
			{
				_properties = value;
			}
		}

		internal System.Collections.IDictionary Dictionary
		{
			get
			{
				return _dictionary;
			}
			set
			{
				_dictionary = value;
			}
		}

        internal bool IsExtreralModule
        {
            get
            {
                return _isExteral_module;
            }
            set
            {
                _isExteral_module = value;
            }
        }

        internal System.Collections.ArrayList SchedulerList
        {
            get
            {
                return _schedulerList; 
            }
            set
            {
                _schedulerList = value;
            }
        }

        public string SecretKey
        {
            set
            {
                _secretKey = value;
            }
        }		

        /// <summary>
        /// Rebuilds the response from the stream. Every list layout is an int count followed by
        /// that many entries, each starting with a name. A repeated name overwrites the earlier
        /// entry in the Hashtable. Codes without a case leave all fields untouched.
        /// </summary>
        internal override void ReadInternal(OZDataStream @in)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_UDL_PROPERTY:
                case OZFrameworkConst.GET_USL_PROPERTY:
                case OZFrameworkConst.SECURE_POLICY_LOAD:
                    _properties = new OZAttributeList();
					OZDictionary.Read(_properties, @in);
					break;
				case OZFrameworkConst.GET_DATASOURCE_ALIAS_LIST:
					_dictionary = new System.Collections.Hashtable();
					for (int i = 0, count = @in.ReadInt(); i < count; i++)
					{
						string name = @in.ReadString();
						string vendor = @in.ReadString();
						IStringDictionary d = new OZPropertyTable();
						OZDictionary.Read(d, @in);
						// The vendor arrives as a separate string but is stored in each data
						// source's dictionary under VENDOR, so callers find it beside the other
						// properties. A VENDOR key sent inside the dictionary itself is
						// overwritten.
						d["VENDOR"] = vendor;
						_dictionary[name] = d;
					}
					break;
				case OZFrameworkConst.GET_DATASOURCE_PROPERTY_LIST:
					_dictionary = new System.Collections.Hashtable();
					for (int i = 0, count = @in.ReadInt(); i < count; i++)
					{
						string name = @in.ReadString();
                        string[] propNames;
                        // Each value is a string array, matching what WriteInternal sends from
                        // VendorAttributeNames.
                        OZStrings.Read(out propNames, @in);
						_dictionary[name] = propNames;
					}
					break;
                case OZFrameworkConst.GET_MAIL_ALIAS_LIST:
                // Mail aliases and external modules share one layout: a name followed by its
                // property dictionary.
                case OZFrameworkConst.GET_EXTERNAL_MODULE_LIST:
					_dictionary = new System.Collections.Hashtable();
					for (int i = 0, count = @in.ReadInt(); i < count; i++)
					{
						string name = @in.ReadString();
						IStringDictionary d = new OZPropertyTable();
						OZDictionary.Read(d, @in);
						_dictionary[name] = d;
					}
					break;
                case OZFrameworkConst.GET_EXTERNAL_PROPERTY_LIST:
                    OZStrings.Read(out _externalPropertyNames, @in);
					break;
                case OZFrameworkConst.ISHIDDEN_EXTERNAL_MODULE:
                    this.IsExtreralModule = @in.ReadBoolean();
                    break;
                case OZFrameworkConst.GET_SVGVIEWER_ALIAS_LIST:
                    _dictionary = new System.Collections.Hashtable();
                    for (int i = 0, count = @in.ReadInt(); i < count; i++)
                    {
                        string name = @in.ReadString();
                        IStringDictionary d = new OZPropertyTable();
                        OZDictionary.Read(d, @in);
                        _dictionary[name] = d;
                    }
                    break;
                case OZFrameworkConst.GET_SECRETKEY:
                    _secretKey = @in.ReadString();
                    break;
            }
        }

		/// <summary>
		/// Serializes the answer for MessageCode. UDL, USL and SECURE_POLICY_LOAD write the
		/// Properties that FetchMessage set. The data source alias, mail alias, external module,
		/// external property, UDR and SVG lists are instead pulled from the managers here, so they
		/// reflect state at write time. Codes without a case write nothing.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_UDL_PROPERTY:
                case OZFrameworkConst.GET_USL_PROPERTY:
                    OZDictionary.Write(_properties, @out);
					break;
				case OZFrameworkConst.GET_DATASOURCE_ALIAS_LIST:
					// The count comes from the same Names collection that is iterated, so it
					// matches the entries that follow. Each entry is name, vendor, then
					// properties, the order ReadInternal expects.
					ICollection dictionaryNames = OZServerContext.DataSourceManager.Names;
					@out.WriteInt(dictionaryNames.Count);
					foreach (string name in dictionaryNames)
					{
						@out.WriteString(name);
						@out.WriteString(OZServerContext.DataSourceManager.GetVendorName(name));
						OZDictionary.Write(OZServerContext.DataSourceManager[name], @out);
					}
					break;
				case OZFrameworkConst.GET_DATASOURCE_PROPERTY_LIST:
					@out.WriteInt(_dictionary.Count);
					foreach (DictionaryEntry entry in _dictionary)
					{
						@out.WriteString(entry.Key as string);
						OZStrings.Write(entry.Value as string [], @out);
					}
					break;
                case OZFrameworkConst.GET_MAIL_ALIAS_LIST:
                    // Split with true yields entries keyed by name, each with an IStringDictionary
                    // value. They are written as a count followed by name/dictionary pairs.
                    OZStringDictionaryCollection mailConfigPropsCollection = OZDictionary.Split(OZServerContext.MailManager.Properties, true);
                    @out.WriteInt(mailConfigPropsCollection.Count);
                    foreach (DictionaryEntry entry in mailConfigPropsCollection)
                    {
                        @out.WriteString(entry.Key as string);
                        OZDictionary.Write(entry.Value as IStringDictionary, @out);
                    }
                    break;
                case OZFrameworkConst.GET_EXTERNAL_MODULE_LIST:
                    IDictionary externalModules = new Hashtable();
                    // Only assemblies whose isexternalmodule extra property parses to true are
                    // listed; FetchMessage sets that flag on ADD and MODIFY_EXTERNAL_MODULE. The
                    // filtered set is collected first so its count can precede the entries. For
                    // example, three assemblies with one flagged True give count 1 and that alias.
                    foreach(OZAssemblyInfo assembly in OZServerContext.AssemblyManager.Assemblies.Values)
                    {
                        if (OZString.ParseBool(assembly.ExtraProperties["isexternalmodule"]) == true)
                            externalModules[assembly.Alias] = assembly.ExtraProperties;
                    }                    
					@out.WriteInt(externalModules.Count);
					foreach (DictionaryEntry entry in externalModules)
					{
						@out.WriteString(entry.Key as string);
                        OZDictionary.Write((IStringDictionary)entry.Value, @out);
					}
					break;
                case OZFrameworkConst.GET_EXTERNAL_PROPERTY_LIST:
                    OZStrings.Write(OZServerContext.ExternalModuleManager.KnownPropertyNames, @out);
                    break;
                case OZFrameworkConst.SECURE_POLICY_LOAD:
                    OZDictionary.Write(_properties, @out);
                    break;
                case OZFrameworkConst.ISHIDDEN_EXTERNAL_MODULE:
                    @out.WriteBoolean(_isExteral_module);
                    break;
                case OZFrameworkConst.GET_UDR_PROPERTY:
                    OZServerContext.UDRManager.Write(@out);
                    break;
                case OZFrameworkConst.GET_SVGVIEWER_ALIAS_LIST:
                    // Uses the same split-and-write layout as the mail alias list, taken from
                    // SVGManager.Properties.
                    OZStringDictionaryCollection svgConfigPropsCollection = OZDictionary.Split(OZServerContext.SVGManager.Properties, true);
					@out.WriteInt(svgConfigPropsCollection.Count);
                    foreach (DictionaryEntry entry in svgConfigPropsCollection)
					{
						@out.WriteString(entry.Key as string);
						OZDictionary.Write(entry.Value as IStringDictionary, @out);
					}
                    break;
                case OZFrameworkConst.GET_SECRETKEY:
                    @out.WriteString(_secretKey);
                    break;
            }
		}
	}

	
}
