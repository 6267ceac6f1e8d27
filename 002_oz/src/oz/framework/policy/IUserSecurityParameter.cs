/*
 * Declares a hook that rewrites request parameters, plus a SecureLevel scale. Init receives a log,
 * a connection and an init string, and ConvertParam gets the HTTP request and connection and
 * returns an OZAttributeList built from the list passed in.
 */
using System.Web;

using oz.framework.db;
using oz.framework.log;
using oz.util;

using oz.framework.resource;
using oz.framework.errorcode;
using oz.util.enc;


using oz.framework.account;

namespace oz.framework.policy {
  public interface IUserSecurityParameter
  {

    void Init(OZLog cat, OZConnection ozconn, string initParam);

    OZAttributeList ConvertParam(OZLog cat, HttpRequest request, OZConnection con, OZAttributeList m_parmas);

    string getOZDBAlias();

    void Release();
    
  }

  /// <summary>
  /// A larger number means a higher level: HIGH is 3, MIDDLE 2 and LOW 1, so levels can be compared
  /// numerically.
  /// </summary>
  [DenyObfuscation]
  public enum SecureLevel
  {  
    [System.ComponentModel.Description("  SECURE_LEVEL [ LOW ]")]
    HIGH   = 3,
    [System.ComponentModel.Description("  SECURE_LEVEL [ MIDDLE ]")]
    MIDDLE = 2,
    [System.ComponentModel.Description("  SECURE_LEVEL [ LOW ]")]
    LOW    = 1

  }

}
