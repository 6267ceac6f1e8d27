using zjhZ = SimpleNode;

/// <summary>
/// SetAttrStatement node (id 42) of the OZ-script parser: setattr(name, value). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zAiZ : zjhZ
{
	public zAiZ(int _id) : base(_id)
	{
	}

	public zAiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
