using System;

namespace oz.uds
{
	/// <summary> 
	/// 				                OZS를 통해서 즉시 실행되어 결과를 반환하는 UDS에 suit를 달기위한 Attribute.<br />			
	/// 				                DataActionAttribute is a attribute for class.
	/// 			                </summary>
	[AttributeUsage(System.AttributeTargets.Class, AllowMultiple=false)]
	public sealed class DataActionAttribute : Attribute
	{
		/// <summary> 
		/// 				                DataActionAttribute class의 생성자.<br />
		/// 				                Constructor of DataActionAttribute
		/// 			                </summary>
		public DataActionAttribute(){}
	}
}
