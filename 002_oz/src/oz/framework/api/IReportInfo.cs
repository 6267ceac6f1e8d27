namespace oz.framework.api {
	
	/// <summary>
	/// 보고서 Rendering Action시 URL 정보를 구성하기 위한 Interface.
	/// Applet에 삽입할 URL 정보 또는 Framework Server에 보낼 내용을 설정한후 OZInfo를 사용하여
	/// URL String을 생성할수있다.
	/// </summary>
	public interface IReportInfo {
		/// <summary>
		/// 보고서명
		/// </summary>
		string ItemName {get;}
		/// <summary>
		/// 보고서 분류명
		/// </summary>
		string CategoryName {get;}
		/// <summary>
		/// OZ Server URL 정보를 추가한다.
		/// </summary>
		void AddURL(params string[] urls);
		/// <summary>
		/// OZ Server에 전달할 Parameter를 추가한다.
		/// </summary>
		void AddParameter(string key, string value);
		/// <summary>
		/// 특정 ODI에 전달할 Parameter를 추가한다.
		/// </summary>
		void AddODIParameter(string odiName, string key, string value);
		/// <summary>
		/// OZ Server에서 사용하는 일부 Properties를 추가할수 있다.
		/// datasaveurl은 Applet에서 저장 클릭시 전달되는 서버 URL정보이며
		/// exp_cp는 Export시 전달할 설정 정보 에러시 Server에 기록메세지에 대한 옵션이다.
		/// </summary>
		void AddProperties(string key, string value);
		/// <summary>
		/// Framework Server module URL 정보를 추가한다.
		/// </summary>
		void AddFrameworkURL(string fxName, string url, string charset);
	}
}
