/*
 * Carries a group request from client to server and a GroupAccess-coded reply back. On the server,
 * ReadInternal first checks that the configured group part offers the code and only then reads the
 * fields, and FetchMessage passes them to one group call. Both request and reply always write
 * every field in a fixed order, so ReadInternal and WriteInternal must list the same fields in the
 * same order. A reply field that the chosen code does not fill keeps its default of null or false
 * but is still sent.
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
    /// Ex group request (GroupAccess codes): create, rename, describe, delete and move groups,
    /// create and move users in groups, group lookups and group administrators. Every field
    /// travels whatever the code.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    public class OZRepositoryRequestGroup : OZRepositoryRequestEx
    {
        #region -- Fields ----------------------------------------------------
        private String _groupID;
        private String _groupName;
        /// <summary>
        /// Used only by CreateGroup, as the parent under which the new group is made.
        /// </summary>
        private String _parentGroupID;
        /// <summary>
        /// Destination group for TransferUser and TransferGroup.
        /// </summary>
        private String _newGroupID;
        private String _description;
        private String _userName;
        /// <summary>
        /// Used only by CreateUser, which passes it on together with _userName.
        /// </summary>
        private String _password;
        /// <summary>
        /// Read only by GetGroupInfoListInGroup; every other code ignores it.
        /// </summary>
        private bool _isRecursive;
        #endregion

        #region -- Internal Properties ---------------------------------------
        internal String GroupID { set { _groupID = value; } }
        internal String GroupName { set { _groupName = value; } }
        internal String ParentGroupID { set { _parentGroupID = value; } }
        internal String NewGroupID { set { _newGroupID = value; } }
        internal String Description { set { _description = value; } }
        internal String UserName { set { _userName = value; } }
        internal String Password { set { _password = value; } }
        internal bool IsRecursive { set { _isRecursive = value; } }
        #endregion

        #region -- Abstract Overriding Implements ----------------------------
        /// <summary>
        /// Builds a reply that carries the request's message code and a copy of its environment,
        /// then makes exactly one group call chosen by the code. Each case sets only the reply
        /// property its call returns. An exception from the adapter leaves this method before the
        /// reply is returned.
        /// </summary>
        internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, Object session)
        {
            IRepositoryGroup group = Repository.Repository2.Group;
            OZRepositoryResponseGroup response = new OZRepositoryResponseGroup();
            response.MessageCode = MessageCode;
            this.Environment.CopyTo(response.Environment);

            // A code that passed checkAvailability but has no case here still fails, through the
            // default branch with UnknownServiceException.
            switch ((GroupAccess)MessageCode)
            {
                case GroupAccess.CreateGroup:
                    response.GroupID = group.CreateGroup(session, _groupName, _parentGroupID, _description, ClientIP);
                    break;
                case GroupAccess.ModifyGroupName:
                    response.GroupID = group.ModifyGroupName(session, _groupID, _groupName, ClientIP);
                    break;
                case GroupAccess.ModifyGroupDescription:
                    response.IsSuccessful = group.ModifyGroupDescription(session, _groupID, _description);
                    break;
                case GroupAccess.DeleteGroup:
                    response.IsSuccessful = group.DeleteGroup(session, _groupID, ClientIP);
                    break;
                // CreateUser is called on the repository adapter itself, not on its group part,
                // yet it is a group code, so it was checked against Group.AccessType in
                // ReadInternal.
                case GroupAccess.CreateUser:
                    response.UserID = Repository.Repository2.CreateUser(session, _userName, _password, _groupID, _description, ClientIP);
                    break;
                case GroupAccess.TransferUser:
                    response.IsSuccessful = group.TransferUser(session, _userID, _newGroupID, ClientIP);
                    break;
                case GroupAccess.TransferGroup:
                    response.IsSuccessful = group.TransferGroup(session, _groupID, _newGroupID, ClientIP);
                    break;
                // GetUserInfos and GetAdministrators both fill UserInfos; the message code tells
                // the reader which list it holds.
                case GroupAccess.GetUserInfos:
                    response.UserInfos = group.GetUserInfos(session, _groupID);
                    break;
                case GroupAccess.GetGroupInfo:
                    response.GroupInfo = group.GetGroupInfo(session, _groupID);
                    break;
                case GroupAccess.GetSubGroupInfos:
                    response.GroupInfos = group.GetSubGroupInfos(session, _groupID);
                    break;
                case GroupAccess.GetParentGroupInfo:
                    response.GroupInfo = group.GetParentGroupInfo(session, _groupID);
                    break;
                case GroupAccess.GetGroupID:
                    response.GroupID = group.GetGroupID(session, _userID);
                    break;
                case GroupAccess.AddGroupAdministrator:
                    response.IsSuccessful = group.AddGroupAdministrator(session, _userID, _groupID, ClientIP);
                    break;
                case GroupAccess.RemoveGroupAdministrator:
                    response.IsSuccessful = group.RemoveGroupAdministrator(session, _userID, _groupID, ClientIP);
                    break;
                case GroupAccess.IsGroupAdministrator:
                    response.IsGroupAdministrator = group.IsGroupAdministrator(session, _userID, _groupID);
                    break;
                case GroupAccess.GetAdministrators:
                    response.UserInfos = group.GetAdministrators(session, _groupID);
                    break;
                case GroupAccess.GetGroupInfoListInGroup:
                    {
                        // Only the RepositoryGroup type offers this call. Any other group adapter
                        // makes the code fail with NotSupportedRepositoryServiceException, even
                        // when AccessType lists it.
                        RepositoryGroup groupEx = group as RepositoryGroup;
                        if (groupEx == null) throw ServiceError.NotSupportedRepositoryServiceException;
                        response.GroupInfos = groupEx.GetGroupInfoListInGroup(session, _groupID, _isRecursive);
                    }
                    break;
                case GroupAccess.GetAuthGroupInfoList:
                    response.GroupInfos = group.GetAuthGroupInfoList(session, _groupID);
                    break;
                default:
                    throw ServiceError.UnknownServiceException;
            }

            return response;
        }

        internal override Type MessageCodeType { get { return typeof(GroupAccess); } }

        internal override void ReadInternal(OZDataStream @in)
        {
            // The check runs before any field is read. An unsupported code therefore throws before
            // the payload is consumed, instead of after it has been parsed.
            checkAvailability(Repository.Repository2.Group.AccessType);

            // _userID is the field inherited from the base class, and it goes first. The order of
            // these reads must match WriteInternal field for field, or every later value lands in
            // the wrong field.
            _userID = InfoSerializer.ReadString(@in);
            _groupID = InfoSerializer.ReadString(@in);
            _groupName = InfoSerializer.ReadString(@in);
            _parentGroupID = InfoSerializer.ReadString(@in);
            _newGroupID = InfoSerializer.ReadString(@in);
            _description = InfoSerializer.ReadString(@in);
            _userName = InfoSerializer.ReadString(@in);
            _password = InfoSerializer.ReadString(@in);
            _isRecursive = @in.ReadBoolean();

            // Records the IDs and the group name for the service log. Description, user name and
            // password are left out.
            m_svcParams.AppendFormat("group id;{0},group name;{1},user id;{2},new group id;{3}", _groupID, _groupName, _userID, _newGroupID);
        }

        /// <summary>
        /// Writes all eight strings and the flag whatever the code, in the order ReadInternal
        /// expects.
        /// </summary>
        internal override void WriteInternal(OZDataStream @out)
        {
            InfoSerializer.WriteString(@out, _userID);
            InfoSerializer.WriteString(@out, _groupID);
            InfoSerializer.WriteString(@out, _groupName);
            InfoSerializer.WriteString(@out, _parentGroupID);
            InfoSerializer.WriteString(@out, _newGroupID);
            InfoSerializer.WriteString(@out, _description);
            InfoSerializer.WriteString(@out, _userName);
            InfoSerializer.WriteString(@out, _password);
            @out.WriteBoolean(_isRecursive);
        }
        #endregion
    }

    /// <summary>
    /// Reply to OZRepositoryRequestGroup.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    internal class OZRepositoryResponseGroup : OZCPResponse
    {
        #region -- Fields ----------------------------------------------------
        private String _groupID;
        private String _userID;
        private bool _isSuccessful;
        private bool _isGroupAdministrator;
        private IGroupInfo _groupInfo;
        private IGroupInfo[] _groupInfos;
        private IUserInfo[] _userInfos;
        #endregion

        #region -- Properties ------------------------------------------------
        /// <summary>
        /// GroupID holds the result of CreateGroup, ModifyGroupName and GetGroupID.
        /// </summary>
        internal String GroupID { get { return _groupID; } set { _groupID = value; } }
        internal String UserID { get { return _userID; } set { _userID = value; } }
        internal bool IsSuccessful { get { return _isSuccessful; } set { _isSuccessful = value; } }
        internal bool IsGroupAdministrator { get { return _isGroupAdministrator; } set { _isGroupAdministrator = value; } }
        /// <summary>
        /// GroupInfo is shared by GetGroupInfo and GetParentGroupInfo, and GroupInfos by
        /// GetSubGroupInfos, GetGroupInfoListInGroup and GetAuthGroupInfoList.
        /// </summary>
        internal IGroupInfo GroupInfo { get { return _groupInfo; } set { _groupInfo = value; } }
        internal IGroupInfo[] GroupInfos { get { return _groupInfos; } set { _groupInfos = value; } }
        internal IUserInfo[] UserInfos { get { return _userInfos; } set { _userInfos = value; } }
        #endregion

        #region -- Abstract Overriding Implements ----------------------------
        /// <summary>
        /// Reads the same seven values in the same order that WriteInternal writes them.
        /// </summary>
        internal override void ReadInternal(OZDataStream @in)
        {
            _groupID = InfoSerializer.ReadString(@in);
            _userID = InfoSerializer.ReadString(@in);
            _isSuccessful = @in.ReadBoolean();
            _isGroupAdministrator = @in.ReadBoolean();
            _groupInfo = InfoSerializer.ReadGroupInfo(@in);
            _groupInfos = InfoSerializer.ReadGroupInfos(@in);
            _userInfos = InfoSerializer.ReadUserInfos(@in);
        }

        internal override void WriteInternal(OZDataStream @out)
        {
            InfoSerializer.WriteString(@out, _groupID);
            InfoSerializer.WriteString(@out, _userID);
            @out.WriteBoolean(_isSuccessful);
            @out.WriteBoolean(_isGroupAdministrator);
            InfoSerializer.Write(@out, _groupInfo);
            InfoSerializer.Write(@out, _groupInfos);
            InfoSerializer.Write(@out, _userInfos);
        }
        #endregion
    }
}
