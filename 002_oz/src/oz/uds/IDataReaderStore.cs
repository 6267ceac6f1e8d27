/*
 * Store that returns an IDataReader for a command, with Release taking that reader back.
 */
using System.Data;

namespace oz.uds
{
	public interface IDataReaderStore : IUserDataStore {
		IDataReader GetDataReader( string command );
		void Release( IDataReader reader );
	}
}
