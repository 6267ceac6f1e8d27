using zjhZ = SimpleNode;

/// <summary>
/// SetLinkRepository node (id 117) of the OZ-script parser: setlinkrepository(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zMiZ : zjhZ
{
	public zMiZ(int _id) : base(_id)
	{
	}

	public zMiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
