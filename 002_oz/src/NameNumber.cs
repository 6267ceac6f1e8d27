/// <summary>
/// A numbered name carried in repository wire DTOs: an administrator's int user ID and name.
/// </summary>
internal class NameNumber
{
	private readonly int _id;
	private readonly string _name;

	internal NameNumber(int id, string name)
	{
		_id = id;
		_name = name;
	}

	internal int ID
	{
		get { return _id; }
	}

	internal string Name
	{
		get { return _name; }
	}
}
