/*
 * Hands cursor-parameter creation to a class looked up by name in the assembly registered as
 * OracleManagedDataReader, then calls its AddCursorParameter through reflection.
 */
using System;
using System.Data;
using ReflectionUtil = oz.dms.ReflectionUtility;
using ServerContext = zWjZ;

namespace oz.dm.meta
{
	public sealed class OracleManagedParameterGenerator : ParameterGenerator
	{
		public override void AddCursorParameter(IDbCommand command, String name, ParameterDirection direction)
		{
			// With throwOnError and ignoreCase both true, GetType matches the name regardless of
			// case and throws rather than returning null when the type is absent.
			Type clazz = ServerContext.AssemblyManager.Assemblies["OracleManagedDataReader"].Assembly.GetType("oz.oracleManaged.Parameter", true, true);
			Object instance = Activator.CreateInstance(clazz);
			Object[] args;

			// Arguments are packed as command, direction, name, which is not this method's own
			// order; the invoked method must accept exactly that sequence.
			args = new object[3]
			{
				command,
				direction,
				name
			}; ReflectionUtil.InvokeMethod(instance, "AddCursorParameter", args);
		}
	}
}
