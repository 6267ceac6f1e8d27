using System;
using System.Text;

namespace oz.framework.exception
{
	/// <summary>
	/// Checks for the in-memory SQL parser. A failed check throws a DataException whose message is
	/// the given text followed by the extra parts, e.g. ("Unexpected token; ", "FROM").
	/// </summary>
	internal sealed class QueryAssert
	{
		private QueryAssert()
		{
		}

		internal static void IsTrue(bool condition, string message, params object[] parts)
		{
			if (!condition)
			{
				throw new System.Data.DataException(buildMessage(message, parts));
			}
		}

		internal static void IsFalse(bool condition, string message, params object[] parts)
		{
			IsTrue(!condition, message, parts);
		}

		/// <summary>Case-insensitive string comparison, as SQL keywords are.</summary>
		internal static void AreEqual(string expected, string actual, string message, params object[] parts)
		{
			IsTrue(string.Compare(expected, actual, true) == 0, message, parts);
		}

		internal static void AreNotEqual(string notExpected, string actual, string message, params object[] parts)
		{
			IsTrue(string.Compare(notExpected, actual, true) != 0, message, parts);
		}

		private static string buildMessage(string message, object[] parts)
		{
			StringBuilder buff = new StringBuilder(message);
			if (parts != null)
			{
				foreach (object part in parts)
				{
					buff.Append(part);
				}
			}
			return buff.ToString();
		}
	}
}
