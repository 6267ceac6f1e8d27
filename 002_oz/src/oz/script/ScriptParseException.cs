namespace oz.script
{
	/// <summary>
	/// Syntax error found by ScriptSyntaxChecker. CurrentToken is the token at which the error was
	/// found (line, column and character position).
	/// </summary>
	internal class ScriptParseException : ScriptExceptionBase
	{
		public Token CurrentToken;

		public ScriptParseException(string _message, Token _currentToken) : base(_message)
		{
			CurrentToken = _currentToken;
		}

		/// <summary>Message with the position, as shown to the designer.</summary>
		public string GetErrorMessage()
		{
			// The parser's own text already names the position.
			if (CurrentToken == null || Message.IndexOf(" at line ") >= 0)
			{
				return Message;
			}
			return Message + " at line " + CurrentToken.BeginLine + ", column " + CurrentToken.BeginColumn + ".";
		}
	}
}
