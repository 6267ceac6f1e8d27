using System;

namespace oz.framework.cp.message.repositoryex
{
    /// <summary>
    /// Base of the Ex (string ID) repository requests: the item, category and user IDs most of
    /// them carry, and the check that the configured repository offers the requested call.
    /// </summary>
    public abstract class OZRepositoryRequestEx : OZCPRequest
    {
        #region -- Fields ----------------------------------------------------
        internal String _itemID;
        internal String _categoryID;
        internal String _userID;
        #endregion

        #region -- Internal Properties ---------------------------------------
        internal String ItemID { set { _itemID = value; } }
        internal String CategoryID { set { _categoryID = value; } }
        internal String UserID { set { _userID = value; } }
        #endregion

        /// <summary>
        /// Throws unless every bit of the message code is among the calls the repository offers
        /// (its AccessType flags). A null AccessType means the repository has no such part.
        /// </summary>
        internal void checkAvailability(Enum accessType)
        {
            long available = accessType == null ? 0L : Convert.ToInt64(accessType);
            if (MessageCode == 0 || (available & MessageCode) != MessageCode)
            {
                throw OZServiceExceptions.NotSupportedRepositoryServiceException;
            }
        }
    }
}
