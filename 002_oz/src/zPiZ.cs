using zjhZ = SimpleNode;

/// <summary>
/// SetLinkToc node (id 119) of the OZ-script parser: setlinktoc(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zPiZ : zjhZ
{
	public zPiZ(int _id) : base(_id)
	{
	}

	public zPiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
