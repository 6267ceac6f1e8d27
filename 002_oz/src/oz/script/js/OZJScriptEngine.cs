/*
 * Hosts the JScript Active Scripting engine. The constructor creates the engine, registers this
 * object as its site and initializes the parser that matches the process bitness. Callers register
 * named objects with AddGlobalItem, then assign ScriptCode, which parses the text, connects the
 * engine and fetches its dispatch object; Run then calls script functions by name on that object.
 * The engine calls back into the site methods for named items and errors, which store exception
 * details, source line and position for the read-only properties, and Release closes the engine
 * and frees the COM object.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Reflection;

using oz.util;
using oz.framework.log;

namespace oz.script.js
{
    /**
	 * JScript Active Scripting 엔진을 랩핑한 클래스
	 */
	class OZJScriptEngine : IActiveScriptSite 
	{
		private static readonly OZLog log = OZLogManager.GetLogger( "JScript" );

		private readonly JScriptEngine Engine;
		private readonly IActiveScript Script;
		private readonly IActiveScriptParse32 ParseX86;
		private readonly IActiveScriptParse64 ParseX64;
		private ScriptDispatch Pcode;
		private IDictionary _globalItems;
		/// <summary>
		/// Filled by parsing, termination or error callbacks; the latest writer wins, and the
		/// Exception property exposes it.
		/// </summary>
		private EXCEPINFO _exceptionInfo;
		private string _line;
		private uint SourceContext;
		private uint LineNum;
		private int CharPos;

		internal EXCEPINFO Exception 
		{ 
			get { 
				return _exceptionInfo; 
			} 
		} 

		internal string Line 
		{ 
			get { 
				return _line; 
			} 
		} 

		internal uint LineNumber 
		{ 
			get { 
				return LineNum; 
			} 
		} 

		internal int CharPosition 
		{ 
			get { 
				return CharPos; 
			} 
		} 

		internal OZJScriptEngine() 
		{ 
			_globalItems = new Hashtable();
			Engine = new JScriptEngine(); 

			Script = Engine as IActiveScript; 
			Script.SetScriptSite(this);

			// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so only one of ParseX86
			// and ParseX64 is set; ScriptCode tests ParseX86 for null to pick the same one.
			if (IntPtr.Size == 4)
			{
				ParseX86 = (IActiveScriptParse32) Engine;
				ParseX86.InitNew();
			}
			else
			{
				ParseX64 = (IActiveScriptParse64) Engine;
				ParseX64.InitNew();
			}
		} 

		internal void Release() 
		{ 
			Script.Close();
			if (Marshal.IsComObject(Engine)) Marshal.ReleaseComObject(Engine); 
		} 

		internal void AddGlobalItem(string name, object instance) 
		{ 
			// The object is stored before AddNamedItem so GetItemInfo can hand it to the engine
			// when asked; assigning by key replaces any earlier object of the same name.
			_globalItems[name] = instance; 
			Script.AddNamedItem(name, ScriptItemFlags.DefaultAttributes | ScriptItemFlags.IsSource | ScriptItemFlags.IsVisible); 
		} 
		internal string ScriptCode
		{ 
			set {
				object result;

				if (ParseX86 != null)
				{
					ParseX86.ParseScriptText(value,null,null,null,IntPtr.Zero,0,ScriptTextFlags.IsVisible|ScriptTextFlags.IsExpression,out result,out _exceptionInfo);
				}
				else
				{
					ParseX64.ParseScriptText(value,null,null,null,IntPtr.Zero,0,ScriptTextFlags.IsVisible|ScriptTextFlags.IsExpression,out result,out _exceptionInfo);
				}
				// Moving to Connected runs the parsed code, and only then does GetScriptDispatch
				// yield the object that Run invokes functions on.
				Script.SetScriptState(ScriptState.Connected); 
				Script.GetScriptDispatch(null, out Pcode); 		 		 
			} 
		} 

		internal object Run(string functionName, params object[] @params) 
		{ 
			if (log.IsDebugEnabled)
			{
				log.Debug("Running function - " + functionName);
			}
            // Late-bound call on the script's dispatch object; Pcode stays null until ScriptCode
            // is assigned, so Run must come after it.
            return this.Pcode.GetType().InvokeMember(functionName, BindingFlags.InvokeMethod, null, Pcode, @params);
        }
        #region IActiveScriptSite Members

		public void GetLCID(out int lcid)
		{
			lcid = 0;
		}

		public void GetItemInfo(string name, ScriptInfoFlags returnMask, object[] item, IntPtr[] typeInfo)
		{
			// A name not registered through AddGlobalItem leaves item untouched.
			if (_globalItems.Contains(name))
				item[0] = _globalItems[name];
		}

		public void GetDocVersionString(out string version)
		{
			version = null;
		}

		private void DisplayError()
		{
			log.Error(string.Format("Error Occurred at [Line {0}, Column{1}] {2}{3}Description : {4}{5}Reference : {6}", LineNum, CharPos, _exceptionInfo.bstrSource, Environment.NewLine, _exceptionInfo.bstrDescription, Environment.NewLine, _exceptionInfo.bstrHelpFile));
		}

		public void OnScriptTerminate(object result, EXCEPINFO exceptionInfo)
		{
			// Termination gives no source position, so DisplayError prints the line and column
			// left over from the last OnScriptError.
			_exceptionInfo = exceptionInfo;
			DisplayError();
		}

		public void OnStateChange(ScriptState scriptState)
		{
		}

		public void OnScriptError(IActiveScriptError scriptError)
		{
			// Details are captured before logging, so Exception, Line, LineNumber and CharPosition
			// all reflect the most recent script error.
			scriptError.GetExceptionInfo(out _exceptionInfo);

			scriptError.GetSourceLineText(out _line);
			scriptError.GetSourcePosition(out SourceContext, out LineNum, out CharPos);

			DisplayError();
		}

		public void OnEnterScript()
		{
		}

		public void OnLeaveScript()
		{
		}
		#endregion	
	} 
}
