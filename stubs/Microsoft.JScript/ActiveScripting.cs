// Stands in for the Windows Active Scripting JScript engine (jscript.dll) and the activscp.h
// interfaces that oz.script.js.OZJScriptEngine hosts it through. They are declared in the
// namespace where OZJScriptEngine looks for them. JScriptEngine runs the script with Jint.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using Jint.Native;
using Microsoft.JScript;
#pragma warning disable 0618

namespace oz.script.js
{
	[Flags]
	public enum ScriptItemFlags : uint
	{
		None = 0x0,
		DefaultAttributes = 0x0,
		IsVisible = 0x2,
		IsSource = 0x4,
		GlobalMembers = 0x8,
		IsPersistent = 0x40,
		CodeOnly = 0x200,
		NoCode = 0x400,
	}

	[Flags]
	public enum ScriptInfoFlags : uint
	{
		None = 0x0,
		IUnknown = 0x1,
		ITypeInfo = 0x2,
	}

	public enum ScriptState : uint
	{
		Uninitialized = 0,
		Started = 1,
		Connected = 2,
		Disconnected = 3,
		Closed = 4,
		Initialized = 5,
	}

	[Flags]
	public enum ScriptTextFlags : uint
	{
		None = 0x0,
		DelayExecution = 0x1,
		IsVisible = 0x2,
		IsExpression = 0x20,
		IsPersistent = 0x40,
		HostManagesSource = 0x80,
	}

	public interface IActiveScriptSite
	{
		void GetLCID(out int lcid);
		void GetItemInfo(string name, ScriptInfoFlags returnMask, object[] item, IntPtr[] typeInfo);
		void GetDocVersionString(out string version);
		void OnScriptTerminate(object result, EXCEPINFO exceptionInfo);
		void OnStateChange(ScriptState scriptState);
		void OnScriptError(IActiveScriptError scriptError);
		void OnEnterScript();
		void OnLeaveScript();
	}

	public interface IActiveScriptError
	{
		void GetExceptionInfo(out EXCEPINFO exceptionInfo);
		void GetSourcePosition(out uint sourceContext, out uint lineNumber, out int characterPosition);
		void GetSourceLineText(out string sourceLine);
	}

	public interface IActiveScript
	{
		void SetScriptSite(IActiveScriptSite site);
		void SetScriptState(ScriptState state);
		void GetScriptState(out ScriptState state);
		void Close();
		void AddNamedItem(string name, ScriptItemFlags flags);
		void GetScriptDispatch(string itemName, out ScriptDispatch dispatch);
	}

	public interface IActiveScriptParse32
	{
		void InitNew();
		void ParseScriptText(string code, string itemName, object context, string delimiter, IntPtr sourceContextCookie, uint startingLineNumber, ScriptTextFlags flags, out object result, out EXCEPINFO exceptionInfo);
	}

	public interface IActiveScriptParse64
	{
		void InitNew();
		void ParseScriptText(string code, string itemName, object context, string delimiter, IntPtr sourceContextCookie, uint startingLineNumber, ScriptTextFlags flags, out object result, out EXCEPINFO exceptionInfo);
	}

	/// <summary>
	/// The script's global functions. GetType() returns a type whose InvokeMember calls the
	/// script function of that name, as Type.InvokeMember does on the COM dispatch object.
	/// </summary>
	public sealed class ScriptDispatch
	{
		private readonly JScriptEngine m_engine;
		private readonly Type m_type;

		internal ScriptDispatch(JScriptEngine engine)
		{
			m_engine = engine;
			m_type = new DispatchType(this);
		}

		public new Type GetType()
		{
			return m_type;
		}

		private sealed class DispatchType : TypeDelegator
		{
			private readonly ScriptDispatch m_owner;

			internal DispatchType(ScriptDispatch owner) : base(typeof(ScriptDispatch))
			{
				m_owner = owner;
			}

			public override object InvokeMember(string name, BindingFlags invokeAttr, Binder binder, object target, object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] namedParameters)
			{
				return m_owner.m_engine.Call(name, args ?? new object[0]);
			}
		}
	}

	/// <summary>JScript engine (Active Scripting) run on Jint.</summary>
	public sealed class JScriptEngine : IActiveScript, IActiveScriptParse32, IActiveScriptParse64
	{
		private IActiveScriptSite m_site;
		private Jint.Engine m_jint;
		private readonly ArrayList m_items = new ArrayList();
		private ScriptState m_state = ScriptState.Uninitialized;

		public void InitNew()
		{
			m_jint = JintBridge.NewEngine();
			m_state = ScriptState.Initialized;
		}

		public void SetScriptSite(IActiveScriptSite site)
		{
			m_site = site;
		}

		/// <summary>
		/// This only records the state and tells the site. The JScript engine also acts on it, for
		/// example by running code held back with DelayExecution when the state becomes Started.
		/// Here ParseScriptText runs code at once, whatever its flags.
		/// </summary>
		public void SetScriptState(ScriptState state)
		{
			m_state = state;
			if (m_site != null)
				m_site.OnStateChange(state);
		}

		public void GetScriptState(out ScriptState state)
		{
			state = m_state;
		}

		public void Close()
		{
			m_jint = null;
			m_items.Clear();
			m_state = ScriptState.Closed;
		}

		/// <summary>
		/// flags are ignored. An item's members become globals here only when its name is empty
		/// (see BindItems), whereas JScript goes by the GlobalMembers flag.
		/// </summary>
		public void AddNamedItem(string name, ScriptItemFlags flags)
		{
			m_items.Add(name);
		}

		/// <summary>
		/// itemName is ignored: the dispatch always calls the script's global functions, whereas
		/// the JScript engine returns the dispatch of the named item when a name is given.
		/// </summary>
		public void GetScriptDispatch(string itemName, out ScriptDispatch dispatch)
		{
			dispatch = new ScriptDispatch(this);
		}

		/// <summary>Binds the named items, then runs the text as global code.</summary>
		public void ParseScriptText(string code, string itemName, object context, string delimiter, IntPtr sourceContextCookie, uint startingLineNumber, ScriptTextFlags flags, out object result, out EXCEPINFO exceptionInfo)
		{
			result = null;
			exceptionInfo = new EXCEPINFO();
			if (m_jint == null)
				InitNew();
			BindItems();
			try
			{
				m_site?.OnEnterScript();
				m_jint.Execute(code ?? string.Empty);
				result = JintBridge.ToClr(m_jint.GetCompletionValue());
			}
			catch (Exception e)
			{
				exceptionInfo = Fail(e, code);
				throw new COMException(exceptionInfo.bstrDescription, (Exception)JintBridge.Unwrap(e));
			}
			finally
			{
				m_site?.OnLeaveScript();
			}
		}

		private void BindItems()
		{
			foreach (string name in m_items)
			{
				object[] item = new object[1];
				if (m_site != null)
					m_site.GetItemInfo(name, ScriptInfoFlags.IUnknown, item, null);
				JsValue value = JintBridge.FromClr(m_jint, item[0]);
				if (!string.IsNullOrEmpty(name))
				{
					m_jint.SetValue(name, value);
					continue;
				}
				// The unnamed item's members become global functions and variables.
				ReflectObjectInstance members = value.IsObject() ? value.AsObject() as ReflectObjectInstance : null;
				if (members == null)
					continue;
				foreach (string method in members.MethodNames)
				{
					string methodName = method;
					m_jint.SetValue(methodName, new Jint.Runtime.Interop.ClrFunctionInstance(m_jint, (thisObj, args) => members.Invoke(methodName, args)));
				}
				foreach (string property in members.PropertyNames)
					m_jint.SetValue(property, members.GetProperty(property));
			}
			m_items.Clear();
		}

		/// <summary>Calls a global script function, as the dispatch object's InvokeMember.</summary>
		internal object Call(string name, object[] args)
		{
			JsValue[] values = new JsValue[args.Length];
			for (int i = 0; i < args.Length; i++)
				values[i] = JintBridge.FromClr(m_jint, args[i]);
			try
			{
				m_site?.OnEnterScript();
				return JintBridge.ToClr(m_jint.Invoke(name, values));
			}
			catch (Exception e)
			{
				EXCEPINFO info = Fail(e, null);
				throw new COMException(info.bstrDescription, (Exception)JintBridge.Unwrap(e));
			}
			finally
			{
				m_site?.OnLeaveScript();
			}
		}

		private EXCEPINFO Fail(Exception e, string code)
		{
			e = (Exception)JintBridge.Unwrap(e);
			ScriptError error = new ScriptError(e, code);
			if (m_site != null)
				m_site.OnScriptError(error);
			return error.Info;
		}

		private sealed class ScriptError : IActiveScriptError
		{
			internal EXCEPINFO Info;
			private readonly uint m_line;
			private readonly int m_column;
			private readonly string m_text;

			internal ScriptError(Exception e, string code)
			{
				Info = new EXCEPINFO();
				Info.bstrSource = "Microsoft JScript runtime error";
				Info.bstrDescription = e.Message;
				Info.bstrHelpFile = string.Empty;
				Jint.Runtime.JavaScriptException js = e as Jint.Runtime.JavaScriptException;
				if (js != null)
				{
					m_line = (uint)Math.Max(0, js.LineNumber - 1);
					m_column = js.Column;
					if (js.Error != null && js.Error.IsObject())
						Info.bstrDescription = Convert.ToString(JintBridge.ToClr(js.Error.AsObject().Get("message")));
				}
				else if (e is Jint.Parser.ParserException)
				{
					Info.bstrSource = "Microsoft JScript compilation error";
					Jint.Parser.ParserException pe = (Jint.Parser.ParserException)e;
					m_line = (uint)Math.Max(0, pe.LineNumber - 1);
					m_column = pe.Column;
					Info.bstrDescription = pe.Description ?? e.Message;
				}
				if (code != null)
				{
					string[] lines = code.Split('\n');
					if (m_line < lines.Length)
						m_text = lines[m_line];
				}
			}

			public void GetExceptionInfo(out EXCEPINFO exceptionInfo)
			{
				exceptionInfo = Info;
			}

			public void GetSourcePosition(out uint sourceContext, out uint lineNumber, out int characterPosition)
			{
				// This is always 0 here, whereas JScript gives back the sourceContextCookie passed
				// to ParseScriptText. The line is counted from the start of the parsed text alone,
				// and startingLineNumber is not used.
				sourceContext = 0;
				lineNumber = m_line;
				characterPosition = m_column;
			}

			public void GetSourceLineText(out string sourceLine)
			{
				sourceLine = m_text;
			}
		}
	}
}
