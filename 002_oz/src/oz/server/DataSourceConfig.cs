/*
 * Keeps the named data sources of a properties file as one attribute dictionary per name and
 * writes them back in the same name.attribute=value form. GetDataSource hands out a resolved copy
 * for a requested vendor. Add, Modify and Remove change the in-memory collection and call Save
 * straight away, which persists through save. The static table lists attribute names per vendor
 * kind, and each instance's VendorAttributeNames points at that same table.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;

using oz.framework.errorcode;
using oz.framework.ds;
using oz.server;
using oz.types;
using oz.util;
using ServerConfigBase = PropertiesConfigurationFile;
using DataSourceProperties = oz.util.OZProperties;

namespace oz.server
{
    internal sealed class DataSourceConfig : ServerConfigBase
    {
        /// <summary>
        /// Keyed by data source name; each value maps attribute names, VENDOR included, to their
        /// text, which may still hold # placeholders.
        /// </summary>
        OZStringDictionaryCollection dataSources;

        internal override string Name
        {
            get
            {
                return "DataSource";
            }
        }
        /// <summary>
        /// Refers to the shared static Hashtable rather than a copy, so a change made through one
        /// instance is seen by all of them.
        /// </summary>
        internal readonly IDictionary VendorAttributeNames = DefaultVendorAttributeNames;
        internal static readonly IDictionary DefaultVendorAttributeNames;

        internal DataSourceConfig()
            : base(oz.server.PathFinder.DataSourceConfigFileName,null,false)
        {
        }

        internal DataSourceConfig (string filePath, OZProperties _props)
            : base(filePath, _props, true)
        {
        }

        protected internal override void initialize(OZProperties props, bool throwOnError)
        {
            // The data sources are listed in the log only outside a bare server.
            this.dataSources = OZDictionary.Split(props);

            if (false == OZSystem.IsBareServer)
                this.traceAll();
        }

        /// <summary>
        /// Writes one line per attribute as name.key=value, with a blank line after each data
        /// source. The writer is flushed but not disposed, so the caller's stream stays open.
        /// </summary>
        protected internal override void save(Stream @out)
        {
            StreamWriter sw = new StreamWriter(@out);

            foreach (string dsName in this.dataSources.Keys)
            {
                foreach (StringDictionaryEntry en in this.dataSources[dsName])
                {
                    sw.WriteLine(dsName + '.' + en.Key + '=' + en.Value);
                }
                sw.WriteLine();
            }
            sw.Flush();
        }

        private void traceAll()
        {
            this.log.Info("Total data source count : " + this.dataSources.Count);
            foreach (string name in this.dataSources.Keys)
            {
                trace(name, this.dataSources[name]);
            }
        }
        /// <summary>
        /// Logs the name and the attribute keys only; the values are left out of the log.
        /// </summary>
        private void trace(string name, IStringDictionary attrs)
        {
            StringBuilder sb = new StringBuilder(256);
            sb.Append("[Name:" + name).Append("]");

            foreach (StringDictionaryEntry entry in attrs)
            {
                sb.Append("[").Append(entry.Key).Append("]");
            }
            this.log.Info(sb.ToString());
        }

        /// <summary>
        /// Fails when the name is unknown or its VENDOR differs from vendor, compared without case.
        /// Otherwise every attribute is copied with each # replaced by parameterFlag, so "id=#"
        /// with flag "?" becomes "id=?", and the stored entry stays unchanged.
        /// </summary>
        internal IStringDictionary GetDataSource(string dataSourceName, Vendor vendor, string parameterFlag)
		{
			base.log.Debug("Request data source for " + dataSourceName + ", vendor : " + vendor);
			if (!this.dataSources.ContainsKey(dataSourceName))
			{
				throw new OZConfigException(OZErrorCode.MNGR_DATASOURCE_RESOLVE_FAILURE, "There is no data source information for " + dataSourceName);
			}
			IStringDictionary stringDictionary = this.dataSources[dataSourceName];
			if (!OZString.EqualsIgnoreCase(stringDictionary["VENDOR"], vendor.ToString()))
			{
				throw new OZConfigException(OZErrorCode.MNGR_DATASOURCE_RESOLVE_FAILURE, "Vendor name does not match. In configuration : " + stringDictionary["VENDOR"] + ", requested vendor : " + vendor);
			}
			DataSourceProperties resolved = new DataSourceProperties();
			foreach (StringDictionaryEntry entry in stringDictionary)
			{
				resolved[entry.Key] = entry.Value.Replace("#", parameterFlag);
			}
			base.log.Debug("Success to resolve data source information; " + dataSourceName);
			this.trace(dataSourceName, resolved);
			return resolved;
		}

		/// <summary>
		/// Duplicate names are rejected. The caller's own dictionary receives the VENDOR key and is
		/// stored without copying, and the whole file is saved at once.
		/// </summary>
		internal void Add(string dataSourceName, string vendorName, IStringDictionary properties)
		{
			base.log.Debug("Trying to add data source property; " + dataSourceName);
			if (this.dataSources.ContainsKey(dataSourceName))
			{
				throw new OZConfigException("Specified data source is already existing; " + dataSourceName);
			}
			properties["VENDOR"] = vendorName;
			this.dataSources[dataSourceName] = properties;
			this.Save();
			base.log.Info("Success to add data source property; " + dataSourceName);
		}

		internal void Modify(string dataSourceName, string newDataSourceName, string newVendorName, IStringDictionary properties)
		{
			base.log.Debug("Trying to modify data source property; " + dataSourceName);
			if (!this.dataSources.ContainsKey(dataSourceName))
			{
				throw new OZConfigException("Specified data source does not exist; " + dataSourceName);
			}
			// Keeping the same name is allowed; renaming onto another existing name is rejected
			// before anything is removed.
			if (dataSourceName != newDataSourceName && this.dataSources.ContainsKey(newDataSourceName))
			{
				throw new OZConfigException("Specified data source is already existing; " + newDataSourceName);
			}
			// The old entry is dropped and the given dictionary is stored under the new name, so
			// attributes missing from properties are lost.
			this.dataSources.Remove(dataSourceName);
			properties["VENDOR"] = newVendorName;
			this.dataSources[newDataSourceName] = properties;
			this.Save();
			base.log.Info("Success to modify data source property; " + dataSourceName + " -> " + newDataSourceName);
		}

		internal void Remove(string dataSourceName)
		{
			if (!this.dataSources.ContainsKey(dataSourceName))
			{
				throw new OZConfigException("Specified data source does not exist; " + dataSourceName);
			}
			this.dataSources.Remove(dataSourceName);
			this.Save();
			base.log.Info("Success to remove data source property; " + dataSourceName);
		}

		internal ICollection Names
		{
			get
			{
				return this.dataSources.Keys;
			}
		}

		/// <summary>
		/// Returns an empty string for an unknown name, unlike the indexer below, which throws.
		/// </summary>
		internal string GetVendorName(string dataSourceName)
		{
			if (this.dataSources.ContainsKey(dataSourceName))
			{
				return this.dataSources[dataSourceName]["VENDOR"];
			}
			return string.Empty;
		}

		internal IStringDictionary this[string dataSourceName]
		{
			get
			{
				if (this.dataSources.ContainsKey(dataSourceName))
				{
					return this.dataSources[dataSourceName];
				}
				throw new OZConfigException("Cannot find specified data source information. ");
			}
 		}

		/// <summary>
		/// Names the attributes known for the XML, SOAP, FILE and HTTP vendor kinds; other vendors
		/// have no entry.
		/// </summary>
		static DataSourceConfig()
		{
			DefaultVendorAttributeNames = new Hashtable();
			DefaultVendorAttributeNames["XML"] = new string[]
			{
				"XMLURL",
				"SAMPLEXMLURL",
				"SCHEMAPATH"
			};
			DefaultVendorAttributeNames["SOAP"] = new string[]
			{
				"WSDLURL",
				"ENDPOINT",
				"ID",
				"PASSWORD"
			};
			DefaultVendorAttributeNames["FILE"] = new string[]
			{
				"FILENAME",
				"DESIGNTIMEFILENAME",
				"DATASETNODENAME",
				"RECORDNODENAME",
				"STARTINDEX",
				"CHECKERROR",
				"CHARACTERSET",
				"HASFIELDTYPE",
				"FIELDDELIMETER",
				"LINEDELIMITER",
				"NULLMARK",
				"HASDOUBLEQUOTES"
			};
			DefaultVendorAttributeNames["HTTP"] = new string[]
			{
				"URL",
				"DOPOST",
				"URLENCODE",
				"FILENAMETOLOG",
				"DESIGNTIMEFILENAME",
				"DATASETNODENAME",
				"RECORDNODENAME",
				"STARTINDEX",
				"CHECKERROR",
				"CHARACTERSET",
				"HASFIELDTYPE",
				"FIELDDELIMETER",
				"LINEDELIMITER",
				"NULLMARK",
				"HASDOUBLEQUOTES"
			};
		}
	}
}
