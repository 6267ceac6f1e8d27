/*
 * Carries three group and user ID requests: find a user's group, look up a user's integer ID by
 * name, and move a user to another group. ReadInternal and WriteInternal serialize the fields each
 * message code needs, in the same order, and reject unknown codes. FetchMessage refuses guests on
 * None and NoneBackupHistory repositories, then calls the group or registry service and answers
 * with an OZRepositoryResponseUserID that carries the same message code. Integer IDs from the wire
 * become repository IDs through RepositoryIDRegistry before each call, and repository IDs go back
 * out as integers.
 */
using System;


using oz.framework.cp.io;

using VALNOLIN.Base;
using OZException = OZServiceExceptions;
using RepostioryEx = oz.framework.cp.RepositoryIDRegistry;
using static zWjZ;


namespace oz.framework.cp.message.repository
{
	public sealed class OZRepositoryRequestUserID : OZCPRequest
	{
		private int		m_itemID	  = 0;
		private int		m_categoryID = 0;
		private int		m_userID     = 0;

		private string 	m_userName	 = null;

		private int 	m_groupID		= 0;
		/// <summary>
		/// This field is read and written for UPDATE_GROUPID_USER, between the new group ID and the
		/// user ID.
		/// </summary>
		private int 	m_originalGroupID = 0;


		internal int IntUserID { get {return m_userID;} set { m_userID = value; } } 
		internal int IntItemID { get {return m_itemID;} set { m_itemID = value; } } 
		internal int IntCategoryID { get {return m_categoryID;} set { m_categoryID = value; } } 

        internal override OZMessage FetchMessage(OZDataStream @out, System.Web.HttpContext current, object session)	
		{
            if (AdapterManager.Adapter.Type == oz.framework.repositoryex.RepositoryType.None ||
                    AdapterManager.Adapter.Type == oz.framework.repositoryex.RepositoryType.NoneBackupHistory)
            {
                if ("guest" == Repository2.Repository.GetUserName(session))
                    throw OZException.NotPermissionException;
            }

			OZRepositoryResponseUserID rep = new OZRepositoryResponseUserID();
			rep.MessageCode = MessageCode;
		
			Environment.CopyTo(rep.Environment);
			switch((OZRepositoryMessage)MessageCode)
			{
				case OZRepositoryMessage.GET_GROUPID_USER:
					// Any exception while looking up the group is caught here, and the client gets
					// -1 as the group ID instead of an error.
					try
					{
						// The int user ID becomes a repository user ID, GetGroupID finds that
						// user's group, and RegisterGroupID turns the group back into an integer
						// for the response.
						rep.GroupID = 
				    		RepostioryEx.RegisterGroupID(
				    		Repository2.Group.GetGroupID(
				    		session, 
				    		RepostioryEx.GetUserID(m_userID) 
				    		) 
				    		);
					}
					catch
					{
						rep.GroupID = -1;
					}

					break;
					
				case OZRepositoryMessage.GET_USERID_NAME:
                    // The session is passed along with the name, and the integer that comes back
                    // is what the response writes out.
                    rep.IntUserID = RepostioryEx.RegisterUserID(session, m_userName);
					break;
					
				case OZRepositoryMessage.UPDATE_GROUPID_USER:

					string userID = RepostioryEx.GetUserID(m_userID); 

	
                    // The user is moved to the group given by m_groupID, and ClientIP is passed
                    // along. The response for this code has no body.
                    Repository2.Group.TransferUser(
                        session,
                        userID,
                        RepostioryEx.GetGroupID(m_groupID),
						ClientIP
					);
						
					break;
			}
		
			return rep;
		}
		

		internal override Type MessageCodeType
		{
			get {return typeof(OZRepositoryMessage);}
		}

		
		internal override void ReadInternal(OZDataStream @in)	
		{
			switch((OZRepositoryMessage)MessageCode)
			{
				case OZRepositoryMessage.GET_GROUPID_USER:
					m_userID = @in.ReadInt();
					
                    
					m_svcParams.AppendFormat( "user id;{0}", m_userID );
					break;
					
				case OZRepositoryMessage.GET_USERID_NAME:	
					m_userName = @in.ReadString();

					m_svcParams.AppendFormat( "user name;{0}", m_userName );
					break;
					
				case OZRepositoryMessage.UPDATE_GROUPID_USER:	
					// The wire order is new group ID, then original group ID, then user ID, and
					// WriteInternal writes the fields in that same order.
					m_groupID = @in.ReadInt();
					m_originalGroupID = @in.ReadInt();

					m_userID = @in.ReadInt();

					m_svcParams.AppendFormat( "group id;{0},origin group id;{1},user id;{2}",
						m_groupID, m_originalGroupID, m_userID);
					break;
					
				default:
					throw OZException.UnknownServiceException;
			}
		}
		
		/// <summary>
		/// These setters fill the fields that WriteInternal sends for GET_USERID_NAME and
		/// UPDATE_GROUPID_USER.
		/// </summary>
		internal string UserName { set {m_userName = value;} }
		internal int GroupID { set {m_groupID = value;} }
		internal int OriginalGroupID { set {m_originalGroupID = value;} }
		

		
		internal override void WriteInternal(OZDataStream @out)	
		{
			switch((OZRepositoryMessage)MessageCode)
			{
				case OZRepositoryMessage.GET_GROUPID_USER:
					@out.WriteInt(m_userID);
					break;
					
				case OZRepositoryMessage.GET_USERID_NAME:
					@out.WriteString(m_userName);
					break;
					
				case OZRepositoryMessage.UPDATE_GROUPID_USER:                              
					@out.WriteInt(m_groupID);
					@out.WriteInt( m_originalGroupID );
					@out.WriteInt( m_userID );
		 
					break;

				default:
					throw OZException.UnknownServiceException;
			}
		
		}
		
	}
}
