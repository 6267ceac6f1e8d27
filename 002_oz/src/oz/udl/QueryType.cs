/*
 * Integer codes 0 to 3 for select, insert, update and delete statements.
 */
namespace oz.udl
{
	public enum QueryType : int
	{
		Select = 0,
		Insert = 1,
		Update = 2,
		Delete = 3
	}
}
