/*
 * Parses script tokens by recursive descent and builds a node tree through the node-scope stack
 * xUPQ. A node-building method opens a scope for its node and consumes its tokens and sub-parts:
 * X1rq for an expression, StatementArea for a statement. It then closes the scope and copies xoVQ,
 * xpVQ and xBQ from one chosen token into the node. Binary operators in OrExpression and
 * MultiplicativeExpression open their node only after both operands are parsed, and close it with
 * the count 2, so chains group to the left. The next token kind comes from xjQQ, or from XOwq when
 * xjQQ is -1, and a choice that falls to its default stores xdQQ in a slot of xgQQ. The ReInit
 * overloads reset this shared state so the same parser can start over on new input.
 */
using System;
using System.IO;
using zljZ = Node;
using zqjZ = oz.framework.cp.OZParseException;
using z2hZ = code_model.IfNode;
using z3hZ = code_model.IntegerNode;
using z4hZ = code_model.ReservedNodeE;
using z7hZ = code_model.AbsNode;
using z8hZ = code_model.AcosNode;
using z9hZ = code_model.AsinNode;
using zBhZ = OZDataSetFieldNode;
using zChZ = OZDivideNode;
using zDhZ = OZDoubleNode;
using zaiZ = code_model.AtanNode;
using zbiZ = code_model.Atan2Node;
using zciZ = code_model.CeilNode;
using zdiZ = code_model.CosNode;
using zeiZ = code_model.ExpNode;
using zfiZ = code_model.FloorNode;
using zfjZ = StringConstNode;
using zgiZ = code_model.LogNode;
using zhiZ = code_model.MaxNode;
using ziiZ = code_model.MinNode;
using zjiZ = code_model.PowNode;
using zkiZ = code_model.RandomNode;
using zliZ = code_model.SinNode;
using zmiZ = code_model.SqrtNode;
using zniZ = code_model.TanNode;
using zphZ = OZBitOrNode;
using zpiZ = JJTModulus;
using zriZ = JJTMultiply;
using zwiZ = JJTParseDate;
using zyiZ = JJTVarasg;

internal partial class ScriptParser
{
    /// <summary>
    /// Builds a node with id 26 from a single token of kind 131 or 135. A kind-131 token must be
    /// the text true or false or have a non-null entry in x6PQ, or an undefined-symbol error is
    /// thrown. A kind-135 token is split into up to three name parts, which must pass
    /// CheckDSetFieldName. Unlike the built-in methods below, there is no catch block here, so the
    /// finally is the only cleanup on failure.
    /// </summary>
    public void NameOrField()
    {
        z1hZ node = new z1hZ(this, 26);
        bool nodeOpen = true;
        // The scope is opened before any token is consumed. If the first consume throws, the node
        // is still open and the finally closes it.
        this.xUPQ.OpenNodeScope(node);
        try
        {
            int kind;
            ScriptToken token;
            string[] parts;
            // xjQQ caches the kind of the next token, and -1 means nothing is cached, so XOwq is
            // asked for it. Every kind check in this file uses this same expression.
            kind = this.xjQQ == -1 ? this.XOwq() : this.xjQQ;
            switch (kind)
            {
                case 131:
                    token = this.JJConsumeToken(131);
                    // The scope is closed right after the token is taken and before the symbol
                    // check. nodeOpen is cleared so the finally does not close the node a second
                    // time when the check below throws.
                    this.xUPQ.CloseNodeScope((zljZ)node, true);
                    nodeOpen = false;
                    // The five fields are copied before the symbol check, so the node is fully
                    // filled even when the check then rejects the name.
                    node.xpQ = token.xuVQ;
                    node.xHQ = token.xsVQ;
                    node.xANQ = token.xoVQ;
                    node.x1dQ = token.xpVQ;
                    node.xBQ = token.xBQ;
                    // Equals here is an exact, case-sensitive comparison. Any other text passes
                    // only if x6PQ returns a non-null value for it as a key. The empty branch
                    // means a known name needs no further work.
                    if (token.xuVQ.Equals("true") || token.xuVQ.Equals("false") || this.x6PQ[(object)token.xuVQ] != null)
                    {
                    }
                    else
                    {
                        throw new zqjZ(" undefined symbol : '" + token.xuVQ + "'", token);
                    }
                    break;

                case 135:
                    token = this.JJConsumeToken(135);
                    this.xUPQ.CloseNodeScope((zljZ)node, true);
                    nodeOpen = false;
                    node.xpQ = token.xuVQ;
                    node.xHQ = token.xsVQ;
                    node.xANQ = token.xoVQ;
                    node.x1dQ = token.xpVQ;
                    node.xBQ = token.xBQ;
                    // xIOQ is set only on this path, so it marks nodes built from a kind-135 token
                    // as opposed to kind 131.
                    node.xIOQ = true;
                    // The first and last characters of the token text are dropped before
                    // splitting. For an 8-character token, Substring(1, 6) keeps characters 1
                    // through 6.
                    parts = zBhZ.SplitDSetFieldName(token.xuVQ.Substring(1, token.xuVQ.Length - 1 - 1));
                    // The first split's leading part is taken as xAOQ for now. Its remainder,
                    // parts[1], is split a second time on the next line.
                    node.xAOQ = parts[0];
                    parts = zBhZ.SplitDSetFieldName(parts[1]);
                    // If the second split yields a leading part, all three slots are filled: xAOQ
                    // from the first split, and xKhQ and xHOQ from the second. If it yields none,
                    // the parts shift up: the first split's leading part moves into xKhQ and xAOQ
                    // becomes null.
                    if (parts[0] != null)
                    {
                        node.xKhQ = parts[0];
                    }
                    else
                    {
                        node.xKhQ = node.xAOQ;
                        node.xAOQ = null;
                    }
                    // xHOQ comes from the second split's remainder in both branches.
                    node.xHOQ = parts[1];
                    // CheckDSetFieldName receives xZPQ and the three parts, and any of those parts
                    // may be null here. A false result leads to one of the two errors below.
                    if (zBhZ.CheckDSetFieldName(this.xZPQ, node.xAOQ, node.xKhQ, node.xHOQ))
                    {
                    }
                    else
                    {
                        // The choice of message depends only on whether xKhQ ended up null. Both
                        // messages quote the full token text, including the two characters
                        // stripped earlier.
                        if (node.xKhQ == null)
                        {
                            throw new zqjZ("Non existing field name : " + token.xuVQ, token);
                        }
                        else
                        {
                            throw new zqjZ("Non existing dataset & field pair : " + token.xuVQ, token);
                        }
                    }
                    break;

                default:
                    // An unexpected kind stores xdQQ in slot 21 of xgQQ and calls
                    // JJConsumeToken(-1), then throws a parse exception with no message. The node
                    // is still open at that point, so the finally closes it.
                    this.xgQQ[21] = this.xdQQ;
                    this.JJConsumeToken(-1);
                    throw new zqjZ();
            }
        }

        finally
        {
            // This close runs only on paths that threw before one of the explicit closes above.
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Parses kind 22, then token 15, a condition via X1rq, token 16 and a statement area. An
    /// optional second statement area follows, introduced by kind 21. The IfNode (id 36) stays open
    /// until every part is parsed, so the condition and both statement areas are parsed inside its
    /// scope.
    /// </summary>
    public void IfStatement()
    {
        z2hZ node = new z2hZ(this, 36);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                // The kind-22 token is kept so that its xoVQ, xpVQ and xBQ can be copied into the
                // node once the whole statement has parsed.
                ScriptToken token = this.JJConsumeToken(22);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                this.StatementArea();

                // The second statement area is parsed only when JJ2_12(2) returns true. Otherwise
                // the node ends after the first statement area and token 21 is never consumed.
                if (this.JJ2_12(2))
                {
                    this.JJConsumeToken(21);
                    this.StatementArea();
                }

                // The close comes before the field copies. A failure after this line therefore
                // reaches the catch with nodeOpen already false.
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;

                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                // Cleanup depends on how far parsing got. A node still open gets Xqrq, and
                // nodeOpen is cleared so the finally does not also close it. A node already closed
                // gets Xwrq. In both cases the original exception is rethrown unchanged.
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    public void OrExpression()
    {
        // The first operand is parsed before the loop. If no kind-113 token follows, the method
        // returns that operand's result without creating any node.
        this.XZrq();

        while (true)
        {
            // Each pass handles one operator. For a 113 b 113 c, the first pass builds a node over
            // a and b, and the second pass builds a node over that node and c, giving ((a, b), c).
            int kind = this.xjQQ == -1 ? this.XOwq() : this.xjQQ;

            if (kind != 113)
            {
                break;
            }

            // The operator token is consumed before the right operand is parsed, and kept so its
            // fields can be copied once both operands exist.
            ScriptToken token = this.JJConsumeToken(113);
            this.XZrq();
            // The node (id 5) is opened only after both operands are parsed and is closed with the
            // count 2 rather than true. That count is what lets it take the two operands parsed
            // just before it.
            zphZ node = new zphZ(this, 5);
            bool nodeOpen = true;
            this.xUPQ.OpenNodeScope(node);
            try
            {
                this.xUPQ.CloseNodeScope((zljZ)node, 2);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            finally
            {
                if (nodeOpen)
                {
                    this.xUPQ.CloseNodeScope((zljZ)node, 2);
                }
            }
        }

        // Leaving the loop stores xdQQ in slot 7 of xgQQ, once a kind other than 113 has been
        // seen.
        this.xgQQ[7] = this.xdQQ;
    }

    /// <summary>
    /// Builds a ReservedNodeE (id 54) from kind 63 and one X1rq argument placed between tokens 15
    /// and 16. The node is accepted only while xPPQ is true; otherwise a parse exception pointing
    /// at the kind-63 token is thrown.
    /// </summary>
    public void IsSpaceRemained()
    {
        z4hZ node = new z4hZ(this, 54);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token;
                token = this.JJConsumeToken(63);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                // The scope is closed before the xPPQ check, so a rejection goes through the Xwrq
                // branch of the catch. The node's three copied fields then stay unset.
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;

                // xPPQ is only read here. The argument is parsed in full first, so any error
                // inside the argument is reported before this context error.
                if (!this.xPPQ)
                {
                    throw new zqjZ("isSpaceRemained() can be called only in Shape components(Labels, Bands...).", token);
                }

                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }
                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }

        }
        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Consumes kind 131, kind 18 and then a statement area without opening a node of its own. The
    /// kind-131 token's text is not stored by this method, and only what StatementArea builds
    /// remains.
    /// </summary>
    public void LabeledStatement()
    {
        this.JJConsumeToken(131);
        this.JJConsumeToken(18);
        this.StatementArea();
    }

    public void Literal()
    {
        // Kinds 132, 133 and 134 each build their node here, with ids 28, 29 and 30. Kinds 101 and
        // 102 go to XNrq and kind 128 to XSrq, with no node opened in this method. Any other kind
        // stores slot 22 and throws.
        int kind = this.xjQQ == -1 ? this.XOwq() : this.xjQQ;
        ScriptToken token;
        switch (kind)
        {
            case 132:
                z3hZ intNode;
                bool intNodeOpen;
                intNode = new z3hZ(this, 28);
                intNodeOpen = true;
                this.xUPQ.OpenNodeScope(intNode);
                try
                {
                    token = this.JJConsumeToken(132);
                    // The scope is closed before int.Parse runs, so a conversion error is raised
                    // with the node already closed and the finally has nothing to do.
                    this.xUPQ.CloseNodeScope((zljZ)intNode, true);
                    intNodeOpen = false;
                    try
                    {
                        // int.Parse reads the text with the current culture. Text outside the
                        // Int32 range, such as 2147483648, raises OverflowException, while
                        // 2147483647 is accepted. The position fields are copied only after a
                        // successful parse.
                        intNode.Value = int.Parse(token.xuVQ);
                        intNode.xANQ = token.xoVQ;
                        intNode.x1dQ = token.xpVQ;
                        intNode.xBQ = token.xBQ;
                    }

                    catch (System.FormatException)
                    {
                        // FormatException and OverflowException produce the same message, which
                        // quotes the raw token text.
                        throw new zqjZ(" integer number too large or small : '" + token.xuVQ + "'", token);
                    }

                    catch (System.OverflowException)
                    {
                        throw new zqjZ(" integer number too large or small : '" + token.xuVQ + "'", token);
                    }
                }

                finally
                {
                    if (intNodeOpen)
                    {
                        this.xUPQ.CloseNodeScope((zljZ)intNode, true);
                    }
                }

                break;

            case 133:
                zDhZ doubleNode;
                bool doubleNodeOpen;
                // Double literals get node id 29, and their parsed value goes into DoubleValue
                // rather than Value.
                doubleNode = new zDhZ(this, 29);
                doubleNodeOpen = true;
                this.xUPQ.OpenNodeScope(doubleNode);
                try
                {
                    token = this.JJConsumeToken(133);
                    // As with integers, the close precedes the conversion, so the finally only
                    // acts if JJConsumeToken itself throws.
                    this.xUPQ.CloseNodeScope((zljZ)doubleNode, true);
                    doubleNodeOpen = false;
                    try
                    {
                        // The literal is read with the invariant culture, so the dot is the decimal
                        // mark on every machine. On .NET Framework, a value beyond the double range
                        // such as "1e400" raises OverflowException rather than returning infinity.
                        doubleNode.DoubleValue = double.Parse(token.xuVQ, System.Globalization.CultureInfo.InvariantCulture);
                        doubleNode.xANQ = token.xoVQ;
                        doubleNode.x1dQ = token.xpVQ;
                        doubleNode.xBQ = token.xBQ;
                    }

                    catch (System.FormatException)
                    {
                        throw new zqjZ(" double number too large : '" + token.xuVQ + "'", token);
                    }

                    catch (System.OverflowException)
                    {
                        throw new zqjZ(" double number too large : '" + token.xuVQ + "'", token);
                    }
                }

                finally
                {
                    if (doubleNodeOpen)
                    {
                        this.xUPQ.CloseNodeScope((zljZ)doubleNode, true);
                    }
                }

                break;

            case 134:
                zfjZ stringNode;
                bool stringNodeOpen;
                stringNode = new zfjZ(this, 30);
                stringNodeOpen = true;
                this.xUPQ.OpenNodeScope(stringNode);
                try
                {
                    token = this.JJConsumeToken(134);
                    this.xUPQ.CloseNodeScope((zljZ)stringNode, true);
                    stringNodeOpen = false;

                    // The first and last characters of the token are dropped and the rest passes
                    // through DecodeStrConst. For example, a 7-character token gives 5 characters
                    // to decode.
                    stringNode.value = zfjZ.DecodeStrConst(token.xuVQ.Substring(1, token.xuVQ.Length - 1 - 1));

                    stringNode.xANQ = token.xoVQ;
                    stringNode.x1dQ = token.xpVQ;
                    stringNode.xBQ = token.xBQ;

                }

                finally
                {
                    if (stringNodeOpen)
                    {
                        this.xUPQ.CloseNodeScope((zljZ)stringNode, true);
                    }
                }

                break;

            case 101:
            case 102:
                // Kinds 101 and 102 share one handler, XNrq, and no node scope is opened here for
                // them.
                this.XNrq();
                break;

            case 128:
                // Kind 128 is delegated to XSrq, again without a node of its own in this method.
                this.XSrq();
                break;

            default:
                // Slot 22 of xgQQ stores xdQQ before the parse exception with no message is
                // thrown.
                this.xgQQ[22] = this.xdQQ;
                this.JJConsumeToken(-1);
                throw new zqjZ();

        }
    }

    /// <summary>
    /// Builds an AcosNode (id 98) from kind 85, token 15, one X1rq argument and token 16. The
    /// node's fields come from the kind-85 token. The one-argument methods that follow use the same
    /// steps with their own kind and node type.
    /// </summary>
    public void BuiltInFunction85()
    {
        z8hZ node = new z8hZ(this, 98);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(85);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                // Every consume and the argument parse happen inside the open scope, so a failure
                // in any of them reaches the catch with nodeOpen true and runs Xqrq.
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 86 builds an AsinNode with id 99. In the run of kinds 84 to 100 in this file, the node
    /// id is always the kind plus 13.
    /// </summary>
    public void BuiltInFunction86()
    {
        z9hZ node = new z9hZ(this, 99);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(86);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 87 builds an AtanNode (id 100) with exactly one X1rq argument. Its error handling
    /// matches the other built-ins.
    /// </summary>
    public void BuiltInFunction87()
    {
        zaiZ node = new zaiZ(this, 100);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(87);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 88 takes exactly two X1rq arguments separated by a kind-14 token. If the second
    /// argument is missing, JJConsumeToken(14) or X1rq throws while the Atan2Node (id 101) is still
    /// open, so the catch runs Xqrq.
    /// </summary>
    public void BuiltInFunction88()
    {
        zbiZ node = new zbiZ(this, 101);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(88);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(14);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 89 builds a CeilNode (id 102) from one argument.
    /// </summary>
    public void BuiltInFunction89()
    {
        zciZ node = new zciZ(this, 102);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(89);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 90 builds a CosNode (id 103) from one argument.
    /// </summary>
    public void BuiltInFunction90()
    {
        zdiZ node = new zdiZ(this, 103);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(90);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 91 builds an ExpNode (id 104) from one argument.
    /// </summary>
    public void BuiltInFunction91()
    {
        zeiZ node = new zeiZ(this, 104);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(91);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 84 builds an AbsNode (id 97), the lowest kind and id in this run. PrimaryExpression
    /// sends kinds 84 through 100 on to XOrq.
    /// </summary>
    public void BuiltInFunction84()
    {
        z7hZ node = new z7hZ(this, 97);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(84);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 92 builds a FloorNode (id 105) from one argument.
    /// </summary>
    public void BuiltInFunction92()
    {
        zfiZ node = new zfiZ(this, 105);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(92);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 93 builds a LogNode (id 106) from one argument.
    /// </summary>
    public void BuiltInFunction93()
    {
        zgiZ node = new zgiZ(this, 106);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(93);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 94 builds a MaxNode (id 107) with one or more arguments. After the first X1rq, each
    /// kind-14 token brings one more argument, with no upper limit.
    /// </summary>
    public void BuiltInFunction94()
    {
        zhiZ node = new zhiZ(this, 107);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(94);
                this.JJConsumeToken(15);
                this.X1rq();
                while (true)
                {
                    // The loop checks the next kind before each further argument. With three
                    // arguments it runs twice and exits on the third check, storing xdQQ in slot
                    // 44.
                    int kind = this.xjQQ == -1 ? this.XOwq() : this.xjQQ;
                    if (kind != 14)
                    {
                        this.xgQQ[44] = this.xdQQ;
                        break;
                    }

                    this.JJConsumeToken(14);
                    this.X1rq();
                }

                this.JJConsumeToken(16);
                // The node is closed with true, so every argument parsed inside its scope belongs
                // to it, whatever the count.
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 95 builds a MinNode (id 108) with the same one-or-more argument loop as kind 94. Its
    /// exit stores xdQQ in slot 45, the highest xgQQ slot this file writes, which fits the 46 slots
    /// ReInit resets.
    /// </summary>
    public void BuiltInFunction95()
    {
        ziiZ node = new ziiZ(this, 108);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(95);
                this.JJConsumeToken(15);
                this.X1rq();
                while (true)
                {
                    int kind = this.xjQQ == -1 ? this.XOwq() : this.xjQQ;
                    if (kind != 14)
                    {
                        this.xgQQ[45] = this.xdQQ;
                        break;
                    }

                    this.JJConsumeToken(14);
                    this.X1rq();
                }

                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 96 builds a PowNode (id 109) with exactly two arguments separated by kind 14. A third
    /// argument makes JJConsumeToken(16) fail.
    /// </summary>
    public void BuiltInFunction96()
    {
        zjiZ node = new zjiZ(this, 109);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(96);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(14);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 97 builds a RandomNode (id 110) and, like the unary built-ins, requires exactly one
    /// X1rq argument.
    /// </summary>
    public void BuiltInFunction97()
    {
        zkiZ node = new zkiZ(this, 110);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(97);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 98 builds a SinNode (id 111) from one argument.
    /// </summary>
    public void BuiltInFunction98()
    {
        zliZ node = new zliZ(this, 111);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(98);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 99 builds a SqrtNode (id 112) from one argument.
    /// </summary>
    public void BuiltInFunction99()
    {
        zmiZ node = new zmiZ(this, 112);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(99);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 100 builds a TanNode (id 113), the highest kind and id in the run that starts at 84.
    /// </summary>
    public void BuiltInFunction100()
    {
        zniZ node = new zniZ(this, 113);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(100);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Kind 26 builds a zqiZ node (id 40) with exactly two X1rq arguments separated by kind 14. Its
    /// node id is the kind plus 14, so it falls outside the plus-13 rule of the run from 84 to 100.
    /// </summary>
    public void BuiltInFunction26()
    {
        zqiZ node = new zqiZ(this, 40);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            try
            {
                ScriptToken token = this.JJConsumeToken(26);
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(14);
                this.X1rq();
                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    public void MultiplicativeExpression()
    {
        // The first operand is parsed before the loop. Kinds 106, 107 and 108 then build a
        // JJTMultiply (id 16), OZDivideNode (id 17) or JJTModulus (id 18). Each takes the two
        // operands just parsed, so a 106 b 107 c becomes a divide node over a multiply node and c.
        this.X2xq();
        while (true)
        {
            ScriptToken op;
            zriZ firstNode;
            bool firstNodeOpen;
            zChZ secondNode;
            bool secondNodeOpen;
            zpiZ thirdNode;
            bool thirdNodeOpen;
            int kind = this.xjQQ == -1 ? this.XOwq() : this.xjQQ;
            switch (kind)
            {
                case 106:
                case 107:
                case 108:

                    // The kind is read again to choose the operator. When xjQQ is set, this is the
                    // same value the outer switch saw.
                    switch (this.xjQQ == -1 ? this.XOwq() : this.xjQQ)
                    {
                        case 106:
                            op = this.JJConsumeToken(106);
                            this.X2xq();
                            // As in OrExpression, the node is opened after its right operand and
                            // closed with the count 2. The operator token supplies its fields.
                            firstNode = new zriZ(this, 16);
                            firstNodeOpen = true;
                            this.xUPQ.OpenNodeScope(firstNode);
                            try
                            {
                                this.xUPQ.CloseNodeScope((zljZ)firstNode, 2);
                                firstNodeOpen = false;
                                firstNode.xANQ = op.xoVQ;
                                firstNode.x1dQ = op.xpVQ;
                                firstNode.xBQ = op.xBQ;
                            }

                            finally
                            {
                                if (firstNodeOpen)
                                {
                                    this.xUPQ.CloseNodeScope((zljZ)firstNode, 2);
                                }
                            }

                            break;

                        case 107:
                            op = this.JJConsumeToken(107);
                            this.X2xq();
                            secondNode = new zChZ(this, 17);
                            secondNodeOpen = true;
                            this.xUPQ.OpenNodeScope(secondNode);
                            try
                            {
                                this.xUPQ.CloseNodeScope((zljZ)secondNode, 2);
                                secondNodeOpen = false;
                                secondNode.xANQ = op.xoVQ;
                                secondNode.x1dQ = op.xpVQ;
                                secondNode.xBQ = op.xBQ;
                            }

                            finally
                            {
                                if (secondNodeOpen)
                                {
                                    this.xUPQ.CloseNodeScope((zljZ)secondNode, 2);
                                }
                            }

                            break;

                        case 108:
                            op = this.JJConsumeToken(108);
                            this.X2xq();
                            thirdNode = new zpiZ(this, 18);
                            thirdNodeOpen = true;
                            this.xUPQ.OpenNodeScope(thirdNode);
                            try
                            {
                                this.xUPQ.CloseNodeScope((zljZ)thirdNode, 2);
                                thirdNodeOpen = false;
                                thirdNode.xANQ = op.xoVQ;
                                thirdNode.x1dQ = op.xpVQ;
                                thirdNode.xBQ = op.xBQ;
                            }

                            finally
                            {
                                if (thirdNodeOpen)
                                {
                                    this.xUPQ.CloseNodeScope((zljZ)thirdNode, 2);
                                }
                            }

                            break;

                        default:
                            // Slot 17 of xgQQ stores xdQQ before the parse exception with no
                            // message is thrown.
                            this.xgQQ[17] = this.xdQQ;
                            this.JJConsumeToken(-1);
                            throw new zqjZ();

                    }

                    break;

                default:
                    // Any kind other than the three operators stores slot 16 and returns, leaving
                    // the last node built as the result.
                    this.xgQQ[16] = this.xdQQ;
                    return;

            }
        }
    }

    /// <summary>
    /// Builds a JJTParseDate (id 60) from kind 32, one X1rq argument, and then up to two optional
    /// extra arguments. Each extra argument must be a single kind-134 token, the kind Literal
    /// treats as a string constant, not a general expression.
    /// </summary>
    public void BuiltInFunction32()
    {
        zwiZ node = new zwiZ(this, 60);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        ScriptToken token;
        // Both optional tokens start as null. The later null checks decide which node fields get
        // set.
        ScriptToken firstArgument = null, secondArgument = null;
        try
        {
            try
            {
                token = this.JJConsumeToken(32);
                this.JJConsumeToken(15);
                this.X1rq();
                int kind = this.xjQQ == -1 ? this.XOwq() : this.xjQQ;
                // With no kind-14 token after the first argument, slot 33 stores xdQQ. With one
                // extra argument but no second, slot 32 stores it instead.
                if (kind == 14)
                {
                    this.JJConsumeToken(14);
                    firstArgument = this.JJConsumeToken(134);
                    kind = this.xjQQ == -1 ? this.XOwq() : this.xjQQ;
                    if (kind == 14)
                    {
                        this.JJConsumeToken(14);
                        secondArgument = this.JJConsumeToken(134);
                    }

                    else
                    {
                        this.xgQQ[32] = this.xdQQ;
                    }
                }

                else
                {
                    this.xgQQ[33] = this.xdQQ;
                }

                this.JJConsumeToken(16);
                this.xUPQ.CloseNodeScope((zljZ)node, true);
                nodeOpen = false;
                if (firstArgument != null)
                {
                    // The first extra token's text is stored in str without its first and last
                    // character. For example, a 12-character token gives a 10-character value. str
                    // is not assigned when no extra argument was given.
                    node.str = firstArgument.xuVQ.Substring(1, firstArgument.xuVQ.Length - 1 - 1);

                    // zoneid is set only when both extra tokens are present, because the second
                    // can be read only after the first.
                    if (secondArgument != null)
                    {
                        node.zoneid = secondArgument.xuVQ.Substring(1, secondArgument.xuVQ.Length - 1 - 1);
                    }
                }

                // The copied fields come from the kind-32 token, not from either string argument.
                node.xANQ = token.xoVQ;
                node.x1dQ = token.xpVQ;
                node.xBQ = token.xBQ;
            }

            catch (System.Exception)
            {
                if (nodeOpen)
                {
                    this.xUPQ.Xqrq();
                    nodeOpen = false;
                }

                else
                {
                    this.xUPQ.Xwrq();
                }

                throw;
            }
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    public void PrimaryExpression()
    {
        // Chooses a parse by the next token kind. It consumes nothing itself except around an
        // expression introduced by kind 15.
        int kind = this.xjQQ == -1 ? this.XOwq() : this.xjQQ;
        switch (kind)
        {
            case 101:
            case 102:
            case 128:
            case 132:
            case 133:
            case 134:
                // These six kinds are exactly the ones Literal's switch accepts.
                this.Literal();
                break;

            case 131:
            case 135:
                // Kinds 131 and 135 match the two cases NameOrField handles.
                this.NameOrField();
                break;

            case 17:
                // Kind 17 is handed to Xfsq.
                this.Xfsq();
                break;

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
                // This list includes kind 32, kind 63 and kinds 84 to 100, which are the kinds the
                // ParseDate, IsSpaceRemained and BuiltInFunction methods in this file consume. All
                // of them are reached through XOrq.
                this.XOrq();
                break;

            case 15:
                // Token 15, a full X1rq expression and token 16 are consumed without a node of
                // their own, so the inner expression's node is what the caller receives.
                this.JJConsumeToken(15);
                this.X1rq();
                this.JJConsumeToken(16);
                break;

            default:
                // Slot 20 of xgQQ stores xdQQ before the parse exception with no message is
                // thrown.
                this.xgQQ[20] = this.xdQQ;
                this.JJConsumeToken(-1);
                throw new zqjZ();

        }
    }

    /// <summary>
    /// Builds a JJTVarasg (id 38) from kind 24, token 15, a kind-131 token and token 16. There is
    /// no catch block, so on failure only the finally closes the still-open node.
    /// </summary>
    public void BuiltInFunction24()
    {
        zyiZ node = new zyiZ(this, 38);
        bool nodeOpen = true;
        this.xUPQ.OpenNodeScope(node);
        try
        {
            ScriptToken token = this.JJConsumeToken(24);
            this.JJConsumeToken(15);
            // token is overwritten with the kind-131 token, so strVar and all three copied fields
            // come from that token rather than from the kind-24 one.
            token = this.JJConsumeToken(131);
            this.JJConsumeToken(16);
            this.xUPQ.CloseNodeScope((zljZ)node, true);
            nodeOpen = false;
            node.strVar = token.xuVQ;
            node.xANQ = token.xoVQ;
            node.x1dQ = token.xpVQ;
            node.xBQ = token.xBQ;
        }

        finally
        {
            if (nodeOpen)
            {
                this.xUPQ.CloseNodeScope((zljZ)node, true);
            }
        }
    }

    /// <summary>
    /// Resets the parser for a new stream. The first two steps must run in this order, because x7PQ
    /// is reinitialised with xmQQ only after xmQQ has been restarted on the stream with the
    /// arguments 1, 1.
    /// </summary>
    public virtual void ReInit(System.IO.Stream _stream)
    {
        this.xmQQ.ReInit(_stream, 1, 1);
        this.x7PQ.ReInit(this.xmQQ);
        // A new ScriptToken in x1cQ and xjQQ set to -1 drop any cached kind, so the next kind
        // check calls XOwq.
        this.x1cQ = new ScriptToken();
        this.xjQQ = -1;
        // xUPQ.Reset clears the node-scope stack, and xdQQ returns to 0.
        this.xUPQ.Reset();
        this.xdQQ = 0;

        // All 46 slots of xgQQ, indexes 0 to 45, go back to -1. Slot 45 is the highest one this
        // file writes.
        for (int i = 0; i < 46; i++)
        {
            this.xgQQ[i] = -1;
        }

        // Each x8PQ entry gets a new JJCalls object. The array itself and its length are kept.
        for (int i = 0; i < this.x8PQ.Length; i++)
        {
            this.x8PQ[i] = new ScriptParser.JJCalls();
        }
    }

    /// <summary>
    /// Replaces x7PQ with the given instance instead of reinitialising it, and leaves xmQQ
    /// untouched. The remaining resets are the same as in the stream overload.
    /// </summary>
    public virtual void ReInit(zvjZ _tokenManager)
    {
        this.x7PQ = _tokenManager;
        this.x1cQ = new ScriptToken();
        this.xjQQ = -1;
        this.xUPQ.Reset();
        this.xdQQ = 0;

        for (int i = 0; i < 46; i++)
        {
            this.xgQQ[i] = -1;
        }

        for (int i = 0; i < this.x8PQ.Length; i++)
        {
            this.x8PQ[i] = new ScriptParser.JJCalls();
        }
    }

    /// <summary>
    /// Works like the stream overload but restarts xmQQ on a TextReader. xmQQ still has to be
    /// reinitialised before x7PQ is given it.
    /// </summary>
    public virtual void ReInit(TextReader _reader)
    {
        this.xmQQ.ReInit(_reader, 1, 1);
        this.x7PQ.ReInit(this.xmQQ);
        this.x1cQ = new ScriptToken();
        this.xjQQ = -1;
        this.xUPQ.Reset();
        this.xdQQ = 0;

        for (int i = 0; i < 46; i++)
        {
            this.xgQQ[i] = -1;
        }

        for (int i = 0; i < this.x8PQ.Length; i++)
        {
            this.x8PQ[i] = new ScriptParser.JJCalls();
        }
    }
}
