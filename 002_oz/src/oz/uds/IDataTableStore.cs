/*
 * Store that returns a DataTable for a command, with Release taking that table back.
 */
using System.Data;

namespace oz.uds
{
	public interface IDataTableStore : IUserDataStore {
		DataTable GetDataTable( string command );
		void Release( DataTable table );
	}
}
