using zjhZ = SimpleNode;

/// <summary>
/// SetUserCompAttrStatement node (id 115) of the OZ-script parser: setusercompattr(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zViZ : zjhZ
{
	internal string xghQ;	// property name (the string literal, quotes dropped)

	public zViZ(int _id) : base(_id)
	{
	}

	public zViZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
