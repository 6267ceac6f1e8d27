using System;
using zjhZ = SimpleNode;
using zsjZ = Error;

/// <summary>
/// SOstrshift node (id 95) of the OZ-script parser: strshift(string, count). Pushes the string
/// rotated left by count characters; a negative count rotates right.
/// </summary>
internal class z8iZ : zjhZ
{
	public z8iZ(int _id) : base(_id)
	{
	}

	public z8iZ(ScriptParser _parser, int _id) : base(_parser, _id)
	{
	}

	public override void Interpret()
	{
		JJTGetChild(0).Interpret();
		JJTGetChild(1).Interpret();
		object count = xyOQ.x4PQ.Pop();
		object text = xyOQ.x4PQ.Pop();
		if (!(text is string))
		{
			throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : strshift :  1th argument must be string :  ", text, null, null);
		}
		if (!(count is int))
		{
			throw new zsjZ(xANQ, x1dQ, 2, xyOQ.xpQ + " : strshift :  2th argument must be int :  ", count, null, null);
		}
		string str = (string)text;
		if (str.Length == 0)
		{
			xyOQ.x4PQ.Push(str);
			return;
		}
		int shift = (int)count % str.Length;
		if (shift < 0)
		{
			shift += str.Length;
		}
		xyOQ.x4PQ.Push(str.Substring(shift) + str.Substring(0, shift));
	}
}
