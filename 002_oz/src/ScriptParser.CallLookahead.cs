internal partial class ScriptParser
  {
    /// <summary>
    /// XMtq runs a fixed chain of six steps: JJScanToken(67), JJScanToken(15), XJvq,
    /// JJScanToken(14), XJvq, JJScanToken(16). The first step that returns true ends the method
    /// with true, and the later steps are skipped. When a step returns false, the guard that
    /// follows it either stops the chain with false or lets control move on to the next step.
    /// </summary>
    private bool XMtq()
    {
      if (this.JJScanToken(67))
      {
        return true;
      }
      // After a false step, this guard ends the method with false only when xfQQ is zero and xlQQ
      // equals xhQQ. If either part fails, control falls through to JJScanToken(15). Every step in
      // this file is followed by the same guard, so a maintainer adding a step should add the
      // guard too.
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      // XJvq starts from whatever xlQQ the earlier scans left. No position is saved or restored
      // around this call, so any movement of xlQQ inside XJvq carries into the JJScanToken(14)
      // that follows.
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      // The second XJvq also runs without a saved position, so it starts where JSScanToken(14)
      // left xlQQ. This pair of JJScanToken(14) and XJvq is what sets the six-step methods apart
      // from the four-step ones.
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      // This line is reached when all six steps returned false and no guard stopped the chain. The
      // result is false, the same as every guard exit.
      return false;
    }

    /// <summary>
    /// XNtq has the same layout as XMtq with one more repeat, eight steps in all: JJScanToken(68),
    /// JJScanToken(15), XJvq, then JJScanToken(14) and XJvq twice, then JJScanToken(16). A true
    /// from any step returns true at once.
    /// </summary>
    private bool XNtq()
    {
      if (this.JJScanToken(68))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      // This second pair of JJScanToken(14) and XJvq gives XNtq three XJvq calls instead of two.
      // XUtq, XVtq and XWtq share this eight-step layout.
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      // JJScanToken(16) is the closing step in every chain in this file that starts with
      // JJScanToken(15).
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// XOtq uses the six-step layout of XMtq, starting with JJScanToken(69): 69, 15, XJvq, 14,
    /// XJvq, 16.
    /// </summary>
    private bool XOtq()
    {
      if (this.JJScanToken(69))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// XPtq uses the six-step layout, starting with JJScanToken(70). The first step that returns
    /// true decides the result.
    /// </summary>
    private bool XPtq()
    {
      if (this.JJScanToken(70))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// XQtq uses the six-step layout, starting with JJScanToken(71). Two XJvq calls are separated
    /// by JJScanToken(14).
    /// </summary>
    private bool XQtq()
    {
      if (this.JJScanToken(71))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// XRtq uses a shorter four-step form: JJScanToken(72), JJScanToken(15), a single XJvq, then
    /// JJScanToken(16). There is no JJScanToken(14) step.
    /// </summary>
    private bool XRtq()
    {
      if (this.JJScanToken(72))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      // Here JJScanToken(16) directly follows the single XJvq. The chain therefore has four steps
      // and four guards, and it ends with false if none of the steps returns true.
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// XStq uses the four-step form starting with JJScanToken(73): 73, 15, XJvq, 16.
    /// </summary>
    private bool XStq()
    {
      if (this.JJScanToken(73))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// XTtq uses the four-step form starting with JJScanToken(74). It calls XJvq exactly once.
    /// </summary>
    private bool XTtq()
    {
      if (this.JJScanToken(74))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// XUtq uses the eight-step layout of XNtq, starting with JJScanToken(75). It calls XJvq three
    /// times, separated by two JJScanToken(14) steps.
    /// </summary>
    private bool XUtq()
    {
      if (this.JJScanToken(75))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// XVtq uses the eight-step layout, starting with JJScanToken(76). The steps are checked in
    /// order, and the first true result ends the method.
    /// </summary>
    private bool XVtq()
    {
      if (this.JJScanToken(76))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// XWtq uses the eight-step layout, starting with JJScanToken(77). This is the last eight-step
    /// method in the file.
    /// </summary>
    private bool XWtq()
    {
      if (this.JJScanToken(77))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// XXtq uses the four-step form starting with JJScanToken(78): 78, 15, XJvq, 16.
    /// </summary>
    private bool XXtq()
    {
      if (this.JJScanToken(78))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// XYtq uses the four-step form starting with JJScanToken(79).
    /// </summary>
    private bool XYtq()
    {
      if (this.JJScanToken(79))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// XZtq uses the six-step layout, starting with JJScanToken(80). It makes two XJvq calls with
    /// JJScanToken(14) between them.
    /// </summary>
    private bool XZtq()
    {
      if (this.JJScanToken(80))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// X1tq uses the six-step layout, starting with JJScanToken(81).
    /// </summary>
    private bool X1tq()
    {
      if (this.JJScanToken(81))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// X2tq uses the six-step layout, starting with JJScanToken(82).
    /// </summary>
    private bool X2tq()
    {
      if (this.JJScanToken(82))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// X3tq uses the six-step layout, starting with JJScanToken(83).
    /// </summary>
    private bool X3tq()
    {
      if (this.JJScanToken(83))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// X4tq uses the four-step form starting with JJScanToken(84). It makes a single XJvq call
    /// before JJScanToken(16).
    /// </summary>
    private bool X4tq()
    {
      if (this.JJScanToken(84))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// X5tq uses the four-step form starting with JJScanToken(85).
    /// </summary>
    private bool X5tq()
    {
      if (this.JJScanToken(85))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// X6tq uses the four-step form starting with JJScanToken(86).
    /// </summary>
    private bool X6tq()
    {
      if (this.JJScanToken(86))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// X7tq uses the four-step form starting with JJScanToken(87).
    /// </summary>
    private bool X7tq()
    {
      if (this.JJScanToken(87))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// X8tq uses the six-step layout, starting with JJScanToken(88). It makes two XJvq calls
    /// separated by JJScanToken(14).
    /// </summary>
    private bool X8tq()
    {
      if (this.JJScanToken(88))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// X9tq uses the four-step form starting with JJScanToken(89).
    /// </summary>
    private bool X9tq()
    {
      if (this.JJScanToken(89))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xauq uses the four-step form starting with JJScanToken(90).
    /// </summary>
    private bool Xauq()
    {
      if (this.JJScanToken(90))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xbuq uses the four-step form starting with JJScanToken(91).
    /// </summary>
    private bool Xbuq()
    {
      if (this.JJScanToken(91))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xcuq inverts the usual rule. Instead of stopping at the first true step, it runs five
    /// sub-checks (XJuq, XUuq, X6uq, Xhvq, Xsvq), each from the same saved position. It returns
    /// true only when all five return true. Any false result leads to false.
    /// </summary>
    private bool Xcuq()
    {
      // savedToken records xlQQ before the first sub-check. That lets each later sub-check restart
      // from this token, however far the previous one moved xlQQ.
      ScriptToken savedToken = this.xlQQ;
      if (this.XJuq())
      {
        // Restoring xlQQ here is required. Without it, XUuq would start wherever XJuq stopped
        // instead of at the same token as XJuq.
        this.xlQQ = savedToken;
        if (this.XUuq())
        {
          this.xlQQ = savedToken;
          if (this.X6uq())
          {
            this.xlQQ = savedToken;
            if (this.Xhvq())
            {
              this.xlQQ = savedToken;
              // Worked case: XJuq, XUuq, X6uq and Xhvq all return true. xlQQ is reset to
              // savedToken four times, and the result then depends only on Xsvq; true returns
              // true.
              if (this.Xsvq())
              {
                return true;
              }
              // After Xsvq returns false, both the guard and the final return give false. xlQQ is
              // not restored here, so it stays where Xsvq left it.
              if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
              {
                return false;
              }
            }
            else if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
            {
              return false;
            }
          }
          else if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
          {
            return false;
          }
        }
        else if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
        {
          return false;
        }
      }
      else if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        // If XJuq returns false, the nested sub-checks never run. The method ends with false
        // whether or not the guard holds, and xlQQ keeps the position XJuq left.
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xduq uses the four-step form starting with JJScanToken(92): 92, 15, XJvq, 16.
    /// </summary>
    private bool Xduq()
    {
      if (this.JJScanToken(92))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xeuq uses the four-step form starting with JJScanToken(93).
    /// </summary>
    private bool Xeuq()
    {
      if (this.JJScanToken(93))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xfuq has four parts: JJScanToken(94), JJScanToken(15) and XJvq, then a repeat loop over
    /// XTuq, then JJScanToken(16). A true from any of the first three steps, or from the closing
    /// scan, returns true at once.
    /// </summary>
    private bool Xfuq()
    {
      if (this.JJScanToken(94))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      ScriptToken savedToken;
      // The loop calls XTuq again and again from the current xlQQ. Each false result that passes
      // the guard leaves xlQQ where XTuq moved it and tries again. The first true result resets
      // xlQQ to the token before that attempt and leaves the loop.
      while (true)
      {
        // savedToken is refreshed on every pass. The reset after a true result therefore rewinds
        // only the last XTuq attempt, not the earlier ones that returned false.
        savedToken = this.xlQQ;
        if (this.XTuq())
        {
          this.xlQQ = savedToken;
          break;
        }
        // Example: XTuq returns false, false, then true. After the third call, xlQQ goes back to
        // its value just before that call, and JJScanToken(16) scans from there. If the guard
        // holds after either false result, the method returns false and JJScanToken(16) is never
        // reached.
        if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
        {
          return false;
        }
      }
      // This line is reached only through the break above. At that point xlQQ sits at the token
      // that came before the last XTuq call.
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xguq has the same shape as Xfuq: JJScanToken(95), JJScanToken(15), XJvq, a repeat loop, then
    /// JJScanToken(16). The loop uses XVuq instead of XTuq.
    /// </summary>
    private bool Xguq()
    {
      if (this.JJScanToken(95))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      ScriptToken savedToken;
      // The loop retries XVuq from the moving xlQQ. When XVuq returns true, xlQQ is rewound by one
      // attempt and the loop ends. When the guard holds after a false result, the method ends with
      // false.
      while (true)
      {
        savedToken = this.xlQQ;
        if (this.XVuq())
        {
          this.xlQQ = savedToken;
          break;
        }
        if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
        {
          return false;
        }
      }
      // The closing scan starts from the token XVuq was last called at.
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xhuq uses the six-step layout, starting with JJScanToken(96): 96, 15, XJvq, 14, XJvq, 16.
    /// </summary>
    private bool Xhuq()
    {
      if (this.JJScanToken(96))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(14))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xiuq uses the four-step form starting with JJScanToken(97).
    /// </summary>
    private bool Xiuq()
    {
      if (this.JJScanToken(97))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xjuq uses the four-step form starting with JJScanToken(98).
    /// </summary>
    private bool Xjuq()
    {
      if (this.JJScanToken(98))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xkuq uses the four-step form starting with JJScanToken(99).
    /// </summary>
    private bool Xkuq()
    {
      if (this.JJScanToken(99))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xluq uses the four-step form starting with JJScanToken(100). It is the last method with the
    /// JJScanToken(15), XJvq, JJScanToken(16) frame.
    /// </summary>
    private bool Xluq()
    {
      if (this.JJScanToken(100))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(15))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.XJvq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(16))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xmuq starts with XWuq rather than a token scan. A true from XWuq is the only way this method
    /// returns true.
    /// </summary>
    private bool Xmuq()
    {
      if (this.XWuq())
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      ScriptToken savedToken;
      // The loop repeats XXuq the same way the loops in Xfuq and Xguq repeat their checks. When
      // XXuq returns true, xlQQ is rewound by one attempt. After the loop the method returns false
      // however the loop ends, so the only lasting effect is the position left in xlQQ.
      while (true)
      {
        savedToken = this.xlQQ;
        if (this.XXuq())
        {
          this.xlQQ = savedToken;
          break;
        }
        if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
        {
          return false;
        }
      }
      // This line is reached only after XXuq returned true and xlQQ was restored. The result is
      // still false.
      return false;
    }

    /// <summary>
    /// Xnuq is a two-step chain: JJScanToken(131), then JJScanToken(18). It makes no XJvq call. A
    /// true from either scan returns true.
    /// </summary>
    private bool Xnuq()
    {
      if (this.JJScanToken(131))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      if (this.JJScanToken(18))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      // This line is reached after both scans returned false and neither guard stopped the chain.
      return false;
    }

    /// <summary>
    /// Xouq is a single step: it returns true exactly when JJScanToken(24) does. Otherwise it
    /// returns false whether or not the guard holds.
    /// </summary>
    private bool Xouq()
    {
      if (this.JJScanToken(24))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xpuq uses the single-step form for JJScanToken(25). Its result equals that scan's result.
    /// </summary>
    private bool Xpuq()
    {
      if (this.JJScanToken(25))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xquq uses the single-step form for JJScanToken(26).
    /// </summary>
    private bool Xquq()
    {
      if (this.JJScanToken(26))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xruq uses the single-step form for JJScanToken(50).
    /// </summary>
    private bool Xruq()
    {
      if (this.JJScanToken(50))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xsuq uses the single-step form for JJScanToken(51).
    /// </summary>
    private bool Xsuq()
    {
      if (this.JJScanToken(51))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xtuq uses the single-step form for JJScanToken(52).
    /// </summary>
    private bool Xtuq()
    {
      if (this.JJScanToken(52))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xuuq uses the single-step form for JJScanToken(53).
    /// </summary>
    private bool Xuuq()
    {
      if (this.JJScanToken(53))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xvuq uses the single-step form for JJScanToken(55).
    /// </summary>
    private bool Xvuq()
    {
      if (this.JJScanToken(55))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xwuq uses the single-step form for JJScanToken(56).
    /// </summary>
    private bool Xwuq()
    {
      if (this.JJScanToken(56))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xxuq uses the single-step form for JJScanToken(57).
    /// </summary>
    private bool Xxuq()
    {
      if (this.JJScanToken(57))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xyuq uses the all-must-pass shape of Xcuq with seven sub-checks: Xzvq, JJ3_11, XAvq, XBvq,
    /// XCvq, XDvq and XEvq. Each one starts from the same saved xlQQ. The method returns true only
    /// when all seven return true.
    /// </summary>
    private bool Xyuq()
    {
      // savedToken is taken once, before Xzvq. Every restore below returns xlQQ to this same
      // token, not to the position left by the previous sub-check.
      ScriptToken savedToken = this.xlQQ;
      if (this.Xzvq())
      {
        this.xlQQ = savedToken;
        // JJ3_11 is treated like the other sub-checks here. It runs from the restored token, and a
        // false result ends the method with false.
        if (this.JJ3_11())
        {
          this.xlQQ = savedToken;
          if (this.XAvq())
          {
            this.xlQQ = savedToken;
            if (this.XBvq())
            {
              this.xlQQ = savedToken;
              if (this.XCvq())
              {
                this.xlQQ = savedToken;
                if (this.XDvq())
                {
                  this.xlQQ = savedToken;
                  // Worked case: the first six sub-checks return true, so xlQQ is reset to
                  // savedToken six times. XEvq then runs from that token, and its result decides
                  // the method's result.
                  if (this.XEvq())
                  {
                    return true;
                  }
                  // After a false XEvq, both the guard and the final return give false. No restore
                  // follows, so xlQQ keeps the position XEvq left.
                  if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
                  {
                    return false;
                  }
                }
                else if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
                {
                  return false;
                }
              }
              else if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
              {
                return false;
              }
            }
            else if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
            {
              return false;
            }
          }
          else if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
          {
            return false;
          }
        }
        else if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
        {
          return false;
        }
      }
      else if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        // If Xzvq returns false, none of the other six sub-checks run, and the method ends with
        // false either way.
        return false;
      }
      return false;
    }

    /// <summary>
    /// Xzuq uses the single-step form for JJScanToken(58). It returns true only when that scan
    /// does.
    /// </summary>
    private bool Xzuq()
    {
      if (this.JJScanToken(58))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// XAuq uses the single-step form for JJScanToken(59). It returns false otherwise, whether or
    /// not xfQQ is zero and xlQQ equals xhQQ.
    /// </summary>
    private bool XAuq()
    {
      if (this.JJScanToken(59))
      {
        return true;
      }
      if (this.xfQQ == 0 && this.xlQQ == this.xhQQ)
      {
        return false;
      }
      return false;
    }
  }
