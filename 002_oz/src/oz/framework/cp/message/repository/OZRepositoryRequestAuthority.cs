/*
 * Carries repository permission requests and their replies. The request decodes user, group, item
 * or category IDs and a permission according to its message code. FetchMessage hands these to the
 * matching repository authority service, and the paired response returns the looked-up permission.
 * ReadInternal and WriteInternal must keep the same field order for each code, since the stream
 * carries no field tags. Update codes set a permission and get an empty reply body, while GET
 * codes send no permission and get one byte back.
 */
using System;

using oz.framework.repository;
using oz.framework.cp.io;
using oz.framework.cp.message.config;
using oz.repository;
using OZ.Base.Service;
using oz.util;
using System.Web;
using OZS.Repository.Messages;
using OZS.Common.Exceptions;
using OZS.Base;
using oz.framework.csAPI.Config;
using OZS.Repository.Types;
using oz.security;
using OZ.Repository.Security;
using System.Web.SessionState;
using OZ.Common.Messages;
using oz.security.sharing;
using OZCPResponse = OZMessage;
using OZRepositoryMessageException = OZServiceExceptions;
using OZServiceManager = zWjZ;
using OZIDConverter = oz.framework.cp.RepositoryIDRegistry;

namespace oz.framework.cp.message.repository
{

    /// <summary>
    /// Only the fields that the current message code uses are filled by ReadInternal; the others
    /// keep whatever values they held before.
    /// </summary>
    public sealed class OZRepositoryRequestAuthority : OZCPRequest
    {
        #region Variable Definition
        private int m_itemID;
        private int m_categoryID;
        private int m_userID;
        /// <summary>
        /// Has only a setter; the value is read inside this class by the group-based messages.
        /// </summary>
        private int m_groupID;
        /// <summary>
        /// Filled only by the four update messages and sent as a single byte on the wire.
        /// </summary>
        private Authority m_permission;
        internal int IntUserID
        {
            get { return m_userID; }
            set { m_userID = value; }
        }
        internal int IntItemID
        {
            get { return m_itemID; }
            set { m_itemID = value; }
        }
        internal int IntCategoryID
        {
            get { return m_categoryID; }
            set { m_categoryID = value; }
        }
        internal int GroupID
        {
            set { m_groupID = value; }
        }
        internal Authority Permission
        {
            get { return m_permission; }
            set { m_permission = value; }
        }

        #endregion

        internal override OZCPResponse FetchMessage(oz.framework.cp.io.OZDataStream @out, HttpContext current, object session)
        {
            OZRepositoryResponseAuthority authr = new OZRepositoryResponseAuthority();
            authr.MessageCode = this.MessageCode;
            // Passes the request's Environment into the response before any service call runs.
            Environment.CopyTo(authr.Environment);
            switch ((OZRepositoryMessage)MessageCode)
            {
                case OZRepositoryMessage.UPDATE_ITEM_USER_AUTH:
                    // Update calls also pass ClientIP to the service, while the GET calls do not.
                    OZServiceManager.Repository2.UserAuthorityToItem.Modify(session, OZIDConverter.GetUserID(m_userID), OZIDConverter.GetItemID(m_itemID), m_permission, ClientIP);
                    break;
                case OZRepositoryMessage.UPDATE_ITEM_GROUP_AUTH:
                    OZServiceManager.Repository2.GroupAuthorityToItem.Modify(session, OZIDConverter.GetGroupID(m_groupID), OZIDConverter.GetItemID(m_itemID), m_permission, ClientIP);
                    break;
                case OZRepositoryMessage.GET_USER_AUTH_ITEM:
                    // Only the GET cases store a result in authr.Permission, which is the only
                    // value the response writes back.
                    authr.Permission = OZServiceManager.Repository2.UserAuthorityToItem.GetAuthority(session, OZIDConverter.GetUserID(m_userID), OZIDConverter.GetItemID(m_itemID)); break;
                case OZRepositoryMessage.GET_GROU_AUTH_ITEM:
                    authr.Permission = OZServiceManager.Repository2.GroupAuthorityToItem.GetAuthority(session, OZIDConverter.GetGroupID(m_groupID), OZIDConverter.GetItemID(m_itemID));
                    break;
                case OZRepositoryMessage.UPDATE_CATEGORY_USERAUTH:
                    OZServiceManager.Repository2.UserAuthorityToCategory.Modify(session, OZIDConverter.GetUserID(m_userID), OZIDConverter.GetCategoryID(m_categoryID), m_permission, ClientIP);
                    break;
                case OZRepositoryMessage.UPDATE_CATEGORY_GROUPAUTH:
                    // Here the category ID is passed before the group ID, the reverse of the
                    // item-group calls above; the GET call for group and category below uses the
                    // same order.
                    OZServiceManager.Repository2.GroupAuthorityToCategory.Modify(session, OZIDConverter.GetCategoryID(m_categoryID), OZIDConverter.GetGroupID(m_groupID), m_permission, ClientIP);
                    break;
                case OZRepositoryMessage.GET_USERAUTH_CATEGORY:
                    authr.Permission = OZServiceManager.Repository2.UserAuthorityToCategory.GetAuthority(session, OZIDConverter.GetUserID(m_userID), OZIDConverter.GetCategoryID(m_categoryID)); break;
                case OZRepositoryMessage.GET_GROUPAUTH_CATEGORY:
                    authr.Permission = OZServiceManager.Repository2.GroupAuthorityToCategory.GetAuthority(session, OZIDConverter.GetCategoryID(m_categoryID), OZIDConverter.GetGroupID(m_groupID)); break;
            }
            return authr;
        }

        internal override System.Type MessageCodeType { get { return typeof(OZRepositoryMessage); } }
        #region ReadWrite Override

        /// <summary>
        /// Reads only the fields the current code carries, in stream order, and adds a text copy of
        /// them to m_svcParams. A code outside the eight cases throws UnknownServiceException.
        /// </summary>
        internal override void ReadInternal(OZDataStream @in)
        {
            switch ((OZRepositoryMessage)MessageCode)
            {
                // Update messages send the subject (user or group) first, then the target (item or
                // category), then one permission byte.
                case OZRepositoryMessage.UPDATE_ITEM_USER_AUTH:
                    m_userID = @in.ReadInt(); 
                    m_itemID = @in.ReadInt();
                    // The byte is cast straight to Authority, and the code makes no range check on
                    // it.
                    m_permission = (Authority)@in.ReadByte();
                    this.m_svcParams.AppendFormat("user id;{0},item id;{1},permission;{2}", m_userID, m_itemID, m_permission);
                    break;
                case OZRepositoryMessage.UPDATE_ITEM_GROUP_AUTH:
                    m_groupID = @in.ReadInt();
                    m_itemID = @in.ReadInt();
                    m_permission = (Authority)@in.ReadByte();
                    this.m_svcParams.AppendFormat("group id;{0},item id;{1},permission;{2}", m_groupID, m_itemID, m_permission);
                    break;
                // GET messages send the target first and the subject second, the reverse of the
                // update messages. For example, item 7 and user 3 arrive as int 7 then int 3. This
                // sets m_itemID to 7 and m_userID to 3 and appends "user id;3,item id;7".
                case OZRepositoryMessage.GET_USER_AUTH_ITEM: 
                    m_itemID = @in.ReadInt();
                    m_userID = @in.ReadInt();
                    this.m_svcParams.AppendFormat("user id;{0},item id;{1}", m_userID, m_itemID);
                    break;
                case OZRepositoryMessage.GET_GROU_AUTH_ITEM:
                    m_itemID = @in.ReadInt();
                    m_groupID = @in.ReadInt();
                    this.m_svcParams.AppendFormat("group id;{0},item id;{1}", m_groupID, m_itemID);
                    break;
                case OZRepositoryMessage.UPDATE_CATEGORY_USERAUTH: 
                    m_userID = @in.ReadInt();
                    m_categoryID = @in.ReadInt();
                    m_permission = (Authority)@in.ReadByte();
                    this.m_svcParams.AppendFormat("user id;{0},category id;{1},permission;{2}", m_userID, m_categoryID, m_permission);
                    break;
                case OZRepositoryMessage.UPDATE_CATEGORY_GROUPAUTH:
                    m_groupID = @in.ReadInt();
                    m_categoryID = @in.ReadInt();
                    m_permission = (Authority)@in.ReadByte();
                    this.m_svcParams.AppendFormat("group id;{0},category id;{1},permission;{2}", m_groupID,  m_categoryID, m_permission);
                    break;
                case OZRepositoryMessage.GET_USERAUTH_CATEGORY:
                    m_categoryID = @in.ReadInt();
                    m_userID = @in.ReadInt(); 
                    // Unlike the other cases, this text lists the category before the user, but
                    // the fields read are still category then user.
                    this.m_svcParams.AppendFormat("category id;{0},user id;{1}", m_categoryID, m_userID);
                    break;
                case OZRepositoryMessage.GET_GROUPAUTH_CATEGORY:
                    m_categoryID = @in.ReadInt();
                    m_groupID = @in.ReadInt(); 
                    this.m_svcParams.AppendFormat("group id;{0},category id;{1}", m_groupID, m_categoryID);
                    break;
                default:
                    throw OZRepositoryMessageException.UnknownServiceException;
            }
        }

        /// <summary>
        /// Must write exactly the fields, in the same order, that ReadInternal reads for each code,
        /// or the receiving side will misparse the stream. Unknown codes throw, as they do in
        /// ReadInternal.
        /// </summary>
        internal override void WriteInternal(OZDataStream @out)
        {
            switch ((OZRepositoryMessage)MessageCode)
            {
                case OZRepositoryMessage.UPDATE_ITEM_USER_AUTH: @out.WriteInt(m_userID); @out.WriteInt(m_itemID); @out.WriteByte(m_permission); break;
                case OZRepositoryMessage.UPDATE_ITEM_GROUP_AUTH: @out.WriteInt(m_groupID); @out.WriteInt(m_itemID); @out.WriteByte(m_permission); break;
                case OZRepositoryMessage.GET_USER_AUTH_ITEM: @out.WriteInt(m_itemID); @out.WriteInt(m_userID); break;
                case OZRepositoryMessage.GET_GROU_AUTH_ITEM: @out.WriteInt(m_itemID); @out.WriteInt(m_groupID); break;
                case OZRepositoryMessage.UPDATE_CATEGORY_USERAUTH: @out.WriteInt(m_userID); @out.WriteInt(m_categoryID); @out.WriteByte(m_permission); break;
                case OZRepositoryMessage.UPDATE_CATEGORY_GROUPAUTH: @out.WriteInt(m_groupID); @out.WriteInt(m_categoryID); @out.WriteByte(m_permission); break;
                case OZRepositoryMessage.GET_USERAUTH_CATEGORY: @out.WriteInt(m_categoryID); @out.WriteInt(m_userID); break;
                case OZRepositoryMessage.GET_GROUPAUTH_CATEGORY: @out.WriteInt(m_categoryID); @out.WriteInt(m_groupID); break;
               
                default:
                    throw OZRepositoryMessageException.UnknownServiceException;
            }
        }
        #endregion
    }


    [oz.util.DenyObfuscation]
    internal sealed class OZRepositoryResponseAuthority : OZCPResponse
    {
        private Authority m_permission;
        
        /// <summary>
        /// Set by FetchMessage for the GET codes only; for update codes it stays at its default.
        /// </summary>
        internal Authority Permission
        {
            get { return m_permission; }
            set { m_permission = value; }
        }

        /// <summary>
        /// Only the four GET codes send a body, which is a single permission byte. Update codes
        /// send nothing, and any other code also writes nothing, since there is no default case
        /// that throws.
        /// </summary>
        internal override void WriteInternal(oz.framework.cp.io.OZDataStream @out)
        {
            switch ((OZRepositoryMessage)base.MessageCode)
            {
                case OZRepositoryMessage.GET_USER_AUTH_ITEM:
                case OZRepositoryMessage.GET_GROU_AUTH_ITEM:
                case OZRepositoryMessage.GET_USERAUTH_CATEGORY:
                case OZRepositoryMessage.GET_GROUPAUTH_CATEGORY: @out.WriteByte(m_permission); break;
                case OZRepositoryMessage.UPDATE_ITEM_USER_AUTH: break;
                case OZRepositoryMessage.UPDATE_ITEM_GROUP_AUTH: break;
                case OZRepositoryMessage.UPDATE_CATEGORY_USERAUTH: break;
                case OZRepositoryMessage.UPDATE_CATEGORY_GROUPAUTH: break;
            }
        }

        /// <summary>
        /// Mirrors WriteInternal: reads the permission byte only for GET codes. For every other
        /// code nothing is read and m_permission keeps its current value.
        /// </summary>
        internal override void ReadInternal(oz.framework.cp.io.OZDataStream @in)
        {
            switch ((OZRepositoryMessage)base.MessageCode)
            {
                case OZRepositoryMessage.GET_USER_AUTH_ITEM:
                case OZRepositoryMessage.GET_GROU_AUTH_ITEM:
                case OZRepositoryMessage.GET_USERAUTH_CATEGORY:
                case OZRepositoryMessage.GET_GROUPAUTH_CATEGORY: m_permission = (Authority)@in.ReadByte(); break;
            }
        }
    }
}
