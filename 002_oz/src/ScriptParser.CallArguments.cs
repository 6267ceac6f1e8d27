/*
 * Parses calls to built-in script functions into syntax-tree nodes. It also handles prefix
 * operators and casts, variable declarations that fill the local or global symbol tables, a loop
 * statement and a print-style call, plus the lookahead helpers that choose between alternatives.
 * Most node rules share one shape: open a scope on xUPQ for a new node, consume the keyword and
 * token 15, parse arguments with X1rq separated by token 14, consume token 16, then close the
 * scope and copy xoVQ, xpVQ and xBQ from the keyword token onto the node. XZxq picks the rule from
 * the next token kind, which is read from xjQQ or computed by XOwq when xjQQ is -1.
 */
using System;
using zqjZ = oz.framework.cp.OZParseException;
using zBhZ = OZDataSetFieldNode;
using zYhZ = OZGlobalVariableNode;
using zcjZ = SubstrNode;
using zdjZ = ByteSubstrNode;
using zjjZ = WhileNode;
using zkjZ = PrintlnNode;
using zohZ = OZBitComplementNode;
using zoiZ = code_model.NegateNode;
using zshZ = OZBoolCastNode;
using zthZ = OZDoubleCastNode;
using ztiZ = JJTNot;
using zuhZ = OZIntCastNode;
using zvhZ = OZStringCastNode;

internal partial class ScriptParser {

  /// <summary>
  /// Builds a zcjZ node (id 88) for keyword token 75 followed by exactly three X1rq arguments; it
  /// checks no parser flag, so it is accepted in any component.
  /// </summary>
  public  void XXxq() /*throws Exception*/ {
          zcjZ node = new zcjZ(this, 88);
          bool nodeOpen = true;
          // The scope is opened before any token is consumed, so it spans every argument that X1rq
          // parses below.
          xUPQ.OpenNodeScope(node);
    try {
      // The keyword token is kept in t because its position fields are copied onto the node only
      // after the scope closes.
      ScriptToken t = JJConsumeToken(75);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      
            // Clearing nodeOpen right after closing tells the catch block that the node is already
            // closed, so a later error takes the Xwrq branch instead of Xqrq.
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      // An error thrown while parsing arguments finds the scope still open and abandons it with
      // Xqrq; an error after the close, such as a flag check, calls Xwrq instead. Either way the
      // exception is rethrown unchanged.
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Same shape as XXxq for keyword token 76, building a zdjZ node (id 89) from exactly three X1rq
  /// arguments.
  /// </summary>
  public  void XYxq() /*throws Exception*/ {
          zdjZ node = new zdjZ(this, 89);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(76);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Builds a SetUserAttrNode (id 114) for keyword 143: a literal token 134, then one expression;
  /// the literal text is stored on the node rather than parsed as an expression.
  /// </summary>
  public  void XExq() /*throws Exception*/ {ScriptToken literal;
          SetUserAttrNode node = new SetUserAttrNode(this, 114);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(143);
      JJConsumeToken(15);
     // The literal must come first; any other token there makes JJConsumeToken fail and sends
     // control to the catch with the scope still open.
     literal = JJConsumeToken(134);
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
     // The xQPQ check runs after the node is closed, so a rejected call reaches the catch with
     // nodeOpen false and goes through Xwrq.
     if (!xQPQ) {
      throw new zqjZ("setuserattr() can be called only in Shape components(Labels, Bands...).", t);
     }
     // Drops the first and last characters of the literal image: an image of 7 characters keeps
     // the 5 between positions 1 and 5, and an image of 2 leaves an empty string.
     node.xghQ = literal.xuVQ.Substring(1, literal.xuVQ.Length-2);
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Builds a zViZ node (id 115) for keyword 144 with an expression, a literal token 134 and a
  /// second expression; as in XExq, the literal's inner text goes to xghQ and the call requires
  /// xQPQ.
  /// </summary>
  public  void XFxq() /*throws Exception*/ {ScriptToken literal;
          zViZ node = new zViZ(this, 115);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(144);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
     literal = JJConsumeToken(134);
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
     if (!xQPQ) {
      throw new zqjZ("setusercompattr() can be called only in Shape components(Labels, Bands...).", t);
     }
     node.xghQ = literal.xuVQ.Substring(1, literal.xuVQ.Length-2);
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Builds a zLiZ node (id 116) for keyword 145 with three expression arguments, rejected with a
  /// zqjZ when xQPQ is false.
  /// </summary>
  public  void Xvxq() /*throws Exception*/ {
          zLiZ node = new zLiZ(this, 116);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(145);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
     if (!xQPQ) {
      throw new zqjZ("setlinkposturl() can be called only in Shape components(Labels, Bands...).", t);
     }
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Builds a zMiZ node (id 117) for keyword 146 with two expression arguments; requires xQPQ.
  /// </summary>
  public  void Xwxq() /*throws Exception*/ {
          zMiZ node = new zMiZ(this, 117);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(146);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
     if (!xQPQ) {
      throw new zqjZ("setlinkrepository() can be called only in Shape components(Labels, Bands...).", t);
     }
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Builds a zIiZ node (id 118) for keyword 147 with two expression arguments; requires xQPQ.
  /// </summary>
  public  void Xsxq() /*throws Exception*/ {
          zIiZ node = new zIiZ(this, 118);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(147);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
     if (!xQPQ) {
      throw new zqjZ("setlinkexecute() can be called only in Shape components(Labels, Bands...).", t);
     }
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Builds a zPiZ node (id 119) for keyword 148 with a single expression argument; requires xQPQ.
  /// </summary>
  public  void Xzxq() /*throws Exception*/ {
          zPiZ node = new zPiZ(this, 119);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(148);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(16);
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
     if (!xQPQ) {
      throw new zqjZ("setlinktoc() can be called only in Shape components(Labels, Bands...).", t);
     }
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Builds a zBiZ node (id 120) for keyword 149. A literal token 134 must come first but is
  /// consumed without being kept, unlike XExq, followed by one expression; requires xQPQ.
  /// </summary>
  public  void Xlxq() /*throws Exception*/ {
          zBiZ node = new zBiZ(this, 120);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(149);
      JJConsumeToken(15);
      JJConsumeToken(134);
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
     if (!xQPQ) {
      throw new zqjZ("setlinktoc() can be called only in Shape components(Labels, Bands...).", t);
     }
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Builds a zHiZ node (id 121) for keyword 150 with two expression arguments; requires xQPQ.
  /// </summary>
  public  void Xrxq() /*throws Exception*/ {
          zHiZ node = new zHiZ(this, 121);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(150);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
     if (!xQPQ) {
      throw new zqjZ("setprop() can be called only in REPORT_", t);
     }
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Builds a zxiZ node (id 122) for keyword 141 with four expression arguments, the longest fixed
  /// list here; no flag is checked.
  /// </summary>
  public  void Xfxq() /*throws Exception*/ {
          zxiZ node = new zxiZ(this, 122);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(141);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Builds a zziZ node (id 123) for keyword 142 with two expression arguments and no flag check.
  /// </summary>
  public  void Xjxq() /*throws Exception*/ {
          zziZ node = new zziZ(this, 123);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(142);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(14);
      X1rq();
      JJConsumeToken(16);
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Dispatches one built-in call by the next token kind. Each case calls the rule that consumes
  /// that same token as its keyword, e.g. kind 148 goes to Xzxq, which starts with
  /// JJConsumeToken(148).
  /// </summary>
  public  void XZxq() /*throws Exception*/ {
    switch ((xjQQ == -1) ? XOwq() : xjQQ) {
    case 24:
     BuiltInFunction24();
      break;
    case 25:
     X5xq();
      break;
    case 26:
     BuiltInFunction26();
      break;
    case 50:
     ClearAllStackArea();
      break;
    case 51:
     SetAttrArea();
      break;
    case 52:
     SetCompAttrArea();
      break;
    case 53:
     QuotedPairCallArea();
      break;
    case 55:
     Call55Area();
      break;
    case 56:
     SetLinkServerArea();
      break;
    case 57:
     SetLinkUrlArea();
      break;
    case 58:
     SetLinkServletArea();
      break;
    case 59:
     SetLinkParamArea();
      break;
    case 60:
     SetLinkOptionArea();
      break;
    case 61:
     SetFieldDataArea();
      break;
    case 62:
     SetQueryStringArea();
      break;
    case 64:
     SetPropArea();
      break;
    case 143:
     XExq();
      break;
    case 144:
     XFxq();
      break;
    case 145:
     Xvxq();
      break;
    case 146:
     Xwxq();
      break;
    case 147:
     Xsxq();
      break;
    case 148:
     Xzxq();
      break;
    case 149:
     Xlxq();
      break;
    case 150:
     Xrxq();
      break;
    case 141:
     Xfxq();
      break;
    case 142:
     Xjxq();
      break;
    // No built-in starts with this token: xdQQ is stored in slot 27 of xgQQ, JJConsumeToken(-1) is
    // called, and a zqjZ with no message is thrown.
    default:
      xgQQ[27] = xdQQ;
      JJConsumeToken(-1);
      throw new zqjZ();
    }
  }

  /// <summary>
  /// Builds a zhjZ node (id 56) for keyword 28 with an optional literal argument between tokens 15
  /// and 16, then validates that literal as a dataset field name.
  /// </summary>
  public  void X1xq() /*throws Exception*/ {ScriptToken literal = null;
          zhjZ node = new zhjZ(this, 56);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(28);
      JJConsumeToken(15);
      
      // The argument list may be empty; only token kind 134 is taken as the optional literal.
      switch ((xjQQ == -1) ? XOwq() : xjQQ) {
      case 134:
       literal = JJConsumeToken(134);
        break;
      // With no literal, literal stays null, so the dataset name check below is skipped.
      default:
        xgQQ[30] = xdQQ;
        break;
      }
      JJConsumeToken(16);
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
     // This rule is gated by xPPQ rather than xQPQ, which the other Shape-only calls use.
     if (!xPPQ) {
      throw new zqjZ("totalRowCount() can be called only in Shape components(Labels, Bands...).", t);
     }
     if (literal != null) {
      // The quote characters are stripped before splitting; element 1 of the split result is kept
      // as the dataset name in xKhQ.
      string[] parts = zBhZ.SplitDSetFieldName(literal.xuVQ.Substring(1, literal.xuVQ.Length-1-1));
      node.xKhQ = parts[1];
      // A failed name check throws only when xRPQ is also set; otherwise an unknown name is
      // accepted silently.
      if (!zBhZ.CheckDSetFieldName(xZPQ, node.xAOQ, node.xKhQ, null) && xRPQ) {
        throw new zqjZ("Non existing dataset name : " + literal.xuVQ, literal);
      }
     }
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Parses a unary expression. Prefix tokens 111, 105 and 115 recurse first and then wrap the
  /// parsed operand in a new node; so token 111 applied twice nests two ztiZ nodes, the inner one
  /// built first.
  /// </summary>
  public  void X2xq() /*throws Exception*/ {ScriptToken t;
    switch ((xjQQ == -1) ? XOwq() : xjQQ) {
    case 111:
      t = JJConsumeToken(111);
      X2xq();
 ztiZ incrNode = new ztiZ(this, 20);
bool incrOpen = true;
              xUPQ.OpenNodeScope(incrNode);
              try {
        // Closing with argument 1 happens right after the recursive X2xq, so the node is closed
        // over the operand just parsed.
        xUPQ.CloseNodeScope(incrNode, 1);
        incrOpen = false;
        incrNode.xANQ = t.xoVQ;
        incrNode.x1dQ = t.xpVQ;
        incrNode.xBQ = t.xBQ;
          } finally {
            if (incrOpen) {
              xUPQ.CloseNodeScope(incrNode, 1);
            }
          }
      break;
    case 105:
      t = JJConsumeToken(105);
      X2xq();
 zoiZ decrNode = new zoiZ(this, 21);
bool decrOpen = true;
              xUPQ.OpenNodeScope(decrNode);
              try {
        xUPQ.CloseNodeScope(decrNode, 1);
        decrOpen = false;
        decrNode.xANQ = t.xoVQ;
        decrNode.x1dQ = t.xpVQ;
        decrNode.xBQ = t.xBQ;
          } finally {
            if (decrOpen) {
              xUPQ.CloseNodeScope(decrNode, 1);
            }
          }
      break;
    case 115:
      t = JJConsumeToken(115);
      X2xq();
 zohZ negativeNode = new zohZ(this, 19);
bool negativeOpen = true;
              xUPQ.OpenNodeScope(negativeNode);
              try {
        xUPQ.CloseNodeScope(negativeNode, 1);
        negativeOpen = false;
        negativeNode.xANQ = t.xoVQ;
        negativeNode.x1dQ = t.xpVQ;
        negativeNode.xBQ = t.xBQ;
          } finally {
            if (negativeOpen) {
              xUPQ.CloseNodeScope(negativeNode, 1);
            }
          }
      break;
    // No prefix operator: xdQQ is recorded in slot 18 of xgQQ, then the cast forms are tried
    // through two-token lookahead, in order JJ2_7 to JJ2_10.
    default:
      xgQQ[18] = xdQQ;
      // Each cast form is token 15, one type token (123, 124, 125 or 126), token 16 and then a
      // unary operand, which is parsed recursively before the cast node wraps it.
      if (JJ2_7(2)) {
        JJConsumeToken(15);
        t = JJConsumeToken(123);
        JJConsumeToken(16);
        X2xq();
 zuhZ charNode = new zuhZ(this, 22);
bool charOpen = true;
              xUPQ.OpenNodeScope(charNode);
              try {
        xUPQ.CloseNodeScope(charNode, 1);
        charOpen = false;
        charNode.xANQ = t.xoVQ;
        charNode.x1dQ = t.xpVQ;
        charNode.xBQ = t.xBQ;
          } finally {
            if (charOpen) {
              xUPQ.CloseNodeScope(charNode, 1);
            }
          }
      } else if (JJ2_8(2)) {
        JJConsumeToken(15);
        t = JJConsumeToken(124);
        JJConsumeToken(16);
        X2xq();
 zshZ intNode = new zshZ(this, 23);
bool intOpen = true;
              xUPQ.OpenNodeScope(intNode);
              try {
        xUPQ.CloseNodeScope(intNode, 1);
        intOpen = false;
        intNode.xANQ = t.xoVQ;
        intNode.x1dQ = t.xpVQ;
        intNode.xBQ = t.xBQ;
          } finally {
            if (intOpen) {
              xUPQ.CloseNodeScope(intNode, 1);
            }
          }
      } else if (JJ2_9(2)) {
        JJConsumeToken(15);
        t = JJConsumeToken(125);
        JJConsumeToken(16);
        X2xq();
 zvhZ realNode = new zvhZ(this, 24);
bool realOpen = true;
              xUPQ.OpenNodeScope(realNode);
              try {
        xUPQ.CloseNodeScope(realNode, 1);
        realOpen = false;
        realNode.xANQ = t.xoVQ;
        realNode.x1dQ = t.xpVQ;
        realNode.xBQ = t.xBQ;
          } finally {
            if (realOpen) {
              xUPQ.CloseNodeScope(realNode, 1);
            }
          }
      } else if (JJ2_10(2)) {
        JJConsumeToken(15);
        t = JJConsumeToken(126);
        JJConsumeToken(16);
        X2xq();
 zthZ stringNode = new zthZ(this, 25);
bool stringOpen = true;
              xUPQ.OpenNodeScope(stringNode);
              try {
        xUPQ.CloseNodeScope(stringNode, 1);
        stringOpen = false;
        stringNode.xANQ = t.xoVQ;
        stringNode.x1dQ = t.xpVQ;
        stringNode.xBQ = t.xBQ;
            } finally {
              if (stringOpen) {
                xUPQ.CloseNodeScope(stringNode, 1);
              }
            }
      } else {
      // Neither a prefix nor a cast matched, so the token must be one that can start
      // PrimaryExpression; anything else records slot 19 and throws a zqjZ.
      switch ((xjQQ == -1) ? XOwq() : xjQQ) {
      case 15:
      case 17:
      case 27: case 28: case 29: case 30: case 31: case 32: case 33: case 34:
      case 35: case 36: case 37: case 38: case 39: case 40: case 41: case 42:
      case 43: case 44: case 45: case 46: case 47: case 48: case 49:
      case 54:
      case 63:
      case 65:
      case 67: case 68: case 69: case 70: case 71: case 72: case 73: case 74:
      case 75: case 76: case 77: case 78: case 79: case 80: case 81: case 82:
      case 83: case 84: case 85: case 86: case 87: case 88: case 89: case 90:
      case 91: case 92: case 93: case 94: case 95: case 96: case 97: case 98:
      case 99: case 100: case 101: case 102:
      case 128:
      case 131: case 132: case 133: case 134: case 135:
       PrimaryExpression();
        break;
      default:
        xgQQ[19] = xdQQ;
        JJConsumeToken(-1);
        throw new zqjZ();
      }
      }
      break;
    }
  }


  /// <summary>
  /// Parses a declaration and adds symbols to a table without building a tree node. Type tokens
  /// 124, 123, 126, 125 and 127 give codes 1 to 5; the same tokens after token 122 give 51 to 55,
  /// which mark globals.
  /// </summary>
  public  void X3xq() /*throws Exception*/ {ScriptToken t;int type;
    switch ((xjQQ == -1) ? XOwq() : xjQQ) {
    case 124:
      JJConsumeToken(124);
     type = 1;
      break;
    case 123:
      JJConsumeToken(123);
     type = 2;
      break;
    case 126:
      JJConsumeToken(126);
     type = 3;
      break;
    case 125:
      JJConsumeToken(125);
     type = 4;
      break;
    case 127:
      JJConsumeToken(127);
     type = 5;
      break;
    // The prefixed forms need two tokens of lookahead because each one begins with token 122;
    // JJ2_1 to JJ2_5 test 122 followed by each type token in turn.
    default:
      xgQQ[2] = xdQQ;
      if (JJ2_1(2)) {
        JJConsumeToken(122);
        JJConsumeToken(124);
        type = 51;
      } else if (JJ2_2(2)) {
        JJConsumeToken(122);
        JJConsumeToken(123);
        type = 52;
      } else if (JJ2_3(2)) {
        JJConsumeToken(122);
        JJConsumeToken(126);
        type = 53;
      } else if (JJ2_4(2)) {
        JJConsumeToken(122);
        JJConsumeToken(125);
        type = 54;
      } else if (JJ2_5(2)) {
        JJConsumeToken(122);
        JJConsumeToken(127);
        type = 55;
      } else {
        JJConsumeToken(-1);
        throw new zqjZ();
      }
      break;
    }
    // The first name is required. Further names of the same type follow token 14 in the loop
    // below.
    t = JJConsumeToken(131);
                        // Globals are rejected outright while xJPQ is set, before any table is
                        // changed.
                        if (xJPQ && type >= 51) {throw new zqjZ("Sorry. Global variable is not allowed in this component. Replace it by using getglobal(), setglobal().", t);}
      // Locals go into x6PQ, keyed by the name image. A second declaration of the same name always
      // throws, reporting the first position.
      if (type < 51) {
       z1hZ symbol;  if ((symbol = (z1hZ)x6PQ[t.xuVQ]) == null) {
        symbol = new z1hZ(131);
        symbol.xpQ = t.xuVQ;
        symbol.xHQ = type;
        symbol.xANQ = t.xoVQ;
        symbol.x1dQ = t.xpVQ;
        symbol.xBQ = t.xBQ;
        // The initial value depends on the type code, e.g. code 2 starts at integer 0 and code 3
        // at double 0.0.
        switch(type)
        {
          case 1:
            symbol.xYOQ = false;
            break;
          case 2:
            symbol.xYOQ = 0;
            break;
          case 3:
            symbol.xYOQ = 0.0;
            break;
          case 4:
            symbol.xYOQ = string.Empty;
            break;
          case 5:
            // Code 5 takes the clock time at the moment of parsing, not when the script runs.
            symbol.xYOQ = DateTime.Now;
            break;
        }
        x6PQ[symbol.xpQ] = symbol;
      }  else {
        throw new zqjZ("symbol '" + t.xuVQ + "' redefined. previously defineded at  line "
        + symbol.xANQ + " column " + symbol.x1dQ, t);
      }
    } else {
      // Globals go into xNPQ and record the current xpQ as Qualifier.
      zYhZ globalSymbol;
     if ((globalSymbol = (zYhZ)xNPQ[t.xuVQ]) == null) {
      globalSymbol = new zYhZ(131);
      globalSymbol.xpQ = t.xuVQ;
      globalSymbol.xHQ = type;
      globalSymbol.xANQ = t.xoVQ;
      globalSymbol.x1dQ = t.xpVQ;
      globalSymbol.xBQ = t.xBQ;
      globalSymbol.Qualifier = xpQ;
      switch (type) {
      case 51:
        globalSymbol.xYOQ = false;
        break;
      case 52:
        globalSymbol.xYOQ = 0;
        break;
      case 53:
        globalSymbol.xYOQ = 0.0;
        break;
      case 54:
        globalSymbol.xYOQ = string.Empty;
        break;
      case 55:
        globalSymbol.xYOQ = DateTime.Now;
        break;
      }
      xNPQ[t.xuVQ] = globalSymbol;
    }
     else if (!globalSymbol.Qualifier.Equals(xpQ)) {
      throw new zqjZ("global symbol '" + t.xuVQ + "' redefined[1]. previously defineded in '" + globalSymbol.Qualifier + "' line "
       + globalSymbol.xANQ + " column " + globalSymbol.x1dQ, t);
    }
    }
    // Repeats the table insertion for each name after a token 14, reusing the type code read
    // before the first name; stops at the first other token after recording slot 3.
    while (true) {
      if (((xjQQ == -1) ? XOwq() : xjQQ) != 14) {
        xgQQ[3] = xdQQ;
        break;
      }
      JJConsumeToken(14);
      t = JJConsumeToken(131);
      if (type < 51) {
       z1hZ symbol; if ((symbol = (z1hZ)x6PQ[t.xuVQ]) == null) {
        symbol = new z1hZ(131);
        symbol.xpQ = t.xuVQ;
        symbol.xHQ = type;
        symbol.xANQ = t.xoVQ;
        symbol.x1dQ = t.xpVQ;
        symbol.xBQ = t.xBQ;
        switch (type) {
          case 1:
            symbol.xYOQ = false;
            break;
          case 2:
            symbol.xYOQ = 0;
            break;
          case 3:
            symbol.xYOQ = 0.0;
            break;
          case 4:
            symbol.xYOQ = string.Empty;
            break;
          case 5:
            symbol.xYOQ = DateTime.Now;
            break;
        }
        x6PQ[symbol.xpQ] = symbol;
      } else {
        throw new zqjZ("symbol '" + t.xuVQ + "' redefined. previously defineded at  line "
        + symbol.xANQ + " column " + symbol.x1dQ, t);
      }
    } else {
      zYhZ globalSymbol;
     if ((globalSymbol = (zYhZ)xNPQ[t.xuVQ]) == null) {
      globalSymbol = new zYhZ(131);
      globalSymbol.xpQ = t.xuVQ;
      globalSymbol.xHQ = type;
      globalSymbol.xANQ = t.xoVQ;
      globalSymbol.x1dQ = t.xpVQ;
      globalSymbol.xBQ = t.xBQ;
      globalSymbol.Qualifier = xpQ;
      switch (type) {
      case 51:
        globalSymbol.xYOQ = false;
        break;
      case 52:
        globalSymbol.xYOQ = 0;
        break;
      case 53:
        globalSymbol.xYOQ = 0.0;
        break;
      case 54:
        globalSymbol.xYOQ = string.Empty;
        break;
      case 55:
        globalSymbol.xYOQ = DateTime.Now;
        break;
      }
      xNPQ[t.xuVQ] = globalSymbol;
    }
     else if (!globalSymbol.Qualifier.Equals(xpQ)) {
      throw new zqjZ("global symbol '" + t.xuVQ + "' redefined[2]. previously defineded in '" + globalSymbol.Qualifier + "' line "
       + globalSymbol.xANQ + " column " + globalSymbol.x1dQ, t);
    }
    }
    }
  }

  /// <summary>
  /// Builds a zjjZ node (id 37) for keyword 23: one condition expression between tokens 15 and 16,
  /// then a StatementArea body, all inside one scope.
  /// </summary>
  public  void X4xq() /*throws Exception*/ {
          zjjZ node = new zjjZ(this, 37);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(23);
      JJConsumeToken(15);
      X1rq();
      JJConsumeToken(16);
      StatementArea();
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Builds a zkjZ node (id 39) for keyword 25 with one or more expressions; unlike the fixed-arity
  /// rules, the argument count is open-ended.
  /// </summary>
  public  void X5xq() /*throws Exception*/ {
          zkjZ node = new zkjZ(this, 39);
          bool nodeOpen = true;
          xUPQ.OpenNodeScope(node);
    try {
      ScriptToken t = JJConsumeToken(25);
      JJConsumeToken(15);
      X1rq();
      // Another expression is parsed each time token 14 follows; the first other token records
      // slot 29 and ends the list.
      while (true) {
        if (((xjQQ == -1) ? XOwq() : xjQQ) != 14) {
          xgQQ[29] = xdQQ;
          break;
        }
        JJConsumeToken(14);
        X1rq();
      }
      JJConsumeToken(16);
      
            xUPQ.CloseNodeScope(node, true);
            nodeOpen = false;
      node.xANQ = t.xoVQ;
      node.x1dQ = t.xpVQ;
      node.xBQ = t.xBQ;
    } catch (Exception) {
      if (nodeOpen) {
        xUPQ.Xqrq();nodeOpen = false;
      } else {
        xUPQ.Xwrq();
      }
    throw;
    } finally {
      if (nodeOpen) {
        xUPQ.CloseNodeScope(node, true);
      }
    }
  }

  /// <summary>
  /// Lookahead wrapper: sets the token budget xfQQ, points both scan markers at the current token
  /// x1cQ, runs the scan, and inverts it because the scan returns true on mismatch.
  /// </summary>
  private bool JJ2_1(int lookahead) {
    xfQQ = lookahead;
    xhQQ = xlQQ = x1cQ;
    bool result = !JJ3_1();
    // Records the lookahead for slot 0; each JJ2_n wrapper uses slot n-1, so JJ2_10 uses 9.
    JJSave(0, lookahead);
    return result;
  }

  private bool JJ2_10(int lookahead) {
    xfQQ = lookahead;
    xhQQ = xlQQ = x1cQ;
    bool result = !JJ3_10();
    JJSave(9, lookahead);
    return result;
  }

  /// <summary>
  /// Same wrapper pattern over JJ3_11, saving slot 10.
  /// </summary>
  private bool JJ2_11(int lookahead) {
    xfQQ = lookahead;
    xhQQ = xlQQ = x1cQ;
    bool result = !JJ3_11();
    JJSave(10, lookahead);
    return result;
  }

  /// <summary>
  /// Same wrapper pattern over LookaheadToken21, saving slot 11.
  /// </summary>
  private bool JJ2_12(int lookahead) {
    xfQQ = lookahead;
    xhQQ = xlQQ = x1cQ;
    bool result = !LookaheadToken21();
    JJSave(11, lookahead);
    return result;
  }

  /// <summary>
  /// Tests token 122 then 123 and saves slot 1; chooses type code 52 in X3xq.
  /// </summary>
  private bool JJ2_2(int lookahead) {
    xfQQ = lookahead;
    xhQQ = xlQQ = x1cQ;
    bool result = !LookaheadToken122Then123();
    JJSave(1, lookahead);
    return result;
  }

  /// <summary>
  /// Tests token 122 then 126 and saves slot 2; chooses type code 53.
  /// </summary>
  private bool JJ2_3(int lookahead) {
    xfQQ = lookahead;
    xhQQ = xlQQ = x1cQ;
    bool result = !LookaheadToken122Then126();
    JJSave(2, lookahead);
    return result;
  }

  /// <summary>
  /// Tests token 122 then 125 and saves slot 3; chooses type code 54.
  /// </summary>
  private bool JJ2_4(int lookahead) {
    xfQQ = lookahead;
    xhQQ = xlQQ = x1cQ;
    bool result = !LookaheadToken122Then125();
    JJSave(3, lookahead);
    return result;
  }

  /// <summary>
  /// Tests token 122 then 127 and saves slot 4; chooses type code 55.
  /// </summary>
  private bool JJ2_5(int lookahead) {
    xfQQ = lookahead;
    xhQQ = xlQQ = x1cQ;
    bool result = !LookaheadToken122Then127();
    JJSave(4, lookahead);
    return result;
  }

  /// <summary>
  /// Same wrapper pattern over LookaheadTermThenToken103, saving slot 5.
  /// </summary>
  private bool JJ2_6(int lookahead) {
    xfQQ = lookahead;
    xhQQ = xlQQ = x1cQ;
    bool result = !LookaheadTermThenToken103();
    JJSave(5, lookahead);
    return result;
  }

  /// <summary>
  /// Cast lookahead used first by X2xq's default branch, saving slot 6.
  /// </summary>
  private bool JJ2_7(int lookahead) {
    xfQQ = lookahead;
    xhQQ = xlQQ = x1cQ;
    bool result = !LookaheadCast123();
    JJSave(6, lookahead);
    return result;
  }

  private bool JJ2_8(int lookahead) {
    xfQQ = lookahead;
    xhQQ = xlQQ = x1cQ;
    bool result = !LookaheadCast124();
    JJSave(7, lookahead);
    return result;
  }

  private bool JJ2_9(int lookahead) {
    xfQQ = lookahead;
    xhQQ = xlQQ = x1cQ;
    bool result = !LookaheadCast125();
    JJSave(8, lookahead);
    return result;
  }

  /// <summary>
  /// Scans token 122 then 124. A true from JJScanToken ends the scan as a mismatch.
  /// </summary>
  private bool JJ3_1() {
    if (JJScanToken(122)) return true;
    // Once the budget is spent and both markers point to the same token, the scan stops and counts
    // as a match, so a budget of 2 checks only these two tokens.
    if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
    if (JJScanToken(124)) return true;
    return false;
  }

  /// <summary>
  /// Scans tokens 15, 126 and 16, then calls Xnvq, with the same budget cut-off between steps.
  /// </summary>
  private bool JJ3_10() {
    if (JJScanToken(15)) return true;
    if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
    if (JJScanToken(126)) return true;
    if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
    if (JJScanToken(16)) return true;
    if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
    if (Xnvq()) return true;
    return false;
  }

  /// <summary>
  /// Delegates the whole scan to Xnuq; its result is passed through unchanged.
  /// </summary>
  private bool JJ3_11() {
    if (Xnuq()) return true;
    return false;
  }
}
