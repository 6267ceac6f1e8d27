/// <summary>
/// Who holds a permission: a group or a user.
/// </summary>
public enum OwnerType
{
	Group = 0,
	User = 1
}
