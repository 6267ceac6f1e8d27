/*
 * Holds one table's description: a validity flag, name, TableType, parallel per-column lists and a
 * list of cross references. Callers fill the lists column by column through the Add methods and
 * must keep them aligned by index. Read and Write carry only validity, name, type, column names,
 * column type codes and cross references. Sizes, scales, precisions and provider types stay local,
 * and Read neither clears nor fills them.
 */
using System.Collections;
using oz.framework.cp.io;
using oz.framework.db;

namespace com.jaltalin.db
{
    public sealed class OZTableInfo
    {
        private bool m_isValid;
        private string m_name;
        private TableType m_type;

        private IList m_columnNames = new ArrayList();
        /// <summary>
        /// Holds boxed int DataType codes, not the Type objects passed to AddColumnType; Write
        /// casts each entry back to int.
        /// </summary>
        private IList m_columnTypes = new ArrayList();
        private IList m_references = new ArrayList();
        private IList m_columnSizes = new ArrayList();
        /// <summary>
        /// This list and the ones beside it are filled only through the Add methods and exposed
        /// internally; none of them is serialized.
        /// </summary>
        private IList m_numericalScales = new ArrayList();
        private IList m_numericPrecisions = new ArrayList();
        private IList m_providerTypes = new ArrayList();

        public OZTableInfo()
        {
        }

        public OZTableInfo(string name, TableType type)
        {
            m_name = name;
            m_type = type;
        }

        internal IList ColumnNames
        {
            get { return m_columnNames; }
        }

        internal IList NumericalScales
        {
            get { return m_numericalScales; }
        }

        internal IList ColumnSizes
        {
            get { return m_columnSizes; }
        }

        internal IList NumericPrecisions
        {
            get { return m_numericPrecisions; }
        }

        internal IList ProviderTypes
        {
            get { return m_providerTypes; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        internal bool Validity
        {
            get { return m_isValid; }
            set { m_isValid = value; }
        }

        public void AddColumnName(string name)
        {
            m_columnNames.Add(name);
        }

        /// <summary>
        /// Unrecognised CLR types map to VARCHAR, so for example Guid or int? is stored as the
        /// VARCHAR code.
        /// </summary>
        public void AddColumnType(System.Type type)
        {
            m_columnTypes.Add((int)DataTypeConvert.ToDataType(type));
        }

        public void AddNumericScale(object value)
        {
            m_numericalScales.Add(value);
        }

        public void AddColumnSize(object value)
        {
            m_columnSizes.Add(value);
        }

        public void AddNumericPrecision(object value)
        {
            m_numericPrecisions.Add(value);
        }

        public void AddProviderType(object value)
        {
            m_providerTypes.Add(value);
        }

        public void AddCrossReference(CrossReference cr)
        {
            m_references.Add(cr);
        }

        /// <summary>
        /// Clears only the three transported lists before loading, so values in the other column
        /// lists survive a Read.
        /// </summary>
        internal void Read(OZDataStream input)
        {
            m_columnNames.Clear();
            m_columnTypes.Clear();
            m_references.Clear();
            m_isValid = input.ReadBoolean();
            m_name = input.ReadString();
            m_type = (TableType)input.ReadInt();
            // This one count drives both the name loop and the type loop, so the stream carries
            // exactly as many type codes as names.
            int count = input.ReadInt();
            for (int i = 0; i < count; i++)
            {
                m_columnNames.Add(input.ReadString());
            }
            for (int i = 0; i < count; i++)
            {
                m_columnTypes.Add(input.ReadInt());
            }
            count = input.ReadInt();
            for (int i = 0; i < count; i++)
            {
                CrossReference reference = new CrossReference();
                reference.Read(input);
                m_references.Add(reference);
            }
        }

        /// <summary>
        /// The count comes from the name list, so the type list needs at least that many int
        /// entries or the index or cast throws; the field order mirrors Read.
        /// </summary>
        internal void Write(OZDataStream output)
        {
            output.WriteBoolean(m_isValid);
            output.WriteString(m_name);
            output.WriteInt((int)m_type);
            int count = m_columnNames.Count;
            output.WriteInt(count);
            for (int i = 0; i < count; i++)
            {
                output.WriteString((string)m_columnNames[i]);
            }
            for (int i = 0; i < count; i++)
            {
                output.WriteInt((int)m_columnTypes[i]);
            }
            // Cross references follow the columns, each written by its own CrossReference.Write.
            count = m_references.Count;
            output.WriteInt(count);
            for (int i = 0; i < count; i++)
            {
                ((CrossReference)m_references[i]).Write(output);
            }
        }
    }
}
