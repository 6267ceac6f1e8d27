/*
 * Default cache settings: two cache directories under a home placeholder, caching off, zero valid
 * times and a 100 percent free-memory threshold.
 */
using System;

internal sealed class CacheConfigDefaults
{

    internal const String CACHE_FILE_PATH = "%OZ_HOME%/caches/cache/";
    internal const String DM_CACHE_FILE_PATH = "%OZ_HOME%/caches/dm_cache/";

    internal const bool ACTIVE = false;
	internal const int MEMORY_CACHE_VALID_TIME = 0;
	internal const int DISK_CACHE_VALID_TIME = 0;
	internal const int FREE_MEMORY_PERCENTAGE = 100;
}
