/*
 * Carries a client request for repository category data, selected by its message code.
 * ReadInternal and WriteInternal move only the fields that code needs, in a fixed per-code order,
 * and ReadInternal also records them in m_svcParams. FetchMessage then runs the request: it
 * converts the integer IDs into repository IDs through RepositoryIDRegistry, queries Repository2,
 * and converts the results back into CCategoryInfo objects. It returns these in an
 * OZRepositoryResponseCategoryList, which must carry the same message code because its own
 * serialization switches on it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

using oz.framework.errorcode;
using oz.framework.cp.io;
using oz.util;
using oz.framework.repository;
using oz.framework.repositoryex;
using OZCPResponse = OZMessage;
using Converter = oz.framework.cp.RepositoryIDRegistry;
using OZException = OZServiceExceptions;
using static zWjZ;

namespace oz.framework.cp.message.repository
{
	/// <summary>
	/// Class OZRepositoryRequestCategoryList
	/// </summary>
	public sealed class OZRepositoryRequestCategoryList : OZCPRequest
	{
		private int m_itemID;
		private int m_categoryID;
		private int m_userID;
		private string m_userName;
		/// <summary>
		/// Permission filter for the authority-based list queries; the OVER_VIEW_IN_ROOT case
		/// ignores it.
		/// </summary>
		private Authority m_permission;
		private int m_groupID;

		internal int IntUserID {
			get { return m_userID; }
			set { m_userID = value; }
		}

		internal int IntItemID {
			get { return m_itemID; }
			set { m_itemID = value; }
		}

		internal int IntCategoryID {
			get { return m_categoryID; }
			set { m_categoryID = value; }
		}

		internal Authority Permission {
			set { m_permission = value; }
		}

		internal int GroupID {
			set { m_groupID = value; }
		}

		internal string UserName {
			set { m_userName = value; }
		}

		internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, object session)
		{
			// The response reuses this request's message code and environment, so its
			// WriteInternal selects the matching case and sees the same peer version.
			OZRepositoryResponseCategoryList res = new OZRepositoryResponseCategoryList();
			res.MessageCode = MessageCode;
			this.Environment.CopyTo(res.Environment);
	
			OZRepositoryMessage code = (OZRepositoryMessage)MessageCode;
			// There is no default case: a code outside this set returns the response with neither
			// CategoryInfos nor CategoryInfo set. ReadInternal already rejects such codes.
			switch (code) {
				
				case OZRepositoryMessage.GET_CATEGORY_LIST_CATEGORY: // Fetch message and response
					// Integer IDs from the wire go through the converter into the repository's ID
					// form. The repository objects that come back are converted to CCategoryInfo
					// for transport.
					res.CategoryInfos = Converter.Convert(Repository2.Category.GetCategoryInfos(session, Converter.GetCategoryID(m_categoryID), true));
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_USERAUTH: // Fetch message and response
					res.CategoryInfos = Converter.Convert(Repository2.UserAuthorityToCategory.GetCategoryInfos(session, Converter.GetUserID(m_userID), Converter.GetCategoryID(m_categoryID), m_permission));
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_GROUPAUTH: // Fetch message and response
					res.CategoryInfos = Converter.Convert(Repository2.GroupAuthorityToCategory.GetCategoryInfos(session, Converter.GetGroupID(m_groupID), Converter.GetCategoryID(m_categoryID), m_permission));			
					break;

				case OZRepositoryMessage.GET_CATEGORYINFO: // Fetch message and response
					// Only this case fills the single CategoryInfo; every other case fills the
					// CategoryInfos array.
					res.CategoryInfo = Converter.Convert(Repository2.Category.GetCategoryInfo(session, Converter.GetCategoryID(m_categoryID)));			
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_OVER_VIEW_IN_ROOT:
					// Looks up by user name rather than ID. It passes null for the category and a
					// fixed Authority.View instead of the received permission.
					res.CategoryInfos = Converter.Convert(Repository2.UserAuthorityToCategory.GetCategoryInfos(session, m_userName, null, Authority.View));
					break;

				// Runs the same query as GET_CATEGORYLIST_USERAUTH; only the wire field order
				// differs.
				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_USER:	// Fetch message and response
					res.CategoryInfos = Converter.Convert(Repository2.UserAuthorityToCategory.GetCategoryInfos(session, Converter.GetUserID(m_userID), Converter.GetCategoryID(m_categoryID), m_permission));
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_GROUP: // Fetch message and response
					res.CategoryInfos = Converter.Convert(Repository2.GroupAuthorityToCategory.GetCategoryInfos(session, Converter.GetGroupID(m_groupID), Converter.GetCategoryID(m_categoryID), m_permission));			
					break;
			}

			return res;
		}

		internal override Type MessageCodeType 
		{ get { return typeof(OZRepositoryMessage); } }
		
		internal override void ReadInternal(OZDataStream @in)
		{
			// Each case must read exactly what WriteInternal writes for that code, in the same
			// order; otherwise every later field is read from the wrong position.
			OZRepositoryMessage messageCode = (OZRepositoryMessage)MessageCode;

			switch (messageCode) {
				case OZRepositoryMessage.GET_CATEGORY_LIST_CATEGORY: // Fetch message and response
					m_categoryID = @in.ReadInt();
					m_svcParams.AppendFormat("category id;{0}", m_categoryID);					
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_USERAUTH: // Fetch message and response
					m_userID = @in.ReadInt();
					m_categoryID = @in.ReadInt();
					// The permission travels as one byte and is cast to Authority.
					m_permission = (Authority)@in.ReadByte();
					m_svcParams.AppendFormat("user id;{0},category id;{1},permission;{2}", m_userID, m_categoryID, m_permission);	
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_GROUPAUTH: // Fetch message and response
					m_groupID = @in.ReadInt();
					m_categoryID = @in.ReadInt();
					m_permission = (Authority)@in.ReadByte();
					m_svcParams.AppendFormat("group id;{0},category id;{1},permission;{2}", m_groupID, m_categoryID, m_permission);	
					break;

				case OZRepositoryMessage.GET_CATEGORYINFO: // Fetch message and response
					m_categoryID = @in.ReadInt();
					m_svcParams.AppendFormat("category id;{0}", m_categoryID);	
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_OVER_VIEW_IN_ROOT:
					m_userName = @in.ReadString();
					m_svcParams.AppendFormat("user name;{0}", m_userName);	
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_USER: // Fetch message and response
					// The field order here is category then user, the reverse of
					// GET_CATEGORYLIST_USERAUTH; swapping them would mix up the two IDs.
					m_categoryID = @in.ReadInt();
					m_userID = @in.ReadInt();
					m_permission = (Authority)@in.ReadByte();
					m_svcParams.AppendFormat("category id;{0},user id;{1},permission;{2}", m_categoryID, m_userID, m_permission);	
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_GROUP: // Fetch message and response
					m_categoryID = @in.ReadInt();
					m_groupID = @in.ReadInt();
					m_permission = (Authority)@in.ReadByte();
					m_svcParams.AppendFormat("category id;{0},group id;{1},permission;{2}", m_categoryID, m_groupID, m_permission);	
					break;


				default:
					// Unknown codes fail here, before FetchMessage can run.
					throw OZException.UnknownServiceException;
			}
		}

		/// <summary>
		/// Mirrors ReadInternal: each case writes the same fields in the same order, so the
		/// receiving ReadInternal finds each value in the position it expects.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)
		{
			OZRepositoryMessage messageCode = (OZRepositoryMessage)MessageCode;

			switch (messageCode) {
				case OZRepositoryMessage.GET_CATEGORY_LIST_CATEGORY: // Fetch message and response
					@out.WriteInt(m_categoryID);
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_USERAUTH: // Fetch message and response
					@out.WriteInt(m_userID);
					@out.WriteInt(m_categoryID);
					@out.WriteByte(m_permission);
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_GROUPAUTH: // Fetch message and response
					@out.WriteInt(m_groupID);
					@out.WriteInt(m_categoryID);
					@out.WriteByte(m_permission);
					break;

				case OZRepositoryMessage.GET_CATEGORYINFO: // Fetch message and response
					@out.WriteInt(m_categoryID);
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_OVER_VIEW_IN_ROOT:
					@out.WriteString(m_userName);
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_USER: // Fetch message and response
					@out.WriteInt(m_categoryID);
					@out.WriteInt(m_userID);
					@out.WriteByte(m_permission);
					break;

				case OZRepositoryMessage.GET_CATEGORYLIST_WITH_PERMISSION_GROUP: // Fetch message and response
					@out.WriteInt(m_categoryID);
					@out.WriteInt(m_groupID);
					@out.WriteByte(m_permission);
					break;

				default:
					throw OZException.UnknownServiceException;
			}
		}
	}
}
