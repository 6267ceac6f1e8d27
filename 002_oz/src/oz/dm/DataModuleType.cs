namespace oz.dm
{
	/// <summary>
	/// Kind of a mid data module (where its body lives). The real-time kinds carry the
	/// RealTimeBase bit on top of the plain kind.
	/// </summary>
	public enum DataModuleType
	{
		Normal				= 1,
		Memory				= 2,
		File				= 3,
		MemoryCache			= 4,
		FileCache			= 5,
		SharedMemoryCache	= 6,
		RealTimeBase		= 0x10,
		RealTimeNormal		= RealTimeBase | Normal,
		RealTimeMemory		= RealTimeBase | Memory,
		RealTimeFile		= RealTimeBase | File
	}
}
