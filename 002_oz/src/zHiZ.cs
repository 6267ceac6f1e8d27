using zjhZ = SimpleNode;

/// <summary>
/// SetLinkEvent node (id 121) of the OZ-script parser: setlinkevent(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zHiZ : zjhZ
{
	public zHiZ(int _id) : base(_id)
	{
	}

	public zHiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
