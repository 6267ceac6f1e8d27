using System;
using System.Runtime.CompilerServices;

using com.jaltalin.log4oz;
using oz.util;

/// <summary>
/// Log writer for standard output (CONSOLE.Type=Stdout). Lines are formatted as in the log file.
/// </summary>
internal class z3Z : ILogWriter
{
	private SimpleLogFormatter formatter = new SimpleLogFormatter();

	public z3Z()
	{
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void WriteLog(OZLogPacket packet)
	{
		Console.Out.Write(formatter.Format(packet));
		if (packet.ContainsException)
			Console.Out.WriteLine(packet.StackTrace);
		Console.Out.Flush();
	}

	public void SetProperties(IStringDictionary props)
	{
	}

	public void Release()
	{
		Console.Out.Flush();
	}
}
