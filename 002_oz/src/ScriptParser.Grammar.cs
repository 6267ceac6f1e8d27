/*
 * Parses OZ-script productions into a syntax tree, building each node through the shared tree
 * state xUPQ. Each method peeks the next token kind from xjQQ and calls XOwq to fetch it when xjQQ
 * is -1. When a loop exits or a switch falls to its default, the method stores xdQQ, the count of
 * consumed tokens, in xgQQ at that choice point. A node is opened before its children are parsed
 * and closed after them, with true or, for the binary operators, with a count of 2. Its position
 * fields xANQ, x1dQ and xBQ are copied from a chosen token only after the scope is closed.
 * Productions with a catch hand the node back to xUPQ through Xqrq or Xwrq and rethrow, so the
 * caller sees the original exception.
 */
using System;
using zljZ = Node;
using zqjZ = oz.framework.cp.OZParseException;
using zmhZ = OZAssignNode;
using zviZ = JJTOrOp;
using zlhZ = ASTBooleanAndExpr;
using znhZ = OZBitAndNode;
using zkhZ = ASTBinaryArithOpExpr;
using zgjZ = SubtractNode;
using zrhZ = OZBlockNode;
using zijZ = TrueNode;
using zFhZ = OZFalseNode;
using zwhZ = OZStatementListNode;
using zyhZ = OZDateAddNode;

/// <summary>
/// The productions of the OZ-script parser that the generated files call but do not hold:
/// the compilation unit, assignment, the ||, &amp;&amp;, &amp; and +/- levels, block, the boolean and null
/// literals, the built-in function dispatch, currentRowIndex() and dateAdd(). They follow the
/// generated code's conventions: xjQQ/XOwq peek, xgQQ[n] choice-point stamps, and the node
/// scope protocol of ParserTreeState.
/// </summary>
internal partial class ScriptParser
{
	/// <summary>
	/// CompilationUnit: ( VarDeclaration ";" )* ( Statement )* EOF, as one node of kind 0.
	/// </summary>
	public void XPrq()
	{
		zwhZ node = new zwhZ(this, 0);
		bool nodeOpen = true;
		xUPQ.OpenNodeScope(node);
		try
		{
			try
			{
				while (true)
				{
					// Only token kinds 122 to 127 start a declaration, and each declaration must
					// end with token 13. The first token of any other kind ends this loop, so this
					// production reads declarations only before the statements.
					int kind = xjQQ == -1 ? XOwq() : xjQQ;
					if (kind < 122 || kind > 127)
					{
						xgQQ[0] = xdQQ;
						break;
					}
					X3xq();
					JJConsumeToken(13);
				}
				while (true)
				{
					int kind = xjQQ == -1 ? XOwq() : xjQQ;
					// Kind 0 is the end of input, and it is the only kind that ends this loop. Any
					// other token goes to StatementArea, which raises the error if it cannot start
					// a statement.
					if (kind == 0)
					{
						xgQQ[1] = xdQQ;
						break;
					}
					StatementArea();
				}
				// Consuming kind 0 makes the end of input required, so text left after the last
				// statement fails the whole parse.
				JJConsumeToken(0);
			}
			catch (Exception)
			{
				// If the node is still open, Xqrq is called; if it was already closed, Xwrq is
				// called. In both cases the exception is rethrown unchanged.
				if (nodeOpen)
				{
					xUPQ.Xqrq();
					nodeOpen = false;
				}
				else
				{
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally
		{
			// On a normal exit this closes the compilation unit over everything built inside it.
			// After a failure the catch has cleared nodeOpen, so the node is not closed.
			if (nodeOpen)
			{
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Assignment: PrimaryExpression "=" Expression, as a node of kind 2 with exactly those two
	/// children, positioned at the "=" token.
	/// </summary>
	public void XLrq()
	{
		zmhZ node = new zmhZ(this, 2);
		bool nodeOpen = true;
		xUPQ.OpenNodeScope(node);
		try
		{
			try
			{
				PrimaryExpression();
				ScriptToken op = JJConsumeToken(103);
				X1rq();
				// Closing with a count of 2 makes the PrimaryExpression node and the X1rq node the
				// two children of the assignment. The position is set only after the close, from
				// the "=" token kept in op.
				xUPQ.CloseNodeScope((zljZ)node, 2);
				nodeOpen = false;
				node.xANQ = op.xoVQ;
				node.x1dQ = op.xpVQ;
				node.xBQ = op.xBQ;
			}
			catch (Exception)
			{
				if (nodeOpen)
				{
					xUPQ.Xqrq();
					nodeOpen = false;
				}
				else
				{
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally
		{
			if (nodeOpen)
			{
				xUPQ.CloseNodeScope((zljZ)node, 2);
			}
		}
	}

	/// <summary>
	/// ConditionalOrExpression: ConditionalAnd ( "||" ConditionalAnd #OrNode(2) )*.
	/// </summary>
	public void XRrq()
	{
		// The loop folds the operands to the left. For a || b || c, the first pass builds Or(a,
		// b), and the second pass takes that node and c, giving Or(Or(a, b), c).
		XQrq();
		while (true)
		{
			int kind = xjQQ == -1 ? XOwq() : xjQQ;
			if (kind != 110)
			{
				xgQQ[5] = xdQQ;
				return;
			}
			ScriptToken op = JJConsumeToken(110);
			XQrq();
			// The scope is opened only after both operands are parsed, so closing it with 2 takes
			// exactly the left and right operand nodes.
			zviZ node = new zviZ(this, 3);
			bool nodeOpen = true;
			xUPQ.OpenNodeScope(node);
			try
			{
				xUPQ.CloseNodeScope((zljZ)node, 2);
				nodeOpen = false;
				node.xANQ = op.xoVQ;
				node.x1dQ = op.xpVQ;
				node.xBQ = op.xBQ;
			}
			finally
			{
				if (nodeOpen)
				{
					xUPQ.CloseNodeScope((zljZ)node, 2);
				}
			}
		}
	}

	/// <summary>
	/// ConditionalAndExpression: InclusiveOr ( "&amp;&amp;" InclusiveOr #AndNode(2) )*.
	/// </summary>
	public void XQrq()
	{
		// This follows the same pattern as XRrq: token 109, node kind 4, and stamp slot 6.
		// OrExpression is the inclusive-or level below.
		OrExpression();
		while (true)
		{
			int kind = xjQQ == -1 ? XOwq() : xjQQ;
			if (kind != 109)
			{
				xgQQ[6] = xdQQ;
				return;
			}
			ScriptToken op = JJConsumeToken(109);
			OrExpression();
			zlhZ node = new zlhZ(this, 4);
			bool nodeOpen = true;
			xUPQ.OpenNodeScope(node);
			try
			{
				xUPQ.CloseNodeScope((zljZ)node, 2);
				nodeOpen = false;
				node.xANQ = op.xoVQ;
				node.x1dQ = op.xpVQ;
				node.xBQ = op.xBQ;
			}
			finally
			{
				if (nodeOpen)
				{
					xUPQ.CloseNodeScope((zljZ)node, 2);
				}
			}
		}
	}

	/// <summary>
	/// AndExpression: Equality ( "&amp;" Equality #BitwiseAndNode(2) )*.
	/// </summary>
	public void XKrq()
	{
		// This follows the same pattern with token 112 and node kind 7, over the XYrq equality
		// level. Its exit is stamped in slot 9.
		XYrq();
		while (true)
		{
			int kind = xjQQ == -1 ? XOwq() : xjQQ;
			if (kind != 112)
			{
				xgQQ[9] = xdQQ;
				return;
			}
			ScriptToken op = JJConsumeToken(112);
			XYrq();
			znhZ node = new znhZ(this, 7);
			bool nodeOpen = true;
			xUPQ.OpenNodeScope(node);
			try
			{
				xUPQ.CloseNodeScope((zljZ)node, 2);
				nodeOpen = false;
				node.xANQ = op.xoVQ;
				node.x1dQ = op.xpVQ;
				node.xBQ = op.xBQ;
			}
			finally
			{
				if (nodeOpen)
				{
					xUPQ.CloseNodeScope((zljZ)node, 2);
				}
			}
		}
	}

	/// <summary>
	/// AdditiveExpression: Multiplicative ( "+" Multiplicative #AddNode(2) | "-" Multiplicative
	/// #SubtractNode(2) )*, folded to the left.
	/// </summary>
	public void XJrq()
	{
		MultiplicativeExpression();
		while (true)
		{
			int kind = xjQQ == -1 ? XOwq() : xjQQ;
			// Token 104 builds an add node of kind 14 and token 105 a subtract node of kind 15.
			// For a - b + c the result is Add(Sub(a, b), c).
			if (kind != 104 && kind != 105)
			{
				xgQQ[14] = xdQQ;
				return;
			}
			switch (xjQQ == -1 ? XOwq() : xjQQ)
			{
				case 104:
				{
					ScriptToken op = JJConsumeToken(104);
					MultiplicativeExpression();
					zkhZ node = new zkhZ(this, 14);
					bool nodeOpen = true;
					xUPQ.OpenNodeScope(node);
					try
					{
						xUPQ.CloseNodeScope((zljZ)node, 2);
						nodeOpen = false;
						node.xANQ = op.xoVQ;
						node.x1dQ = op.xpVQ;
						node.xBQ = op.xBQ;
					}
					finally
					{
						if (nodeOpen)
						{
							xUPQ.CloseNodeScope((zljZ)node, 2);
						}
					}
					break;
				}
				case 105:
				{
					ScriptToken op = JJConsumeToken(105);
					MultiplicativeExpression();
					zgjZ node = new zgjZ(this, 15);
					bool nodeOpen = true;
					xUPQ.OpenNodeScope(node);
					try
					{
						xUPQ.CloseNodeScope((zljZ)node, 2);
						nodeOpen = false;
						node.xANQ = op.xoVQ;
						node.x1dQ = op.xpVQ;
						node.xBQ = op.xBQ;
					}
					finally
					{
						if (nodeOpen)
						{
							xUPQ.CloseNodeScope((zljZ)node, 2);
						}
					}
					break;
				}
				default:
					xgQQ[15] = xdQQ;
					JJConsumeToken(-1);
					throw new zqjZ();
			}
		}
	}

	/// <summary>
	/// Block: "{" ( Statement )* "}", as a node of kind 34 positioned at the "{".
	/// </summary>
	public void XMrq()
	{
		zrhZ node = new zrhZ(this, 34);
		bool nodeOpen = true;
		xUPQ.OpenNodeScope(node);
		try
		{
			try
			{
				// The "{" token is kept so that the block node can be placed at it once the scope
				// is closed.
				ScriptToken open = JJConsumeToken(19);
				while (true)
				{
					int kind = xjQQ == -1 ? XOwq() : xjQQ;
					// "}" ends the block; end of input is left to the consume below, which fails.
					if (kind == 20 || kind == 0)
					{
						xgQQ[26] = xdQQ;
						break;
					}
					StatementArea();
				}
				// Token 20 is "}". If the loop stopped at the end of input, this consume fails,
				// and the catch below hands the node back and rethrows.
				JJConsumeToken(20);
				xUPQ.CloseNodeScope((zljZ)node, true);
				nodeOpen = false;
				node.xANQ = open.xoVQ;
				node.x1dQ = open.xpVQ;
				node.xBQ = open.xBQ;
			}
			catch (Exception)
			{
				if (nodeOpen)
				{
					xUPQ.Xqrq();
					nodeOpen = false;
				}
				else
				{
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally
		{
			if (nodeOpen)
			{
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// BooleanLiteral: "true" #TrueNode (kind 31) | "false" #FalseNode (kind 32).
	/// </summary>
	public void XNrq()
	{
		ScriptToken token;
		// Token 101 gives a true node of kind 31, and token 102 gives a false node of kind 32.
		switch (xjQQ == -1 ? XOwq() : xjQQ)
		{
			case 101:
			{
				zijZ node = new zijZ(this, 31);
				bool nodeOpen = true;
				xUPQ.OpenNodeScope(node);
				try
				{
					token = JJConsumeToken(101);
					xUPQ.CloseNodeScope((zljZ)node, true);
					nodeOpen = false;
					node.xANQ = token.xoVQ;
					node.x1dQ = token.xpVQ;
					node.xBQ = token.xBQ;
				}
				finally
				{
					if (nodeOpen)
					{
						xUPQ.CloseNodeScope((zljZ)node, true);
					}
				}
				break;
			}
			case 102:
			{
				zFhZ node = new zFhZ(this, 32);
				bool nodeOpen = true;
				xUPQ.OpenNodeScope(node);
				try
				{
					token = JJConsumeToken(102);
					xUPQ.CloseNodeScope((zljZ)node, true);
					nodeOpen = false;
					node.xANQ = token.xoVQ;
					node.x1dQ = token.xpVQ;
					node.xBQ = token.xBQ;
				}
				finally
				{
					if (nodeOpen)
					{
						xUPQ.CloseNodeScope((zljZ)node, true);
					}
				}
				break;
			}
			default:
				// The default path records slot 23 and asks for kind -1, which no token has. The
				// explicit throw then raises the parse exception in any case.
				xgQQ[23] = xdQQ;
				JJConsumeToken(-1);
				throw new zqjZ();
		}
	}

	/// <summary>
	/// The null literal (token 128) as a NullNode of kind 33.
	/// </summary>
	public void XSrq()
	{
		zuiZ node = new zuiZ(this, 33);
		bool nodeOpen = true;
		xUPQ.OpenNodeScope(node);
		try
		{
			ScriptToken token = JJConsumeToken(128);
			xUPQ.CloseNodeScope((zljZ)node, true);
			nodeOpen = false;
			node.xANQ = token.xoVQ;
			node.x1dQ = token.xpVQ;
			node.xBQ = token.xBQ;
		}
		finally
		{
			if (nodeOpen)
			{
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// currentRowIndex(): token 29, "(" and ")", as a node of kind 57. Like totalRowCount() it is
	/// allowed only where xPPQ is set.
	/// </summary>
	public void XTrq()
	{
		zxhZ node = new zxhZ(this, 57);
		bool nodeOpen = true;
		xUPQ.OpenNodeScope(node);
		try
		{
			ScriptToken keyword = JJConsumeToken(29);
			JJConsumeToken(15);
			JJConsumeToken(16);
			xUPQ.CloseNodeScope((zljZ)node, true);
			nodeOpen = false;
			// The placement check runs after the tokens are consumed and the node is closed, so
			// the exception can carry the keyword token as its position.
			if (!xPPQ)
			{
				throw new zqjZ("currentRowIndex() can be called only in Shape components(Labels, Bands...).", keyword);
			}
			node.xANQ = keyword.xoVQ;
			node.x1dQ = keyword.xpVQ;
			node.xBQ = keyword.xBQ;
		}
		finally
		{
			if (nodeOpen)
			{
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// dateAdd(date, days): token 37, "(", two expressions separated by ",", ")", as a node of
	/// kind 64 positioned at the keyword.
	/// </summary>
	public void XUrq()
	{
		zyhZ node = new zyhZ(this, 64);
		bool nodeOpen = true;
		xUPQ.OpenNodeScope(node);
		try
		{
			try
			{
				// The tokens are read in this order: 37 for the keyword, 15 for "(", then the
				// first argument, 14 for ",", the second argument, and 16 for ")". Closing with
				// true gives the node both argument expressions as children.
				ScriptToken keyword = JJConsumeToken(37);
				JJConsumeToken(15);
				X1rq();
				JJConsumeToken(14);
				X1rq();
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				nodeOpen = false;
				node.xANQ = keyword.xoVQ;
				node.x1dQ = keyword.xpVQ;
				node.xBQ = keyword.xBQ;
			}
			catch (Exception)
			{
				if (nodeOpen)
				{
					xUPQ.Xqrq();
					nodeOpen = false;
				}
				else
				{
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally
		{
			if (nodeOpen)
			{
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// BuiltInFunction: picks the production of a built-in function by its keyword token. The
	/// case list matches the built-in kinds PrimaryExpression sends here.
	/// </summary>
	public void XOrq()
	{
		// The handled kinds are 27 to 49, 54, 63, 65 and 67 to 100. Any other kind, such as 50 to
		// 53 or 64, falls to the default.
		switch (xjQQ == -1 ? XOwq() : xjQQ)
		{
			case 27:
				Xcsq();
				break;
			case 28:
				X1xq();
				break;
			case 29:
				XTrq();
				break;
			case 30:
				X7rq();
				break;
			case 31:
				GetDateArea();
				break;
			case 32:
				BuiltInFunction32();
				break;
			case 33:
				X2qq();
				break;
			case 34:
				X2rq();
				break;
			case 35:
				XVrq();
				break;
			case 36:
				XWrq();
				break;
			case 37:
				XUrq();
				break;
			case 38:
				Xksq();
				break;
			case 39:
				Xesq();
				break;
			case 40:
				Xhsq();
				break;
			case 41:
				Xisq();
				break;
			case 42:
				Xgsq();
				break;
			case 43:
				Xjsq();
				break;
			case 44:
				X3rq();
				break;
			case 45:
				X6rq();
				break;
			case 46:
				X4rq();
				break;
			case 47:
				X5rq();
				break;
			case 48:
				Xasq();
				break;
			case 49:
				Xbsq();
				break;
			case 54:
				X8rq();
				break;
			case 63:
				IsSpaceRemained();
				break;
			case 65:
				XXrq();
				break;
			case 67:
				Call67Area();
				break;
			case 68:
				Call68Area();
				break;
			case 69:
				Call69Area();
				break;
			case 70:
				Call70Area();
				break;
			case 71:
				Call71Area();
				break;
			case 72:
				Call72Area();
				break;
			case 73:
				Call73Area();
				break;
			case 74:
				Call74Area();
				break;
			case 75:
				XXxq();
				break;
			case 76:
				XYxq();
				break;
			case 77:
				Call77Area();
				break;
			case 78:
				Call78Area();
				break;
			case 79:
				Call79Area();
				break;
			case 80:
				Call80Area();
				break;
			case 81:
				Call81Area();
				break;
			case 82:
				Call82Area();
				break;
			case 83:
				Call83Area();
				break;
			case 84:
				BuiltInFunction84();
				break;
			case 85:
				BuiltInFunction85();
				break;
			case 86:
				BuiltInFunction86();
				break;
			case 87:
				BuiltInFunction87();
				break;
			case 88:
				BuiltInFunction88();
				break;
			case 89:
				BuiltInFunction89();
				break;
			case 90:
				BuiltInFunction90();
				break;
			case 91:
				BuiltInFunction91();
				break;
			case 92:
				BuiltInFunction92();
				break;
			case 93:
				BuiltInFunction93();
				break;
			case 94:
				BuiltInFunction94();
				break;
			case 95:
				BuiltInFunction95();
				break;
			case 96:
				BuiltInFunction96();
				break;
			case 97:
				BuiltInFunction97();
				break;
			case 98:
				BuiltInFunction98();
				break;
			case 99:
				BuiltInFunction99();
				break;
			case 100:
				BuiltInFunction100();
				break;
			default:
				// Slot 31 records where the dispatch failed before the forced consume of kind -1
				// and the throw.
				xgQQ[31] = xdQQ;
				JJConsumeToken(-1);
				throw new zqjZ();
		}
	}
}
