/*
 * Looks up strVar in xyOQ.x6PQ. When the entry's xHQ is 1, 2 or 3, it prompts on the console and
 * stores a parsed Boolean, Int32 or Double into xYOQ. The entry is then written back and xYOQ is
 * pushed. For any other xHQ there is no prompt, and the existing value is pushed.
 */
using System;
using Parser = ScriptParser;
using VarObject = z1hZ;

class JJTVarasg: SimpleNode {
  internal String strVar;

  public JJTVarasg(int id) : base(id) {}

  public JJTVarasg(Parser p, int id) : base(p, id) {}

  public override void Interpret() {
    VarObject ptr = (VarObject)xyOQ.x6PQ[strVar];
    if (ptr == null) throw new Error(xANQ, x1dQ, 2, xyOQ.xpQ + " : Undefined variable :  " + strVar);

    switch (ptr.xHQ) {
      case 1:
	Console.Out.Write(xyOQ.xpQ + " : Input value for '" + strVar + "' (boolean) :  ");
	Console.Out.Flush();

	char[] buffer=new char [64];

	try {
	  // One Read takes at most 64 characters: "42\r\n" gives a count of 4 and Trim leaves "42". A
	  // parse failure is only printed, so xYOQ keeps its previous value and that value is pushed.
	  Int32 count = Console.In.Read( buffer, 0, buffer.Length );
	  ptr.xYOQ = Boolean.Parse(new String(buffer, 0, count).Trim());
	} catch (Exception e) { Console.Out.WriteLine(xyOQ.xpQ + " : Excetion  :  " + e.Source); }
	break;
      case 2:
	Console.Out.Write(xyOQ.xpQ + " : Input value for '" + strVar + "' (integer) :  ");
	Console.Out.Flush();

	buffer=new char [64];

        try {
	  Int32 count = Console.In.Read( buffer, 0, buffer.Length );
	  ptr.xYOQ = Int32.Parse(new String(buffer, 0, count).Trim());
	} catch (Exception e) { Console.Out.WriteLine(xyOQ.xpQ + " : Excetion  :  " + e.Source); }
	break;
      case 3:
  	Console.Out.Write(xyOQ.xpQ + " : Input value for '" + strVar + "' (float) :  ");
	Console.Out.Flush();

	buffer=new char [64];

	try {
	  Int32 count = Console.In.Read( buffer, 0, buffer.Length );
	  ptr.xYOQ = Double.Parse(new String(buffer, 0, count).Trim());
	} catch (Exception e) { Console.Out.WriteLine(xyOQ.xpQ + " : Excetion  :  " + e.Source); }
	break;
    }

    xyOQ.x6PQ[strVar] = ptr;
    xyOQ.x4PQ.Push(ptr.xYOQ);
  }
}
