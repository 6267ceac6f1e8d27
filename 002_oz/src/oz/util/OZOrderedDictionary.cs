/*
 * IDictionary that remembers insertion order by keeping each pair twice. An ArrayList of
 * DictionaryEntry values gives order and positions, and a Hashtable gives key lookup. Every write
 * updates both: enumeration and positional access go through the list, key lookup through the
 * table. Finding, replacing or removing a key's entry by position scans the list linearly.
 */
using System.Collections;

namespace oz.util
{
    public sealed class OZOrderedDictionary : IDictionary
    {
        #region Variable Section


        /// <summary>
        /// Holds the pairs in order; Count, enumeration, CopyTo, Keys and Values all read this
        /// list.
        /// </summary>
        private ArrayList _list;
        /// <summary>
        /// Mirrors the list for lookup by key; Contains and the key indexer read only this.
        /// </summary>
        private IDictionary _dictionary;

        #endregion

        #region Constructor

        public OZOrderedDictionary()
        {
            _list = new ArrayList();
            _dictionary = new Hashtable();
        }

        public OZOrderedDictionary(int capacity)
        {
            _list = new ArrayList(capacity);
            _dictionary = new Hashtable(capacity);
        }

        #endregion

        /// <summary>
        /// The copy wraps this list with ArrayList.ReadOnly, so later changes to this dictionary
        /// show through it. Any call that changes the list on the copy throws
        /// NotSupportedException. The hash table is the same object, not a copy.
        /// </summary>
        public OZOrderedDictionary AsReadOnly()
        {
            OZOrderedDictionary dictionary = new OZOrderedDictionary();
            dictionary._list = ArrayList.ReadOnly(_list);
            dictionary._dictionary = _dictionary;

            return dictionary;
        }

        /// <summary>
        /// Non-generic enumeration yields DictionaryEntry items in insertion order.
        /// </summary>
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return _list.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return _list.SyncRoot;
            }
        }

        /// <summary>
        /// Copies DictionaryEntry items, not bare values.
        /// </summary>
        public void CopyTo(System.Array array, int index)
        {
            _list.CopyTo(array, index);
        }


        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public object this[object key]
        {
            get
            {
                return _dictionary[key];
            }
            set
            {
                // An existing key keeps its position and only its value changes; a new key goes to
                // the end. Example: after Add("a",1) and Add("b",2), setting this["a"] = 3 leaves
                // the order a, b with a at position 0 and value 3.
                if (_dictionary.Contains(key))
                {
                    _list[findListEntry(key)] = new DictionaryEntry(key, value);
                }
                else
                {
                    _list.Add(new DictionaryEntry(key, value));
                }
                _dictionary[key] = value;
            }
        }

        public object this[int index]
        {
            get
            {
                // index is a list position; an index out of range throws
                // ArgumentOutOfRangeException from the list.
                return ((DictionaryEntry)_list[index]).Value;
            }
            set
            {
                DictionaryEntry entry = (DictionaryEntry)_list[index];
                // DictionaryEntry is a struct, so the entry is rebuilt with the same key rather
                // than edited in place.
                _list[index] = new DictionaryEntry(entry.Key, value);
                _dictionary[entry.Key] = value;
            }
        }

        public ICollection Keys
        {
            get
            {
                // Both views read this dictionary's live list rather than a copy, so they reflect
                // later changes.
                return new OrderedCollection(_list, true);
            }
        }

        public ICollection Values
        {
            get
            {
                return new OrderedCollection(_list, false);
            }
        }

        public void Add(object key, object value)
        {
            _list.Add(new DictionaryEntry(key, value));
            _dictionary.Add(key, value);
        }

        public void Clear()
        {
            _list.Clear();
            _dictionary.Clear();
        }

        public bool Contains(object key)
        {
            return _dictionary.Contains(key);
        }

        public IDictionaryEnumerator GetEnumerator()
        {
            return new OrderedEntryCollectionEnumerator(_list.GetEnumerator());
        }

        public void Remove(object key)
        {
            // An absent key is ignored rather than throwing.
            if (_dictionary.Contains(key))
            {
                _list.RemoveAt(findListEntry(key));
                _dictionary.Remove(key);
            }
        }

        public int GetPosition(object key)
        {
            return findListEntry(key);
        }

        /// <summary>
        /// Linear scan using each stored key's Equals. It throws when nothing matches, so
        /// GetPosition on a missing key throws too.
        /// </summary>
        private int findListEntry(object key)
        {
            for (int i = 0; i < _list.Count; ++i)
            {
                if (((DictionaryEntry)_list[i]).Key.Equals(key))
                {
                    return i;
                }
            }
            throw new System.InvalidOperationException("Cannot find matching entry of " + key);
        }

        /// <summary>
        /// index is a list position, so the new pair shifts later entries one place. The key must
        /// be new for the table's Add to succeed.
        /// </summary>
        public void Insert(int index, object key, object value)
        {
            _list.Insert(index, new DictionaryEntry(key, value));
            _dictionary.Add(key, value);
        }

        public void RemoveAt(int index)
        {
            // The key is read before removal so the matching hash entry can be dropped too.
            // Example: with the order a, b, c, RemoveAt(1) leaves a, c, and GetPosition("c") then
            // gives 1.
            DictionaryEntry entry = (DictionaryEntry)_list[index];
            _list.RemoveAt(index);
            _dictionary.Remove(entry.Key);
        }

        #region Other classes

        /// <summary>
        /// Adapts the list enumerator to IDictionaryEnumerator; Current is the DictionaryEntry
        /// itself, and Key and Value unpack it.
        /// </summary>
        private class OrderedEntryCollectionEnumerator : IDictionaryEnumerator
        {
            private IEnumerator _enumerator;
            public OrderedEntryCollectionEnumerator(IEnumerator enumerator)
            {
                _enumerator = enumerator;
            }

            public bool MoveNext()
            {
                return _enumerator.MoveNext();
            }

            public void Reset()
            {
                _enumerator.Reset();
            }

            public object Current
            {
                get
                {
                    return _enumerator.Current;
                }
            }

            public DictionaryEntry Entry
            {
                get
                {
                    return (DictionaryEntry)_enumerator.Current;
                }
            }

            public object Key
            {
                get
                {
                    return Entry.Key;
                }
            }

            public object Value
            {
                get
                {
                    return Entry.Value;
                }
            }
        }

        /// <summary>
        /// Read view of either keys or values, chosen by areKeys, over the shared list.
        /// </summary>
        private class OrderedCollection : ICollection
        {
            private ArrayList _list;
            private bool _areKeys;
            public OrderedCollection(ArrayList list, bool areKeys)
            {
                _list = list;
                _areKeys = areKeys;
            }

            public int Count
            {
                get
                {
                    return _list.Count;
                }
            }

            public bool IsSynchronized
            {
                get
                {
                    return false;
                }
            }

            public object SyncRoot
            {
                get
                {
                    return _list.SyncRoot;
                }
            }

            public void CopyTo(System.Array array, int index)
            {
                for (int i = 0; i < _list.Count; ++i)
                {
                    DictionaryEntry entry = (DictionaryEntry)_list[i];
                    // Writes items from array position index onward, one per entry.
                    array.SetValue((_areKeys) ? entry.Key : entry.Value, index + i);
                }
            }

            internal OrderedCollectionEnumerator GetEnumerator()
            {
                return new OrderedCollectionEnumerator(_list.GetEnumerator(), _areKeys);
            }

            IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            internal class OrderedCollectionEnumerator : System.Collections.IEnumerator
            {
                private bool _areKeys;
                private IEnumerator _enumerator;

                public OrderedCollectionEnumerator(IEnumerator _enumerator, bool _areKeys)
                {
                    this._enumerator = _enumerator;
                    this._areKeys = _areKeys;
                }

                public object Current
                {
                    get
                    {
                        DictionaryEntry entry = (DictionaryEntry)_enumerator.Current;

                        // Picks the key or the value from each DictionaryEntry as it is read.
                        return (_areKeys) ? entry.Key : entry.Value;
                    }
                }

                public bool MoveNext()
                {
                    return _enumerator.MoveNext();
                }

                public void Reset()
                {
                    _enumerator.Reset();
                }
            }
        }

        #endregion
    }
}
