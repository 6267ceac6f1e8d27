/*
 * Sends user-management operations to the server and returns their results. All seven strings and
 * the recursion flag are written on every request in one fixed order, whatever the code needs. On
 * the server, ReadInternal checks availability and reads them back. FetchMessage then switches on
 * MessageCode as a UserAccess value. Most codes go through IRepositoryUser. Group listing and the
 * administrator grant and revoke need the RepositoryUser subtype and fail when the configured user
 * store is something else. The reply always carries an ID, a flag, one user info and an info
 * array.
 */
using oz.framework.cp.io;
using oz.framework.repository;
using Repository = zWjZ;
using ServiceError = OZServiceExceptions;
using oz.framework.repositoryex;
using oz.framework.repositoryex.adapter;
using oz.framework.repositoryex.info;
using System;
using System.Web;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message.repositoryex
{
    /// <summary>
    /// Ex user request (UserAccess codes): create, rename, re-password, describe and delete users,
    /// read user infos, check a password, and administrator membership. Every field travels
    /// whatever the code.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    public class OZRepositoryRequestUser : OZRepositoryRequestEx
    {
        #region -- Fields ----------------------------------------------------
        /// <summary>
        /// Unused fields still travel, as null strings or false, so the wire layout is the same for
        /// every code.
        /// </summary>
        private String _userName;
        private String _password;
        private String _oldPassword;
        private String _newPassword;
        private String _description;
        private String _groupID;
        private bool _isRecursive;
        #endregion

        #region -- Internal Properties ---------------------------------------
        /// <summary>
        /// Setter-only, for the sender; the server fills the same fields in ReadInternal.
        /// </summary>
        internal String UserName { set { _userName = value; } }
        internal String Password { set { _password = value; } }
        internal String OldPassword { set { _oldPassword = value; } }
        internal String NewPassword { set { _newPassword = value; } }
        internal String Description { set { _description = value; } }
        internal String GroupID { set { _groupID = value; } }
        internal bool IsRecursive { set { _isRecursive = value; } }
        #endregion

        /// <summary>
        /// Cast on each access; throws NotSupportedRepositoryServiceException instead of returning
        /// null.
        /// </summary>
        private static RepositoryUser userEx
        {
            get
            {
                RepositoryUser user = Repository.Repository2.User as RepositoryUser;
                if (user == null) throw ServiceError.NotSupportedRepositoryServiceException;
                return user;
            }
        }

        #region -- Abstract Overriding Implements ----------------------------
        internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, Object session)
        {
            // The base user interface serves the first nine codes; only the last three reach
            // userEx.
            IRepositoryUser user = Repository.Repository2.User;
            OZRepositoryResponseUser response = new OZRepositoryResponseUser();
            response.MessageCode = MessageCode;
            this.Environment.CopyTo(response.Environment);

            switch ((UserAccess)MessageCode)
            {
                case UserAccess.CreateUser:
                    // The created user's ID comes back in UserID. This path passes no group and no
                    // client IP.
                    response.UserID = user.CreateUser(session, _userName, _password, _description);
                    break;
                case UserAccess.ModifyName:
                    // The ID returned after renaming comes back in UserID. ClientIP is passed
                    // along for the rename, password change, deletion and the administrator
                    // changes.
                    response.UserID = user.ModifyName(session, _userID, _userName, ClientIP);
                    break;
                case UserAccess.ModifyPassword:
                    // Only the old and new password fields are used here; _password is ignored.
                    response.IsSuccessful = user.ModifyPassword(session, _userID, _oldPassword, _newPassword, ClientIP);
                    break;
                case UserAccess.ModifyDescription:
                    response.IsSuccessful = user.ModifyDescription(session, _userID, _description);
                    break;
                case UserAccess.DeleteUser:
                    response.IsSuccessful = user.DeleteUser(session, _userID, ClientIP);
                    break;
                case UserAccess.GetUserInfo:
                    response.UserInfo = user.GetUserInfo(session, _userID);
                    break;
                case UserAccess.CheckPassword:
                    // CheckPassword uses _password, not the old or new password fields, and
                    // returns its answer in IsSuccessful.
                    response.IsSuccessful = user.CheckPassword(session, _userID, _password);
                    break;
                case UserAccess.GetUserInfos:
                    response.UserInfos = user.GetUserInfos(session);
                    break;
                case UserAccess.IsAdministrator:
                    response.IsSuccessful = user.IsAdministrator(session, _userID);
                    break;
                case UserAccess.GetUserInfoListInGroup:
                    // _isRecursive is passed only to this call, together with _groupID.
                    response.UserInfos = userEx.GetUserInfoListInGroup(session, _groupID, _isRecursive);
                    break;
                case UserAccess.AddAdmin:
                    response.IsSuccessful = userEx.AddAdmin(session, _userID, ClientIP);
                    break;
                case UserAccess.RemoveAdmin:
                    response.IsSuccessful = userEx.RemoveAdmin(session, _userID, ClientIP);
                    break;
                default:
                    // Any other code is rejected.
                    throw ServiceError.UnknownServiceException;
            }

            return response;
        }

        internal override Type MessageCodeType { get { return typeof(UserAccess); } }

        internal override void ReadInternal(OZDataStream @in)
        {
            // Dereferences the user sub-object without a null check before reading any field.
            checkAvailability(Repository.Repository2.User.AccessType);

            // Eight reads in the exact order of WriteInternal; changing one side needs the same
            // change on the other.
            _userID = InfoSerializer.ReadString(@in);
            _userName = InfoSerializer.ReadString(@in);
            _password = InfoSerializer.ReadString(@in);
            _oldPassword = InfoSerializer.ReadString(@in);
            _newPassword = InfoSerializer.ReadString(@in);
            _description = InfoSerializer.ReadString(@in);
            _groupID = InfoSerializer.ReadString(@in);
            _isRecursive = @in.ReadBoolean();

            // The service parameters record only the user ID, user name and group ID; the password
            // fields and the description are not appended.
            m_svcParams.AppendFormat("user id;{0},user name;{1},group id;{2}", _userID, _userName, _groupID);
        }

        internal override void WriteInternal(OZDataStream @out)
        {
            InfoSerializer.WriteString(@out, _userID);
            InfoSerializer.WriteString(@out, _userName);
            InfoSerializer.WriteString(@out, _password);
            InfoSerializer.WriteString(@out, _oldPassword);
            InfoSerializer.WriteString(@out, _newPassword);
            InfoSerializer.WriteString(@out, _description);
            InfoSerializer.WriteString(@out, _groupID);
            @out.WriteBoolean(_isRecursive);
        }
        #endregion
    }

    /// <summary>
    /// Reply to OZRepositoryRequestUser. Yes/no answers (CheckPassword, IsAdministrator) come in
    /// IsSuccessful.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    internal class OZRepositoryResponseUser : OZCPResponse
    {
        #region -- Fields ----------------------------------------------------
        /// <summary>
        /// UserID answers CreateUser and ModifyName, IsSuccessful the yes/no and modify codes,
        /// UserInfo answers GetUserInfo, and UserInfos the two list codes.
        /// </summary>
        private String _userID;
        private bool _isSuccessful;
        private IUserInfo _userInfo;
        private IUserInfo[] _userInfos;
        #endregion

        #region -- Properties ------------------------------------------------
        internal String UserID { get { return _userID; } set { _userID = value; } }
        internal bool IsSuccessful { get { return _isSuccessful; } set { _isSuccessful = value; } }
        internal IUserInfo UserInfo { get { return _userInfo; } set { _userInfo = value; } }
        internal IUserInfo[] UserInfos { get { return _userInfos; } set { _userInfos = value; } }
        #endregion

        #region -- Abstract Overriding Implements ----------------------------
        internal override void ReadInternal(OZDataStream @in)
        {
            // The order is ID, flag, single info, info array, the same order as WriteInternal.
            _userID = InfoSerializer.ReadString(@in);
            _isSuccessful = @in.ReadBoolean();
            _userInfo = InfoSerializer.ReadUserInfo(@in);
            _userInfos = InfoSerializer.ReadUserInfos(@in);
        }

        internal override void WriteInternal(OZDataStream @out)
        {
            InfoSerializer.WriteString(@out, _userID);
            @out.WriteBoolean(_isSuccessful);
            InfoSerializer.Write(@out, _userInfo);
            InfoSerializer.Write(@out, _userInfos);
        }
        #endregion
    }
}
