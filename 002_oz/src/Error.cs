/*
 * Script error exception that stores an error code, a line and a column, and optionally two
 * operands with their operator. Print builds the inherited m_msg as "Error[L<line>,C<column>]: "
 * followed by the description. The numeric constants are the error codes callers pass in.
 */
using System;

using oz.framework.cp;

internal class Error:OZCPException
{
  public const Int32 NON_IS_LVALUE = 0;
  public const Int32 TYPE_INCOMPATIBLE = 1;
  public const Int32 UTILITY_NON_CAST_TYPE = 2;
  public const Int32 APPIDX = 3;
  public const Int32 NORMAL_ERROR = 4;
  public const Int32 PARSER_ERROR=5;

  private Object _mArg1;
  private Object _mArg2;
  private Int32 _mLine;
  private String _mMsg;
  private Int32 _mErrCode;
  private int _mColumn;

  private Object _mOpr;

  public Error():base()
  {
    _mErrCode = 0;
    _mMsg = "Unknown error";
    // Line and column stay 0 here, giving "Error[L0,C0]: Unknown error".
    Print (_mMsg);
  }

  /// <summary>
  /// This constructor does not call Print, so the Error[L,C] prefix is not added.
  /// </summary>
  public Error(String _msg):base(_msg)
  {
  }

  public Error(Int32 _line,Int32 _column,Int32 _errorCode,String _description)
  {
    _mLine=_line;
    _mColumn=_column;
    _mErrCode=_errorCode;
    _mMsg=_description;
    Print (_mMsg);
  }

  public Error(Int32 _line,Int32 _column,Int32 _errorCode,
               String _description,Object _arg1,Object _opr,Object _arg2)
  {
    _mLine=_line;
    _mColumn=_column;
    _mErrCode=_errorCode;
    _mMsg=_description;
    _mArg1=_arg1;
    _mOpr=_opr;
    _mArg2=_arg2;

    Print (_mMsg,_mArg1,_mOpr,_mArg2);
  }

  public void Print(String _desc)
  {
    m_msg = "Error[L" + _mLine+",C" + _mColumn + "]: " + _desc;
  }

  public void Print(String _desc,Object _arg1,Object _opr,Object _arg2)
  {
    m_msg = "Error[L" + _mLine+",C" + _mColumn + "]: " + _desc+ "[";
    Type   _strType=typeof(System.String);
    if (_arg1!=null && _arg1.GetType ()==_strType)
      m_msg = m_msg + "\"" + _arg1 + "\" ";
    else if (_arg1!=null)
      m_msg = m_msg + _arg1;

    if (_opr!=null)
      m_msg=m_msg+_opr;

    if (_arg2!=null && _arg2.GetType ()==_strType)
      m_msg=m_msg+" \""+_arg2+"\"'";
    else if (_arg2!=null)
      m_msg=m_msg+_arg2+"]";
  }
}
