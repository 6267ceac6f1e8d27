/*
 * Tests, without consuming input, whether the upcoming tokens fit one ScriptParser grammar rule,
 * each method checking one fixed pattern of token kinds and nested rules. Each method returns true
 * at the first piece that fails and false once every piece has matched, so true means no match.
 * All of them advance the shared scan position xlQQ. Optional, alternative and repeated parts save
 * xlQQ first and restore it when the part fails, so the next piece is checked at the same token.
 * After any piece matches, the check also stops and reports a match when xfQQ is zero and xlQQ is
 * the same object as xhQQ.
 */
using Microsoft.JScript;
using QAccess;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq.Expressions;
using System.Resources;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Web;
using System.Web.Services;

internal partial class ScriptParser
{
    /// <summary>
    /// Matches token kind 21 followed by the rule Xyuq, and returns true as soon as either is
    /// missing.
    /// </summary>
    private bool LookaheadToken21()
    {
        if (JJScanToken(21)) return true;
        // This early-stop guard appears after every matched piece in this file. Once xfQQ is zero
        // and the scan position has reached xhQQ, the remaining pieces are never examined and the
        // caller sees a match.
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (Xyuq()) return true;
        return false;
    }

    /// <summary>
    /// Matches token 122 followed by 123. The next three methods share this shape and differ only
    /// in the second kind (126, 125 or 127). For input 122 125, this method returns true at the
    /// second check, while LookaheadToken122Then125 returns false.
    /// </summary>
    private bool LookaheadToken122Then123()
    {
        if (JJScanToken(122)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(123)) return true;
        return false;
    }

    private bool LookaheadToken122Then126()
    {
        if (JJScanToken(122)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(126)) return true;
        return false;
    }

    private bool LookaheadToken122Then125()
    {
        if (JJScanToken(122)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(125)) return true;
        return false;
    }

    private bool LookaheadToken122Then127()
    {
        if (JJScanToken(122)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(127)) return true;
        return false;
    }

    /// <summary>
    /// Matches the rule Xcuq followed by token 103. LookaheadTermOperatorExpression below checks
    /// the same prefix and then adds XJvq.
    /// </summary>
    private bool LookaheadTermThenToken103()
    {
        if (Xcuq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(103)) return true;
        return false;
    }

    /// <summary>
    /// Matches token 15, token 123, token 16 and then the rule Xnvq, in that order. Input 15 124 16
    /// fails here at the second token, but it passes that point in LookaheadCast124. Input 15 123
    /// 16, followed by something Xnvq rejects, fails only at the last step.
    /// </summary>
    private bool LookaheadCast123()
    {
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(123)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (Xnvq()) return true;
        return false;
    }

    /// <summary>
    /// Same four-step pattern as LookaheadCast123, with token 124 as the second piece.
    /// </summary>
    private bool LookaheadCast124()
    {
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(124)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (Xnvq()) return true;
        return false;
    }

    /// <summary>
    /// Same four-step pattern as LookaheadCast123, with token 125 as the second piece.
    /// </summary>
    private bool LookaheadCast125()
    {
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(125)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (Xnvq()) return true;
        return false;
    }

    /// <summary>
    /// LookaheadChoice01 through LookaheadChoice26 each return the result of exactly one rule
    /// unchanged. Each one adds no check or guard of its own, so its meaning and any movement of
    /// xlQQ come entirely from the rule it calls.
    /// </summary>
    private bool LookaheadChoice01()
    {
        if (Xduq()) return true;
        return false;
    }

    private bool LookaheadChoice02()
    {
        if (Xeuq()) return true;
        return false;
    }

    private bool LookaheadChoice03()
    {
        if (Xfuq()) return true;
        return false;
    }

    private bool LookaheadChoice04()
    {
        if (Xguq()) return true;
        return false;
    }

    private bool LookaheadChoice05()
    {
        if (Xhuq()) return true;
        return false;
    }

    private bool LookaheadChoice06()
    {
        if (Xiuq()) return true;
        return false;
    }

    private bool LookaheadChoice07()
    {
        if (Xjuq()) return true;
        return false;
    }

    private bool LookaheadChoice08()
    {
        if (Xkuq()) return true;
        return false;
    }

    private bool LookaheadChoice09()
    {
        if (Xluq()) return true;
        return false;
    }

    /// <summary>
    /// Unlike its neighbours, this entry point forwards to LookaheadTermOperatorExpression in this
    /// file rather than to a single lettered rule.
    /// </summary>
    private bool LookaheadChoice10()
    {
        if (LookaheadTermOperatorExpression()) return true;
        return false;
    }

    private bool LookaheadChoice11()
    {
        if (Xmuq()) return true;
        return false;
    }

    /// <summary>
    /// Matches Xcuq, token 103 and XJvq in sequence. Each later piece is checked only if the
    /// earlier ones matched and the early-stop guard did not end the scan first.
    /// </summary>
    private bool LookaheadTermOperatorExpression()
    {
        if (Xcuq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(103)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        return false;
    }

    private bool LookaheadChoice12()
    {
        if (Xouq()) return true;
        return false;
    }

    private bool LookaheadChoice13()
    {
        if (Xpuq()) return true;
        return false;
    }

    private bool LookaheadChoice14()
    {
        if (Xquq()) return true;
        return false;
    }

    private bool LookaheadChoice15()
    {
        if (Xruq()) return true;
        return false;
    }

    private bool LookaheadChoice16()
    {
        if (Xsuq()) return true;
        return false;
    }

    private bool LookaheadChoice17()
    {
        if (Xtuq()) return true;
        return false;
    }

    private bool LookaheadChoice18()
    {
        if (Xuuq()) return true;
        return false;
    }

    private bool LookaheadChoice19()
    {
        if (Xvuq()) return true;
        return false;
    }

    private bool LookaheadChoice20()
    {
        if (Xwuq()) return true;
        return false;
    }

    private bool LookaheadChoice21()
    {
        if (Xxuq()) return true;
        return false;
    }

    private bool LookaheadChoice22()
    {
        if (Xzuq()) return true;
        return false;
    }

    private bool LookaheadChoice23()
    {
        if (XAuq()) return true;
        return false;
    }

    private bool LookaheadChoice24()
    {
        if (XBuq()) return true;
        return false;
    }

    private bool LookaheadChoice25()
    {
        if (XCuq()) return true;
        return false;
    }

    /// <summary>
    /// Last of the single-rule entry points. As with the others, a true result from XDuq is passed
    /// straight back as no match.
    /// </summary>
    private bool LookaheadChoice26()
    {
        if (XDuq()) return true;
        return false;
    }

    /// <summary>
    /// Alternative between two rules. XEuq is tried first, and only if it fails is XFuq tried from
    /// the same starting token. The call reports a match when either one matches.
    /// </summary>
    private bool LookaheadOptionalSequence()
    {
        // The position is captured before the first alternative because a failed attempt may leave
        // xlQQ partway into its tokens. Without the rewind, XFuq would start at the wrong place.
        ScriptToken savedPosition = xlQQ;
        if (XEuq())
        {
            xlQQ = savedPosition;
            if (XFuq()) return true;
            if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        }
        else if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ))
        {
            return false;
        }
        return false;
    }

    /// <summary>
    /// Single-token check for kind 128. No early-stop test is needed because nothing follows the
    /// token.
    /// </summary>
    private bool LookaheadToken128()
    {
        if (JJScanToken(128)) return true;
        return false;
    }

    /// <summary>
    /// Matches token 63, token 15, an XJvq rule and token 16. LookaheadFunction27, 47, 48 and 54
    /// follow exactly this shape with their own leading kind.
    /// </summary>
    private bool LookaheadFunction63()
    {
        if (JJScanToken(63)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    private bool LookaheadFunction27()
    {
        if (JJScanToken(27)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Matches token 28, token 15, an optional XGuq part and token 16.
    /// </summary>
    private bool LookaheadFunction28()
    {
        if (JJScanToken(28)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        // If XGuq fails, xlQQ is rewound to just after token 15, so token 16 is checked there and
        // a missing XGuq part is accepted. For input 28 15 16, if XGuq fails on the 16, the
        // position returns to that 16 and the call returns false. If XGuq matches, the guard may
        // still end the scan early.
        ScriptToken savedPosition = xlQQ;
        if (XGuq())
        {
            xlQQ = savedPosition;
        }
        else if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ))
        {
            return false;
        }
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Same shape as LookaheadFunction28, with leading kind 29 and XHuq as the optional part.
    /// </summary>
    private bool LookaheadFunction29()
    {
        if (JJScanToken(29)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        ScriptToken savedPosition = xlQQ;
        if (XHuq())
        {
            xlQQ = savedPosition;
        }
        else if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ))
        {
            return false;
        }
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Matches 31, 15, XJvq, 14, 134, 14, XJvq, 16, the longest fixed run in this file. Input that
    /// stops matching at the second 14 returns true there, and the second XJvq is never tried.
    /// </summary>
    private bool LookaheadFunction31()
    {
        if (JJScanToken(31)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(14)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(14)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Matches 30, 15, XJvq, 14, 134, 16. LookaheadFunction34 and LookaheadFunction45 use the
    /// identical pattern with leading kinds 34 and 45.
    /// </summary>
    private bool LookaheadFunction30()
    {
        if (JJScanToken(30)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(14)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Matches 32, 15, an XJvq rule, an optional XIuq part and then token 16. The save-and-restore
    /// around XIuq works as in LookaheadFunction28.
    /// </summary>
    private bool LookaheadFunction32()
    {
        if (JJScanToken(32)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        ScriptToken savedPosition = xlQQ;
        if (XIuq())
        {
            xlQQ = savedPosition;
        }
        else if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ))
        {
            return false;
        }
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Same as LookaheadFunction32, with leading kind 33 and XKuq as the optional part.
    /// </summary>
    private bool LookaheadFunction33()
    {
        if (JJScanToken(33)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        ScriptToken savedPosition = xlQQ;
        if (XKuq())
        {
            xlQQ = savedPosition;
        }
        else if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ))
        {
            return false;
        }
        if (JJScanToken(16)) return true;
        return false;
    }

    private bool LookaheadFunction34()
    {
        if (JJScanToken(34)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(14)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Matches 35, 15, XJvq, 14, XJvq, 16, which is two XJvq rules separated by token 14.
    /// LookaheadFunction37 repeats this exactly with kind 37.
    /// </summary>
    private bool LookaheadFunction35()
    {
        if (JJScanToken(35)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(14)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    private bool LookaheadFunction37()
    {
        if (JJScanToken(37)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(14)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Matches 36, 15, 134 and then exactly three pairs of token 14 followed by XJvq before token
    /// 16. If only two pairs are present, the scan expects a 14 where the closing token sits and
    /// returns true at that step.
    /// </summary>
    private bool LookaheadFunction36()
    {
        if (JJScanToken(36)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(14)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(14)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(14)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(14)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Matches 38, 15, 134, an optional XLuq part and token 16. LookaheadFunction39, 40, 41 and 65
    /// use the same pattern with XMuq, XNuq, XOuq and XRuq as their optional parts.
    /// </summary>
    private bool LookaheadFunction38()
    {
        if (JJScanToken(38)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        // The saved position lets token 16 be checked right after token 134 when XLuq is absent,
        // rather than wherever the failed XLuq attempt stopped.
        ScriptToken savedPosition = xlQQ;
        if (XLuq())
        {
            xlQQ = savedPosition;
        }
        else if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ))
        {
            return false;
        }
        if (JJScanToken(16)) return true;
        return false;
    }

    private bool LookaheadFunction39()
    {
        if (JJScanToken(39)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        ScriptToken savedPosition = xlQQ;
        if (XMuq())
        {
            xlQQ = savedPosition;
        }
        else if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ))
        {
            return false;
        }
        if (JJScanToken(16)) return true;
        return false;
    }

    private bool LookaheadFunction40()
    {
        if (JJScanToken(40)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        ScriptToken savedPosition = xlQQ;
        if (XNuq())
        {
            xlQQ = savedPosition;
        }
        else if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ))
        {
            return false;
        }
        if (JJScanToken(16)) return true;
        return false;
    }

    private bool LookaheadFunction41()
    {
        if (JJScanToken(41)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        ScriptToken savedPosition = xlQQ;
        if (XOuq())
        {
            xlQQ = savedPosition;
        }
        else if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ))
        {
            return false;
        }
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Matches 42, 15, 134, 14 and XJvq, then an optional XPuq part and token 16. It combines the
    /// fixed token run of LookaheadFunction46 with the optional tail of LookaheadFunction38.
    /// </summary>
    private bool LookaheadFunction42()
    {
        if (JJScanToken(42)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(14)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        ScriptToken savedPosition = xlQQ;
        if (XPuq())
        {
            xlQQ = savedPosition;
        }
        else if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ))
        {
            return false;
        }
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Matches 43, 15, an XJvq rule, zero or more XQuq parts and token 16.
    /// </summary>
    private bool LookaheadFunction43()
    {
        if (JJScanToken(43)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        // Each pass saves xlQQ before trying XQuq. The first failing pass restores xlQQ and leaves
        // the loop, so token 16 is checked right after the last complete repetition. For example,
        // with two matching XQuq parts followed by 16, the third pass fails, xlQQ rewinds to the
        // 16 and the call returns false.
        while (true)
        {
            ScriptToken savedPosition = xlQQ;
            if (XQuq())
            {
                xlQQ = savedPosition;
                break;
            }
            // Between repetitions, the early-stop guard can end the whole check as a match before
            // the closing token is reached.
            if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        }
        if (JJScanToken(16)) return true;
        return false;
    }

    private bool LookaheadFunction65()
    {
        if (JJScanToken(65)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        ScriptToken savedPosition = xlQQ;
        if (XRuq())
        {
            xlQQ = savedPosition;
        }
        else if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ))
        {
            return false;
        }
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Same shape as LookaheadFunction63, with leading kind 54.
    /// </summary>
    private bool LookaheadFunction54()
    {
        if (JJScanToken(54)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Matches the fixed run 44, 15, 134, 16, with no nested rule.
    /// </summary>
    private bool LookaheadFunction44()
    {
        if (JJScanToken(44)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    private bool LookaheadFunction45()
    {
        if (JJScanToken(45)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(14)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Matches 46, 15, 134, 14, 134, 16, which is two 134 tokens separated by token 14 and no
    /// nested rule.
    /// </summary>
    private bool LookaheadFunction46()
    {
        if (JJScanToken(46)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(14)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    private bool LookaheadFunction47()
    {
        if (JJScanToken(47)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    private bool LookaheadFunction48()
    {
        if (JJScanToken(48)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (XJvq()) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(16)) return true;
        return false;
    }

    /// <summary>
    /// Matches 49, 15, 134, then zero or more XSuq parts and token 16. The loop below rewinds after
    /// the first failed XSuq in the same way as the loop in LookaheadFunction43.
    /// </summary>
    private bool LookaheadFunction49()
    {
        if (JJScanToken(49)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(15)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        if (JJScanToken(134)) return true;
        if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        while (true)
        {
            // Saving inside the loop matters. Only the start of the failing repetition is
            // restored, and the tokens consumed by earlier successful XSuq parts remain consumed.
            ScriptToken savedPosition = xlQQ;
            if (XSuq())
            {
                xlQQ = savedPosition;
                break;
            }
            if (xfQQ == 0 && ReferenceEquals(xlQQ, xhQQ)) return false;
        }
        if (JJScanToken(16)) return true;
        return false;
    }
}
