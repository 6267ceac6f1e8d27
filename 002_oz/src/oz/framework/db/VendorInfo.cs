/*
 * Holds one database vendor's settings as read from the vendor configuration: driver, connection
 * URL template, connection key template, parameter style and flag, field type aliases, extra
 * entries, command properties and escape expressions. Templates use {name} placeholders that
 * format fills from a string dictionary. The key template is never configured directly;
 * InitializeKeyFormat must run after every item has been added and before FormatKey is called.
 * LoadHandler creates the vendor handler on first use and caches it, falling back to the default
 * handler class when the configured one cannot be loaded.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Specialized;

using oz.util;
using oz.server;
using oz.framework.log;
using com.jaltalin.db;
using OZEditServer = zWjZ;
using OZUDTokenizer = OZStringTokenizer;

namespace oz.framework.db
{
	public class VendorInfo
	{
		private const string DEFAULT_HANDLER = "com.jaltalin.db.OZGeneralHandler";

		private const string KEY_DELIMITER   = "^";

		private const char PARAMETER_OPENER = '{';
		private const char PARAMETER_CLOSER = '}';

		private const string DATE_EXPRESSION = "DATE_EXPRESSION";

		private OZLog log = OZLogManager.GetLogger("Vendor");

		private string			m_paramFlag		= string.Empty;
		private ParameterStyle 	m_paramStyle;


		private string			m_name;
		private string			m_driver;

		private string			m_urlFormat;

		private string			m_keyFormat;

		private string			m_handlerClass;

		/// <summary>
		/// Item keys in insertion order; InitializeKeyFormat turns each one into a {key}
		/// placeholder of the key template, in this same order.
		/// </summary>
		private IList			m_items			= new ArrayList();

		/// <summary>
		/// Case-insensitive table, so GetFieldType finds a type name whatever its casing.
		/// </summary>
		private IDictionary		m_fieldTypes	= CollectionsUtil.CreateCaseInsensitiveHashtable();

		/// <summary>
		/// Also backs DateExpression, so an extra entry added under the key DATE_EXPRESSION and
		/// that property share one value.
		/// </summary>
		private IDictionary		m_extraInfos	= new Hashtable();
        private bool supportFunction = false;

		private IDictionary _commandProperties = new Hashtable();
		
		internal string UrlFormat
		{
			get
			{
				return m_urlFormat;
			}
			set
			{
				m_urlFormat = value;
			}
		}

		internal ParameterStyle ParameterStyle
		{
			get
			{
				return m_paramStyle;
			}
			set
			{
				m_paramStyle = value;
			}
		}

		internal string ParameterFlag
		{
			get
			{
				return m_paramFlag;
			}
			set
			{
				m_paramFlag = value;
			}
		}

		/// <summary>
		/// An unset or empty class name reads back as the default handler, so this property does
		/// not return an empty name.
		/// </summary>
		internal string HandlerFullName
		{
			get
			{
				if (!OZString.IsNullOrEmpty(m_handlerClass))
					return m_handlerClass;
				else
					return DEFAULT_HANDLER;
			}
			set
			{
				m_handlerClass = value;
			}
		}

        internal bool SupportFunction
        {
            get
            {
                return this.supportFunction;
            }
            set { this.supportFunction = value; }
        }
		
		private bool m_mars = false;
		internal bool AllowMultipleActiveResultSets
		{
			get
			{
				return m_mars ;
			}
			set
			{
				m_mars = value;
			}
		}

		internal IList Items
		{
			get
			{
				return m_items;
			}
		}

		internal IDictionary FieldTypes
		{
			get
			{
				return m_fieldTypes;
			}
		}

		internal string DateExpression
		{
			get
			{
				return m_extraInfos[DATE_EXPRESSION] as string;
			}
			set
			{
				m_extraInfos[DATE_EXPRESSION] = value;
			}
		}

		internal void AddItem(string key)
		{
			m_items.Add(key);
		}

		internal void AddFieldType(string targetName, string typeName)
		{
			m_fieldTypes[targetName] = typeName;
		}

		internal void AddExtraInfo(string key, string value)
		{
			m_extraInfos[key] = value;
		}

		internal string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		internal string Driver
		{
			get
			{
				return m_driver;
			}
			set
			{
				m_driver = value;
			}
		}

		/// <summary>
		/// Two parallel tables: index 0 maps a generated lookup name to each escape key, and index
		/// 1 maps the same name to its value.
		/// </summary>
		Hashtable[] m_addDBExpression = new Hashtable[2];
		public VendorInfo()
		{
			m_addDBExpression[0] = new Hashtable();
			m_addDBExpression[1] = new Hashtable();
		}
		internal void AddDBExpression(string key, string value)
		{
			// The lookup name comes from the current entry count, so the first pair goes under
			// Key0 and the next under Key1. Adding the same key twice makes two entries instead of
			// replacing the first.
			string lookup = "Key" + m_addDBExpression[0].Count;
			m_addDBExpression[0][lookup] = key;
			m_addDBExpression[1][lookup] = value;
		}
		internal Hashtable[] getDBExpression()
		{	
			return m_addDBExpression;
		}
		internal bool HasCommandProperties
		{
			get
			{
				return !OZCollection.IsNullOrEmpty(_commandProperties);
			}
		}

		internal string[] CommandPropertyNames
		{
			get
			{
				return OZCollection.ToStringArray(_commandProperties.Keys);
			}
		}

		internal object GetCommandPropertyValue(string key)
		{
			return _commandProperties[key];
		}

		/// <summary>
		/// Converts the text value to the type named by typeName before storing it. If the type
		/// cannot be resolved or the conversion fails, the error is logged and the property is left
		/// out.
		/// </summary>
		internal void AddCommandProperty(string key, string typeName, string value)
		{
			try 
			{
				_commandProperties[key] = Convert.ChangeType(value, Type.GetType(typeName));
			} 
			catch (Exception e) 
			{
				log.Error(string.Format("Failed to convert value; name : {0}, type : {1}, value : {2}", key, typeName, value), e);
			}
		}

		/// <summary>
		/// The tokenizer splits on both braces and, as the checks below rely on, returns each brace
		/// as a token of its own. After an opener, the next token is the name to look up; after a
		/// closer, the next token is copied as literal text. Example: a^{user}^{host} yields the
		/// tokens a^, {, user, }, ^, {, host, }, and the result is a^, then the user value, then ^,
		/// then the host value.
		/// </summary>
		private string format(string key, IStringDictionary sources)
		{
			OZUDTokenizer tokenizer = new OZUDTokenizer(key, PARAMETER_OPENER + string.Empty + PARAMETER_CLOSER, true);

			StringBuilder tempBuff = new StringBuilder(key.Length * 2);
			while(tokenizer.HasMoreTokens())
			{
				string token = tokenizer.NextToken();
				if(PARAMETER_OPENER == token[0])
				{
					if(tokenizer.HasMoreTokens())
					{
						token = tokenizer.NextToken();
						tempBuff.Append(sources[token]);
					}
				}
				else if(PARAMETER_CLOSER == token[0])
				{
					if(tokenizer.HasMoreTokens())
					{
						token = tokenizer.NextToken();
						tempBuff.Append(token);
					}
				}
				else
				{
					tempBuff.Append(token);
				}
			}

			return tempBuff.ToString();
		}

		internal string FormatUrl(IStringDictionary items)
		{
			return format(m_urlFormat, items);
		}

		internal string FormatKey(IStringDictionary items)
		{
			return format(m_keyFormat, items);
		}

		private IVendorHandler m_handler = null;

		/// <summary>
		/// Once a load succeeds, the cached handler is returned. The configured class must
		/// implement IVendorHandler. If it fails to load or does not implement it, the default
		/// class is tried instead, unless the default was the class that failed; in that case null
		/// is returned and the field stays null, so the next call tries again.
		/// </summary>
		internal IVendorHandler LoadHandler()
		{
			if (m_handler != null)
				return m_handler;

			try
			{
				m_handler = OZEditServer.AssemblyManager.Load(HandlerFullName) as IVendorHandler;
				if (null == m_handler)
					throw new Exception("Handler must implement com.jaltalin.db.IVendorHandler interface");
			}
			catch(Exception e)
			{
				log.Error("Cannot load handler class; " + e.Message);
				if (DEFAULT_HANDLER != HandlerFullName)
				{
					log.Error("Loading default handler class. com.jaltalin.db.OZGeneralHandler");
					m_handler = OZEditServer.AssemblyManager.Load(DEFAULT_HANDLER) as IVendorHandler;
					if(null == m_handler)
						throw new Exception("Default handler had not been implemented " 
							+ "com.jaltalin.db.IVendorHandler interface");
				}
			}

			return m_handler;
		}

		/// <summary>
		/// For vendor name ora with items host and port, the template is ora^{user}^{host}^{port},
		/// so FormatKey with user u1, host h1 and port 1521 gives ora^u1^h1^1521. Until this method
		/// runs the key template is null and FormatKey fails.
		/// </summary>
		internal void InitializeKeyFormat()
		{
			StringBuilder sb = new StringBuilder(64);
			sb.Append(m_name).Append(KEY_DELIMITER).Append(PARAMETER_OPENER);
			sb.Append("user").Append(PARAMETER_CLOSER);
			foreach (string key in m_items)
			{
				sb.Append(KEY_DELIMITER).Append(PARAMETER_OPENER);
				sb.Append(key).Append(PARAMETER_CLOSER);
			}
			m_keyFormat = sb.ToString();
		}

		public override string ToString()
		{
			StringWriter sw = new StringWriter();
			sw.WriteLine();
			sw.WriteLine("Vendor name       : " + m_name);
			sw.WriteLine("       MARS       : " + m_mars);
			sw.WriteLine("       driver     : " + m_driver);
			sw.WriteLine("       url format : " + m_urlFormat);
			sw.WriteLine("       key format : " + m_keyFormat);
			sw.WriteLine("       handler    : " + HandlerFullName);

			if (!OZString.IsNullOrEmpty(m_paramFlag))
				sw.WriteLine("       param flag : " + m_paramFlag + '(' + m_paramStyle + ')');

			sw.Write("       field types: ");
			foreach (DictionaryEntry each in m_fieldTypes)
				sw.Write(each.Key + "=" + each.Value + ' ');

			sw.WriteLine();
			sw.WriteLine("       Support Fun: " + SupportFunction);

			sw.Write("       extra infos: ");
			foreach (DictionaryEntry each in m_extraInfos)
				sw.Write(each.Key + "=" + each.Value + ' ');

			return sw.ToString();
		}

		public string MakeParameterName(object name)
		{
			if (ParameterStyle.Positional == m_paramStyle)
				return m_paramFlag;
			else if (ParameterStyle.Named == m_paramStyle)
				return m_paramFlag + name;
			
			throw new DataException("Unknown parameter style. " + m_paramStyle);
		}

		public string StripParameterPrefix(string name)
		{
			if (ParameterStyle.Positional == m_paramStyle)
				throw new NotSupportedException("Raw parameter name cannot be extracted in positional parameter. ");
			else if (ParameterStyle.Named == m_paramStyle)
				return OZString.TrimLeft(name, m_paramFlag);
			
			throw new InvalidOperationException("Not supported parameter style; " + m_paramStyle);
		}

		/// <summary>
		/// Returns the configured alias for a field type name, or the name unchanged when none is
		/// configured.
		/// </summary>
		public string GetFieldType(string name)
		{
			if (m_fieldTypes.Contains(name))
				return m_fieldTypes[name] as string;
			else
				return name;
		}

		internal string GenerateParameterName(ref int index)
		{
			if (ParameterStyle.Positional == m_paramStyle)
				return m_paramFlag;

			return m_paramFlag + (index++);
		}
	}
}
