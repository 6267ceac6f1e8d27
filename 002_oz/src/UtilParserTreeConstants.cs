/// <summary>
/// Node-kind ids for the parse tree, together with their printable names. Each constant's value is
/// the index of that node's name in jjtNodeName, which SimpleNode.ToString reads with a node's id.
/// The ids run from 0 to 123 with no gaps, and the array holds one name per id.
/// </summary>
internal struct UtilParserTreeConstants
{
  /// <summary>
  /// Constants up to the block at 114 are listed by name, not by value; JJTADDNODE = 14 matches
  /// jjtNodeName[14], "AddNode".
  /// </summary>
  public const int JJTADDNODE = 14;
  /// <summary>
  /// Operator ids run from 3, OrNode, to 21, MinusNode.
  /// </summary>
  public const int JJTANDNODE = 4;
  public const int JJTASSIGNMENT = 2;
  public const int JJTBITWISEANDNODE = 7;
  public const int JJTBITWISECOMPLNODE = 19;
  public const int JJTBITWISEORNODE = 5;
  public const int JJTBITWISEXORNODE = 6;
  public const int JJTBLOCK = 34;
  /// <summary>
  /// Cast ids 22 to 25 run in the order int, bool, string, double, which differs from the name
  /// order used here.
  /// </summary>
  public const int JJTCAST2BOOLNODE = 23;
  public const int JJTCAST2DOUBLENODE = 25;
  public const int JJTCAST2INTNODE = 22;
  public const int JJTCAST2STRINGNODE = 24;
  /// <summary>
  /// Id 0 names "CompilationUnit", the first entry of jjtNodeName.
  /// </summary>
  public const int JJTCOMPILATIONUNIT = 0;
  public const int JJTCURRENTROWINDEX = 57;
  public const int JJTDATEADD = 64;
  public const int JJTDATEINTERVAL = 63;
  public const int JJTDATEROLLANDGET = 65;
  public const int JJTDBGETDATA = 72;
  public const int JJTDIVNODE = 17;
  public const int JJTDOUBLECONSTNODE = 29;
  public const int JJTEQNODE = 8;
  public const int JJTFALSENODE = 32;
  public const int JJTFORMATDATE = 61;
  public const int JJTFORMATNUMBER = 62;
  public const int JJTGENODE = 13;
  public const int JJTGETATTR = 74;
  public const int JJTGETCHARTLABEL = 76;
  public const int JJTGETCOLPIVOT = 77;
  public const int JJTGETCOMPATTR = 75;
  public const int JJTGETDATE = 59;
  public const int JJTGETGLOBAL = 73;
  public const int JJTGETROWPIVOT = 78;
  public const int JJTGETSUMMARY = 79;
  public const int JJTGETSYSTEM = 55;
  /// <summary>
  /// The GF ids 66 to 71 are consecutive and match GFsum through GFstatistics in the array.
  /// </summary>
  public const int JJTGFAVG = 67;
  public const int JJTGFFREQ = 70;
  public const int JJTGFMAX = 68;
  public const int JJTGFMIN = 69;
  public const int JJTGFSTATISTICS = 71;
  public const int JJTGFSUM = 66;
  public const int JJTGLOBALID = 27;
  public const int JJTGTNODE = 11;
  public const int JJTID = 26;
  public const int JJTIFSTATEMENT = 36;
  public const int JJTINTCONSTNODE = 28;
  public const int JJTISSPACEREMAINED = 54;
  public const int JJTLENODE = 12;
  public const int JJTLTNODE = 10;
  /// <summary>
  /// The MF ids run from 97 to 113, matching MFabs through MFtan.
  /// </summary>
  public const int JJTMFABS = 97;
  public const int JJTMFACOS = 98;
  public const int JJTMFASIN = 99;
  public const int JJTMFATAN = 100;
  public const int JJTMFATAN2 = 101;
  public const int JJTMFCEIL = 102;
  public const int JJTMFCOS = 103;
  public const int JJTMFEXP = 104;
  public const int JJTMFFLOOR = 105;
  public const int JJTMFLOG = 106;
  public const int JJTMFMAX = 107;
  public const int JJTMFMIN = 108;
  public const int JJTMFPOW = 109;
  public const int JJTMFRANDOM = 110;
  public const int JJTMFSIN = 111;
  public const int JJTMFSQRT = 112;
  public const int JJTMFTAN = 113;
  public const int JJTMINUSNODE = 21;
  public const int JJTMODNODE = 18;
  public const int JJTMSGBOX = 40;
  public const int JJTMULNODE = 16;
  public const int JJTNENODE = 9;
  public const int JJTNOTNODE = 20;
  public const int JJTNULLNODE = 33;
  public const int JJTORNODE = 3;
  public const int JJTPARSEDATE = 60;
  public const int JJTREADSTATEMENT = 38;
  public const int JJTSETATTRSTATEMENT = 42;
  public const int JJTSETCHARTLABEL = 45;
  public const int JJTSETCOMPATTRSTATEMENT = 44;
  public const int JJTSETDATE = 58;
  public const int JJTSETFIELDDATA = 52;
  public const int JJTSETGLOBALSTATEMENT = 46;
  public const int JJTSETLINKOPTION = 51;
  public const int JJTSETLINKPARAM = 50;
  public const int JJTSETLINKSERVER = 47;
  public const int JJTSETLINKSERVLET = 49;
  public const int JJTSETLINKURL = 48;
  public const int JJTSETMYSELFSTATEMENT = 41;
  public const int JJTSETQUERYSTRING = 53;
  public const int JJTSETREPORTOPTIONSTATEMENT = 43;
  /// <summary>
  /// The SO ids run from 80 to 96, matching SOgetchar through SOstrdouble; their value order
  /// differs from the name order here, so SOSTRLEFT is 93 while SOSTRLEN is 85.
  /// </summary>
  public const int JJTSOGETCHAR = 80;
  public const int JJTSOSETCHAR = 81;
  public const int JJTSOSTRCMP = 82;
  public const int JJTSOSTRDOUBLE = 96;
  public const int JJTSOSTRICMP = 83;
  public const int JJTSOSTRLEFT = 93;
  public const int JJTSOSTRLEN = 85;
  public const int JJTSOSTRLENB = 86;
  public const int JJTSOSTRLOWER = 91;
  public const int JJTSOSTRREPLACE = 90;
  public const int JJTSOSTRRIGHT = 94;
  public const int JJTSOSTRSHIFT = 95;
  public const int JJTSOSTRSTR = 84;
  public const int JJTSOSTRTRIM = 87;
  public const int JJTSOSTRUPPER = 92;
  public const int JJTSOSUBSTR = 88;
  public const int JJTSOSUBSTRB = 89;
  public const int JJTSTATEMENTEXPRESSION = 35;
  public const int JJTSTRINGCONSTNODE = 30;
  public const int JJTSUBTRACTNODE = 15;
  public const int JJTTOTALROWCOUNT = 56;
  public const int JJTTRUENODE = 31;
  public const int JJTVOID = 1;
  public const int JJTWHILESTATEMENT = 37;
  public const int JJTWRITESTATEMENT = 39;
  /// <summary>
  /// From here the ids 114 to 123 are listed in value order and match the last ten names of
  /// jjtNodeName, from SetUserAttrStatement to RemovePivot.
  /// </summary>
  public const int JJTSETUSERATTRSTATEMENT = 114;
  public const int JJTSETUSERCOMPATTRSTATEMENT = 115;
  public const int JJTSETLINKPOSTURL = 116;
  public const int JJTSETLINKREPOSITORY = 117;
  public const int JJTSETLINKEXECUTE = 118;
  public const int JJTSETLINKTOC = 119;
  public const int JJTSETBROWSEROPTION = 120;
  public const int JJTSETLINKEVENT = 121;
  public const int JJTPIVOT = 122;
  public const int JJTREMOVEPIVOT = 123;
  /// <summary>
  /// Holds 124 names for indexes 0 to 123, ten per row. A new node kind needs its name at the index
  /// its constant uses, since ToString reads this array by id without a range check. Some names
  /// differ from their constants in case, such as Cast2boolNode, Setfielddata and GFsum, and
  /// ToString returns them exactly as written.
  /// </summary>
  public static readonly string[] jjtNodeName = new string[] { "CompilationUnit", "void", "Assignment", "OrNode", "AndNode", "BitwiseOrNode", "BitwiseXorNode", "BitwiseAndNode", "EQNode", "NENode", 
        "LTNode", "GTNode", "LENode", "GENode", "AddNode", "SubtractNode", "MulNode", "DivNode", "ModNode", "BitwiseComplNode", 
        "NotNode", "MinusNode", "Cast2IntNode", "Cast2boolNode", "Cast2StringNode", "Cast2DoubleNode", "Id", "GlobalId", "IntConstNode", "DoubleConstNode", 
        "StringConstNode", "TrueNode", "FalseNode", "NullNode", "Block", "StatementExpression", "IfStatement", "WhileStatement", "ReadStatement", "WriteStatement", 
        "MsgBox", "SetMySelfStatement", "SetAttrStatement", "SetReportOptionStatement", "SetCompAttrStatement", "SetChartLabel", "SetGlobalStatement", "SetLinkServer", "SetLinkURL", "SetLinkServlet", 
        "SetLinkParam", "SetLinkOption", "Setfielddata", "SetQueryString", "IsSpaceRemained", "GetSystem", "TotalRowCount", "CurrentRowIndex", "SetDate", "GetDate", 
        "ParseDate", "FormatDate", "FormatNumber", "DateInterval", "DateAdd", "DateRollAndGet", "GFsum", "GFavg", "GFmax", "GFmin", 
        "GFfreq", "GFstatistics", "DBgetdata", "GetGlobal", "GetAttr", "GetCompAttr", "GetChartLabel", "GetColPivot", "GetRowPivot", "GetSummary", 
        "SOgetchar", "SOsetchar", "SOstrcmp", "SOstricmp", "SOstrstr", "SOstrlen", "SOstrlenb", "SOstrtrim", "SOsubstr", "SOsubstrb", 
        "SOstrreplace", "SOstrlower", "SOstrupper", "SOstrleft", "SOstrright", "SOstrshift", "SOstrdouble", "MFabs", "MFacos", "MFasin", 
        "MFatan", "MFatan2", "MFceil", "MFcos", "MFexp", "MFfloor", "MFlog", "MFmax", "MFmin", "MFpow", 
        "MFrandom", "MFsin", "MFsqrt", "MFtan", "SetUserAttrStatement", "SetUserCompAttrStatement", "SetLinkPostURL", "SetLinkRepository", "SetLinkExecute", "SetLinkToc", 
        "SetBrowserOption", "SetLinkEvent", "Pivot", "RemovePivot" };
}
