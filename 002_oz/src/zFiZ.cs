using zjhZ = SimpleNode;

/// <summary>
/// Setfielddata node (id 52) of the OZ-script parser: setFieldData(value), allowed only in a
/// calculated field. The value becomes the field's result (the parser's returnValue).
/// </summary>
internal class zFiZ : zjhZ
{
	public zFiZ(int _id) : base(_id)
	{
	}

	public zFiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
		JJTGetChild(0).Interpret();
		xyOQ.returnValue = xyOQ.x4PQ.Pop();
	}
}
