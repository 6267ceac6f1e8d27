/*
 * Wraps a non-generic dictionary enumerator so that each step yields a StringDictionaryEntry pair;
 * MoveNext and Reset pass straight through to the wrapped enumerator, and Current builds a fresh
 * entry from its key and value.
 */
using System.Collections;
using Microsoft.JScript;

namespace oz.util
{
    public struct StringDictionaryEntry
    {
        private string m_key;
        public string Key
        {
            get
            {
                return m_key;
            }
        }
        private string m_value;
        public string Value
        {
            get
            {
                return m_value;
            }
        }
        public StringDictionaryEntry(string key, string value)
        {
            m_key = key;
            m_value = value;
        }
    }

    public class StringDictionaryEnumerator : IEnumerator
    {
        private IDictionaryEnumerator m_innerEnumerator;

        internal StringDictionaryEnumerator(IDictionaryEnumerator e)
        {
            m_innerEnumerator = e;
        }

        public void Reset()
        {
            m_innerEnumerator.Reset();
        }

        public object Current
        {
            // A key or value that is not a string comes back as null in the entry, because the as
            // casts yield null instead of throwing.
            get
            {
                // Have to cast to string because a non-generic enumerator returns objects.
                return new StringDictionaryEntry(m_innerEnumerator.Key as string, m_innerEnumerator.Value as string);
            }
        }

        public bool MoveNext()
        {
            return m_innerEnumerator.MoveNext();
        }
    }
}
