namespace oz.framework.cp.io
{
    using oz.util;
    using System;

    /// <summary>
    /// 클라이언트 종류를 정의한다.
    /// </summary>
    [Flags]
    public enum ClientType
    {
        /// <summary>
        /// 알수없는 클라이언트
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// 모든 클라이언트
        /// </summary>
        Any = -1,

        /// <summary>
        /// 개발도구
        /// </summary>
        DevelopmentTime = -65536,

        /// <summary>
        /// 보고서 디자이너
        /// </summary>
        ReportDesigner = 0x10000,

        /// <summary>
        /// 보고 어플리케이션 디자이너
        /// </summary>
        ApplicationDesigner = 0x100000,

        /// <summary>
        /// 쿼리 디자이너
        /// </summary>
        QueryDesigner = 0x1000000,

        /// <summary>
        /// 엔터프라이즈 매니저
        /// </summary>
        EnterpriseManager = 0x2000000,

        /// <summary>
        /// 보고서 관리자 
        /// </summary>
        RepositoryManager = 0x4000000,

        /// <summary>
        /// 실행시간용 클라이언트
        /// </summary>
        RunTime = 0xff,

        /// <summary>
        /// 보고서 실행기
        /// </summary>
        ReportViewer = 1,

        /// <summary>
        /// 보고 어플리케이션 실행기
        /// </summary>
        ApplicationViewer = 0x10,

        /// <summary>
        /// 기타 클라이언트
        /// </summary>
        Etc = 0xff00,

        /// <summary>
        /// 스케쥴러
        /// </summary>
        Scheduler = 0x100,

        /// <summary>
        /// Push Server
        /// </summary>
        PushServer = 0x200,

        /// <summary>
        /// Report Viewer의 종류
        /// </summary>
        RVIEWER_TYPE_NONE = 0,
        /// <summary>
        /// Viewer kinds reuse client-kind bits: ACTIVEX equals ReportViewer (1) and APPLET equals
        /// Scheduler (0x100). A viewer kind and a client kind must not be OR-ed into one value.
        /// </summary>
        RVIEWER_TYPE_ACTIVEX = 0x1,
        RVIEWER_TYPE_APPLET = 0x100,
        /// <summary>
        /// WPF (0x1000) and SILVERLIGHT (0x2000) fall inside the Etc mask 0xff00.
        /// </summary>
        RVIEWER_TYPE_WPF = 0x1000,
        RVIEWER_TYPE_SILVERLIGHT = 0x2000,
        RVIEWER_TYPE_FLASH = 0x10000,
        /// <summary>
        /// FLASH, IPHONE and ANDROID equal ReportDesigner, ApplicationDesigner and QueryDesigner.
        /// These values, and HTML and WINRT, all fall inside DevelopmentTime (0xFFFF0000).
        /// </summary>
        RVIEWER_TYPE_IPHONE = 0x100000,
        RVIEWER_TYPE_ANDROID = 0x1000000,
        RVIEWER_TYPE_HTML = 0x10000000,
        RVIEWER_TYPE_WINRT = 0x200000
    }
}
