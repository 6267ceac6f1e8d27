/*
 * Evaluates both children, pops two values and pushes true when they differ. Int32 and Double
 * compare numerically across the two types. Boolean, String and DateTime compare only against
 * their own type, and mixing a number with a Boolean or String throws ScriptException. OZNull,
 * aliased as JJTNow, is unequal to every other value and equal only to another OZNull.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;
using JJTNow = OZNull;

class JJTNotEqual: SimpleNode {
  public JJTNotEqual(int id) : base(id) { }

  public JJTNotEqual(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    JJTGetChild(1).Interpret();
    Object result0 = xyOQ.x4PQ.Pop();
    Object result1 = xyOQ.x4PQ.Pop();

    if (result1 is Int32) {
      // Comparing Int32 with Double widens the integer, so 3 != 3.0 pushes false.
      if      (result0 is Int32)   { xyOQ.x4PQ.Push(!((Int32)result1 == (Int32)result0)); return; }
      else if (result0 is Double)  { xyOQ.x4PQ.Push(!((Int32)result1 == (Double)result0)); return; }
      else if (result0 is Boolean) throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality test between int and boolean :  ", result0, " != ", result1);
      else if (result0 is String)  throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality test between int and string :  ", result0, " != ", result1);
      else if (result0 is JJTNow)  { xyOQ.x4PQ.Push(true); return; }
    } else if (result1 is Double) {
      if      (result0 is Int32)   { xyOQ.x4PQ.Push(!((Double)result1 == (Int32)result0)); return; }
      else if (result0 is Double)  { xyOQ.x4PQ.Push(!((Double)result1 == (Double)result0)); return; }
      else if (result0 is Boolean) throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality test between double and booean :  ", result0, " != ", result1);
      else if (result0 is String)  throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality test between double and string :  ", result0, " != ", result1);
      else if (result0 is JJTNow)  { xyOQ.x4PQ.Push(true); return; }
    } else if (result1 is Boolean) {
      if      (result0 is Boolean) xyOQ.x4PQ.Push(!((Boolean)result1 == (Boolean)result0));
      else if (result0 is JJTNow)  xyOQ.x4PQ.Push(true);
      else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality test between boolean and non-boolean", result0, " != ", result1);
      // This branch returns after any push, so it never reaches the final throw.
      return;
    } else if (result1 is String) {
      // String.Equals is ordinal and case-sensitive, so "A" != "a" pushes true.
      if      (result0 is String) xyOQ.x4PQ.Push(!((String)result1).Equals((String)result0));
      else if (result0 is JJTNow) xyOQ.x4PQ.Push(true);
      else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality test between string and non-string", result0, " != ", result1);
      return;
    } else if (result1 is DateTime) {
      // DateTime.Equals compares Ticks only, so two values with the same reading but a different
      // Kind count as equal.
      if      (result0 is DateTime) xyOQ.x4PQ.Push(!((DateTime)result1).Equals((DateTime)result0));
      else if (result0 is JJTNow)   xyOQ.x4PQ.Push(true);
      else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality test is not allowed between Date and non-Date", result0, " != ", result1);
      return;
    } else if (result1 is JJTNow) {
      // Two OZNull values are equal, which makes this the only path where OZNull yields false.
      if (result0 is JJTNow) xyOQ.x4PQ.Push(false);
      else                   xyOQ.x4PQ.Push(true);
      return;
    }

    // Reached for left types not listed, and also when an Int32 or Double left side meets an
    // unlisted right type such as DateTime, because those branches fall through without returning.
    throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : equality test invalid type : ", result1, " != ", result0);
  }
}
