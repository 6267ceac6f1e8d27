/*
 * Carries an administrative request that reads or changes server configuration: UDL and USL
 * property sets, data sources, external modules, the security policy, mail configurations and SVG
 * viewer aliases. ReadInternal decodes the code-specific names and property dictionary from the
 * stream into private fields. WriteInternal encodes the same fields in the same order.
 * FetchMessage acts on them through the managers reached via OZServerContext and returns a
 * FrameworkResponseProperties, whose own WriteInternal serializes the result. For each code, the
 * three switches must agree on which fields travel and in what order.
 */
using System;
using oz.util;
using oz.framework.cp.io;
using OZCPResponse = OZMessage;
using OZExceptions = OZServiceExceptions;
using OZServerContext = zWjZ;

namespace oz.framework.cp.message
{
	/// <summary>
	/// Name fields are filled either by ReadInternal from the stream or through the setter-only
	/// properties before WriteInternal sends them. No getter exposes them, so FetchMessage and
	/// WriteInternal are their only readers.
	/// </summary>
	public class FrameworkRequestProperties : OZCPRequest
	{
		/// <summary>
		/// Holds the key/value payload for the SET, ADD, MODIFY and SECURE_POLICY_SAVE codes.
		/// ReadInternal replaces it with a fresh OZAttributeList for each such code, and
		/// FetchMessage may add the isexternalmodule key before passing it on.
		/// </summary>
		private IStringDictionary _properties;
		private string  _dataSourceName;
		/// <summary>
		/// Holds the new name for MODIFY_DATASOURCE; _dataSourceName holds the existing one, and
		/// both go to DataSourceManager.Modify.
		/// </summary>
		private string  _modifiedDataSourceName;
		private string  _dataSourceVendor;
        private string _externalModuleName;
        /// <summary>
        /// The Modified* fields pair with their base field in the same way for external modules,
        /// mail configs and SVG viewer aliases. The base field is the existing name and Modified*
        /// is the new one; only the MODIFY codes use them.
        /// </summary>
        private string _modifiedExternalModuleName;
        private string _mailConfigName;
        private string _modifiedMailConfigName;
        private string _aliasName;
        private string _modifiedAliasName;

        /// <summary>
        /// Declares OZFrameworkConst as the enum that MessageCode belongs to; every switch here
        /// casts MessageCode to it.
        /// </summary>
        internal override Type MessageCodeType
        {
            get { return typeof(OZFrameworkConst); }
        }

		internal IStringDictionary Properties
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

        internal string MailConfigName
        {
            set
            {
                _mailConfigName = value;
            }
        }

        internal string ModifiedMailConfigName
        {
            set
            {
                _modifiedMailConfigName = value;
            }
        }

        // The names of the data source, external module and SVG viewer entries this request adds,
        // modifies or removes (WriteInternal sends them).
        internal string DataSourceName { set { _dataSourceName = value; } }
        internal string ModifiedDataSourceName { set { _modifiedDataSourceName = value; } }
        internal string DataSourceVendor { set { _dataSourceVendor = value; } }
        internal string ExternalModuleName { set { _externalModuleName = value; } }
        internal string ModifiedExternalModuleName { set { _modifiedExternalModuleName = value; } }
        internal string AliasName { set { _aliasName = value; } }
        internal string ModifiedAliasName { set { _modifiedAliasName = value; } }

        /// <summary>
        /// Executes the decoded request against the configuration managers and builds the response.
        /// Query codes mostly just attach manager state to the response, and mutating codes call
        /// Add, Modify, Remove or Save and return a response with no payload.
        /// </summary>
        internal override OZCPResponse FetchMessage(OZDataStream @out, System.Web.HttpContext current, object session)
		{
            OZFrameworkConst code = (OZFrameworkConst)MessageCode;
            // GET_SECRETKEY is the one code exempt from this check. Every other code requires the
            // session's user, looked up by user name, to be an administrator; otherwise
            // NotPermissionException is thrown before any manager is touched or any response is
            // built.
            if (code != OZFrameworkConst.GET_SECRETKEY && !OZServerContext.Repository2.User.IsAdministrator(session, OZServerContext.Repository2.Repository.GetUserName(session)))
            {
                throw OZExceptions.NotPermissionException;
            }

            FrameworkResponseProperties res = new FrameworkResponseProperties();
			res.MessageCode = MessageCode;
			// The response starts with the request's MessageCode and Environment, so its
			// WriteInternal takes the branch that matches this request.
			this.Environment.CopyTo(res.Environment);
			switch ((OZFrameworkConst)MessageCode)
			{
				// <UDL config>
				case OZFrameworkConst.GET_UDL_PROPERTY:
					// The response serializes UDLManager's current property set as is; nothing is
					// filtered out here, unlike SECURE_POLICY_LOAD.
					res.Properties = OZServerContext.UDLManager.Properties;
					break;
				case OZFrameworkConst.SET_UDL_PROPERTY:
					// Replaces rather than merges: clearing before the copy drops every key the
					// client did not send, and Save then persists the result. For example, stored
					// {a=1,b=2} and a request carrying {b=3} leave {b=3}.
					OZServerContext.UDLManager.Properties.Clear();
					OZDictionary.Copy(_properties, OZServerContext.UDLManager.Properties);
					OZServerContext.UDLManager.Save();
					break;
                // </UDL config>

                // <USL config>
                case OZFrameworkConst.GET_USL_PROPERTY:
                    res.Properties = OZServerContext.USLManager.Properties;
                    break;
                // Uses the same clear, copy and save replacement as SET_UDL_PROPERTY, applied to
                // USLManager.
                case OZFrameworkConst.SET_USL_PROPERTY:
                    OZServerContext.USLManager.Properties.Clear();
                    OZDictionary.Copy(_properties, OZServerContext.USLManager.Properties);
                    OZServerContext.USLManager.Save();
                    break;
                // </USL config>
                
                // <DataSource config>
				case OZFrameworkConst.GET_DATASOURCE_ALIAS_LIST:
					// Nothing is prepared here; the response's WriteInternal reads names, vendors
					// and properties straight from DataSourceManager when it serializes.
					break;
				case OZFrameworkConst.GET_DATASOURCE_PROPERTY_LIST:
					// Maps each name to a string array; the response writes it as a count followed
					// by name/array pairs.
					res.Dictionary = OZServerContext.DataSourceManager.VendorAttributeNames;
					break;
				case OZFrameworkConst.ADD_DATASOURCE:
					// Vendor and properties come straight from the request; unlike the external
					// module cases, no key is added to _properties.
					OZServerContext.DataSourceManager.Add(_dataSourceName, _dataSourceVendor, _properties);
					break;
				case OZFrameworkConst.MODIFY_DATASOURCE:
					// Renames _dataSourceName to _modifiedDataSourceName and applies the sent
					// vendor and properties in a single call.
					OZServerContext.DataSourceManager.Modify(_dataSourceName, _modifiedDataSourceName, _dataSourceVendor, _properties);
					break;
				case OZFrameworkConst.REMOVE_DATASOURCE:
					OZServerContext.DataSourceManager.Remove(_dataSourceName);
					break;
                // </DataSource config>

                case OZFrameworkConst.GET_DATASOURCE_ALIAS_VIEW:
                    break;
                // <Assembly config>
                case OZFrameworkConst.GET_EXTERNAL_MODULE_LIST:
                    // The response builds this list itself from AssemblyManager at write time.
                    break;
                case OZFrameworkConst.ADD_EXTERNAL_MODULE:
                    // Setting isexternalmodule to True is what later lets the response's
                    // GET_EXTERNAL_MODULE_LIST pick this assembly out of
                    // AssemblyManager.Assemblies. Without it, the module is added but never
                    // listed. The request's own dictionary is changed before the call.
                    _properties["isexternalmodule"] = Boolean.TrueString;
                    OZServerContext.AssemblyManager.Add(_externalModuleName, _properties);
                    break;
                case OZFrameworkConst.MODIFY_EXTERNAL_MODULE:
                    // The flag is set again on modify so that it is present in the properties
                    // handed to Modify, which keeps the module in the external list.
                    _properties["isexternalmodule"] = Boolean.TrueString;
                    OZServerContext.AssemblyManager.Modify(_externalModuleName, _modifiedExternalModuleName, _properties);
                    break;
                case OZFrameworkConst.REMOVE_EXTERNAL_MODULE:
                    OZServerContext.AssemblyManager.Remove(_externalModuleName);
                    break;
                // </Assembly config>

                // <security policy>
                case OZFrameworkConst.SECURE_POLICY_LOAD:
                    // The security properties are copied into a new OZProperties, and
                    // secretkey_fileName is removed from that copy only. The client never receives
                    // that entry, and the manager's own set is not edited.
                    OZProperties securityProperties = new OZProperties();
                    OZDictionary.Copy(OZServerContext.SecurityManager.Properties, securityProperties);
                    securityProperties.Remove("secretkey_fileName");
                    res.Properties = securityProperties;
                    break;
                case OZFrameworkConst.SECURE_POLICY_SAVE:
                    // Replaces the whole security policy with the client's set and persists it;
                    // any key the client leaves out is gone after the Clear.
                    OZServerContext.SecurityManager.Properties.Clear();
                    OZDictionary.Copy(_properties, OZServerContext.SecurityManager.Properties);
                    OZServerContext.SecurityManager.Save();
                    break;
                // </security policy>

                case OZFrameworkConst.GET_EXTERNAL_PROPERTY_LIST:
                    break;
                case OZFrameworkConst.ISHIDDEN_EXTERNAL_MODULE:
                    // Sends ExternalModuleManager.IsFileExist back as the response's boolean.
                    res.IsExtreralModule = OZServerContext.ExternalModuleManager.IsFileExist;
                    break;

                case OZFrameworkConst.ADD_MAIL:
                    // Mail configurations follow the data source pattern without a vendor. Add
                    // takes the name plus properties, Modify takes the old name, new name and
                    // properties, and Remove takes the name alone.
                    OZServerContext.MailManager.Add(_mailConfigName, _properties);
                    break;
                case OZFrameworkConst.MODIFY_MAIL:
                    OZServerContext.MailManager.Modify(_mailConfigName, _modifiedMailConfigName, _properties);
                    break;
                case OZFrameworkConst.REMOVE_MAIL:
                    OZServerContext.MailManager.Remove(_mailConfigName);
                    break; 
                case OZFrameworkConst.GET_UDR_REPORT_INFO:
                    break;

                case OZFrameworkConst.ADD_SVGVIEWER_ALIAS:
                    // SVG viewer aliases use the same three-call pattern, with _aliasName and
                    // _modifiedAliasName.
                    OZServerContext.SVGManager.Add(_aliasName, _properties);
                    break;
                case OZFrameworkConst.MODIFY_SVGVIEWER_ALIAS:
                    OZServerContext.SVGManager.Modify(_aliasName, _modifiedAliasName, _properties);
                    break;
                case OZFrameworkConst.REMOVE_SVGVIEWER_ALIAS:
                    OZServerContext.SVGManager.Remove(_aliasName);
                    break;

                case OZFrameworkConst.GET_SECRETKEY:
                    // This is the one result returned without the administrator check at the top.
                    res.SecretKey = OZServerContext.SecurityManager.SecretKey;
                    break;

                // These codes, and any code not listed above, leave the response as built before
                // the switch. For GET_MAIL_ALIAS_LIST, GET_UDR_PROPERTY and
                // GET_SVGVIEWER_ALIAS_LIST, the response's WriteInternal fetches the data from the
                // managers itself.
                case OZFrameworkConst.GET_MAIL_ALIAS_LIST:
                case OZFrameworkConst.GET_EXTERNAL_MODULE_FILE:
                case OZFrameworkConst.GET_UDR_PROPERTY:
                case OZFrameworkConst.GET_SVGVIEWER_ALIAS_LIST:
                default:
                    break;
            }
			return res;
		}

		/// <summary>
		/// Decodes the code-specific body. Query codes carry no body. Mutating codes read their
		/// names as strings in a fixed order, then an optional dictionary into a fresh
		/// OZAttributeList. That order must match WriteInternal exactly, or later fields are read
		/// from the wrong bytes. Most mutating codes also append a summary of what was read to
		/// m_svcParams.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_UDL_PROPERTY:
				case OZFrameworkConst.GET_DATASOURCE_ALIAS_LIST:
				case OZFrameworkConst.GET_DATASOURCE_PROPERTY_LIST:
                case OZFrameworkConst.SECURE_POLICY_LOAD:
                case OZFrameworkConst.GET_USL_PROPERTY:
                case OZFrameworkConst.GET_EXTERNAL_MODULE_LIST:
                case OZFrameworkConst.GET_EXTERNAL_PROPERTY_LIST:
                case OZFrameworkConst.ISHIDDEN_EXTERNAL_MODULE:
                case OZFrameworkConst.GET_SECRETKEY:
                case OZFrameworkConst.GET_MAIL_ALIAS_LIST:
                case OZFrameworkConst.GET_UDR_PROPERTY:
                case OZFrameworkConst.GET_SVGVIEWER_ALIAS_LIST:
                    break;
                case OZFrameworkConst.SET_UDL_PROPERTY:
                case OZFrameworkConst.SET_USL_PROPERTY: 
                    // A new list is created for each read, so no entries from earlier use of this
                    // object survive. The summary records only the entry count; for example, 4
                    // properties append properties;4.
                    this.Properties = new OZAttributeList();
					OZDictionary.Read(this.Properties, @in);
                    m_svcParams.AppendFormat("properties;{0}", this.Properties.Count);
					break;
				case OZFrameworkConst.ADD_DATASOURCE:
					// The stream order is name, vendor, then dictionary. With name ds1, vendor v1
					// and 3 properties, the summary becomes datasource name;ds1,datasource
					// vendor;v1,properties;3.
					_dataSourceName = @in.ReadString();
					_dataSourceVendor = @in.ReadString();
					this.Properties = new OZAttributeList();
					OZDictionary.Read(this.Properties, @in);
                    m_svcParams.AppendFormat("datasource name;{0},datasource vendor;{1},properties;{2}", _dataSourceName, _dataSourceVendor, this.Properties.Count);					
					break;
				case OZFrameworkConst.MODIFY_DATASOURCE:
					// The stream order is current name, new name, vendor, then dictionary.
					// WriteInternal emits the same order, and FetchMessage passes the values to
					// Modify in it.
					_dataSourceName = @in.ReadString();
					_modifiedDataSourceName = @in.ReadString();
					_dataSourceVendor = @in.ReadString();
					this.Properties = new OZAttributeList();
					OZDictionary.Read(this.Properties, @in);
                    m_svcParams.AppendFormat("datasource name;{0},target datasource name{1},datasource vendor;{2},properties;{3}", 
                        _dataSourceName, _modifiedDataSourceName, _dataSourceVendor, this.Properties.Count);
					break;
				case OZFrameworkConst.REMOVE_DATASOURCE:
					_dataSourceName = @in.ReadString();
                    m_svcParams.AppendFormat("datasource name;{0}", _dataSourceName);
                    break;
                case OZFrameworkConst.ADD_EXTERNAL_MODULE:
                    // Reads the name, then the dictionary; isexternalmodule is added later by
                    // FetchMessage, not read here, so the client need not send it.
                    _externalModuleName = @in.ReadString();
                    Properties = new OZAttributeList();
                    OZDictionary.Read(this.Properties, @in);
                    m_svcParams.AppendFormat("external module name;{0},properties;{1}", _externalModuleName, Properties.Count);
                    break;
                case OZFrameworkConst.MODIFY_EXTERNAL_MODULE:
                    _externalModuleName = @in.ReadString();
                    _modifiedExternalModuleName = @in.ReadString();
                    Properties = new OZAttributeList();
                    OZDictionary.Read(this.Properties, @in);
                    m_svcParams.AppendFormat("external module name;{0},modified external module name;{1},properties;{2}", 
                        _externalModuleName, _modifiedExternalModuleName, Properties.Count);
                    break;
                case OZFrameworkConst.REMOVE_EXTERNAL_MODULE:
                    _externalModuleName = @in.ReadString();
                    m_svcParams.AppendFormat("external module name;{0}", _externalModuleName);
                    break;
                case OZFrameworkConst.SECURE_POLICY_SAVE:
                    // Only the dictionary is read for this code, and no summary is appended.
                    Properties = new OZAttributeList();
                    OZDictionary.Read(this.Properties, @in);
                    break;

                case OZFrameworkConst.ADD_MAIL:
                    // Reads the name, then the dictionary; MODIFY_MAIL adds the new name between
                    // them, and REMOVE_MAIL reads the name alone.
                    _mailConfigName = @in.ReadString();
                    this.Properties = new OZAttributeList();
                    OZDictionary.Read(this.Properties, @in);
                    m_svcParams.AppendFormat("mail config name;{0},properties;{1}", _mailConfigName, this.Properties.Count);							
                    break;
                case OZFrameworkConst.MODIFY_MAIL:
                    _mailConfigName = @in.ReadString();
                    _modifiedMailConfigName = @in.ReadString();
                    this.Properties = new OZAttributeList();
                    OZDictionary.Read(this.Properties, @in);
                    m_svcParams.AppendFormat("mail config name;{0},new mail config name;{1},properties;{2}", 
					                    _mailConfigName, _modifiedMailConfigName, this.Properties.Count);							
                    break;
                case OZFrameworkConst.REMOVE_MAIL:
                    _mailConfigName = @in.ReadString();
                    m_svcParams.AppendFormat("mail config name;{0}", _mailConfigName);
                    break;
                case OZFrameworkConst.ADD_SVGVIEWER_ALIAS:
                    // The SVG add and modify codes read their names and dictionary but append no
                    // summary.
                    _aliasName = @in.ReadString();
                    this.Properties = new OZAttributeList();
                    OZDictionary.Read(this.Properties, @in);
                    break;
                case OZFrameworkConst.MODIFY_SVGVIEWER_ALIAS:
                    _aliasName = @in.ReadString();
                    _modifiedAliasName = @in.ReadString();
                    this.Properties = new OZAttributeList();
                    OZDictionary.Read(this.Properties, @in);
                    break;
                case OZFrameworkConst.REMOVE_SVGVIEWER_ALIAS:
                    _aliasName = @in.ReadString();
                    m_svcParams.AppendFormat("mail config name;{0}", _aliasName);
                    break;

                case OZFrameworkConst.GET_UDR_REPORT_INFO:
                case OZFrameworkConst.GET_SCHEDULER_LIST:    
                case OZFrameworkConst.GET_EXTERNAL_MODULE_FILE:
                default:
                    // Codes without a defined body, including any value outside the lists above,
                    // are rejected with UnknownServiceException. A new OZFrameworkConst code must
                    // be added here and in WriteInternal before FetchMessage can serve it.
                    throw OZExceptions.UnknownServiceException;
            }
        }

		/// <summary>
		/// Encodes the body as the exact mirror of ReadInternal, case by case: each string field
		/// and the dictionary go out in the order ReadInternal consumes them. The caller must first
		/// set the names and Properties that match MessageCode through the setter-only properties.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_UDL_PROPERTY:
				case OZFrameworkConst.GET_DATASOURCE_ALIAS_LIST:
				case OZFrameworkConst.GET_DATASOURCE_PROPERTY_LIST:
                case OZFrameworkConst.SECURE_POLICY_LOAD:
                case OZFrameworkConst.GET_USL_PROPERTY:
                case OZFrameworkConst.GET_EXTERNAL_MODULE_LIST:
                case OZFrameworkConst.GET_EXTERNAL_PROPERTY_LIST:
                case OZFrameworkConst.ISHIDDEN_EXTERNAL_MODULE:
                case OZFrameworkConst.GET_SECRETKEY:
                case OZFrameworkConst.GET_MAIL_ALIAS_LIST:
                case OZFrameworkConst.GET_UDR_PROPERTY:
                case OZFrameworkConst.GET_SVGVIEWER_ALIAS_LIST:
                    break;
                case OZFrameworkConst.SET_UDL_PROPERTY:
                case OZFrameworkConst.SET_USL_PROPERTY:
                    OZDictionary.Write(this.Properties, @out);
					break;
				case OZFrameworkConst.ADD_DATASOURCE:
					@out.WriteString(_dataSourceName);
					@out.WriteString(_dataSourceVendor);
					OZDictionary.Write(this.Properties, @out);
					break;
				case OZFrameworkConst.MODIFY_DATASOURCE:
					@out.WriteString(_dataSourceName);
					@out.WriteString(_modifiedDataSourceName);
					@out.WriteString(_dataSourceVendor);
					OZDictionary.Write(this.Properties, @out);
					break;
				case OZFrameworkConst.REMOVE_DATASOURCE:
					@out.WriteString(_dataSourceName);
					break;
                case OZFrameworkConst.ADD_EXTERNAL_MODULE:
                    @out.WriteString(_externalModuleName);
                    OZDictionary.Write(Properties, @out);
                    break;
                case OZFrameworkConst.MODIFY_EXTERNAL_MODULE:
                    @out.WriteString(_externalModuleName);
                    @out.WriteString(_modifiedExternalModuleName);
                    OZDictionary.Write(Properties, @out);
                    break;
                case OZFrameworkConst.REMOVE_EXTERNAL_MODULE:
                    @out.WriteString(_externalModuleName);
                    break;
                // SECURE_POLICY_SAVE sends only the dictionary, matching ReadInternal, which reads
                // no names for this code.
                case OZFrameworkConst.SECURE_POLICY_SAVE:
                    OZDictionary.Write(Properties, @out);
                    break;

                case OZFrameworkConst.ADD_MAIL:
                    @out.WriteString(_mailConfigName);
                    OZDictionary.Write(this.Properties, @out);
                    break;
                case OZFrameworkConst.MODIFY_MAIL:
                    @out.WriteString(_mailConfigName);
                    @out.WriteString(_modifiedMailConfigName);
                    OZDictionary.Write(this.Properties, @out);
                    break;
                case OZFrameworkConst.REMOVE_MAIL:
                    @out.WriteString(_mailConfigName);
                    break;
                case OZFrameworkConst.ADD_SVGVIEWER_ALIAS:
                    @out.WriteString(_aliasName);
                    OZDictionary.Write(this.Properties, @out);
                    break;
                case OZFrameworkConst.MODIFY_SVGVIEWER_ALIAS:
                    @out.WriteString(_aliasName);
                    @out.WriteString(_modifiedAliasName);
                    OZDictionary.Write(this.Properties, @out);
                    break;
                case OZFrameworkConst.REMOVE_SVGVIEWER_ALIAS:
                    @out.WriteString(_aliasName);
                    break;


                case OZFrameworkConst.GET_UDR_REPORT_INFO: 
                case OZFrameworkConst.GET_SCHEDULER_LIST:                   
                case OZFrameworkConst.GET_EXTERNAL_MODULE_FILE:
                default:
                    // Uses the same rejection set as ReadInternal, so an unsupported code fails
                    // here instead of producing a body ReadInternal would not accept.
                    throw OZExceptions.UnknownServiceException;
            }
		}
    }
}
