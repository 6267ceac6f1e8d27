/*
 * Base log-target fields shared by every target here: IP address, HTTP request and context, user
 * ID, processor ID.
 */
using System.Web;

namespace oz.udl
{
	public interface IUserDefinedLogTarget {
		
		string IPAddress { get; }
		
		HttpRequest HttpRequest { get; }
		
		HttpContext HttpContext { get; }
		
		string UserID { get; }
		
		string ProcessorID { get; }
		
	}
}
