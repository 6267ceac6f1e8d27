/// <summary>
/// Names the client and server USL plug-in classes for an item in a category.
/// </summary>
internal interface IUSLProvider
{
	string GetClientUSL(string itemName, string categoryName);

	string GetServerUSL(string itemName, string categoryName);
}
