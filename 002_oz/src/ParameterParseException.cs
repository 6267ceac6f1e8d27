using System;

/// <summary>
/// 파서 예외 처리
/// </summary>
/// 파서전용 에러를 정의 한다
/// 
internal class ParameterParseException : ApplicationException 
{
	/// <summary>
	/// When thrown by the parser, the character offset where the failing token starts.
	/// </summary>
	public int Column
	{
		get {return column;}
	}
	
	public string OldToken
	{
		get {return oldToken;} 
	}

	public string CurrentToken
	{
		get {return currToken;}
	}
	
	/// <summary>
	/// Column stays -1 and both tokens stay empty when the shorter constructors are used.
	/// </summary>
	private int column = -1;
	private string oldToken = string.Empty;
	private string currToken = string.Empty;
	
	#region constructor
	/// <summary>
	/// constructor
	/// </summary>
	public ParameterParseException(string msg) : base(msg) 
	{
	}
	/// <summary>
	/// constructor
	/// </summary>
	public ParameterParseException(string msg, int column) : this(msg) 
	{
		this.column = column;
	}
	/// <summary>
	/// constructor
	/// </summary>
	public ParameterParseException(string msg, int column, string old, string curr) : this(msg, column) 
	{
		this.oldToken = old;
		this.currToken = curr;
	}
	#endregion
}
