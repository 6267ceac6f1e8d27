using oz.framework.cp.io;

namespace oz.dm.sdm
{
	/// <summary>
	/// A data module that can be stored as a scheduled data module (.sdm): it is written to and
	/// read from a stream whole.
	/// </summary>
	public interface zDcZ
	{
		DataModuleType Type { get; }

		void Write(OZDataStream @out);

		void Read(OZDataStream @in);
	}
}
