/// <summary>
/// A category of an item in repository wire DTOs: its int ID and full path.
/// </summary>
internal class CategoryPath
{
	private readonly int _id;
	private readonly string _fullPath;

	internal CategoryPath(int id, string fullPath)
	{
		_id = id;
		_fullPath = fullPath;
	}

	internal int ID
	{
		get { return _id; }
	}

	internal string FullPath
	{
		get { return _fullPath; }
	}
}
