/*
 * Lookahead predicates for ScriptParser: each method checks whether the tokens from the scan
 * position xlQQ onward fit one grammar fragment, returning true when they do not and false when
 * they do. Single tokens are tested with JJScanToken and sub-fragments by calling other
 * predicates, so a sequence is a chain of early returns, and a choice or optional part saves xlQQ
 * and restores it after a failed attempt. After each step, the test xfQQ == 0 && xlQQ == xhQQ ends
 * the scan with false, so a long fragment is accepted once that limit is reached. Most of the file
 * is a layered operator chain from XXuq down to Xnvq.
 */
using System.Net.Sockets;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;



internal partial class ScriptParser {

  /// <summary>
  /// Single-token fragments: each returns JJScanToken's answer for one fixed kind. True means that
  /// kind is not next, since callers that get true rewind xlQQ and try another path.
  /// </summary>
  private bool XBuq() {
    if (JJScanToken(60)) return true;
    return false;
  }

  private bool XCuq() {
    if (JJScanToken(61)) return true;
    return false;
  }

  private bool XDuq() {
    if (JJScanToken(62)) return true;
    return false;
  }

  private bool XEuq() {
    if (JJScanToken(101)) return true;
    return false;
  }

  private bool XFuq() {
    if (JJScanToken(102)) return true;
    return false;
  }

  private bool XGuq() {
    if (JJScanToken(134)) return true;
    return false;
  }

  private bool XHuq() {
    if (JJScanToken(134)) return true;
    return false;
  }

  /// <summary>
  /// Kind 14, then kind 134, then an optional XYuq. The position is saved before XYuq so that, if
  /// it fails, xlQQ is rewound and the optional part counts as absent; the method still returns
  /// false.
  /// </summary>
  private bool XIuq() {
    ScriptToken savedPosition;
    savedPosition = null;
    if (JJScanToken(14)) return true;
    // Scan limit reached: stop here and report a match without reading later tokens.
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (JJScanToken(134)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    savedPosition = xlQQ; if (XYuq()) {
      xlQQ = savedPosition;
    } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    return false;
  }

  private bool XJuq() {
    if (XFvq()) return true;
    return false;
  }

  /// <summary>
  /// Same shape as XIuq, with XZuq as the optional tail.
  /// </summary>
  private bool XKuq() {
    ScriptToken savedPosition;
    savedPosition = null;
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (JJScanToken(134)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    savedPosition = xlQQ; if (XZuq()) {
      xlQQ = savedPosition;
    } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    return false;
  }

  /// <summary>
  /// Kind 14, XJvq, kind 14 again, XJvq, in that order. Any step returning true fails the whole
  /// fragment at once, with no rewind here.
  /// </summary>
  private bool XLuq() {
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    return false;
  }

  /// <summary>
  /// Same sequence as XLuq in a separate method, so a change to one leaves the others as they are.
  /// </summary>
  private bool XMuq() {
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    return false;
  }

  private bool XNuq() {
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    return false;
  }

  private bool XOuq() {
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    return false;
  }

  private bool XPuq() {
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    return false;
  }

  /// <summary>
  /// Kind 14 followed by a single XJvq; XRuq, XSuq, XTuq and XVuq have the same body.
  /// </summary>
  private bool XQuq() {
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    return false;
  }

  private bool XRuq() {
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    return false;
  }

  private bool XSuq() {
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    return false;
  }

  private bool XTuq() {
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    return false;
  }

  private bool XUuq() {
    if (XGvq()) return true;
    return false;
  }

  private bool XVuq() {
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    return false;
  }

  /// <summary>
  /// X1uq once, then X2uq as many times as it matches. Each pass saves xlQQ first; the first
  /// failing X2uq rewinds to that save, so its partial tokens are not consumed, and the loop ends
  /// in a match.
  /// </summary>
  private bool XWuq() {
    ScriptToken savedPosition;
    if (X1uq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    while (true) {
      savedPosition = xlQQ;
      // Example: operand, 109, operand, 109, then a token X2uq rejects: two passes succeed, and
      // the third rewinds to just after the second operand.
      if (X2uq()) {
        xlQQ = savedPosition;
        break;
      } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    }
    return false;
  }

  /// <summary>
  /// Kind 110 followed by the full operator chain that XWuq roots.
  /// </summary>
  private bool XXuq() {
    if (JJScanToken(110)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XWuq()) return true;
    return false;
  }

  /// <summary>
  /// Kind 14 immediately followed by kind 134; XZuq is the same.
  /// </summary>
  private bool XYuq() {
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (JJScanToken(134)) return true;
    return false;
  }

  private bool XZuq() {
    if (JJScanToken(14)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (JJScanToken(134)) return true;
    return false;
  }

  /// <summary>
  /// Operand layer of XWuq: X3uq followed by any number of 113-and-X3uq tails (X4uq). Because X2uq
  /// calls back into X1uq, a 113 here groups before any 109 joining the layer above.
  /// </summary>
  private bool X1uq() {
    ScriptToken savedPosition;
    if (X3uq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    while (true) {
      savedPosition = xlQQ;
      if (X4uq()) {
        xlQQ = savedPosition;
        break;
      } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    }
    return false;
  }

  private bool X2uq() {
    if (JJScanToken(109)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (X1uq()) return true;
    return false;
  }

  /// <summary>
  /// X5uq followed by any number of 114-and-X5uq tails (X7uq).
  /// </summary>
  private bool X3uq() {
    ScriptToken savedPosition;
    if (X5uq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    while (true) {
      savedPosition = xlQQ;
      if (X7uq()) {
        xlQQ = savedPosition;
        break;
      } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    }
    return false;
  }

  private bool X4uq() {
    if (JJScanToken(113)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (X3uq()) return true;
    return false;
  }

  /// <summary>
  /// X8uq followed by any number of 112-and-X8uq tails (X9uq).
  /// </summary>
  private bool X5uq() {
    ScriptToken savedPosition;
    if (X8uq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    while (true) {
      savedPosition = xlQQ;
      if (X9uq()) {
        xlQQ = savedPosition;
        break;
      } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    }
    return false;
  }

  private bool X6uq() {
    if (XHvq()) return true;
    return false;
  }

  private bool X7uq() {
    if (JJScanToken(114)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (X5uq()) return true;
    return false;
  }

  /// <summary>
  /// Xavq followed by any number of Xbvq tails, each being kind 116 or 117 and then another Xavq.
  /// </summary>
  private bool X8uq() {
    ScriptToken savedPosition;
    if (Xavq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    while (true) {
      savedPosition = xlQQ;
      if (Xbvq()) {
        xlQQ = savedPosition;
        break;
      } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    }
    return false;
  }

  private bool X9uq() {
    if (JJScanToken(112)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (X8uq()) return true;
    return false;
  }

  /// <summary>
  /// Xcvq followed by any number of Xdvq tails.
  /// </summary>
  private bool Xavq() {
    ScriptToken savedPosition;
    if (Xcvq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    while (true) {
      savedPosition = xlQQ;
      if (Xdvq()) {
        xlQQ = savedPosition;
        break;
      } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    }
    return false;
  }

  /// <summary>
  /// Two-way choice from one saved position: 116 with Xavq, or, after rewinding, 117 with Xavq.
  /// True only when both fail.
  /// </summary>
  private bool Xbvq() {
    ScriptToken savedPosition;
    savedPosition = xlQQ; if (Xevq()) {
      xlQQ = savedPosition;
      if (Xfvq()) return true;
      if (xfQQ == 0 && xlQQ == xhQQ) return false;
    } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    return false;
  }

  /// <summary>
  /// Xgvq followed by any number of tails that are kind 104 or 105 and then Xgvq (Xivq).
  /// </summary>
  private bool Xcvq() {
    ScriptToken savedPosition;
    if (Xgvq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    while (true) {
      savedPosition = xlQQ;
      if (Xivq()) {
        xlQQ = savedPosition;
        break;
      } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    }
    return false;
  }

  /// <summary>
  /// Four-way choice among kinds 118, 119, 120 and 121, each followed by Xcvq. Every failed try
  /// rewinds xlQQ to the same start, so each alternative sees the same tokens.
  /// </summary>
  private bool Xdvq() {
    ScriptToken savedPosition;
    savedPosition = xlQQ; if (Xjvq()) {
      xlQQ = savedPosition;
      if (Xkvq()) {
        xlQQ = savedPosition;
        if (Xlvq()) {
          xlQQ = savedPosition;
          if (Xmvq()) return true;
          if (xfQQ == 0 && xlQQ == xhQQ) return false;
        } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
      } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    return false;
  }

  private bool Xevq() {
    if (JJScanToken(116)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xavq()) return true;
    return false;
  }

  private bool Xfvq() {
    if (JJScanToken(117)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xavq()) return true;
    return false;
  }

  /// <summary>
  /// Xnvq followed by any number of tails that are kind 106, 107 or 108 and then Xnvq (Xovq). This
  /// is the deepest binary layer, so these tokens group before every layer above.
  /// </summary>
  private bool Xgvq() {
    ScriptToken savedPosition;
    if (Xnvq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    while (true) {
      savedPosition = xlQQ;
      if (Xovq()) {
        xlQQ = savedPosition;
        break;
      } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    }
    return false;
  }

  private bool Xhvq() {
    if (XIvq()) return true;
    return false;
  }

  private bool Xivq() {
    ScriptToken savedPosition;
    savedPosition = xlQQ; if (Xpvq()) {
      xlQQ = savedPosition;
      if (Xqvq()) return true;
      if (xfQQ == 0 && xlQQ == xhQQ) return false;
    } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    return false;
  }

  private bool Xjvq() {
    if (JJScanToken(118)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xcvq()) return true;
    return false;
  }

  private bool Xkvq() {
    if (JJScanToken(119)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xcvq()) return true;
    return false;
  }

  private bool Xlvq() {
    if (JJScanToken(120)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xcvq()) return true;
    return false;
  }

  private bool Xmvq() {
    if (JJScanToken(121)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xcvq()) return true;
    return false;
  }

  /// <summary>
  /// Prefix and operand layer, tried in order: kind 115, 111 or 105 followed by another Xnvq, then
  /// LookaheadCast123, LookaheadCast124, LookaheadCast125, JJ3_10 and last Xvvq. The first
  /// alternative that matches ends the choice, so reordering them changes which fragment claims the
  /// input. The recursion allows stacked prefixes such as 115 115 operand.
  /// </summary>
  private bool Xnvq() {
    ScriptToken savedPosition;
    savedPosition = xlQQ; if (Xrvq()) {
      xlQQ = savedPosition;
      if (Xtvq()) {
        xlQQ = savedPosition;
        // Kind 105 also appears as an infix tail in Xqvq: before an operand it is reached here as
        // a prefix, after an operand through Xivq.
        if (Xuvq()) {
          xlQQ = savedPosition;
          if (LookaheadCast123()) {
            xlQQ = savedPosition;
            if (LookaheadCast124()) {
              xlQQ = savedPosition;
              if (LookaheadCast125()) {
                xlQQ = savedPosition;
                if (JJ3_10()) {
                  xlQQ = savedPosition;
                  if (Xvvq()) return true;
                  if (xfQQ == 0 && xlQQ == xhQQ) return false;
                } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
              } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
            } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
          } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
        } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
      } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    return false;
  }

  private bool Xovq() {
    ScriptToken savedPosition;
    savedPosition = xlQQ; if (Xwvq()) {
      xlQQ = savedPosition;
      if (Xxvq()) {
        xlQQ = savedPosition;
        if (Xyvq()) return true;
        if (xfQQ == 0 && xlQQ == xhQQ) return false;
      } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    return false;
  }

  private bool Xpvq() {
    if (JJScanToken(104)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xgvq()) return true;
    return false;
  }

  private bool Xqvq() {
    if (JJScanToken(105)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xgvq()) return true;
    return false;
  }

  private bool Xrvq() {
    if (JJScanToken(115)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xnvq()) return true;
    return false;
  }

  /// <summary>
  /// Kind 15, XJvq, then kind 16, in order: an XJvq fragment enclosed by two distinct tokens.
  /// </summary>
  private bool Xsvq() {
    if (JJScanToken(15)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (XJvq()) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (JJScanToken(16)) return true;
    return false;
  }

  private bool Xtvq() {
    if (JJScanToken(111)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xnvq()) return true;
    return false;
  }

  private bool Xuvq() {
    if (JJScanToken(105)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xnvq()) return true;
    return false;
  }

  private bool Xvvq() {
    if (Xcuq()) return true;
    return false;
  }

  private bool Xwvq() {
    if (JJScanToken(106)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xnvq()) return true;
    return false;
  }

  private bool Xxvq() {
    if (JJScanToken(107)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xnvq()) return true;
    return false;
  }

  private bool Xyvq() {
    if (JJScanToken(108)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (Xnvq()) return true;
    return false;
  }

  private bool Xzvq() {
    if (JJScanToken(13)) return true;
    return false;
  }

  private bool XAvq() {
    if (XKvq()) return true;
    return false;
  }

  private bool XBvq() {
    if (XLvq()) return true;
    return false;
  }

  private bool XCvq() {
    if (XMvq()) return true;
    return false;
  }

  private bool XDvq() {
    if (XNvq()) return true;
    return false;
  }

  private bool XEvq() {
    if (XOvq()) return true;
    return false;
  }

  /// <summary>
  /// Five-way choice among XPvq, XQvq, XRvq, XSvq and XTvq, each tried from the same saved xlQQ;
  /// true only when none matches.
  /// </summary>
  private bool XFvq() {
    ScriptToken savedPosition;
    savedPosition = xlQQ; if (XPvq()) {
      xlQQ = savedPosition;
      if (XQvq()) {
        xlQQ = savedPosition;
        if (XRvq()) {
          xlQQ = savedPosition;
          if (XSvq()) {
            xlQQ = savedPosition;
            if (XTvq()) return true;
            if (xfQQ == 0 && xlQQ == xhQQ) return false;
          } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
        } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
      } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    return false;
  }

  /// <summary>
  /// Choice of XUvq or, after rewinding, XVvq.
  /// </summary>
  private bool XGvq() {
    ScriptToken savedPosition;
    savedPosition = xlQQ; if (XUvq()) {
      xlQQ = savedPosition;
      if (XVvq()) return true;
      if (xfQQ == 0 && xlQQ == xhQQ) return false;
    } else if (xfQQ == 0 && xlQQ == xhQQ) return false;
    return false;
  }

  /// <summary>
  /// Kind 17 immediately followed by kind 131.
  /// </summary>
  private bool XHvq() {
    if (JJScanToken(17)) return true;
    if (xfQQ == 0 && xlQQ == xhQQ) return false;
    if (JJScanToken(131)) return true;
    return false;
  }

}
