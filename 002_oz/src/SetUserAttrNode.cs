using zjhZ = SimpleNode;

/// <summary>
/// SetUserAttrStatement node (id 114) of the OZ-script parser: setuserattr(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class SetUserAttrNode : zjhZ
{
	internal string xghQ;	// property name (the string literal, quotes dropped)

	public SetUserAttrNode(int _id) : base(_id)
	{
	}

	public SetUserAttrNode(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
