/*
 * Maps one ASCII byte to its hexadecimal digit value, taking upper- and lowercase letters alike.
 * Any other byte yields 255, which is never a valid digit, so callers must test for it.
 */
using System.Xml.Schema;

internal class HexDigitParser
{
	public static byte AtlGetHexValue(byte chIn)
	{
		checked
		{
			byte result;
			// The cases are ASCII codes: 48 to 57 are '0' to '9', 65 to 70 are 'A' to 'F' and 97
			// to 102 are 'a' to 'f'. For example, 99 ('c') and 67 ('C') both return 12.
			switch (chIn)
			{
				case 48:
				{
					result = 0;
					return result;
				}
				case 49:
				{
					result = 1;
					return result;
				}
				case 50:
				{
					result = 2;
					return result;
				}
				case 51:
				{
					result = 3;
					return result;
				}
				case 52:
				{
					result = 4;
					return result;
				}
				case 53:
				{
					result = 5;
					return result;
				}
				case 54:
				{
					result = 6;
					return result;
				}
				case 55:
				{
					result = 7;
					return result;
				}
				case 56:
				{
					result = 8;
					return result;
				}
				case 57:
				{
					result = 9;
					return result;
				}
				case 65:
				case 97:
				{
					result = 10;
					return result;
				}
				case 66:
				case 98:
				{
					result = 11;
					return result;
				}
				case 67:
				case 99:
				{
					result = 12;
					return result;
				}
				case 68:
				case 100:
				{
					result = 13;
					return result;
				}
				case 69:
				case 101:
				{
					result = 14;
					return result;
				}
				case 70:
				case 102:
				{
					result = 15;
					return result;
				}
			}
			// Reached for any byte outside the three ranges, including 0 and every byte above 127.
			result = 255;
			return result;
		}
	}
}
