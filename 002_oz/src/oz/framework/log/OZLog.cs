/*
 * Declares the framework's logging contract and a LogType choice. OZLog offers Debug, Warn, Error,
 * Info and Fatal, each in four shapes: message, message with exception, and both again prefixed by
 * a component name. IsDebugEnabled is read-only, so a caller can check it before building costly
 * debug text.
 */
using System;

using oz.util;

namespace oz.framework.log {

  [DenyObfuscation]
  public enum LogType {
    /// <summary>
    /// Values start at 1, so a LogType field left at its default of 0 matches none of these
    /// members.
    /// </summary>
    Auto = 1,
    Manual = 2,
    None = 3
  }
}

namespace oz.framework.log {

  public interface OZLog {

    void Debug(String msg);
    void Debug(String msg, Exception e);

    void Warn (String msg);
    void Warn (String msg, Exception e);

    void Error(String msg);
    void Error(String msg, Exception e);

    void Info (String msg);
    void Info (String msg, Exception e);

    void Fatal(String msg);
    void Fatal(String msg, Exception e);

    void Debug(String componentName,String msg);
    void Warn (String componentName,String msg);
    void Error(String componentName,String msg);
    void Info (String componentName,String msg);
    void Fatal(String componentName,String msg);

    void Debug(String componentName,String msg, Exception e);
    void Warn (String componentName,String msg, Exception e);
    void Error(String componentName,String msg, Exception e);
    void Info (String componentName,String msg, Exception e);
    void Fatal(String componentName,String msg, Exception e);
    bool IsDebugEnabled
    {
    	get;
    }
  }
}
