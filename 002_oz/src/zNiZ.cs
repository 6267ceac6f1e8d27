using zjhZ = SimpleNode;

/// <summary>
/// SetLinkServer node (id 47) of the OZ-script parser: setlinkserver(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zNiZ : zjhZ
{
	public zNiZ(int _id) : base(_id)
	{
	}

	public zNiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
