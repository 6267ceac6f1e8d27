/*
 * Splits a string into constant pieces and functions written between delimiters, "#" and "." by
 * default. parse feeds each token, with the delimiter as its own token, to a zscZ automaton as
 * kind 1 (delimiter) or 2 (text), then feeds 0 for the end. Constant text becomes a one-argument
 * zrcZ, and text closed by a second delimiter becomes a zrcZ built from the part before the first
 * function delimiter and the part after it. For example "a#f.x#b" yields zrcZ("a"), zrcZ("f", "x")
 * and zrcZ("b"). Errors are thrown as ParameterParseException with the column and the last two
 * tokens.
 */
using System;
using System.Collections;
using zwkZ = OZStringTokenizer;

/// <summary>
/// 문자열을 해석하는 Parser
/// </summary>
internal sealed class ParameterParser
{
	/// <summary>
	/// static 문자열이 시작됨
	/// </summary>
	public const int STATIC = 0;
	/// <summary>
	/// container 문자열이 시작됨
	/// </summary>
	public const int CONTAINER = 1;
	/// <summary>
	/// function 문자열이 시작됨
	/// </summary>
	public const int FUNCTION = 2;

	/// <summary>
	/// container 구분자 <code>#</code>
	/// </summary>
	private string delim;
	/// <summary>
	/// function 구분자 <code>.</code>
	/// </summary>
	private string functionDelim;
	/// <summary>
	/// 라인 번호 초기값 <code>0</code>
	/// </summary>
	private int column = 0;
	// debugging
	private string oldToken;
	private string currToken;
	
	/// <summary>
	/// Both delimiters must be one character and different, because getTokenKind compares whole
	/// tokens to delim and getFuncName splits at the first functionDelim.
	/// </summary>
	public ParameterParser(string delim, string funcDelim)
	{
		if (delim == null) 
		{
			throw new ArgumentNullException("[VALNOLIN Internal Error] Start delimeter is null");
		}
		if (funcDelim == null) 
		{
			throw new ArgumentNullException("[VALNOLIN Internal Error] Function delimeter is null");
		}
		
		if (delim.Length != 1) 
		{
			throw new ArgumentException("[VALNOLIN Internal Error] Length of start delimeter must be 1");
		}
		
		if (funcDelim.Length != 1) 
		{
			throw new ArgumentException("[VALNOLIN Internal Error] Length of function delimeter must be 1");
		}
		
		if (delim.Equals(funcDelim)) 
		{
			throw new ArgumentException("[VALNOLIN Internal Error] Delimeter and function-delimeter is equal");
		}
		
		this.delim = delim;
		this.functionDelim = funcDelim;
	}
	
	/// <summary>
	/// 생성자 초기값 <code>#</code>, <code>.</code>
	/// </summary>
	public ParameterParser() : this("#", ".") 
	{
	}

	/// <summary>
	/// 문자열을 파싱한다.
	/// </summary>
	/// <param name="src">대상 문자열, cannot be null</param>
	/// <returns>파싱된 결과</returns>
	/// <exception cref="ParameterParseException">src가 null이거나 파싱을 하는 도중 에러가 발생하는 경우</exception>
	public zrcZ[] parse(string src)
	{
		if (src == null) 
		{
			throw new ParameterParseException("[VALNOLIN Internal Error] Source string is null");
		}
		zwkZ localTokenizer = new zwkZ(src, this.delim, true);
		zscZ parserAutomata = new zscZ();
		// Reset per call so one instance can parse again; column counts the characters before the
		// current token and is reported in every exception.
		this.column   = 0;
		string prevToken = string.Empty;
		ArrayList collector = new ArrayList();
		
		foreach (string token in localTokenizer) 
		{
			this.setToken(token);
			parserAutomata.AddToken(this.getTokenKind(token));
			switch (parserAutomata.CurrentState)
			{
				case zscZ.FUNCTION_START :
					// Uses prevToken, the function body seen just before this closing delimiter.
					collector.Add(new zrcZ(this.getFuncName(prevToken), this.getArgument(prevToken)));
					break;
				case zscZ.FUNCTION_BODY :
					prevToken = token;
					break;
				case zscZ.CONST_VALUE :
					collector.Add(new zrcZ(token));
					break;
				case zscZ.FAIL :	// FAILED ERROR STATE
					throw new ParameterParseException(parserAutomata.Errormessage, column, this.oldToken, this.currToken);
			}
			
			// Update Line
			column += token.Length;
		}// end of for

		// 0 is the end-of-input kind. From the start, a constant or a closed function it gives
		// SUCCESS; "#f.x" without a closing "#" ends in FAIL.
		parserAutomata.AddToken(0);
		this.setToken("EOF");
		
		// -1 is zscZ.FAIL, so the automaton's own message is used; any other non-success state
		// gets a generic message.
		if (parserAutomata.CurrentState.Equals(-1))
			throw new ParameterParseException(parserAutomata.Errormessage, column, this.oldToken, this.currToken);
		else if (!parserAutomata.CurrentState.Equals(zscZ.SUCCESS))
			throw new ParameterParseException("Illegal expression", column, oldToken, currToken);
					
		zrcZ[] retValue = new zrcZ[collector.Count];
		collector.CopyTo(retValue);
		
		return retValue;
	}
	#region inner-class'밀길래..
	private void setToken(string token) 
	{
		this.oldToken  = this.currToken;
		this.currToken = token;		
	}

	private int getTokenKind(string token) 
	{
		if (token.Equals(this.delim)) 
			return CONTAINER;
		else 
			return FUNCTION;
	}

	/// <summary>
	/// Splits at the first function delimiter only, so "f.a.b" gives the name "f" and getArgument
	/// gives "a.b".
	/// </summary>
	private string getFuncName(string function) 
	{
		int d = function.IndexOf(this.functionDelim);
		if (d >= 0) 
		{
			return function.Substring(0, d);
		} 
		else 
		{
			throw new ParameterParseException("Function, " + function + ", must have '" + this.functionDelim + "'", column, this.oldToken, this.currToken);
		}
	}

	private string getArgument(string function) 
	{
		int d = function.IndexOf(this.functionDelim);
		int l = function.Length;
		if (d >= 0) 
		{
			// "f." yields an empty argument, not an error.
			return function.Substring(d+1, l - d - 1);
		} 
		else 
		{
			throw new ParameterParseException("Function, " + function + ", must have '" + this.functionDelim + "'", column, this.oldToken, this.currToken);
		}
	}
	#endregion
}
