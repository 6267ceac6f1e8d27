/*
 * Adds two values on the parser's operand stack x4PQ. It interprets the left child, then the right
 * child, pops both results, and pushes a sum chosen by their runtime types. Int plus int stays
 * int, and any double makes the result double. A bool counts as 1 or 0 when added to a number. Two
 * strings concatenate. Any other pairing throws an Error, with xANQ and x1dQ passed as its line
 * and column.
 */
using System;
using UtilParser = ScriptParser;

internal class ASTBinaryArithOpExpr : SimpleNode
{
  public ASTBinaryArithOpExpr(int id) : base(id)
  {
  }

  public ASTBinaryArithOpExpr(UtilParser p, int id) : base(p, id)
  {
  }

  public override void Interpret()
  {
    JJTGetChild(0).Interpret();

    JJTGetChild(1).Interpret();

    // The right operand is popped first because child 1 was interpreted last and sits on top of
    // the stack; swapping these pops would reverse the order of string concatenation.
    Object op2 = xyOQ.x4PQ.Pop();
    Object op1 = xyOQ.x4PQ.Pop();

    if (op1 is int)
    {
      if (op2 is int)
      {
        xyOQ.x4PQ.Push((int)op1 + (int)op2);
        return;
      }
      else if (op2 is double)
      {
        xyOQ.x4PQ.Push((int)op1 + (double)op2);
        return;
      }
      else if (op2 is bool)
      {
        // For example 3 + true pushes the int 4, while 3 + 0.5 above pushes the double 3.5.
        xyOQ.x4PQ.Push((int)op1 + ((bool)op2 ? 1 : 0));
        return;
      }
      else if (op2 is String)
      {
        throw new Error(xANQ, x1dQ, Error.UTILITY_NON_CAST_TYPE, xyOQ.xpQ + ":string addtion with nonstring type: ", op1, " + ", op2);
      }
    }
    else if (op1 is double)
    {
      if (op2 is int)
      {
        xyOQ.x4PQ.Push((double)op1 + (int)op2);
        return;
      }
      else if (op2 is double)
      {
        xyOQ.x4PQ.Push((double)op1 + (double)op2);
        return;
      }
      else if (op2 is bool)
      {
        xyOQ.x4PQ.Push((double)op1 + ((bool)op2 ? 1.0 : 0.0));
        return;
      }
      else if (op2 is String)
      {
        throw new Error(xANQ, x1dQ, Error.UTILITY_NON_CAST_TYPE, xyOQ.xpQ + ":string addition with nonstring type: ", op1, " + ", op2);
      }
    }
    else if (op1 is bool)
    {
      if (op2 is int)
      {
        xyOQ.x4PQ.Push(((bool)op1 ? 1 : 0) + (int)op2);
        return;
      }
      else if (op2 is double)
      {
        xyOQ.x4PQ.Push(((bool)op1 ? 1.0 : 0.0) + (double)op2);
        return;
      }
      else if (op2 is bool)
      {
        throw new Error(xANQ, x1dQ, Error.UTILITY_NON_CAST_TYPE, xyOQ.xpQ + ":addition between boolean type: ", op1, " + ", op2);
      }
      else if (op2 is String)
      {
        throw new Error(xANQ, x1dQ, Error.UTILITY_NON_CAST_TYPE, xyOQ.xpQ + ":string addition with nonstring type: ", op1, " + ", op2);
      }
    }
    else if (op1 is String)
    {
      if (op2 is String)
      {
        xyOQ.x4PQ.Push((string)op1 + (string)op2);
        return;
      }
      else
      {
        throw new Error(xANQ, x1dQ, Error.UTILITY_NON_CAST_TYPE, xyOQ.xpQ + ":string addition with nonstring type: ", op1, " + ", op2);
      }
    }
    // Reached for null or unlisted types such as long, including an int or double on the left with
    // such a right operand.
    throw new Error(xANQ, x1dQ, Error.UTILITY_NON_CAST_TYPE, xyOQ.xpQ + ":addition invalid type: ", op1, " + ", op2);
  }
}
