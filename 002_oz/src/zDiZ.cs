using zjhZ = SimpleNode;

/// <summary>
/// SetCompAttrStatement node (id 44) of the OZ-script parser: setcompattr(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zDiZ : zjhZ
{
	public zDiZ(int _id) : base(_id)
	{
	}

	public zDiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
