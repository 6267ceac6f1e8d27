/*
 * Holds one expression that is either a constant string or a named function with a single
 * argument, marked by Kind. Prefix and postfix strings are set afterwards through their
 * properties.
 */
using System.Xml.Xsl;
using valnolin.framework.util;

internal class XmlSetExpression {
  public const int KindConst = 0x1;
  public const int KindFunction = 0x2;
  private int kind;
  private string constValue;
  private string functionName;
  private string functionArgument;
  private string prefix;
  private string postfix;

  public XmlSetExpression(string constNode) {
    kind = KindConst;
    constValue = constNode;
  }

  /// <summary>
  /// Only the function fields and Kind are set here, so Const stays null; the constant constructor
  /// likewise leaves the function fields null.
  /// </summary>
  public XmlSetExpression(string name, string arg) {
    kind = KindFunction;
    functionName = name;
    functionArgument = arg;
  }

  public string Const {
    get { return constValue; }
  }

  public string FunctionName {
    get { return functionName; }
  }

  public string FunctionArgument {
    get { return functionArgument; }
  }

  public int Kind {
    get { return kind; }
  }

  public string Prefix {
    get { return prefix; }
    set { prefix = value; }
  }

  public string Postfix {
    get { return postfix; }
    set { postfix = value; }
  }
}
