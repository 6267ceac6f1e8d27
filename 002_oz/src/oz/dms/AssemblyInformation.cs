/*
 * Records how an assembly is located, either by file path or by full name from the global cache,
 * loads it when created, and keeps the outcome in a status string. The two Create factories do the
 * loading and never throw: a failure is logged and leaves Assembly null. Read and Write carry the
 * descriptive fields over an OZDataStream, and Read does not touch the cached assembly. A static
 * AssemblyResolve handler, hooked once by the type's static constructor, answers names the runtime
 * cannot bind by matching already loaded assemblies or by loading the name, and caches each
 * answer.
 */
using System;
using System.Reflection;
using System.Collections;
using oz.util;
using oz.server;
using oz.framework.log;
using oz.framework.cp.io;

namespace oz.dms
{
	internal class AssemblyInformation : ITransportable
	{
		// --------------------------------------------------------------------------
		// static variables
		// --------------------------------------------------------------------------
		private static OZLog	_logger = OZLogManager.GetLogger("Assembly");

		// --------------------------------------------------------------------------
		// field
		// --------------------------------------------------------------------------
		private bool	_fromGAC;		// true if this dll is from GAC
		private string	_alias;			// alias name
		private string	_filePath;		// dll file path, if this object is not global assembly
		private string	_name;			// assembly name
		private string	_version;		// assembly version
		private string	_culture;		// assembly culture
		private string	_publicKey;		// assembly public key token
		private string	_status;		// indicates the resolution of this assembly. "OK" if it could be resolved.

		private Assembly _assembly;	// cached assembly

		/// <summary>
		/// Set from outside; Read and Write do not serialize it.
		/// </summary>
		private IStringDictionary _extraProperties;

		// --------------------------------------------------------------------------
		// accessor
		// --------------------------------------------------------------------------
		internal bool		FromGAC		{ get{ return _fromGAC; }}
		internal string		Alias		{ get{ return _alias; }}
		internal string		FilePath	{ get{ return _filePath; }}
		internal string		Name		{ get{ return _name; }}
		internal string		Version		{ get{ return _version; }}
		internal string		Culture		{ get{ return _culture; }}
		internal string		PublicKeyToken	{ get{ return _publicKey; }}
		internal string		Status		{ get{ return _status; }}

		internal Assembly	Assembly	{ get{ return _assembly; }}
		internal bool		IsLoaded	{ get{ return null != _assembly; }}

		internal IStringDictionary ExtraProperties 
		{ 
			get{ return _extraProperties; }
			set{ this._extraProperties = value; }
		}

		#region Constructor
		// --------------------------------------------------------------------------
		// Enable the handler (needed for loading embedded resources)
		// --------------------------------------------------------------------------
		static AssemblyInformation()
		{
			// A static constructor runs once per application domain before the type is first used,
			// so the handler is attached exactly once and is in place before any factory call.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(resolveAssembly);
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Status stays null here until a factory or Read sets it.
		/// </summary>
		private AssemblyInformation(bool fromGAC, string alias, string filePath, 
			string name, string version, string culture, string publicKey)
		{
			this._fromGAC	= fromGAC;
			this._alias		= alias;
			this._filePath	= filePath;
			this._name		= name;
			this._version	= version;
			this._culture	= culture;
			this._publicKey = publicKey;
		}
		#endregion

		#region Factory method
		/// <summary>
		/// Rewrites the path through PathFinder.ReplaceOZHOME before loading. On any exception the
		/// object is still returned, with Assembly null and Status holding the exception message.
		/// </summary>
		internal static AssemblyInformation Create(string alias, string filePath)
		{
			AssemblyInformation obj = new AssemblyInformation(false, alias, filePath, "", "", "", "");

			try
			{
				if( _logger.IsDebugEnabled ) 
					_logger.Debug("Loading assembly " + alias + " from " + filePath);

				obj._assembly	= Assembly.LoadFile(PathFinder.ReplaceOZHOME(filePath));
				obj._status		= "OK";
				_logger.Info("Success to load assembly; " + alias);
			}
			catch( Exception ex )
			{
				string reason = "Failed to load assembly file.";
				_logger.Error(alias, reason, ex); 
				obj._status = ex.Message;
			}

			return obj;
		}

		/// <summary>
		/// Loads by display name. An empty name is thrown into the local catch, so it also ends
		/// with Status set to the fixed reason text, not the exception message as in the path
		/// overload.
		/// </summary>
		internal static AssemblyInformation Create(string alias, string name, string version, string culture, string publicKey)
		{
			AssemblyInformation obj = new AssemblyInformation(true, alias, "", name, version, culture, publicKey);

			try
			{
				if( OZString.IsNullOrEmpty(name)) 
					throw new Exception("Assembly name must not be null string");

				string assemblyName = name + 
					", Version=" + version + 
					", PublicKeyToken=" + publicKey + 
					", Culture=" + culture;

				if( _logger.IsDebugEnabled ) 
					_logger.Debug("Loading assembly " + alias + " from " + assemblyName);

				obj._assembly = Assembly.Load(assemblyName);
				obj._status		= "OK";
				_logger.Info("Success to load assembly; " + alias);
			}
			catch( Exception ex )
			{
				string reason = "Failed to load global assembly.";
				_logger.Error(alias, reason, ex);
				obj._status = reason;
			}

			return obj;
		}
		#endregion

		#region ITransportable
		/// <summary>
		/// Reads fields in the same order Write emits them: alias, status, the flag, then either
		/// the four name parts or the file path, depending on the flag just read.
		/// </summary>
		public void Read(OZDataStream input)
		{
			_alias	= input.ReadString();
			_status	= input.ReadString();
			_fromGAC= input.ReadBoolean();
			if( _fromGAC )
			{
				_name		= input.ReadString();
				_version	= input.ReadString();
				_culture	= input.ReadString();
				_publicKey	= input.ReadString();
			}
			else
				_filePath	= input.ReadString();
		}

		public void Write(OZDataStream output)
		{
			output.WriteString(_alias);
			output.WriteString(_status);
			output.WriteBoolean(_fromGAC);
			if( _fromGAC )
			{
				output.WriteString(_name);
				output.WriteString(_version);
				output.WriteString(_culture);
				output.WriteString(_publicKey);
			}
			else
				output.WriteString(_filePath);
		}
		#endregion

		// --------------------------------------------------------------------------
		// Assembly handler for embedded resources.
		// --------------------------------------------------------------------------
		private static Hashtable assemblyCache = new Hashtable();
		/// <summary>
		/// Runs whenever the runtime fails to bind an assembly name. Names starting with the
		/// serializer assembly prefix are declined at once with null.
		/// </summary>
		private static Assembly resolveAssembly(object sender, ResolveEventArgs args)
		{
			// name of the generated serializer dll
			if ( args.Name.StartsWith("OZServer.NET.XmlSerializers") )
				return null;
            
			// The whole lookup holds one lock on the shared cache, so concurrent resolutions of
			// different names run one at a time.
			lock ( assemblyCache.SyncRoot ) {
			// already checked
			if ( assemblyCache.Contains(args.Name) ) 
				return assemblyCache[args.Name] as Assembly;

			if (_logger.IsDebugEnabled) 
				_logger.Debug("Couldn't resolve assembly. Loading " + args.Name);

			// Storing null before trying marks the name as checked. If Assembly.Load below raises
			// this event again for the same name on this thread, the reentrant lock lets it in and
			// the Contains check returns null instead of recursing. A failed name also stays
			// cached as null.
			assemblyCache[args.Name] = null;

			bool found = false;

			try {
				// There is no break, so if several loaded assemblies share the full name, the last
				// one enumerated is cached.
				foreach(Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
					if (assembly.FullName == args.Name) {
						assemblyCache[args.Name] = assembly;
						found = true;
					}
				}

				if (!found)
					assemblyCache[args.Name] = Assembly.Load(args.Name);

				if ( _logger.IsDebugEnabled ) 
					_logger.Debug("Success to resolve assembly. " + args.Name);
			}
			catch(Exception e)
			{
				_logger.Error("Failed to resolve assembly. " + e.Message);
			}

			// Null when neither the scan nor the load produced an assembly.
			return assemblyCache[args.Name] as Assembly;
			}
		}
	}
}
