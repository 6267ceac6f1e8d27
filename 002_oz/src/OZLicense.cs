using System;
using System.Collections;
using System.Reflection;

using oz.framework.cp;
using oz.framework.errorcode;
using oz.framework.license;

/// <summary>
/// Special licence: a plug-in implementing ILicense, named by the MODULEPATH and MAIN attributes
/// of a verified OZ-SERVER-FRAMEWORK-SPECIAL entry, confirms each service request and each
/// database connection. While no such licence passed, it is disabled and confirms nothing.
/// </summary>
internal sealed class OZLicense
{
	private static ILicense s_license = null;

	private OZLicense()
	{
	}

	internal static bool IsSpecialLicenseEnabled
	{
		get { return s_license != null; }
	}

	/// <summary>
	/// Loads the plug-in class MAIN from the module file and runs its own Check. Null when it
	/// passed, so the special licence is enabled; otherwise the error text, and it stays disabled.
	/// </summary>
	internal static string Load(string modulePath, OZLicenseInfo attrs, string productName, string version, IDictionary info)
	{
		s_license = null;
		ILicense license;
		try
		{
			Assembly assembly = Assembly.LoadFrom(modulePath);
			Type type = assembly.GetType(attrs["MAIN"], true);
			license = Activator.CreateInstance(type) as ILicense;
		}
		catch (Exception e)
		{
			return "Can't load the special license module " + attrs["MAIN"] + " : " + e.Message;
		}
		if (license == null)
		{
			return attrs["MAIN"] + " does not implement " + typeof(ILicense).FullName + ".";
		}

		IDictionary prop = (info == null) ? new Hashtable() : info;
		prop[OZLicenseConst.INIT_CONFIG] = attrs.Attributes;
		string error;
		try
		{
			error = license.Check(productName, version, prop);
		}
		catch (OZSpecialLicenseException e)
		{
			error = e.Message;
		}
		if (error == null)
		{
			s_license = license;
		}
		return error;
	}

	/// <summary>
	/// Info keys are the SERVICE_* names of OZLicenseConst. A refusal by the plug-in becomes an
	/// OZSpecialLicenseCPException, so it travels back to the client.
	/// </summary>
	internal static void ConfirmService(IDictionary info)
	{
		ILicense license = s_license;
		if (license == null)
		{
			return;
		}
		try
		{
			license.ConfirmService(info);
		}
		catch (OZSpecialLicenseException e)
		{
			throw toCPException(e);
		}
	}

	/// <summary>
	/// The info key is DB_PROPERTY of OZLicenseConst, the pool key asked for.
	/// </summary>
	internal static void ConfirmConnection(IDictionary info)
	{
		ILicense license = s_license;
		if (license == null)
		{
			return;
		}
		try
		{
			license.ConfirmConnection(info);
		}
		catch (OZSpecialLicenseException e)
		{
			throw toCPException(e);
		}
	}

	private static OZCPException toCPException(OZSpecialLicenseException e)
	{
		OZErrorCode code = (e.ErrorCode == OZErrorCode.UNDEFINED) ? OZErrorCode.MDUL_SPL_FAIL_TO_CONFIRM_SERVICE : e.ErrorCode;
		return new OZSpecialLicenseCPException(code, e.Message);
	}
}
