using System.IO;
using oz.framework.cp.io;
using Xunit;

namespace tests
{
    /// <summary>
    /// The wire format every request and reply rests on: big-endian ints, strings as a UTF-16
    /// character count followed by UTF-16BE bytes.
    /// </summary>
    public class ProtocolStreamTests
    {
        [Fact]
        public void IntsAndStringsGoBigEndianAndComeBack()
        {
            MemoryStream buffer = new MemoryStream();
            OZDataStream output = new OZDataStream(buffer);
            output.WriteInt(10001);
            output.WriteString("oz");
            output.Flush();

            Assert.Equal(new byte[] { 0, 0, 0x27, 0x11, 0, 0, 0, 2, 0, (byte)'o', 0, (byte)'z' }, buffer.ToArray());

            OZDataStream input = new OZDataStream(new MemoryStream(buffer.ToArray()));
            Assert.Equal(10001, input.ReadInt());
            Assert.Equal("oz", input.ReadString());
            Assert.Throws<EndOfStreamException>(() => input.ReadInt());
        }
    }
}
