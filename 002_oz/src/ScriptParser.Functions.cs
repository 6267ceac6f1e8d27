/*
 * Recursive-descent routines that parse script statements, a chain of comparison operators, and
 * built-in function calls, each building a tree node through the shared builder xUPQ. Most
 * function-call routines follow one shape: create a node, open its scope on xUPQ, consume the
 * keyword token and separator tokens while X1rq parses each argument expression, close the scope,
 * then copy xoVQ, xpVQ and xBQ from the keyword token onto the node. Where a catch block exists, a
 * failure calls Xqrq if the scope is still open or Xwrq if it was already closed, then rethrows.
 * Several routines check a context flag (xPPQ, xOPQ, xQPQ or xRPQ) after parsing and throw zqjZ
 * with a message when the call is not allowed there. Lookahead uses the cached kind xjQQ, or calls
 * XOwq when xjQQ is -1.
 */
using System;
using zqjZ = oz.framework.cp.OZParseException;
using z1iZ = JJTstricmp;
using z2iZ = StrLeftNode;
using z3iZ = JJTstrlength;
using z4iZ = JJTstrlen;
using z5hZ = code_model.LessOrEqualNode;
using z5iZ = StrLowerNode;
using z6hZ = code_model.LessThanNode;
using z6iZ = StrReplaceNode;
using z7iZ = StrRightNode;
using z9iZ = StrStrNode;
using zEiZ = JJTsetDate;
using zGiZ = JJTsetGlobal;
using zIhZ = code_model.GreaterOrEqualNode;
using zSiZ = JJTsetQueryString;
using zWiZ = JJTgetchar;
using zXiZ = JJTsetchar;
using zYiZ = JJTstrcmp;
using zZhZ = code_model.GreaterThanNode;
using zZiZ = JJTstrdouble;
using zajZ = StrTrimNode;
using zbjZ = StrUpperNode;
using zejZ = StatementNode;

    internal partial class ScriptParser
    {
    /// <summary>
    /// Parses XJrq, then any number of further XJrq operands, each preceded by token kind 118, 119,
    /// 120 or 121. Each operator builds one node: LessThanNode for 118, GreaterThanNode for 119,
    /// LessOrEqualNode for 120 and GreaterOrEqualNode for 121. Example: for XJrq 118 XJrq 121 XJrq
    /// the loop runs twice, closing a LessThanNode and then a GreaterOrEqualNode, and stops on the
    /// next kind outside 118–121.
    /// </summary>
    public void KeywordList()
    {
        // The first operand is parsed unconditionally, so input with no operator leaves only the
        // single XJrq result.
        XJrq();
        while (true) 
        {
            // xjQQ holds a cached token kind; -1 means none is cached, so XOwq is called to obtain
            // it.
            int alt10 = (xjQQ == -1 ? XOwq() : xjQQ);
            switch ( alt10 ) 
            {
            case 118:
            case 119:
            case 120:
            case 121:
                {
                // Peeks again to pick the operator; the outer cases have already narrowed the kind
                // to 118–121.
                int alt3 = (xjQQ == -1 ? XOwq() : xjQQ);
                switch ( alt3 ) 
                {
                case 118:
                    {
                    ScriptToken JJConsume27 = JJConsumeToken(118);
                    // The right operand is parsed before the node is created, so both operands
                    // already exist when the node's scope opens.
                    XJrq();

                    z6hZ jjtn028 = new z6hZ(this, 10);
                    bool jjtc028 = true;
                    xUPQ.OpenNodeScope(jjtn028);
                    try {
                        // Closes at once with 2, matching the two XJrq results on either side of
                        // the operator rather than anything parsed inside the scope. Clearing the
                        // flag next stops the finally block from closing the node a second time.
                        xUPQ.CloseNodeScope(jjtn028, 2);
                        jjtc028 = false;
                        // Action

                        jjtn028.xANQ = JJConsume27.xoVQ;
                        // The node's values come from the operator token, not from either operand.
                        jjtn028.x1dQ = JJConsume27.xpVQ;
                        jjtn028.xBQ = JJConsume27.xBQ;

                    } finally {
                        // The flag can only still be true here if CloseNodeScope itself threw.
                        // There is no catch block in this loop, so neither Xqrq nor Xwrq runs on
                        // that path.
                        if (jjtc028) {
                            xUPQ.CloseNodeScope(jjtn028, 2);
                        }
                    }
                    }
                    break;
                case 119:
                    {
                    ScriptToken JJConsume28 = JJConsumeToken(119);
                    XJrq();

                    // Same steps as the 118 case, using GreaterThanNode with id 11.
                    zZhZ jjtn029 = new zZhZ(this, 11);
                    bool jjtc029 = true;
                    xUPQ.OpenNodeScope(jjtn029);
                    try {
                        xUPQ.CloseNodeScope(jjtn029, 2);
                        jjtc029 = false;
                        // Action

                        jjtn029.xANQ = JJConsume28.xoVQ;
                        jjtn029.x1dQ = JJConsume28.xpVQ;
                        jjtn029.xBQ = JJConsume28.xBQ;

                    } finally {
                        if (jjtc029) {
                            xUPQ.CloseNodeScope(jjtn029, 2);
                        }
                    }
                    }
                    break;
                case 120:
                    {
                    ScriptToken JJConsume29 = JJConsumeToken(120);
                    XJrq();

                    // Same steps, using LessOrEqualNode with id 12.
                    z5hZ jjtn030 = new z5hZ(this, 12);
                    bool jjtc030 = true;
                    xUPQ.OpenNodeScope(jjtn030);
                    try {
                        xUPQ.CloseNodeScope(jjtn030, 2);
                        jjtc030 = false;
                        // Action

                        jjtn030.xANQ = JJConsume29.xoVQ;
                        jjtn030.x1dQ = JJConsume29.xpVQ;
                        jjtn030.xBQ = JJConsume29.xBQ;

                    } finally {
                        if (jjtc030) {
                            xUPQ.CloseNodeScope(jjtn030, 2);
                        }
                    }
                    }
                    break;
                case 121:
                    {
                    ScriptToken JJConsume30 = JJConsumeToken(121);
                    XJrq();

                    // Same steps, using GreaterOrEqualNode with id 13.
                    zIhZ jjtn031 = new zIhZ(this, 13);
                    bool jjtc031 = true;
                    xUPQ.OpenNodeScope(jjtn031);
                    try {
                        xUPQ.CloseNodeScope(jjtn031, 2);
                        jjtc031 = false;
                        // Action

                        jjtn031.xANQ = JJConsume30.xoVQ;
                        jjtn031.x1dQ = JJConsume30.xpVQ;
                        jjtn031.xBQ = JJConsume30.xBQ;

                    } finally {
                        if (jjtc031) {
                            xUPQ.CloseNodeScope(jjtn031, 2);
                        }
                    }
                    }
                    break;
                default :
                    // Records xdQQ in slot 13 of xgQQ, calls JJConsumeToken(-1), then throws zqjZ
                    // with no message.
                    xgQQ[13] = xdQQ;
                    JJConsumeToken(-1);
                    throw new zqjZ();
                }
                }
                break;
            default :
                // Any other kind ends the chain. Slot 12 of xgQQ gets xdQQ, and the token is left
                // unconsumed for the caller.
                xgQQ[12] = xdQQ;
                return;
            }
        }
    }
    /// <summary>
    /// Parses keyword 51, then 15, a kind-134 token, 14, one X1rq expression and 16, into a zAiZ
    /// node with id 42. Only the keyword token's values are stored on the node.
    /// </summary>
    public void SetAttrArea()
    {
        zAiZ jjtn051 = new zAiZ(this, 42);
        bool jjtc051 = true;
        xUPQ.OpenNodeScope(jjtn051);
        try {
            ScriptToken tok_act = JJConsumeToken(51);
            JJConsumeToken(15);
            JJConsumeToken(134);
            JJConsumeToken(14);
            // Because the scope is opened before the argument is parsed, X1rq's work falls inside
            // this node's scope.
            X1rq();
            JJConsumeToken(16);
            // The node is closed before the context check. If the check then throws, the catch
            // block takes the Xwrq branch.
            xUPQ.CloseNodeScope(jjtn051, true);
            jjtc051 = false;
        // Action 
        if (!xPPQ) {
            // xPPQ must be true. The check runs only after the whole argument list has parsed, so
            // a syntax error inside the arguments is reported before this context error.
            throw new zqjZ("setattr() can be called only in Shape components(Labels, Bands...).", tok_act);
        }
        // Runs only after the scope is closed and the check has passed, so a failed parse never
        // copies these values.
        jjtn051.xANQ = tok_act.xoVQ;
        jjtn051.x1dQ = tok_act.xpVQ;
        jjtn051.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            // A true flag means the failure came before the scope closed. In that case Xqrq is
            // called and the flag cleared, so finally does not close the node; otherwise Xwrq is
            // called.
            if (jjtc051) {
                xUPQ.Xqrq();
                jjtc051 = false;
            } else {
                xUPQ.Xwrq();
            }
            // Rethrows the original exception after the builder has been notified.
            throw;
        } finally {
            if (jjtc051) {
                xUPQ.CloseNodeScope(jjtn051, true);
            }
        }
    }
  /// <summary>
  /// Parses keyword 53, 15, two kind-134 tokens each followed by 14, one X1rq expression and 16,
  /// into a zCiZ node with id 45. The node keeps the text of both kind-134 tokens.
  /// </summary>
  public void QuotedPairCallArea()
  {
      zCiZ jjtn053 = new zCiZ(this, 45);
      bool jjtc053 = true;
      xUPQ.OpenNodeScope(jjtn053);
      ScriptToken JJConsume45;
      ScriptToken JJConsume46 = null;
      ScriptToken JJConsume47 = null;
      try {
          JJConsume45 = JJConsumeToken(53);
          JJConsumeToken(15);
          JJConsume46 = JJConsumeToken(134);
          JJConsumeToken(14);
          JJConsume47 = JJConsumeToken(134);
          JJConsumeToken(14);
          X1rq();
          JJConsumeToken(16);
          xUPQ.CloseNodeScope(jjtn053, true);
          jjtc053 = false;
      // Action 
      jjtn053.xNOQ = JJConsume46.xuVQ.Substring(1,JJConsume46.xuVQ.Length-1-1);
      // The second kind-134 token's text is trimmed the same way and goes into xMOQ.
      jjtn053.xMOQ = JJConsume47.xuVQ.Substring(1,JJConsume47.xuVQ.Length-1-1);
      jjtn053.xANQ = JJConsume45.xoVQ;
      jjtn053.x1dQ = JJConsume45.xpVQ;
      jjtn053.xBQ = JJConsume45.xBQ;
      } catch (System.Exception) {
          if (jjtc053) {
              xUPQ.Xqrq();
              jjtc053 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc053) {
              xUPQ.CloseNodeScope(jjtn053, true);
          }
      }
  }

    /// <summary>
    /// Parses keyword 52, 15, an X1rq expression, 14, a kind-134 token, 14, a second X1rq
    /// expression and 16, into a zDiZ node with id 44. Unlike SetAttrArea, the first argument here
    /// is an expression and the kind-134 token sits between the two expressions.
    /// </summary>
    public void SetCompAttrArea()
    {
        zDiZ jjtn052 = new zDiZ(this, 44);
        bool jjtc052 = true;
        xUPQ.OpenNodeScope(jjtn052);
        try {
        ScriptToken tok_act = JJConsumeToken(52);
        JJConsumeToken(15);
        X1rq();
        JJConsumeToken(14);
        JJConsumeToken(134);
        JJConsumeToken(14);
        X1rq();
        JJConsumeToken(16);
        xUPQ.CloseNodeScope(jjtn052, true);
        jjtc052 = false;
        // Action
        if (!xPPQ) {
            // Same xPPQ restriction as SetAttrArea, with this call's own message.
            throw new zqjZ("setcompattr() can be called only in Shape components(Labels, Bands...).", tok_act);
        }
        jjtn052.xANQ = tok_act.xoVQ;
        jjtn052.x1dQ = tok_act.xpVQ;
        jjtn052.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            if (jjtc052) {
                xUPQ.Xqrq();
                jjtc052 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc052) {
                xUPQ.CloseNodeScope(jjtn052, true);
            }
        }
    }

    /// <summary>
    /// Parses keyword 31, 15, an X1rq expression, 14, a kind-134 token, 14, another X1rq expression
    /// and 16, into a zEiZ node with id 58. The node's field is then derived from the kind-134
    /// token through DateAttr.
    /// </summary>
    public void GetDateArea()
    {
        zEiZ jjtn058 = new zEiZ(this, 58);
        bool jjtc058 = true;
        xUPQ.OpenNodeScope(jjtn058);
        ScriptToken JJConsume48;
        ScriptToken JJConsume53 = null;
        try {
            JJConsume48 = JJConsumeToken(31);
            JJConsumeToken(15);
            X1rq();
            JJConsumeToken(14);
            JJConsume53 = JJConsumeToken(134);
            JJConsumeToken(14);
            X1rq();
            JJConsumeToken(16);
            xUPQ.CloseNodeScope(jjtn058, true);
            jjtc058 = false;
        // Action 
        JJConsume53.xuVQ = JJConsume53.xuVQ.Substring(1,JJConsume53.xuVQ.Length-1-1);
        // DateAttr receives the fixed strings "getDate" and "2th" together with the trimmed token,
        // and its result is stored in the node's field.
        jjtn058.field  = DateAttr("getDate","2th", JJConsume53);
        jjtn058.xANQ = JJConsume48.xoVQ;
        jjtn058.x1dQ = JJConsume48.xpVQ;
        jjtn058.xBQ = JJConsume48.xBQ;
        } catch (System.Exception) {
            if (jjtc058) {
                xUPQ.Xqrq();
                jjtc058 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc058) {
                xUPQ.CloseNodeScope(jjtn058, true);
            }
        }
    }

    /// <summary>
    /// Parses keyword 61 with one X1rq argument between 15 and 16, into a zFiZ node with id 52.
    /// </summary>
    public void SetFieldDataArea()
    {
        zFiZ jjtn061 = new zFiZ(this, 52);
        bool jjtc061 = true;
        xUPQ.OpenNodeScope(jjtn061);
        try {
        ScriptToken tok_act = JJConsumeToken(61);
        JJConsumeToken(15);
        X1rq();
        JJConsumeToken(16);
        xUPQ.CloseNodeScope(jjtn061, true);
        jjtc061 = false;
        // Action
        if (!xOPQ) {
            // Allowed only when xOPQ is set. When this throws, the x1PQ increment below is
            // skipped.
            throw new zqjZ("setFieldData() can be called only in CALCULATED FIELD in DBTree.", tok_act);
        }
        // Each accepted call adds 1 to the shared counter x1PQ, so two such calls in one parse
        // raise it by 2.
        x1PQ++;
        jjtn061.xANQ = tok_act.xoVQ;
        jjtn061.x1dQ = tok_act.xpVQ;
        jjtn061.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            if (jjtc061) {
                xUPQ.Xqrq();
                jjtc061 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc061) {
                xUPQ.CloseNodeScope(jjtn061, true);
            }
        }
    }

    /// <summary>
    /// Parses keyword 55 with two X1rq arguments separated by 14, into a zGiZ node with id 46. No
    /// context flag is checked here.
    /// </summary>
    public void Call55Area()
    {
        zGiZ jjtn062 = new zGiZ(this, 46);
        bool jjtc062 = true;
        xUPQ.OpenNodeScope(jjtn062);
        try {
        ScriptToken tok_act = JJConsumeToken(55);
        JJConsumeToken(15);
        X1rq();
        JJConsumeToken(14);
        X1rq();
        JJConsumeToken(16);
        xUPQ.CloseNodeScope(jjtn062, true);
        jjtc062 = false;
        jjtn062.xANQ = tok_act.xoVQ;
        jjtn062.x1dQ = tok_act.xpVQ;
        jjtn062.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            if (jjtc062) {
                xUPQ.Xqrq();
                jjtc062 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc062) {
                xUPQ.CloseNodeScope(jjtn062, true);
            }
        }
    }

    /// <summary>
    /// Parses keyword 60 with two X1rq arguments, into a zJiZ node with id 51, under the same xPPQ
    /// restriction as the other link setters.
    /// </summary>
    public void SetLinkOptionArea()
    {
        zJiZ jjtn057 = new zJiZ(this, 51);
        bool jjtc057 = true;
        xUPQ.OpenNodeScope(jjtn057);
        try {
        ScriptToken tok_act = JJConsumeToken(60);
        JJConsumeToken(15);
        X1rq();
        JJConsumeToken(14);
        X1rq();
        JJConsumeToken(16);
        xUPQ.CloseNodeScope(jjtn057, true);
        jjtc057 = false;
        // Action
        if (!xPPQ) {
            throw new zqjZ("setlinkoption() can be called only in Shape components(Labels, Bands...).", tok_act);
        }
        jjtn057.xANQ = tok_act.xoVQ;
        jjtn057.x1dQ = tok_act.xpVQ;
        jjtn057.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            if (jjtc057) {
                xUPQ.Xqrq();
                jjtc057 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc057) {
                xUPQ.CloseNodeScope(jjtn057, true);
            }
        }
    }

    /// <summary>
    /// Parses keyword 59 with two X1rq arguments, into a zKiZ node with id 50.
    /// </summary>
    public void SetLinkParamArea()
    {
        zKiZ jjtn056 = new zKiZ(this, 50);
        bool jjtc056 = true;
        xUPQ.OpenNodeScope(jjtn056);
        try {
        ScriptToken tok_act = JJConsumeToken(59);
        JJConsumeToken(15);
        X1rq();
        JJConsumeToken(14);
        X1rq();
        JJConsumeToken(16);
        xUPQ.CloseNodeScope(jjtn056, true);
        jjtc056 = false;
        // Action
        if (!xPPQ) {
            throw new zqjZ("setlinkparam() can be called only in Shape components(Labels, Bands...).", tok_act);
        }
        jjtn056.xANQ = tok_act.xoVQ;
        jjtn056.x1dQ = tok_act.xpVQ;
        jjtn056.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            if (jjtc056) {
                xUPQ.Xqrq();
                jjtc056 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc056) {
                xUPQ.CloseNodeScope(jjtn056, true);
            }
        }
    }

    /// <summary>
    /// Takes three X1rq arguments, separated by two 14 tokens, where the other link setters in this
    /// file take two. It parses keyword 56 into a zNiZ node with id 47.
    /// </summary>
    public void SetLinkServerArea()
    {
        zNiZ jjtn055 = new zNiZ(this, 47);
        bool jjtc055 = true;
        xUPQ.OpenNodeScope(jjtn055);
        try {
        ScriptToken tok_act = JJConsumeToken(56);
        JJConsumeToken(15);
        X1rq();
        JJConsumeToken(14);
        X1rq();
        JJConsumeToken(14);
        X1rq();
        JJConsumeToken(16);
        xUPQ.CloseNodeScope(jjtn055, true);
        jjtc055 = false;
        // Action
        if (!xPPQ) {
            throw new zqjZ("setlinkserver() can be called only in Shape components(Labels, Bands...).", tok_act);
        }
        jjtn055.xANQ = tok_act.xoVQ;
        jjtn055.x1dQ = tok_act.xpVQ;
        jjtn055.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            if (jjtc055) {
                xUPQ.Xqrq();
                jjtc055 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc055) {
                xUPQ.CloseNodeScope(jjtn055, true);
            }
        }
    }

    /// <summary>
    /// Parses keyword 58 with two X1rq arguments, into a zOiZ node with id 49.
    /// </summary>
    public void SetLinkServletArea()
    {
        zOiZ jjtn059 = new zOiZ(this, 49);
        bool jjtc059 = true;
        xUPQ.OpenNodeScope(jjtn059);
        try {
            ScriptToken tok_act = JJConsumeToken(58);
            JJConsumeToken(15);
            X1rq();
            JJConsumeToken(14);
            X1rq();
            JJConsumeToken(16);
            xUPQ.CloseNodeScope(jjtn059, true);
            jjtc059 = false;
        // Action
        if (!xPPQ) {
            throw new zqjZ("setLinkServlet() can be called only in Shape components(Labels, Bands...).", tok_act);
        }
        jjtn059.xANQ = tok_act.xoVQ;
        jjtn059.x1dQ = tok_act.xpVQ;
        jjtn059.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            if (jjtc059) {
                xUPQ.Xqrq();
                jjtc059 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc059) {
                xUPQ.CloseNodeScope(jjtn059, true);
            }
        }
    }

    /// <summary>
    /// Parses keyword 57 with two X1rq arguments, into a SetLinkUrlNode with id 48.
    /// </summary>
    public void SetLinkUrlArea()
    {
        SetLinkUrlNode jjtn060 = new SetLinkUrlNode(this, 48);
        bool jjtc060 = true;
        xUPQ.OpenNodeScope(jjtn060);
        try {
            ScriptToken tok_act = JJConsumeToken(57);
            JJConsumeToken(15);
            X1rq();
            JJConsumeToken(14);
            X1rq();
            JJConsumeToken(16);
            xUPQ.CloseNodeScope(jjtn060, true);
            jjtc060 = false;
        // Action
        if (!xPPQ) {
            throw new zqjZ("setLinkURL() can be called only in Shape components(Labels, Bands...).", tok_act);
        }
        jjtn060.xANQ = tok_act.xoVQ;
        jjtn060.x1dQ = tok_act.xpVQ;
        jjtn060.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            if (jjtc060) {
                xUPQ.Xqrq();
                jjtc060 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc060) {
                xUPQ.CloseNodeScope(jjtn060, true);
            }
        }
    }

    /// <summary>
    /// Parses keyword 50 followed directly by 15 and 16, with no arguments, into a zRiZ node with
    /// id 41. No context flag is checked.
    /// </summary>
    public void ClearAllStackArea()
    {
        zRiZ jjtn049 = new zRiZ(this, 41);
        bool jjtc049 = true;
        xUPQ.OpenNodeScope(jjtn049);
        try {
        ScriptToken tok_act = JJConsumeToken(50);
        JJConsumeToken(15);
        JJConsumeToken(16);
        xUPQ.CloseNodeScope(jjtn049, true);
        jjtc049 = false;
        jjtn049.xANQ = tok_act.xoVQ;
        jjtn049.x1dQ = tok_act.xpVQ;
        jjtn049.xBQ = tok_act.xBQ;
        } finally {
            // With no catch block, a failure in JJConsumeToken calls neither Xqrq nor Xwrq. The
            // scope is still closed here because the flag was never cleared.
            if (jjtc049) {
                xUPQ.CloseNodeScope(jjtn049, true);
            }
        }
    }

    /// <summary>
    /// Parses keyword 62 with one X1rq argument, into a zSiZ node with id 53.
    /// </summary>
    public void SetQueryStringArea()
    {
        zSiZ jjtn063 = new zSiZ(this, 53);
        bool jjtc063 = true;
        xUPQ.OpenNodeScope(jjtn063);
        try {
        ScriptToken tok_act = JJConsumeToken(62);
        JJConsumeToken(15);
        X1rq();
        JJConsumeToken(16);
        xUPQ.CloseNodeScope(jjtn063, true);
        jjtc063 = false;
        // Action
        if (!xRPQ) {
            // Allowed only when xRPQ is set. When this throws, x2PQ is not incremented.
            throw new zqjZ("setQueryString() can be called only in server side query script.", tok_act);
        }
        // x2PQ counts accepted calls of this kind, the way x1PQ does for SetFieldDataArea.
        x2PQ++;
        jjtn063.xANQ = tok_act.xoVQ;
        jjtn063.x1dQ = tok_act.xpVQ;
        jjtn063.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            if (jjtc063) {
                xUPQ.Xqrq();
                jjtc063 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc063) {
                xUPQ.CloseNodeScope(jjtn063, true);
            }
        }
    }

    /// <summary>
    /// Parses keyword 64, 15, a kind-134 token, 14, one X1rq expression and 16, into a zTiZ node
    /// with id 43.
    /// </summary>
    public void SetPropArea()
    {
        zTiZ jjtn054 = new zTiZ(this, 43);
        bool jjtc054 = true;
        xUPQ.OpenNodeScope(jjtn054);
        try {
        ScriptToken tok_act = JJConsumeToken(64);
        JJConsumeToken(15);
        ScriptToken tok_name = JJConsumeToken(134);
        JJConsumeToken(14);
        X1rq();
        JJConsumeToken(16);
        xUPQ.CloseNodeScope(jjtn054, true);
        jjtc054 = false;
        // Action
        if (!xQPQ) {
            // Allowed only when xQPQ is set.
            throw new zqjZ("setprop() can be called only in REPORT_SCRIPT.", tok_act);
        }
        // Stores the kind-134 text without its first and last character in xghQ. This happens
        // after the xQPQ check, so it is skipped when the check throws.
        jjtn054.xghQ = tok_name.xuVQ.Substring(1,tok_name.xuVQ.Length-1-1);
        jjtn054.xANQ = tok_act.xoVQ;
        jjtn054.x1dQ = tok_act.xpVQ;
        jjtn054.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            if (jjtc054) {
                xUPQ.Xqrq();
                jjtc054 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc054) {
                xUPQ.CloseNodeScope(jjtn054, true);
            }
        }
    }
  /// <summary>
  /// Chooses a statement form from the next token kind. A lone 13 is consumed as an empty
  /// statement. Otherwise the JJ2_11(2) lookahead decides on LabeledStatement before the kind is
  /// switched on a second time.
  /// </summary>
  public void StatementArea()
  {
      int alt24 = (xjQQ == -1 ? XOwq() : xjQQ);
      switch ( alt24 ) 
      {
      case 13:
          {
          JJConsumeToken(13);
          break;
          }
      default :
          // Records xdQQ in slot 24 of xgQQ when the empty-statement case is not taken.
          xgQQ[24] = xdQQ;
          // The lookahead runs before the kind switch, so a form it accepts takes priority over
          // every case below.
          if (JJ2_11(2)) 
          {
              LabeledStatement();
          }
          else 
          {
              int alt21 = (xjQQ == -1 ? XOwq() : xjQQ);
              switch ( alt21 ) 
              {
              case 19:
                  {
                  // Kind 19 goes to XMrq.
                  XMrq();
                  break;
                  }
              // These kinds start an expression statement. They include 31 and 67–83, the leading
              // kinds consumed by GetDateArea and the Call..Area methods in this file. A kind
              // listed in no case falls to the default and throws.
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
              case 128:
              case 131:
              case 132:
              case 133:
              case 134:
              case 135:
              case 137:
              case 138:
              case 139:
              case 140:
              case 151:
                  {
                  ExpressionStatementArea();
                  break;
                  }
              case 22:
                  {
                  // Kind 22 goes to IfStatement and kind 23 to X4xq. Neither path consumes a
                  // trailing 13 here.
                  IfStatement();
                  break;
                  }
              case 23:
                  {
                  X4xq();
                  break;
                  }
              // These kinds go to XZxq and must be followed by token 13. The list includes 50–53,
              // 55–62 and 64, the leading kinds consumed by ClearAllStackArea and the setter
              // methods in this file.
              case 24:
              case 25:
              case 26:
              case 50:
              case 51:
              case 52:
              case 53:
              case 55:
              case 56:
              case 57:
              case 58:
              case 59:
              case 60:
              case 61:
              case 62:
              case 64:
              case 141:
              case 142:
              case 143:
              case 144:
              case 145:
              case 146:
              case 147:
              case 148:
              case 149:
              case 150:
                  {
                  XZxq();
                  JJConsumeToken(13);
                  break;
                  }
              default :
                  // No alternative matched. Slot 25 of xgQQ gets xdQQ, JJConsumeToken(-1) is
                  // called and zqjZ is thrown.
                  xgQQ[25] = xdQQ;
                  JJConsumeToken(-1);
                  throw new zqjZ();
              }
          }
      break;
      }
  }
  /// <summary>
  /// Wraps XLrq and the trailing token 13 in a zejZ node with id 35. The scope is closed only in
  /// the finally block, after 13 is consumed, and no token values are copied onto this node.
  /// </summary>
  public void ExpressionStatementArea()
  {
      zejZ jjtn065 = new zejZ(this, 35);
      bool jjtc065 = true;
      xUPQ.OpenNodeScope(jjtn065);
      try {
      XLrq();
      JJConsumeToken(13);
      } catch (System.Exception) {
          // The scope is never closed inside the try, so on failure the flag is still true. Xqrq
          // is then called and the flag cleared, which keeps finally from closing the failed node.
          if (jjtc065) {
              xUPQ.Xqrq();
              jjtc065 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc065) {
              xUPQ.CloseNodeScope(jjtn065, true);
          }
      }
  }

    /// <summary>
    /// Parses keyword 67 with two X1rq arguments, into a zWiZ node with id 80. In every Call..Area
    /// method the node id is the keyword kind plus 13; for example, 67 gives 80 and 83 gives 96.
    /// </summary>
    public void Call67Area()
    {
        zWiZ jjtn081 = new zWiZ(this, 80);
        bool jjtc081 = true;
        xUPQ.OpenNodeScope(jjtn081);
        try {
            ScriptToken tok_act = JJConsumeToken(67);
            JJConsumeToken(15);
            X1rq();
            JJConsumeToken(14);
            X1rq();
            JJConsumeToken(16);
            xUPQ.CloseNodeScope(jjtn081, true);
            jjtc081 = false;
        // Copied only after a successful close, so a failure while parsing the arguments leaves
        // these values unset.
        jjtn081.xANQ = tok_act.xoVQ;
        jjtn081.x1dQ = tok_act.xpVQ;
        jjtn081.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            if (jjtc081) {
                xUPQ.Xqrq();
                jjtc081 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc081) {
                xUPQ.CloseNodeScope(jjtn081, true);
            }
        }
    }
  /// <summary>
  /// Parses keyword 68 with three X1rq arguments separated by two 14 tokens, into a zXiZ node with
  /// id 81.
  /// </summary>
  public void Call68Area()
  {
      zXiZ jjtn082 = new zXiZ(this, 81);
      bool jjtc082 = true;
      xUPQ.OpenNodeScope(jjtn082);
      try {
      ScriptToken tok_act = JJConsumeToken(68);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      xUPQ.CloseNodeScope(jjtn082, true);
      jjtc082 = false;
      jjtn082.xANQ = tok_act.xoVQ;
      jjtn082.x1dQ = tok_act.xpVQ;
      jjtn082.xBQ = tok_act.xBQ;
      } catch (System.Exception) {
          if (jjtc082) {
              xUPQ.Xqrq();
              jjtc082 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc082) {
              xUPQ.CloseNodeScope(jjtn082, true);
          }
      }
  }
  /// <summary>
  /// Parses keyword 69 with two X1rq arguments, into a zYiZ node with id 82.
  /// </summary>
  public void Call69Area()
  {
      zYiZ jjtn083 = new zYiZ(this, 82);
      bool jjtc083 = true;
      xUPQ.OpenNodeScope(jjtn083);
      try {
      ScriptToken tok_act = JJConsumeToken(69);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      xUPQ.CloseNodeScope(jjtn083, true);
      jjtc083 = false;
      jjtn083.xANQ = tok_act.xoVQ;
      jjtn083.x1dQ = tok_act.xpVQ;
      jjtn083.xBQ = tok_act.xBQ;
      } catch (System.Exception) {
          if (jjtc083) {
              xUPQ.Xqrq();
              jjtc083 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc083) {
              xUPQ.CloseNodeScope(jjtn083, true);
          }
      }
  }

    /// <summary>
    /// Parses keyword 83 with two X1rq arguments, into a zZiZ node with id 96.
    /// </summary>
    public void Call83Area()
    {
        zZiZ jjtn096 = new zZiZ(this, 96);
        bool jjtc096 = true;
        xUPQ.OpenNodeScope(jjtn096);
        try {
            ScriptToken tok_act = JJConsumeToken(83);
            JJConsumeToken(15);
            X1rq();
            JJConsumeToken(14);
            X1rq();
            JJConsumeToken(16);
            xUPQ.CloseNodeScope(jjtn096, true);
            jjtc096 = false;
        jjtn096.xANQ = tok_act.xoVQ;
        jjtn096.x1dQ = tok_act.xpVQ;
        jjtn096.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            if (jjtc096) {
                xUPQ.Xqrq();
                jjtc096 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc096) {
                xUPQ.CloseNodeScope(jjtn096, true);
            }
        }
    }

    /// <summary>
    /// Parses keyword 70 with two X1rq arguments, into a z1iZ node with id 83.
    /// </summary>
    public void Call70Area()
    {
        z1iZ jjtn097 = new z1iZ(this, 83);
        bool jjtc097 = true;
        xUPQ.OpenNodeScope(jjtn097);
        try {
            ScriptToken tok_act = JJConsumeToken(70);
            JJConsumeToken(15);
            X1rq();
            JJConsumeToken(14);
            X1rq();
            JJConsumeToken(16);
            xUPQ.CloseNodeScope(jjtn097, true);
            jjtc097 = false;
        jjtn097.xANQ = tok_act.xoVQ;
        jjtn097.x1dQ = tok_act.xpVQ;
        jjtn097.xBQ = tok_act.xBQ;
        } catch (System.Exception) {
            if (jjtc097) {
                xUPQ.Xqrq();
                jjtc097 = false;
            } else {
                xUPQ.Xwrq();
            }
            throw;
        } finally {
            if (jjtc097) {
                xUPQ.CloseNodeScope(jjtn097, true);
            }
        }
    }
  /// <summary>
  /// Parses keyword 80 with two X1rq arguments, into a z2iZ node with id 93.
  /// </summary>
  public void Call80Area()
  {
      z2iZ jjtn093 = new z2iZ(this, 93);
      bool jjtc093 = true;
      xUPQ.OpenNodeScope(jjtn093);
      try {
      ScriptToken tok_act = JJConsumeToken(80);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      xUPQ.CloseNodeScope(jjtn093, true);
      jjtc093 = false;
      jjtn093.xANQ = tok_act.xoVQ;
      jjtn093.x1dQ = tok_act.xpVQ;
      jjtn093.xBQ = tok_act.xBQ;
      } catch (System.Exception) {
          if (jjtc093) {
              xUPQ.Xqrq();
              jjtc093 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc093) {
              xUPQ.CloseNodeScope(jjtn093, true);
          }
      }
  }
  /// <summary>
  /// Parses keyword 72 with a single X1rq argument between 15 and 16, into a z3iZ node with id 85.
  /// </summary>
  public void Call72Area()
  {
      z3iZ jjtn094 = new z3iZ(this, 85);
      bool jjtc094 = true;
      xUPQ.OpenNodeScope(jjtn094);
      try {
      ScriptToken tok_act = JJConsumeToken(72);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(16);
      xUPQ.CloseNodeScope(jjtn094, true);
      jjtc094 = false;
      jjtn094.xANQ = tok_act.xoVQ;
      jjtn094.x1dQ = tok_act.xpVQ;
      jjtn094.xBQ = tok_act.xBQ;
      } catch (System.Exception) {
          if (jjtc094) {
              xUPQ.Xqrq();
              jjtc094 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc094) {
              xUPQ.CloseNodeScope(jjtn094, true);
          }
      }
  }
  /// <summary>
  /// Parses keyword 73 with a single X1rq argument, into a z4iZ node with id 86.
  /// </summary>
  public void Call73Area()
  {
      z4iZ jjtn095 = new z4iZ(this, 86);
      bool jjtc095 = true;
      xUPQ.OpenNodeScope(jjtn095);
      try {
      ScriptToken tok_act = JJConsumeToken(73);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(16);
      xUPQ.CloseNodeScope(jjtn095, true);
      jjtc095 = false;
      jjtn095.xANQ = tok_act.xoVQ;
      jjtn095.x1dQ = tok_act.xpVQ;
      jjtn095.xBQ = tok_act.xBQ;
      } catch (System.Exception) {
          if (jjtc095) {
              xUPQ.Xqrq();
              jjtc095 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc095) {
              xUPQ.CloseNodeScope(jjtn095, true);
          }
      }
  }
  /// <summary>
  /// Parses keyword 78 with a single X1rq argument, into a z5iZ node with id 91.
  /// </summary>
  public void Call78Area()
  {
      z5iZ jjtn091 = new z5iZ(this, 91);
      bool jjtc091 = true;
      xUPQ.OpenNodeScope(jjtn091);
      try {
      ScriptToken tok_act = JJConsumeToken(78);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(16);
      xUPQ.CloseNodeScope(jjtn091, true);
      jjtc091 = false;
      jjtn091.xANQ = tok_act.xoVQ;
      jjtn091.x1dQ = tok_act.xpVQ;
      jjtn091.xBQ = tok_act.xBQ;
      } catch (System.Exception) {
          if (jjtc091) {
              xUPQ.Xqrq();
              jjtc091 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc091) {
              xUPQ.CloseNodeScope(jjtn091, true);
          }
      }
  }
  /// <summary>
  /// Parses keyword 77 with three X1rq arguments separated by two 14 tokens, into a z6iZ node with
  /// id 90.
  /// </summary>
  public void Call77Area()
  {
      z6iZ jjtn090 = new z6iZ(this, 90);
      bool jjtc090 = true;
      xUPQ.OpenNodeScope(jjtn090);
      try {
      ScriptToken tok_act = JJConsumeToken(77);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      xUPQ.CloseNodeScope(jjtn090, true);
      jjtc090 = false;
      jjtn090.xANQ = tok_act.xoVQ;
      jjtn090.x1dQ = tok_act.xpVQ;
      jjtn090.xBQ = tok_act.xBQ;
      } catch (System.Exception) {
          if (jjtc090) {
              xUPQ.Xqrq();
              jjtc090 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc090) {
              xUPQ.CloseNodeScope(jjtn090, true);
          }
      }
  }
  /// <summary>
  /// Parses keyword 81 with two X1rq arguments, into a z7iZ node with id 94.
  /// </summary>
  public void Call81Area()
  {
      z7iZ jjtn092 = new z7iZ(this, 94);
      bool jjtc092 = true;
      xUPQ.OpenNodeScope(jjtn092);
      try {
      ScriptToken tok_act = JJConsumeToken(81);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      xUPQ.CloseNodeScope(jjtn092, true);
      jjtc092 = false;
      jjtn092.xANQ = tok_act.xoVQ;
      jjtn092.x1dQ = tok_act.xpVQ;
      jjtn092.xBQ = tok_act.xBQ;
      } catch (System.Exception) {
          if (jjtc092) {
              xUPQ.Xqrq();
              jjtc092 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc092) {
              xUPQ.CloseNodeScope(jjtn092, true);
          }
      }
  }
  /// <summary>
  /// Parses keyword 82 with two X1rq arguments, into a z8iZ node with id 95. Its locals share names
  /// with Call73Area's but are separate.
  /// </summary>
  public void Call82Area()
  {
      z8iZ jjtn095 = new z8iZ(this, 95);
      bool jjtc095 = true;
      xUPQ.OpenNodeScope(jjtn095);
      try {
      ScriptToken tok_act = JJConsumeToken(82);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      xUPQ.CloseNodeScope(jjtn095, true);
      jjtc095 = false;
      jjtn095.xANQ = tok_act.xoVQ;
      jjtn095.x1dQ = tok_act.xpVQ;
      jjtn095.xBQ = tok_act.xBQ;
      } catch (System.Exception) {
          if (jjtc095) {
              xUPQ.Xqrq();
              jjtc095 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc095) {
              xUPQ.CloseNodeScope(jjtn095, true);
          }
      }
  }
  /// <summary>
  /// Parses keyword 71 with two X1rq arguments, into a z9iZ node with id 84.
  /// </summary>
  public void Call71Area()
  {
      z9iZ jjtn084 = new z9iZ(this, 84);
      bool jjtc084 = true;
      xUPQ.OpenNodeScope(jjtn084);
      try {
      ScriptToken tok_act = JJConsumeToken(71);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      xUPQ.CloseNodeScope(jjtn084, true);
      jjtc084 = false;
      jjtn084.xANQ = tok_act.xoVQ;
      jjtn084.x1dQ = tok_act.xpVQ;
      jjtn084.xBQ = tok_act.xBQ;
      } catch (System.Exception) {
          if (jjtc084) {
              xUPQ.Xqrq();
              jjtc084 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc084) {
              xUPQ.CloseNodeScope(jjtn084, true);
          }
      }
  }
  /// <summary>
  /// Parses keyword 74 with a single X1rq argument, into a zajZ node with id 87.
  /// </summary>
  public void Call74Area()
  {
      zajZ jjtn087 = new zajZ(this, 87);
      bool jjtc087 = true;
      xUPQ.OpenNodeScope(jjtn087);
      try {
      ScriptToken tok_act = JJConsumeToken(74);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(16);
      xUPQ.CloseNodeScope(jjtn087, true);
      jjtc087 = false;
      jjtn087.xANQ = tok_act.xoVQ;
      jjtn087.x1dQ = tok_act.xpVQ;
      jjtn087.xBQ = tok_act.xBQ;
      } catch (System.Exception) {
          if (jjtc087) {
              xUPQ.Xqrq();
              jjtc087 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc087) {
              xUPQ.CloseNodeScope(jjtn087, true);
          }
      }
  }
  /// <summary>
  /// Parses keyword 79 with a single X1rq argument, into a zbjZ node with id 92.
  /// </summary>
  public void Call79Area()
  {
      zbjZ jjtn088 = new zbjZ(this, 92);
      bool jjtc088 = true;
      xUPQ.OpenNodeScope(jjtn088);
      try {
      ScriptToken tok_act = JJConsumeToken(79);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(16);
      xUPQ.CloseNodeScope(jjtn088, true);
      jjtc088 = false;
      jjtn088.xANQ = tok_act.xoVQ;
      jjtn088.x1dQ = tok_act.xpVQ;
      jjtn088.xBQ = tok_act.xBQ;
      } catch (System.Exception) {
          if (jjtc088) {
              xUPQ.Xqrq();
              jjtc088 = false;
          } else {
              xUPQ.Xwrq();
          }
          throw;
      } finally {
          if (jjtc088) {
              xUPQ.CloseNodeScope(jjtn088, true);
          }
      }
  }
}
