/*
 * Handles two operations on a single repository item, chosen by the message code: finding the
 * category that holds an item, and moving an item into another category. ReadInternal and
 * WriteInternal move the same ints in the same order for each code, and FetchMessage uses those
 * fields to fill an OZRepositoryResponseInfoByItem. Int ids are mapped to and from the
 * repository's string ids through the RepositoryIDRegistry alias. The move copies the item's
 * content, name and description into the new category, deletes the original, and then hands the
 * old and new ids to the registry.
 */
using System;
using System.IO;
using System.Web;
using oz.util;
using oz.framework.cp.io;
using oz.framework.repository;
using oz.framework.errorcode;
using oz.framework.repositoryex.adapter;
using oz.framework.repositoryex.info;
using OZCPResponse = OZMessage;
using OZRepositoryManager = zWjZ;
using OZRepositoryIDConverter = oz.framework.cp.RepositoryIDRegistry;
using OZRepositoryException = RepositoryException;

namespace oz.framework.cp.message.repository {
	public sealed class OZRepositoryRequestInfoByItem : OZCPRequest {
	
		private int m_itemID;
		private int m_categoryID;
		private int m_userID;
		private int m_groupID;
		private int m_newCategoryID;
		
		
		
		internal int IntUserID {
		
			get {
				return m_userID;
			}
			
			set {
				m_userID = value;
			}
		}
		
		internal int IntItemID {
		
			get {
				return m_itemID;
			}
			
			set {
				m_itemID = value;
			}
		}
		
		internal int IntCategoryID {
		
			get {
				return m_categoryID;
			}
			
			set {
				m_categoryID = value;
			}
		}
		
		internal int GroupID {
		
			set {
				m_groupID = value;
			}
		}
		
		internal int NewCategoryID {
		
			set {
				m_newCategoryID = value;
			}
		}


		/// <summary>
		/// Only the two codes below do any work; any other code falls out of the switch and returns
		/// a response that carries just the message code and the copied environment.
		/// </summary>
		override internal OZCPResponse FetchMessage (OZDataStream @out, HttpContext current, Object session) {
			OZRepositoryResponseInfoByItem response = new OZRepositoryResponseInfoByItem();
			response.MessageCode = MessageCode;
			Environment.CopyTo(response.Environment);
			
			string itemID, newItemID;
			IItemInfo itemInfo;
			OZErrorCode[] errorCode;
			string[] errorMsg;
			Stream inputStream = null;
			
			switch ((OZRepositoryMessage) MessageCode) {
			
				case OZRepositoryMessage.GET_CATEGORYID_ITEM:
					// Maps the int item id to its repository id, takes that id's parent category,
					// and registers the category to obtain the int id sent back to the caller.
					response.IntCategoryID = OZRepositoryIDConverter.RegisterCategoryID(OZString.GetParentCategory(OZRepositoryIDConverter.GetItemID(m_itemID)));
					break;

				case OZRepositoryMessage.UPDATE_CATEGORYID_ITEM:
					itemID = OZRepositoryIDConverter.GetItemID(m_itemID);
					itemInfo = OZRepositoryManager.Repository2.Item.GetItemInfo(session, itemID);
					// One-slot arrays are used because the repository calls work on batches; slot
					// 0 receives the error code and message for the single item.
					errorCode = new OZErrorCode[1];
					errorMsg = new string[1];
						
					inputStream = OZRepositoryManager.Repository2.Item.GetItems(session, new string[] {itemID}, errorCode, errorMsg)[0];
					try {
						// A null stream means the read failed, so the error code and message that
						// GetItems put in slot 0 are thrown.
						if(inputStream == null)
							throw new OZRepositoryException(errorCode[0], errorMsg[0]);
							
						// Creates a copy with the same name and description in the new category;
						// the finally block disposes the stream whether this call succeeds or
						// throws.
						newItemID = OZRepositoryManager.Repository2.CreateItems(session,
								new string[] {itemInfo.Name},
								new string[] {itemInfo.Description},
								new string[] {OZRepositoryIDConverter.GetCategoryID(m_newCategoryID)},
								new Stream[] {inputStream},
								string.Empty,
								errorCode, 
								errorMsg,
								ClientIP)[0];
					} finally {
						if(inputStream != null)
							inputStream.Dispose();
					}
					
					if(OZString.IsNullOrEmpty(newItemID))
						throw new OZRepositoryException(errorCode[0], errorMsg[0]);
					
					// The original is deleted only after the copy exists, so a failed create
					// leaves it untouched; if the delete fails, the exception is thrown and the
					// new copy stays in place.
					if(
					    !OZRepositoryManager.Repository2.DeleteItems(session,
								new string[] {itemID},
								new bool[] {false},
								string.Empty,
								errorCode, 
								errorMsg,
								ClientIP)[0]
					)
						throw new OZRepositoryException(errorCode[0], errorMsg[0]);
						
					// Reached only when both the create and the delete succeeded, since each
					// failure above throws first.
					OZRepositoryIDConverter.UpdateItemID(itemID, newItemID);
					break;
			}
					
			return response;
		}
		
		
		override internal Type MessageCodeType {
			get {
				return typeof(OZRepositoryMessage);
			}
		}
		

		/// <summary>
		/// Codes other than the two below throw, so only the operations FetchMessage handles can be
		/// read in.
		/// </summary>
		override internal void ReadInternal (OZDataStream @in) {
			switch ((OZRepositoryMessage) MessageCode) {
			
				case OZRepositoryMessage.GET_CATEGORYID_ITEM:
					m_itemID = @in.ReadInt();
					m_svcParams.AppendFormat("item id;{0}", m_itemID);
					break;

				// Reads category id, then new category id, then item id; this order must match
				// WriteInternal.
				case OZRepositoryMessage.UPDATE_CATEGORYID_ITEM:
					m_categoryID = @in.ReadInt();
					m_newCategoryID = @in.ReadInt();
					m_itemID = @in.ReadInt();
					m_svcParams.AppendFormat("category id;{0},new category id;{1},item id;{2}", m_categoryID, m_newCategoryID, m_itemID);
					break;
				
				default:
					throw OZServiceExceptions.UnknownServiceException;
			}
		}
		
		
		override internal void WriteInternal (OZDataStream @out) {
			switch ((OZRepositoryMessage) MessageCode) {
			
				case OZRepositoryMessage.GET_CATEGORYID_ITEM:
					@out.WriteInt(m_itemID);
					break;

				case OZRepositoryMessage.UPDATE_CATEGORYID_ITEM:
					@out.WriteInt(m_categoryID);
					@out.WriteInt(m_newCategoryID);
					@out.WriteInt(m_itemID);
					break;
				
				default:
					throw OZServiceExceptions.UnknownServiceException;
			}
		}
	}
}
