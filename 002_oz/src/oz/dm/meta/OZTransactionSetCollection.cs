/*
 * Typed wrapper over the component collection for OZTransactionSet items: it adds them, inserts
 * them at a position, and looks them up by number or name, casting each result back to
 * OZTransactionSet.
 */
namespace oz.dm.meta
{
    public class OZTransactionSetCollection : OZComponentCollection
    {
        internal void Add (OZTransactionSet store)
        {
            add (store);
        }

        internal void Insert (int index, OZTransactionSet store)
        {
            insert (index, store);
        }

        internal OZTransactionSet this[int index]
        {
            get
            {
                return (OZTransactionSet)_components[index];
            }
        }

        internal OZTransactionSet this[string name]
        {
            get
            {
                return (OZTransactionSet)_components[name];
            }
        }
    }
}
