using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using OZStreams = IOUtil;

namespace oz.util
{
    /// <summary>

    /// This is just like a Dictionary,it is different from the properties of sdk.class, using
    /// the string Length, but this using string get the key and value.

    /// </summary>

    public class OZProperties : IStringDictionary
    {
        /// <summary>
        /// The dictionary table instance.
        /// </summary>
        private IDictionary m_dic;

        private string m_namespace = string.Empty;

        /// <summary>

        /// The Constructor of the class.

        /// </summary>

        public OZProperties()
        {
            // Values are strings kept in an OZOrderedDictionary. The indexer returns null both for
            // a missing key and for a value that is not a string.
            m_dic = new OZOrderedDictionary();
        }

        /// <summary>

        /// Loads data of OZProperties by the specified file location. If the specified file is not found,

        /// the method will throws the <see cref="UnexpectedException"/>.

        /// </summary>

        /// <param name="target">The  OZProperties that will load.</param>

        /// <param name="fileLocation">Specifies the location of the property file.</param>

        /// <param name="throwsException"><i>false</i> if you don't want the method to throw exception(s). <i>true</i> otherwise.</param>

        /// <exception cref="UnexpectedException">If the specified file is not found.</exception>

        /// <exception cref="IOException">If an I/O error occurs.</exception>

        private static void load(OZProperties target, String fileLocation, bool throwsException)
        {
            // For a missing file, the call either throws or returns with target unchanged,
            // depending on throwsException.
            FileInfo s = new FileInfo(fileLocation);
            if (!s.Exists)
            {
                if (throwsException)
                {
                    throw new UnexpectedException("File not found; "
                        + fileLocation);
                }
                else
                {
                    return;
                }
            }
            load(target, OZFile.OpenReader(fileLocation), throwsException);
        }

        /// <summary>

        /// Loads data of OZProperties by the specified file location. If the specified file is not found,

        /// the method will throws the <see cref="UnexpectedException"/>.

        /// </summary>

        /// <param name="target">The OZProperties that will load.</param>

        /// <param name="fileLocation">Specifies the location of the property file.</param>

        /// <exception cref="UnexpectedException">If the specified file is not found.</exception>

        /// <exception cref="IOException">If an I/O error occurs.</exception>

        private static void load(OZProperties target, String fileLocation)
        {
            load(target, fileLocation, true);
        }

        /// <summary>

        /// Loads data of OZProperties from the specified stream. 

        /// </summary>

        /// <param name="target">The OZProperties that will load.</param>

        /// <param name="reader">The input stream to load form.</param>

        /// <exception cref="IOException">If an I/O error occurs.</exception>

        private static void load(OZProperties target, TextReader reader, bool throwsException)
        {
            try
            {
                // Format: one "key=value" per line, trimmed, with no escapes or continuation
                // lines. Lines starting with "#" or "!" are comments, and lines without "=" are
                // ignored. A later duplicate key overwrites an earlier one.
                for (String propertyString = reader.ReadLine(); propertyString != null; propertyString = reader.ReadLine())
                {
                    propertyString = propertyString.Trim();
                    // Empty lines are ignored

                    if (propertyString.Length == 0 || '#' == propertyString[0] || '!' == propertyString[0])
                    {
                        continue;
                    }
                    else
                    {
                        // The split is at the first "=", so "a = b=c" gives key "a" and value
                        // "b=c".
                        int index = propertyString.IndexOf('=');
                        if (-1 != index)
                        {
                            String key = propertyString.Substring(0, index).Trim();
                            String value = propertyString.Substring(index + 1).Trim();
                            // Values rejected by OZString.IsNull are skipped and do not clear an
                            // existing entry.
                            if (!OZString.IsNull(value))
                            {
                                target[key] = value;
                            }
                        }
                    }
                }
            }
            catch (IOException e)
            {
                // When not throwing, the entries read before the IO error are kept.
                if (throwsException)
                {
                    throw new UnexpectedException("IO error occurred; " + e.Message);
                }
            }
            finally
            {
                // The reader is finalized on every path, including after a rethrow.
                OZStreams.Finalize(reader);
            }
        }

        /// <summary>

        /// Loads data of OZProperties from the specified stream. 

        /// </summary>

        /// <param name="source">The input stream to load form.</param>

        /// <exception cref="IOException">If an I/O error occurs.</exception>

        public void Load(System.IO.Stream source)
        {
            load(this, new StreamReader(source), true);
        }

        /// <summary>

        /// Loads data of OZProperties by the specified file location. If the specified file is not found,

        /// the method will throws the <see cref="UnexpectedException"/>.

        /// </summary>

        /// <param name="fileLocation">Specifies the location of the property file.</param>

        /// <exception cref="UnexpectedException">If the specified file is not found.</exception>

        /// <exception cref="IOException">If an I/O error occurs.</exception>

        public void Load(String fileLocation, bool throwsException)
        {
            load(this, fileLocation, throwsException);
        }

        /// <summary>

        /// Loads data of OZProperties by the specified file location. If the specified file is not found,

        /// the method will throws the <see cref="UnexpectedException"/>.

        /// </summary>

        /// <param name="fileLocation">Specifies the location of the property file.</param>

        /// <exception cref="UnexpectedException">If the specified file is not found.</exception>

        /// <exception cref="IOException">If an I/O error occurs.</exception>

        public void Load(String fileLocation)
        {
            load(this, fileLocation, true);
        }

        public void Load(OZAttributeList attrs)
        {
            foreach (StringDictionaryEntry entry in attrs)
            {
                this[entry.Key] = entry.Value;
            }
        }

        /// <summary>

        /// Sets a pair of OZProperty into this OZProperties by the specified key and value.

        /// </summary>

        /// <param name="key">Specifies a key to set.</param>

        /// <param name="value">Specifies a value to set.</param>

        public String this[String key]
        {
            get
            {
                return m_dic[key] as String;
            }
            set
            {
                m_dic[key] = value;
            }
        }

        /// <summary>

        /// Gets a property object with the specified key.

        /// If this OZProperties doesn't contains the key, the specified default value will return.

        /// </summary>

        /// <param name="key">Specifies a key to get a data.</param>

        /// <param name="default">Specifies a default string value.</param>

        public String GetProperty(String key, String @default)
        {
            String pv = this[key];
            // Both a missing key and an empty value return the default.
            if (OZString.IsNullOrEmpty(pv))
            {
                pv = @default;
            }
            return pv;
        }

        /// <summary>

        /// Gets a property object with the specified key.

        /// If this OZProperties doesn't contains the key, <i>null</i> will return.

        /// </summary>

        /// <param name="key">Specifies a key to get a data.</param>

        public String GetProperty(String key)
        {
            return this[key];
        }

        /// <summary>
        /// If the stored value fails to convert, the default is converted instead. If the default
        /// also fails, that exception propagates.
        /// </summary>
        public long GetSizeProperty(String key, String @default)
        {
            try
            {
                return OZString.ConvertSize(GetProperty(key, @default));
            }
            catch (Exception)
            {
                return OZString.ConvertSize(@default);
            }
        }


        public int GetIntProperty(String key, int @default)
        {
            return OZString.ParseInt(this[key], @default);
        }

        public bool GetBoolProperty(String key, bool @default)
        {
            return OZString.ParseBool(this[key], @default);
        }

        public bool GetBoolProperty(String key, bool @null, bool @default)
        {
            // @null is returned only when the key is absent. A present but unparseable value
            // yields @default.
            String propVal = this[key];
            if (propVal != null)
            {
                return GetBoolProperty(key, @default);
            }
            else
            {
                return @null;
            }
        }

        public Enum GetEnumProperty(String key, Enum @default)
        {
            return OZString.ParseEnum(this[key], @default);
        }

        public StringDictionaryEnumerator GetEnumerator()
        {
            return new StringDictionaryEnumerator(m_dic.GetEnumerator());
        }

        public bool ContainsKey(String key)
        {
            return m_dic.Contains(key);
        }

        public int Count
        {
            get { return m_dic.Count; }
        }

        public void Clear()
        {
            m_dic.Clear();
        }

        public Hashtable ToHashtable()
        {
            // Returns a copy, so later changes to the Hashtable do not affect this object.
            return new Hashtable(m_dic);
        }

        public void Remove(String key)
        {
            m_dic.Remove(key);
        }

        public ICollection Keys
        {
            get
            {
                return m_dic.Keys;
            }
        }

        public String Namespace
        {
            get { return m_namespace; }
            set { m_namespace = value; }
        }

        internal bool ContainsSubKey(String mainKey)
        {
            // An empty or null main key counts as found, even in an empty dictionary.
            if (OZString.IsNullOrEmpty(mainKey))
            {
                return true;
            }
            else if ('.' != mainKey[mainKey.Length - 1])
            {
                mainKey += '.';
            }
            // The match requires a dot after the main key, so "db" matches "db.url" but not "dbx"
            // or "db" itself. All keys must be strings for this loop.
            foreach (String key in m_dic.Keys)
            {
                if (key.StartsWith(mainKey))
                {
                    return true;
                }
            }
            return false;
        }

    }
}
