/*
 * Collects host facts once, in the static constructor, through Win32 calls and the .NET
 * environment, and exposes them as static properties beside process-wide flags such as
 * IsBareServer and IsDaemon. Time helpers convert between DateTime and millisecond counts measured
 * from DATE_BASIS, and CalculateTimeInMillis and ToDateTime undo each other. Two writers put these
 * facts on disk: SaveServerInformation as readable text when a configuration flag asks for it, and
 * SaveClient as one encoded line per call in a size-capped file beside the log. The static
 * constructor swallows all exceptions, so after a failure the facts not yet set stay null or zero.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using OZServerContext = zWjZ;
using OZLicenseAttribute = oz.framework.license.OZLicenseInfo;
using OZLicenseManager = oz.script.LicenseInfo;
using OZClientInfo = ViewerLicenseChecker;
using OZClientRegistry = LicenseHandler;

namespace oz.util
{
	/// <summary>
	/// 운영체제, 메모리, 시간 등 시스템 정보를 제공한다.
	/// </summary>
	public sealed class OZSystem
	{
		/// <summary>
		/// These sizes match the managed layout of OSVERSIONINFOEX below: five ints (20 bytes) plus
		/// the 128-byte ANSI buffer make 148, and three shorts and two bytes add 8 more for 156.
		/// </summary>
		public const short OSVERSIONINFOEX_SIZE = 156;
		public const short OSVERSIONINFO_SIZE = 148;
		public const byte VER_PLATFORM_WIN32s = 0;
		public const byte VER_PLATFORM_WIN32_WINDOWS = 1;
		public const byte VER_PLATFORM_WIN32_NT = 2;
		public const byte VER_NT_WORKSTATION = 1;

		internal static readonly DateTime DATE_BASIS;

		private static readonly string s_osName;
		private static readonly string s_osVersion;
		private static readonly string s_osVendor;
		private static readonly int s_cpuCount;
		private static readonly string s_hostName;
		private static bool s_isBareServer;
		private static bool s_isDaemon;

		[DllImport("kernel32", EntryPoint = "GlobalMemoryStatusEx")]
		internal static extern bool GlobalMemoryStatusEx(ref MemoryStatus memoryStatus);

		[DllImport("kernel32.dll", EntryPoint = "GetSystemInfo")]
		private static extern void GetSystemInfo(ref SystemInfo si);

		[DllImport("kernel32.dll", EntryPoint = "GetVersionExA")]
		public static extern int GetVersionEx(ref OZSystem.OSVERSIONINFOEX o);

		static OZSystem()
		{
			// The epoch as a local clock reading, read once; subtracting it from a local DateTime
			// such as DateTime.Now gives the elapsed time since the epoch.
			DATE_BASIS = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
			s_isBareServer = false;
			s_isDaemon = false;
			try
			{
				SystemInfo systemInfo = default(SystemInfo);
				GetSystemInfo(ref systemInfo);
				// On any runtime from 2.0 on, the count comes from Environment.ProcessorCount
				// through reflection, and the SYSTEM_INFO value is used only below that.
				if (Environment.Version.Major >= 2)
				{
					object processorCount = Type.GetType("System.Environment").GetProperty("ProcessorCount").GetGetMethod().Invoke(null, null);
					s_cpuCount = (int)processorCount;
				}
				else
				{
					s_cpuCount = (int)systemInfo.NumberOfProcessors;
				}

				OSVERSIONINFOEX versionInfo = default(OSVERSIONINFOEX);
				versionInfo.dwOSVersionInfoSize = OSVERSIONINFOEX_SIZE;
				// If the extended call fails it is retried with the shorter size; then only the
				// first 148 bytes are filled, wProductType stays 0 and workstation is false.
				if (GetVersionEx(ref versionInfo) == 0)
				{
					versionInfo.dwOSVersionInfoSize = OSVERSIONINFO_SIZE;
					GetVersionEx(ref versionInfo);
				}

				bool workstation = versionInfo.wProductType == VER_NT_WORKSTATION;
				if (versionInfo.dwPlatformId != VER_PLATFORM_WIN32_NT)
				{
					s_osName = "Unknown";
				}
				else if (3 == versionInfo.dwMajorVersion)
				{
					s_osName = "Windows NT 3.51";
				}
				else if (4 == versionInfo.dwMajorVersion)
				{
					s_osName = "Windows NT 4.0";
				}
				else if (5 == versionInfo.dwMajorVersion)
				{
					if (0 == versionInfo.dwMinorVersion)
					{
						s_osName = "Windows 2000";
					}
					else if (1 == versionInfo.dwMinorVersion)
					{
						s_osName = "Windows XP";
					}
					else if (2 == versionInfo.dwMinorVersion)
					{
						s_osName = "Windows Server 2003";
					}
				}
				else if (6 == versionInfo.dwMajorVersion)
				{
					if (0 == versionInfo.dwMinorVersion)
					{
						s_osName = workstation ? "Windows Vista" : "Windows Server 2008";
					}
					else if (1 == versionInfo.dwMinorVersion)
					{
						s_osName = workstation ? "Windows 7" : "Windows Server 2008 R2";
					}
					else if (2 == versionInfo.dwMinorVersion)
					{
						s_osName = workstation ? "Windows 8" : "Windows Server 2012";
					}
					else if (3 == versionInfo.dwMinorVersion)
					{
						s_osName = workstation ? "Windows 8.1" : "Windows Server 2012 R2";
					}
				}
				else if (10 == versionInfo.dwMajorVersion)
				{
					// Windows 10, 11 and the servers all report 10.0 and are told apart by build:
					// a workstation at 22000 or higher is Windows 11, and a server build of 20348
					// passes the 17134 and 20348 checks and lands on Windows Server 2022.
					if (0 == versionInfo.dwMinorVersion)
					{
						if (workstation && versionInfo.dwBuildNumber < 22000)
						{
							s_osName = "Windows 10";
						}
						else if (workstation && versionInfo.dwBuildNumber >= 22000)
						{
							s_osName = "Windows 11";
						}
						else if (versionInfo.dwBuildNumber < 17134)
						{
							s_osName = "Windows Server 2016";
						}
						else if (versionInfo.dwBuildNumber < 20348)
						{
							s_osName = "Windows Server 2019";
						}
						else if (versionInfo.dwBuildNumber < 26100)
						{
							s_osName = "Windows Server 2022";
						}
						else
						{
							s_osName = "Windows Server 2025";
						}
					}
				}
				else
				{
					s_osName = "Windows NT - Unknown";
				}

				// Covers the 5.x, 6.x and 10.x minor versions that matched no branch and left the
				// name unset.
				if (OZString.IsNullOrEmpty(s_osName))
				{
					s_osName = "Windows NT - Unknown";
				}

				s_osVersion = Environment.OSVersion.ToString();
				s_osVendor = "Microsoft Corporation";
				s_hostName = System.Net.Dns.GetHostName();
			}
			catch (Exception)
			{
			}
		}

		public OZSystem()
		{
		}

		public static string OperatingSystemName
		{
			get
			{
				return s_osName;
			}
		}

		public static string OperatingSystemVersion
		{
			get
			{
				return s_osVersion;
			}
		}

		public static string OperatingSystemVendor
		{
			get
			{
				return s_osVendor;
			}
		}

		public static MemoryStatus CurrentMemoryStatus
		{
			get
			{
				MemoryStatus status = default(MemoryStatus);
				// The size field must be set before the call; 64 is the byte size of the native
				// MEMORYSTATUSEX structure.
				status.Length = 64u;
				GlobalMemoryStatusEx(ref status);
				return status;
			}
		}

		public static int FreeMemoryPercentage
		{
			get
			{
				return CurrentMemoryStatus.FreeMemoryPercentage;
			}
		}

		public static long CalculateTimeInMillis(DateTime dt)
		{
			// The cast truncates to whole milliseconds, so ToDateTime(CalculateTimeInMillis(t))
			// returns t with sub-millisecond ticks dropped.
			return (long)dt.Subtract(DATE_BASIS).TotalMilliseconds;
		}

		public static long CurrentTimeInMillis
		{
			get
			{
				return (long)DateTime.Now.Subtract(DATE_BASIS).TotalMilliseconds;
			}
		}

		public static DateTime ToDateTime(long javaTimeInMillis)
		{
			return DATE_BASIS.Add(TimeSpan.FromMilliseconds(javaTimeInMillis));
		}

		public static bool IsBareServer
		{
			get
			{
				return s_isBareServer;
			}
			set
			{
				s_isBareServer = value;
			}
		}

		internal static bool IsDaemon
		{
			get
			{
				return s_isDaemon;
			}
			set
			{
				s_isDaemon = value;
			}
		}

		public static long CurrentTimeInSec
		{
			get
			{
				return (long)DateTime.Now.Subtract(DATE_BASIS).TotalSeconds;
			}
		}

		public static int CPUCount
		{
			get
			{
				return s_cpuCount;
			}
		}

		/// <summary>
		/// 설치된 .NET Framework 중 가장 높은 버전을 구한다.
		/// </summary>
		public static double CheckFrameworkMaxVersion()
		{
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
			key = key.OpenSubKey("Software\\Microsoft\\NET Framework Setup\\NDP");
			string[] names = key.GetSubKeyNames();
			double maxVersion = 1.1;
			for (int i = 0; i < names.Length; i++)
			{
				// Accepts names containing "v" longer than three characters and parses characters
				// 1 to 3, so "v4.0.30319" yields 4.0 and "v3.5" yields 3.5; the result never falls
				// below the starting 1.1. If the NDP key is missing, OpenSubKey returns null and
				// the next call throws, uncaught here.
				if (names[i].IndexOf("v") >= 0 && names[i].Length > 3)
				{
					double version = double.Parse(names[i].Substring(1, 3), System.Globalization.CultureInfo.InvariantCulture);
					maxVersion = Math.Max(maxVersion, version);
				}
			}
			return maxVersion;
		}

		public static string HostName
		{
			get
			{
				return s_hostName;
			}
		}

		public static void SaveServerInformation(oz.framework.log.OZLog log, string homePath, string cfgPath)
		{
			try
			{
				bool saveInformation = false;
				OZProperties props = new OZProperties();
				props.Load(cfgPath, false);
				// Nothing is written unless the configuration sets save_system_information; any
				// failure, including an empty address list, is logged as a warning and not
				// rethrown.
				saveInformation = props.GetBoolProperty("save_system_information", false);
				if (saveInformation)
				{
					string osName = OperatingSystemName;
					string hostName = HostName;
					string[] addresses = OZNetwork.GetSystemIPs();
					int cpuCount = CPUCount;
					string path = homePath + "\\license\\ozsystem.info";
					StreamWriter writer = new StreamWriter(OZFile.CreateFile(path));
					writer.WriteLine("OS Name    : " + osName);
					writer.WriteLine("Hostname   : " + hostName);
					writer.WriteLine("CPU count  : " + cpuCount);
					writer.WriteLine("System IPs : " + addresses[0]);
					for (int i = 1; i < addresses.Length; i++)
					{
						writer.WriteLine("             " + addresses[i]);
					}
					writer.Flush();
					writer.Close();
					writer = null;
				}
			}
			catch (Exception e)
			{
				log.Warn("Error saving system informatio : " + e.Message);
			}
		}

		/// <summary>
		/// Synchronized on a static method locks on the type, so concurrent calls write their lines
		/// one at a time.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static void SaveClient()
		{
			StreamWriter writer = null;
			try
			{
				try
				{
					string path = OZServerContext.LogManager.FileLocation;
					// Keeps everything up to the last '/' of the log location; with no '/' only
					// the bare file name remains.
					path = path.Substring(0, path.LastIndexOf("/") + 1) + "ClientList.info";
					FileInfo file = new FileInfo(path);
					bool append = true;
					if (file.Exists)
					{
						// Above 52428800 bytes (50 MiB) the file is deleted and started afresh
						// instead of appended to.
						if (file.Length > 52428800L)
						{
							file.Delete();
							append = false;
						}
					}

					string osName = OperatingSystemName;
					string hostName = HostName;
					string[] addresses = OZNetwork.GetSystemIPs();
					int cpuCount = CPUCount;
					string timeFormat = "yyyy-MM-dd HH:mm:ss.fff";
					// Round-trips through the millisecond helpers, which drops sub-millisecond
					// ticks before formatting.
					DateTime now = ToDateTime(CalculateTimeInMillis(DateTime.Now));

					StringWriter content = new StringWriter();
					content.Write("Time:");
					content.Write(now.ToString(timeFormat));
					content.Write("\t");
					content.Write("OS Name:");
					content.Write(osName);
					content.Write("\t");
					content.Write("Hostname:");
					content.Write(hostName);
					content.Write("\t");
					content.Write("CPU count:");
					content.Write(cpuCount);
					content.Write("\t");
					content.Write("System IPs:");
					content.Write(addresses[0]);
					for (int i = 1; i < addresses.Length; i++)
					{
						content.Write("," + addresses[i]);
					}
					content.Write("\t");
					content.Write("MAX-CLIENT:");
					OZLicenseAttribute[] attributes = OZLicenseManager.LicenseAttributes;
					int count = OZCollection.GetLength(attributes);
					// The MaxClient values of all non-special attributes are written back to back
					// with no separator, so 10 and 5 appear as 105.
					for (int i = 0; i < count; i++)
					{
						if (!attributes[i].IsSpecial)
						{
							content.Write(attributes[i].MaxClient);
						}
					}
					content.Write("\t");
					OZClientInfo clientInfo = OZClientRegistry.ClientInfo;
					content.Write("Registered-Client:IOS-");
					content.Write(clientInfo.RegisteredIOS);
					content.Write(",ANDROID-");
					content.Write(clientInfo.RegisteredAndroid);
					content.Write(",WINRT-");
					content.Write(clientInfo.RegisteredWinRT);

					if (append)
					{
						writer = file.AppendText();
					}
					else
					{
						writer = new StreamWriter(file.Open(FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite));
					}
					// The whole tab-separated record is passed through Auth.Encode and stored as
					// one line.
					string encoded = oz.framework.db.Auth.Encode(content.ToString());
					writer.WriteLine(encoded);
					writer.Flush();
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				// Exceptions above are swallowed; this block still flushes and closes any writer
				// that was opened.
				if (writer != null)
				{
					writer.Flush();
					writer.Close();
					writer = null;
				}
			}
		}

		/// <summary>
		/// Field order and types follow the native structure so the marshaller lays it out as
		/// GetVersionExA expects, with szCSDVersion as a fixed 128-byte buffer.
		/// </summary>
		public struct OSVERSIONINFOEX
		{
			public int dwOSVersionInfoSize;
			public int dwMajorVersion;
			public int dwMinorVersion;
			public int dwBuildNumber;
			public int dwPlatformId;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string szCSDVersion;
			public short wServicePackMajor;
			public short wServicePackMinor;
			public short wSuiteMask;
			public byte wProductType;
			public byte wReserved;
		}
	}
}
