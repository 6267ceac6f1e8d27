using System;

namespace oz.framework.repositoryex.adapter.local
{
	/// <summary>
	/// Session of the local repository: only the name of the logged-in user.
	/// </summary>
	internal sealed class OZLocalRepositorySession
	{
		private readonly string _userName;

		internal OZLocalRepositorySession(string userName)
		{
			_userName = userName;
		}

		internal string UserName
		{
			get { return _userName; }
		}

		public override string ToString()
		{
			return _userName;
		}
	}
}
