/*
 * Keeps string parameters in a Hashtable behind the IStringDictionary interface, offering lookup,
 * add-or-replace, removal, enumeration and a copied Hashtable.
 */
using System.Collections;

namespace oz.util
{
    class HashStringDictionary : IStringDictionary
    {
        internal HashStringDictionary()
        {
        }

        Hashtable parameters = new Hashtable();

        public string this[string key]
        {
            // The as cast returns null both for a missing key and for a stored null, so
            // ContainsKey is how to tell them apart.
            get { return parameters[key] as string; }
            set
            {
                // The ContainsKey branch lets the setter both add and overwrite, where Add alone
                // would throw for an existing key; a null key throws ArgumentNullException either
                // way.
                if (parameters.ContainsKey(key))
                {
                    parameters[key] = value;
                }
                else
                {
                    parameters.Add(key, value);
                }
            }
        }

        public StringDictionaryEnumerator GetEnumerator()
        {
            return new StringDictionaryEnumerator(parameters.GetEnumerator());
        }

        public bool ContainsKey(string key)
        {
            return parameters.ContainsKey(key);
        }

        public int Count
        {
            get
            {
                return parameters.Count;
            }
        }

        public void Clear()
        {
            parameters.Clear();
        }

        public Hashtable ToHashtable()
        {
            // Returns a shallow copy, so changes to it leave this dictionary unchanged, whereas
            // Keys hands out the live key collection.
            return new Hashtable(this.parameters);
        }

        public void Remove(string key)
        {
            this.parameters.Remove(key);
        }

        public ICollection Keys
        {
            get
            {
                return this.parameters.Keys;
            }
        }
    }
}
