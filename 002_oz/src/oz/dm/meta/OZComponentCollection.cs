/*
 * Abstract keyed store of components built on an OZOrderedDictionary. add and insert key each
 * component by its Name. Enumeration and CopyTo yield components in insertion order, and Dispose
 * disposes every stored component.
 */
using System;
using System.Collections;

using oz.util;

namespace oz.dm.meta
{
	/// <summary>
    /// OZComponent를 모아두는 자료구조
	/// </summary>

	public abstract class OZComponentCollection : ICollection , IDisposable
	{
		#region 프로퍼티

        internal string[] Names
        {
            get
            {
                return OZCollection.ToStringArray(_components.Keys);
            }
        }

        /// <summary>
        /// key 들을 리턴한다.
        /// </summary>
        internal ICollection Keys
        {
            get
            {
                return _components.Keys;
            }
        }

        /// <summary>
        /// 값들을 리턴한다.
        /// </summary>
        internal ICollection Values
        {
            get
            {
                return _components.Values;
            }
        }

        /// <summary>
        /// 현재 존재하는 테이블의 수
        /// </summary>
        public int Count
        {
            get
            {
                return _components.Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return _components.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return _components.SyncRoot;
            }
        }
        #endregion

		/// <summary>
		/// 특정 name을 가지고 있는지를 체크한다
		/// </summary>
        public bool Contains(object key)
        {
            return _components.Contains(key);
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates the component values, not DictionaryEntry pairs as the underlying
            // dictionary's own enumerator does.
            return _components.Values.GetEnumerator();
        }

        protected void add(OZComponent component)
        {
            // The key is the component's Name at the moment of adding; renaming the component
            // later does not re-key it. A second component with the same name makes the hash
            // table's Add throw.
            _components.Add(component.Name, component);
        }

        protected void insert(int index, OZComponent component)
        {
            // index is a list position, so 0 puts the component first in enumeration order.
            _components.Insert(index, component.Name, component);
        }

        public void CopyTo(Array array, int index)
        {
            _components.Values.CopyTo(array, index);
        }

        public int GetPosition(object key)
        {
            // Gives the key's insertion position, or throws InvalidOperationException when the key
            // is absent.
            return _components.GetPosition(key);
        }

		public void Dispose()
		{
			// Components are disposed but remain in the collection.
			foreach (OZComponent component in _components.Values)
			{
				component.Dispose();
			}
		}

        protected OZOrderedDictionary _components = new OZOrderedDictionary();
    }
}
