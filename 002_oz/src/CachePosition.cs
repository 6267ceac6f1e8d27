/// <summary>
/// Where a cache lookup found (or will store) its entry.
/// </summary>
internal enum CachePosition
{
	NotCached = 0,
	InMemory,
	InDisk
}
