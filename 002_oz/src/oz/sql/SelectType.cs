namespace oz.sql
{
	/// <summary>
	/// Values start at 1, so zero is not a named set-operation kind.
	/// </summary>
	public enum SelectType
	{
		Union = 1, //합집합, 상황에 따라 중복제거됨
		UnionAll = 2, //합집합, 중복제거 되지 않음
		Intersect = 3, //교집합, Exclusion의 반대
		Exclusion = 4, //차집합(w/o), 비어 표시되는 경우가 있음.
	}
}
