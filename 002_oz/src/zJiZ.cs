using zjhZ = SimpleNode;

/// <summary>
/// SetLinkOption node (id 51) of the OZ-script parser: setlinkoption(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zJiZ : zjhZ
{
	public zJiZ(int _id) : base(_id)
	{
	}

	public zJiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
