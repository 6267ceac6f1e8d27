/*
 * Hands out IDs 0, 16777216, 33554432 and so on by shifting a per-instance counter left 24 bits.
 */
namespace oz.util
{
	internal class IDFactory
	{
		private int	_counter;

		public IDFactory()
		{
			_counter = 0;
		}

		public int GetID()
		{
			return _counter++ << 24;
		}
	}
}
