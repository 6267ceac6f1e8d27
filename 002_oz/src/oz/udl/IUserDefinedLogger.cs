/*
 * Init receives a connection and an OZLog; Trace receives a log target together with both.
 */
using oz.framework.db;
using oz.framework.log;

namespace oz.udl
{
	public interface IUserDefinedLogger {

		void Init( OZConnection con, OZLog log );
		
		void Trace( IUserDefinedLogTarget target, OZConnection con, OZLog log );

		string DbAlias { get; }
	}
}
