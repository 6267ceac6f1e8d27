/*
 * Enables or disables a user's login, or asks whether it is enabled. Only the user ID travels in
 * the request. On the server, ReadInternal refuses the request when the repository has no
 * multi-login sub-object, and FetchMessage maps each MultiLoginAccess code onto that sub-object.
 * The reply carries a single flag, which only IsLoginEnabled sets.
 */
using oz.framework.cp.io;
using Repository = zWjZ;
using ServiceError = OZServiceExceptions;
using oz.framework.repositoryex;
using System;
using System.Web;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message.repositoryex
{
    /// <summary>
    /// Ex multi-login request (MultiLoginAccess codes): turn a user's login off or on, or ask
    /// whether it is on.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    public class OZRepositoryRequestMultiLoginUser : OZRepositoryRequestEx
    {
        #region -- Abstract Overriding Implements ----------------------------
        internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, Object session)
        {
            IRepositoryMultiLoginUser multiLogin = Repository.Repository2.MultiLoginUser;
            OZRepositoryResponseMultiLoginUser response = new OZRepositoryResponseMultiLoginUser();
            response.MessageCode = MessageCode;
            this.Environment.CopyTo(response.Environment);

            switch ((MultiLoginAccess)MessageCode)
            {
                case MultiLoginAccess.DisableLogin:
                    // DisableLogin and EnableLogin return nothing here, so their reply leaves
                    // IsLoginEnabled at false; failures surface only as exceptions.
                    multiLogin.DisableLogin(session, _userID);
                    break;
                case MultiLoginAccess.EnableLogin:
                    multiLogin.EnableLogin(session, _userID);
                    break;
                case MultiLoginAccess.IsLoginEnabled:
                    response.IsLoginEnabled = multiLogin.IsLoginEnabled(session, _userID);
                    break;
                default:
                    // Codes outside MultiLoginAccess's three cases are rejected.
                    throw ServiceError.UnknownServiceException;
            }

            return response;
        }

        internal override Type MessageCodeType { get { return typeof(MultiLoginAccess); } }

        internal override void ReadInternal(OZDataStream @in)
        {
            // The null check comes before AccessType is read, so a repository without this feature
            // gets a service error rather than a null reference.
            if (Repository.Repository2.MultiLoginUser == null) throw ServiceError.NotSupportedRepositoryServiceException;
            checkAvailability(Repository.Repository2.MultiLoginUser.AccessType);

            // The user ID is the only payload; it must match the single string WriteInternal
            // sends.
            _userID = InfoSerializer.ReadString(@in);
            m_svcParams.AppendFormat("user id;{0}", _userID);
        }

        internal override void WriteInternal(OZDataStream @out)
        {
            InfoSerializer.WriteString(@out, _userID);
        }
        #endregion
    }

    /// <summary>
    /// Reply to OZRepositoryRequestMultiLoginUser.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    internal class OZRepositoryResponseMultiLoginUser : OZCPResponse
    {
        /// <summary>
        /// Meaningful only for the IsLoginEnabled code; otherwise it is sent as false.
        /// </summary>
        private bool _isLoginEnabled;

        internal bool IsLoginEnabled { get { return _isLoginEnabled; } set { _isLoginEnabled = value; } }

        internal override void ReadInternal(OZDataStream @in)
        {
            _isLoginEnabled = @in.ReadBoolean();
        }

        internal override void WriteInternal(OZDataStream @out)
        {
            @out.WriteBoolean(_isLoginEnabled);
        }
    }
}
