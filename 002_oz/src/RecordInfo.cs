/*
 * Stores the length and byte position of one record, with -1 for both until they are set. The
 * stream form is the length followed by the position.
 */
using System;
using oz.dm;
using oz.framework.cp.io;

internal class RecordInfo : ICloneable {
    private int m_position = -1;
    private int m_length = -1;

    public int Position {
        get { return m_position; }
        set { m_position = value; }
    }

    public int Length {
        get { return m_length; }
        set { m_length = value; }
    }

    public void Read(OZDataStream @in) {
        m_length = @in.ReadInt();
        m_position = @in.ReadInt();
    }

    /// <summary>
    /// The offset is added to the stored position, so a stored 10 read with an offset of 100
    /// becomes 110.
    /// </summary>
    public void Read(OZDataStream @in, int offset) {
        m_length = @in.ReadInt();
        m_position = @in.ReadInt() + offset;
    }

    public void Write(OZDataStream @out) {
        @out.WriteInt(m_length);
        @out.WriteInt(m_position);
    }

    /// <summary>
    /// For the Application unit the caller's running offset is written in place of the stored
    /// position. The length is returned so the caller can advance that offset, for example from 200
    /// to 230 for a 30-byte record.
    /// </summary>
    public int Write(OZDataStream @out, int written, BindingUnit unit) {
        @out.WriteInt(m_length);
        @out.WriteInt(unit == BindingUnit.Application ? written : m_position);
        return m_length;
    }

    public object Clone() {
        RecordInfo copy = new RecordInfo();
        copy.Position = m_position;
        copy.Length = m_length;
        return copy;
    }
}
