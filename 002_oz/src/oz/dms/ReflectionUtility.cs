/*
 * Static reflection helpers on an object's runtime type. They find the first public method or
 * property that carries a given attribute, and get, set or invoke public instance members by name
 * through Type.InvokeMember. Each helper throws ArgumentException on a null target. The one-out
 * overloads call the two-out ones and discard the attribute.
 */
using System;
using System.Reflection;
using oz.framework.cp.udds.standard;
using oz.framework.cp.request;
using oz.framework.log;
using oz.framework.errorcode;
using oz.util;

namespace oz.dms
{
	internal class ReflectionUtility
	{
		internal static bool GetAttribute(object target, Type attrType, out MethodInfo mi)
		{
			Attribute attr;
			return GetAttribute(target, attrType, out mi, out attr);
		}

		/// <summary>
		/// Stops at the first method, in the order GetMethods yields them, that has at least one
		/// matching attribute, inherited ones included; attr is that method's first match. With no
		/// match, both outs stay null and the method returns false.
		/// </summary>
		internal static bool GetAttribute(object target, Type attrType, out MethodInfo mi, out Attribute attr)
		{
			if (target == null) throw new ArgumentException("Parameter must not be null");

			mi = null;
			attr = null;

			foreach(MethodInfo m in target.GetType().GetMethods())
			{
				object[] attrs = m.GetCustomAttributes(attrType, true);
				if( !OZCollection.IsNullOrEmpty(attrs) )
				{
					mi = m;
					attr = attrs[0] as Attribute;
					return true;
				}
			}

			return false;
		}

		internal static bool GetAttribute(object target, Type attrType, out PropertyInfo pi)
		{
			Attribute attr;
			return GetAttribute(target, attrType, out pi, out attr);
		}

		/// <summary>
		/// Same search as the method overload, over public properties.
		/// </summary>
		internal static bool GetAttribute(object target, Type attrType, out PropertyInfo pi, out Attribute attr)
		{
			if (target == null) throw new ArgumentException("Parameter must not be null");

			pi = null;
			attr = null;

			foreach(PropertyInfo m in target.GetType().GetProperties())
			{
				object[] attrs = m.GetCustomAttributes(attrType, true);
				if( !OZCollection.IsNullOrEmpty(attrs) )
				{
					pi = m;
					attr = attrs[0] as Attribute;
					return true;
				}
			}

			return false;
		}

		internal static void SetProperty(object target, string propertyName, object value)
		{
			if (target == null) throw new ArgumentException("parameter must not be null. ");

			Type type = target.GetType();
			// The binding flags reach only public instance properties, so static or non-public
			// ones are not found.
			type.InvokeMember(propertyName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty,
				null,
				target,
				new object[] { value });
		}

		internal static object GetProperty(object target, string propertyName)
		{
			if (target == null) throw new ArgumentException("parameter must not be null. ");

			Type type = target.GetType();
			return type.InvokeMember(propertyName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
				null,
				target,
				null);
		}

		/// <summary>
		/// parameters are passed as given, so the default binder picks the overload from their
		/// runtime types.
		/// </summary>
		internal static object InvokeMethod(object target, string methodName, params object[] parameters)
		{
			if (target == null) throw new ArgumentException("parameter must not be null. ");

			Type type = target.GetType();
			return type.InvokeMember(methodName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
				null,
				target,
				parameters);
		}
	}
}
