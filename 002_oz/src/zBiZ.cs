using zjhZ = SimpleNode;

/// <summary>
/// SetBrowserOption node (id 120) of the OZ-script parser: setbrowseroption(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zBiZ : zjhZ
{
	public zBiZ(int _id) : base(_id)
	{
	}

	public zBiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
