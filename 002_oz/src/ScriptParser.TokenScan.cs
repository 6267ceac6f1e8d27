internal partial class ScriptParser
{
	/// <summary>
	/// Steps xlQQ forward, pulling a token from x7PQ.X9rq() only at the chain's end; true means the
	/// token's kind differs from _kind.
	/// </summary>
	private bool JJScanToken(int _kind)
	{
		if (xlQQ == xhQQ)
		{
			this.xfQQ--;
			if (xlQQ.xXcQ == null)
			{
				xhQQ = (xlQQ = xlQQ.xXcQ = this.x7PQ.X9rq());
			}
			else
			{
				xhQQ = (xlQQ = xlQQ.xXcQ);
			}
		}
		else
		{
			xlQQ = xlQQ.xXcQ;
		}
		int i;
		ScriptToken token;
		// With xkQQ set, the token's distance from x1cQ is reported only when it is found on that
		// chain.
		if (xkQQ)
		{
			i = 0;
			for (token = x1cQ; token != null && token != xlQQ; token = token.xXcQ)
			{
				i++;
			}
			if (token != null)
			{
				JJAddErrorToken(_kind, i);
			}
		}
		if (xlQQ.xsVQ != _kind)
		{
			return true;
		}
		return false;
	}
	internal class JJCalls
	{
		internal int m_arg;
		internal ScriptToken m_first;
		internal int m_gen;
		internal ScriptParser.JJCalls m_next;
		public JJCalls()
		{
		}
	}
}
