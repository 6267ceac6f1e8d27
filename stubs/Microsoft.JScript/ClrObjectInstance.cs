// Part of the Microsoft.JScript stand-in: a .NET object handed to a script, seen as JScript sees
// a COM-visible .NET object through IDispatch. Its public methods and properties are script
// members; arguments are converted as JScript does (an omitted [Optional] parameter receives
// Missing.Value, a script object or array given for an object parameter arrives as JSObject or
// ArrayObject, and an array filled by the method is seen filled by the script).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime;
using Jint.Runtime.Descriptors;
using Jint.Runtime.Interop;

namespace Microsoft.JScript
{
	internal sealed class ClrObjectInstance : ObjectInstance
	{
		internal readonly object Target;
		private readonly Type m_type;

		internal ClrObjectInstance(Engine engine, object target) : base(engine)
		{
			Target = target;
			m_type = target.GetType();
			Prototype = engine.Object.PrototypeObject;
			Extensible = true;
		}

		/// <summary>Objects shown this way: class instances other than strings, delegates and types.</summary>
		internal static bool Wraps(object value)
		{
			if (value == null || value is string || value is Delegate || value is Type || value is JsValue || value is ObjectInstance)
				return false;
			if (value is ScriptObject || value is IReflect || value is Array)
				return false;
			Type type = value.GetType();
			return !type.IsPrimitive && !type.IsEnum && !(value is decimal) && !(value is DateTime)
				&& !(value is System.Dynamic.ExpandoObject);
		}

		public override string Class
		{
			get { return "Object"; }
		}

		private const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance;

		private MethodInfo[] Methods(string name)
		{
			ArrayList found = new ArrayList();
			foreach (MethodInfo method in m_type.GetMethods(Members))
				if (method.Name == name && !method.IsSpecialName)
					found.Add(method);
			if (found.Count == 0)
				foreach (MethodInfo method in m_type.GetMethods(Members))
					if (string.Equals(method.Name, name, StringComparison.OrdinalIgnoreCase) && !method.IsSpecialName)
						found.Add(method);
			return (MethodInfo[])found.ToArray(typeof(MethodInfo));
		}

		private PropertyInfo Property(string name)
		{
			PropertyInfo property = m_type.GetProperty(name, Members);
			return property != null && property.GetIndexParameters().Length == 0 ? property : null;
		}

		public override PropertyDescriptor GetOwnProperty(string propertyName)
		{
			if (Methods(propertyName).Length > 0)
			{
				string name = propertyName;
				return new PropertyDescriptor(new ClrFunctionInstance(Engine, (thisObj, args) => Invoke(name, args)), false, false, false);
			}
			PropertyInfo property = Property(propertyName);
			if (property != null)
			{
				return new PropertyDescriptor(
					new ClrFunctionInstance(Engine, (thisObj, args) => JintBridge.FromClr(Engine, Call(property.GetGetMethod(), new object[0]))),
					new ClrFunctionInstance(Engine, (thisObj, args) => { property.SetValue(Target, Argument(args.Length > 0 ? args[0] : JsValue.Undefined, property.PropertyType)); return JsValue.Undefined; }),
					true, false);
			}
			// A public field is a read-only snapshot here: a script assignment lands in a
			// script-side property, and the .NET field keeps its value. IDispatch on a COM-visible
			// .NET object exposes fields as settable properties.
			FieldInfo field = m_type.GetField(propertyName, Members);
			if (field != null)
				return new PropertyDescriptor(JintBridge.FromClr(Engine, field.GetValue(Target)), false, true, false);
			return base.GetOwnProperty(propertyName);
		}

		public override void Put(string propertyName, JsValue value, bool throwOnError)
		{
			PropertyInfo property = Property(propertyName);
			if (property != null && property.CanWrite)
			{
				property.SetValue(Target, Argument(value, property.PropertyType));
				return;
			}
			base.Put(propertyName, value, throwOnError);
		}

		private object Call(MethodInfo method, object[] values)
		{
			try
			{
				return method.Invoke(Target, values);
			}
			catch (TargetInvocationException e)
			{
				// A .NET exception is a script error the script can catch, with its message.
				Exception inner = (Exception)JintBridge.Unwrap(e);
				throw new JavaScriptException(Engine.Error, inner.Message);
			}
		}

		private JsValue Invoke(string name, JsValue[] args)
		{
			MethodInfo[] methods = Methods(name);
			// Exact parameter counts first, then methods with optional or params parameters.
			Array.Sort(methods, (a, b) => Rank(a, args.Length).CompareTo(Rank(b, args.Length)));
			foreach (MethodInfo method in methods)
			{
				object[] values = Bind(method.GetParameters(), args);
				if (values == null)
					continue;
				object result = Call(method, values);
				JintBridge.CopyBack(args, values);
				return method.ReturnType == typeof(void) ? JsValue.Undefined : JintBridge.FromClr(Engine, result);
			}
			throw new JavaScriptException(Engine.TypeError, "Object doesn't support this property or method: " + name);
		}

		private static int Rank(MethodInfo method, int count)
		{
			ParameterInfo[] parameters = method.GetParameters();
			bool paramArray = parameters.Length > 0 && parameters[parameters.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
			if (!paramArray && parameters.Length == count)
				return 0;
			return paramArray ? 2 : 1;
		}

		private object[] Bind(ParameterInfo[] parameters, JsValue[] args)
		{
			object[] values = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				ParameterInfo parameter = parameters[i];
				Type type = parameter.ParameterType.IsByRef ? parameter.ParameterType.GetElementType() : parameter.ParameterType;
				if (i == parameters.Length - 1 && parameter.IsDefined(typeof(ParamArrayAttribute), false))
				{
					Type element = type.GetElementType();
					int n = Math.Max(0, args.Length - i);
					Array rest = Array.CreateInstance(element, n);
					for (int j = 0; j < n; j++)
					{
						object value;
						if (!TryArgument(args[i + j], element, out value))
							return null;
						rest.SetValue(value, j);
					}
					values[i] = rest;
					return values;
				}
				if (i < args.Length)
				{
					object value;
					if (!TryArgument(args[i], type, out value))
						return null;
					values[i] = value;
				}
				else if (parameter.IsOptional)
				{
					values[i] = parameter.DefaultValue is DBNull ? Missing.Value : parameter.DefaultValue;
				}
				else
				{
					return null;
				}
			}
			return args.Length <= parameters.Length ? values : null;
		}

		private object Argument(JsValue value, Type type)
		{
			object result;
			if (!TryArgument(value, type, out result))
				throw new JavaScriptException(Engine.TypeError, "Type mismatch");
			return result;
		}

		private static bool TryArgument(JsValue value, Type type, out object result)
		{
			result = null;
			if (type == typeof(JsValue))
			{
				result = value;
				return true;
			}
			if (value == null || value.IsUndefined() || value.IsNull())
				return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
			Type plain = Nullable.GetUnderlyingType(type) ?? type;
			try
			{
				if (plain == typeof(string))
				{
					object clr = JintBridge.ToClr(value);
					if (clr is string || clr is int || clr is double || clr is bool)
					{
						result = TypeConverter.ToString(value);
						return true;
					}
					return false;
				}
				if (plain == typeof(bool))
				{
					result = TypeConverter.ToBoolean(value);
					return true;
				}
				if (plain.IsEnum)
				{
					result = value.IsString() ? Enum.Parse(plain, value.AsString(), true) : Enum.ToObject(plain, (long)TypeConverter.ToNumber(value));
					return true;
				}
				if (plain.IsPrimitive || plain == typeof(decimal))
				{
					if (!(value.IsNumber() || value.IsBoolean() || value.IsString()))
						return false;
					result = Convert.ChangeType(TypeConverter.ToNumber(value), plain, CultureInfo.InvariantCulture);
					return true;
				}
				if (plain == typeof(DateTime))
				{
					if (!value.IsDate())
						return false;
					result = value.AsDate().ToDateTime();
					return true;
				}
				object converted = JintBridge.ToClr(value);
				if (converted == null || plain.IsInstanceOfType(converted))
				{
					result = converted;
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
	}
}
