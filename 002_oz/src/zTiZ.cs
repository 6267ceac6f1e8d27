using zjhZ = SimpleNode;

/// <summary>
/// SetReportOptionStatement node (id 43) of the OZ-script parser: setprop(name, value). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zTiZ : zjhZ
{
	internal string xghQ;	// property name (the string literal, quotes dropped)

	public zTiZ(int _id) : base(_id)
	{
	}

	public zTiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
