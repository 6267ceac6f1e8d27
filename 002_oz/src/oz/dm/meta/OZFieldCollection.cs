using oz.framework.db;


namespace oz.dm.meta
{
    /// <summary>
    /// <code>OZFieldCollection</code> represents collection of <code>OZField</code>. Field is a database column. So <code>OZFieldCollection</code> represents a set of database columns.
    /// </summary>
    /// <seealso cref="OZField"/>
    public class OZFieldCollection : OZComponentCollection
    {
        #region OZFieldCollection implementation

        /// <summary>
        /// Adds the object of type <see cref="OZField"/> to the collection.
        /// </summary>
        /// <param name="field"> object to add to the collection.</param>        
        public void Add (OZField field)
        {
            // Where the field lands and how duplicates are treated is decided by the base
            // collection's add.
            add (field);
        }

        /// <summary>
        /// Inserts the object of type <see cref="OZField"/> to the collection.
        /// </summary>
        /// <param name="index"> location at which to insert the object
        /// the index value should be greater than or equal to 0 and 
        /// index value should be less than the number of items in the 
        /// collections
        /// </param>
        /// <param name="field"> object to insert to the collection
        /// </param>
        public void Insert (int index, OZField field)
        {
            // The index must be between 0 and the current count, as the base insert requires.
            insert (index, field);
        }

        /// <summary>
        /// Gets the object of type <see cref="OZField"/> based on the index
        /// </summary>
        /// <param name="index"> gets the <see cref="OZField"/> object at the index</param>
        public OZField this [int index]
        {
            get
            {
                // The cast holds because this class only adds items through Add and Insert, which
                // take an OZField.
                return (OZField)_components[index];
            }
        }

        /// <summary>
        /// Gets the object of type <see cref="OZField"/> based on the name
        /// </summary>
        /// <param name="name"> gets the <see cref="OZField"/> object whose name matches with the specified name</param>
        public OZField this [string name]
        {
            get
            {
                // The lookup key is the component name, which for OZField is FieldName, so this
                // finds a field by its column name.
                return (OZField)_components[name];
            }
        }

        #endregion

    }

}
