using oz.framework.cp.io;

/// <summary>
/// The response of a request that answers nothing on the protocol stream: Write puts no bytes.
/// </summary>
internal sealed class OZNullMessage : OZMessage
{
    internal override void ReadInternal(OZDataStream @in)
    {
    }

    internal override void WriteInternal(OZDataStream @out)
    {
    }

    internal override void Write(OZDataStream @out)
    {
    }
}
