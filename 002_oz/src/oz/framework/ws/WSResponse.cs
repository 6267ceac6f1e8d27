namespace oz.framework.ws
{
	/// <summary>
	/// Result of one web-service or data-service call, built by a wrapper's Unwrap: a SOAP body
	/// object (DataModule, DataAction, DataActionEx) or raw output (CSV, JSON, XML).
	/// </summary>
	public abstract class WSResponse
	{
		protected WSResponse()
		{
		}
	}
}
