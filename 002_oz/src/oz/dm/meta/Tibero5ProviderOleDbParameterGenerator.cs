/*
 * Forwards cursor-parameter setup to OleDbTbrExecute, resolved by name from the OZTibero5DbAccess
 * assembly known to the server, and invoked through reflection.
 */
using System;
using System.Data;
using ReflectionUtil = oz.dms.ReflectionUtility;
using ServerContext = zWjZ;

namespace oz.dm.meta
{
	public sealed class Tibero5ProviderOleDbParameterGenerator : ParameterGenerator
	{
		public override void AddCursorParameter(IDbCommand command, String name, ParameterDirection direction)
		{
			// A fresh instance is created on every call, which needs a public parameterless
			// constructor; the case-insensitive lookup throws if the type cannot be found.
			Type clazz = ServerContext.AssemblyManager.Assemblies["OZTibero5DbAccess"].Assembly.GetType("OZTibero5.DbAccess.OleDbTbrExecute", true, true);
			Object instance = Activator.CreateInstance(clazz);
			Object[] args;

			// The array reaches AddCursorParameter as command, direction, name, a different order
			// from this method's parameters.
			args = new object[3]
			{
				command,
				direction,
				name
			}; ReflectionUtil.InvokeMethod(instance, "AddCursorParameter", args);
		}
	}
}
