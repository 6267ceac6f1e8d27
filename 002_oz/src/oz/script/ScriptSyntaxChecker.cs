using System.Collections;
using System.IO;
using oz.dm.meta;
using oz.dm.mid;
using oz.framework.cp;

namespace oz.script
{
	/// <summary>
	/// Checks one script (a report component's script or a calculated field) with the OZ-script
	/// parser ScriptParser before it is stored: a syntax error is thrown as ScriptParseException at the
	/// token where it was found, a lexical one as ScriptLexicalException. Components checked with
	/// one m_loadedScriptComponents table share their global variables, so a global declared again
	/// by another component is an error.
	/// </summary>
	internal class ScriptSyntaxChecker
	{
		/// <summary>Options of one check; FrameworkRequestScript sets them per component.</summary>
		internal class Options
		{
			internal Hashtable m_loadedScriptComponents;
			internal string[] m_arrIgnoredScannedFunctions;
			internal bool m_bLoadFieldsOnly;
			internal bool m_bLoadedComponent;
			internal bool m_bCheckDup;
			internal bool m_bIgnoredUsingFunction;
			internal bool m_bForDebug;
			internal bool m_bIgnoredParam;
		}

		internal Options m_options = new Options();
		private readonly object m_dataModule;
		private readonly object m_dataSet;
		private readonly string m_componentName;
		private readonly string m_code;

		/// <param name="_dataModule">data module of the script, or null for a report script</param>
		/// <param name="_dataSet">current data set, or null</param>
		/// <param name="_componentName">component the script belongs to</param>
		/// <param name="_code">script text</param>
		internal ScriptSyntaxChecker(object _dataModule, object _dataSet, string _componentName, string _code)
		{
			m_dataModule = _dataModule;
			m_dataSet = _dataSet;
			m_componentName = _componentName;
			m_code = _code == null ? string.Empty : _code;
		}

		/// <summary>Runs the check; returns normally when the script is well formed.</summary>
		internal void Check()
		{
			// The '!' that marks a calculated-field script is not part of the language.
			ScriptParser parser = new ScriptParser(new StringReader(m_code.StartsWith("!") ? " " + m_code.Substring(1) : m_code));
			parser.xpQ = m_componentName;
			parser.xWPQ = m_dataModule as OZDataModule;
			parser.xIPQ = m_dataSet as ClientDataSet;
			// Globals are shared by the components checked together (m_bCheckDup): the parser
			// itself refuses a global declared again under another component name, and one used
			// but declared nowhere.
			if (m_options.m_bCheckDup && m_options.m_loadedScriptComponents != null)
			{
				parser.xNPQ = m_options.m_loadedScriptComponents;
				parser.xGPQ = true;
			}
			// Known "dataset.field" names; without them data set references are not checked.
			parser.xZPQ = m_options.m_arrIgnoredScannedFunctions;
			parser.xRPQ = m_options.m_arrIgnoredScannedFunctions != null;
			// A calculated field (checked alone) may call setFieldData() but no shape or link
			// function; a report component the other way round.
			parser.xOPQ = m_options.m_bLoadedComponent;
			parser.xPPQ = !m_options.m_bIgnoredUsingFunction;
			parser.xQPQ = !m_options.m_bIgnoredUsingFunction;
			try
			{
				parser.XPrq();
			}
			catch (OZParseException e)
			{
				ScriptToken at = e.currentToken;
				// The generated form names the last good token; the error is at the next one.
				if (e.expectedTokenSequences != null && at != null && at.xXcQ != null)
				{
					at = at.xXcQ;
				}
				throw new ScriptParseException(e.GetParseMessage(), newToken(at));
			}
		}

		private static Token newToken(ScriptToken _token)
		{
			Token token = new Token();
			if (_token != null)
			{
				token.Kind = _token.xsVQ;
				token.BeginLine = _token.xoVQ;
				token.BeginColumn = _token.xpVQ;
				token.EndLine = _token.EndLine;
				token.EndColumn = _token.xBQ;
				token.Position = _token.Position;
				token.Image = _token.xuVQ;
			}
			return token;
		}
	}
}
