/*
 * Turns a Double into text. Mode 0 pushes Double.ToString unchanged. Mode 1 passes that text
 * through Remove_E, which expands exponent notation into plain digits and trims trailing
 * fractional zeros. Remove_E works only on the string: it finds 'E' or 'e', parses the exponent,
 * and moves the decimal point by padding with zeros.
 */
using System;
using Parser = ScriptParser;
using ScriptException = Error;

class JJTstrdouble: SimpleNode {
  public static String Remove_E(String str) {
    Int32 index = str.IndexOf('E');
    if (index < 0) index = str.IndexOf('e');
    if (index == -1) {
      // Without an exponent, trailing zeros after a '.' are cut and a bare trailing point gets one
      // zero back: "2.500" becomes "2.5" and "3.00" becomes "3.0".
      if (str.IndexOf('.') < 0) return str;
      for (Int32 i=str.Length-1; i>=0; i--) {
	if (str[i] == '0') str = str.Substring(0, i);
	else if (str[i] == '.') {
	  str += "0";
	  break;
	} else break;
      }
      return str;
    }

    Int32 E = Int32.Parse(str.Substring(index+1));
    // A one-digit mantissa such as "5E+20" gets ".0" inserted, so the later Substring calls can
    // always skip one digit and a point.
    if (index == (str[0] == '-' ? 2 : 1)) {
      str = str.Insert(index, ".0");
      index += 2;
    }
    String result = "";
    // For a positive exponent, "1.5E+20" gives the digits "15" followed by 19 zeros. If the
    // exponent is smaller than the count of fraction digits, the point is placed inside the digits
    // instead.
    if (E > 0) {
      result += str[0];
      if (str[0] == '-') {
	result += str[1];
	result += str.Substring(3, index-3);
      } else {
	result += str.Substring(2, index-2);
      }
      if (str[0] == '-') {
	if (E-index+3 >= 0) {
	  for (Int32 i=0; i<E-(index-3); i++) {
	    result += "0";
	  }
	} else {
	  String result1 = "";
	  String result2 = "";
	  result1 = result.Substring(0, E+2);
	  result2 = result.Substring(E+2);
	  result  = result1 + "." + result2;
	}
      } else {
	if (E-index+2 >= 0) {
	  for (Int32 i=0; i<E-(index-2); i++) {
	    result += "0";
	  }
	} else {
	  String result1 = "";
	  String result2 = "";
	  result1 = result.Substring(0, E+1);
	  result2 = result.Substring(E+1);
	  result  = result1 + "." + result2;
	}
      }
    } else {
      if (str[0] == '-') {
	result += "-";
	str = str.Substring(1);
	index--;
      }
      result += "0.";
      // For an exponent of zero or below, "1.5E-05" becomes "0." plus four zeros plus "15", which
      // is "0.000015".
      for (Int32 i=E+1; i<0; i++) {
	result += "0";
      }
      result += str[0];
      result += str.Substring(2, index-2);
      for (Int32 i=result.Length-1; i>=0; i--) {
	if (result[i] != '0') break;
	result = result.Substring(0, i);
      }
    }
    return result;
  }

  public JJTstrdouble(int id) : base(id) { }

  public JJTstrdouble(Parser p, int id) : base(p, id) { }

  public override void Interpret() {
    JJTGetChild(0).Interpret();
    JJTGetChild(1).Interpret();
    Object result1 = xyOQ.x4PQ.Pop();
    Object result0 = xyOQ.x4PQ.Pop();

    if (result1 is Int32) {
      if (result0 is Double) {
	if ((Int32)result1 == 1) xyOQ.x4PQ.Push(Remove_E(((Double)result0).ToString()));
	else if ((Int32)result1 == 0) xyOQ.x4PQ.Push(((Double)result0).ToString());
	else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : strdouble :  second arguement must be 0 or 1 : " + result1);
      } else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : strdouble :  first arguement must be double : " + result0);
    } else throw new ScriptException(xANQ, x1dQ, 2, xyOQ.xpQ + " : strdouble :  seconde arguement must be Integer : " + result1);
  }
}
