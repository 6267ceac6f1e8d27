using System.Data;

namespace oz.uds
{
	/// <summary>
	/// Base class for a user data store that returns its rows as a DataTable.
	/// </summary>
	public abstract class OZUserDataTableStore : IUserDataStore
	{
		public virtual void Init()
		{
		}

		public virtual void Close()
		{
		}

		public abstract DataTable GetDataTable(string command);

		/// <summary>
		/// Gets back the table GetDataTable returned. The default disposes it.
		/// </summary>
		public virtual void FreeDataTable(DataTable table)
		{
			if (table != null)
			{
				table.Dispose();
			}
		}
	}
}
