using zjhZ = SimpleNode;

/// <summary>
/// TotalRowCount node (id 56) of the OZ-script parser: totalRowCount() or
/// totalRowCount("dataset"). Pushes the row count of the current data set as an int, 0 when the
/// script runs without one.
/// </summary>
internal class zhjZ : zjhZ
{
	internal string xAOQ;	// ODI name part of the argument, if any
	internal string xKhQ;	// data set name given as argument, null for the current one

	public zhjZ(int _id) : base(_id)
	{
	}

	public zhjZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
		xyOQ.x4PQ.Push(xyOQ.xIPQ == null ? 0 : xyOQ.xIPQ.RowCount);
	}
}
