/*
 * Name-keyed store of data modules held in an OZOrderedDictionary, exposing an indexer, the keys
 * as a string array, and a count to the assembly.
 */
using oz.util;

namespace oz.dm.mid
{
	public class DataModuleCollection
	{
		protected OZOrderedDictionary _collections	= new OZOrderedDictionary();

		public DataModuleCollection()
		{
		}

		internal DataModule this[string name]
		{ 
			get{ return (DataModule)_collections[name]; }
			set{ _collections[name] = value; }
		}

		internal string[]	Keys	{ get{ return OZCollection.ToStringArray(_collections.Keys); }}
		internal int		Count	{ get{ return _collections.Count; }}
	}
}
