/*
 * Keeps OZTransaction components in the shared component collection, adding them or inserting them
 * at a position, and returns them by index or by name after a cast to OZTransaction; every member
 * is internal to the assembly.
 */
namespace oz.dm.meta
{
    /// <summary>
    /// Represetns a collection of <code>OZTransaction</code>
    /// </summary>
    public class OZTransactionCollection : OZComponentCollection
    {
        internal void Add(OZTransaction store)
        {
            add(store);
        }

        internal void Insert(int index, OZTransaction store)
        {
            insert(index, store);
        }

        internal OZTransaction this[int index]
        {
            get
            {
                return (OZTransaction)_components[index];
            }
        }

        internal OZTransaction this[string name]
        {
            get
            {
                return (OZTransaction)_components[name];
            }
        }

    }
}
