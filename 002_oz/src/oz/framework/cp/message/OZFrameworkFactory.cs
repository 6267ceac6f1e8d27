/*
 * Builds a static table that maps command type names to request types for one product license
 * target, and creates request objects from it on demand. Init picks one embedded command resource,
 * clears the table and loads one type name per nonblank line. GetClass then looks up the exact
 * name and creates a new instance through its parameterless constructor. Init must run before
 * GetClass, because an empty table rejects every name. Load and creation failures are rethrown as
 * OZInitialException or OZCPException with license error codes.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using oz.framework.cp;
using oz.framework.errorcode;
using oz.util;
using OZIOUtil = IOUtil;

namespace oz.framework.cp.message
{
	/// <summary>
	/// 수행할 명령에 해당하는 CP 메시지 객체의 생성/저장을 담당하는 클래스.
	/// </summary>
	internal class OZFrameworkFactory
	{
		/// <summary>
		/// Static and shared by every caller. Keys are the type-name lines exactly as they appear
		/// in the resource.
		/// </summary>
		private static Hashtable m_fx = new Hashtable();

		public static int Init(OZLicenseTarget license)
		{
			TextReader tr = null;
			String line = String.Empty;
			String resourcesLocation = String.Empty;

			switch (license)
			{
				case OZLicenseTarget.MANAGER:
					resourcesLocation = "oz.framework.cp.message.cmd.allproducts.cmd";
					break;
				case OZLicenseTarget.REPORT:
					resourcesLocation = "oz.framework.cp.message.cmd.report.cmd";
					break;
				case OZLicenseTarget.APPLICATION:
					resourcesLocation = "oz.framework.cp.message.cmd.application.cmd";
					break;
				default:
					string msg = "Unknown Product [ " + license + " ]";
					throw new OZInitialException(OZErrorCode.MNGR_LICENSE_UNKNOWN_PRODUCT, msg);
			}

			// Clearing first means a second Init replaces the previous product's commands rather
			// than merging with them.
			m_fx.Clear();

			Assembly tmpAssembly = Assembly.GetExecutingAssembly();
			Stream stream = null;
			Type serviceClass = null;

			try
			{

				stream = tmpAssembly.GetManifestResourceStream(resourcesLocation);
				tr = new StreamReader(stream);

				while ((line = tr.ReadLine()) != null)
				{
					if (!OZString.IsNullOrEmpty(line))
					{
						// With throwOnError, a name that cannot be resolved throws instead of
						// storing null; a TypeLoadException is mapped in the catch below.
						serviceClass = Type.GetType(line, throwOnError: true);
						m_fx[line] = serviceClass;
					}
				}


				// Returns the number of distinct type names; duplicate lines share one entry.
				return m_fx.Count;
			}
			catch (IOException)
			{
				string msg = "Fail to load cmd resource location.";
				throw new OZInitialException(OZErrorCode.MNGR_LICENSE_RESOURCE_LOCATION_LOAD_FAIL, msg);
			}
			catch (TypeLoadException)
			{
				string msg = "Fail to load cmd resource.";
				throw new OZInitialException(OZErrorCode.MNGR_LICENSE_FAIL_TO_LOAD_COMMAND, msg);
			}
			finally
			{
				OZIOUtil.Finalize(tr);
			}
		}

		public static OZCPRequest GetClass(String className)
		{
			Type serviceClass = (Type) m_fx[className];

			if(null == serviceClass)
			{
				String message = "Not supported service name :" + className;
				throw new OZCPException(OZErrorCode.MNGR_LICENSE_NOT_SUPPORTED_SERVICE, message);
			}

			try
			{
				// Each call returns a new instance, so requests are never shared.
				return (OZCPRequest) Activator.CreateInstance(serviceClass);
			}
			catch (TargetInvocationException e)
			{   
				string message = "Constructor threw an exception; " + e.Message;
				throw new OZCPException(OZErrorCode.MNGR_LICENSE_FAIL_TO_CREATE_SERVICE, message);
			}
			catch (MethodAccessException e)
			{
			    string message = "User doesn't have authority to create instance; " + e.Message;
				throw new OZCPException(OZErrorCode.MNGR_LICENSE_FAIL_TO_CREATE_SERVICE, message);
			}
			catch (MissingMethodException e)
			{
				string message = "Cannot fild public constructor; " + e.Message;
				throw new OZCPException(OZErrorCode.MNGR_LICENSE_FAIL_TO_CREATE_SERVICE, message);
			}
			catch (MemberAccessException e)
			{
				string message = "Illegal calling mechanism; " + e.Message;
				throw new OZCPException(OZErrorCode.MNGR_LICENSE_FAIL_TO_CREATE_SERVICE, message);
			}
			catch (System.Runtime.InteropServices.InvalidComObjectException e)
			{
				string message = "Cannot get COM type by GetTypeFromProgID or GetTypeFromCLSID; " + e.Message;
				throw new OZCPException(OZErrorCode.MNGR_LICENSE_FAIL_TO_CREATE_SERVICE, message);
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				string message = "Invalid class identifier or class is not registered; " + e.Message;
				throw new OZCPException(OZErrorCode.MNGR_LICENSE_FAIL_TO_CREATE_SERVICE, message);
			}
			catch (TypeLoadException e)
			{
				string message = "Invalid type; " + e.Message;
				throw new OZCPException(OZErrorCode.MNGR_LICENSE_FAIL_TO_CREATE_SERVICE, message);
			}
		}

		//test용 main 
		public static void Main(string[] args)
		{
			// Prints how many commands the MANAGER resource lists.
			Console.WriteLine(Init(OZLicenseTarget.MANAGER).ToString());
		}
	}
}
