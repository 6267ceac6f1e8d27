namespace oz.script
{
	internal class Token
	{
		public int BeginLine;			/* beginLine */
		public int BeginColumn;			/* beginColumn */
		public int EndLine;			/* endLine */
		public int EndColumn;			/* endColumn */
		public int Position;	/* position */
		public int Kind;			/* kind */
		public Token Next;	   /* next token */
		public Token SpecialToken; /* special token */
		public string Image;		   /* token literal */

		/// <summary>
		/// The kind argument is not stored. Kind stays 0 until the caller sets it.
		/// </summary>
		public static Token NewToken(int _ofKind)
		{
			return new Token();
		}

		/// <summary>
		/// Returns the image.
		/// </summary>
		public override string ToString()
		{
			// Returns null when Image was never set.
			return Image;
		}
	}
}
