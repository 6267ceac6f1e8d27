/*
 * Client details given at login: client type, machine identifiers, IP addresses, user, protocol
 * version and session ID, as taken by IRepository.Login and Logout.
 */
using oz.framework.cp.io;

namespace oz.framework.repositoryex.info
{
  public interface ILoginInfo {
	ClientType ClientType
	{
	  get;
	}
	string MACAddress
	{
	  get;
	}
	string IPAddress
	{
	  get;
	}
	string HDDSerialNO
	{
	  get;
	}
	string UserID
	{
	  get;
	}
	string UserName
	{
	  get;
	}
	int ProtocolVersion
	{
	  get;
	}
	string SessionID
	{
	  get;
	}
	string ClientIP
	{
	  get;
	}
  }
}
