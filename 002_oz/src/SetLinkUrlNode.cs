using zjhZ = SimpleNode;

/// <summary>
/// SetLinkURL node (id 48) of the OZ-script parser: setlinkurl(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class SetLinkUrlNode : zjhZ
{
	public SetLinkUrlNode(int _id) : base(_id)
	{
	}

	public SetLinkUrlNode(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
