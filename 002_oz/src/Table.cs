using System.Collections;

/// <summary>
/// Rows of one in-memory table, changed without constraint checks (used to undo changes, see
/// SqlDelete).
/// </summary>
internal class Table
{
	private ArrayList rows = new ArrayList();

	internal int RowCount
	{
		get { return rows.Count; }
	}

	internal object[] this[int index]
	{
		get { return (object[])rows[index]; }
	}

	/// <summary>
	/// Adds the row as it is. session and log are kept for the caller's signature; nothing is
	/// logged.
	/// </summary>
	internal void InsertNoCheck(object[] row, object session, bool log)
	{
		rows.Add(row);
	}

	/// <summary>
	/// Removes the row: the same instance, else the first row with equal values.
	/// </summary>
	internal void DeleteNoCheck(object[] row, object session, bool log)
	{
		int index = rows.IndexOf(row);
		if (index < 0)
		{
			for (int i = 0; i < rows.Count && index < 0; i++)
			{
				if (sameValues((object[])rows[i], row))
					index = i;
			}
		}
		if (index >= 0)
			rows.RemoveAt(index);
	}

	private static bool sameValues(object[] a, object[] b)
	{
		if (a == null || b == null || a.Length != b.Length)
			return false;
		for (int i = 0; i < a.Length; i++)
		{
			if (!object.Equals(a[i], b[i]))
				return false;
		}
		return true;
	}
}
