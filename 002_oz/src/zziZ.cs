using zjhZ = SimpleNode;

/// <summary>
/// RemovePivot node (id 123) of the OZ-script parser: removepivot(...). It acts on viewer components, which do
/// not exist on the server, so interpreting it leaves the stack untouched, like the other
/// viewer-only nodes (code_model.ReservedNodeA...E).
/// </summary>
internal class zziZ : zjhZ
{
	public zziZ(int _id) : base(_id)
	{
	}

	public zziZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
	}
}
