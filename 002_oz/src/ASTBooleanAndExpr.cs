/*
 * Evaluates a short-circuit AND on the operand stack. The left child is interpreted and popped. If
 * it is false, false is pushed and the right child is never interpreted. If it is true, the right
 * child is interpreted and its value pushed. A non-bool on either side throws an Error.
 */
using System;
using UtilParser = ScriptParser;


internal class ASTBooleanAndExpr : SimpleNode
{
  public ASTBooleanAndExpr(int id) : base(id)
  {
  }

  public ASTBooleanAndExpr(UtilParser p, int id) : base(p, id)
  {
  }

  public override void Interpret()
  {
    JJTGetChild(0).Interpret();

    Object tmp = xyOQ.x4PQ.Pop();

    // Short Circuit Expr, && need not evaluate right child

    if (tmp is bool)
    {
      if (!((bool)tmp))
      {
        xyOQ.x4PQ.Push(false);


      }
      else
      {
        JJTGetChild(1).Interpret();

        Object tmp1 = xyOQ.x4PQ.Pop();

        if (tmp1 is bool)
        {
          // With a true left side the result equals the right operand, so it is pushed back as it
          // is.
          xyOQ.x4PQ.Push((bool)tmp1);
        }
        else
        {
          throw new Error(xANQ, x1dQ, Error.UTILITY_NON_CAST_TYPE, xyOQ.xpQ + ":operands must be boolean for '&&': ", tmp, " && ", tmp1);
        }
      }
    }
    else
    {
      throw new Error(xANQ, x1dQ, Error.UTILITY_NON_CAST_TYPE, xyOQ.xpQ + ":operands must be boolean for '&&': ", tmp, " && ", "...");
    }
  }
}
