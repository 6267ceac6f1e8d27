/*
 * Reply to OZRepositoryRequestUserID. The body is a single int picked by the message code: the
 * group ID for GET_GROUPID_USER or the user ID for GET_USERID_NAME. UPDATE_GROUPID_USER sends an
 * empty body.
 */
using oz.framework.cp.io;
using oz.util;

using VALNOLIN.Base;


namespace oz.framework.cp.message.repository
{
	[DenyObfuscation]
	internal sealed class OZRepositoryResponseUserID : OZMessage
	{
		private int			m_itemID	  = 0;
		private int			m_categoryID = 0;
		private int			m_userID     = 0;
		/// <summary>
		/// For GET_GROUPID_USER this holds -1 when the request side could not resolve the group.
		/// </summary>
		private int			m_groupID    = 0;
	
		internal int IntUserID { get {return m_userID;} set { m_userID = value; } } 
		internal int IntItemID { get {return m_itemID;} set { m_itemID = value; } } 
		internal int IntCategoryID { get {return m_categoryID;} set { m_categoryID = value; } } 

		internal int GroupID{get{return m_groupID;} set{m_groupID = value;}}
			        

		/// <summary>
		/// Unknown codes write nothing and do not throw, unlike the request classes.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)	
		{
			switch((OZRepositoryMessage)MessageCode)
			{
				case OZRepositoryMessage.GET_GROUPID_USER:
					@out.WriteInt(m_groupID);
					break;				
					
				case OZRepositoryMessage.GET_USERID_NAME:
					@out.WriteInt(m_userID);
					break;					

				case OZRepositoryMessage.UPDATE_GROUPID_USER:
					break;
			}
		}

		/// <summary>
		/// Each branch reads exactly the one int that WriteInternal wrote for that code. Other
		/// codes read nothing.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in)	
		{
			switch((OZRepositoryMessage)MessageCode)
			{
				case OZRepositoryMessage.GET_GROUPID_USER:
					m_groupID = @in.ReadInt();
					break;				
					
				case OZRepositoryMessage.GET_USERID_NAME:
					m_userID = @in.ReadInt();
					break;					
			}
		}		
	}
}
