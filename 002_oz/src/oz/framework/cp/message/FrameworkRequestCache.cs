/*
 * Carries cache administration requests and their replies over the framework's message stream. The
 * message code selects one of three operations: set the cache configuration, delete cached data
 * under a key, or get the configuration. ReadInternal and WriteInternal encode only the payload
 * that code needs. FetchMessage checks that the session's user is an administrator, applies the
 * operation to zWjZ.CacheManager and returns a FrameworkResponseCache with the same code and a
 * copy of the environment. For a get, the reply's configuration is written from the cache manager
 * when the reply is serialized.
 */
using System;

using oz.framework.cp.io;
using oz.framework.cm.topic;
using oz.framework.db;
using oz.util;
using zmkZ = OZServiceExceptions;
using zseZ = OZMessage;

namespace oz.framework.cp.message{
    /// <summary>
    /// Report form이 내부적으로 생성하는 framework 급 cache topic.
    /// </summary>
    public sealed class FrameworkRequestCache : OZCPRequest{

        internal OZProperties Properties{
            set { m_properties = value; }
        }

        /// <summary>
        /// 캐시아이템 이름
        /// </summary>
        internal string CacheKey{
           set { m_cacheKey = value; }
        }

        // cache topics
        private string m_cacheKey = string.Empty;
        private OZProperties m_properties;

        internal override zseZ FetchMessage(OZDataStream @out, System.Web.HttpContext current, object session){

            FrameworkResponseCache response = new FrameworkResponseCache();

            // Non-administrators are rejected before any cache change, and the response built
            // above is then dropped.
            if(!zWjZ.Repository2.User.IsAdministrator(
                  session, zWjZ.Repository2.Repository.GetUserName(session))){
                throw zmkZ.NotPermissionException;
            }
            
            response.MessageCode = this.MessageCode;
            Environment.CopyTo(response.Environment);

            // GET_CACHE_CONFIG does no work here, because the configuration is written into the
            // reply by FrameworkResponseCache.WriteInternal.
            switch((OZFrameworkConst) MessageCode){

                case OZFrameworkConst.SET_CACHE_CONFIG:
                    zWjZ.CacheManager.Configuration = m_properties;
                    zWjZ.CacheManager.Save();
                    break;

                case OZFrameworkConst.DELETE_CACHE_DATA:
                    zWjZ.CacheManager.ClearCachedData(m_cacheKey);
                    break;

                case OZFrameworkConst.GET_CACHE_CONFIG:
                    break;
            }

            return response;
        }

        internal override Type MessageCodeType{
            get { return typeof(OZFrameworkConst); }
        }
        
        internal override void ReadInternal(OZDataStream @in){

            switch((OZFrameworkConst) MessageCode){

                case OZFrameworkConst.SET_CACHE_CONFIG:
                    m_properties = new OZProperties();
                    OZDictionary.Read(m_properties, @in);

                    // Logs only the number of properties, not their keys or values.
                    m_svcParams.Append("cache props;properties::" +
                                        m_properties.Count);

                    break;

                case OZFrameworkConst.DELETE_CACHE_DATA:
                    m_cacheKey = @in.ReadString();
                    break;

                case OZFrameworkConst.GET_CACHE_CONFIG:
                    // no parameter
                    break;

                // Any other code fails while reading, so a request read from the stream reaches
                // FetchMessage with one of the three known codes.
                default:
                    throw zmkZ.UnknownServiceException;
            }
        }

        internal override void WriteInternal(OZDataStream @out){

            // Must write the same fields in the same order that ReadInternal reads them for each
            // code.
            switch((OZFrameworkConst)MessageCode){

                case OZFrameworkConst.SET_CACHE_CONFIG:
                    OZDictionary.Write(m_properties, @out);
                    break;

                case OZFrameworkConst.DELETE_CACHE_DATA:
                    @out.WriteString(m_cacheKey);
                    break;

                case OZFrameworkConst.GET_CACHE_CONFIG:
                    // none
                    break;

                default:
                    throw zmkZ.UnknownServiceException;
            }
        }
    }

    /// <summary>
    /// cache topic response message
    /// </summary>
    [oz.util.DenyObfuscation]
    internal sealed class FrameworkResponseCache : zseZ{

        /// <summary>
        /// cache configuration
        /// </summary>
        internal OZAttributeList Configuration{
            set { m_props = value; }
            get { return m_props; }
        }

        private OZAttributeList m_props;

        internal override void ReadInternal(OZDataStream @in){
            switch((OZFrameworkConst) MessageCode){
                case OZFrameworkConst.GET_CACHE_CONFIG:
                    m_props = new OZAttributeList();
                    OZDictionary.Read(m_props, @in);
                    break;

                case OZFrameworkConst.SET_CACHE_CONFIG:
                    break;

                case OZFrameworkConst.DELETE_CACHE_DATA:
                    break;
            }
        }

        /// <summary>
        /// The get reply writes the cache manager's current properties directly rather than the
        /// value held in Configuration; the other two codes send an empty body.
        /// </summary>
        internal override void WriteInternal(OZDataStream @out){
            switch((OZFrameworkConst) MessageCode){
                case OZFrameworkConst.GET_CACHE_CONFIG:
                    zWjZ.CacheManager.WriteProperties(@out);
                    break;

                case OZFrameworkConst.SET_CACHE_CONFIG:
                    break;

                case OZFrameworkConst.DELETE_CACHE_DATA:
                    break;
            }
        }
    }
}
