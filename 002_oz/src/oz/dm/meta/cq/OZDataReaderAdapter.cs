using System;
using System.Data;

using oz.framework.db;

namespace oz.dm.meta.cq
{
	/// <summary>
	/// IDataReader over an executed ClearQuest result set. Columns are found by their label; the
	/// session stays open (the store signs off).
	/// </summary>
	internal sealed class OZDataReaderAdapter : DataReader
	{
		// ClearQuest status code of MoveNext when a row was fetched.
		private const int AD_SUCCESS = 1;

		private IClearQuestSession m_session;
		private IClearQuestResultSet m_resultSet;
		private OZFieldCollection m_fields;
		private string[] m_labels;
		private bool m_closed;

		internal OZDataReaderAdapter(IClearQuestSession session, IClearQuestResultSet resultSet, OZFieldCollection fields)
		{
			m_session = session;
			m_resultSet = resultSet;
			m_fields = fields;
			int count = resultSet.GetNumberOfColumns();
			m_labels = new string[count];
			for (int i = 0; i < count; i++)
			{
				// Result set columns are numbered from 1.
				m_labels[i] = resultSet.GetColumnLabel(i + 1);
			}
		}

		public override bool Read()
		{
			if (m_closed)
			{
				return false;
			}
			return m_resultSet.MoveNext() == AD_SUCCESS;
		}

		public override void Close()
		{
			m_closed = true;
		}

		public override int GetOrdinal(string name)
		{
			for (int i = 0; i < m_labels.Length; i++)
			{
				if (string.Equals(m_labels[i], name, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			// Without a matching label the field's position in the set is used.
			return m_fields == null ? -1 : m_fields.GetPosition(name);
		}

		public override object this[string name]
		{
			get
			{
				int ordinal = GetOrdinal(name);
				if (ordinal < 0 || ordinal >= m_labels.Length)
				{
					throw new IndexOutOfRangeException("There is no such a column. " + name);
				}
				return this[ordinal];
			}
		}

		public override object this[int i]
		{
			get
			{
				object value = m_resultSet.GetColumnValue(i + 1);
				return value == null ? DBNull.Value : value;
			}
		}

		public override bool IsDBNull(int i)
		{
			object value = m_resultSet.GetColumnValue(i + 1);
			return value == null || value is DBNull;
		}
	}
}
