/*
 * Holds ClearQuest logon settings taken from its attributes and owns one ClearQuest session. The
 * Attribute setter must run before Init, which checks the service license and logs on. Dispose
 * signs off and releases the underlying COM object, and Session is null before Init and after
 * Dispose.
 */
using System;
using oz.util;
using oz.framework.errorcode;
using oz.framework.policy;

namespace oz.dm.meta.cq
{
	public class OZClearQuestStore : OZDataStore
    {
        string _schema;
        string _database;
        string _userName;
        string _password;
        IClearQuestSession _session;

        public OZClearQuestStore ()
        {
        }

        internal IClearQuestSession Session
        {
            get
            {
                return _session;
            }
        }

        /// <summary>
        /// A second call returns here because finally clears the session. Sign-off errors are only
        /// logged, and the COM release runs whether or not sign-off succeeded.
        /// </summary>
        public override void Dispose()
        {
            if (null == _session) return;

            try
            {
                _session.SignOff();

                if (log.IsDebugEnabled)
                    log.Debug( "Success to sign off from the ClearQuest system. " );
            }
            catch (Exception e)
            {
                log.Error("Error signing off from the ClearQuest system. ", e);
            }
            finally
            {
                // When the session is the ClearQuestSession wrapper, its COM object is released
                // rather than the wrapper itself.
                object com = _session is ClearQuestSession ? ((ClearQuestSession)_session).ComObject : _session;
                // A managed stand-in of the session is no COM object and has nothing to release.
                if (com != null && System.Runtime.InteropServices.Marshal.IsComObject(com))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(com);
                _session = null;
            }
        }

        public override void Init()
        {
            // The license check is skipped on a bare server; elsewhere the ClearQuest service must
            // be enabled or an OZBindException is thrown.
            if (!OZSystem.IsBareServer && !oz.server.OZService.ClearQuestInService)
                throw SecureLevelFactory.GetOZBindException(
                    OZErrorCode.MNGR_LICENSE_NOT_SUPPORTED_SERVICE
                    , Name
                    , "ClearQuest License fail.");

            // The session is stored before logon, so after a failed logon Dispose still signs it
            // off and releases it.
            _session = new ClearQuestSession();

            try
            {
                _session.UserLogon(
                    _userName   // session's user
                    , _password // session's pwd
                    , _database // database
                    , 0         // 여기에서는 무조건 0
                    , _schema   // schema
                    );

                if (log.IsDebugEnabled)
                {
                    log.Debug(
                        "Success to logon to the ClearQuest system. "
                        + _schema
                        + "/"
                        + _database
                        + "/"
                        + _userName
                        );
                }
            }
            catch (Exception e)
            {
                string message = "Failed to log on to the ClearQuest system. " + e.Message;
                log.Error(message);

                // Rethrown as an OZBindException with the original exception attached as the inner
                // cause.
                throw SecureLevelFactory.GetOZBindException(
                    OZErrorCode.MDUL_DM_RDB_CONNECTION_ETC
                    , Name
                    , message
                    , e );
            }
        }

        internal override oz.util.OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;
                _schema = (string)value["SCHEMA"];
                _database = (string)value["DATABASE"];
                _userName = (string)value["USERNAME"];

                _password = (string)value["PASSWORD"];
                // A marker "encripted_" anywhere in the value means the text after its ten
                // characters is passed to Auth.Decode; otherwise the value is used as given.
                if (_password.IndexOf("encripted_") >= 0)
                {
                    _password = oz.framework.db.Auth.Decode(_password.Substring(_password.IndexOf("encripted_") + 10));
                }
            }
        }

        internal override OZClassID ClassID
        {
            get
            {
                return OZClassID.ClearQuestStore;
            }
        }
    }
}
