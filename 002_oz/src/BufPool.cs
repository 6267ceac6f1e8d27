using System;
using System.Collections;

/// <summary>
/// Shared pool of transfer buffers (32 KB each). A buffer taken with XtAq should come back
/// through ReleaseBuffer; at most 64 idle buffers are kept.
/// </summary>
internal static class BufPool
{
	internal const int BufferSize = 32 * 1024;
	private const int MaxPooled = 64;

	private static readonly Stack s_buffers = new Stack();

	internal static byte[] XtAq()
	{
		lock (s_buffers)
		{
			if (s_buffers.Count > 0)
				return (byte[])s_buffers.Pop();
		}
		return new byte[BufferSize];
	}

	/// <summary>
	/// Buffers of another size, and null, are ignored.
	/// </summary>
	internal static void ReleaseBuffer(byte[] buffer)
	{
		if (buffer == null || buffer.Length != BufferSize)
			return;
		lock (s_buffers)
		{
			if (s_buffers.Count < MaxPooled)
				s_buffers.Push(buffer);
		}
	}
}
