using System;
using System.Data;
using oz.framework.db;
using oz.dm.meta;

namespace oz.dm.mid.reader
{
	/// <summary> A mini data reader.
	/// 
	/// </summary>
	internal sealed class SingleRowDataReader : DataReader
	{
		private oz.dm.meta.OZFieldCollection fields = null;
		private bool below = false;

        public SingleRowDataReader(OZFieldCollection fields) { this.fields = fields; }

        /// <summary>
        /// The first call returns true and every later call returns false. There is no reset.
        /// </summary>
        public override bool Read()
        {
            if (!below)
            {
                below = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The name must match exactly, with case taken into account, and the first match wins.
        /// Data set fields return their data set value, all other fields their string.
        /// </summary>
        public override object this[String name]
        {
            get
            {
                if (name == null)
                    throw new System.SystemException("Specified field name is null");

                if (this.fields != null)
                {
                    foreach (OZField field in this.fields)
                        if (System.String.Equals(field.FieldName, name))
                            return field is OZDataSetField ? ((OZDataSetField)field).GetDataSetValue() : field.GetString();
                }

                throw new System.SystemException("There is no such a field. " + name);
            }
        }

        /// <summary> Return column value at specified column index.
        /// When acccessing to the value of this property, column index is
        /// starting from 0 and ending up to one minus the number of columns. </summary>
        public override object this[int i]
        {
            get
            {
                if (0 <= i && i < fields.Count)
                    return fields[i] is OZDataSetField ? ((OZDataSetField)fields[i]).GetDataSetValue() : fields[i].GetString();

                throw new System.SystemException("Illegal index");
            }
        }

        /// <summary>
        /// Only one result set exists and no schema table is provided.
        /// </summary>
        public override System.Boolean NextResult() { return false; }

        public override void Close() { }

        public override System.Data.DataTable GetSchemaTable() { return null; }
    }
}
