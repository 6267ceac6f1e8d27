using oz.framework.repository;

/// <summary>
/// The five permission masks stored per grant (oz_perm_* mask1..mask5). mask1 holds the
/// Authority value, so "maskN &gt;= wanted" queries follow the numeric order the permission
/// checker uses (Write covers Read covers View); mask2..mask5 are kept at 0.
/// </summary>
internal static class zxfZ
{
	internal static Authority[] MakePermission(Authority permission)
	{
		return new Authority[] { permission, Authority.None, Authority.None, Authority.None, Authority.None };
	}

	/// <summary>
	/// The Authority held by a set of masks (as read by OZRDB.GetPermission).
	/// </summary>
	internal static Authority ToAuthority(Authority[] masks)
	{
		return masks == null || masks.Length == 0 ? Authority.None : masks[0];
	}
}
