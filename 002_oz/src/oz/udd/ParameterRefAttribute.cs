namespace oz.udd
{
    /// <summary>
    ///  해당 Method 의 Parameter 정보를 가져오기 위한 Attribute 로서 
    ///  이 Attribute 가 지정되면, CREATE 또는 DELETE 의 Method 가 수행될 때
    ///  [pre/post]Execution 의 Parameter로 Hashtable ([Parameter Name], [Parameter Value]) 이 전달된다.
    /// </summary>
    [System.AttributeUsage(
         System.AttributeTargets.Method 
         | System.AttributeTargets.Property
         , AllowMultiple = false)]
    public sealed class ParameterRefAttribute : System.Attribute
    {
        /// <summary>
        /// Marker only: it carries no data, and AllowMultiple false allows one per method or
        /// property.
        /// </summary>
        public ParameterRefAttribute()
        {
        }
    }
}
