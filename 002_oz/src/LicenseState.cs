/// <summary>
/// Process-wide licence state that has no place in the licence file itself.
/// </summary>
internal static class LicenseState
{
	private static bool s_isBareServerLicense = false;
	private static int s_monitorFlags = 0;

	/// <summary>
	/// True when the server runs bare and was given the built-in all-products licence instead of
	/// a checked licence file.
	/// </summary>
	internal static bool IsBareServerLicense
	{
		get { return s_isBareServerLicense; }
		set { s_isBareServerLicense = value; }
	}

	/// <summary>
	/// Monitor features the licence grants. Bit 1 is USE-SUBMONITOR.
	/// </summary>
	internal static int MonitorFlags
	{
		get { return s_monitorFlags; }
		set { s_monitorFlags = value; }
	}
}
