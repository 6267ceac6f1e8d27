/*
 * Wraps a float for the JSON code behind the Number interface. Text is parsed as a double with the
 * invariant culture and then narrowed to float, so a value beyond the float range becomes
 * infinity.
 */
using System;
namespace oz.util.json.java.lang
{
	public class Float : Number
	{
		public static float POSITIVE_INFINITY = float.PositiveInfinity;

		public static float NEGATIVE_INFINITY = float.NegativeInfinity;

		public static float NaN = float.NaN;

		public static float MAX_VALUE = 3.40282347E+38f;

		/// <summary>
		/// This MIN_VALUE is the smallest positive float, not the most negative one.
		/// </summary>
		public static float MIN_VALUE = 1E-45f;

		private float value;

		/// <summary>
		/// Convert uses the invariant culture.
		/// </summary>
		public static string toString(float f)
		{
			return System.Convert.ToString(f, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static Float valueOf(string s)
		{
			// Goes through the double constructor, which narrows to float, so "0.1" is stored as
			// the nearest float.
			return new Float(System.Convert.ToDouble(s, System.Globalization.CultureInfo.InvariantCulture));
		}

		public static float parseFloat(string s)
		{
			// Narrows the parsed double in the same way as valueOf, so parseFloat and valueOf
			// agree for the same text.
			return (float)System.Convert.ToDouble(s, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static bool isNaN(float v)
		{
			return float.IsNaN(v);
		}

		public static bool isInfinite(float v)
		{
			// Returns true only for the two infinities; NaN gives false.
			return (v == POSITIVE_INFINITY) || (v == NEGATIVE_INFINITY);
		}

		public Float(float value)
		{
			this.value = value;
		}

		public Float(double value)
		{
			this.value = (float)value;
		}

		/// <summary>
		/// Parses through valueOf and unwraps the result. Text that is not a number throws
		/// FormatException, and a null string gives 0.
		/// </summary>
		public Float(string s) : this(valueOf(s).floatValue())
		{
		}

		public bool isNaN()
		{
			return isNaN(value);
		}

		public bool isInfinite()
		{
			return isInfinite(value);
		}

		public override string toString()
		{
			return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public override byte byteValue()
		{
			// The narrowing casts truncate toward zero, so 2.7f gives 2 and -2.7f gives -2.
			return (byte)value;
		}

		public override short shortValue()
		{
			return (short)value;
		}

		public override int intValue()
		{
			return (int)value;
		}

		public override long longValue()
		{
			return (long)value;
		}

		public override float floatValue()
		{
			return value;
		}

		public override double doubleValue()
		{
			// Widening keeps the float's rounding, so a value stored from 0.1 comes back as about
			// 0.100000001490116.
			return value;
		}

		public int hashCode()
		{
			return value.GetHashCode();
		}

		/// <summary>
		/// Compares with ==, so two NaN wrappers are not equal, while 0.0f and -0.0f are equal.
		/// </summary>
		public bool equals(object obj)
		{
			if (obj is Float)
			{
				if (((Float)obj).value == value)
				{
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Any comparison involving NaN fails both tests and returns 0.
		/// </summary>
		public int compareTo(Float anotherFloat)
		{
			float num = value;
			float num2 = anotherFloat.value;
			int result;
			if (num < num2)
			{
				result = -1;
			}
			else
			{
				if (num > num2)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			return result;
		}

		public int compareTo(object o)
		{
			// Casts o, so an object that is not a Float throws InvalidCastException.
			return compareTo((Float)o);
		}
	}
}
