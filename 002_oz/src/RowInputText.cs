/*
 * Decodes row fields from a byte array through the inherited m_stream. Type tags and null flags
 * are read as ints and text as UTF. Small integers, longs and decimals are read as number strings
 * and parsed back. Doubles are read raw and dates as UTC file-time longs. Binary values come
 * either as hex text or after a "**" marker.
 */
using oz.framework.db;
using zoZ = RowDataReader;
/// <summary>
/// Summary description for RowInputText
/// </summary>
class RowInputText : zoZ
{
  internal RowInputText(byte[] data, int position) : base(data, position)
  {
  }

  // ---------------------------------------------------------------------

  public override int ReadType()
  {
    return m_stream.ReadInt();
  }

  public override int ReadInt()
  {
    return m_stream.ReadInt();
  }

  public override string ReadString()
  {
    return m_stream.ReadUTF();
  }

  private string ReadNumberText()
  {
    return m_stream.ReadString();
  }

  internal byte[] ReadRawBytes()
  {
    byte[] data = new byte[m_stream.ReadInt()];
    m_stream.ReadFully(data);
    return data;
  }

  protected override bool checkNull()
  {
    return m_stream.ReadInt() == 0;
  }

  protected override string readChar()
  {
    return m_stream.ReadUTF();
  }

  protected override int readSmallInt()
  {
    return int.Parse(ReadNumberText());    
  }

  protected override long readLong()
  {
    return long.Parse(ReadNumberText());
  }

  protected override double readDouble()
  {
    return m_stream.ReadDouble();
  }

  protected override decimal readDecimal()
  {
    return decimal.Parse(ReadNumberText());
  }

  protected override bool readBit()
  {
    return bool.Parse(ReadString());
  }

  protected override System.DateTime readDateTime()
  {
    // The long read here holds file-time ticks and is turned back into a UTC DateTime.
    return System.DateTime.FromFileTimeUtc(readLong());
  }

  protected override byte[] readBinary()
  {
    string hex = ReadString();
    // A "**" marker means an int length and then that many raw bytes follow; any other string is
    // converted as hex text.
    return ("**".Equals(hex)) ? ReadRawBytes() : ByteArrayHelper.HexToBytes(hex);
  }
}
