using zjhZ = SimpleNode;

/// <summary>
/// SetLinkExecute node (id 118) of the OZ-script parser: setlinkexecute(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zIiZ : zjhZ
{
	public zIiZ(int _id) : base(_id)
	{
	}

	public zIiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
