using zjhZ = SimpleNode;

/// <summary>
/// Pivot node (id 122) of the OZ-script parser: pivot(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zxiZ : zjhZ
{
	public zxiZ(int _id) : base(_id)
	{
	}

	public zxiZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
