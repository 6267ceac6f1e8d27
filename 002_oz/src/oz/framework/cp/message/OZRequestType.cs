namespace oz.framework.cp.message
{
	/// <summary>
	/// How a request reached the server: the binary protocol, or the SOAP web service.
	/// </summary>
	internal enum OZRequestType
	{
		Protocol,
		WebService
	}
}
