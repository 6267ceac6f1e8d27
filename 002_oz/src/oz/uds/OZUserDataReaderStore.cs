using System.Data;

namespace oz.uds
{
	/// <summary>
	/// Base class for a user data store that returns its rows as an IDataReader.
	/// </summary>
	public abstract class OZUserDataReaderStore : IUserDataStore
	{
		public virtual void Init()
		{
		}

		public virtual void Close()
		{
		}

		public abstract IDataReader GetDataReader(string command);

		/// <summary>
		/// Gets back the reader GetDataReader returned. The default closes it.
		/// </summary>
		public virtual void FreeDataReader(IDataReader reader)
		{
			if (reader != null && !reader.IsClosed)
			{
				reader.Close();
			}
		}
	}
}
