/// <summary>
/// What a permission applies to: an item or a category.
/// </summary>
public enum TargetType
{
	Item = 0,
	Category = 1
}
