/*
 * Serves rows held as a list of lists through the data reader interface. Column names and types
 * come from parallel lists, and string is assumed for every column when no types are given. Read
 * moves a cursor that starts before the first row, and the indexers and accessors then index into
 * the current row's list.
 */
using System;
using System.Collections;
using System.Data;

namespace oz.uds.dr
{
	public sealed class ArrayListDataReader : DefaultDataReader
	{
		private ArrayList	m_fieldNames;
		private ArrayList	m_fieldTypes;
		private ArrayList	m_data;
		private int			m_rowIndex;
		private int			m_dataAmount;
		private Hashtable	m_fieldIndexes;

		public ArrayListDataReader(ArrayList fieldNames, ArrayList[] data)
			: this(fieldNames, (ArrayList)null, ArrayList.Adapter(data))
		{
		}

		public ArrayListDataReader(ArrayList fieldNames, ArrayList data)
			: this(fieldNames, (ArrayList)null, data)
		{
		}

		public ArrayListDataReader(ArrayList fieldNames, ArrayList types, ArrayList[] data)
			: this(fieldNames, types, ArrayList.Adapter(data))
		{
		}

		public ArrayListDataReader(ArrayList fieldNames, ArrayList types, ArrayList data)
		{
			m_fieldNames = fieldNames;
			m_fieldTypes = types;
			if (m_fieldTypes == null)
			{
				// every column is a string when no types are given
				m_fieldTypes = new ArrayList(m_fieldNames.Count);
				for (int i = 0; i < m_fieldNames.Count; i++)
					m_fieldTypes.Add(typeof(string));
			}

			m_data = data;
			// -1 means before the first row, so Read must be called once before any value is read.
			m_rowIndex = -1;
			m_dataAmount = (data == null) ? 0 : data.Count;

			m_fieldIndexes = new Hashtable(fieldNames.Count);
			// Filling from the last column back lets the earliest position win for duplicate
			// names: for [A, B, A], A maps to 0.
			for (int i = fieldNames.Count - 1; i >= 0; i--)
				m_fieldIndexes[fieldNames[i]] = i;
		}

		public override DataTable GetSchemaTable()
		{
			DataTable schema = new DataTable();
			schema.Columns.Add("ColumnName", typeof(string));
			schema.Columns.Add("DataType", typeof(Type));

			for (int i = 0; i < m_fieldNames.Count; i++)
				schema.LoadDataRow(new object[] { m_fieldNames[i], m_fieldTypes[i] }, true);

			return schema;
		}

		public override bool Read()
		{
			// Pre-increment: with 2 rows, calls return true, true, false, and later calls keep
			// incrementing and keep returning false.
			return ++m_rowIndex < m_dataAmount;
		}

		public override object this[int index]
		{
			get
			{
				check();
				return ((IList)m_data[m_rowIndex])[index];
			}
		}

		public override object this[string fieldName]
		{
			get
			{
				check();
				return ((IList)m_data[m_rowIndex])[(int)m_fieldIndexes[fieldName]];
			}
		}

		/// <summary>
		/// Rejects access before the first Read and after the last row.
		/// </summary>
		private void check()
		{
			if (-1 == m_rowIndex || m_rowIndex >= m_dataAmount)
				throw new OZUDSException("Illegal operation. ");
		}

		public override int GetOrdinal(string name)
		{
			object ordinal = m_fieldIndexes[name];
			if (ordinal != null)
				return (int)ordinal;

			return -1;
		}

		/// <summary>
		/// Only a null entry counts as DB null; a DBNull.Value entry does not.
		/// </summary>
		public override bool IsDBNull(int i)
		{
			return ((IList)m_data[m_rowIndex])[i] == null;
		}

		/// <summary>
		/// A null buffer asks for the value's full length. Otherwise it copies at most length bytes
		/// starting at fieldOffset. For example, a 10-byte value with fieldOffset 4 and length 100
		/// copies 6 and returns 6. An offset of 10 or more returns 0, and so does a value that is
		/// not byte[].
		/// </summary>
		public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			byte[] bytes = ((IList)m_data[m_rowIndex])[i] as byte[];
			if (bytes != null)
			{
				if (buffer == null)
					return bytes.Length;

				if (fieldOffset >= bytes.Length)
					return 0;
				long count = Math.Min((long)length, bytes.Length - fieldOffset);
				Array.Copy(bytes, fieldOffset, buffer, (long)bufferoffset, count);
				return count;
			}

			return 0;
		}
	}
}
