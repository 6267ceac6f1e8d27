/*
 * Converts values passed from JScript into typed .NET arrays and back, and reads or writes single
 * elements of such values. Each helper first checks for a managed JScript object, then for a COM
 * object reached through late-bound "length", index-name and "push" members, and otherwise falls
 * back to an empty array, null or no action. Evaluate decides from an event ID whether a script's
 * return value counts as handled, and IsNull and IsNotNull treat Missing.Value the same as null.
 */
using System;
using System.Reflection;

using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.policy;
using oz.script.js.builtin.common;

namespace OZServer.JScript
{
    /// <summary>
    /// Handling JScript variable Array. 
    /// </summary>
    internal sealed class ClientQuery
    {
        /// <summary>
        /// Shared empty argument lists passed to InvokeMember for property reads that take no
        /// arguments; BOOL_NULL is the empty result UnwrapBoolArray returns for unsupported input.
        /// </summary>
        private static readonly object[] OBJ_NULL = new object[] { };
        private static readonly String[] STR_NULL = new String[] { };
        private static readonly bool[] BOOL_NULL = new bool[] { };


        /// <summary>
        /// Returns one bool per element, each converted with Convert.ToBoolean; a null or
        /// unrecognised input yields the shared empty array rather than null.
        /// </summary>
        internal static bool[] UnwrapBoolArray(Object obj)
        {
            bool[] ret = null;
            if (obj is Microsoft.JScript.BooleanObject)
            {
                Microsoft.JScript.BooleanObject arr = (Microsoft.JScript.BooleanObject)obj;
                // The element count here comes from the object's reflected instance fields, public
                // and non-public, not from a length property.
                int n = arr.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length;
                ret = new bool[n];
                for (int i = 0; i < n; i++)
                    ret[i] = Convert.ToBoolean(arr[i]);
            }
            else if (obj != null && System.Runtime.InteropServices.Marshal.IsComObject(obj))
            {
                // COM arrays are read by late binding: "length" gives the count, and each element
                // is fetched as a property named by its index, so "0", "1" and so on.
                int n = (int)obj.GetType().InvokeMember("length", BindingFlags.GetProperty, null, obj, OBJ_NULL);
                ret = new bool[n];
                for (int i = 0; i < n; i++)
                    ret[i] = Convert.ToBoolean(obj.GetType().InvokeMember(i.ToString(), BindingFlags.GetProperty, null, obj, OBJ_NULL));
            }
            else
                return BOOL_NULL;

            return ret;
        }

        internal static String[] UnwrapStringArray(Object obj)
        {
            return (String[])Unwrap(obj, typeof(String));
        }

        internal static OZBinary[] UnwrapBinaries(Object obj)
        {
            return (OZBinary[])Unwrap(obj, typeof(OZBinary));
        }

        /// <summary>
        /// Builds an array whose runtime element type is t, so callers can cast the result to t[];
        /// each element goes through Convert.ChangeType, which throws if a value cannot be
        /// converted. An input that is already a .NET array is returned as it is, without
        /// conversion.
        /// </summary>
        internal static Object[] Unwrap(Object obj, Type t)
        {
            Object[] ret = null;
            if (obj is Array)
            {
                return (Object[])obj;
            }
            else if (obj is Microsoft.JScript.ArrayObject)
            {
                Microsoft.JScript.ArrayObject arr = (Microsoft.JScript.ArrayObject)obj;
                int n = Convert.ToInt32(arr.length);
                ret = (Object[])Array.CreateInstance(t, n);
                for (int i = 0; i < n; i++)
                    ret[i] = Convert.ChangeType(arr[i], t);
            }
            else if (obj != null && System.Runtime.InteropServices.Marshal.IsComObject(obj))
            {
                int n = (int)obj.GetType().InvokeMember("length", BindingFlags.GetProperty, null, obj, OBJ_NULL);
                ret = (Object[])Array.CreateInstance(t, n);
                for (int i = 0; i < n; i++)
                    ret[i] = Convert.ChangeType(obj.GetType().InvokeMember(i.ToString(), BindingFlags.GetProperty, null, obj, OBJ_NULL), t);
            }
            else
            {
                // Null or unsupported input gives an empty array of type t, never null, so the
                // casts in UnwrapStringArray and UnwrapBinaries still succeed.
                return (Object[])Array.CreateInstance(t, 0);
            }
            return ret;
        }

        /// <summary>
        /// Stores each value at its index on a new JScript Boolean instance; a null array gives an
        /// instance with no indexed values.
        /// </summary>
        internal static Microsoft.JScript.BooleanObject Wrap(bool[] values)
        {
            Microsoft.JScript.BooleanObject obj = Microsoft.JScript.GlobalObject.Boolean.CreateInstance();
            for (int i = 0, count = values == null ? 0 : values.Length; i < count; i++)
            {
                obj[i] = values[i];
            }
            return obj;
        }

        internal static Microsoft.JScript.ArrayObject Wrap(Object[] objects)
        {
            return Microsoft.JScript.GlobalObject.Array.ConstructArray(objects); ;
        }

        /// <summary>
        /// On a script object the value is stored at position; on a COM object it is appended with
        /// push, so position has no effect there; any other input is left unchanged.
        /// </summary>
        internal static void Set(Object obj, int position, Object value)
        {
            if (obj is Microsoft.JScript.ScriptObject)
            {
                Microsoft.JScript.ScriptObject arr = (Microsoft.JScript.ScriptObject)obj;
                arr[position] = value;
            }
            else if (obj != null && System.Runtime.InteropServices.Marshal.IsComObject(obj))
            {
                obj.GetType().InvokeMember("push", BindingFlags.InvokeMethod, null, obj, new Object[] { value });
            }
        }

        /// <summary>
        /// Mirrors Set for reading: the indexer on script objects, a late-bound property named by
        /// the index on COM objects, and null for anything else.
        /// </summary>
        internal static Object Get(Object obj, int position)
        {
            if (obj is Microsoft.JScript.ScriptObject)
            {
                return ((Microsoft.JScript.ScriptObject)obj)[position];
            }
            else if (obj != null && System.Runtime.InteropServices.Marshal.IsComObject(obj))
            {
                return obj.GetType().InvokeMember(position.ToString(), BindingFlags.GetProperty, null, obj, OBJ_NULL);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A script result counts as handled only when its type fits the event: a string for
        /// commit, insert, update and delete, true for rollback, a result set for pre-bind; every
        /// other event gives false.
        /// </summary>
        internal static bool Evaluate(oz.dm.EventID id, Object result)
        {
            switch (id)
            {
                case oz.dm.EventID.OnStoreTransactionCommit:
                    return null != result as String;

                case oz.dm.EventID.OnStoreTransactionRollback:
                    // Boxed non-bool results such as strings or numbers count as not handled
                    // rather than being converted.
                    if (!(result is bool))
                        return false;
                    return (bool)result;

                case oz.dm.EventID.OnSetPreBind:
                    return null != result as oz.script.js.OZJSResultSet;

                case oz.dm.EventID.OnSetInsert:
                case oz.dm.EventID.OnSetUpdate:
                case oz.dm.EventID.OnSetDelete:
                    return null != result as String;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Missing.Value, the reflection marker for an omitted argument, counts as null here and in
        /// IsNotNull.
        /// </summary>
        internal static bool IsNull(Object value)
        {
            return (value == null || Missing.Value == value);
        }

        internal static bool IsNotNull(Object value)
        {
            return (value != null && Missing.Value != value);
        }

        /// <summary>
        /// Accepts JScript script objects and COM objects as array-like, the same two kinds that
        /// Get and Set handle.
        /// </summary>
        internal static bool IsVariantArray(Object obj)
        {

            return (obj is Microsoft.JScript.ScriptObject || System.Runtime.InteropServices.Marshal.IsComObject(obj));
        }
    }
}
