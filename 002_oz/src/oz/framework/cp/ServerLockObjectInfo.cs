/*
 * Describes one locked repository object: its name, type and ID, the category and group it sits
 * in, a parent category ID and a user ID. It only stores values, and each field is read and
 * written through a matching public property. The numeric IDs start at -1, the type at
 * OZItemType.DEFAULT and the strings at null until they are set.
 */
using oz.framework.config;
using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.exception;
using oz.framework.logger;
using oz.framework.repository;
using oz.util;

namespace oz.framework.cp
{
    internal class ServerLockObjectInfo
    {
        private string objectName_;
        private string CategoryName_;
        private string groupNmae_;
        private OZItemType objectType_ = OZItemType.DEFAULT;
        private int objectID_ = -1;
        private int objectCategoryID_ = -1;
        private int objectGroupID_ = -1;
        private int parentCategoryID_ = -1;
        private int userID_ = -1;

        /// <summary>
        /// Leaves every field at its default, and callers fill the properties one by one.
        /// </summary>
        public ServerLockObjectInfo()
        {
        }

        /// <summary>
        /// ParentCategoryID and UserID are not among the arguments, so they stay -1 until their
        /// setters are called.
        /// </summary>
        public ServerLockObjectInfo(string itemName, string categoryName, string groupName, OZItemType itemType, int itemID, int categoryID, int groupID)
        {
            this.objectName_ = itemName;
            this.CategoryName_ = categoryName;
            this.groupNmae_ = groupName;
            this.objectType_ = itemType;
            this.objectID_ = itemID;
            this.objectCategoryID_ = categoryID;
            this.objectGroupID_ = groupID;
        }

        public string ItemName
        {
            get { return objectName_; }
            set { this.objectName_ = value; }
        }
        public string CategoryName
        {
            get { return CategoryName_; }
            set { this.CategoryName_ = value; }
        }
        public string GroupName
        {
            get { return groupNmae_; }
            set { this.groupNmae_ = value; }
        }
        public OZItemType ItemType
        {
            get { return objectType_; }
            set { this.objectType_ = value; }
        }
        public int ItemID
        {
            get { return objectID_; }
            set { this.objectID_ = value; }
        }
        public int CategoryID
        {
            get { return objectCategoryID_; }
            set { this.objectCategoryID_ = value; }
        }
        public int GroupID
        {
            get { return objectGroupID_; }
            set { this.objectGroupID_ = value; }
        }
        public int ParentCategoryID
        {
            get { return parentCategoryID_; }
            set { this.parentCategoryID_ = value; }
        }
        public int UserID
        {
            get { return userID_; }
            set { this.userID_ = value; }
        }    
    }
}
