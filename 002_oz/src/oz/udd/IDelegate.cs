using System;
using System.Collections;
using oz.framework.dac;

namespace oz.udd
{
	public interface IDelegate {
		/// <summary>
		/// Delegate가 실행될 때 가장 처음 실행되는 함수.
		/// </summary>
		void Init(String param);
		
		/// <summary>
		/// Delegate가 종료될 때 가장 마지막에 실행되는 함수.
		/// </summary>
		void Close();
		
		string Insert( OZDACItem dac, IDictionary parameters );
		string Update( OZDACItem dac, IDictionary parameters );
		string Delete( OZDACItem dac, IDictionary parameters );
		
		/// <summary>
		/// Commit returns a string like the row operations, while Rollback returns nothing to
		/// report.
		/// </summary>
		string Commit();
		void Rollback();
	}
}
