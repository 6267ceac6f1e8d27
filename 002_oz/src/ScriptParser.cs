/*
 * Parses the function-call and binary-operator forms of a script grammar into a node tree, with
 * one recursive-descent method per form. Each method consumes tokens by kind through
 * JJConsumeToken and recurses into X1rq for argument expressions. Most methods open a node scope
 * on xUPQ, close it once the final token is read, then copy the keyword token's position fields
 * onto the node and strip string arguments of their outer characters. Lookahead uses the cached
 * kind xjQQ, which X9rq resets on every advance. Each missed optional branch stores the token
 * count xdQQ into an xgQQ slot, and GenerateParseException uses those slots to rebuild the
 * expected kinds.
 */
using System;
using zljZ = Node;
using zqjZ = oz.framework.cp.OZParseException;
using zAhZ = OZDateRollNode;
using zBhZ = OZDataSetFieldNode;
using zEhZ = OZEqualNode;
using zGhZ = OZFormatDateNode;
using zHhZ = OZFormatNumberNode;
using zJhZ = code_model.NameNodeA;
using zKhZ = code_model.NamePairNode;
using zLhZ = code_model.ReservedNodeA;
using zMhZ = code_model.NameNodeB;
using zNhZ = code_model.DatePartNode;
using zOhZ = code_model.GetGlobalNode;
using zPhZ = code_model.ReservedNodeB;
using zQhZ = code_model.NameNodeC;
using zRhZ = code_model.ReservedNodeC;
using zShZ = code_model.TripleNameNodeA;
using zThZ = code_model.TripleNameNodeB;
using zUhZ = code_model.TripleNameNodeC;
using zVhZ = code_model.TripleNameNodeD;
using zWhZ = code_model.ReservedNodeD;
using zXhZ = code_model.TripleNameNodeE;
using zYhZ = OZGlobalVariableNode;
using zqhZ = OZBitXorNode;
using zsiZ = JJTNotEqual;
using zzhZ = OZDateIntervalNode;

internal partial class ScriptParser {
	/// <summary>
	/// Maps an already-stripped tag in _token.xuVQ to a numeric code by testing seven names in
	/// order with case-sensitive Equals. For example, "month" yields 2 and "hour" yields 11, while
	/// "Day" matches nothing. Any other text throws zqjZ with a message joining _name, _order and
	/// the tag: ("getDate", "2th", "week") gives "getDate : 2th arg. is unknown tag name : 'week'
	/// candidates are ...". Callers must strip delimiters first, or the raw token text would match
	/// none of the names.
	/// </summary>
	public virtual int DateAttr(string _name, string _order, ScriptToken _token) {
		if (_token.xuVQ.Equals("dayofweek")) {
			return 7;
		}
		if (_token.xuVQ.Equals("day")) {
			return 5;
		}
		if (_token.xuVQ.Equals("month")) {
			return 2;
		}
		if (_token.xuVQ.Equals("year")) {
			return 1;
		}
		if (_token.xuVQ.Equals("hour")) {
			return 11;
		}
		if (_token.xuVQ.Equals("minute")) {
			return 12;
		}
		if (_token.xuVQ.Equals("second")) {
			return 13;
		}
		string[] parts = new string[6];
		parts[0] = _name;
		parts[1] = " : ";
		parts[2] = _order;
		parts[3] = " arg. is unknown tag name : '";
		parts[4] = _token.xuVQ;
		parts[5] = "' candidates are \"dayofweek\", \"day\", \"month\", \"year\", \"hour\", \"minute\", \"second\"";
		throw new zqjZ(string.Concat(parts), _token);
	}

	/// <summary>
	/// Parses keyword kind 35, then kind 15, two argument expressions separated by kind 14, and
	/// kind 16, all into one zzhZ node.
	/// </summary>
	public void XVrq() {
		zzhZ node = new zzhZ(this, 63);
		// scopeOpen records whether the node scope still needs closing; both the catch and the
		// finally read it, so exactly one cleanup path runs for the scope.
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				ScriptToken keyword = JJConsumeToken(35);
				JJConsumeToken(15);
				X1rq();
				JJConsumeToken(14);
				X1rq();
				JJConsumeToken(16);
				// The scope is closed before the position fields are set, so any throw after this
				// point reaches the catch with scopeOpen false.
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				node.xANQ = keyword.xoVQ;
				node.x1dQ = keyword.xpVQ;
				node.xBQ = keyword.xBQ;
			}
			catch (Exception) {
				// A failure before the close calls xUPQ.Xqrq and clears the flag so the finally
				// does not close the scope again. A failure after the close calls xUPQ.Xwrq
				// instead. In both cases the exception is rethrown unchanged.
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Parses keyword kind 36, a tag string of kind 134 and four argument expressions separated by
	/// kind 14. It then accepts only "dayofweek", "day", "month" and "year", a narrower set than
	/// DateAttr, so "hour" is rejected here even though DateAttr would map it.
	/// </summary>
	public void XWrq() {
		zAhZ node = new zAhZ(this, 65);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		ScriptToken keyword;
		ScriptToken tag = null;
		try {
			try {
				keyword = JJConsumeToken(36);
				JJConsumeToken(15);
				tag = JJConsumeToken(134);
				JJConsumeToken(14);
				X1rq();
				JJConsumeToken(14);
				X1rq();
				JJConsumeToken(14);
				X1rq();
				JJConsumeToken(14);
				X1rq();
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				// Drops the first and last characters and writes the result back into the token
				// itself, so a five-character image with day in the middle becomes "day". An image
				// shorter than two characters makes Substring throw.
				tag.xuVQ = tag.xuVQ.Substring(1, tag.xuVQ.Length - 1 - 1);
				// This check runs after the scope is closed, so an unknown tag is cleaned up
				// through the Xwrq branch of the catch.
				if (!tag.xuVQ.Equals("dayofweek") && !tag.xuVQ.Equals("day") && !tag.xuVQ.Equals("month") && !tag.xuVQ.Equals("year")) {
					throw new zqjZ("Unknown tag name : '" + tag.xuVQ + "' candidates are \"dayofweek\", \"day\", \"month\", \"year\"", tag);
				}
				node.FunctionName = tag.xuVQ;
				node.xANQ = keyword.xoVQ;
				node.x1dQ = keyword.xpVQ;
				node.xBQ = keyword.xBQ;
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Parses keyword kind 65, a field-path string and an optional extra argument. It then resolves
	/// the path into alias, dataset and field names and requires them to exist in xZPQ. Unlike the
	/// aggregate forms further down, this check is not gated by xRPQ.
	/// </summary>
	public void XXrq() {
		zBhZ node = new zBhZ(this, 72);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				JJConsumeToken(65);
				JJConsumeToken(15);
				ScriptToken field = JJConsumeToken(134);
				string[] names;
				// A value of -1 in xjQQ means no kind is cached for the next token, so XOwq
				// supplies it; X9rq resets the cache to -1 on every advance.
				int kind = xjQQ == -1 ? XOwq() : xjQQ;
				if (kind == 14) {
					JJConsumeToken(14);
					X1rq();
				}
				else {
					// When the optional argument is absent, slot 42 records the current count
					// xdQQ; GenerateParseException later treats slots equal to xdQQ as
					// alternatives tried at the failure point.
					xgQQ[42] = xdQQ;
				}
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				// Name keeps the raw token text with its outer characters, while the split below
				// works on the stripped text.
				node.Name = field.xuVQ;
				node.DataKind = (oz.framework.db.DataType)field.xsVQ;
				node.xANQ = field.xoVQ;
				node.x1dQ = field.xpVQ;
				node.xBQ = field.xBQ;
				node.onlyDATA = true;
				// The path is split twice. The first split's leading part is provisionally the
				// alias, and its remainder is split again into dataset and field. If the second
				// split has no leading part, the path had only one qualifier, so that qualifier
				// moves to DataSetName and Alias becomes null.
				names = zBhZ.SplitDSetFieldName(field.xuVQ.Substring(1, field.xuVQ.Length - 1 - 1));
				node.Alias = names[0];
				names = zBhZ.SplitDSetFieldName(names[1]);
				if (names[0] != null) {
					node.DataSetName = names[0];
				}
				else {
					node.DataSetName = node.Alias;
					node.Alias = null;
				}
				node.FieldName = names[1];
				if (!zBhZ.CheckDSetFieldName(xZPQ, node.Alias, node.DataSetName, node.FieldName)) {
					// The message depends on whether a dataset was named; with none, only the
					// field is reported as missing.
					if (node.DataSetName == null) {
						throw new zqjZ("Non existing field name : " + field.xuVQ, field);
					}
					throw new zqjZ("Non existing dataset & field pair : " + field.xuVQ, field);
				}
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Parses a chain of KeywordList operands joined by kind 116 (building zEhZ) or kind 117
	/// (building zsiZ). Each operator's scope is opened only after its right operand is parsed and
	/// is closed with a count of 2. The node therefore takes the result so far plus that operand,
	/// and a, op, b, op, c nests as ((a op b) op c).
	/// </summary>
	public void XYrq() {
		KeywordList();
		while (true) {
			int kind = xjQQ == -1 ? XOwq() : xjQQ;
			// The loop ends at the first token of any other kind, recording slot 10 before
			// returning.
			if (kind != 116 && kind != 117) {
				xgQQ[10] = xdQQ;
				return;
			}
			switch (xjQQ == -1 ? XOwq() : xjQQ) {
				case 116: {
					ScriptToken op = JJConsumeToken(116);
					KeywordList();
					zEhZ node = new zEhZ(this, 8);
					bool scopeOpen = true;
					xUPQ.OpenNodeScope(node);
					try {
						// The scope closes at once because the node reads no tokens of its own;
						// the finally only acts if CloseNodeScope itself throws.
						xUPQ.CloseNodeScope((zljZ)node, 2);
						scopeOpen = false;
						node.xANQ = op.xoVQ;
						node.x1dQ = op.xpVQ;
						node.xBQ = op.xBQ;
					}
					finally {
						if (scopeOpen) {
							xUPQ.CloseNodeScope((zljZ)node, 2);
						}
					}
					break;
				}
				case 117: {
					ScriptToken op = JJConsumeToken(117);
					KeywordList();
					zsiZ node = new zsiZ(this, 9);
					bool scopeOpen = true;
					xUPQ.OpenNodeScope(node);
					try {
						xUPQ.CloseNodeScope((zljZ)node, 2);
						scopeOpen = false;
						node.xANQ = op.xoVQ;
						node.x1dQ = op.xpVQ;
						node.xBQ = op.xBQ;
					}
					finally {
						if (scopeOpen) {
							xUPQ.CloseNodeScope((zljZ)node, 2);
						}
					}
					break;
				}
				default:
					xgQQ[11] = xdQQ;
					JJConsumeToken(-1);
					throw new zqjZ();
			}
		}
	}

	/// <summary>
	/// Parses a chain of XKrq operands joined by kind 114, using the same left-nested loop as XYrq.
	/// Each step builds a zqhZ node closed with a count of 2, and slot 8 is recorded when the chain
	/// ends.
	/// </summary>
	public void XZrq() {
		XKrq();
		while (true) {
			int kind = xjQQ == -1 ? XOwq() : xjQQ;
			if (kind != 114) {
				xgQQ[8] = xdQQ;
				return;
			}
			ScriptToken op = JJConsumeToken(114);
			XKrq();
			zqhZ node = new zqhZ(this, 6);
			bool scopeOpen = true;
			xUPQ.OpenNodeScope(node);
			try {
				xUPQ.CloseNodeScope((zljZ)node, 2);
				scopeOpen = false;
				node.xANQ = op.xoVQ;
				node.x1dQ = op.xpVQ;
				node.xBQ = op.xBQ;
			}
			finally {
				if (scopeOpen) {
					xUPQ.CloseNodeScope((zljZ)node, 2);
				}
			}
		}
	}

	/// <summary>
	/// Parses one argument expression. The syntactic lookahead JJ2_6 runs first with an unlimited
	/// limit, so any input it accepts goes to XLrq even when its first kind also appears in the
	/// case list below.
	/// </summary>
	public void X1rq() {
		if (JJ2_6(int.MaxValue)) {
			XLrq();
			return;
		}
		// Otherwise only the listed kinds can start an XRrq expression. Any other kind records
		// slot 4 for GenerateParseException and then fails.
		switch (xjQQ == -1 ? XOwq() : xjQQ) {
			case 15:
			case 17:
			case 27:
			case 28:
			case 29:
			case 30:
			case 31:
			case 32:
			case 33:
			case 34:
			case 35:
			case 36:
			case 37:
			case 38:
			case 39:
			case 40:
			case 41:
			case 42:
			case 43:
			case 44:
			case 45:
			case 46:
			case 47:
			case 48:
			case 49:
			case 54:
			case 63:
			case 65:
			case 67:
			case 68:
			case 69:
			case 70:
			case 71:
			case 72:
			case 73:
			case 74:
			case 75:
			case 76:
			case 77:
			case 78:
			case 79:
			case 80:
			case 81:
			case 82:
			case 83:
			case 84:
			case 85:
			case 86:
			case 87:
			case 88:
			case 89:
			case 90:
			case 91:
			case 92:
			case 93:
			case 94:
			case 95:
			case 96:
			case 97:
			case 98:
			case 99:
			case 100:
			case 101:
			case 102:
			case 105:
			case 111:
			case 115:
			case 128:
			case 131:
			case 132:
			case 133:
			case 134:
			case 135:
				XRrq();
				return;
			default:
				xgQQ[4] = xdQQ;
				JJConsumeToken(-1);
				throw new zqjZ();
		}
	}

	/// <summary>
	/// Parses keyword kind 33, an expression and up to two optional strings; the second string is
	/// only looked for after the first. A missing first string records slot 35, and a missing
	/// second string records slot 34. After the close, the stripped first string becomes Format and
	/// the second becomes TimeZoneName, so TimeZoneName stays unset whenever Format does.
	/// </summary>
	public void X2qq() {
		zGhZ node = new zGhZ(this, 61);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		ScriptToken keyword;
		ScriptToken firstFormat = null;
		ScriptToken secondFormat = null;
		try {
			try {
				keyword = JJConsumeToken(33);
				JJConsumeToken(15);
				X1rq();
				int kind = xjQQ == -1 ? XOwq() : xjQQ;
				if (kind == 14) {
					JJConsumeToken(14);
					firstFormat = JJConsumeToken(134);
					int nextKind = xjQQ == -1 ? XOwq() : xjQQ;
					if (nextKind == 14) {
						JJConsumeToken(14);
						secondFormat = JJConsumeToken(134);
					}
					else {
						xgQQ[34] = xdQQ;
					}
				}
				else {
					xgQQ[35] = xdQQ;
				}
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				if (firstFormat != null) {
					node.Format = firstFormat.xuVQ.Substring(1, firstFormat.xuVQ.Length - 1 - 1);
					if (secondFormat != null) {
						node.TimeZoneName = secondFormat.xuVQ.Substring(1, secondFormat.xuVQ.Length - 1 - 1);
					}
				}
				node.xANQ = keyword.xoVQ;
				node.x1dQ = keyword.xpVQ;
				node.xBQ = keyword.xBQ;
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Parses keyword kind 34, an expression and a required format string, then stores the string
	/// without its first and last characters in Format.
	/// </summary>
	public void X2rq() {
		zHhZ node = new zHhZ(this, 62);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		ScriptToken keyword;
		ScriptToken format = null;
		try {
			try {
				keyword = JJConsumeToken(34);
				JJConsumeToken(15);
				X1rq();
				JJConsumeToken(14);
				format = JJConsumeToken(134);
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				if (format != null) {
					node.Format = format.xuVQ.Substring(1, format.xuVQ.Length - 1 - 1);
				}
				node.xANQ = keyword.xoVQ;
				node.x1dQ = keyword.xpVQ;
				node.xBQ = keyword.xBQ;
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Builds the exception for the current failure by collecting every token kind that could have
	/// been accepted, numbered 0 to 136. When xeQQ is non-negative it contributes one kind and is
	/// reset to -1. Each of the 46 xgQQ slots whose stored count equals xdQQ adds the set bits of
	/// its five 32-bit masks: xBPQ covers kinds 0-31, xCPQ 32-63, xDPQ 64-95, xEPQ 96-127 and xFPQ
	/// 128 upward.
	/// </summary>
	public virtual zqjZ GenerateParseException() {
		xaQQ.Clear();
		bool[] expected = new bool[137];
		int kind;
		for (kind = 0; kind < 137; kind++) {
			expected[kind] = false;
		}
		if (xeQQ >= 0) {
			expected[xeQQ] = true;
			xeQQ = -1;
		}
		int entry, bit;
		for (entry = 0; entry < 46; entry++) {
			// For example, if slot 4 matches and bit 3 of xDPQ[4] is set, kind 64 + 3 = 67 is
			// marked as expected. Slots recorded at an earlier token count are ignored.
			if (xgQQ[entry] == xdQQ) {
				for (bit = 0; bit < 32; bit++) {
					if ((xBPQ[entry] & 1 << bit) != 0) {
						expected[bit] = true;
					}
					if ((xCPQ[entry] & 1 << bit) != 0) {
						expected[32 + bit] = true;
					}
					if ((xDPQ[entry] & 1 << bit) != 0) {
						expected[64 + bit] = true;
					}
					if ((xEPQ[entry] & 1 << bit) != 0) {
						expected[96 + bit] = true;
					}
					if ((xFPQ[entry] & 1 << bit) != 0) {
						expected[128 + bit] = true;
					}
				}
			}
		}
		int token;
		// Each expected kind becomes its own one-element sequence in xaQQ, in ascending kind
		// order. xbQQ is reassigned on each pass, so the list holds distinct arrays.
		for (token = 0; token < 137; token++) {
			if (expected[token]) {
				xbQQ = new int[1];
				xbQQ[0] = token;
				xaQQ.Add(xbQQ);
			}
		}
		// x9PQ is reset and XPwq and JJAddErrorToken run before the list is copied, so any entries
		// they add to xaQQ are included in sequences.
		x9PQ = 0;
		XPwq();
		JJAddErrorToken(0, 0);
		int[][] sequences = new int[xaQQ.Count][];
		for (int i = 0; i < xaQQ.Count; i++) {
			sequences[i] = (int[])xaQQ[i];
		}
		return new zqjZ(x1cQ, sequences, zujZ.xASQ);
	}

	/// <summary>
	/// Parses keyword kind 44 with one string argument and stores it stripped in Name. There is no
	/// catch here, so on failure the finally closes the scope normally instead of calling Xqrq.
	/// </summary>
	public void X3rq() {
		zJhZ node = new zJhZ(this, 74);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			ScriptToken keyword = JJConsumeToken(44);
			JJConsumeToken(15);
			ScriptToken name = JJConsumeToken(134);
			JJConsumeToken(16);
			xUPQ.CloseNodeScope((zljZ)node, true);
			scopeOpen = false;
			node.Name = name.xuVQ.Substring(1, name.xuVQ.Length - 1 - 1);
			node.xANQ = keyword.xoVQ;
			node.x1dQ = keyword.xpVQ;
			node.xBQ = keyword.xBQ;
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Parses keyword kind 46 with two string arguments: the first, stripped, becomes MemberName
	/// and the second becomes Name. With no catch, a failure closes the scope through the finally,
	/// as in X3rq.
	/// </summary>
	public void X4rq() {
		zKhZ node = new zKhZ(this, 76);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		ScriptToken keyword;
		ScriptToken first = null;
		ScriptToken second = null;
		try {
			keyword = JJConsumeToken(46);
			JJConsumeToken(15);
			first = JJConsumeToken(134);
			JJConsumeToken(14);
			second = JJConsumeToken(134);
			JJConsumeToken(16);
			xUPQ.CloseNodeScope((zljZ)node, true);
			scopeOpen = false;
			node.MemberName = first.xuVQ.Substring(1, first.xuVQ.Length - 1 - 1);
			node.Name = second.xuVQ.Substring(1, second.xuVQ.Length - 1 - 1);
			node.xANQ = keyword.xoVQ;
			node.x1dQ = keyword.xpVQ;
			node.xBQ = keyword.xBQ;
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Parses keyword kind 47 wrapping a single argument expression in a zLhZ node, with the
	/// standard two-path cleanup.
	/// </summary>
	public void X5rq() {
		zLhZ node = new zLhZ(this, 77);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				ScriptToken keyword = JJConsumeToken(47);
				JJConsumeToken(15);
				X1rq();
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				node.xANQ = keyword.xoVQ;
				node.x1dQ = keyword.xpVQ;
				node.xBQ = keyword.xBQ;
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Parses keyword kind 45, an expression and a required string name, storing the name stripped
	/// in Name; the name must follow the expression.
	/// </summary>
	public void X6rq() {
		zMhZ node = new zMhZ(this, 75);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				ScriptToken keyword = JJConsumeToken(45);
				JJConsumeToken(15);
				X1rq();
				JJConsumeToken(14);
				ScriptToken name = JJConsumeToken(134);
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				node.Name = name.xuVQ.Substring(1, name.xuVQ.Length - 1 - 1);
				node.xANQ = keyword.xoVQ;
				node.x1dQ = keyword.xpVQ;
				node.xBQ = keyword.xBQ;
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Parses keyword kind 30, an expression and a tag string. DateAttr maps the stripped tag, so
	/// all seven names are accepted, and an unknown one is reported as the 2th argument of getDate.
	/// </summary>
	public void X7rq() {
		zNhZ node = new zNhZ(this, 59);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		ScriptToken keyword;
		ScriptToken tag = null;
		try {
			try {
				keyword = JJConsumeToken(30);
				JJConsumeToken(15);
				X1rq();
				JJConsumeToken(14);
				tag = JJConsumeToken(134);
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				// The stripped text is written back into the token because DateAttr reads
				// _token.xuVQ and not a separate string.
				tag.xuVQ = tag.xuVQ.Substring(1, tag.xuVQ.Length - 1 - 1);
				node.Field = DateAttr("getDate", "2th", tag);
				node.xANQ = keyword.xoVQ;
				node.x1dQ = keyword.xpVQ;
				node.xBQ = keyword.xBQ;
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Parses keyword kind 54 wrapping one argument expression in a zOhZ node, in the same shape as
	/// X5rq.
	/// </summary>
	public void X8rq() {
		zOhZ node = new zOhZ(this, 73);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				ScriptToken keyword = JJConsumeToken(54);
				JJConsumeToken(15);
				X1rq();
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				node.xANQ = keyword.xoVQ;
				node.x1dQ = keyword.xpVQ;
				node.xBQ = keyword.xBQ;
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Advances the current token x1cQ by one. It reuses a token that lookahead already linked
	/// through xXcQ, or else fetches one from x7PQ and links it so later lookahead sees the same
	/// object. Clearing xjQQ invalidates the cached next kind, and incrementing xdQQ moves the
	/// count that xgQQ slots are compared against.
	/// </summary>
	public ScriptToken X9rq() {
		if (x1cQ.xXcQ != null) {
			x1cQ = x1cQ.xXcQ;
		}
		else {
			x1cQ = x1cQ.xXcQ = x7PQ.X9rq();
		}
		xjQQ = -1;
		xdQQ++;
		return x1cQ;
	}

	/// <summary>
	/// Parses keyword kind 48 wrapping one argument expression in a zPhZ node, in the same shape as
	/// X5rq.
	/// </summary>
	public void Xasq() {
		zPhZ node = new zPhZ(this, 78);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				ScriptToken keyword = JJConsumeToken(48);
				JJConsumeToken(15);
				X1rq();
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				node.xANQ = keyword.xoVQ;
				node.x1dQ = keyword.xpVQ;
				node.xBQ = keyword.xBQ;
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Parses keyword kind 49, a required string name, then zero or more expressions, each preceded
	/// by kind 14. The loop stops at the first other kind and records slot 43, and the stripped
	/// name goes to Name.
	/// </summary>
	public void Xbsq() {
		zQhZ node = new zQhZ(this, 79);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				ScriptToken keyword = JJConsumeToken(49);
				JJConsumeToken(15);
				ScriptToken name = JJConsumeToken(134);
				while (true) {
					int kind = xjQQ == -1 ? XOwq() : xjQQ;
					if (kind != 14) {
						xgQQ[43] = xdQQ;
						break;
					}
					JJConsumeToken(14);
					X1rq();
				}
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				node.Name = name.xuVQ.Substring(1, name.xuVQ.Length - 1 - 1);
				node.xANQ = keyword.xoVQ;
				node.x1dQ = keyword.xpVQ;
				node.xBQ = keyword.xBQ;
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Parses keyword kind 27 wrapping one argument expression in a zRhZ node, in the same shape as
	/// X5rq.
	/// </summary>
	public void Xcsq() {
		zRhZ node = new zRhZ(this, 55);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				ScriptToken keyword = JJConsumeToken(27);
				JJConsumeToken(15);
				X1rq();
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				node.xANQ = keyword.xoVQ;
				node.x1dQ = keyword.xpVQ;
				node.xBQ = keyword.xBQ;
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Returns the token _index positions ahead without moving the current token. It starts from
	/// xlQQ when xVPQ is set, otherwise from x1cQ, and follows xXcQ links, fetching and linking
	/// tokens from x7PQ as needed. _index 0 returns the start token itself; GetToken(2) walks two
	/// links and leaves any fetched tokens cached for X9rq to reuse.
	/// </summary>
	public ScriptToken GetToken(int _index) {
		ScriptToken token = xVPQ ? xlQQ : x1cQ;
		for (int i = 0; i < _index; i++) {
			if (token.xXcQ != null) {
				token = token.xXcQ;
			}
			else {
				token = token.xXcQ = x7PQ.X9rq();
			}
		}
		return token;
	}

	/// <summary>
	/// Parses keyword kind 39, a path string and an optional pair of expressions, with slot 37
	/// marking their absence. The path is split as in XXrq, but into ObjectName, KeyName and
	/// ValueName; a single qualifier becomes KeyName and ObjectName is set to null.
	/// </summary>
	public void Xesq() {
		zShZ node = new zShZ(this, 67);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				ScriptToken keyword = JJConsumeToken(39);
				JJConsumeToken(15);
				ScriptToken field = JJConsumeToken(134);
				string[] names;
				int kind = xjQQ == -1 ? XOwq() : xjQQ;
				if (kind == 14) {
					JJConsumeToken(14);
					X1rq();
					JJConsumeToken(14);
					X1rq();
				}
				else {
					xgQQ[37] = xdQQ;
				}
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				names = zBhZ.SplitDSetFieldName(field.xuVQ.Substring(1, field.xuVQ.Length - 1 - 1));
				node.ObjectName = names[0];
				names = zBhZ.SplitDSetFieldName(names[1]);
				if (names[0] != null) {
					node.KeyName = names[0];
				}
				else {
					node.KeyName = node.ObjectName;
					node.ObjectName = null;
				}
				node.ValueName = names[1];
				// Only the object and key are checked, with null passed in place of the value. The
				// throw happens only while xRPQ is true, and its message quotes the keyword text
				// rather than the path.
				if (!zBhZ.CheckDSetFieldName(xZPQ, node.ObjectName, node.KeyName, null) && xRPQ) {
					throw new zqjZ("dbavg() : Non existing dataset & field pair : " + keyword.xuVQ, keyword);
				}
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Parses kind 17 followed by a symbol of kind 131 into a zYhZ node, copying the symbol text to
	/// xpQ and xsVQ to xHQ. The node is filled before validation, which throws in two cases: when
	/// xJPQ is set, or when xGPQ is set and the non-null table xNPQ gives null for the symbol text.
	/// With no catch, the already-closed scope is left as it is.
	/// </summary>
	public void Xfsq() {
		zYhZ node = new zYhZ(this, 27);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			JJConsumeToken(17);
			ScriptToken symbol = JJConsumeToken(131);
			xUPQ.CloseNodeScope((zljZ)node, true);
			scopeOpen = false;
			node.xpQ = symbol.xuVQ;
			node.xHQ = symbol.xsVQ;
			node.xANQ = symbol.xoVQ;
			node.x1dQ = symbol.xpVQ;
			node.xBQ = symbol.xBQ;
			if (xJPQ) {
				throw new zqjZ("Sorry global variable is not allowed in this component. Replace it by using getglobal(), setglobal().", symbol);
			}
			if (xNPQ != null && xGPQ && xNPQ[symbol.xuVQ] == null) {
				throw new zqjZ(" undefined global symbol : '" + symbol.xuVQ + "'", symbol);
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Works like Xesq for keyword kind 42, except that one expression after the path is required
	/// and only a further pair of expressions is optional (slot 40).
	/// </summary>
	public void Xgsq() {
		zThZ node = new zThZ(this, 70);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				ScriptToken keyword = JJConsumeToken(42);
				JJConsumeToken(15);
				ScriptToken field = JJConsumeToken(134);
				JJConsumeToken(14);
				X1rq();
				string[] names;
				int kind = xjQQ == -1 ? XOwq() : xjQQ;
				if (kind == 14) {
					JJConsumeToken(14);
					X1rq();
					JJConsumeToken(14);
					X1rq();
				}
				else {
					xgQQ[40] = xdQQ;
				}
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				names = zBhZ.SplitDSetFieldName(field.xuVQ.Substring(1, field.xuVQ.Length - 1 - 1));
				node.ObjectName = names[0];
				names = zBhZ.SplitDSetFieldName(names[1]);
				if (names[0] != null) {
					node.KeyName = names[0];
				}
				else {
					node.KeyName = node.ObjectName;
					node.ObjectName = null;
				}
				node.ValueName = names[1];
				if (!zBhZ.CheckDSetFieldName(xZPQ, node.ObjectName, node.KeyName, null) && xRPQ) {
					throw new zqjZ("dbfreq() : Non existing dataset & field pair : " + keyword.xuVQ, keyword);
				}
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Works like Xesq for keyword kind 40 with slot 38, except that the middle name goes to
	/// IndexName and is checked in that role.
	/// </summary>
	public void Xhsq() {
		zUhZ node = new zUhZ(this, 68);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				ScriptToken keyword = JJConsumeToken(40);
				JJConsumeToken(15);
				ScriptToken field = JJConsumeToken(134);
				string[] names;
				int kind = xjQQ == -1 ? XOwq() : xjQQ;
				if (kind == 14) {
					JJConsumeToken(14);
					X1rq();
					JJConsumeToken(14);
					X1rq();
				}
				else {
					xgQQ[38] = xdQQ;
				}
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				names = zBhZ.SplitDSetFieldName(field.xuVQ.Substring(1, field.xuVQ.Length - 1 - 1));
				node.ObjectName = names[0];
				names = zBhZ.SplitDSetFieldName(names[1]);
				if (names[0] != null) {
					node.IndexName = names[0];
				}
				else {
					node.IndexName = node.ObjectName;
					node.ObjectName = null;
				}
				node.ValueName = names[1];
				if (!zBhZ.CheckDSetFieldName(xZPQ, node.ObjectName, node.IndexName, null) && xRPQ) {
					throw new zqjZ("dbmax() : Non existing dataset & field pair : " + keyword.xuVQ, keyword);
				}
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Works like Xesq for keyword kind 41 with slot 39, storing the last name of the split path in
	/// ParamName.
	/// </summary>
	public void Xisq() {
		zVhZ node = new zVhZ(this, 69);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				ScriptToken keyword = JJConsumeToken(41);
				JJConsumeToken(15);
				ScriptToken field = JJConsumeToken(134);
				string[] names;
				int kind = xjQQ == -1 ? XOwq() : xjQQ;
				if (kind == 14) {
					JJConsumeToken(14);
					X1rq();
					JJConsumeToken(14);
					X1rq();
				}
				else {
					xgQQ[39] = xdQQ;
				}
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				names = zBhZ.SplitDSetFieldName(field.xuVQ.Substring(1, field.xuVQ.Length - 1 - 1));
				node.ObjectName = names[0];
				names = zBhZ.SplitDSetFieldName(names[1]);
				if (names[0] != null) {
					node.KeyName = names[0];
				}
				else {
					node.KeyName = node.ObjectName;
					node.ObjectName = null;
				}
				node.ParamName = names[1];
				if (!zBhZ.CheckDSetFieldName(xZPQ, node.ObjectName, node.KeyName, null) && xRPQ) {
					throw new zqjZ("min() : Non existing dataset & field pair : " + keyword.xuVQ, keyword);
				}
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Parses keyword kind 43 with one or more expressions separated by kind 14; the loop exits at
	/// the first other kind and records slot 41. No keyword token is kept, so this node receives no
	/// position fields.
	/// </summary>
	public void Xjsq() {
		zWhZ node = new zWhZ(this, 71);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				JJConsumeToken(43);
				JJConsumeToken(15);
				X1rq();
				while (true) {
					int kind = xjQQ == -1 ? XOwq() : xjQQ;
					if (kind != 14) {
						xgQQ[41] = xdQQ;
						break;
					}
					JJConsumeToken(14);
					X1rq();
				}
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}

	/// <summary>
	/// Works like Xesq for keyword kind 38 with slot 36, storing ObjectName, KeyName and ValueName
	/// and checking the pair only while xRPQ is true.
	/// </summary>
	public void Xksq() {
		zXhZ node = new zXhZ(this, 66);
		bool scopeOpen = true;
		xUPQ.OpenNodeScope(node);
		try {
			try {
				ScriptToken keyword = JJConsumeToken(38);
				JJConsumeToken(15);
				ScriptToken field = JJConsumeToken(134);
				string[] names;
				int kind = xjQQ == -1 ? XOwq() : xjQQ;
				if (kind == 14) {
					JJConsumeToken(14);
					X1rq();
					JJConsumeToken(14);
					X1rq();
				}
				else {
					xgQQ[36] = xdQQ;
				}
				JJConsumeToken(16);
				xUPQ.CloseNodeScope((zljZ)node, true);
				scopeOpen = false;
				names = zBhZ.SplitDSetFieldName(field.xuVQ.Substring(1, field.xuVQ.Length - 1 - 1));
				node.ObjectName = names[0];
				names = zBhZ.SplitDSetFieldName(names[1]);
				if (names[0] != null) {
					node.KeyName = names[0];
				}
				else {
					node.KeyName = node.ObjectName;
					node.ObjectName = null;
				}
				node.ValueName = names[1];
				if (!zBhZ.CheckDSetFieldName(xZPQ, node.ObjectName, node.KeyName, null) && xRPQ) {
					throw new zqjZ("dbsum() : Non existing dataset & field pair : " + keyword.xuVQ, keyword);
				}
			}
			catch (Exception) {
				if (scopeOpen) {
					xUPQ.Xqrq();
					scopeOpen = false;
				}
				else {
					xUPQ.Xwrq();
				}
				throw;
			}
		}
		finally {
			if (scopeOpen) {
				xUPQ.CloseNodeScope((zljZ)node, true);
			}
		}
	}
}
