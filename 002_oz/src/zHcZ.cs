using oz.framework.db;

/// <summary>
/// One value of the current row of a mid data set, with the field name and type it was
/// written as.
/// </summary>
internal sealed class zHcZ
{
	private string name;
	private DataType type;
	private object value;

	public zHcZ(string name, DataType type, object value)
	{
		Set(name, type, value);
	}

	public void Set(string name, DataType type, object value)
	{
		this.name = name;
		this.type = type;
		this.value = value;
	}

	public string Name
	{
		get { return name; }
	}

	public DataType Type
	{
		get { return type; }
	}

	public object Value
	{
		get { return value; }
	}
}
