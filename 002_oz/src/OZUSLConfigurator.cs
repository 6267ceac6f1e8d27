/*
 * Reads the USL configuration. When UseUserSecurityLogicVer30 equals true ignoring case, it
 * enables USL at version 30 with a provider built from the same properties. The two lookups
 * forward to that provider and log the result at debug level.
 */
using oz.server;
using oz.util;
using zRjZ = PropertiesConfigurationFile;
using ztgZ = PropertiesUSLProvider;
using zrgZ = IUSLProvider;

internal sealed class OZUSLConfigurator : zRjZ
{
	/// <summary>
	/// initialize only ever sets usingUSL and uslVersion, never clears them.
	/// </summary>
	private bool usingUSL = false;
	public bool UsingUSL
	{
		get
		{
			return usingUSL;
		}
	}

	private int uslVersion = 0;
	public int USLVersion
	{
		get
		{
			return uslVersion;
		}
	}

	internal override string Name
	{
		get
		{
			return "USL";
		}
	}

	internal OZUSLConfigurator()
		: base(PathFinder.USLConfigFileName, OZBareServerConfiguration.Null, true)
	{

	}

	
	private zrgZ uslLogic;

	protected internal override void initialize(oz.util.OZProperties props, bool throwOnError)
	{
		// USL 설정 값 Properties 가공
		string useVer30 = props["UseUserSecurityLogicVer30"];
		if (OZString.EqualsIgnoreCase("true", useVer30))
		{
			usingUSL = true;
			uslVersion = 30;
			uslLogic = new ztgZ(props);
		}
	}

	/// <summary>
	/// uslLogic is assigned only when USL is enabled, so this depends on UsingUSL being true.
	/// </summary>
	public string GetClientUSL(string itemName, string categoryName)
	{
		string ret = uslLogic.GetClientUSL(itemName, categoryName);

		if (xEnQ.IsDebugEnabled)
		{
			xEnQ.Debug("GetClientUSL(" + itemName + ", " + categoryName + "): " + ret);
		}

		return ret;
	}

	public string GetServerUSL(string itemName, string categoryName)
	{
		string ret = uslLogic.GetServerUSL(itemName, categoryName);

		if (xEnQ.IsDebugEnabled)
		{
			xEnQ.Debug("GetServerUSL(" + itemName + ", " + categoryName + "): " + ret);
		}

		return ret;
	}
}
