/*
 * Serves one request kind, SET_USDM: it parses a stored report definition for the requested
 * category and item, builds a batch data module from it with the sent parameters, fills it and
 * writes it as a scheduled data module, then returns it in a FrameworkResponseScheduler. Request
 * fields arrive through ReadInternal or the internal setters, and WriteInternal writes them in the
 * same fixed order, so the two methods must change together. The response carries the filled
 * module across the stream in the same way. Any other message code makes ReadInternal and
 * WriteInternal throw, and makes FetchMessage return a response with no data module.
 */
using System;
using System.IO;
using oz.dm;
using oz.dm.mid;
using oz.dm.meta;
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.util;
using CPError = OZServiceExceptions;
using OZCPResponse = OZMessage;
using ServerContext = zWjZ;
using OZManagerException = DataModuleManagerException;
using ODIParser = oz.server.ODILoader;

namespace oz.framework.cp.message
{
    public sealed class FrameworkRequestScheduler : OZCPRequest
    {
       /// <summary>결과가 서버에 저장된다 (true), 스케줄링서버에 저장된다.(false)</summary>
        private bool m_saveAtLocalhost;
        /// <summary>서버그룹이름: 설정된 서버 혹은 전체 서버에 저장.</summary>
        private string m_groupName;

        /// <summary>일괄출력 Report-Parameter 정보 [property id, value].</summary>
        private OZAttributeList m_parameters;
        /// <summary>LOCAL에 저장할 경우 파일이름</summary>
        private string m_userResultFileName; 

   internal bool SaveAtLocalhost
        {
            set { m_saveAtLocalhost = value; }
        }

        internal string GroupName
        {
            set { m_groupName = value; }
        }

        internal OZAttributeList Parameters
        {
            set { m_parameters = value; }
        }

        internal string UserResultFileName
        {
            set { m_userResultFileName = value; }
        }

        /// <summary>
        /// Copies the message code and environment into a new response, then for SET_USDM runs the
        /// build, fill and write sequence; an exception from any step ends the method without a
        /// response.
        /// </summary>
        internal override OZCPResponse FetchMessage( OZDataStream @out, System.Web.HttpContext current, object session)
        {
            FrameworkResponseScheduler _pkt = new FrameworkResponseScheduler();
            DataModule _dm = null;

            _pkt.MessageCode = MessageCode;
            Environment.CopyTo(_pkt.Environment);

            switch( (OZFrameworkConst)MessageCode )
            {
                case OZFrameworkConst.SET_USDM:
                    {
                        // A user result file name lets the write go ahead even when the manager's
                        // UseScheduledDataModule option is off; the request is refused only when
                        // it has no file name and the option is also off.
                        if(OZString.IsNullOrEmpty(m_userResultFileName) && !ServerContext.SDMManager.UseScheduledDataModule)
                        {
                            string _msg = "Can't leave data module due to the option";
                            log.Error(_msg);
                            throw new OZManagerException( OZErrorCode.MNGR_DATAMODULE_NOT_SUPPORT , _msg );
                        }

                        OZDataModule _dif = null;
                        // The definition stream is opened from the repository path built from
                        // category and item, with the viewer flag set for an application or report
                        // viewer, and is disposed as soon as parsing ends.
                        using( Stream _odi = ServerContext.Repository2.GetItem(session, OZString.MakeCategoryPath(m_categoryName, m_itemName) , Environment.IsApplicationViewer || Environment.IsReportViewer) )
                        {
                            _dif = ODIParser.ParseODI(_odi , session, false);
                        }
                        _dif.CacheType = DataModuleType.MemoryCache;
                        _dm = _dif.GetBatchReport(ServerContext.ConnectionManager, m_parameters);
                        // The address is reset before FillUp, and the module is filled before
                        // either write call, so the filled module is what gets written.
                        _dm.Address.Reset();
                        _dm.FillUp();

                        if(!OZString.IsNullOrEmpty(m_userResultFileName))
                        {
                            // A name without a leading slash is placed under the request's
                            // category with MakeFilePath; a name that starts with a slash is kept
                            // as given and only checked.
                            if( !m_userResultFileName.StartsWith( "/" ) )
                                m_userResultFileName = OZString.MakeFilePath( m_categoryName , m_userResultFileName ) ;
                            // The check runs on the final name, after any category prefix; a
                            // refused name throws ArgumentException and nothing is written.
                            if( !IsWithinStorageRoot( m_userResultFileName ) )
                            {
                                string _msg = "Invalid result file name; " + m_userResultFileName;
                                log.Error(_msg);
                                throw new ArgumentException( _msg );
                            }
                            ServerContext.SDMManager.WriteScheduledDataModule(m_userResultFileName, _dm);
                        }
                        else
                            ServerContext.SDMManager.WriteScheduledDataModule(m_categoryName, m_itemName, m_parameters, _dm);

                        _pkt.DataModule = _dm;
                    }
                    break;
            }
            return _pkt;
        }

        /// <summary>
        /// Accepts a name only when, after leading slashes are stripped, it has no colon, is not
        /// rooted, and has no segment equal to .. when split on either slash. For example,
        /// /rep/a.dat becomes rep/a.dat and passes, /rep/../a.dat fails on its .. segment, and
        /// c:/a.dat fails on the colon. Segments such as ... or a..b pass, since only an exact ..
        /// is refused.
        /// </summary>
        private static bool IsWithinStorageRoot( string name )
        {
            string _rest = name.TrimStart( '/' );
            if( _rest.IndexOf( ':' ) >= 0 || Path.IsPathRooted( _rest ) )
                return false;
            foreach( string _seg in _rest.Split( '/', '\\' ) )
            {
                if( _seg == ".." )
                    return false;
            }
            return true;
        }

        internal override Type MessageCodeType
        {
            get
            {
                return typeof( OZFrameworkConst );
            }
        }

        /// <summary>
        /// Reads in the order flag, group name, category, item, parameter dictionary, result file
        /// name, and the peer must write in that order. A fresh OZAttributeList replaces any
        /// earlier parameters.
        /// </summary>
        internal override void ReadInternal( OZDataStream @in )
        {
            OZFrameworkConst _type = (OZFrameworkConst)MessageCode;
            switch( _type )
            {
                case OZFrameworkConst.SET_USDM:
                    m_saveAtLocalhost = @in.ReadBoolean();
                    m_groupName = @in.ReadString();
                    m_categoryName = @in.ReadString();
                    m_itemName = @in.ReadString();
                    m_parameters = new OZAttributeList();
                    OZDictionary.Read(m_parameters, @in);
                    m_userResultFileName = @in.ReadString();

                    // Appends a summary of every field read to m_svcParams, with the parameters
                    // rendered by ToKeyString.
                    m_svcParams.AppendFormat("report name;{0},category name;{1},group name;{2},local save;{3},result file name;{4},report parameter;{5}", m_itemName, m_categoryName, m_groupName, m_saveAtLocalhost, m_userResultFileName, m_parameters.ToKeyString());
                    break;
                default:
                    throw CPError.UnknownServiceException;
            }
        }

        internal override void WriteInternal( OZDataStream @out )
        {
            OZFrameworkConst _type = (OZFrameworkConst)MessageCode;
            switch( _type )
            {                
                case OZFrameworkConst.SET_USDM:
                    @out.WriteBoolean( m_saveAtLocalhost );
                    @out.WriteString( m_groupName );
                    @out.WriteString( m_categoryName );
                    @out.WriteString( m_itemName );
                    OZDictionary.Write(m_parameters, @out);
                    @out.WriteString( m_userResultFileName );
                    break;
                default:
                    throw CPError.UnknownServiceException;
            }
        }        
	}

    [oz.util.DenyObfuscation]
    internal sealed class FrameworkResponseScheduler : OZCPResponse
	{
        private DataModule m_dataModule;

        internal DataModule DataModule
        {
            set { m_dataModule = value; }
        }

        /// <summary>
        /// Writes the data module only for SET_USDM, so DataModule must be set before this runs for
        /// that code; other codes write no body.
        /// </summary>
        internal override void WriteInternal( OZDataStream @out )
        {
            OZFrameworkConst _type = (OZFrameworkConst)MessageCode;            
            switch( _type )
            {                
                case OZFrameworkConst.SET_USDM:
                    m_dataModule.Write(@out);
                    break;                
            }
        }

        internal override void ReadInternal( OZDataStream @in )
        {
            OZFrameworkConst _type = (OZFrameworkConst)MessageCode;

            switch( _type )
            {                
                case OZFrameworkConst.SET_USDM:
                   // The reading side builds a Normal module to read into, whatever cache type the
                   // sender used.
                   m_dataModule = DataModuleFactory.GetInstance(DataModuleType.Normal);
                   m_dataModule.Read(@in);
                    break;
            }
        }
	}
}
