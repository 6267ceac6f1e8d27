/*
 * Holds a description of a host and moves it across an OZDataStream: OS name and version, runtime
 * version and vendor, server and release versions, two protocol numbers, CPU count and host name.
 * The internal constructor fills the fields from the local machine. Read/Write and ReadEx/WriteEx
 * serialize the same leading fields in one fixed positional order, and the Ex pair appends CPU
 * count and host name. A reader must use the pair that matches the writer, or every later value is
 * misread.
 */
using System;
using oz.framework.cp.io;
using oz.framework;
using oz.util;
using OZFxVersion = oz.framework.version.ServerVersion;

namespace oz.framework.monitor
{
	/// <summary>
	/// This class stores server information such as OS name and version, runtime version,
	/// server version, CPU count and host name.
	/// </summary>
	public class OZServerInfo: ITransportable
	{
		private string m_osName;
		private string m_osVer;
		private string m_fxVer;
		private string m_fxVendor;

		private	string m_serverVersion;
		private	string m_releaseNumber;
		private	string m_dmReleaseNumber;
		private string m_hostname;

		private	int    m_protocolNumber;
		private int	   m_dmStreamingProtocolVersion;
		private	int	   m_cpuCount;

		/// <summary>
		/// OS name ( e.g. Microsoft Windows NT_5.01.2600 )
		/// </summary>
		public string OSName
		{
			get { return m_osName; }
		}
		/// <summary>
		/// OS version ( e.g. 5.01.2600 )
		/// </summary>
		public string OSVersion
		{
			get { return m_osVer; }
		}
		/// <summary>
		/// .NET runtime version
		/// </summary>
		public string FrameworkVersion
		{
			get { return m_fxVer; }
		}
		/// <summary>
		/// .NET runtime vendor
		/// </summary>
		public string FrameworkVendor
		{
			get { return m_fxVendor; }
		}
		/// <summary>
		/// Server version
		/// </summary>
		public string ServerVersion
		{
			get { return m_serverVersion; }
		}

		/// <summary>
		/// Takes OS name, OS version, CPU count and host name from OZSystem, and the runtime
		/// version from Environment.Version. The server version comes from ServerVersion, while the
		/// vendor, release and protocol numbers are fixed literals.
		/// </summary>
		internal OZServerInfo(){
			m_osName = OZSystem.OperatingSystemName;
			m_osVer = OZSystem.OperatingSystemVersion;
			m_fxVer = Environment.Version.ToString();
			m_fxVendor = "Microsoft Corporation";

			m_serverVersion = OZFxVersion.Version;
			m_releaseNumber = "3.0.2003.07.24";
			m_protocolNumber = 2007; 

			m_dmReleaseNumber = "3.0.2003.07.24";

			m_dmStreamingProtocolVersion = OZDSProtocolVersion.Streaming;

			m_cpuCount = OZSystem.CPUCount;
			m_hostname = OZSystem.HostName;
		}

		#region ITransportable implementation

		public void Read(OZDataStream @in)
		{
			m_osName = @in.ReadString();
			m_osVer  = @in.ReadString();
			// The third wire field is the vendor string; it is read and discarded, so m_fxVendor
			// keeps whatever value the instance held before Read.
			@in.ReadString();
			m_fxVer  = @in.ReadString();
			m_serverVersion  = @in.ReadString();
			m_releaseNumber  = @in.ReadString();
			m_protocolNumber = @in.ReadInt();
			m_dmReleaseNumber = @in.ReadString();
			m_dmStreamingProtocolVersion = @in.ReadInt();
		}

		/// <summary>
		/// The field order here must mirror Read exactly; adding, removing or moving a field on one
		/// side shifts every later value the other side reads.
		/// </summary>
		public void Write(OZDataStream @out)
		{
			@out.WriteString(m_osName);
			@out.WriteString(m_osVer);
			@out.WriteString(m_fxVendor);
			@out.WriteString(m_fxVer);
			@out.WriteString(m_serverVersion);
			@out.WriteString(m_releaseNumber);
			@out.WriteInt(m_protocolNumber);
			@out.WriteString(m_dmReleaseNumber);
			@out.WriteInt(m_dmStreamingProtocolVersion);
		}

		public void ReadEx(OZDataStream @in)
		{
			m_osName = @in.ReadString();
			m_osVer  = @in.ReadString();
			@in.ReadString();
			m_fxVer  = @in.ReadString();
			m_serverVersion  = @in.ReadString();
			m_releaseNumber  = @in.ReadString();
			m_protocolNumber = @in.ReadInt();
			m_dmReleaseNumber = @in.ReadString();
			m_dmStreamingProtocolVersion = @in.ReadInt();
			// CPU count and host name come after the fields shared with Read, so a stream written
			// by plain Write ends before them.
			m_cpuCount = @in.ReadInt();

			m_hostname = @in.ReadString();
		}

		public void WriteEx(OZDataStream @out)
		{
			@out.WriteString(m_osName);
			@out.WriteString(m_osVer);
			@out.WriteString(m_fxVendor);
			@out.WriteString(m_fxVer);
			@out.WriteString(m_serverVersion);
			@out.WriteString(m_releaseNumber);
			@out.WriteInt(m_protocolNumber);
			@out.WriteString(m_dmReleaseNumber);
			@out.WriteInt(m_dmStreamingProtocolVersion);
			@out.WriteInt(m_cpuCount);

			@out.WriteString(m_hostname);
		}

		#endregion

		/// <summary>
		/// Prints eight fields, one per line; the streaming protocol version, CPU count and host
		/// name are left out.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder aSB = new System.Text.StringBuilder(256);
			System.IO.StringWriter aSW = new System.IO.StringWriter(aSB);

			aSW.WriteLine("OSName : " + m_osName);
			aSW.WriteLine("OSVersion : " + m_osVer);
			aSW.WriteLine("FrameworkVersion : " + m_fxVer);
			aSW.WriteLine("FrameworkVendor : " + m_fxVendor);
			aSW.WriteLine("ServerVersion : " + m_serverVersion);
			aSW.WriteLine("ReleaseNumber : " + m_releaseNumber);
			aSW.WriteLine("ProtocolNumber : " + m_protocolNumber);
			aSW.WriteLine("DataModuleReleaseNumber : " + m_dmReleaseNumber);

			aSW.Flush();

			return aSB.ToString();
		}
	}
}
