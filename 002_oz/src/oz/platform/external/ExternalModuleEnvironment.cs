/*
 * Loads external modules at construction. Each managed assembly marked as an active external
 * module must already be loaded, and it must name its target class or have one found by probing.
 * That class must yield an IExternal instance, which gets a logger and an Init call before it is
 * stored under the assembly alias. Any failure on an active module throws and ends construction.
 * Externalizable and GetExternalModule look modules up by a version number turned into a string
 * key, so only decimal-number aliases can be found; Release calls Release on every stored module.
 */
using System;
using System.Collections;
using System.IO;
using oz.external;
using oz.framework.external;
using oz.framework.log;
using oz.server;
using oz.util;
using AssemblyManager = oz.server.AssemblyConfiguration;
using EnvironmentBase = ConfigurationFile;
using ManagedAssembly = oz.dms.AssemblyInformation;

namespace oz.platform.external
{
    internal class ExternalModuleEnvironment : EnvironmentBase
	{
		/// <summary>
		/// Maps each assembly alias to its initialized IExternal; it is filled only in the
		/// constructor.
		/// </summary>
		private IDictionary m_modules;
		internal readonly string[] KnownPropertyNames = new string[] { "classname", "description", "filepath", "name", "version", "culture", "publickey" };

		/// <summary>
		/// Constructor.
		/// </summary>
		internal ExternalModuleEnvironment(AssemblyManager asmMngr)
		{
			m_modules    = new Hashtable();

			IStringDictionary _props;
			string       _className;
			Type         _type;
			string       _msg;
			object       _obj;
			IExternal    _ext;

			foreach( ManagedAssembly _asm in asmMngr.Assemblies.Values )
			{
				_props = _asm.ExtraProperties;

				// Assemblies not marked as external modules are skipped silently; inactive ones
				// are logged and skipped.
				if( !OZString.ParseBool(_props["isexternalmodule"]) )	// not an external module
				{
					continue;
				}
				if( !OZString.ParseBool(_props["active"]) )
				{
                    m_log.Info( _asm.Alias, "External module is not activated. " );
					continue;
				}

				if( !_asm.IsLoaded )
				{
					_msg = "External module's assembly is not loaded; "+_asm.Status;
					m_log.Error( _msg );
					throw new OZExternalModuleException( _msg );
				}

				_className = _props["classname"];	// name of target class
				if( OZString.IsNullOrEmpty(_className) )
				{
					m_log.Warn( "External module's class name is not specified. probing types of assembly." );
					_type = typeof (IExternal);
					// With no configured class, the first type in GetTypes order that is
					// assignable to IExternal becomes the target.
					foreach( Type _t in _asm.Assembly.GetTypes() )
					{
						if( _type.IsAssignableFrom(_t) )
						{
							_className = _t.FullName;
							m_log.Warn( "Target class detected. Using "+_className+" as default. " );
							break;
						}
					}
				}

				if( OZString.IsNullOrEmpty(_className) )
				{
					_msg = "Cannot find external module's target class name. Check configuration file. ";
					m_log.Error( _asm.Alias, "Cannot find external module's target class name. Check configuration file. " );
					throw new OZExternalModuleException( _msg );
				}

                m_log.Info( _asm.Alias, "Loading external module; [ClassName:" + _className + ",Description:" + _props["description"] + "]" );
				// Every exception in this block is logged and rethrown as a generic create or init
				// failure; this includes the not-implementing case and a class name that
				// CreateInstance returns null for.
				try
				{
					// 바로 _ext = instance 하게 변경해도 되지만 value가 IExternal의 구현 class인지 알고 예외 처리가능.
					_obj = _asm.Assembly.CreateInstance( _className );
					_ext = _obj as IExternal;
					if( null == _ext )
					{
						_msg = "Specified class does not implement oz.external.IExternal interface; "+_className;
						m_log.Warn( _msg );
						throw new OZExternalModuleException( _msg );
					}
					// The logger is set before Init, and the module is stored only after Init
					// returns.
					_ext.Logger = OZLogManager.GetLogger(
						"ExternalModule_"+_asm.Alias
						);
                    _ext.Init();
                    m_modules[_asm.Alias] = _ext;
                    m_log.Info( _asm.Alias, "Success to initialize external module. " );
				}
				catch( System.Exception _e )
				{
					_msg = "Failed to create/init external module. ";
					m_log.Error( _msg, _e );
					throw new OZExternalModuleException( _msg );
				}
			}
		}

		#region Name 속성 - Environment Name


		internal override string Name
		{
			get { return "ExternalModule"; }
		}

		#endregion


		#region Externalizable()



		/// <summary>
		/// Checks the specified version is externalizable one.
		/// </summary>
		internal bool Externalizable( int version )
		{
			// Versions strictly between 30000 and 40000 qualify, so 30000 and 40000 themselves do
			// not. For 35000 the key looked up is "35000"; a missing key is logged as an error and
			// gives false.
			bool _externalizable = 30000 < version && version < 40000;
			if( !_externalizable )
			{
				return false;
			}
			if( !m_modules.Contains(string.Empty+version) )
			{
                m_log.Error( "There's is no proper external module for "+version );
				return false;
			}
			return true;
		}


		#endregion

		#region GetExternalModule()



		/// <summary>
		/// Returns the external module for corresponding alias name.
		/// </summary>
		internal IExternal GetExternalModule( int version )
		{
			// Returns null when nothing is stored under the key, since the Hashtable indexer gives
			// null for a missing key.
			return (IExternal)m_modules[string.Empty+version];
		}


		#endregion

		#region Release()



		internal override void Release()
		{
			string _key;
			IExternal _module;
			foreach( DictionaryEntry _entry in m_modules )
			{
				_key = _entry.Key as string;
				_module =  _entry.Value as IExternal;
				try
				{
					// A failing module is logged and the loop moves on, so one failure does not
					// stop the others from being released; entries stay in the table.
					_module.Release();
                    m_log.Info( _key, "Success to release external module. " );
				}
				catch( System.Exception _e )
				{
                    m_log.Error( _key, "Error occurred during releasing external module. ", _e );
				}
			}
		}


		#endregion

		#region isFileExist()



		internal bool IsFileExist
		{
			get
			{
                FileInfo _info = new FileInfo( PathFinder.ExternalConfigFileName );
                return _info.Exists;
			}
		}

		#endregion
	}
}
