/// <summary>
/// Wraps hex conversion and compares byte arrays as unsigned values, treating the shorter array as
/// if padded with zero bytes.
/// </summary>
class ByteArrayHelper
{
  private ByteArrayHelper()
  {
  }

  internal static byte[] HexToBytes(string hexValue)
  {
    return HexConvert.HexToBytes(hexValue);
  }

  /// <summary>
  /// For example, {1} and {1, 0} compare equal, and {1} against {2} returns -1.
  /// </summary>
  internal static int Compare(byte[] bytes1, byte[] bytes2)
  {
    int l1 = bytes1.Length;
    int l2 = bytes2.Length;
    for (int i = 0; ; i++)
    {
      int v1 = 0;
      int v2 = 0;
      if (i < l1)
        v1 = bytes1[i] & 0xFF;
      else if (i >= l2)
        return 0;
      if (i < l2)
        v2 = bytes2[i] & 0xFF;
      if (v1 > v2)
        return 1;
      else if (v2 > v1)
        return -1;
    }
  }

  internal static string ToString(byte[] bytes)
  {
    return HexConvert.ByteToHex(bytes);
  }
}
