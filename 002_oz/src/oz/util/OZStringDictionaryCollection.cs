/*
 * Typed wrapper over DictionaryBase's hashtable that maps names to IStringDictionary values; the
 * indexer returns null for a name not present.
 */
using System.Collections;

namespace oz.util 
{
	public class OZStringDictionaryCollection : DictionaryBase
	{
		// getter
		public bool ContainsKey(string name)
		{
			return InnerHashtable.ContainsKey(name);
		}

		public ICollection Keys
		{
			get	{return InnerHashtable.Keys;}
		}

		// property
		public IStringDictionary this[string name]
		{
			get	{return (IStringDictionary) InnerHashtable[name];}
			set	{InnerHashtable[name] = value;}
		}

		public void Remove(string name)
		{
			InnerHashtable.Remove(name);
		}
	}
}
