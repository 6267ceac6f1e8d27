using zjhZ = SimpleNode;

/// <summary>
/// SetMySelfStatement node (id 41) of the OZ-script parser: setmyself(). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zRiZ : zjhZ
{
	public zRiZ(int _id) : base(_id)
	{
	}

	public zRiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
