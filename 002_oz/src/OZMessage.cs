/*
 * Serializes a message to an OZDataStream as the full name of its runtime type, then its
 * Environment, its MessageCode and finally the subclass fields from WriteInternal. Read mirrors
 * this without the type name, so the caller must consume that name and construct the instance
 * first.
 */
using oz.framework.cp.message;
using oz.framework.cp.io;
using oz.util;
public abstract class OZMessage : oz.framework.cp.message.OZCPMessage
{
    private int m_messageCode;

    internal abstract void ReadInternal(OZDataStream @in);

    internal abstract void WriteInternal(OZDataStream @out);

    public int MessageCode
    {
        get
        {
            return m_messageCode;
        }
        set
        {
            m_messageCode = value;
        }
    }

    internal virtual void Write(OZDataStream @out)
    {
        @out.WriteString(GetType().FullName);
        this.Environment.Write(@out);
        @out.WriteInt(this.MessageCode);
        this.WriteInternal(@out);
    }

    /// <summary>
    /// The order must match Write after the type name, and ReadInternal must read exactly what
    /// WriteInternal wrote.
    /// </summary>
    internal virtual void Read(OZDataStream @in)
    {
        this.Environment.Read(@in);
        this.MessageCode = @in.ReadInt();
        this.ReadInternal(@in);
    }

    internal static OZMessage Null
    {
        get
        {
            return s_null;
        }
    }

    internal virtual void Release()
    {
    }

    /// <summary>
    /// Whether the handler flushes the output after Write.
    /// </summary>
    internal virtual bool DoFlush
    {
        // Subclasses override this to skip flushing.
        get { return true; }
    }

    public bool Valid = true;

    protected OZMessage()
    {
    }

    /// <summary>
    /// One shared instance backs Null, so every caller gets the same object.
    /// </summary>
    private static OZMessage s_null = new OZNullMessage();
}
