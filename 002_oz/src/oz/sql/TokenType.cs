using System;

namespace oz.sql
{
	/// <summary>
	/// Values run 1 to 12 with no zero, so default(TokenType) names no token.
	/// </summary>
	public enum TokenType
	{
		Name = 1, //이름
	    LongName = 2, //완전한 이름(특수문자 끼었거나 스페이스가 붙은 경우)
		Special = 3, //연산자
		Number = 4, //숫자
		Float = 5, //실수
		String = 6, //문자
		Long = 7, //긴 스트링(따옴표)
		Decimal = 8, //'#.#형태의 숫자'
		QuotedIdentifier = 9, //콤마형 토큰(이름의 누락이나 특수문자(!,-,~, space 포함)의 경우)
		RemarkLine = 10, //--, //주석 라인
		Remark = 11, // /* */ //주석 블록
		Prepared = 12, //@ or ? // 요소치환
	}
}
