using System;
using System.Text;

/// <summary>
/// Hex text conversions of the embedded row store: two lower-case hex digits per byte.
/// </summary>
internal sealed class HexConvert
{
  private HexConvert()
  {
  }

  /// <summary>
  /// An odd trailing digit is ignored. A non-hex character throws FormatException.
  /// </summary>
  internal static byte[] HexToBytes(string hexValue)
  {
    int length = hexValue.Length / 2;
    byte[] data = new byte[length];
    for (int i = 0; i < length; i++)
    {
      byte high = HexDigitParser.AtlGetHexValue((byte)hexValue[i * 2]);
      byte low = HexDigitParser.AtlGetHexValue((byte)hexValue[i * 2 + 1]);
      if (high == 255 || low == 255)
      {
        throw new FormatException("invalid hex digit in " + hexValue);
      }
      data[i] = (byte)((high << 4) | low);
    }
    return data;
  }

  internal static string ByteToHex(byte[] bytes)
  {
    StringBuilder sb = new StringBuilder(bytes.Length * 2);
    foreach (byte b in bytes)
    {
      sb.Append(b.ToString("x2"));
    }
    return sb.ToString();
  }
}
