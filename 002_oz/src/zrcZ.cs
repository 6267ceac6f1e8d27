/// <summary>
/// One piece of a string parsed by ParameterParser: constant text, or a reference "#name.argument#" kept as
/// its name and argument.
/// </summary>
internal sealed class zrcZ
{
	private readonly bool isFunction;
	private readonly string value;
	private readonly string functionName;
	private readonly string argument;

	public zrcZ(string token)
	{
		this.value = token;
	}

	public zrcZ(string funcName, string argument)
	{
		this.isFunction = true;
		this.functionName = funcName;
		this.argument = argument;
	}

	/// <summary>True for a reference, false for constant text.</summary>
	public bool IsFunction
	{
		get { return isFunction; }
	}

	/// <summary>The constant text.</summary>
	public string Value
	{
		get { return value; }
	}

	/// <summary>Name before the function delimiter (a data set name).</summary>
	public string FunctionName
	{
		get { return functionName; }
	}

	/// <summary>Text after the function delimiter (a field name).</summary>
	public string Argument
	{
		get { return argument; }
	}
}
