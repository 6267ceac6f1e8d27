using System;

using oz.framework.repositoryex;
using OZRepositoryException = RepositoryException;

namespace oz.framework.repositoryex.adapter.local
{
	/// <summary>
	/// External login of the local repository: there is no outside user store, so it is never in
	/// use and its user calls are not supported.
	/// </summary>
	internal class OZLocalRepositoryExternalLogin : IReposiotryExternalLogin
	{
		private IRepository _repository;

		internal OZLocalRepositoryExternalLogin()
		{
		}

		public IRepository Repository
		{
			get { return _repository; }
			set { _repository = value; }
		}

		public bool CreateUser(string userid, string pwd)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		public string CheckPassword(string userID, string password)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		public string CreateUserInGroup(object session, string userName, string password, string groupID, string description, string client_ip)
		{
			throw OZRepositoryException.UnknownServiceException;
		}

		public bool UseExternal()
		{
			return false;
		}
	}
}
