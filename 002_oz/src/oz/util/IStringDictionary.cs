/*
 * String-keyed, string-valued dictionary contract with an indexer, enumeration, key lookup, count,
 * removal, clearing and conversion to a Hashtable.
 */
using System.Collections;

namespace oz.util
{
	public interface IStringDictionary {

		string this[ string key ] { get; set; }
		
	    StringDictionaryEnumerator GetEnumerator();
		
		ICollection Keys { get; }
		
		bool ContainsKey( string key );
		
		int Count { get; }
		
		void Clear();
		
		Hashtable ToHashtable();
		
		void Remove( string key );
	}
}
