using zjhZ = SimpleNode;

/// <summary>
/// CurrentRowIndex node (id 57) of the OZ-script parser: currentRowIndex(). Pushes the current
/// row index of the current data set as an int, 0 when the script runs without one.
/// </summary>
internal class zxhZ : zjhZ
{
	public zxhZ(int _id) : base(_id)
	{
	}

	public zxhZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
		xyOQ.x4PQ.Push(xyOQ.xIPQ == null ? 0 : xyOQ.xIPQ.CurrentRowIndex);
	}
}
