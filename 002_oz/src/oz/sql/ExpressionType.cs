namespace oz.sql
{
	/// <summary>
	/// Node and token kinds of the in-memory SELECT parser (SelectFilter) and its expressions
	/// (SqlExpression). Values follow the HSQLDB expression codes the parser was modelled on.
	/// </summary>
	public enum ExpressionType
	{
		Value = 1,
		Column = 2,
		Query = 3,
		True = 4,
		ValueList = 5,
		Asterix = 6,
		Function = 7,
		Negate = 9,
		Add = 10,
		Subtract = 11,
		Multiply = 12,
		Divide = 14,
		Concat = 15,
		Not = 20,
		And = 21,
		Or = 22,
		Equal = 23,
		BiggerEqual = 24,
		Bigger = 25,
		Smaller = 26,
		SmallerEqual = 27,
		NotEqual = 28,
		Like = 29,
		In = 31,
		Count = 40,
		Sum = 41,
		Minimum = 42,
		Maximum = 43,
		Average = 44,
		DistinctCount = 45,
		Cast = 61,
		Plus = 63,
		Open = 70,
		Close = 71,
		Select = 72,
		Comma = 73,
		StringConcat = 74,
		Between = 75,
		End = 77,
	}
}
