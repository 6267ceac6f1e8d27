using System;
using System.Collections;
using System.IO;
using zljZ = Node;
using zzbZ = oz.dm.mid.ClientDataSet;

/// <summary>
/// State of the OZ-script parser ScriptParser (the part the generated files use but do not declare): the
/// JavaCC token plumbing, the tree state, and the run-time state the nodes read through xyOQ.
/// </summary>
internal partial class ScriptParser
{
	// Tree and token plumbing.
	internal ParserTreeState xUPQ = new ParserTreeState();
	internal SimpleCharStream xmQQ;
	internal zvjZ x7PQ;
	internal ScriptToken x1cQ;		// current token
	private ScriptToken xTPQ;		// next token (peek)
	private ScriptToken xlQQ;		// scan position
	private ScriptToken xhQQ;		// last scanned position
	private int xjQQ = -1;		// kind of the next token, -1 when not fetched
	private int xdQQ;		// count of consumed tokens
	private int xcQQ;
	private int xeQQ = -1;		// kind a failed consume expected
	private int xfQQ;		// lookahead budget
	private bool xkQQ;		// rescanning
	private bool xVPQ;		// looking ahead
	private readonly int[] xgQQ = new int[46];
	private readonly ScriptParser.JJCalls[] x8PQ = new ScriptParser.JJCalls[12];
	private readonly ArrayList xaQQ = new ArrayList();
	private int[] xbQQ;
	private readonly int[] xiQQ = new int[100];
	private int x9PQ;
	// Expected-token masks per choice point; left empty, so errors list only the failed kind.
	private static readonly int[] xBPQ = new int[46];
	private static readonly int[] xCPQ = new int[46];
	private static readonly int[] xDPQ = new int[46];
	private static readonly int[] xEPQ = new int[46];
	private static readonly int[] xFPQ = new int[46];

	// Run-time state.
	/// <summary>Values set by setglobal(), shared by every script; keys are xYPQ + name.</summary>
	internal static Hashtable xAPQ = Hashtable.Synchronized(new Hashtable());
	internal Stack x4PQ = new Stack();		// operand stack
	internal Hashtable x6PQ = new Hashtable();	// local symbols (z1hZ)
	internal Hashtable xNPQ = new Hashtable();	// global symbols (zYhZ)
	internal string xpQ;				// script name, prefix of messages
	internal string xYPQ = string.Empty;	// key prefix of xAPQ
	internal zzbZ xIPQ;				// current client data set
	internal oz.dm.meta.OZDataModule xWPQ;	// data module
	internal string[] xZPQ;			// known "odi.dataset.field" names, null for no check
	internal string[] x3PQ;			// ARG_SF: parameter names
	internal string[] x5PQ;			// ARG_SV: parameter values
	internal string[] xHPQ;			// ARG_DF: data parameter names
	internal string[] xKPQ;			// ARG_DV: data parameter values
	internal string xLPQ;			// ARG_EXT value
	// Placement flags: which built-ins the current component allows.
	internal bool xGPQ;		// undefined globals are errors
	internal bool xJPQ;		// globals not allowed
	internal bool xOPQ;		// setFieldData allowed (calculated field)
	internal bool xPPQ = true;	// shape-only functions allowed
	internal bool xQPQ = true;	// link functions allowed
	internal bool xRPQ;		// unknown data set names are errors
	internal int x1PQ;		// setFieldData calls
	internal int x2PQ;		// setQueryString calls
	internal string queryString;	// set by setQueryString()
	internal object returnValue;	// set by setFieldData(), the result of a calculated field

	public ScriptParser(TextReader _reader)
	{
		xmQQ = new SimpleCharStream(_reader, 1, 1);
		x7PQ = new zvjZ(xmQQ);
		Init();
	}

	public ScriptParser(Stream _stream) : this(new StreamReader(_stream))
	{
	}

	public ScriptParser(zvjZ _tokenManager)
	{
		x7PQ = _tokenManager;
		Init();
	}

	private void Init()
	{
		x1cQ = new ScriptToken();
		xjQQ = -1;
		xdQQ = 0;
		for (int i = 0; i < 46; i++)
		{
			xgQQ[i] = -1;
		}
		for (int i = 0; i < x8PQ.Length; i++)
		{
			x8PQ[i] = new ScriptParser.JJCalls();
		}
	}

	/// <summary>The tree built by the last parse.</summary>
	internal zljZ RootNode
	{
		get { return xUPQ.RootNode(); }
	}
}
