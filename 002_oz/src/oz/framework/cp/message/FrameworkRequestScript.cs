/*
 * Checks script syntax on the server and reports the first error it finds. For SCRIPT_CHECK_RCOMP
 * it checks each loaded component script in turn with one shared component table, then checks the
 * target component in fields-only mode against that table. For SCRIPT_CHECK_CALFIELD it checks the
 * single script alone, as a loaded component. A parse or lexical error stops the checks and
 * becomes a failed response with component name, line, column, position and message, while other
 * exceptions pass out of FetchMessage. Request and response each serialize their fields per
 * message code in a fixed order that ReadInternal and WriteInternal mirror.
 */
using System;
using System.Collections;
using oz.framework.cp.io;
using oz.script;
using oz.script.ast;
using oz.util;
using CPError = OZServiceExceptions;
using OZCPResponse = OZMessage;
using StringArray = IOUtil;

namespace oz.framework.cp.message
{
    public sealed class FrameworkRequestScript : OZCPRequest
    {
        /// <summary>스크립트컴포넌트명</summary>
        private string m_componentName;
        /// <summary>스크립트코드</summary>
        private string m_scriptCode;
        /// <summary>로드된 컴포넌트들의 필드 이름. 필드가 없는 쉬스템스크립트인 경우에만.</summary>
        private string[] m_fieldNames;
        /// <summary> 로드된 WebVW 목록.</summary>
        private string[] m_componentNames;
        /// <summary> 로드된 WebVW 스크립트 목록.</summary>
        private string[] m_scriptCodes;
        
        internal string ComponentName
        {
            set { m_componentName = value; }
        }
        
        internal string ScriptCode
        {
            set { m_scriptCode = value; }
        }

        /// <summary>
        /// ComponentNames and ScriptCodes are parallel arrays where entry i of each describes one
        /// loaded component; ScriptCodes must be at least as long as ComponentNames, because both
        /// are indexed with the same i.
        /// </summary>
        internal string[] ComponentNames
        {
            set { m_componentNames = value; }
        }

        internal string[] ScriptCodes
        {
            set { m_scriptCodes = value; }
        }

        /// <summary>
        /// These function names go to the checker as m_arrIgnoredScannedFunctions for the target
        /// component in both check modes.
        /// </summary>
        internal string[] FieldNames
        {
            set { m_fieldNames = value; }
        }

        internal override OZCPResponse FetchMessage( OZDataStream @out, System.Web.HttpContext current, object session)
        {
            FrameworkResponseScript _pkt = new FrameworkResponseScript();
            _pkt.MessageCode = MessageCode;
            Environment.CopyTo(_pkt.Environment);
            // Declared before the try so the catch blocks can report compName, which is set before
            // each Check so that a failure names the component being checked.
            ScriptSyntaxChecker x = null;
            string compName = null;
            try
            {
                switch( (OZFrameworkConst)MessageCode )
                {
                    case OZFrameworkConst.SCRIPT_CHECK_RCOMP:
                        // Load된 컴포넌트들(Web에서 체크해서 로드해준다) 체크
                        Hashtable h = new Hashtable();
                        // The single table h is handed to every checker in this case, the final
                        // target check included. The loop stops at the first component that
                        // throws, so later components go unchecked; with zero loaded components
                        // only the target is checked.
                        for( int i=0 ; i<m_componentNames.Length ; i++ )
                        {
                            compName = m_componentNames[i];
                            x = new ScriptSyntaxChecker(null, null, m_componentNames[i], m_scriptCodes[i]);
                            x.m_options.m_loadedScriptComponents = h;
                            x.m_options.m_bLoadFieldsOnly = false;
                            x.m_options.m_bLoadedComponent = false;
                            x.m_options.m_bCheckDup = true;
                            x.m_options.m_bIgnoredUsingFunction = false;
                            x.m_options.m_bForDebug = false;
                            x.m_options.m_bIgnoredParam = false;
                            x.Check();
                        }

                        // 컴포넌트체크
                        compName = m_componentName;
                        // The target component is checked last, in fields-only mode, skipping the
                        // scanned functions listed in m_fieldNames.
                        x = new ScriptSyntaxChecker(null, null, m_componentName, m_scriptCode);
                        x.m_options.m_arrIgnoredScannedFunctions = m_fieldNames;
                        x.m_options.m_loadedScriptComponents = h;
                        x.m_options.m_bLoadFieldsOnly = true;
                        x.m_options.m_bLoadedComponent = false;
                        x.m_options.m_bCheckDup = true;
                        x.m_options.m_bIgnoredUsingFunction = false;
                        // Debug mode is on only when the component name is exactly Init Script,
                        // compared case-sensitively.
                        x.m_options.m_bForDebug = "Init Script".Equals(m_componentName);
                        x.m_options.m_bIgnoredParam = false;
                        x.Check();
                        break;
                    // Checks one script with no component table, as a loaded component, without
                    // duplicate checking and with using functions ignored; m_bIgnoredParam is not
                    // set here and keeps whatever value the checker has.
                    case OZFrameworkConst.SCRIPT_CHECK_CALFIELD:

                        compName = m_componentName;
                        x = new ScriptSyntaxChecker(null, null, m_componentName, m_scriptCode);
                        x.m_options.m_arrIgnoredScannedFunctions = m_fieldNames;
                        x.m_options.m_loadedScriptComponents = null;
                        x.m_options.m_bLoadFieldsOnly = false;
                        x.m_options.m_bLoadedComponent = true;
                        x.m_options.m_bCheckDup = false;
                        x.m_options.m_bIgnoredUsingFunction = true;
                        x.m_options.m_bForDebug = false;
                        x.Check();
                        break;
                }

                // Reached only when no check threw; a message code that matches neither case also
                // lands here and reports success without checking anything.
                _pkt.Success = true;
            }
            catch( ScriptParseException ex )
            {
                // Parse errors take their line, column and position from the exception's
                // CurrentToken.
                _pkt.Success = false;
                _pkt.ComponentName = compName;
                _pkt.BeginLine = ex.CurrentToken.BeginLine;
                _pkt.BeginColumn = ex.CurrentToken.BeginColumn;
                _pkt.Position = ex.CurrentToken.Position;
                _pkt.Message = ex.GetErrorMessage();
            }
            catch( ScriptLexicalException le )
            {
                // Lexical errors carry their own line, column and position; the text comes from
                // the static ScriptLexicalException.LastMessage, which the positional constructor
                // of that exception sets when it builds its message.
                _pkt.Success = false;
                _pkt.ComponentName = compName;
                _pkt.BeginLine = le.ErrorLine;
                _pkt.BeginColumn = le.ErrorColumn;
                _pkt.Position = le.Position;
                _pkt.Message = ScriptLexicalException.LastMessage;
            }

            return _pkt;
        }

        internal override Type MessageCodeType
        {
            get
            {
                return typeof( OZFrameworkConst );
            }
        }

        /// <summary>
        /// For SCRIPT_CHECK_RCOMP the stream holds component name, script, the field-name array,
        /// then a count followed by that many interleaved name and script pairs, so a count of 2
        /// reads name0, code0, name1, code1. SCRIPT_CHECK_CALFIELD stops after the field-name
        /// array.
        /// </summary>
        internal override void ReadInternal( OZDataStream @in )
        {
            OZFrameworkConst _type = (OZFrameworkConst)MessageCode;
            switch( _type )
            {
                case OZFrameworkConst.SCRIPT_CHECK_RCOMP:
                    m_componentName = @in.ReadString();
                    m_scriptCode = @in.ReadString();
                    StringArray.Read(out m_fieldNames, @in);
                    int _len = @in.ReadInt();
                    m_componentNames = new string[_len];
                    m_scriptCodes = new string[_len];
                    for( int i=0 ; i<_len ; i++ )
                    {
                        m_componentNames[i] = @in.ReadString();
                        m_scriptCodes[i] = @in.ReadString();
                    }
                    break;
                case OZFrameworkConst.SCRIPT_CHECK_CALFIELD:
                    m_componentName = @in.ReadString();
                    m_scriptCode = @in.ReadString();
                    StringArray.Read(out m_fieldNames, @in);
                    break;
                default:
                    throw CPError.UnknownServiceException;
            }
        }

        /// <summary>
        /// Mirrors ReadInternal field for field; the count written is m_componentNames.Length.
        /// </summary>
        internal override void WriteInternal( OZDataStream @out )
        {
            OZFrameworkConst _type = (OZFrameworkConst)MessageCode;
            
            switch( _type )
            {                
                case OZFrameworkConst.SCRIPT_CHECK_RCOMP:
                    @out.WriteString( m_componentName );
                    @out.WriteString( m_scriptCode );
                    StringArray.Write( m_fieldNames, @out );
                    @out.WriteInt( m_componentNames.Length );
                    for( int i=0 ; i<m_componentNames.Length ; i++ )
                    {
                        @out.WriteString( m_componentNames[i] );
                        @out.WriteString( m_scriptCodes[i] );
                    }
                    break;
                case OZFrameworkConst.SCRIPT_CHECK_CALFIELD:
                    @out.WriteString( m_componentName );
                    @out.WriteString( m_scriptCode );
                    StringArray.Write( m_fieldNames, @out );
                    break;
                default:
                    throw CPError.UnknownServiceException;
            }
        }        
	}

    /// <summary>
    /// Carries the check result; the location, message and component name mean something only when
    /// Success is false.
    /// </summary>
    [oz.util.DenyObfuscation]
    internal sealed class FrameworkResponseScript : OZCPResponse
	{
		/// <summary>
		/// Returns the event message
		/// </summary>
		internal string Message
		{
			get { return m_msg; }
			set { m_msg = value; }
		}
        private string m_msg;
        
		internal string ComponentName
		{
			get { return m_compomentName; }
			set { m_compomentName = value; }
		}
        private string m_compomentName;

        internal int BeginLine
        {
            get { return m_beginLine; }
            set { m_beginLine = value; }
        }
        private int m_beginLine;
        internal int BeginColumn
        {
            get { return m_beginColumn; }
            set { m_beginColumn = value; }

        }
        private int m_beginColumn;

        internal int Position
        {
            get { return m_position; }
            set { m_position = value; }
        }
        private int m_position;

        internal bool Success
        {
            get { return m_success; }
            set { m_success = value; }
        }
        private bool m_success;

         /// <summary>
         /// Writes Success first and the error details only on failure, in the order line, column,
         /// position, message, component name, which ReadInternal reads back. Other message codes
         /// write nothing.
         /// </summary>
         internal override void WriteInternal(OZDataStream @out)
        {
            switch( (OZFrameworkConst)MessageCode )
            {                
                case OZFrameworkConst.SCRIPT_CHECK_RCOMP:
                case OZFrameworkConst.SCRIPT_CHECK_CALFIELD:
                
                    @out.WriteBoolean(m_success);
                    if( !m_success )
                    {
                        @out.WriteInt(m_beginLine);
                        @out.WriteInt(m_beginColumn);
                        @out.WriteInt(m_position);
                        @out.WriteString(m_msg);
                        @out.WriteString(m_compomentName);
                    }
                    break;
            }
        }

        internal override void ReadInternal(OZDataStream @in)
        {
            switch( (OZFrameworkConst)MessageCode )
            {                
                case OZFrameworkConst.SCRIPT_CHECK_RCOMP:
                case OZFrameworkConst.SCRIPT_CHECK_CALFIELD:
                
                    // For a successful response no details were sent, so the error fields stay at
                    // their defaults.
                    m_success = @in.ReadBoolean();
                    if( !m_success )
                    {
                        m_beginLine  = @in.ReadInt();
                        m_beginColumn  = @in.ReadInt();
                        m_position = @in.ReadInt();
                        m_msg = @in.ReadString();
                        m_compomentName = @in.ReadString();
                    }
                    break;
            }
        }
	}

}
