/*
 * Serializes a row's values to a stream wrapped in an OZDataStream and leaves the byte layout of
 * each field to subclasses. Write walks the column types in step with the values. A null value
 * goes to writeNull alone. Any other value is first tagged by writeFieldType, then cast to the CLR
 * type expected for its column and passed to one of the typed abstract writers.
 */
using System.IO;
using oz.framework.cp.io;
using oz.framework.db;
using zXZ = DataErrors;

/// <summary>
/// Summary description for RowOutputInterface
/// </summary>
abstract class RowOutputBase : zDZ
{
  protected OZDataStream dataStream;
  /// <summary>
  /// When true, Write(object[], zSZ) leaves out the table's last column.
  /// </summary>
  protected bool usesXid;

  public System.IO.Stream BaseStream
  {
    get { return dataStream; }
  }

  public RowOutputBase(Stream output)
  {
    dataStream = new OZDataStream(output);
  }

  public void Write(object[] data, zSZ table)
  {
    DataType[] types = table.ColumnTypes;
    int length = types.Length;
    if (usesXid) // using XID
      length--; // exclude XID
    Write(length, types, data);
  }

  /// <summary>
  /// Only the first length entries are written, so data and types must each hold at least that many
  /// or indexing throws. A value whose boxed type differs from the cast for its column, such as a
  /// long in an INTEGER column, throws InvalidCastException.
  /// </summary>
  public void Write(int length, DataType[] types, object[] data)
  {
    for (int i = 0; i < length; i++)
    {
      object value = data[i];
      DataType type = types[i];
      if (value == null)
      {
        writeNull(type);
        continue;
      }
      writeFieldType(type);
      switch (type)
      {
        case DataType.CHAR:
        case DataType.VARCHAR:
        case DataType.LONGVARCHAR:
        case DataType.VARCHAR_IGNORECASE:
          writeChar((string)value, type);
          break;
        case DataType.TINYINT:
        case DataType.SMALLINT:
          writeSmallint((int)value);
          break;
        case DataType.INTEGER:
          WriteInt((int)value);
          break;
        case DataType.BIGINT:
          writeLong((long)value);
          break;
        case DataType.REAL:
        case DataType.FLOAT:
        case DataType.DOUBLE:
          writeDouble((double)value);
          break;
        case DataType.NUMERIC:
        case DataType.DECIMAL:
          writeDecimal((decimal)value);
          break;
        case DataType.BIT:
          writeBit((bool)value);
          break;
        case DataType.DATE:
        case DataType.TIME:
        case DataType.TIMESTAMP:
          writeDateTime((System.DateTime)value);
          break;
        case DataType.BINARY:
        case DataType.VARBINARY:
        case DataType.LONGVARBINARY:
          writeBinary((byte[])value, type);
          break;
        default:
          // A column type with no case above ends the write by throwing the error built from code
          // 19 and the type's name.
          throw zXZ.Error(19, type.ToString());
      }
    }
  }

  public abstract void WritePosition(int position);
  public abstract void WriteSize(int size);
  public abstract void WriteType(DataType type);
  public abstract void WriteInt(int i);
  public abstract void WriteString(string s);
  protected abstract void writeFieldType(DataType type);
  protected abstract void writeNull(DataType type);
  protected abstract void writeChar(string s, DataType type);
  protected abstract void writeSmallint(int value);
  protected abstract void writeLong(long value);
  protected abstract void writeDouble(double value);
  protected abstract void writeDecimal(decimal value);
  protected abstract void writeBit(bool value);
  protected abstract void writeDateTime(System.DateTime value);
  protected abstract void writeBinary(byte[] value, DataType type);
}
