// Stands in for Microsoft.JScript (JScript .NET): the object model the server code reads and
// builds (ScriptObject, JSObject, ArrayObject, BooleanObject, GlobalObject, JSField) and Eval.
// Objects are plain ordered property bags; JintBridge converts them to and from Jint values.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Reflection;

namespace Microsoft.JScript
{
	/// <summary>A script object: named properties in insertion order; enumerates its names.</summary>
	public abstract class ScriptObject : IEnumerable
	{
		internal readonly OrderedDictionary m_fields = new OrderedDictionary();

		public object this[string name]
		{
			get { return m_fields.Contains(name) ? m_fields[name] : null; }
			set { m_fields[name] = value; }
		}

		public object this[int index]
		{
			get { return this[index.ToString(CultureInfo.InvariantCulture)]; }
			set { this[index.ToString(CultureInfo.InvariantCulture)] = value; }
		}

		public object this[double index]
		{
			get { return this[Convert.ToString(index, CultureInfo.InvariantCulture)]; }
			set { this[Convert.ToString(index, CultureInfo.InvariantCulture)] = value; }
		}

		/// <summary>One JSField per property.</summary>
		public virtual FieldInfo[] GetFields(BindingFlags bindingAttr)
		{
			FieldInfo[] fields = new FieldInfo[m_fields.Count];
			int i = 0;
			foreach (DictionaryEntry entry in m_fields)
				fields[i++] = new JSField(this, (string)entry.Key);
			return fields;
		}

		public IEnumerator GetEnumerator()
		{
			ArrayList names = new ArrayList(m_fields.Keys);
			return names.GetEnumerator();
		}
	}

	public class JSObject : ScriptObject
	{
		public JSObject()
		{
		}
	}

	/// <summary>Array: properties "0".."length-1".</summary>
	public class ArrayObject : JSObject
	{
		public virtual object length
		{
			get
			{
				int n = 0;
				foreach (DictionaryEntry entry in m_fields)
				{
					int i;
					if (int.TryParse((string)entry.Key, NumberStyles.None, CultureInfo.InvariantCulture, out i) && i >= n)
						n = i + 1;
				}
				return n;
			}
			set
			{
				int n = Convert.ToInt32(value);
				ArrayList drop = new ArrayList();
				foreach (DictionaryEntry entry in m_fields)
				{
					int i;
					if (int.TryParse((string)entry.Key, NumberStyles.None, CultureInfo.InvariantCulture, out i) && i >= n)
						drop.Add(entry.Key);
				}
				foreach (object key in drop)
					m_fields.Remove(key);
			}
		}
	}

	/// <summary>Boolean object; the server code also uses it as a bag of indexed booleans.</summary>
	public class BooleanObject : JSObject
	{
		internal bool m_value;
	}

	public sealed class JSField : FieldInfo
	{
		private readonly ScriptObject m_owner;
		private readonly string m_name;

		internal JSField(ScriptObject owner, string name)
		{
			m_owner = owner;
			m_name = name;
		}

		public override string Name { get { return m_name; } }
		public override Type DeclaringType { get { return m_owner.GetType(); } }
		public override Type ReflectedType { get { return m_owner.GetType(); } }
		public override Type FieldType { get { return typeof(object); } }
		public override FieldAttributes Attributes { get { return FieldAttributes.Public; } }
		public override RuntimeFieldHandle FieldHandle { get { throw new NotSupportedException(); } }
		public override object GetValue(object obj) { return m_owner[m_name]; }
		public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, CultureInfo culture) { m_owner[m_name] = value; }
		public override object[] GetCustomAttributes(bool inherit) { return new object[0]; }
		public override object[] GetCustomAttributes(Type attributeType, bool inherit) { return new object[0]; }
		public override bool IsDefined(Type attributeType, bool inherit) { return false; }
	}

	public sealed class BooleanConstructor
	{
		public BooleanObject CreateInstance(params object[] args)
		{
			BooleanObject obj = new BooleanObject();
			if (args != null && args.Length > 0)
				obj.m_value = Convert.ToBoolean(args[0]);
			return obj;
		}
	}

	public sealed class ArrayConstructor
	{
		public ArrayObject ConstructArray(object[] args)
		{
			ArrayObject array = new ArrayObject();
			if (args != null)
				for (int i = 0; i < args.Length; i++)
					array[i] = args[i];
			return array;
		}
	}

	public static class GlobalObject
	{
		public static readonly BooleanConstructor Boolean = new BooleanConstructor();
		public static readonly ArrayConstructor Array = new ArrayConstructor();
	}

	/// <summary>eval() of JScript .NET, run by Jint.</summary>
	public static class Eval
	{
		public static object JScriptEvaluate(object source, Microsoft.JScript.Vsa.VsaEngine engine)
		{
			string code = Convert.ToString(source, CultureInfo.InvariantCulture) ?? string.Empty;
			string trimmed = code.Trim();
			// An object literal at the start of a program would parse as a block.
			if (trimmed.StartsWith("{"))
				code = "(" + code + ")";
			lock (engine)
			{
				Jint.Native.JsValue value = engine.Jint.Execute(code).GetCompletionValue();
				// JScript gives a var statement the value of its initializer ("var json={...}").
				System.Text.RegularExpressions.Match var = System.Text.RegularExpressions.Regex.Match(trimmed, @"^var\s+([A-Za-z_$][\w$]*)\s*=");
				if ((value == null || value.IsUndefined()) && var.Success)
					value = engine.Jint.GetValue(var.Groups[1].Value);
				return JintBridge.ToClr(value);
			}
		}
	}
}

namespace Microsoft.JScript.Vsa
{
	/// <summary>Script engine of JScript .NET; here a Jint engine.</summary>
	public class VsaEngine
	{
		internal readonly Jint.Engine Jint;

		private VsaEngine()
		{
			Jint = Microsoft.JScript.JintBridge.NewEngine();
		}

		public static VsaEngine CreateEngine()
		{
			return new VsaEngine();
		}
	}
}
