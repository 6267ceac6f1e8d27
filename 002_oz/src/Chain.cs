/*
 * Wraps a reflected method with a display name and a target object, and links such wrappers into a
 * singly linked list of overloads through NextMethod. The internal Invoke calls the method on the
 * stored target. It runs PreProcess and PostProcess when the target is a ResultProcess, and passes
 * failures to HandleException when the target is an IExceptionHandler. The public Invoke override
 * skips these hooks and uses the object it is given. The remaining MethodInfo members forward to
 * the raw method, except Name.
 */
using System;
using System.Reflection;
using ExceptionProcess = IExceptionHandler;

internal class Chain : MethodInfo
{
  private readonly String m_MethodName;
  private Object m_Target;
  private MethodInfo m_RawMethodInfo;
  private ResultProcess m_ResultProcess;
  private ExceptionProcess m_ExceptionProcess;
  private Chain m_NextMethod;
  /// <summary>
  /// Only the entry that receives AppendMethod calls tracks a tail; entries appended to it keep
  /// their own tail null.
  /// </summary>
  private Chain m_TailMethod;

  internal Chain NextMethod
  {
    get { return m_NextMethod; }
    set { m_NextMethod = value; }
  }

  internal bool HasOverloadedMethods
  {
    get { return (null != m_NextMethod); }
  }

  internal void AppendMethod(Chain methodInfo)
  {
    // Skips linking the entry to itself and re-appending the entry that was appended last.
    if (this == methodInfo || m_TailMethod == methodInfo)
      return;

    if (null == m_TailMethod)
    {
      // On the first append, the next and tail references both point at the new entry.
      m_NextMethod = m_TailMethod = methodInfo;
      return;
    }

    m_TailMethod.NextMethod = methodInfo;
    m_TailMethod = methodInfo;
  }

  internal Chain(String name, Object target, MethodInfo rawMethodInfo)
  {
    m_MethodName = name;
    m_Target = target;
    m_RawMethodInfo = rawMethodInfo;

    // The as casts leave these null when the target lacks the interface, which turns the matching
    // hook off in Invoke.
    m_ResultProcess = target as ResultProcess;
    m_ExceptionProcess = target as ExceptionProcess;
  }

  internal Object TargetObject
  {
    get { return m_Target; }
  }

  internal Object Invoke(BindingFlags invokeAttr, Binder binder, Object[] parameters, System.Globalization.CultureInfo culture)
  {
    Object retVal = null;

    try
    {
      if (null != m_ResultProcess)
        m_ResultProcess.PreProcess();

      retVal = m_RawMethodInfo.Invoke(m_Target, invokeAttr, binder, parameters, culture);
    }
    catch (Exception e)
    {
      // With a handler the exception is not rethrown, and the call returns retVal, which stays
      // null unless PostProcess replaces it; without one, throw rethrows with the original stack
      // trace.
      if (null != m_ExceptionProcess)
        m_ExceptionProcess.HandleException(e);
      else
        throw;
    }
    finally
    {
      // PostProcess runs in finally, so it also runs after a failed call, and its result replaces
      // the return value.
      if (null != m_ResultProcess)
        retVal = m_ResultProcess.PostProcess(m_RawMethodInfo.ReturnType, retVal);
    }

    return retVal;
  }

  public override MethodAttributes Attributes
  {
    get { return m_RawMethodInfo.Attributes; }
  }

  public override Object[] GetCustomAttributes(bool inherit)
  {
    return m_RawMethodInfo.GetCustomAttributes(inherit);
  }

  public override Object[] GetCustomAttributes(Type attributeType, bool inherit)
  {
      return m_RawMethodInfo.GetCustomAttributes(attributeType, inherit);
  }

  public override string Name
  {
    get { return m_MethodName; }
  }

  public override Type ReflectedType
  {
    get { return m_RawMethodInfo.ReflectedType; }
  }


  public override ParameterInfo[] GetParameters()
  {
    return m_RawMethodInfo.GetParameters();
  }

  public override System.Type DeclaringType
  {
    get { return m_RawMethodInfo.DeclaringType; }
  }

  public override bool IsDefined(Type attributeType, bool inherit)
  {
    return m_RawMethodInfo.IsDefined(attributeType, inherit);
  }


  public override MethodImplAttributes GetMethodImplementationFlags()
  {
    return m_RawMethodInfo.GetMethodImplementationFlags();
  }

  public override Object Invoke(Object obj, BindingFlags invokeAttr, Binder binder, Object[] parameters, System.Globalization.CultureInfo culture)
  {
    return m_RawMethodInfo.Invoke(obj, invokeAttr, binder, parameters, culture);
  }

  public override RuntimeMethodHandle MethodHandle
  {
    get { return m_RawMethodInfo.MethodHandle; }
  }

  public override MethodInfo GetBaseDefinition()
  {
    return m_RawMethodInfo.GetBaseDefinition();
  }

  public override Type ReturnType
  {
    get { return m_RawMethodInfo.ReturnType; }
  }

  public override ICustomAttributeProvider ReturnTypeCustomAttributes
  {
    get { return m_RawMethodInfo.ReturnTypeCustomAttributes; }
  }
}
