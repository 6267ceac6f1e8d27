/*
 * Carries connection pool administration requests and their replies. The message code picks an
 * operation: get one pool's info by alias, list pool statuses, list pool infos, save the pool
 * setup, add a pool, or remove one by alias. ReadInternal and WriteInternal carry only the alias
 * or the ConnectionPoolInfo that the code needs. FetchMessage, after an administrator check, runs
 * the operation on zWjZ.ConnectionManager and fills a FrameworkResponseConnectionPool with any
 * result. The response class serializes the single info or the arrays for the three query codes
 * and sends an empty body for the rest.
 */
using System;

using oz.framework.cp.io;
using oz.framework.cm.topic;
using oz.framework.db;
using oz.util;

using zmkZ = OZServiceExceptions;
using zseZ = OZMessage;
using ConnectionPoolStatus = valnolin.framework.db.ConnectionPoolStatus;
using zskZ = IOUtil;

namespace oz.framework.cp.message{

    /// <summary>
    /// Report form이 내부적으로 생성하는 각종 connection 관련 명령 Message.
    /// </summary>
    public sealed class FrameworkRequestConnectionPool : OZCPRequest{

        /// <summary>
        /// connection pool identity.
        /// </summary>
        internal ConnectionPoolInfo ConnectionPoolInfo{
            set { m_poolInfo = value; }
        }

        internal string Alias{
            set { m_alias = value; }
        }

        /// <summary>
        /// connection request members
        /// </summary>
        private ConnectionPoolInfo m_poolInfo;
        /// <summary>
        /// Set only for GET_POOL_INFO and REMOVE_POOL, while m_poolInfo is set only for ADD_POOL.
        /// </summary>
        private string m_alias;

        internal override zseZ FetchMessage(OZDataStream @out, System.Web.HttpContext current, object session){

            // The permission check runs before the response is built and before any pool is read
            // or changed.
            if(!zWjZ.Repository2.User.IsAdministrator(session, zWjZ.Repository2.Repository.GetUserName(session))){
                throw zmkZ.NotPermissionException;
            }

            FrameworkResponseConnectionPool response = new FrameworkResponseConnectionPool();
            // The response carries the request's code so that its own ReadInternal and
            // WriteInternal choose the matching payload.
            response.MessageCode = this.MessageCode;
            Environment.CopyTo(response.Environment);
            
            switch((OZFrameworkConst) MessageCode){
                case OZFrameworkConst.GET_POOL_INFO:
                    response.PoolInfo = zWjZ.ConnectionManager.GetPoolInfo(m_alias);
                    // A null lookup is turned into an error, so the client never receives a
                    // GET_POOL_INFO reply with no info to write.
                    if(response.PoolInfo == null) throw unknownPool(m_alias);
                    break;

                case OZFrameworkConst.GET_POOL_STATUS_LIST:
                    response.PoolStatuses = zWjZ.ConnectionManager.GetPoolStatuses();
                    break;

                case OZFrameworkConst.GET_POOL_INFO_LIST:
                    response.PoolInfos = zWjZ.ConnectionManager.GetPoolInfos();
                    break;

                // SAVE, ADD_POOL and REMOVE_POOL change server state and return a response with no
                // payload.
                case OZFrameworkConst.SAVE:
                    zWjZ.ConnectionManager.Save();
                    break;

                case OZFrameworkConst.ADD_POOL:
                    zWjZ.ConnectionManager.AddPool(m_poolInfo);
                    break;

                case OZFrameworkConst.REMOVE_POOL:
                    // Existence is checked first so that an unknown alias raises the same error as
                    // GET_POOL_INFO instead of reaching RemovePool.
                    if(zWjZ.ConnectionManager.GetPoolInfo(m_alias) == null) throw unknownPool(m_alias);
                    zWjZ.ConnectionManager.RemovePool(m_alias);
                    break;
            }

            return response;
        }

        /// <summary>
        /// An alias that names no pool comes back as the server's error, not as an empty reply.
        /// </summary>
        private static oz.dms.ManagerException unknownPool(string alias){
            return new oz.dms.ManagerException(oz.framework.errorcode.OZErrorCode.MDUL_DM_RDB_CONNECTION_BY_ALIAS, "CONPOOL", "No connection pool has the alias '" + alias + "'.");
        }

        internal override Type MessageCodeType{
            get { return typeof(OZFrameworkConst); }
        }

        internal override void ReadInternal(OZDataStream @in){

            switch((OZFrameworkConst) MessageCode){
                case OZFrameworkConst.GET_POOL_INFO:
                    m_alias = @in.ReadString();
                    // The alias is appended to m_svcParams as "alias;" followed by the name; no
                    // other request data is logged.
                    m_svcParams.AppendFormat("alias;{0}", m_alias);
                    break;

                case OZFrameworkConst.ADD_POOL:
                    m_poolInfo = new ConnectionPoolInfo();
                    m_poolInfo.Read(@in);
                    m_svcParams.AppendFormat("alias;{0}", m_poolInfo.Alias);
                    break;

                case OZFrameworkConst.REMOVE_POOL:
                    this.m_alias = @in.ReadString();
                    m_svcParams.AppendFormat("alias;{0}", m_alias);
                    break;

                // The list and save codes carry no request data but are listed so the default
                // branch does not reject them.
                case OZFrameworkConst.GET_POOL_INFO_LIST:
                case OZFrameworkConst.GET_POOL_STATUS_LIST:
                case OZFrameworkConst.SAVE:
                    break;

                default:
                    throw zmkZ.UnknownServiceException;
            }
        }

        internal override void WriteInternal(OZDataStream @out){
            
            // Writes the fields ReadInternal expects for each code in the same order; ADD_POOL
            // needs m_poolInfo to have been set beforehand.
            switch((OZFrameworkConst) MessageCode){
                case OZFrameworkConst.GET_POOL_INFO:
                    @out.WriteString(m_alias);
                    break;

                case OZFrameworkConst.ADD_POOL:
                    m_poolInfo.Write(@out);
                    break;

                case OZFrameworkConst.REMOVE_POOL:
                    @out.WriteString(this.m_alias);
                    break;

                case OZFrameworkConst.GET_POOL_INFO_LIST:
                case OZFrameworkConst.GET_POOL_STATUS_LIST:
                case OZFrameworkConst.SAVE:
                    break;

                default:
                    throw zmkZ.UnknownServiceException;
            }
        }
    }

    /// <summary>
    /// connection pool topic에 대한 응답 메시지.
    /// </summary>
    [oz.util.DenyObfuscation]
    internal sealed class FrameworkResponseConnectionPool : zseZ{

        /// <summary>
        /// info 를 보관한다.
        /// </summary>
        internal ConnectionPoolInfo PoolInfo{
            set { m_poolInfo = value; }
            get { return m_poolInfo; }
        }

        /// <summary>
        /// pool status 들을 보관한다.
        /// </summary>
        internal ConnectionPoolStatus[] PoolStatuses{
            set { m_poolStatuses = value; }
            get { return m_poolStatuses; }
        }

        /// <summary>
        /// pool info 들을 보관한다.
        /// </summary>
        internal ConnectionPoolInfo[] PoolInfos{
            set { m_poolInfos = value; }
            get { return m_poolInfos; }
        }

        /// <summary>
        /// connection pool info
        /// </summary>
        private ConnectionPoolInfo m_poolInfo;
        private ConnectionPoolStatus[] m_poolStatuses;
        private ConnectionPoolInfo[] m_poolInfos;

        /// <summary>
        /// Mirrors WriteInternal below: one ConnectionPoolInfo for GET_POOL_INFO and arrays read
        /// through IOUtil for the two list codes, while other codes leave all three fields
        /// untouched.
        /// </summary>
        internal override void ReadInternal(OZDataStream @in){
            switch((OZFrameworkConst) MessageCode){
                case OZFrameworkConst.GET_POOL_INFO:
                    m_poolInfo = new ConnectionPoolInfo();
                    m_poolInfo.Read(@in);
                    break;

                case OZFrameworkConst.GET_POOL_STATUS_LIST:
                    m_poolStatuses = (ConnectionPoolStatus[])
                        zskZ.Read(typeof(ConnectionPoolStatus), @in);
                    break;

                case OZFrameworkConst.GET_POOL_INFO_LIST:
                    m_poolInfos = (ConnectionPoolInfo[]) zskZ.Read(typeof(ConnectionPoolInfo),
                        @in);
                    break;
            }
        }

        internal override void WriteInternal(OZDataStream @out){
            switch((OZFrameworkConst) MessageCode){
                case OZFrameworkConst.GET_POOL_INFO:
                    // PoolInfo is non-null for this code when built by FetchMessage, because that
                    // method throws on a missing pool.
                    m_poolInfo.Write(@out);
                    break;

                case OZFrameworkConst.GET_POOL_STATUS_LIST:
                    zskZ.Write(m_poolStatuses, @out);
                    break;

                case OZFrameworkConst.GET_POOL_INFO_LIST:
                    zskZ.Write(m_poolInfos, @out);
                    break;
            }
        }
    }
}
