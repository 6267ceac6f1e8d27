using System.Collections;

/// <summary>
/// Pool of 8 KB buffers for copying binary column values; XtAq takes one, ReleaseBuffer gives
/// it back.
/// </summary>
internal static class zkkZ
{
	internal const int BUFFER_SIZE = 8192;
	private const int MAX_POOLED = 32;

	private static readonly Stack s_pool = new Stack();

	public static byte[] XtAq()
	{
		lock (s_pool)
		{
			if (s_pool.Count > 0)
			{
				return (byte[])s_pool.Pop();
			}
		}
		return new byte[BUFFER_SIZE];
	}

	public static void ReleaseBuffer(byte[] buffer)
	{
		if (buffer == null || buffer.Length != BUFFER_SIZE)
		{
			return;
		}
		lock (s_pool)
		{
			if (s_pool.Count < MAX_POOLED)
			{
				s_pool.Push(buffer);
			}
		}
	}
}
