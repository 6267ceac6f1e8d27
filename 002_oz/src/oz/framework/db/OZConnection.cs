using System.Data;

using oz.util;

namespace oz.framework.db
{
    /// <summary>
    /// IDbConnection 를 추상화한다. 현재는 그냥 thin wrapper. OZ 내에서 기본적으로
    /// IDbConnection 대신 사용된다.
    /// 
    /// 원본 코드는 alpha 에 존재. 지금은 규격이 어디까지 변경되는지 알 수 없기 때문에
    /// 앞으로 개발될 기능들을 쉽게 끼워 넣을 수 있도록 thin wrapper 형태로 제공한다.
    /// 
    /// 외부에서 ConnectionManager 에서 획득한 인스턴스를 접근할 때
    /// OZConnection 의 Connection 속성의 get 접근자를 통해서 실제 인스턴스에 
    /// 접근할 수 있어야 한다. 이외에는 아무런 기능도 사용할 수 없도록 한다.
    /// 
    /// 이 정책이 문서화될 때까지는 Connection은 internal 로 선언한다. 그렇지
    /// 않으면 너무나도 client code 의 상황을 쉽게 파악해버리게 되어서 개선의
    /// 여지를 줄이게 된다. OZConnection 개별 인스턴스는 내부 정책에 기반하여
    /// 서버가 관리하게 된다.
    /// </summary>
    public sealed class OZConnection
    {
        /// <summary>
        /// Thin wrapper pairing a driver connection with its session ID, user and vendor, as handed
        /// out by ConnectionManager.
        /// </summary>
        readonly IDbConnection m_con;
        readonly string m_sessionID;
        readonly string m_user;
        readonly VendorInfo _vendorInfo;
        readonly long m_creationTime;

        /// <summary>
        /// Not owned here: other components set and clear it, and this class never commits or
        /// disposes it.
        /// </summary>
        IDbTransaction m_transaction;

        /// <summary>
        /// 지정된 SQL 호출후 시간을 보관한다.
        /// Connection Pooling을 모니터링 하기 위한 변수 이다.
        /// </summary>
        long m_LastUsedTime;

        /// <summary>
        /// Kind of ctor of this class.
        /// </summary>
        /// <param name="con">Internal implementation, IDPConnection.</param>
        /// <param name="sid">Session ID of specified connection. This parameter cannot be retrieved from con.</param>
        internal OZConnection(IDbConnection con, string sid, string userName, VendorInfo vi)
        {
            m_con = con;
            m_sessionID = sid;
            m_user = userName;
            _vendorInfo = vi;

            // Windows file time in 100-nanosecond ticks, while LastUsedTime comes from
            // OZSystem.CurrentTimeInMillis. The two clocks differ and are not directly comparable.
            m_creationTime = System.DateTime.Now.ToFileTime();
            m_LastUsedTime = OZSystem.CurrentTimeInMillis;
        }

        public IDbConnection Connection
        {
            get { return m_con; }
        }

        public string SessionID
        {
            get { return m_sessionID; }
        }

        public VendorInfo Vendor
        {
            get { return _vendorInfo; }
        }

        internal string UserName
        {
            get { return m_user; }
        }

        /// <summary>
        /// The active transaction on the specified session.
        /// This value is changed in CCHost and ConnectionManager so internally available in oz.framework.
        /// </summary>
        internal IDbTransaction Transaction
        {
            get { return m_transaction; }
            set { m_transaction = value; }
        }

        /// <summary>
        /// Connection 인스턴스를 생성한 시간 
        /// </summary>
        public long CreationTime
        {
            get { return m_creationTime; }
        }

        /// <summary>
        /// Connection 인스턴스가 sql을 실행한 시간
        /// </summary>
        public long LastUsedTime
        {
            // Callers update this after running SQL. The constructor seeds it, so a new connection
            // counts as just used.
            get { return m_LastUsedTime; }
            set { m_LastUsedTime = value; }
        }
    }
}
