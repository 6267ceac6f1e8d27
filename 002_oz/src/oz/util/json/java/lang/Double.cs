/*
 * Wraps a double for the JSON code behind the Number interface. Parsing and formatting use Convert
 * with the invariant culture, so "1.5" reads the same under any machine locale.
 */
using System;
namespace oz.util.json.java.lang
{
	public class Double : Number
	{
		public static double POSITIVE_INFINITY = double.PositiveInfinity;

		public static double NEGATIVE_INFINITY = double.NegativeInfinity;

		public static double NaN = double.NaN;

		public static double MAX_VALUE = 1.7976931348623157E+308;

		/// <summary>
		/// This MIN_VALUE is the most negative finite double, while Float.MIN_VALUE is the smallest
		/// positive float.
		/// </summary>
		public static double MIN_VALUE = -1.7976931348623157E+308;

		private double value;

		/// <summary>
		/// Convert uses the invariant culture.
		/// </summary>
		public static string toString(double d)
		{
			return System.Convert.ToString(d, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static Double valueOf(string s)
		{
			return new Double(System.Convert.ToDouble(s, System.Globalization.CultureInfo.InvariantCulture));
		}

		public static double parseDouble(string s)
		{
			return System.Convert.ToDouble(s, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static bool isNaN(double v)
		{
			return double.IsNaN(v);
		}

		public static bool isInfinite(double v)
		{
			// Returns true only for the two infinities; NaN gives false.
			return (v == POSITIVE_INFINITY) || (v == NEGATIVE_INFINITY);
		}

		public Double(double value)
		{
			this.value = value;
		}

		/// <summary>
		/// Parses through valueOf and unwraps the result. Text that is not a number throws
		/// FormatException, and a null string gives 0.
		/// </summary>
		public Double(string s) : this(valueOf(s).doubleValue())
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

		/// <summary>
		/// The narrowing casts truncate toward zero, so 3.9 gives 3 and -3.9 gives -3.
		/// </summary>
		public override byte byteValue()
		{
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
			return (float)value;
		}

		public override double doubleValue()
		{
			return (double)value;
		}

		public int hashCode()
		{
			return value.GetHashCode();
		}

		/// <summary>
		/// Compares with ==, so two NaN wrappers are not equal, while 0.0 and -0.0 are equal.
		/// </summary>
		public bool equals(object obj)
		{
			if (obj is Double)
			{
				if (((Double)obj).value == value)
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
		public int compareTo(Double anotherDouble)
		{
			double num = value;
			double num2 = anotherDouble.value;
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

		/// <summary>
		/// Casts o, so an object that is not a Double throws InvalidCastException.
		/// </summary>
		public int compareTo(object o)
		{
			return compareTo((Double)o);
		}
	}
}
