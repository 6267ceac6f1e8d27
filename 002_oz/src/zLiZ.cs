using zjhZ = SimpleNode;

/// <summary>
/// SetLinkPostURL node (id 116) of the OZ-script parser: setlinkposturl(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zLiZ : zjhZ
{
	public zLiZ(int _id) : base(_id)
	{
	}

	public zLiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
