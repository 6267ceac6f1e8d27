/*
 * Extends IUserDefinedLogTarget with ODI, data set and data store names plus a parameter
 * dictionary.
 */
using System.Collections;

namespace oz.udl
{
	public interface IDMLogTarget : IUserDefinedLogTarget {

		string ODIName { get; }

		string DataSetName { get; }

		string DataStoreName { get; }

		IDictionary Parameters { get; }
	}
}
