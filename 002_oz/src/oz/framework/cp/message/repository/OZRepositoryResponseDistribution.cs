/*
 * Carries the stream produced for a distribution request. For both distribution codes,
 * WriteInternal writes the stream through IOUtil and ReadInternal reads it back into the same
 * field, so the two sides stay in step. Any other code writes and reads nothing.
 */
using System.IO;

using oz.framework.cp.io;
using zseZ = OZMessage;
using zskZ = IOUtil;

namespace oz.framework.cp.message.repository
{
    [oz.util.DenyObfuscation]
    internal sealed class OZRepositoryResponseDistribution : zseZ
    {
        #region private
        private Stream m_fileToDistribute;

        /// <summary>
        /// Set-only; the stream is consumed only when the message is written.
        /// </summary>
        internal Stream FileToDistribute
        {
            set { m_fileToDistribute = value; }
        }
        #endregion

        #region Message ReadWrite
        internal override void WriteInternal(OZDataStream @out)
        {
            switch ((OZRepositoryMessage)MessageCode)
            {
                case OZRepositoryMessage.VIEWER_DISTRIBUTION:
                case OZRepositoryMessage.VIEWER_DISTRIBUTION_ITEM:
                    zskZ.Write(m_fileToDistribute, @out);
                    break;
                default:
                    break;
            }
        }

        internal override void ReadInternal(OZDataStream @in)
        {
            switch ((OZRepositoryMessage)MessageCode)
            {
                case OZRepositoryMessage.VIEWER_DISTRIBUTION:
                case OZRepositoryMessage.VIEWER_DISTRIBUTION_ITEM:
                    m_fileToDistribute = zskZ.Read(@in);
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
