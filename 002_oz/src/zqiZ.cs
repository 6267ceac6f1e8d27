using System;
using zjhZ = SimpleNode;

/// <summary>
/// MsgBox node (id 40) of the OZ-script parser: msgbox(title, message). The server has no screen,
/// so both values are written to the console, prefixed with the script name.
/// </summary>
internal class zqiZ : zjhZ
{
	public zqiZ(int _id) : base(_id)
	{
	}

	public zqiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
		JJTGetChild(0).Interpret();
		JJTGetChild(1).Interpret();
		object message = xyOQ.x4PQ.Pop();
		object title = xyOQ.x4PQ.Pop();
		Console.Out.WriteLine(xyOQ.xpQ + " : " + title + " : " + message);
	}
}
