/*
 * Writes rows into an in-memory stream using a text-style encoding. Type tags and null markers are
 * ints and strings are UTF. Small integers, longs, decimals and booleans are written as strings,
 * doubles raw, and dates as UTC file-time longs. Binary values are a "**" marker, a length and the
 * raw bytes. GetSize estimates how many bytes a row's fields take.
 */
using System.IO;
using oz.framework.db;

/// <summary>
/// Summary description for RowOutputText
/// </summary>
class RowOutputText : RowOutputBase
{
  internal RowOutputText() : base(new MemoryStream())
  {
  }

  internal RowOutputText(int size) : base(new MemoryStream(size))
  {
  }

  public override void WriteInt(int i) 
  {
    dataStream.WriteInt(i);
  }

  /// <summary>
  /// Pads with zero bytes until the stream length reaches the size last passed to WriteSize. If
  /// WriteSize was never called, rowSize is 0 and nothing is added.
  /// </summary>
  public override void WritePosition(int position)
  {
    dataStream.WriteInt(position);
    while (dataStream.Length < rowSize)
      dataStream.WriteByte(0);
  }

  public override void WriteSize(int size)
  {
    rowSize = size;
    dataStream.WriteInt(size);
  }

  public override void WriteType(DataType type)
  {
    dataStream.WriteInt((int)type);
  }

  public override void WriteString(string s)
  {
    dataStream.WriteUTF(s);
  }

  private int rowSize = 0;

  protected override void writeFieldType(DataType type)
  {
    WriteInt((int)type);
  }

  protected override void writeNull(DataType type)
  {
    WriteType(DataType.NULL);
  }

  protected override void writeChar(string s, DataType type)
  {
    dataStream.WriteUTF(s);
  }

  protected override void writeSmallint(int value)
  {
    dataStream.WriteString(value.ToString());
  }

  protected override void writeLong(long value)
  {
    dataStream.WriteString(value.ToString());
  }

  protected override void writeDouble(double value)
  {
    dataStream.WriteDouble(value);
  }

  protected override void writeDecimal(decimal value)
  {
    dataStream.WriteString(value.ToString());
  }

  protected override void writeBit(bool value)
  {
    dataStream.WriteString(value.ToString());
  }

  protected override void writeDateTime(System.DateTime value)
  {
    dataStream.WriteLong(value.ToFileTimeUtc());
  }

  protected override void writeBinary(byte[] value, DataType type)
  {
    dataStream.WriteString("**");
    dataStream.WriteInt(value.Length);
    dataStream.Write(value, 0, value.Length);
  }
  
  internal static int GetSize(zhZ row)
  {
    object[] data = row.Data;
    DataType[] types = row.AssignedTable.ColumnTypes;
    return getSize(data, data.Length, types);
  }

  /// <summary>
  /// Each field counts 4 bytes for its leading int. Non-null INTEGER adds 4 and floating types add
  /// 8. Binary adds the "**" marker, 4 for the length and the byte count, and other types add the
  /// UTF size of ToString(). For example, BIGINT 42 gives 4 + 4 = 8.
  /// </summary>
  private static int getSize(object[] data, int length, DataType[] types)
  {
    int size = 0;
    for (int j = 0; j < length; j++)
    {
      object value = data[j];
      size += 4; // null check
      if (value == null)
        continue;
      switch (types[j])
      {
        case DataType.INTEGER:
          size += 4;
          break;
        case DataType.FLOAT:
        case DataType.REAL:
        case DataType.DOUBLE:
          size += 8;
          break;
        case DataType.LONGVARBINARY:
        case DataType.VARBINARY:
        case DataType.BINARY:
          size += getUTFSize("**");
          size += 4;
          size += ((byte[])value).Length;
          break;
        default:
          size += getUTFSize(value.ToString());
          break;
      }
    }
    return size;
  }

  /// <summary>
  /// Counts a 2-byte length prefix plus 1 byte per char from U+0001 to U+007F, 3 above U+07FF, and
  /// 2 otherwise, including U+0000. For example, "é" gives 2 + 2 = 4.
  /// </summary>
  private static int getUTFSize(string s)
  {
    int strlen = (s == null) ? 0 : s.Length;
    int utflen = 2;
    for (int i = 0; i < strlen; i++)
    {
      int c = s[i];
      if ((c >= 0x0001) && (c <= 0x007F))
        utflen++;
      else if (c > 0x07FF)
        utflen += 3;
      else
        utflen += 2;
    }
    return utflen;
  }
}
