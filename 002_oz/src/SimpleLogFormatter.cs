using System;
using System.Text;

using com.jaltalin.log4oz;
using oz.util;
using z8Z = ILogPacketFormat;

/// <summary>
/// Format reuses one buffer, so one instance must not format on two threads at once. Each writer
/// owns its own instance and calls it under its lock.
/// </summary>
internal class SimpleLogFormatter : z8Z {
	/// <summary>
	/// StringBuilder to build the formatted <see cref="OZLogPacket"/> with.
	/// </summary>
	private StringBuilder buffer = new StringBuilder(1024);

	public SimpleLogFormatter() {}

	/// <summary>
	/// Format the given <see cref="OZLogPacket"/> argument.
	/// </summary>
	/// <param name="packet">The <see cref="OZLogPacket"/>.</param>
	public string Format(OZLogPacket packet) {
		buffer.Remove(0, buffer.Length);
		buffer.Append(packet.OccurredDateTime.ToString("yyyy-MM-dd HH:mm:ss,fff"));
		buffer.Append(" [");
		buffer.Append(packet.ThreadName);
		buffer.Append("] ");

		buffer.Append(packet.Priority);
		buffer.Append(" ");
		buffer.Append(packet.SubCategory);
		buffer.Append(" - ");
		buffer.Append(packet.Message);

		buffer.Append(Environment.NewLine);
		return buffer.ToString();
	}
}
