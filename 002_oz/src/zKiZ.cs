using zjhZ = SimpleNode;

/// <summary>
/// SetLinkParam node (id 50) of the OZ-script parser: setlinkparam(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zKiZ : zjhZ
{
	public zKiZ(int _id) : base(_id)
	{
	}

	public zKiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
