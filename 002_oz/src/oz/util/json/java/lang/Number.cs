/*
 * Abstract base for the numeric wrappers. Subclasses supply the int, long, float and double
 * conversions and toString, while byteValue and shortValue default to narrowing intValue.
 */
namespace oz.util.json.java.lang
{
	public abstract class Number
	{
		public abstract int intValue();

		public abstract long longValue();

		public abstract float floatValue();

		public abstract double doubleValue();

		public virtual byte byteValue()
		{
			return (byte)intValue();
		}

		public virtual short shortValue()
		{
			return (short)intValue();
		}

		public abstract string toString();
	}
}
