/*
 * Base for named model components. Each carries a name, an include value and an attribute list,
 * and subclasses supply the data module, parent and class ID. Static Finalize helpers dispose
 * components and tolerate nulls. A typed collection of data stores keys them by those names.
 */
using System;

using oz.framework.log;
using oz.util;
using oz.script.js;
using zLcZ = oz.dm.meta.OZClassID;

namespace oz.dm.meta
{
	/// <summary>
	/// OZDataStore / OZPacket / OZCommand 등을 추상화하는 Class
	/// </summary>
    [JScriptMember]
	public abstract class OZComponent : IDisposable
	{
		private string m_name;
		private string m_include;

		private OZAttributeList m_attr;

		internal static OZLog log = OZLogManager.GetLogger("DataModule");

		internal OZComponent()
		{
		}

		internal abstract OZDataModule DataModule { get; }

		internal abstract OZComponent Parent { get; set; }

		internal abstract zLcZ ClassID { get; }

		internal virtual void EndLoading()
		{
		}

		/// <summary>
		/// Dispose한다
		/// </summary>
		/// <param name="component">Dispose시키고 싶은 객체</param>
		internal static void Finalize(OZComponent component)
		{
			// A null component is skipped, so callers can pass fields that were never set.
			if (null != component)
			{
				component.Dispose();
			}
		}

		internal static void Finalize(params OZComponent[] components)
		{
			// A null array is ignored, and null entries inside it are skipped one by one by the
			// single-component overload.
			if (null == components)
			{
				return;
			}

			foreach (OZComponent component in components)
			{
				Finalize(component);
			}
		}

        [JScriptProperty("Name")]
        public virtual string Name
        {
            [JScriptMethod("GetName")] 
			get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        internal virtual OZAttributeList Attribute
        {
            get
            {
                return m_attr;
            }
            set
            {
                // NAME always replaces the name with whatever the list returns for it. INCLUDE is
                // copied only when it is not null, so an earlier Include value survives an
                // attribute list that lacks it.
                m_name = value["NAME"];
                string include = value["INCLUDE"];
                if (include != null)
                {
                    m_include = include;
                }
                m_attr = value;
            }
        }

        internal virtual string Include
        {
            get
            {
                return m_include;
            }
            set
            {
                m_include = value;
            }
        }

		public virtual void Dispose()
		{
		}
	}

	public class OZDataStoreCollection : OZComponentCollection
	{
        internal void Add(OZDataStore store)
        {
            add(store);
        }

        internal void Insert(int index, OZDataStore store)
        {
            insert(index, store);
        }

        /// <summary>
        /// With an int argument this reaches the dictionary's positional indexer, so index means
        /// insertion order.
        /// </summary>
        internal OZDataStore this[int index]
        {
            get
            {
                return (OZDataStore)_components[index];
            }
        }

		/// <summary>
		/// 인덱서
		/// </summary>
		internal OZDataStore this[string name]
		{
			// Looks the name up in the hash table; a missing name gives null rather than throwing.
			get
			{
				return (OZDataStore)_components[name];
			}
		}

		internal object Store(string name)
		{
			return _components[name];
		}
	}
}
