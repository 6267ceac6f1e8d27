using System;
using oz.framework.policy;

namespace oz.framework.cp
{
    /// <summary>
    /// OZServer properties
    /// </summary>

    sealed class OZServerInitProperty
    {          
        // -------------------  User Login Settings ------------------

        /// <summary>
        /// whether the user is allowed to login for multiple times at the same time.
        /// </summary>
        internal const String OZSERVER_LOGIN_MULTIPLE = "user.multilogin";
        
        /// <summary>
        /// whether the user is allowed to login or not.
        /// </summary>
        internal const String OZSERVER_LOGIN_ENABLED = "user.enablelogin";

        /// <summary>
        /// Server account's default login timeout limitation (seconds).
        /// </summary>
        internal const String OZSERVER_SESSION_TIMEOUT = "user.sessionTimeout";
        
        /// <summary>
        /// 所有Client端对Server发起的request, 需要带上安全级别
        /// </summary>
        internal const String OZSERVER_CLIENT_MSG_SECURITY_LEVEL = "client_message_secure_level";

        /// <summary>
        /// Browser端发起的显示request，需要检查安全级别
        /// </summary>
        internal const String OZSERVER_BROWSER_SECURITY_LEVEL = "show_browser_secure_level";



        /// <summary>
        /// 所定义的最小密码长度
        /// </summary>
        internal const String OZSERVER_MIN_PWD_LENGTH = "minimum_password_length";


        /// <summary>
        /// Service control: allow read document service.
        /// </summary>
        internal const String OZSERVER_RD_SERVICE_ALLOW = "allow_service_rd";
        
        /// <summary>
        /// Service control: allow add document service.
        /// </summary>
        internal const String OZSERVER_AD_SERVICE_ALLOW = "allow_service_ad";
        
        /// <summary>
        /// Service control: allow query document service.
        /// </summary>
        internal const String OZSERVER_QD_SERVICE_ALLOW = "allow_service_qd";
        
        /// <summary>
        /// Service control: enable service repository.
        /// </summary>
        internal const String OZSERVER_SERVICE_REPOSITORY_ENABLED = "enable_service_repository";
        
        /// <summary>
        /// Service control: allow export model service.
        /// </summary>
        internal const String OZSERVER_EM_SERVICE_ALLOW = "allow_service_em";

        /// <summary>
        /// Service control: allow read model service.
        /// </summary>
        internal const String OZSERVER_RM_SERVICE_ALLOW = "allow_service_rm";
        /// <summary>
        /// Service control: allow read view service.
        /// </summary>
        internal const String OZSERVER_RV_SERVICE_ALLOW = "allow_service_rv";
        /// <summary>
        /// Service control: allow add view service.
        /// </summary>
        internal const String OZSERVER_AV_SERVICE_ALLOW = "allow_service_av";

        /// <summary>
        /// Service Control: allow api authority service
        /// </summary>
        internal const String OZSERVER_API_SERVICE_ALLOW = "allow_service_api";

        /// <summary>
        /// Service Control: allow share item to public service
        /// </summary>
        internal const String OZSERVER_SH_SERVICE_ALLOW = "allow_service_sh";

        /// <summary>
        /// Service Control: allow user self-service
        /// </summary>
        internal const String OZSERVER_PS_SERVICE_ALLOW = "allow_service_ps";

        /// <summary>
        /// Service control: allow export bind service.
        /// </summary>
        internal const String OZSERVER_EXPORTBIND_SERVICE_ALLOW = "allow_exportbind_service";


        /// <summary>
        /// Session key used in bind exporting mechanism.
        /// </summary>
        internal const String OZSERVER_EXPORTBIND_SESSIONKEY = "exportbind_sessionkey";
        
        /// <summary>
        /// Session key for special Guest account.
        /// </summary>
        internal const String OZSERVER_GUEST_SESSIONKEY = "guest_account_sessionkey";
        
        /// <summary>
        /// Available connecting IP list for special Guest account.
        /// The Guest account is only valid when the request IP is in
        /// this list, every two IP is a range (include the start and
        /// end values).
        /// </summary>
        internal const String OZSERVER_GUEST_SESSION_IPADDRESS = "guest_account_session_allow_ip";
        
        
        /// <summary>
        /// Session key for OZDefaultWebService.
        /// </summary>
        internal const String OZSERVER_WEBSERVICE_SESSIONKEY = "webservice_sessionKey";
        
        /// <summary>
        /// SESSION KEY FOR SVGVIEWER
        /// </summary>
        internal const String OZSERVER_SVGVIEWER_BIND_SESSIONKEY = "svgviewerbind_sessionkey";

        /// <summary>
        /// http请求加密,加解密文件名称
        /// </summary>
        internal const String OZSERVER_SECRETKEY_FILENAME = "secretkey_fileName";

        /// <summary>
        /// 参数白名单
        /// </summary>
        internal const String OZSERVER_REFERER_WHITELIST = "referer_whitelist";

        /// <summary>
        /// IP list for clients other than viewers, scheduler and manager that reach the
        /// repository: comma-separated addresses or "start-end" ranges. Empty allows all.
        /// </summary>
        internal const String OZSERVER_REPOSITORY_ACCESS_ALLOW_IP = "repository_access_allow_ip";

        /// <summary>
        /// Whether SVG viewer tokens are encrypted with a key taken from the HTTP session.
        /// </summary>
        internal const String OZSERVER_SVGVIEWER_ENCRYPT_TOKEN = "svgviewer_encrypt_token";

        /// <summary>
        /// Class name of an IUserSecurityParameter plug-in that rewrites transaction parameters,
        /// and the init string passed to it.
        /// </summary>
        internal const String OZSERVER_USER_SECURITY_PARAMETER_CLASS = "user_security_parameter_class";
        internal const String OZSERVER_USER_SECURITY_PARAMETER_INIT = "user_security_parameter_init";
    }

    /// <summary>
    /// Default OZSERVER initialization properties
    /// </summary>
    sealed class OZServerDefaultProperty
    {
        /// <summary>
        /// Whether the server allows users login for multiple times at the same time.
        /// </summary>
        internal const bool OZSERVER_MULTILOGIN = true;
        
        /// <summary>
        /// Whether the server receives login request.
        /// </summary>
        internal const bool OZSERVER_ENABLELOGIN = true;

        /// <summary>
        /// Server account's default login timeout limitation (seconds).
        /// </summary>
        internal const int OZSERVER_SESSIONTIMEOUT = 300;

        /// <summary>
        /// Client端要求的最小安全级别（默认）
        /// </summary>
        internal const SecureLevel OZSERVER_CLIENT_MSG_SECURE_LEVEL = SecureLevel.HIGH;

        /// <summary>
        /// Browser端要求的最小安全级别
        /// </summary>
        internal const SecureLevel OZSERVER_BROWSER_SECURE_LEVEL = SecureLevel.HIGH;

        /// <summary>
        /// 设定下的最小密码长度
        /// </summary>
        internal const int OZSERVER_MIN_PWD_LENGTH = 4;


        /// <summary>
        /// Whether the server allows doing read document service request.
        /// </summary>
        internal const bool OZSERVER_RD_SERVICE_ALLOW = true;
       
        /// <summary>
        /// Session key for special Guest account.
        /// </summary>
        internal const int OZSERVER_GUEST_USER_SESSIONKEY = -1905;
        
    }
}
