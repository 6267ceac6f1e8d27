/// <summary>
/// Default store settings: a 4096-byte buffer, an initial capacity of 256 and mode 0.
/// </summary>
internal sealed class StoreConfigDefaults
{
	internal const int BUFFER_SIZE = 4 * 1024;
	internal const int INITIAL_CAPACITY = 256;
    internal const int MODE = 0;
}
