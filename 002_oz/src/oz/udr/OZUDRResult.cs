/*
 * Pairs report information with a flag telling whether it was an update; both are read-only after
 * construction, and three public static codes name success, partial success and failure.
 */
namespace oz.udr
{
    public class OZUDRResult
    {
        private bool m_isUpdate;
        private OZUDRInfo m_info;

        public static int SUCCESS = 1;
        public static int PARTIAL_SUCCESS = 2;
        public static int FAIL = 3;

        public OZUDRResult(bool isUpdate, OZUDRInfo info)
        {
            m_isUpdate = isUpdate;
            m_info = info;
        }

        public OZUDRInfo UDRInfo
        {
            get { return m_info; }
        }

        public bool isUpdate
        {
            get { return m_isUpdate; }
        }
    }
}
