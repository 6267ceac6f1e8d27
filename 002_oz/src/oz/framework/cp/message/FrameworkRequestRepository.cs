/*
 * Handles administrator-only repository messages. FetchMessage first checks that the session's
 * user is an administrator. It then, by message code, copies the adapter manager's properties out,
 * replaces and saves them, reloads the repository, or has the manager encrypt or decrypt item
 * files by item IDs or by category. The encrypt and decrypt results come back in the response's
 * Configuration. ReadInternal and WriteInternal visit every field in the same order whatever the
 * code.
 */
using System;
using oz.util;
using oz.framework.cp.io;
using oz.framework.cp.message.repositoryex;
using OZCPResponse = OZMessage;
using OZExceptions = OZServiceExceptions;
using OZServerContext = zWjZ;

namespace oz.framework.cp.message
{
	/// <summary>
	/// Repository administration (OZFrameworkConst codes, administrators only): read and write the
	/// repository settings, reload the repository, and encrypt or decrypt item files in place.
	/// Every field travels whatever the code. User-defined resource sync is not available here.
	/// </summary>
	[DenyObfuscation()]
	public class FrameworkRequestRepository : OZCPRequest
	{
		/// <summary>
		/// Null means no settings were sent; the stream marks this with a false flag.
		/// </summary>
		private OZAttributeList _attributes;
		private string _resourcesSyncAlias;
		private string[] _resourcesSyncItemIDs;
		private string _resourcesSyncComments;
		private string[] _itemIDs;
		private string _categoryID;
		private bool _isRecursive;

		internal override Type MessageCodeType
		{
			get { return typeof(OZFrameworkConst); }
		}

		/// <summary>
		/// Write-only setters fill the request on the sending side.
		/// </summary>
		internal OZAttributeList Attributes { set { _attributes = value; } }
		internal string ResourcesSyncAlias { set { _resourcesSyncAlias = value; } }
		internal string[] ResourcesSyncItemIDs { set { _resourcesSyncItemIDs = value; } }
		internal string ResourcesSyncComments { set { _resourcesSyncComments = value; } }
		internal string[] ItemIDS { set { _itemIDs = value; } }
		internal string CategoryID { set { _categoryID = value; } }
		internal bool IsRecursive { set { _isRecursive = value; } }

		internal override OZCPResponse FetchMessage(OZDataStream @out, System.Web.HttpContext current, object session)
		{
			// The check runs for every code, reads included, before any response is built.
			if (!OZServerContext.Repository2.User.IsAdministrator(session, OZServerContext.Repository2.Repository.GetUserName(session)))
			{
				throw OZExceptions.NotPermissionException;
			}

			FrameworkResponseRepository res = new FrameworkResponseRepository();
			res.MessageCode = MessageCode;
			this.Environment.CopyTo(res.Environment);
			zKfZ manager = OZServerContext.AdapterManager;
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_REPOSITORY_CONFIG:
					res.Configuration = new OZAttributeList();
					OZDictionary.Copy(manager.Properties, res.Configuration);
					break;
				case OZFrameworkConst.SET_REPOSITORY_CONFIG:
					// Saved only; RELOAD_REPOSITORY puts the new settings to work.
					manager.Properties.Clear();
					if (_attributes != null) OZDictionary.Copy(_attributes, manager.Properties);
					manager.Save();
					break;
				case OZFrameworkConst.RELOAD_REPOSITORY:
					OZServerContext.ReloadRepository(session);
					break;
				case OZFrameworkConst.ENCRYPT_FIlE_ITEM:
					res.Configuration = manager.EncryptFile(session, _itemIDs);
					break;
				case OZFrameworkConst.ENCRYPT_FIlE_CATEGORY:
					// With IsRecursive the category's subcategories are passed on as well; the
					// manager's result goes back as Configuration.
					res.Configuration = manager.EncryptFile(session, _categoryID, _isRecursive);
					break;
				case OZFrameworkConst.DECRYPT_FILE_ITEM:
					res.Configuration = manager.DecryptFile(session, _itemIDs);
					break;
				case OZFrameworkConst.DECRYPT_FILE_CATEGORY:
					res.Configuration = manager.DecryptFile(session, _categoryID, _isRecursive);
					break;
				case OZFrameworkConst.SET_RESOURCES_SYNC:
					throw OZExceptions.NotImplementedException;
				default:
					throw OZExceptions.UnknownServiceException;
			}
			return res;
		}

		internal override void ReadInternal(OZDataStream @in)
		{
			// A flag says whether an attribute list follows.
			if (@in.ReadBoolean())
			{
				_attributes = new OZAttributeList();
				_attributes.Read(@in);
			}
			_resourcesSyncAlias = InfoSerializer.ReadString(@in);
			_resourcesSyncItemIDs = InfoSerializer.ReadStrings(@in);
			_resourcesSyncComments = InfoSerializer.ReadString(@in);
			_itemIDs = InfoSerializer.ReadStrings(@in);
			_categoryID = InfoSerializer.ReadString(@in);
			_isRecursive = @in.ReadBoolean();
			// The item IDs are joined with "|", so IDs a and b are logged as "a|b".
			m_svcParams.AppendFormat("category id;{0},item ids;{1}", _categoryID, _itemIDs == null ? null : String.Join("|", _itemIDs));
		}

		internal override void WriteInternal(OZDataStream @out)
		{
			// The flag is written first so ReadInternal knows whether to read the list.
			@out.WriteBoolean(_attributes != null);
			if (_attributes != null) _attributes.Write(@out);
			InfoSerializer.WriteString(@out, _resourcesSyncAlias);
			InfoSerializer.Write(@out, _resourcesSyncItemIDs);
			InfoSerializer.WriteString(@out, _resourcesSyncComments);
			InfoSerializer.Write(@out, _itemIDs);
			InfoSerializer.WriteString(@out, _categoryID);
			@out.WriteBoolean(_isRecursive);
		}
	}
}
