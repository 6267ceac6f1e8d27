namespace oz.dm.meta
{
    /// <summary>
    /// Federated 이기종 DBMS 관련 처리를 위한 서버 대상 클래스
    /// 개발자는 이 클래스가 ODI 설정에 포함만 되도록 처리하면, 실제 쿼리 는
    /// FederatedDBMSOQL 로 전송및 처리되므로 아무 것도 신경쓰지 않아도 된다.
    /// </summary>
    internal class OZFederatedDataStore : OZDataStore
    {
        /// <summary>
        /// Init and Dispose do nothing; this class only reports FederatedDataStore as its class ID.
        /// </summary>
        public OZFederatedDataStore()
        {
        }

        public override void Init()
        {
        }

        public override void Dispose()
        {
        }

        internal override OZClassID ClassID
        {
            get
            {
                return OZClassID.FederatedDataStore;
            }
        }
    }
}
