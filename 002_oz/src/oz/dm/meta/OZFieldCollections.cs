using System;
using System.Collections;

using oz.util;

namespace oz.dm.meta
{
    /// <summary>
    /// OZStoreFieldCollection is a collection of OZStoreFields.
    /// An OZSQLSet can have multiple OZStoreFieldCollections.
    /// </summary>
    /// <remarks>
    /// For example:
    /// <code>
    /// SELECT f1,f2,f3 FROM Table1 WHERE f4 = :&lt;S&gt;data-1&lt;:S&gt; AND f5 = :&lt;S&gt;data-2&lt;:S&gt;
    /// </code>
    /// all f1, f2, f3 form one OZStoreFieldCollection and f4 and f5 form
    /// another OZStoreFieldCollection.
    /// </remarks>
    public class OZFieldCollections : ICollection
    {
        /// <summary>
        /// Creates new OZFieldCollections.
        /// </summary>
        public OZFieldCollections ()
        {
            // An ordered dictionary lets the same entry be reached both by position and by key.
            _collections = new OZOrderedDictionary ();
        }

        public OZFieldCollections (int capacity)
        {
            _collections = new OZOrderedDictionary (capacity);
        }

        /// <summary>
        /// Gets the OZFieldCollection object for the specified name.
        /// </summary>
        public OZFieldCollection this[string name]
        {
            get
            {
                // Add stores entries under an int key, not a string name, so a name lookup is
                // meant for entries stored through the string setter.
                return (OZFieldCollection) _collections[name];
            }
            set
            {
                // Stores the collection under the given name, replacing any entry that already has
                // that name.
                _collections[name] = value;
            }
        }

        /// <summary>
        /// Gets the OZFieldCollection object for the specified index.
        /// </summary>
        public OZFieldCollection this[int index]
        {
            get
            {
                // The index is a position in insertion order, not a key.
                return (OZFieldCollection) _collections[index];
            }
        }

        /// <summary>
        /// Adds an OZFieldCollection object to the OZFieldCollections.
        /// </summary>
        /// <param name="fields">
        /// OZFieldCollection object to be added.
        /// </param>
        public void Add (OZFieldCollection fields)
        {
            // The key is the count before adding: the first Add uses key 0 and the second uses 1.
            // Entries set by name also raise the count, so one named entry followed by an Add
            // gives key 1.
            _collections.Add (_collections.Count, fields);
        }

        public string[] Keys
        {
            get
            {
                // Includes every key, both names and the int keys created by Add.
                return OZCollection.ToStringArray (_collections.Keys);
            }
        }

        /// <summary>
        /// Checks whether the OZFieldCollection specified by the
        /// name is present OZFieldCollections or not.
        /// </summary>
        /// <param name="name">
        /// OZFieldCollection name.
        /// </param>
        /// <returns>
        /// true if OZFieldCollection is present in OZFieldCollections
        /// false if OZFieldCollection is not present in OZFieldCollections
        /// </returns>
        public bool Contains (string name)
        {
            // Only matches keys that equal the given name, so entries stored by Add under an int
            // key are not found by a string.
            return _collections.Contains (name);
        }

        /// <summary>
        /// OZFieldCollections is a collection of OZFieldCollection objects.
        /// This method returns the number of OZFieldCollection objects in
        /// OZFieldCollections.
        /// </summary>
        public int Count
        {
            get
            {
                return _collections.Count;
            }
        }

        /// <summary>
        /// This method returns the ICollection's synchronization info.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return _collections.IsSynchronized;
            }
        }

        /// <summary>
        /// This method returns the ICollection's thread safe object.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return _collections.SyncRoot;
            }
        }

        /// <summary>
        /// Copies the OZFieldCollections to an Array, starting
        /// at specified index of the target array.
        /// </summary>
        /// <param name="array">
        /// The Array that is the destination of the elements
        /// copied from OZFieldCollections.
        /// </param>
        /// <param name="index">
        /// 32-bit integer that represents the index in the Array
        /// at which storing begins.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// array is null.
        /// </exception>
        /// <exception cref="RankException">
        /// array is multidimensional.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// index is less than zero.     -or-     count is greater
        /// than the available space from index to the end of the destination
        /// array.
        /// </exception>
        /// <exception cref="ArrayTypeMismatchException">
        /// The type of the source ICollection cannot be
        /// cast automatically to the type of the destination array.
        /// </exception>
        public void CopyTo (Array array, int index)
        {
            // Copies the field collections themselves, not their keys.
            _collections.Values.CopyTo (array, index);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the OZFieldCollections.
        /// </summary>
        /// <returns>
        /// An IEnumerator for the entire OZFieldCollections.
        /// </returns>
        public IEnumerator GetEnumerator ()
        {
            // Enumerates the field collections (the values), in the dictionary's order.
            return _collections.Values.GetEnumerator ();
        }

        private OZOrderedDictionary _collections;
    }
}
