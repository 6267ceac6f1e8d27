/*
 * String-keyed table of assembly information entries built on DictionaryBase. Its members work on
 * the inner hashtable directly, so the base class's insert, set and remove hooks do not run. The
 * indexer adds a new entry or replaces an existing one.
 */
using System.Collections;

using oz.util;
using NamedEntry = oz.dms.AssemblyInformation;

namespace oz.server
{
	internal class NamedEntryCollection : DictionaryBase
	{
		internal bool ContainsKey(string name)
		{
			return InnerHashtable.ContainsKey(name);
		}

		internal NamedEntry this[string name]
		{
			get
			{
				return (NamedEntry)InnerHashtable[name];
			}
			set
			{
				InnerHashtable[name] = value;
			}
		}

		internal void Remove(string name)
		{
			InnerHashtable.Remove(name);
		}

		internal string[] Keys
		{
			get
			{
				return OZCollection.ToStringArray(InnerHashtable.Keys);
			}
		}

		internal ICollection Values
		{
			get
			{
				return InnerHashtable.Values;
			}
		}
	}
}
