/*
 * Carries a request to read or change one user's description in the repository. ReadInternal and
 * WriteInternal move the fields that the message code calls for through an OZDataStream, and both
 * reject unknown codes. FetchMessage then does the work: it refuses guests on some repository
 * types, calls the user service, and returns an OZRepositoryResponseUserDesc with the same message
 * code and a copy of the environment. MessageCode must be set before any of these methods runs,
 * and ReadInternal (or the setters) must fill m_userID before FetchMessage uses it.
 */
using System;


using oz.framework.cp.io;

using VALNOLIN.Base;
using OZException = OZServiceExceptions;
using RepostioryEx = oz.framework.cp.RepositoryIDRegistry;
using static zWjZ;


namespace oz.framework.cp.message.repository
{
	public sealed class OZRepositoryRequestUserDesc : OZCPRequest
	{
		private int		m_itemID	  = 0;
		private int		m_categoryID = 0;
		private int		m_userID     = 0;
		private string 	m_description = null;

		/// <summary>
		/// This is the integer user ID that travels on the wire. FetchMessage turns it into the
		/// repository's own user ID through RepositoryIDRegistry.GetUserID before each service
		/// call.
		/// </summary>
		internal int IntUserID { get {return m_userID;} set { m_userID = value; } } 
		internal int IntItemID { get {return m_itemID;} set { m_itemID = value; } } 
		internal int IntCategoryID { get {return m_categoryID;} set { m_categoryID = value; } } 

		/// <summary>
		/// This property is write-only. The description is sent only for UPDATE_USER_DESCRIPTION
		/// and is passed unchanged to ModifyDescription.
		/// </summary>
		internal string Description { set {m_description = value;} }


		internal override OZMessage FetchMessage(OZDataStream @out, System.Web.HttpContext current, object session)	
		{
            // When the adapter type is None or NoneBackupHistory, a session whose user name is
            // "guest" gets NotPermissionException before any repository call runs. With other
            // adapter types this check does not apply.
            if (AdapterManager.Adapter.Type == oz.framework.repositoryex.RepositoryType.None ||
                    AdapterManager.Adapter.Type == oz.framework.repositoryex.RepositoryType.NoneBackupHistory)
            {
                if ("guest" == Repository2.Repository.GetUserName(session))
                    throw OZException.NotPermissionException;
            }

			// The response copies the request's MessageCode so that its own WriteInternal picks
			// the matching branch.
			OZRepositoryResponseUserDesc rep = new OZRepositoryResponseUserDesc();
			rep.MessageCode = MessageCode;
		
			Environment.CopyTo(rep.Environment);
			switch((OZRepositoryMessage)MessageCode)
			{
				case OZRepositoryMessage.UPDATE_USER_DESCRIPTION:
                    // The update path sets nothing on the response, so the reply body for this
                    // code is empty.
                    Repository2.User.ModifyDescription(
                        session,
                        RepostioryEx.GetUserID(m_userID),
                        m_description);
					break;
					
				case OZRepositoryMessage.GET_USER_DESCRIPTION:
                    {
                        oz.framework.repositoryex.info.IUserInfo userInfo =
                            Repository2.User.GetUserInfo(
                            session,
                            RepostioryEx.GetUserID(m_userID)
                            );

                        // The description is the only value taken from IUserInfo and sent back.
                        rep.Description = userInfo.Description;
                    }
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
				case OZRepositoryMessage.UPDATE_USER_DESCRIPTION:	
					m_userID = @in.ReadInt();
					m_description = @in.ReadString();

					// For user 7 and description "memo", m_svcParams gets "user
					// id;7,description;memo".
					m_svcParams.AppendFormat( "user id;{0},description;{1}", m_userID, m_description );
					break;
					
				case OZRepositoryMessage.GET_USER_DESCRIPTION:	
					m_userID = @in.ReadInt();

					m_svcParams.AppendFormat( "user id;{0}", m_userID );
					break;
					
				default:
					throw OZException.UnknownServiceException;
			}
		}
		
		/// <summary>
		/// The field order must match ReadInternal: an int user ID and then, for updates, a string
		/// description.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)	
		{
			switch((OZRepositoryMessage)MessageCode)
			{
                case OZRepositoryMessage.UPDATE_USER_DESCRIPTION:
                    @out.WriteInt(m_userID);
                    @out.WriteString(m_description);
				break;
					
                case OZRepositoryMessage.GET_USER_DESCRIPTION:
                    @out.WriteInt(m_userID);
				break;
					
				default:
					throw OZException.UnknownServiceException;
			}
		
		}
		
	}
}
