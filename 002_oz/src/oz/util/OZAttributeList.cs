/*
 * Keeps string attributes in an OZOrderedDictionary. It offers a string indexer, enumeration as
 * StringDictionaryEntry, conversions to other collections and to text, and OZDataStream transport
 * through OZDictionary. Enumeration, ToString and ToKeyString follow the dictionary's own order,
 * while ToSortedList reorders by key. Pop and ReplaceIfExists act only when a key holds a non-null
 * string value.
 */
using System;
using System.Collections;
using System.Text;
using oz.framework.cp.io;

namespace oz.util
{
    public sealed class OZAttributeList : IStringDictionary, ICloneable
    {
        /// <summary>
        /// Every use of Null returns this same instance, so anything added through it is seen by
        /// all other users of Null.
        /// </summary>
        private static readonly OZAttributeList s_nullList = new OZAttributeList();

        private IDictionary m_dic;

        public OZAttributeList()
        {
            m_dic = new OZOrderedDictionary();
        }

        /// <summary>
        /// A null array gives an empty list; entries are assigned in array order.
        /// </summary>
        internal OZAttributeList(OZParameter[] attributes) : this()
        {
            int length = attributes == null ? 0 : attributes.Length;
            for (int i = 0; i < length; i++)
            {
                m_dic[attributes[i].Key] = attributes[i].Value;
            }
        }

        public ICollection Keys
        {
            get { return m_dic.Keys; }
        }

        public string this[string key]
        {
            // The as-cast means a value that is not a string comes back as null.
            get { return m_dic[key] as string; }
            set { m_dic[key] = value; }
        }

        internal static OZAttributeList Null
        {
            get { return s_nullList; }
        }

        public int Count
        {
            get { return m_dic.Count; }
        }

        public void Remove(string key)
        {
            m_dic.Remove(key);
        }

        /// <summary>
        /// Makes a new list with its own dictionary, so adding or removing keys in the copy does
        /// not affect the original.
        /// </summary>
        public object Clone()
        {
            OZAttributeList copy = new OZAttributeList();
            foreach (StringDictionaryEntry entry in this)
            {
                copy[entry.Key] = entry.Value;
            }
            return copy;
        }

        /// <summary>
        /// Removes the key only when its value is a non-null string; otherwise nothing changes and
        /// null is returned.
        /// </summary>
        internal string Pop(string key)
        {
            string value = this[key];
            if (value != null)
            {
                m_dic.Remove(key);
            }
            return value;
        }

        /// <summary>
        /// Moves a value to a new key and overwrites any value already there. Example: {a=1} with
        /// ("a","b") becomes {b=1}; a missing "a" leaves the list unchanged.
        /// </summary>
        internal void ReplaceIfExists(string obsolete, string brandNew)
        {
            string value = Pop(obsolete);
            if (value != null)
            {
                m_dic[brandNew] = value;
            }
        }

        /// <summary>
        /// Returns a separate SortedList ordered by key, so its keys must be mutually comparable.
        /// </summary>
        internal SortedList ToSortedList()
        {
            return new SortedList(m_dic);
        }

        /// <summary>
        /// One "key=value" line per entry, each ending in Environment.NewLine; an empty list gives
        /// an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(1024);
            foreach (StringDictionaryEntry entry in this)
            {
                builder.Append(entry.Key).Append('=').Append(entry.Value).Append(Environment.NewLine);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Example: {a=1, b=2} gives ".[a=1].[b=2]"; an empty list gives an empty string.
        /// </summary>
        internal string ToKeyString()
        {
            StringBuilder builder = new StringBuilder(1024);
            foreach (StringDictionaryEntry entry in this)
            {
                builder.Append(".[").Append(entry.Key).Append("=").Append(entry.Value).Append("]");
            }
            return builder.ToString();
        }

        internal OZProperties ToProperties()
        {
            OZProperties properties = new OZProperties();
            properties.Load(this);
            return properties;
        }

        public StringDictionaryEnumerator GetEnumerator()
        {
            return new StringDictionaryEnumerator(m_dic.GetEnumerator());
        }

        public bool ContainsKey(string key)
        {
            return m_dic.Contains(key);
        }

        public void Clear()
        {
            m_dic.Clear();
        }

        /// <summary>
        /// A separate Hashtable copy; the dictionary's ordering is not kept.
        /// </summary>
        public Hashtable ToHashtable()
        {
            return new Hashtable(m_dic);
        }

        /// <summary>
        /// Reading and writing are delegated to OZDictionary, which handles the stream format for
        /// this list.
        /// </summary>
        public void Read(OZDataStream input)
        {
            OZDictionary.Read(this, input);
        }

        public void Write(OZDataStream output)
        {
            OZDictionary.Write(this, output);
        }
    }
}
