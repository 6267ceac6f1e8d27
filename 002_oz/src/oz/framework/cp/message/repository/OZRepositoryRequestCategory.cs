/*
 * Handles a category request on the repository side. ReadInternal decodes the fields for the
 * message code, FetchMessage carries out the operation against OZRepository.Repository2 and fills
 * an OZRepositoryResponseCategory, and WriteInternal encodes the same fields in the same order.
 * Integer category IDs from the client are turned into repository ID strings through
 * OZCategoryMan, and new repository IDs are registered back to integers for the response. Failures
 * reported through the parallel error-code and message arrays are rethrown as OZServiceException.
 * Moving a category copies its whole subtree under the new parent and then deletes the originals.
 */
using System;
using System.Web;
using System.Collections;
using System.IO;

using oz.framework.cp.message.repository;
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.repositoryex.info;
using oz.framework.repository;
using oz.framework.repositoryex.adapter;

using oz.util;
using OZCPResponse = OZMessage;
using FetchException = OZServiceExceptions;
using OZRepository = zWjZ;
using OZCategoryMan = oz.framework.cp.RepositoryIDRegistry;
using OZStream = IOUtil;
using OZServiceException = oz.framework.cp.OZCPException;

namespace oz.framework.cp.message.repository {

	/// <summary>
	/// Holds the inputs for every category message code; which fields matter depends on
	/// MessageCode.
	/// </summary>
	public sealed class OZRepositoryRequestCategory : OZCPRequest {
		private int m_itemID, m_categoryID, m_userID, m_upperCategoryID;
		private string m_categoryPath;

		internal int IntUserID {
			set { m_userID = value; }
			get { return m_userID; }
		}

		internal int IntItemID {
			set { m_itemID = value; }
			get { return m_itemID; }
		}

		internal int IntCategoryID {
			set { m_categoryID = value; }
			get { return  m_categoryID; }
		}

		/** 카테고리에 서브카테고리와 아이템 정보와 아이템의 컨텐츠를 추가한다.
		 */
		private void extractItems(
			object session,
			string categoryID,
			ArrayList categoryInfoPool,
			ArrayList itemInfoPool,
			ArrayList itemPool) {

			// Walks the subtree depth first. For the given category it appends the item infos,
			// then the content streams of those items, then the direct subcategory infos, and
			// finally recurses into each subcategory. Infos and streams are added together per
			// category, so the pools stay index-aligned as long as GetItems returns streams in ID
			// order. Every parent category lands in categoryInfoPool before its children.
			IItemInfo[] itemInfos = OZRepository.Repository2.Category.GetItemInfos(session, categoryID);
			itemInfoPool.AddRange(itemInfos);

			string[] itemIDs = new string[itemInfos.Length];
			for(int i = 0; i < itemInfos.Length; ++i) {
				itemIDs[i] = itemInfos[i].ID;
			}

			OZErrorCode[] echecks = new OZErrorCode[itemIDs.Length];
			string[] emsgs = new string[itemIDs.Length];

			Stream[] streams = OZRepository.Repository2.Item.GetItems(session, itemIDs, echecks, emsgs);
			for(int i = 0; i < streams.Length; ++i) {
				// A null stream marks a failed item; its code and message from the parallel arrays
				// are thrown, which ends the walk at the first failure.
				if(streams[i] == null) {
					throw new OZServiceException(echecks[i], emsgs[i]);
				}
			}
			itemPool.AddRange(streams);

			ICategoryInfo[] categoryInfos = OZRepository.Repository2.Category.GetCategoryInfos(session, categoryID, false);
			categoryInfoPool.AddRange(categoryInfos);

			foreach(ICategoryInfo categoryInfo in categoryInfos) {
				extractItems(session, categoryInfo.ID, categoryInfoPool, itemInfoPool, itemPool);
			}
		}

		/// <summary>
		/// Returns a response that carries this request's message code and a copy of its
		/// environment. Codes with no case below return it with no result fields set.
		/// </summary>
		internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, object session) {

			OZRepositoryResponseCategory response = new OZRepositoryResponseCategory();
			response.MessageCode = this.MessageCode;
			this.Environment.CopyTo(response.Environment);

			OZErrorCode[] echecks;
			string[] emsgs;
			ICategoryInfo[] categoryInfos;
			IItemInfo[] itemInfos;

			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.CREATE_CATEGORY :
					echecks = new OZErrorCode[1];
					emsgs = new string[1];
					{
						// Creates one category under the parent resolved from m_upperCategoryID. A
						// null or empty returned ID means failure, with the details in echecks[0]
						// and emsgs[0].
						string tmp = OZRepository.Repository2.Category.CreateCategories(
							session,
							new string[] { m_categoryName },
							new string[] { OZCategoryMan.GetCategoryID(m_upperCategoryID) },
							string.Empty,	// desc
							echecks,
							emsgs,
							this.ClientIP)[0];

						if(OZString.IsNullOrEmpty(tmp)) {
							throw new OZServiceException(echecks[0], emsgs[0]);
						}

						// The new repository ID is registered to obtain the integer ID that goes
						// back to the client.
						response.IntCategoryID = OZCategoryMan.RegisterCategoryID(tmp);
					}
					break;

				case OZRepositoryMessage.DELETE_CATEGORY :
					echecks = new OZErrorCode[1];
					emsgs = new string[1];
					{
						// Passes true as the flag, while the move case below passes false for
						// every category and item.
						bool tmpChecks = OZRepository.Repository2.DeleteCategories(
							session,
							new string[] { OZCategoryMan.GetCategoryID(m_categoryID) },
							new bool[] { true },
							string.Empty,		// Reason
							echecks,
							emsgs,
							this.ClientIP)[0];

						if(!tmpChecks) {
							throw new OZServiceException(echecks[0], emsgs[0]);
						}
					}
					break;

				case OZRepositoryMessage.UPDATE_UPPER_CATEGORYID :
					{
						// The old parent is derived from the category ID string itself. Every ID
						// in the subtree is then re-rooted by cutting off its first
						// oldUpperID.Length characters. Example: parent "/a" (length 2) and ID
						// "/a/b/c" leave "/b/c", which MakeCategoryPath joins with the new parent.
						string categoryID = OZCategoryMan.GetCategoryID(m_categoryID);
						string oldUpperID = OZString.GetParentCategory(categoryID);
						string newUpperID = OZCategoryMan.GetCategoryID(m_upperCategoryID);

						// 이동할 카테고리 정보통에서 끌어 모으자.
						ArrayList categoryInfoPool = new ArrayList();
						ArrayList itemInfoPool = new ArrayList();
						ArrayList itemPool = new ArrayList();
						// The moved category goes first, so it is recreated before anything
						// beneath it.
						categoryInfoPool.Add(OZRepository.Repository2.Category.GetCategoryInfo(session, categoryID));

						extractItems(
							session,
							OZCategoryMan.GetCategoryID(m_categoryID),
							categoryInfoPool,
							itemInfoPool,
							itemPool);

						// 카테고리 스트럭쳐 복구 준비. 새로 있을 카테고리를 만들자. 그리고 걔네들을 삭제할 ID도 저장!
						string[] oldCategoryIDs = new string[categoryInfoPool.Count];
						string[] newCategoryIDs = new string[categoryInfoPool.Count];

						for(int i = 0; i < categoryInfoPool.Count; ++i) {
							oldCategoryIDs[i] = ((ICategoryInfo)categoryInfoPool[i]).ID;
						}

						// Each copy uses the old ID's suffix under the new parent, so
						// newCategoryIDs[i] pairs with oldCategoryIDs[i].
						for(int i = 0, cnt = categoryInfoPool.Count; i < cnt; ++i) {
							newCategoryIDs[i] = OZCategoryMan.CreateCategory(
								session,
								OZString.MakeCategoryPath(new string[] { newUpperID, ((ICategoryInfo)categoryInfoPool[i]).ID.Substring(oldUpperID.Length) }),
								this.ClientIP);
						}

						// iteminfo하나로 옮겨 담기.
						string[] orgItemIDs = new string[itemInfoPool.Count];
						string[] itemNames = new string[itemInfoPool.Count];
						string[] categoryPaths = new string[itemInfoPool.Count];
						// Streams follow itemInfoPool order from extractItems, so streams[i] is
						// the content of itemInfoPool[i].
						Stream[] streams = (Stream[])itemPool.ToArray(typeof(Stream));
						string[] newItemIDs = new string[itemInfoPool.Count];
						for(int i = 0; i < itemInfoPool.Count; ++i) {
							IItemInfo iteminfo = (IItemInfo)itemInfoPool[i];

							orgItemIDs[i] = iteminfo.ID;
							itemNames[i] = iteminfo.Name;
							// Items are re-rooted by the same suffix rule, applied to their own
							// category ID.
							categoryPaths[i] = OZString.MakeCategoryPath(new string[] { newUpperID, iteminfo.CategoryID.Substring(oldUpperID.Length) });
						}

						// 이제 저장을 하자!
						echecks = new OZErrorCode[itemNames.Length];
						emsgs = new string[itemNames.Length];

						// newItemIDs goes in as an array of nulls and is replaced by the returned
						// array. It is checked only after the streams are released.
						newItemIDs = OZRepository.Repository2.Category.CreateItems(
							session,
							itemNames,
							newItemIDs,
							categoryPaths,
							streams,
							string.Empty,		// reason
							echecks,
							emsgs,
							this.ClientIP);

						// The streams are finalized before the error check so they are released
						// even when a creation failed and the loop below throws.
						foreach(Stream stream in streams) {
							OZStream.Finalize(stream);
						}

						for(int i = 0, cnt = OZCollection.GetLength(newItemIDs); i < cnt; ++i) {
							if(OZString.IsNullOrEmpty(newItemIDs[i])) {
								throw new OZServiceException(echecks[i], emsgs[i]);
							}
						}

						// 구조 파괴 준비
						int len;

						// 아이템 먼저 지우자. 아니면 스트럭쳐가 깨짐.
						len = itemInfoPool.Count;
						// The originals are removed only after every copy was created, items first
						// and then categories.
						echecks = new OZErrorCode[len];
						emsgs = new string[len];
						bool[] tmpChecks = OZRepository.Repository2.DeleteItems(
							session,
							orgItemIDs,
							new bool[len],
							string.Empty,
							echecks,
							emsgs,
							this.ClientIP);

						for(int i = 0, cnt = OZCollection.GetLength(tmpChecks); i < cnt; ++i) {
							if(!tmpChecks[i]) {
								throw new OZServiceException(echecks[i], emsgs[i]);
							}
						}

						// 카테고리를 지우자.
						len = categoryInfoPool.Count;
						echecks = new OZErrorCode[len];
						emsgs = new string[len];
						tmpChecks = OZRepository.Repository2.DeleteCategories(
							session,
							oldCategoryIDs,
							new bool[len],
							string.Empty,
							echecks,
							emsgs,
							this.ClientIP);

						for(int i = 0, cnt = OZCollection.GetLength(tmpChecks); i < cnt; ++i) {
							if(!tmpChecks[i]) {
								throw new OZServiceException(echecks[i], emsgs[i]);
							}
						}

						// 재생성된 ID 관리
						for(int i = 0, cnt = oldCategoryIDs.Length; i < cnt; ++i) {
							OZCategoryMan.UpdateCategoryID(oldCategoryIDs[i], newCategoryIDs[i]);
						}

						for(int i = 0, cnt = orgItemIDs.Length; i < cnt; ++i) {
							OZCategoryMan.UpdateItemID(orgItemIDs[i], newItemIDs[i]);
						}
					}
					break;
				
				case OZRepositoryMessage.UPDATE_CATEGORYNAME :
					{
						string categoryID = OZCategoryMan.GetCategoryID(m_categoryID);
						// The rename returns a category ID, which is recorded in place of the old
						// one.
						OZCategoryMan.UpdateCategoryID(
							categoryID,
							OZRepository.Repository2.Category.ModifyCategoryName(
								session,
								categoryID,
								m_categoryName,
								string.Empty,
								this.ClientIP));
					}
					break;
				
				case OZRepositoryMessage.GET_ITEMCOUNT_IN_CATEGORY :
					response.ItemCount = OZRepository.Repository2.Category.GetItemCount(session, OZCategoryMan.GetCategoryID(m_categoryID));
					break;
				
				case OZRepositoryMessage.GET_CATEGORYID :
					// Only registers the given path to get an integer ID; no repository call is
					// made.
					response.IntCategoryID = OZCategoryMan.RegisterCategoryID(m_categoryPath);
					break;
				
				case OZRepositoryMessage.CREATE_CATEGORY_WITH_PATH :
					response.IntCategoryID = OZCategoryMan.RegisterCategoryID(OZCategoryMan.CreateCategory(session, m_categoryPath, this.ClientIP));
					break;

				case OZRepositoryMessage.CREATE_FULL_CATEGORY :
					// Uses m_categoryName as the path argument, where the path-based code above
					// uses m_categoryPath.
					response.IntCategoryID = OZCategoryMan.RegisterCategoryID(OZCategoryMan.CreateCategory(session, m_categoryName, this.ClientIP));
					break;

				case OZRepositoryMessage.NR_ADD_CATEGORY_ADMIN :
				case OZRepositoryMessage.NR_REMOVE_CATEGORY_ADMIN :
					// These codes are decoded and encoded by the stream methods but rejected here.
					throw FetchException.UnknownServiceException;

				default :
					break;
			}

			return response;
		}

		internal override Type MessageCodeType {
			get {
				return typeof(OZRepositoryMessage);
			}
		}

		/// <summary>
		/// Reads the fields for the message code and appends a readable summary to m_svcParams; an
		/// unknown code throws. The read order must match WriteInternal.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in) {
			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.CREATE_CATEGORY :
					m_categoryName = @in.ReadString();
					m_upperCategoryID = @in.ReadInt();
					// The create codes also copy the parent ID into m_categoryID.
					m_categoryID = m_upperCategoryID;
					m_svcParams.AppendFormat("category name;{0},upper category id;{1}", m_categoryName, m_upperCategoryID);
				break;

				case OZRepositoryMessage.DELETE_CATEGORY :
					m_categoryID = @in.ReadInt();
					m_svcParams.AppendFormat("category id;{0}", m_categoryID);
				break;

				case OZRepositoryMessage.UPDATE_UPPER_CATEGORYID :
					m_categoryID = @in.ReadInt();
					m_upperCategoryID = @in.ReadInt();
					m_svcParams.AppendFormat("category id;{0},upper category id;{1}", m_categoryID, m_upperCategoryID);
				break;

				case OZRepositoryMessage.UPDATE_CATEGORYNAME :
					m_categoryID = @in.ReadInt();
					m_categoryName = @in.ReadString();
					m_svcParams.AppendFormat("category id;{0},category name;{1}", m_categoryID, m_categoryName);
				break;

				case OZRepositoryMessage.GET_ITEMCOUNT_IN_CATEGORY :
					m_categoryID = @in.ReadInt();
					m_svcParams.AppendFormat("category id;{0}", m_categoryID);
				break;
				
				case OZRepositoryMessage.GET_CATEGORYID :
					m_categoryPath = @in.ReadString();
					m_svcParams.AppendFormat("category path;{0}", m_categoryPath);
				break;
				
				case OZRepositoryMessage.CREATE_CATEGORY_WITH_PATH :
					m_categoryPath = @in.ReadString();
					m_svcParams.AppendFormat("category path;{0}", m_categoryPath);
				break;

				case OZRepositoryMessage.CREATE_FULL_CATEGORY :
					m_categoryName = @in.ReadString();
					m_upperCategoryID = @in.ReadInt();
					m_categoryID = m_upperCategoryID;
					m_svcParams.AppendFormat("category name;{0},upper category id;{1}", m_categoryName, m_upperCategoryID);
				break;

				case OZRepositoryMessage.NR_ADD_CATEGORY_ADMIN :
				case OZRepositoryMessage.NR_REMOVE_CATEGORY_ADMIN :
					m_categoryID = @in.ReadInt();
					m_userID = @in.ReadInt();
					m_svcParams.AppendFormat("category id;{0},user id;{1}", m_categoryID, m_userID);
					break;

				default :
					throw FetchException.UnknownServiceException;
			}
		}

		internal int ParentCategoryID {
			set { m_upperCategoryID = value; }
		}

		internal string CategoryPath {
			set { m_categoryPath = value; }
		}

		/// <summary>
		/// Mirrors ReadInternal case for case, so a change to one layout needs the same change in
		/// the other.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out) {
			switch((OZRepositoryMessage)this.MessageCode) {
				case OZRepositoryMessage.CREATE_CATEGORY :
					@out.WriteString(m_categoryName);
					@out.WriteInt(m_upperCategoryID);
				break;

				case OZRepositoryMessage.DELETE_CATEGORY :
					@out.WriteInt(m_categoryID);
				break;

				case OZRepositoryMessage.UPDATE_UPPER_CATEGORYID :
					@out.WriteInt(m_categoryID);
					@out.WriteInt(m_upperCategoryID);
				break;

				case OZRepositoryMessage.UPDATE_CATEGORYNAME :
					@out.WriteInt(m_categoryID);
					@out.WriteString(m_categoryName);
				break;

				case OZRepositoryMessage.GET_ITEMCOUNT_IN_CATEGORY :
					@out.WriteInt(m_categoryID);
				break;
				
				case OZRepositoryMessage.GET_CATEGORYID :
					@out.WriteString(m_categoryPath);
				break;
				
				case OZRepositoryMessage.CREATE_CATEGORY_WITH_PATH :
					@out.WriteString(m_categoryPath);
				break;

				case OZRepositoryMessage.CREATE_FULL_CATEGORY :
					@out.WriteString(m_categoryName);
					@out.WriteInt(m_upperCategoryID);
				break;

				case OZRepositoryMessage.NR_ADD_CATEGORY_ADMIN:
				case OZRepositoryMessage.NR_REMOVE_CATEGORY_ADMIN:
					@out.WriteInt(m_categoryID);
					@out.WriteInt(m_userID);
				break;

				default :
					throw FetchException.UnknownServiceException;
			}
		}
	}
}
