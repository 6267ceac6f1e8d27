/*
 * Presents a reflected property or field as a PropertyInfo bound to a target object and a display
 * name. The constructor keeps the member twice through as casts. For a property m_Property is set,
 * for a field m_Field is set, and for any other member both are null. The internal Invoke reads
 * when the GetProperty flag is set and otherwise writes, for properties only; it applies the
 * target's exception handler and result post-processing. The PropertyInfo overrides forward to the
 * property, fall back to the field, or return fixed answers when no property is held.
 */
using System;
using System.Reflection;
using ExceptionProcess = IExceptionHandler;
using Wrapper = OZServer.JScript.ClientQuery;

internal class PropertyChain : PropertyInfo
{
  private readonly String m_PropertyName;
  private MemberInfo m_Member;
  private PropertyInfo m_Property;
  private FieldInfo m_Field;
  private Object m_Target;

  private ResultProcess m_ResultProcess;
  private ExceptionProcess m_ExceptionProcess;


  internal PropertyChain(String name, Object target, MemberInfo member)
  {
    m_PropertyName = name;
    m_Target = target;
    m_Member = member;

    m_Property = m_Member as PropertyInfo;
    m_Field = m_Member as FieldInfo;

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
    // Marks a property write, so PostProcess receives a null type instead of the property type.
    bool setMethodProcess = false;

    try
    {
      // Any flags without GetProperty take the write path, which only writes properties; a field
      // target is left unchanged and retVal stays null.
      if ((invokeAttr & BindingFlags.GetProperty) != 0)
      {
        if (null != m_Property)
          retVal = m_Property.GetValue(m_Target, invokeAttr, binder, null, culture);

        if (null != m_Field)
          retVal = m_Field.GetValue(m_Target);
      }
      else
      {
        if (null != m_Property)
        {
          setMethodProcess = true;

          // For array, pointer or by-ref property types, the first argument first goes through
          // Wrapper.Unwrap with the element type. The caller's parameters array is overwritten in
          // place, so it must hold at least one element.
          if (m_Property.PropertyType.HasElementType)
            parameters[0] = Wrapper.Unwrap(parameters[0], m_Property.PropertyType.GetElementType());

          m_Property.SetValue(m_Target, parameters[0], invokeAttr, binder, null, culture);
        }
      }
    }
    catch (Exception e)
    {
      // Without a handler the exception is not rethrown, so the call returns retVal as it stands
      // after post-processing.
      if (null != m_ExceptionProcess)
        m_ExceptionProcess.HandleException(e);
    }
    finally
    {
      if (null != m_ResultProcess)
        retVal = m_ResultProcess.PostProcess((setMethodProcess || null == m_Property) ? null : m_Property.PropertyType, retVal);
    }

    return retVal;
  }


  public override PropertyAttributes Attributes
  {
    get { return (null != m_Property ? m_Property.Attributes : PropertyAttributes.None); }
  }

  public override Object[] GetCustomAttributes(bool inherit)
  {
    return m_Member.GetCustomAttributes(inherit);
  }

  public override Object[] GetCustomAttributes(Type attributeType, bool inherit)
  {
      return m_Member.GetCustomAttributes(attributeType, inherit);
  }

  public override string Name
  {
    get { return m_PropertyName; }
  }

  public override Type ReflectedType
  {
    get { return m_Member.ReflectedType; }
  }


  public override Type DeclaringType
  {
    get { return m_Member.DeclaringType; }
  }

  public override bool IsDefined(Type attributeType, bool inherit)
  {
    return m_Member.IsDefined(attributeType, inherit);
  }


  public override bool CanRead
  {
    get { return (null != m_Property ? m_Property.CanRead : true); }
  }

  /// <summary>
  /// A field reports CanRead true and CanWrite false, and the accessor queries below return an
  /// empty array or null for it.
  /// </summary>
  public override bool CanWrite
  {
    get { return (null != m_Property ? m_Property.CanWrite : false); }
  }

  public override MethodInfo[] GetAccessors(bool nonPublic)
  {
    return (null != m_Property ? m_Property.GetAccessors(nonPublic) : new MethodInfo[0]);
  }

  public override MethodInfo GetGetMethod(bool nonPublic)
  {
    return (null != m_Property ? m_Property.GetGetMethod(nonPublic) : null);
  }

  public override ParameterInfo[] GetIndexParameters()
  {
    return  (null != m_Property ? m_Property.GetIndexParameters() : null);
  }

  public override MethodInfo GetSetMethod(bool nonPublic)
  {
    return (null != m_Property ? m_Property.GetSetMethod(nonPublic) : null);
  }

  public override Object GetValue(Object obj, Object[] index)
  {
    if (null != m_Property)
      return m_Property.GetValue(obj, index);

    if (null != m_Field)
      return m_Field.GetValue(obj);

    // Members that are neither a property nor a field read as null and ignore writes.
    return null;
  }

  public override Type PropertyType
  {
    get { return (null != m_Property ? m_Property.PropertyType : null); }
  }

  public override void SetValue(Object obj, Object value, Object[] index)
  {
    if (null != m_Property)
      m_Property.SetValue(obj, value, index);
    else if (null != m_Field)
      m_Field.SetValue(obj, value);
  }

  public override Object GetValue(Object obj, BindingFlags invokeAttr, Binder binder, Object[] index, System.Globalization.CultureInfo culture)
  {
    if (null != m_Property)
      return m_Property.GetValue(obj, invokeAttr, binder, index, culture);

    if (null != m_Field)
      return m_Field.GetValue(obj);

    return null;
  }

  public override void SetValue(Object obj, Object value, BindingFlags invokeAttr, Binder binder, Object[] index, System.Globalization.CultureInfo culture)
  {
    if (null != m_Property)
      m_Property.SetValue(obj, value, invokeAttr, binder, index, culture);
    else if (null != m_Field)
      m_Field.SetValue(obj, value, invokeAttr, binder, culture);
  }
}
