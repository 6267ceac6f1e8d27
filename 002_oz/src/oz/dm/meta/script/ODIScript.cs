using System;
using System.IO;
using oz.dm.mid;

namespace oz.dm.meta.script
{
	/// <summary>
	/// Runs one OZ-script text of a data module (calculated field, scripted query or condition,
	/// shadow data set condition) with the parser ScriptParser: Compile parses the text into a tree once,
	/// Interpret runs the tree, and the results are read with GetResult (the value given to
	/// setFieldData), Evaluate (the text given to setQueryString) and GetVariable.
	/// </summary>
	internal class ODIScript
	{
		private readonly OZDataModule m_dataModule;
		private readonly ClientDataSet m_dataSet;
		private readonly string m_name;
		private readonly string m_code;
		private ScriptParser m_parser;
		private Node m_root;

		/// <param name="_dataModule">data module whose data sets the script reads</param>
		/// <param name="_dataSet">current client data set, or null</param>
		/// <param name="_name">script name, prefix of error messages</param>
		/// <param name="_code">script text; a calculated-field text starts with '!'</param>
		public ODIScript(OZDataModule _dataModule, ClientDataSet _dataSet, string _name, string _code)
		{
			m_dataModule = _dataModule;
			m_dataSet = _dataSet;
			m_name = _name;
			m_code = _code;
		}

		/// <summary>The parser, which also holds the run-time state (stack, symbols).</summary>
		public ScriptParser ScriptRuntime
		{
			get { return m_parser; }
		}

		/// <summary>
		/// Parses the text. Throws OZParseException on a syntax error.
		/// </summary>
		public void Compile()
		{
			string code = m_code == null ? string.Empty : m_code;
			// The '!' that marks a calculated-field script is not part of the language.
			if (code.Length > 0 && code[0] == '!')
			{
				code = code.Substring(1);
			}
			ScriptParser parser = new ScriptParser(new StringReader(code));
			parser.xpQ = m_name;
			parser.xWPQ = m_dataModule;
			parser.xIPQ = m_dataSet;
			// Server-side scripts: setQueryString() is allowed, and setFieldData() in calculated
			// fields.
			parser.xRPQ = true;
			parser.xOPQ = m_name != null && m_name.StartsWith("CalculatedField");
			parser.XPrq();
			m_root = parser.RootNode;
			m_parser = parser;
		}

		/// <summary>
		/// Runs the parsed tree once, compiling first if needed. Declared variables keep their
		/// values between runs.
		/// </summary>
		public void Interpret()
		{
			if (m_root == null)
			{
				Compile();
			}
			m_parser.x4PQ.Clear();
			m_parser.returnValue = null;
			m_root.Interpret();
		}

		/// <summary>
		/// Value of the last run: the setFieldData() argument, else the value left on the stack.
		/// </summary>
		public object GetResult()
		{
			if (m_parser == null)
			{
				return null;
			}
			if (m_parser.returnValue != null)
			{
				return m_parser.returnValue;
			}
			return m_parser.x4PQ.Count > 0 ? m_parser.x4PQ.Peek() : null;
		}

		/// <summary>
		/// Text of the last run: the setQueryString() argument, else the result as text.
		/// </summary>
		public string Evaluate()
		{
			if (m_parser == null)
			{
				return null;
			}
			if (m_parser.queryString != null)
			{
				return m_parser.queryString;
			}
			object result = GetResult();
			return result == null ? null : result.ToString();
		}

		/// <summary>
		/// Runs the script and returns its text (Interpret, then Evaluate).
		/// </summary>
		public string GetOZScript()
		{
			Interpret();
			return Evaluate();
		}

		/// <summary>
		/// Current value of a declared local variable, or null when no such variable exists.
		/// </summary>
		public object GetVariable(string _name)
		{
			if (m_parser == null)
			{
				return null;
			}
			z1hZ symbol = (z1hZ)m_parser.x6PQ[_name];
			return symbol == null ? null : symbol.xYOQ;
		}
	}
}
