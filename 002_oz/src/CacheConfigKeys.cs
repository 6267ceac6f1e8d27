/*
 * Property key names for cache settings; the last four match the literal keys that CacheConfig
 * reads in Configure and emits after a section prefix.
 */
using System;

internal sealed class CacheConfigKeys
{
    internal const String CACHE_FILE_PATH = "CACHE_FILE_PATH";
    internal const String DM_CACHE_FILE_PATH = "DM_CACHE_FILE_PATH";

    internal const String ACTIVE = "active";
	internal const String MEMORY_CACHE_VALID_TIME = "memoryCacheValidTime";
	internal const String DISK_CACHE_VALID_TIME = "diskCacheValidTime";
	internal const String FREE_MEMORY_PERCENTAGE = "freeMemoryPercentage";
}
