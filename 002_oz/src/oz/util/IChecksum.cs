namespace oz.util
{
	/// <summary>
	/// A running checksum over bytes.
	/// </summary>
	internal interface IChecksum
	{
		long Value { get; }

		void Reset();

		void Update(int bval);

		void Update(byte[] buffer);

		void Update(byte[] buf, int off, int len);
	}
}
