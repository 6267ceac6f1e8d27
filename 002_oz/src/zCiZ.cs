using zjhZ = SimpleNode;

/// <summary>
/// SetChartLabel node (id 45) of the OZ-script parser: setchartlabel(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zCiZ : zjhZ
{
	internal string xMOQ;	// label name
	internal string xNOQ;	// second name

	public zCiZ(int _id) : base(_id)
	{
	}

	public zCiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
