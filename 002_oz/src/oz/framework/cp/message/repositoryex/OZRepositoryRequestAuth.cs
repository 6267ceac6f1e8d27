/*
 * Carries repository permission requests: reading or changing a group's or user's authority on a
 * category or item, and listing the groups, users, items or categories tied to one under an
 * authority. The message code selects the operation. ReadInternal and WriteInternal read and write
 * that operation's ids and authority in one shared order, and FetchMessage runs the operation
 * against the repository and fills an OZRepositoryResponseAuth. The response copies the code, so
 * its own ReadInternal and WriteInternal pick the one result field FetchMessage set, and a new
 * operation needs a case in each of these switches.
 */
using oz.framework.cp.io;
using oz.framework.repository;
using oz.framework.repository.service;
using Repository = zWjZ;
using ServiceError = OZServiceExceptions;
using oz.framework.repositoryex;
using oz.framework.repositoryex.info;
using System;
using System.Net.Sockets;
using System.Web;
using OZCPResponse = OZMessage;

namespace oz.framework.cp.message.repositoryex
{
    /// <summary>
    /// Request side: the category, user and item ids are inherited fields, and this class adds the
    /// group id and the authority value.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    public class OZRepositoryRequestAuth : OZRepositoryRequestEx
    {
        #region -- Fields ----------------------------------------------------
        /// <summary>
        /// Group id for the group operations, set through GroupID or read from the stream.
        /// </summary>
        private String _groupID;
        /// <summary>
        /// Authority sent with the Modify and listing operations and passed to the repository call.
        /// The Get...Auth operations take none, because an authority is their answer.
        /// </summary>
        private Authority _permission;
        #endregion

        #region -- Internal Properties ---------------------------------------
        /// <summary>
        /// These properties are set-only; the sending side fills the fields through them before
        /// WriteInternal.
        /// </summary>
        internal String GroupID { set { _groupID = value; } }
        internal Authority Permission { set { _permission = value; } }
        #endregion

        #region -- Abstract Overriding Implements ----------------------------
        /// <summary>
        /// Runs the decoded request; ReadInternal must already have filled the fields for this
        /// code, since each case uses only the ids its operation reads.
        /// </summary>
        internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, Object session)
        {
            // exclude guest
            if (Repository.AdapterManager.Adapter.Type == RepositoryType.None || Repository.AdapterManager.Adapter.Type == RepositoryType.NoneBackupHistory)
            {
                // Only under these two adapter types is the user named exactly "guest" refused;
                // the string comparison is case-sensitive, and under any other adapter type this
                // check is skipped.
                if (Repository.Repository2.Repository.GetUserName(session) == "guest")
                {
                    throw ServiceError.NotPermissionException;
                }
            }

            // The response takes the same code and environment, so its serialization selects the
            // field set in the switch below.
            OZRepositoryResponseAuth response = new OZRepositoryResponseAuth();
            response.MessageCode = MessageCode;
            this.Environment.CopyTo(response.Environment);

            // A code without a case here returns the response with no result field set;
            // ReadInternal throws for such codes before this point.
            switch ((AuthorityAccess)MessageCode)
            {
                case AuthorityAccess.ModifyGroupAuthToCategory:
                    // Modify calls also pass ClientIP and report through IsSuccessful. Get...Auth
                    // calls fill Permission, and each listing call fills one info array.
                    response.IsSuccessful = Repository.Repository2.GroupAuthorityToCategory.Modify(session, _categoryID, _groupID, _permission, ClientIP);
                    break;
                case AuthorityAccess.GetGroupAuthToCategory:
                    response.Permission = Repository.Repository2.GroupAuthorityToCategory.GetAuthority(session, _groupID, _categoryID);
                    break;
                case AuthorityAccess.GetGroupInfosOfCategory:
                    response.GroupInfos = Repository.Repository2.GroupAuthorityToCategory.GetGroupInfos(session, _categoryID, _permission);
                    break;
                case AuthorityAccess.GetItemInfosInCategoryOfGroup:
                    response.ItemInfos = Repository.Repository2.GroupAuthorityToCategory.GetItemInfos(session, _groupID, _categoryID, _permission);
                    break;
                case AuthorityAccess.ModifyGroupAuthToItem:
                    response.IsSuccessful = Repository.Repository2.GroupAuthorityToItem.Modify(session, _groupID, _itemID, _permission, ClientIP);
                    break;
                case AuthorityAccess.GetGroupAuthToItem:
                    response.Permission = Repository.Repository2.GroupAuthorityToItem.GetAuthority(session, _groupID, _itemID);
                    break;
                case AuthorityAccess.GetGroupInfosOfItem:
                    response.GroupInfos = Repository.Repository2.GroupAuthorityToItem.GetGroupInfos(session, _itemID, _permission);
                    break;
                case AuthorityAccess.GetItemInfosOfGroup:
                    response.ItemInfos = Repository.Repository2.GetGroupItemInfos(session, _groupID, null, _permission);
                    break;
                case AuthorityAccess.ModifyUserAuthToCategory:
                    response.IsSuccessful = Repository.Repository2.UserAuthorityToCategory.Modify(session, _userID, _categoryID, _permission, ClientIP);
                    break;
                case AuthorityAccess.GetUserAuthToCategory:
                    response.Permission = Repository.Repository2.UserAuthorityToCategory.GetAuthority(session, _userID, _categoryID);
                    break;
                case AuthorityAccess.GetUserInfosOfCategory:
                    response.UserInfos = Repository.Repository2.UserAuthorityToCategory.GetUserInfos(session, _categoryID, _permission);
                    break;
                // Both codes share one lookup, but only GetItemInfosInCategoryOfUser reads a
                // category id from the stream. For GetItemInfosOfUser, _categoryID keeps whatever
                // value the field already held.
                case AuthorityAccess.GetItemInfosInCategoryOfUser:
                case AuthorityAccess.GetItemInfosOfUser:
                    response.ItemInfos = Repository.Repository2.GetUserItemInfos(session, _userID, _categoryID, _permission);
                    break;
                case AuthorityAccess.ModifyUserAuthToItem:
                    response.IsSuccessful = Repository.Repository2.UserAuthorityToItem.Modify(session, _userID, _itemID, _permission, ClientIP);
                    break;
                case AuthorityAccess.GetUserAuthToItem:
                    response.Permission = Repository.Repository2.UserAuthorityToItem.GetAuthority(session, _userID, _itemID);
                    break;
                case AuthorityAccess.GetUserInfosOfItem:
                    response.UserInfos = Repository.Repository2.UserAuthorityToItem.GetUserInfos(session, _itemID, _permission);
                    break;
                case AuthorityAccess.GetCategoryInfosOfGroup:
                    response.CategoryInfos = Repository.Repository2.GroupAuthorityToCategory.GetCategoryInfos(session, _groupID, _categoryID, _permission);
                    break;
                case AuthorityAccess.GetCategoryInfosOfUser:
                    response.CategoryInfos = Repository.Repository2.UserAuthorityToCategory.GetCategoryInfos(session, _userID, _categoryID, _permission);
                    break;
            }

            return response;
        }

        /// <summary>
        /// Reports AuthorityAccess as the enum that MessageCode is cast to in these switches.
        /// </summary>
        internal override Type MessageCodeType { get { return typeof(AuthorityAccess); } }

        /// <summary>
        /// Parses the fields for the current code in the order WriteInternal writes them: ids as
        /// strings first, then the authority as an int. It records them in m_svcParams as
        /// comma-separated name;value pairs, such as "category id;C1,group id;G1". Enum values are
        /// formatted by name.
        /// </summary>
        internal override void ReadInternal(OZDataStream @in)
        {
            // The availability check runs before any field is read from the stream.
            checkAvailability(Repository.Repository2.UserAuthorityToItem.AccessType);

            switch ((AuthorityAccess)MessageCode)
            {
                // The two codes share one layout: category id, group id, then authority.
                case AuthorityAccess.ModifyGroupAuthToCategory:
                case AuthorityAccess.GetItemInfosInCategoryOfGroup:
                    _categoryID = @in.ReadString();
                    _groupID = @in.ReadString();
                    _permission = (Authority)@in.ReadInt();
                    m_svcParams.AppendFormat("category id;{0},group id;{1},permission;{2}", _categoryID, _groupID, _permission);
                    break;
                // The Get...Auth layouts carry two ids and no authority.
                case AuthorityAccess.GetGroupAuthToCategory:
                    _categoryID = @in.ReadString();
                    _groupID = @in.ReadString();
                    m_svcParams.AppendFormat("category id;{0},group id;{1}", _categoryID, _groupID);
                    break;
                // A category listing takes only the category id and the authority.
                case AuthorityAccess.GetGroupInfosOfCategory:
                    _categoryID = @in.ReadString();
                    _permission = (Authority)@in.ReadInt();
                    m_svcParams.AppendFormat("category id;{0},permission;{1}", _categoryID, _permission);
                    break;
                case AuthorityAccess.ModifyGroupAuthToItem:
                    _groupID = @in.ReadString();
                    _itemID = @in.ReadString();
                    _permission = (Authority)@in.ReadInt();
                    m_svcParams.AppendFormat("group id;{0},item id;{1},permission;{2}", _groupID, _itemID, _permission);
                    break;
                case AuthorityAccess.GetGroupAuthToItem:
                    _groupID = @in.ReadString();
                    _itemID = @in.ReadString();
                    m_svcParams.AppendFormat("group id;{0},item id;{1}", _groupID, _itemID);
                    break;
                case AuthorityAccess.GetGroupInfosOfItem:
                    _itemID = @in.ReadString();
                    _permission = (Authority)@in.ReadInt();
                    m_svcParams.AppendFormat("item id;{0},permission;{1}", _itemID, _permission);
                    break;
                // This layout is group id then category id, with no authority, so _permission is
                // not set from the stream for this code.
                case AuthorityAccess.GetItemInfosOfGroup:
                    _groupID = @in.ReadString();
                    _categoryID = @in.ReadString();
                    m_svcParams.AppendFormat("group id;{0},item id;{1},category id;{2}", _groupID, _itemID, _categoryID);
                    break;
                // The user-category layout puts the user id first, while the group-category layout
                // above puts the category id first.
                case AuthorityAccess.ModifyUserAuthToCategory:
                case AuthorityAccess.GetItemInfosInCategoryOfUser:
                    _userID = @in.ReadString();
                    _categoryID = @in.ReadString();
                    _permission = (Authority)@in.ReadInt();
                    m_svcParams.AppendFormat("user id;{0},category id;{1},permission;{2}", _userID, _categoryID, _permission);
                    break;
                case AuthorityAccess.GetUserAuthToCategory:
                    _userID = @in.ReadString();
                    _categoryID = @in.ReadString();
                    m_svcParams.AppendFormat("user id;{0},category id;{1}", _userID, _categoryID);
                    break;
                case AuthorityAccess.GetUserInfosOfCategory:
                    _categoryID = @in.ReadString();
                    _permission = (Authority)@in.ReadInt();
                    m_svcParams.AppendFormat("category id;{0},permission;{1}", _categoryID, _permission);
                    break;
                case AuthorityAccess.ModifyUserAuthToItem:
                    _userID = @in.ReadString();
                    _itemID = @in.ReadString();
                    _permission = (Authority)@in.ReadInt();
                    m_svcParams.AppendFormat("user id;{0},item id;{1},permission;{2}", _userID, _itemID, _permission);
                    break;
                case AuthorityAccess.GetUserAuthToItem:
                    _userID = @in.ReadString();
                    _itemID = @in.ReadString();
                    m_svcParams.AppendFormat("user id;{0},item id;{1}", _userID, _itemID);
                    break;
                case AuthorityAccess.GetUserInfosOfItem:
                    _itemID = @in.ReadString();
                    _permission = (Authority)@in.ReadInt();
                    m_svcParams.AppendFormat("item id;{0},permission;{1}", _itemID, _permission);
                    break;
                // Unlike GetItemInfosInCategoryOfUser, this layout has no category id: only the
                // user id, then the authority.
                case AuthorityAccess.GetItemInfosOfUser:
                    _userID = @in.ReadString();
                    _permission = (Authority)@in.ReadInt();
                    m_svcParams.AppendFormat("user id;{0},permission;{1}", _userID, _permission);
                    break;
                case AuthorityAccess.GetCategoryInfosOfGroup:
                    // The wire order is group id then category id, although the log text names the
                    // category first.
                    _groupID = @in.ReadString();
                    _categoryID = @in.ReadString();
                    _permission = (Authority)@in.ReadInt();
                    m_svcParams.AppendFormat("category id;{0},group id;{1},permission;{2}", _categoryID, _groupID, _permission);
                    break;
                case AuthorityAccess.GetCategoryInfosOfUser:
                    _userID = @in.ReadString();
                    _categoryID = @in.ReadString();
                    _permission = (Authority)@in.ReadInt();
                    m_svcParams.AppendFormat("category id;{0},user id;{1},permission;{2}", _categoryID, _userID, _permission);
                    break;
                default:
                    // Codes outside the enum cases are rejected here, before FetchMessage can run
                    // them.
                    throw ServiceError.UnknownServiceException;
            }
        }

        /// <summary>
        /// Writes each code's fields in exactly the order ReadInternal reads them; changing one
        /// side without the other misaligns every later field in the message.
        /// </summary>
        internal override void WriteInternal(OZDataStream @out)
        {
            switch ((AuthorityAccess)MessageCode)
            {
                case AuthorityAccess.ModifyGroupAuthToCategory:
                case AuthorityAccess.GetItemInfosInCategoryOfGroup:
                    @out.WriteString(_categoryID);
                    @out.WriteString(_groupID);
                    @out.WriteInt(_permission);
                    break;
                case AuthorityAccess.GetGroupAuthToCategory:
                    @out.WriteString(_categoryID);
                    @out.WriteString(_groupID);
                    break;
                case AuthorityAccess.GetGroupInfosOfCategory:
                    @out.WriteString(_categoryID);
                    @out.WriteInt(_permission);
                    break;
                case AuthorityAccess.ModifyGroupAuthToItem:
                    @out.WriteString(_groupID);
                    @out.WriteString(_itemID);
                    @out.WriteInt(_permission);
                    break;
                case AuthorityAccess.GetGroupAuthToItem:
                    @out.WriteString(_groupID);
                    @out.WriteString(_itemID);
                    break;
                case AuthorityAccess.GetGroupInfosOfItem:
                    @out.WriteString(_itemID);
                    @out.WriteInt(_permission);
                    break;
                case AuthorityAccess.GetItemInfosOfGroup:
                    @out.WriteString(_groupID);
                    @out.WriteString(_categoryID);
                    break;
                case AuthorityAccess.ModifyUserAuthToCategory:
                case AuthorityAccess.GetItemInfosInCategoryOfUser:
                    @out.WriteString(_userID);
                    @out.WriteString(_categoryID);
                    @out.WriteInt(_permission);
                    break;
                case AuthorityAccess.GetUserAuthToCategory:
                    @out.WriteString(_userID);
                    @out.WriteString(_categoryID);
                    break;
                case AuthorityAccess.GetUserInfosOfCategory:
                    @out.WriteString(_categoryID);
                    @out.WriteInt(_permission);
                    break;
                case AuthorityAccess.ModifyUserAuthToItem:
                    @out.WriteString(_userID);
                    @out.WriteString(_itemID);
                    @out.WriteInt(_permission);
                    break;
                case AuthorityAccess.GetUserAuthToItem:
                    @out.WriteString(_userID);
                    @out.WriteString(_itemID);
                    break;
                case AuthorityAccess.GetUserInfosOfItem:
                    @out.WriteString(_itemID);
                    @out.WriteInt(_permission);
                    break;
                // This layout matches ReadInternal's: user id and authority, with no category id.
                case AuthorityAccess.GetItemInfosOfUser:
                    @out.WriteString(_userID);
                    @out.WriteInt(_permission);
                    break;
                case AuthorityAccess.GetCategoryInfosOfGroup:
                    @out.WriteString(_groupID);
                    @out.WriteString(_categoryID);
                    @out.WriteInt(_permission);
                    break;
                case AuthorityAccess.GetCategoryInfosOfUser:
                    @out.WriteString(_userID);
                    @out.WriteString(_categoryID);
                    @out.WriteInt(_permission);
                    break;
                default:
                    throw ServiceError.UnknownServiceException;
            }
        }
        #endregion
    }

    /// <summary>
    /// Response side: holds the result of one operation, chosen by the copied message code; the
    /// fields for other operations stay at their defaults.
    /// </summary>
    [global::oz.util.DenyObfuscation]
    internal class OZRepositoryResponseAuth : OZCPResponse
    {
        #region -- Fields ----------------------------------------------------
        /// <summary>
        /// Answer to the Get...Auth operations.
        /// </summary>
        private Authority _permission;
        /// <summary>
        /// Outcome of the Modify operations.
        /// </summary>
        private bool _isSuccessful;

        /// <summary>
        /// Listing results; each array is sent only for the codes whose case writes it.
        /// </summary>
        private IUserInfo[] _userInfos;
        private IItemInfo[] _itemInfos;
        private IGroupInfo[] _groupInfos;
        private ICategoryInfo[] _categoryInfos;
        #endregion

        #region -- Properties ------------------------------------------------
        internal bool IsSuccessful
        {
            get { return _isSuccessful; }
            set { _isSuccessful = value; }
        }

        internal Authority Permission
        {
            get { return _permission; }
            set { _permission = value; }
        }

        internal IUserInfo[] UserInfos
        {
            get { return _userInfos; }
            set { _userInfos = value; }
        }

        internal IItemInfo[] ItemInfos
        {
            get { return _itemInfos; }
            set { _itemInfos = value; }
        }

        internal IGroupInfo[] GroupInfos
        {
            get { return _groupInfos; }
            set { _groupInfos = value; }
        }

        internal ICategoryInfo[] CategoryInfos
        {
            get { return _categoryInfos; }
            set { _categoryInfos = value; }
        }
        #endregion

        #region -- Abstract Overriding Implements ----------------------------
        /// <summary>
        /// Reads the single result field for the code, grouped the same way WriteInternal writes
        /// it. Unlike the request, a code with no case reads nothing and does not throw.
        /// </summary>
        internal override void ReadInternal(OZDataStream @in)
        {
            switch ((AuthorityAccess)MessageCode)
            {
                case AuthorityAccess.ModifyGroupAuthToCategory:
                case AuthorityAccess.ModifyGroupAuthToItem:
                case AuthorityAccess.ModifyUserAuthToCategory:
                case AuthorityAccess.ModifyUserAuthToItem:
                    _isSuccessful = @in.ReadBoolean();
                    break;
                case AuthorityAccess.GetGroupAuthToCategory:
                case AuthorityAccess.GetGroupAuthToItem:
                case AuthorityAccess.GetUserAuthToCategory:
                case AuthorityAccess.GetUserAuthToItem:
                    // The authority travels as an int and is cast back to Authority.
                    _permission = (Authority)@in.ReadInt();
                    break;
                case AuthorityAccess.GetGroupInfosOfCategory:
                case AuthorityAccess.GetGroupInfosOfItem:
                    // InfoSerializer reads back the layout its Write call produced for the same
                    // info type.
                    _groupInfos = InfoSerializer.ReadGroupInfos(@in);
                    break;
                case AuthorityAccess.GetItemInfosInCategoryOfGroup:
                case AuthorityAccess.GetItemInfosOfGroup:
                case AuthorityAccess.GetItemInfosInCategoryOfUser:
                case AuthorityAccess.GetItemInfosOfUser:
                    _itemInfos = InfoSerializer.ReadItemInfos(@in);
                    break;
                case AuthorityAccess.GetUserInfosOfCategory:
                case AuthorityAccess.GetUserInfosOfItem:
                    _userInfos = InfoSerializer.ReadUserInfos(@in);
                    break;
                case AuthorityAccess.GetCategoryInfosOfGroup:
                case AuthorityAccess.GetCategoryInfosOfUser:
                    _categoryInfos = InfoSerializer.ReadCategoryInfos(@in);
                    break;
            }
        }

        /// <summary>
        /// Writes the one field FetchMessage set for this code; every code the request's
        /// FetchMessage handles has exactly one case here.
        /// </summary>
        internal override void WriteInternal(OZDataStream @out)
        {
            switch ((AuthorityAccess)MessageCode)
            {
                case AuthorityAccess.ModifyGroupAuthToCategory:
                case AuthorityAccess.ModifyGroupAuthToItem:
                case AuthorityAccess.ModifyUserAuthToCategory:
                case AuthorityAccess.ModifyUserAuthToItem:
                    @out.WriteBoolean(_isSuccessful);
                    break;
                case AuthorityAccess.GetGroupAuthToCategory:
                case AuthorityAccess.GetGroupAuthToItem:
                case AuthorityAccess.GetUserAuthToCategory:
                case AuthorityAccess.GetUserAuthToItem:
                    @out.WriteInt(_permission);
                    break;
                case AuthorityAccess.GetGroupInfosOfCategory:
                case AuthorityAccess.GetGroupInfosOfItem:
                    InfoSerializer.Write(@out, _groupInfos);
                    break;
                case AuthorityAccess.GetItemInfosInCategoryOfGroup:
                case AuthorityAccess.GetItemInfosOfGroup:
                case AuthorityAccess.GetItemInfosInCategoryOfUser:
                case AuthorityAccess.GetItemInfosOfUser:
                    InfoSerializer.Write(@out, _itemInfos);
                    break;
                case AuthorityAccess.GetUserInfosOfCategory:
                case AuthorityAccess.GetUserInfosOfItem:
                    InfoSerializer.Write(@out, _userInfos);
                    break;
                case AuthorityAccess.GetCategoryInfosOfGroup:
                case AuthorityAccess.GetCategoryInfosOfUser:
                    InfoSerializer.Write(@out, _categoryInfos);
                    break;
            }
        }
        #endregion
    }
}
