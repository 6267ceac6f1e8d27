/*
 * Formats a log packet as one text line: elapsed time since boot, thread name in brackets,
 * priority, subcategory, then the message and a newline.
 */
using OZLogFormatter = ILogPacketFormat;
namespace com.jaltalin.log4oz
{
	
	internal class DefaultLogFormatter : OZLogFormatter
	{
		private System.Text.StringBuilder m_buffer = new System.Text.StringBuilder(1024);
		
		public DefaultLogFormatter()
		{
		}
		
		public string Format(OZLogPacket packet)
		{
			
			// The one buffer is reused by every call, so it is cleared first to keep the previous
			// packet's text out.
			m_buffer.Remove(0, m_buffer.Length); // for new packet
			m_buffer.Append(packet.ElapsedTime);
			m_buffer.Append(" [");
			m_buffer.Append(packet.ThreadName);
			m_buffer.Append("] ");
			m_buffer.Append((System.Object) (packet.Priority));
			m_buffer.Append(" ");
			m_buffer.Append(packet.SubCategory);
			m_buffer.Append(" - ");
			m_buffer.Append(packet.Message);
			m_buffer.Append(System.Environment.NewLine);
			
			return m_buffer.ToString();
		}
	}
}
