/*
 * Reads rows of typed column values from a binary stream wrapped in an OZDataStream, leaving the
 * decoding of each value format to subclasses through the abstract read methods. Read walks a list
 * of column types, calls checkNull before each column and dispatches to the matching reader. When
 * m_appendPosition is set, the last column is not read from the stream but filled with Position.
 * The byte-array constructor starts at a given offset and records it as the position. The stream
 * constructor leaves the position unset, so Position and NextPosition throw until a subclass
 * assigns them.
 */
using System;
using System.IO;
using oz.framework.cp.io;
using oz.framework.db;

internal abstract class RowDataReader : RowReaderBase
{
    /// <summary>
    /// Sentinel for "not set": Position and NextPosition throw an IOException while their field
    /// still holds it.
    /// </summary>
    protected const int NoPosition = -1;

    /// <summary>
    /// One-byte scratch array for Available's peek, shared by every instance because it is static;
    /// the byte read into it is never used.
    /// </summary>
    private static readonly byte[] s_probeBuffer = new byte[1];

    protected OZDataStream m_stream;
    protected int m_size;
    /// <summary>
    /// When true, Read treats the final entry of the column types as a slot for this reader's
    /// Position instead of reading a value for it.
    /// </summary>
    protected bool m_appendPosition;
    protected int m_position = NoPosition;
    protected int m_nextPosition = NoPosition;

    public RowDataReader(Stream input)
    {
        m_stream = new OZDataStream(input);
    }

    /// <summary>
    /// Reading begins at position, but m_size is the whole array length, not the number of bytes
    /// left after position.
    /// </summary>
    internal RowDataReader(byte[] data, int position)
    {
        m_stream = new OZDataStream(new MemoryStream(data));
        m_stream.Position = position;
        m_position = position;
        m_size = data.Length;
    }

    public abstract int ReadInt();
    public abstract int ReadType();
    public abstract string ReadString();
    protected abstract bool checkNull();
    protected abstract string readChar();
    protected abstract int readSmallInt();
    protected abstract long readLong();
    protected abstract double readDouble();
    protected abstract decimal readDecimal();
    protected abstract bool readBit();
    protected abstract DateTime readDateTime();
    protected abstract byte[] readBinary();

    /// <summary>
    /// Reads a single byte and then seeks back to the saved position, so the stream is where it
    /// was; returns false only when no byte could be read.
    /// </summary>
    public bool Available()
    {
        int current = (int)m_stream.Position;
        int read = m_stream.Read(s_probeBuffer, 0, 1);
        m_stream.Position = current;
        return read > 0;
    }

    public int Position
    {
        get
        {
            if (m_position == NoPosition)
            {
                throw new IOException("No position specified");
            }
            return m_position;
        }
    }

    public int NextPosition
    {
        get
        {
            if (m_nextPosition == NoPosition)
            {
                throw new IOException("No next position specified");
            }
            return m_nextPosition;
        }
    }

    public int Size
    {
        get { return m_size; }
    }

    /// <summary>
    /// Returns an array with one slot per column type; a column for which checkNull returns true
    /// stays null. Example: three types with m_appendPosition set reads two values and puts
    /// Position in the third slot.
    /// </summary>
    public object[] Read(DataType[] columnTypes)
    {
        int count = columnTypes.Length;
        object[] row = new object[count];
        if (m_appendPosition)
        {
            // The last column type is not read from the stream, so the loop stops one short.
            count--;
        }
        for (int i = 0; i < count; i++)
        {
            // checkNull is called once before every column; on true, no value reader runs for that
            // column.
            if (checkNull())
            {
                continue;
            }
            object value;
            DataType type = columnTypes[i];
            switch (type)
            {
                case DataType.LONGVARCHAR:
                case DataType.CHAR:
                case DataType.VARCHAR:
                case DataType.VARCHAR_IGNORECASE:
                    value = readChar();
                    break;
                case DataType.TINYINT:
                case DataType.SMALLINT:
                    // TINYINT and SMALLINT share readSmallInt, so both arrive as int.
                    value = readSmallInt();
                    break;
                case DataType.INTEGER:
                    // INTEGER goes through the public ReadInt rather than a protected reader.
                    value = ReadInt();
                    break;
                case DataType.BIGINT:
                    value = readLong();
                    break;
                case DataType.FLOAT:
                case DataType.REAL:
                case DataType.DOUBLE:
                    value = readDouble();
                    break;
                case DataType.NUMERIC:
                case DataType.DECIMAL:
                    value = readDecimal();
                    break;
                case DataType.DATE:
                case DataType.TIME:
                case DataType.TIMESTAMP:
                    value = readDateTime();
                    break;
                case DataType.BIT:
                    value = readBit();
                    break;
                case DataType.LONGVARBINARY:
                case DataType.VARBINARY:
                case DataType.BINARY:
                    value = readBinary();
                    break;
                // Any other type, for example BLOB, CLOB or OTHER, stops the whole row with
                // DataErrors error 19 carrying the type name.
                default:
                    throw DataErrors.Error(19, type.ToString());
            }
            row[i] = value;
        }
        if (m_appendPosition)
        {
            // count was already decremented, so it indexes the last slot; Position throws here if
            // no position was ever set.
            row[count] = Position;
        }
        return row;
    }
}
