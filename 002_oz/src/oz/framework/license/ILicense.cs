using System.Collections;
using System.Collections.Generic;

/// <summary>
/// License 체크 Interface
/// 라이센스 체크방식을 행동으로 정의하고, 구체적 구현은 자식클래스에서 수행한다.
/// </summary>
namespace oz.framework.license {
  /// <summary>
  /// Licence checking is defined here only as calls; each implementing class decides how the check
  /// is done.
  /// </summary>
  public interface ILicense {
    string Check(string productName,string version,IDictionary prop);
    void ConfirmService(IDictionary info);
    void ConfirmConnection(IDictionary info);
    void ConfirmUDS(IDictionary info);
  }
}
