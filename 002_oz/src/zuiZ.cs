using zjhZ = SimpleNode;

/// <summary>
/// NullNode (id 33) of the OZ-script parser: the literal null. It pushes the null marker OZNull,
/// which the comparison and assignment nodes recognise.
/// </summary>
internal class zuiZ : zjhZ
{
	public zuiZ(int _id) : base(_id)
	{
	}

	public zuiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
		xyOQ.x4PQ.Push(new OZNull());
	}
}
