using System.Web;

namespace oz.udl
{
	/// <summary>
	/// 			OZUserDefinedLogTarget.<br />
	/// 			This class implemented by JALTALIN and can't access real log target class.<br />
	/// </summary>
	public abstract class OZUserDefinedLogTarget : IUserDefinedLogTarget
	{
		private string _ip;
		private string _userID;
		private HttpContext _ctx;
		private HttpRequest _req;
		/// <summary>
		/// The constructor always overwrites this default, possibly with null.
		/// </summary>
		private string _processorid=string.Empty;
		/// <summary>
		/// The values are captured once. The properties only read them back, so a custom logger
		/// gets a fixed record of who ran the action and from where.
		/// </summary>
		internal OZUserDefinedLogTarget(string ip, string userID, HttpRequest request, HttpContext ctx,string processorid)
		{
			this._ip=ip;
			this._userID=userID;
			this._req=request;
			this._ctx=ctx;
			this._processorid=processorid;
		}

		// implemented
		/// <summary>
		/// return ip address where exec action
		/// </summary>
		public string IPAddress
		{
			get
			{
				return _ip;
			}
		}

		/// <summary>
		/// return HttpRequest where exec action
		/// </summary>
		public HttpRequest HttpRequest
		{
			get
			{
				return _req;
			}
		}

		/// <summary>
		/// return HttpContext where exec action
		/// </summary>
		public HttpContext HttpContext
		{
			get
			{
				return _ctx;
			}
		}

		/// <summary>
		/// return userID who exec action
		/// </summary>
		public string UserID
		{
			get
			{
				return _userID;
			}
		}

		/// <summary>
		/// return ProcessorID where exec action
		/// </summary>
		public string ProcessorID
		{
			get
			{
				return _processorid;
			}
		}
	}
}
