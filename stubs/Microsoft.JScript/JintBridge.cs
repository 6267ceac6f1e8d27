// Part of the Microsoft.JScript stand-in: converts between Jint values and the CLR values the
// server code expects from JScript (int/double/string/bool/DateTime, ArrayObject, JSObject), and
// shows IReflect objects (the server's OZJSWrapper) to scripts by their script member names.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime.Descriptors;
using Jint.Runtime.Interop;

namespace Microsoft.JScript
{
	internal static class JintBridge
	{
		internal static Engine NewEngine()
		{
			Converter converter = new Converter();
			Engine engine = new Engine(options => options.AddObjectConverter(converter));
			converter.Engine = engine;
			return engine;
		}

		/// <summary>Lets values returned by CLR methods reach scripts the same way.</summary>
		private sealed class Converter : IObjectConverter
		{
			internal Engine Engine;

			public bool TryConvert(object value, out JsValue result)
			{
				result = null;
				if (Engine == null)
					return false;
				if (value is ScriptObject || (value is IReflect && !(value is Type)) || ClrObjectInstance.Wraps(value))
				{
					result = FromClr(Engine, value);
					return true;
				}
				return false;
			}
		}

		/// <summary>Value a script sees for a CLR value.</summary>
		internal static JsValue FromClr(Engine engine, object value)
		{
			// null and Missing reach the script as null here. In JScript, an empty VARIANT, which
			// is what a null CLR value becomes over COM, is seen as undefined, and only DBNull
			// (VT_NULL) is seen as null.
			if (value == null || value is DBNull || value is Missing)
				return JsValue.Null;
			if (value is JsValue)
				return (JsValue)value;
			if (value is ArrayObject)
			{
				ArrayObject array = (ArrayObject)value;
				int n = Convert.ToInt32(array.length);
				JsValue[] items = new JsValue[n];
				for (int i = 0; i < n; i++)
					items[i] = FromClr(engine, array[i]);
				return engine.Array.Construct(items);
			}
			if (value is ScriptObject)
			{
				ObjectInstance obj = engine.Object.Construct(Jint.Runtime.Arguments.Empty);
				foreach (DictionaryEntry entry in ((ScriptObject)value).m_fields)
					obj.Put((string)entry.Key, FromClr(engine, entry.Value), false);
				return obj;
			}
			if (value is IReflect && !(value is Type))
				return new ReflectObjectInstance(engine, (IReflect)value);
			if (value is Array && !(value is byte[]))
			{
				Array source = (Array)value;
				JsValue[] items = new JsValue[source.Length];
				for (int i = 0; i < items.Length; i++)
					items[i] = FromClr(engine, source.GetValue(i));
				return engine.Array.Construct(items);
			}
			if (value is Enum)
				return new JsValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			if (ClrObjectInstance.Wraps(value))
				return new ClrObjectInstance(engine, value);
			return JsValue.FromObject(engine, value);
		}

		/// <summary>Value the CLR side gets for a script value, as JScript would pass it.</summary>
		internal static object ToClr(JsValue value)
		{
			if (value == null || value.IsUndefined() || value.IsNull())
				return null;
			if (value.IsBoolean())
				return value.AsBoolean();
			if (value.IsString())
				return value.AsString();
			if (value.IsNumber())
			{
				double d = value.AsNumber();
				if (d == Math.Floor(d) && d >= int.MinValue && d <= int.MaxValue && !(d == 0 && double.IsNegativeInfinity(1 / d)))
					return (int)d;
				return d;
			}
			if (value.IsDate())
				return value.AsDate().ToDateTime();
			ObjectInstance obj = value.AsObject();
			if (obj is ReflectObjectInstance)
				return ((ReflectObjectInstance)obj).Target;
			if (obj is ClrObjectInstance)
				return ((ClrObjectInstance)obj).Target;
			if (obj is ObjectWrapper)
				return ((ObjectWrapper)obj).Target;
			if (value.IsArray())
			{
				ArrayObject array = new ArrayObject();
				uint n = (uint)obj.Get("length").AsNumber();
				for (uint i = 0; i < n; i++)
					array[(int)i] = ToClr(obj.Get(i.ToString(CultureInfo.InvariantCulture)));
				return array;
			}
			if (obj is Jint.Native.Function.FunctionInstance)
				return obj;
			// A plain script object reaches the CLR side as a JSObject copy of its enumerable own
			// properties. What the CLR side writes into that copy does not reach the script
			// object; only arrays in argument positions are copied back by CopyBack. JScript
			// instead hands over a reference to the object itself.
			JSObject result = new JSObject();
			foreach (var property in obj.GetOwnProperties())
			{
				if (property.Value.Enumerable == true)
					result[property.Key] = ToClr(obj.Get(property.Key));
			}
			return result;
		}

		internal static object[] ToClr(JsValue[] values)
		{
			object[] result = new object[values.Length];
			for (int i = 0; i < values.Length; i++)
				result[i] = ToClr(values[i]);
			return result;
		}

		/// <summary>
		/// Script arrays are passed by reference in JScript: what the CLR side stored in the
		/// ArrayObject it was given goes back into the script's array.
		/// </summary>
		internal static void CopyBack(JsValue[] args, object[] values)
		{
			for (int i = 0; i < args.Length && i < values.Length; i++)
			{
				ArrayObject array = values[i] as ArrayObject;
				if (array == null || args[i] == null || !args[i].IsArray())
					continue;
				ObjectInstance target = args[i].AsObject();
				int n = Convert.ToInt32(array.length);
				for (int j = 0; j < n; j++)
					target.Put(j.ToString(CultureInfo.InvariantCulture), FromClr(target.Engine, array[j]), false);
				target.Put("length", new JsValue(n), false);
			}
		}

		internal static object Unwrap(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			return e;
		}
	}

	/// <summary>
	/// A CLR object implementing IReflect, seen by scripts through its IReflect members: methods by
	/// GetMethods() names, properties by GetProperties() names, all called with InvokeMember.
	/// </summary>
	internal sealed class ReflectObjectInstance : ObjectInstance
	{
		internal readonly IReflect Target;
		private Hashtable m_methods;
		private Hashtable m_properties;

		internal ReflectObjectInstance(Engine engine, IReflect target) : base(engine)
		{
			Target = target;
			Prototype = engine.Object.PrototypeObject;
			Extensible = true;
		}

		public override string Class
		{
			get { return "Object"; }
		}

		private void Load()
		{
			if (m_methods != null)
				return;
			m_methods = new Hashtable();
			m_properties = new Hashtable();
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
			MethodInfo[] methods = Target.GetMethods(flags);
			if (methods != null)
				foreach (MethodInfo method in methods)
					if (method != null)
						m_methods[method.Name] = method;
			PropertyInfo[] properties = Target.GetProperties(flags);
			if (properties != null)
				foreach (PropertyInfo property in properties)
					if (property != null)
						m_properties[property.Name] = property;
		}

		internal IEnumerable MethodNames
		{
			get { Load(); return new ArrayList(m_methods.Keys); }
		}

		internal IEnumerable PropertyNames
		{
			get { Load(); return new ArrayList(m_properties.Keys); }
		}

		internal JsValue Invoke(string name, JsValue[] args)
		{
			object[] values = JintBridge.ToClr(args);
			object result = Target.InvokeMember(name, BindingFlags.InvokeMethod, null, Target, values, null, CultureInfo.InvariantCulture, null);
			JintBridge.CopyBack(args, values);
			return JintBridge.FromClr(Engine, result);
		}

		internal JsValue GetProperty(string name)
		{
			object result = Target.InvokeMember(name, BindingFlags.GetProperty, null, Target, new object[0], null, CultureInfo.InvariantCulture, null);
			return JintBridge.FromClr(Engine, result);
		}

		internal void SetProperty(string name, JsValue value)
		{
			Target.InvokeMember(name, BindingFlags.SetProperty, null, Target, new object[] { JintBridge.ToClr(value) }, null, CultureInfo.InvariantCulture, null);
		}

		public override PropertyDescriptor GetOwnProperty(string propertyName)
		{
			Load();
			if (m_methods.ContainsKey(propertyName))
			{
				string name = propertyName;
				return new PropertyDescriptor(new ClrFunctionInstance(Engine, (thisObj, args) => Invoke(name, args)), false, false, false);
			}
			if (m_properties.ContainsKey(propertyName))
			{
				string name = propertyName;
				return new PropertyDescriptor(
					new ClrFunctionInstance(Engine, (thisObj, args) => GetProperty(name)),
					new ClrFunctionInstance(Engine, (thisObj, args) => { SetProperty(name, args.Length > 0 ? args[0] : JsValue.Undefined); return JsValue.Undefined; }),
					true, false);
			}
			return base.GetOwnProperty(propertyName);
		}

		public override void Put(string propertyName, JsValue value, bool throwOnError)
		{
			Load();
			if (m_properties.ContainsKey(propertyName))
			{
				SetProperty(propertyName, value);
				return;
			}
			base.Put(propertyName, value, throwOnError);
		}
	}
}
