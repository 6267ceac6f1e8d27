/*
 * Evaluates one child that must yield a String and pushes that text parsed as a DateTime. When the
 * str field is set, it is used as an exact format pattern under the invariant culture. When zoneid
 * is set, the parsed time is converted to universal time and handed to ToLocalTime on the zone
 * that OZTimeZone.GetTimeZone returns.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;
using OZDateTime = OZTimeZone;

class JJTParseDate: SimpleNode {
  public String str    = null;
  public String zoneid = null;

  public JJTParseDate(int id) : base(id) { }

  public JJTParseDate(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();

    String arg0  = null;
    Object first = xyOQ.x4PQ.Pop();
    if (!((arg0 = first as String) is String)) throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " :  parseDate :  1th argument must be String :  '" + first + "'");

    try {
      // Without a pattern DateTime.Parse uses the current culture; parse failures reach the catch below.
      DateTime time0 = str == null ? DateTime.Parse(arg0) : DateTime.ParseExact(arg0, str, System.Globalization.CultureInfo.InvariantCulture);
      
      if (zoneid != null) time0 = OZDateTime.GetTimeZone(zoneid).ToLocalTime(time0.ToUniversalTime());
      
      xyOQ.x4PQ.Push(time0);
    } catch (Exception e) {
      // Any parse or zone failure is wrapped, with the original exception text appended.
      throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " :  parseDate :  " + e);
    }
  }
}
