/*
 * Holds the login name and the optional database command of one login; Login returns it as the
 * session object, and the repository components receive it too.
 */
using System;

using oz.framework.repositoryex.adapter;
using oz.framework.repositoryex.adapter.rdb;

namespace oz.framework.repositoryex.adapter
{
	#region class ZUserSession

	internal class ZUserSession
	{
		private String userName;
		private OZSqlCmd command;
		private bool isDestroyed;
		
		/// <summary>
		/// Command stays null after the name-only constructor until it is set; Login sets it only
		/// for non-guest users.
		/// </summary>
		internal ZUserSession(String userName, OZSqlCmd command)
		{
			this.userName = userName;
			this.command	= command;
		}
		internal ZUserSession(String userName)
		{
			this.userName = userName;
		}


		internal String UserName {
			get { return userName; }
		}

		internal OZSqlCmd Command {
			get	{ return command; }
			set { command = value; }
		}

		internal bool IsDestroyed {
			get { return isDestroyed; }
			set { isDestroyed = value; }
		}
	}
	#endregion
}
