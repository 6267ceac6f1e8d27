/*
 * Row-level write operations take a command string, OZDACData arrays, an extra string and a
 * Hashtable of parameters, and return a string; UpdateRow alone takes both condition and source
 * arrays, while Commit and Rollback end the work.
 */
using oz.framework.dac;

namespace oz.uds
{
	public interface IDataAction {

		string InsertRow( string command, OZDACData [] source, string extra, System.Collections.Hashtable parameters );

		string DeleteRow( string command, OZDACData [] condition, string extra, System.Collections.Hashtable parameters );

		string UpdateRow( string command, OZDACData [] condition, OZDACData [] source, string extra, System.Collections.Hashtable parameters );

		string Commit();

		void Rollback();
	}
}
