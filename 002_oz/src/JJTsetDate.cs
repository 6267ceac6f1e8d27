/*
 * Evaluates a DateTime child, then an Int32 child, and pushes a new DateTime with one component
 * replaced. The field value selects the component: 1 is year, 2 month, 5 day, 11 hour, 12 minute
 * and 13 second. Field 7 is refused, and any other field value rebuilds the same date.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTsetDate: SimpleNode {
  public int field = -1;

  public JJTsetDate(int id) : base(id) { }

  public JJTsetDate(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    Object first = xyOQ.x4PQ.Pop();
    if (!(first is DateTime)) throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + ": setDate: 1th argument must be 'Date' type: '" + first + "'");

    DateTime date = (DateTime)first;
    Int32 year    = date.Year;
    Int32 month   = date.Month;
    Int32 day     = date.Day;
    Int32 hour    = date.Hour;
    Int32 minute  = date.Minute;
    Int32 second  = date.Second;

    JJTGetChild(1).Interpret();
    Object arg1 = xyOQ.x4PQ.Pop();
    if (!(arg1 is Int32)) throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + ": setDate: 3th argument must be 'int' type: '" + arg1 + "'");

    Int32 value = (Int32)arg1;
    // Only the month gets a range check here; other bad values, such as day 31 in April, make the
    // DateTime constructor throw ArgumentOutOfRangeException.
    if (field == 2 && (value < 1 || value > 12)) throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + ": setDate: illigal month(1..12) value '" + arg1 + "'");

    switch (field) {
      case 7:  throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + ": setDate: to set day_of_week is not allowed '" + arg1 + "'");
      case 1:  year   = value;        break;
      case 5:  day    = value;        break;
      case 2:  month  = value;        break;
      case 11: hour   = value;        break;
      case 12: minute = value;        break;
      case 13: second = value;        break;
    }

    // Rebuilding from components drops milliseconds and gives a Kind of Unspecified.
    xyOQ.x4PQ.Push(new DateTime(year, month, day, hour, minute, second));
  }
}
