/*
 * Creates a WebRequest for a URI. For https it first sets the process-wide ServicePointManager
 * protocol mask, dropping to a smaller set of TLS versions each time the runtime throws
 * NotSupportedException. It then installs a shared certificate callback that accepts a server
 * certificate only when SslPolicyErrors is None. Both settings are global, so they also affect
 * requests created elsewhere in the process.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public class WebRequestHelper
{
	private static RemoteCertificateValidationCallback _certificateValidationCallback;

	public static WebRequest CreateWebRequest(Uri m_uri)
	{
		// Non-https URIs skip all global setup and go straight to WebRequest.Create.
		if (m_uri.Scheme == Uri.UriSchemeHttps)
		{
			try
			{
				ServicePointManager.SecurityProtocol =
					  SecurityProtocolType.Tls     // .net 1.1 / 2.0
					| (SecurityProtocolType)768    // Tls 1.1
					| (SecurityProtocolType)3072   // Tls 1.2
					| (SecurityProtocolType)12288  // Tls 1.3
				;
			}
			catch (NotSupportedException)
			{
				// Each fallback level retries with one fewer version, ending at plain Tls, which
				// is assumed to be supported.
				try
				{
					ServicePointManager.SecurityProtocol =
						  SecurityProtocolType.Tls   // .net 1.1 / 2.0
						| (SecurityProtocolType)768  // Tls 1.1
						| (SecurityProtocolType)3072 // Tls 1.2
						;
				}
				catch (NotSupportedException)
				{
					try
					{
						ServicePointManager.SecurityProtocol =
							  SecurityProtocolType.Tls   // .net 1.1 / 2.0
							| (SecurityProtocolType)768  // Tls 1.1
							;
					}
					catch (NotSupportedException)
					{
						ServicePointManager.SecurityProtocol =
							  SecurityProtocolType.Tls;
					}
				}
			}
			// The delegate is built once and cached in the static field, so repeated calls
			// reassign the same instance.
			if (_certificateValidationCallback == null) {
				_certificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate); 
			}
			ServicePointManager.ServerCertificateValidationCallback = _certificateValidationCallback;
		}
		return WebRequest.Create(m_uri);
	}

	private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
	{
		return sslPolicyErrors == SslPolicyErrors.None;
	}
}
