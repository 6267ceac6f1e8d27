using zjhZ = SimpleNode;

/// <summary>
/// SetLinkServlet node (id 49) of the OZ-script parser: setlinkservlet(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zOiZ : zjhZ
{
	public zOiZ(int _id) : base(_id)
	{
	}

	public zOiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
