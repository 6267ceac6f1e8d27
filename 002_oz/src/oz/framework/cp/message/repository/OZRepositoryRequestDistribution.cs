/*
 * Handles a viewer-distribution request. ReadInternal reads either a base category or a list of
 * item IDs, depending on MessageCode. FetchMessage, called afterwards, passes that field to
 * Repository2.Archive.Distribute and returns the resulting stream in an
 * OZRepositoryResponseDistribution. The response copies the request's message code and
 * environment, so it is written back under the same code.
 */
using System;

using oz.framework.cp.io;
using zseZ = OZMessage;
using zmkZ = OZServiceExceptions;
using zskZ = IOUtil;

namespace oz.framework.cp.message.repository
{
    public sealed class OZRepositoryRequestDistribution : OZCPRequest
    {
        #region private
        private string m_baseCategory;
        private string[] _itemIDs;

        internal override zseZ FetchMessage(oz.framework.cp.io.OZDataStream @out, System.Web.HttpContext current, object session)
        {
            OZRepositoryResponseDistribution res = new OZRepositoryResponseDistribution();
            res.MessageCode = MessageCode;
            this.Environment.CopyTo(res.Environment);

            // Any other message code gives a response with no stream set.
            switch ((OZRepositoryMessage)MessageCode)
            {
                case OZRepositoryMessage.VIEWER_DISTRIBUTION:
                    // The true argument makes Distribute include the subcategories of
                    // m_baseCategory.
                    res.FileToDistribute = zWjZ.Repository2.Archive.Distribute(session, m_baseCategory, true/*subFolder*/);
                    break;
                case OZRepositoryMessage.VIEWER_DISTRIBUTION_ITEM:
                    res.FileToDistribute = zWjZ.Repository2.Archive.Distribute(session, _itemIDs);
                    break;
                default:
                    break;
            }
            return res;
        }
        #endregion

        #region Message ReadWrite
        internal override Type MessageCodeType
        {
            get { return typeof(OZRepositoryMessage); }
        }

        internal override void ReadInternal(OZDataStream @in)
        {
            switch ((OZRepositoryMessage)MessageCode)
            {
                case OZRepositoryMessage.VIEWER_DISTRIBUTION:
                    m_baseCategory = @in.ReadString();
                    break;
                case OZRepositoryMessage.VIEWER_DISTRIBUTION_ITEM:
                    zskZ.Read(out _itemIDs, @in);
                    break;
                default:
                    throw zmkZ.UnknownServiceException;
            }
        }

        /// <summary>
        /// This request can only be read on this side; writing it always throws.
        /// </summary>
        internal override void WriteInternal(OZDataStream @out)
        {
            throw zmkZ.UnknownServiceException;
        }
        #endregion
    }
}
