/*
 * Opens the stream for a file-based statement and records what the open did for usage logging.
 * SetupDataSource copies the FILENAME attribute into m_fileName, and GetStream resolves that name,
 * reads it from the repository or from the file system, and always writes a debug line. startQuery
 * and endQuery bracket the open. They share the path, the failure text and the time field, and the
 * UDL manager reads these back through FilePath, FileAccessState, FileAccessTime and the
 * IDMLogTarget properties. SetupDataSource has to run before GetStream, because GetStream reads
 * m_fileName and not the FileName property.
 */
using System;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;
using System.Collections;
using oz.util;
using oz.io;
using oz.framework.policy;
using oz.framework.errorcode;
using oz.framework.repositoryex;
using oz.framework.repositoryex.adapter;
using oz.framework.repositoryex.adapter.rdb;

using oz.framework.log;
using oz.udl;
using UDLManager = UDLConfig;
using ServerContext = zWjZ;
using FrameworkException = oz.framework.cp.OZCPException;

namespace oz.dm.meta
{
	public sealed class OZFileStatement : OZStatement, IFileStoreLogTarget, IDMLogTarget, IUserDefinedLogTarget
	{
		private string m_fileName;

		public OZFileStatement() : base()
		{
			_udlMngr = ServerContext.UDLManager;
		}

        [oz.script.js.JScriptProperty("URL")]
        public string FileName
        {
            get{ return Attribute["FILENAME"]; }
            set{ Attribute["FILENAME"] = value; }
        }

        internal override string SourceLocation
        {
            // Returns the name captured by SetupDataSource, not the value resolved in GetStream.
            get{ return m_fileName; }
        }

        public override Stream GetStream()
        {
            if (UseDesignTimeFile)
                return this.getDesignTimeFile();

            // The resolved but not yet absolute name decides the repository branch, while the
            // absolute form is used for file access and for logging.
            String sName = getValueDynamically(m_fileName);
            String sLocatoin = OZString.GetAbsolutePathConvert(sName);

            startQuery(sLocatoin);

            try
            {
                if ((ServerContext.AdapterManager.Adapter.Type != RepositoryType.None) &&
                    (ServerContext.AdapterManager.Adapter.Type != RepositoryType.NoneBackupHistory) &&
                    (sName.StartsWith("ozp://")))
                {
                    OZErrorCode[] errorReason = new OZErrorCode[1];
                    // The repository session is looked up for the data module's user.
                    object session = ((OZRDBRepositoryAdapter)ServerContext.AdapterManager.Adapter.Repository).GetSession(this.DataModule.UserID);
                    string itemName = sName.Substring(6);
                    if (!(itemName.StartsWith("/")))
                        itemName = "/"+itemName;
                    // Requests exactly one item through single-element arrays and returns the
                    // first stream in the result.
                    return ServerContext.Repository2.GetItems(session, new string[]{itemName}, new bool[]{false},
                        new bool[]{false}, new long[]{0}, errorReason, new String[1], 0, true)[0];
                }
                else
                {
                    return getFileStream(sLocatoin);
                }
            }
            catch (FrameworkException e)
            {
                if (_udlMngr.IsUDLLoggerActivated)
                {
                    // The failure text is kept only while the UDL logger is active, prefixed with
                    // "false:"; otherwise FileAccessState goes on reporting success.
                    _fileAccessState = "false:" + e.Message;
                }
                throw e;
            }
            finally
            {
                // This logs before endQuery because ExecuteTime needs the start stamp, and
                // endQuery overwrites that stamp with a duration.
                log.Debug(DataModule.ODIFileName+", "+Name+this.ExecuteTime, "Open file "+sLocatoin);
                if (_udlMngr.IsUDLLoggerActivated) endQuery();
            }
        }

		internal override void SetupDataSource(IStringDictionary attrs)
		{
			base.SetupDataSource (attrs);
			m_fileName = attrs["FILENAME"];
		}

        private string ExecuteTime
        {
            get
            {
                // Elapsed wall time since startQuery as ", Nmsec", for example ", 42msec".
                return ", "+(int)(DateTime.Now-DateTime.FromFileTime(_fileAccessTime)).TotalMilliseconds+"msec";
            }
        }

        private void startQuery(string filePath)
        {
            _filePath = filePath;
            _fileAccessState = null;
            // Start stamp in FILETIME units, which are 100-nanosecond ticks.
            _fileAccessTime = DateTime.Now.ToFileTime();
        }

        private void endQuery()
        {
            // From here on the field holds a duration in 100-nanosecond ticks instead of a
            // timestamp. FileAccessTime therefore reports a duration only after endQuery has run.
            _fileAccessTime = DateTime.Now.ToFileTime()-_fileAccessTime;
            _udlMngr.TraceUDLUsage(this);
        }

        private UDLManager _udlMngr;

        private string _filePath;
        private string _fileAccessState;
        private long _fileAccessTime;

        public string FilePath
        {
            get{ return _filePath; }
        }

        public string FileAccessState
        {
            get
            {
                // Null means no failure was recorded, so the Boolean.TrueString text "True" is
                // reported.
                if (_fileAccessState != null)
                {
                    return _fileAccessState;
                }
                return Boolean.TrueString;
            }
        }

        public long FileAccessTime
        {
            get{ return _fileAccessTime; }
        }

        #region IDMLogTarget

        public string ODIName
        {
            get{ return DataModule.ODIFileName; }
        }

        public string DataSetName
        {
            // No data set name is reported for a file statement.
            get{ return ""; }
        }

        public string DataStoreName
        {
            get{ OZDataSet ds = this.DataSet; OZDataStore dss = ds.DataStore; return dss.Name; }
        }

        public System.Collections.IDictionary Parameters
        {
            get{ return DataModule.ParameterSet.ToHashtable(); }
        }

        public string IPAddress
        {
            get{ return DataModule.IPAddress; }
        }

        public System.Web.HttpRequest HttpRequest
        {
            get{ return (DataModule.CurrentHttpContext != null) ?
                                                                DataModule.CurrentHttpContext.Request :
                                                                null; }
        }

        public System.Web.HttpContext HttpContext
        {
            get{ return DataModule.CurrentHttpContext; }
        }

        public string UserID
        {
            get{ return DataModule.UserID; }
        }

        public string ProcessorID
        {
            get{ return DataModule.ProcessorID; }
        }

        #endregion IDMLogTarget
	}
}
