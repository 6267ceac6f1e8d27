/*
 * Exposes a document repository to JScript and VBScript callers through COM. A login builds a
 * repository object and stores it in _repository, and most other public calls forward to that
 * object. Most calls clear the error state and catch any exception, then return false or an empty
 * string; the code and text stay in m_errorCode and m_errorMessage for GetLastErrorCode and
 * GetLastDetailErrorMessage. Batch download, upload, check-out and undo calls accept script arrays
 * or single values and turn them into parallel .NET arrays. Those calls also write per-item codes
 * into an optional caller array, so a login must come before any other call.
 */
using zskZ = IOUtil;
using zchZ = OZServer.JScript.ClientQuery;
using zRgZ = oz.framework.cp.OZCPException;
using zTfZ = global::OwnerType;
using zUfZ = global::TargetType;
namespace oz.script.js.builtin.repository
{
	using ArrayObject = Microsoft.JScript.ArrayObject;
	using OZBinary = oz.script.js.builtin.common.OZBinary;
	using ScriptObject = Microsoft.JScript.ScriptObject;
	using OZLog = oz.framework.log.OZLog;
	using OZLogManager = oz.framework.log.OZLogManager;
	using OZCPException = oz.framework.cp.OZCPException;
	using OZString = oz.util.OZString;
	using OZErrorCode = oz.framework.errorcode.OZErrorCode;
	using IGroupInfo = oz.framework.repositoryex.info.IGroupInfo;
	using IUserInfo = oz.framework.repositoryex.info.IUserInfo;
	using ISearchResult = oz.framework.repositoryex.info.ISearchResult;
	using IHistoryInfo = oz.framework.repositoryex.info.IHistoryInfo;
	using IItemInfo = oz.framework.repositoryex.info.IItemInfo;
	using Authority = oz.framework.repository.Authority;
	using PathFinder = oz.server.PathFinder;
	using ICategoryInfo = oz.framework.repositoryex.info.ICategoryInfo;
	using OZSystem = oz.util.OZSystem;
	using SearchOptions = oz.framework.repositoryex.SearchOptions;
	using Marshal = System.Runtime.InteropServices.Marshal;
	using Optional = System.Runtime.InteropServices.OptionalAttribute;
	using File = System.IO.File;
	using Stream = System.IO.Stream;
	using OZFile = oz.util.OZFile;
	using BindingFlags = System.Reflection.BindingFlags;
	using FileAttributes = System.IO.FileAttributes;
	using XmlTextReader = System.Xml.XmlTextReader;
	using XmlNodeType = System.Xml.XmlNodeType;
	using DictionaryEntry = System.Collections.DictionaryEntry;
	using zOgZ = global::OZRepositoryInterface;
	using zQgZ = global::RepositoryExAdapter;
	using zPgZ = oz.script.js.builtin.OZSEEpServer;
	
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class OZRepositoryAPI : IBuiltinObject
	{
		private static readonly OZLog log = OZLogManager.GetLogger("Script");
		
		/// <summary>
		/// Null until one of the login methods runs. Each login assigns a new instance before
		/// calling Login() on it, so a failed login still leaves that instance in place.
		/// </summary>
		private zOgZ _repository;
		
		/// <summary>
		/// Holds 0 after a call that recorded no failure. Release reads it, and GetLastErrorCode
		/// returns it.
		/// </summary>
		private int m_errorCode;
		
		private string m_errorMessage;
		
		/// <summary>
		/// Cache of message text keyed by integer code. It is built on the first
		/// GetErrorMessageByCode call and never rebuilt.
		/// </summary>
		private System.Collections.IDictionary m_errMsgs;
		
		internal OZRepositoryAPI()		{		}
		
		/// <summary>
		/// Disposes the repository and passes true when the last recorded call ended with a nonzero
		/// error code. Nothing happens if no login ever assigned _repository.
		/// </summary>
		public void Release()
		{
			if (null != _repository)
			{
				_repository.Dispose(0 != m_errorCode);
			}
		}
		
		/* ---------- LOGIN METHODS ---------- */
		public bool LoginToServer(string ip, object port, string user, object password, [Optional]object useUSL )
		{
			clearError();
			try
			{
				bool result = true;
				// An address beginning with "http" in any letter case goes to the URL-based
				// overload with the remaining arguments shifted. Any other address casts port to
				// int and password to string, and useUSL counts as false when it is absent.
				if (ip.ToLower().StartsWith("http"))
				{
					result = LoginToServer(ip, (string)port, user, !zchZ.IsNull(password) && (bool)password);
				}
				else
				{
					_repository = new zQgZ(ip, (int)port, user, (string)password, !zchZ.IsNull(useUSL) && (bool)useUSL);
					_repository.Login();
				}
				
				return result;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		/// <summary>
		/// Clears and sets the error state itself, so the public overload above only passes its
		/// boolean result through.
		/// </summary>
		private bool LoginToServer(string url, string user, string password, bool useUSL)
		{
			clearError();
			try
			{
				_repository = new zQgZ(url, user, password, useUSL);
				_repository.Login();
				
				return true;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool Login(string user, string password)
		{
			clearError();
			try
			{
				_repository = new zPgZ(user, password);
				_repository.Login();
				return true;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool Logout()
		{
			clearError();
			try
			{
				// If no login ever ran, _repository is null. The resulting exception is caught and
				// recorded under the generic -1905 code.
				_repository.Logout();
				return true;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}		
		
		/* ---------- JScript/VBScript Utilities */
		private int getLength(object obj)
		{
			if (null == obj) return 0;
			if (obj is System.Array) return ((System.Array)obj).Length;
			if (obj is ArrayObject) return System.Convert.ToInt32(((ArrayObject)obj).length);
			if (obj is ScriptObject) return ((ScriptObject)obj).GetFields(BindingFlags.Instance).Length;
			if (Marshal.IsComObject(obj)) return (int)obj.GetType().InvokeMember("length", BindingFlags.GetProperty, null, obj, new object[0]);
			return -1;
		}
		
		/// <summary>
		/// Splits a script array into two parallel arrays of equal length. Strings go into
		/// filePaths and OZBinary objects go into binaries, leaving null at that index in the other
		/// array. An element of any other type leaves both slots null, and a null variant makes
		/// both outputs null.
		/// </summary>
		private void extract(object variant, out string[] filePaths, out OZBinary[] binaries)
		{
			if (zchZ.IsNull(variant)) 
			{
				filePaths = null;
				binaries = null;
				return;
			}
			
			int length = getLength(variant);
			filePaths = new string[length];
			binaries = new OZBinary[length];
			
			object temp;
			for (int index = 0; index < length; index ++)
			{
				temp = zchZ.Get(variant, index);
				binaries	[index] = temp as OZBinary;
				filePaths	[index] = temp as string;
			}
		}
		
		/// <summary>
		/// Checks that all arguments have the length of the first. An empty argument list or a
		/// first argument of length 0 returns false without touching the error state. A mismatch,
		/// for example three item IDs against two locations, records JS_ILLEGAL_PARAMETER.
		/// </summary>
		private bool checkLength(params object[] objects)
		{
			int count = null == objects ? 0 : objects.Length;
			if (0 == count) return false;
			
			int length = getLength	(objects[0]);
			if (0 == length) return false;
			
			for (int index = 1; index < count; index ++)
			{
				if (getLength(objects[index]) != length)
				{
					setLastError(OZErrorCode.JS_ILLEGAL_PARAMETER); return false;
				}
			}
			
			return true;
		}
		
		private void clearError()
		{
			m_errorCode = 0;
			m_errorMessage = string.Empty;
		}
		
		/// <summary>
		/// An OZCPException keeps its own error code. Any other exception is recorded under the
		/// fixed code -1905, with its message kept either way.
		/// </summary>
		private void setLastError(System.Exception e)
		{
			m_errorCode = (e is OZCPException)
				? (int)((OZCPException) e).ErrorCode 
				: -1905;
			m_errorMessage = e.Message;
			
			log.Error("Error accessing repository. ", e);
		}
		
		private void setLastError()
		{
			setLastError(0);
		}
		
		/// <summary>
		/// Reads the repository's own code and message for one batch position. Download uses this
		/// when the repository returns no stream for that item.
		/// </summary>
		private void setLastError(int index)
		{
			m_errorCode    = (int)_repository.GetLastErrorCode   (index); 
			m_errorMessage = _repository.GetLastErrorMessage(index);
			log.Error("Error accessing repository. " + m_errorMessage);
		}
		
		private void setLastError(OZErrorCode code)
		{
			m_errorCode    = (int)code;
			m_errorMessage = OZString.GetDescription(code);
			
			log.Error("Error accessing repository. " + m_errorMessage);
		}
		
		public string GetLastDetailErrorMessage()
		{
			return m_errorMessage;
		}
		
		public int GetLastErrorCode()
		{
			return m_errorCode;
		}
		
		/// <summary>
		/// Codes found in the error XML file take precedence. Codes not found there fall back to
		/// the description of the matching OZErrorCode value.
		/// </summary>
		public string GetErrorMessageByCode(int errorCode)
		{
			if (null == m_errMsgs) constructErrorMessages();
			return (m_errMsgs.Contains(errorCode)) 
				? m_errMsgs[errorCode] as string
				: OZString.GetDescription((OZErrorCode)errorCode);
		}
		
		private void constructErrorMessages()
		{
			// The table is assigned before reading starts. If the file cannot be read, the table
			// stays empty or partly filled, and later lookups use the fallback rather than
			// retrying the load.
			m_errMsgs = new System.Collections.Hashtable();
			
			XmlTextReader temp = null;
			try
			{
				temp = new XmlTextReader(PathFinder.ErrorXmlFileName);
				// With no resolver, the reader does not fetch external DTDs or entities named in
				// the file.
				temp.XmlResolver = null;
				while (temp.Read())
				{
					// Only non-empty TYPE elements count. A missing or non-numeric code attribute
					// becomes 0, and a repeated code keeps the text that appears later in the
					// file.
					if (XmlNodeType.Element == temp.NodeType && "TYPE" == temp.Name && !temp.IsEmptyElement)
					{
						int code = OZString.ParseInt(temp.GetAttribute("code"), 0);
						string message = temp.ReadString();
						
						m_errMsgs[code] = message;
					}
				}
			}
			catch (System.Exception e)
			{
				log.Error(e.Message);
			}
			finally { zskZ.Finalize(temp); }
		}
		
		/// <summary>
		/// Has no try block, so any repository exception reaches the script host directly and is
		/// not recorded in the error fields.
		/// </summary>
		public string GetAccessibleTopNodePath()
		{
			return _repository.GetAccessibleCategory();
		}		
		
		/// <summary>
		/// Names and IDs are written at the same index i, so both caller arrays stay aligned with
		/// the repository's category order.
		/// </summary>
		public bool GetCategoryListInCategory(string categoryID, ref object childCategoryNames, ref object childCategoryFullPaths)
		{
			clearError();
			try
			{
				ICategoryInfo[] categories = _repository.GetCategoryInfos(categoryID);
				for (int i = 0, count = categories.Length; i < count; i ++)
				{
					zchZ.Set(childCategoryNames	, i, categories[i].Name);
					zchZ.Set(childCategoryFullPaths, i, categories[i].ID  );
				}
				
				return true;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool GetItemListInCategory(string categoryID, object childItemNames)
		{
			clearError();
			try
			{
				IItemInfo[] items = _repository.GetItemInfos(categoryID);
				for (int i = 0, count = items.Length; i < count; i ++)
				{
					zchZ.Set(childItemNames, i, items[i].Name);
				}
				
				return true;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}		

		public bool IsFileExist(string fullPath)
		{
			clearError();
			try
			{
				return _repository.HasItem(fullPath);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}		

		public bool DownloadFile(object itemIDs, object downloadLocations, [Optional]object errorCodes, [Optional]object readOnly)
		{
			// A script array of IDs takes the batch path. In that path, downloadLocations must
			// have the same length and may mix file paths and OZBinary targets element by element.
			if ( zchZ.IsVariantArray(itemIDs) ) /* multiple items */
			{
				string[]  filePaths;
				OZBinary[] binaries;
				if (!checkLength(itemIDs, downloadLocations)) return false;
				extract(downloadLocations, out filePaths, out binaries);
				
				return download(
					zchZ.UnwrapStringArray(itemIDs), 
					  filePaths
					, binaries
					, errorCodes
					, zchZ.IsNull(readOnly) 
						? new bool[getLength(itemIDs)] 
						: zchZ.UnwrapBoolArray(readOnly));
			}
			else
			{
				// For a single ID, the type of the location argument picks the target. With a file
				// path, the third argument is read as the read-only flag rather than as an error
				// array.
				if (itemIDs is string)
				{
					if (downloadLocations is OZBinary)
					{
						return download(
							new string[]	{(string)itemIDs},
							null,
							new OZBinary[]	{(OZBinary)downloadLocations},
							null,
							null);
					}
					else if (downloadLocations is string)
					{
						return download(
							new string[]	{(string)itemIDs},
							new string[]	{(string)downloadLocations},
							null,
							null,
							new bool[]	{
								!zchZ.IsNull(errorCodes) && (bool)errorCodes
							});
					}
				}
			}
			// Reached when the IDs are neither a script array nor a string, or when a single
			// location is neither a string nor an OZBinary.
			throw new System.Runtime.InteropServices.COMException("Method execution omitted due to inappropriate parameters. ");
		}
		
		/// <summary>
		/// Fetches one specific version. Failures while writing are only logged and return false,
		/// without being recorded in the error fields. An exception from the Download call itself
		/// happens outside the try block and reaches the script host directly.
		/// </summary>
		public bool DownloadFileByVersion(string itemID, int version, object downloadLocation)
		{
			using (Stream temp = _repository.Download(itemID, version))
			{
				try
				{
					if (downloadLocation is string)
					{
						using (Stream output = OZFile.CreateFile((string)downloadLocation))
						{
							zskZ.Transfer(temp, output);
						}
						return true;
					}
					else if (downloadLocation is OZBinary)
					{
						((OZBinary)downloadLocation).Construct(temp);
						return true;
					}
					else
					{
						log.Error("Invalid parameter type; Third parameter should be one of string and OZBinary. ");
						return false;
					}
				}
				catch (System.Exception e)
				{
					log.Error("Error writing item data. ", e); return false;
				}
			}
		}
		
		/// <summary>
		/// Fetches all streams in one repository call, then writes them out one by one. The error
		/// state is cleared at each index, so after the loop it reflects only the last item. Any
		/// failure at any index makes the overall result false.
		/// </summary>
		private bool download(string[] itemIDs, string[] downloadLocations, OZBinary[] binaries, object errorCodes, bool[] readOnly)
		{
			bool result = true;
			
			Stream[] _itemDatas = _repository.Download(itemIDs);
			for (int index = 0, count = itemIDs.Length; index < count; index ++)
			{
				clearError();
				// A null stream or Stream.Null marks an item the repository failed to deliver. Its
				// reason is then read from the repository by index.
				if (null != _itemDatas[index] && Stream.Null != _itemDatas[index])
				{
					try
					{
						using (Stream temp = _itemDatas[index])
						{
							if (null != downloadLocations && null != downloadLocations[index])
							{
								using (Stream output = OZFile.CreateFile(downloadLocations[index]))
								{
									zskZ.Transfer(temp, output);
								}
								
								// The read-only bit is set or cleared after writing. For example,
								// readOnly = {false, true} leaves the first file writable and
								// marks the second read-only.
								FileAttributes attributes = File.GetAttributes(downloadLocations[index]);
								File.SetAttributes(downloadLocations[index], (readOnly != null && readOnly[index]) // download as read-only
									? attributes |  FileAttributes.ReadOnly
									: attributes & ~FileAttributes.ReadOnly);
							}
							else if (null != binaries && null != binaries[index])
							{
								binaries[index].Construct(_itemDatas[index]);
							}
						}
					}
					catch (System.Exception e)
					{
						setLastError(e); result = false;
					}
				}
				else
				{
					setLastError(index); result = false;
				}
				
				// Each item's code is written to the caller array right after that item is
				// handled, so a 0 at index i means item i succeeded.
				if (zchZ.IsNotNull(errorCodes)) 
				{
					zchZ.Set(errorCodes, index, GetLastErrorCode());
				}
			}
			
			return result;
		}
		
		public bool UploadFile(object itemDatas, object itemIDs, [Optional]object errorCodes, [Optional]object keepCheckout, [Optional]object comment)
		{
			if (zchZ.IsVariantArray(itemIDs)) /* multiple items */
			{
				string[] filePaths;
				OZBinary[] binaries;
				// keepCheckout is included in the length check only when the caller supplied it.
				if (!(zchZ.IsNull(keepCheckout) ? checkLength(itemDatas, itemIDs) : checkLength(itemDatas, itemIDs, keepCheckout))) return false;
				
				extract(itemDatas, out filePaths, out binaries);
				return upload(
					filePaths,
					binaries,
					zchZ.UnwrapStringArray(itemIDs),
					errorCodes,
					zchZ.IsNull(keepCheckout) 
						? new bool[getLength(itemDatas)] 
						: zchZ.UnwrapBoolArray(keepCheckout),
					zchZ.IsNull(comment) 
						? null 
						: (string)comment);
			}
			else
			{
				if (itemIDs is string)
				{
					// For a single ID, an OZBinary is uploaded from its stream and a string is
					// opened as a file. keepCheckout and comment still apply in this case.
					if (itemDatas is OZBinary)
					{
						return upload(
							null,
							new OZBinary[]	{(OZBinary)itemDatas},
							new string[]	{(string)itemIDs},
							null,
							new bool[]	{
								!zchZ.IsNull(keepCheckout) && (bool)keepCheckout
							},
							zchZ.IsNull(comment) 
								? null 
								: (string)comment);
					}
					else if (itemDatas is string)
					{
						return upload(
							new string[]	{(string)itemDatas},
							null,
							new string[]	{(string)itemIDs},
							null,
							new bool[]	{
								!zchZ.IsNull(keepCheckout) && (bool)keepCheckout
							},
							zchZ.IsNull(comment) 
								? null 
								: (string)comment);
					}
				}
			}
			throw new System.Runtime.InteropServices.COMException("Method execution omitted due to inappropriate parameters. ");
		}		
		
		/// <summary>
		/// Runs in two phases. First it opens a stream for every item, then sends all streams in
		/// one repository call. If any stream fails to open, nothing is uploaded. Streams opened
		/// before the failure are still released, because the early return sits inside the try
		/// whose finally finalizes them.
		/// </summary>
		private bool upload(string[] filePaths, OZBinary[] binaries, string[] itemIDs, object errorCodes, bool[] keepCheckout, string comment)
		{
			bool result = true;
			int count = itemIDs.Length;
			Stream[] streams = new Stream[count];
			
			for (int i = 0; i < count; i ++)
			{
				try
				{
					if (null != filePaths && null != filePaths[i])
					{
						streams[i] = OZFile.OpenFile(filePaths[i]);
					}
					else if (null != binaries && null != binaries[i])
					{
						streams[i] = binaries[i].Stream;
					}
				}
				catch (System.Exception e)
				{
					setLastError(e); result = false;
				}
			}
			
			try
			{
				if (!result) return false;
				
				bool[] uploaded = _repository.Upload(streams, itemIDs, keepCheckout, comment);
				for (int i = 0; i < count; i ++)
				{
					// Without a caller array, each item's repository code and message overwrite
					// the error fields in turn. The state left behind therefore belongs to the
					// last item.
					if (zchZ.IsNotNull(errorCodes))
					{
						zchZ.Set(errorCodes, i, _repository.GetLastErrorCode(i));
					}
					else
					{
						setLastError(
							new zRgZ
							(	 _repository.GetLastErrorCode(i)
								,_repository.GetLastErrorMessage(i)));
					}
					
					if (!uploaded[i]) result = false;
				}
			}
			finally
			{
				foreach (Stream stream in streams) zskZ.Finalize(stream);
			}
			return result;
		}		
		
		/// <summary>
		/// Shifts loosely typed optional arguments into place before delegating. A string in the
		/// third slot becomes the comment and a bool becomes keepCheckout. A string in the fourth
		/// slot also becomes the comment. For example, CheckIn(data, id, "fixed") uploads with
		/// comment "fixed" and no error array.
		/// </summary>
		public bool CheckIn(object itemDatas, object itemIDs, [Optional]object errorCodes, [Optional]object keepCheckout, [Optional]object comment)
		{
			if (errorCodes is string)
			{
				comment	= errorCodes;
				errorCodes	= null;
			}
			else if (errorCodes is bool)
			{
				keepCheckout	= errorCodes;
				errorCodes	= null;
			}
			if (keepCheckout is string)
			{
				comment	= keepCheckout;
				keepCheckout	= null;
			}
			return UploadFile(itemDatas, itemIDs, errorCodes, keepCheckout, comment);
		}
		
		
		public bool CheckOut(
			object itemIDs, object itemDatas, [Optional]object errorCodes, 
			[Optional]object download, [Optional]object checkOutCmts)
		{
			if ( zchZ.IsVariantArray(itemIDs) )
			{
				if (!checkLength(itemIDs, itemDatas)) return false;
				
				string[] filePaths;
				OZBinary[] binaries;
				extract(itemDatas, out filePaths, out binaries);
				
				string[] comments = null;
				bool[] downloads = null;
				// With neither flags nor comments given, every item is downloaded and receives an
				// empty comment.
				if (zchZ.IsNull(checkOutCmts))
				{
					if (zchZ.IsNull(download))
					{
						downloads = new bool[getLength(itemIDs)];
						for (int i = 0; i < downloads.Length; i ++) downloads[i] = true;
						comments = new string[getLength(itemIDs)];
						for (int i = 0; i < comments.Length; i ++) comments[i] = string.Empty;
					}
					else
					{
						try
						{
							// If the fourth argument is not a bool array, unwrapping throws. The
							// argument is then treated as a comment array, and every item is
							// downloaded.
							downloads = zchZ.UnwrapBoolArray(download);
						}
						catch (System.Exception)
						{
							downloads = new bool[getLength(itemIDs)];
							for (int i = 0; i < downloads.Length; i ++)
							{
								downloads[i] = true;
							}
							comments = zchZ.UnwrapStringArray(download);
						}
						
						if (comments == null)
						{
							comments = new string[getLength(itemIDs)];
							for (int i = 0; i < comments.Length; i ++)
							{
								comments[i] = string.Empty;
							}
						}
					}
				}
				else
				{
					if (zchZ.IsNull(download))
					{
						downloads = new bool[getLength(itemIDs)];
						for (int i = 0; i < downloads.Length; i ++)
						{
							downloads[i] = true;
						}
					}
					else
					{
						downloads = zchZ.UnwrapBoolArray(download);
					}
					
					if (zchZ.IsNull(checkOutCmts))
					{
						comments = new string[getLength(itemIDs)];
						for (int i = 0; i < comments.Length; i ++)
						{
							comments[i] = string.Empty;
						}
					}
					else
					{
						comments = zchZ.UnwrapStringArray(checkOutCmts);
					}
				}
				
				return checkOut(filePaths,
					binaries,
					zchZ.UnwrapStringArray(itemIDs),
					downloads,
					errorCodes,
					comments); 
			}
			else
			{
				if (itemIDs is string)
				{
					string[] comments;
					bool[] downloads;
					
					// For a single ID, a string in the third slot is the comment with download on.
					// A bool there is the download flag, and the fourth argument becomes the
					// comment. When the third slot is absent, the defaults are download on with an
					// empty comment.
					if (errorCodes is string)
					{
						comments = new string[] { zchZ.IsNull(errorCodes) ? string.Empty : (string)errorCodes };
						downloads = new bool[] { true };
					}
					else if (errorCodes is bool)
					{
						comments = new string[] { zchZ.IsNull(download) ? string.Empty : (string)download };
						downloads = new bool[] { zchZ.IsNull(errorCodes) ? true : (bool)errorCodes };
					}
					else if (zchZ.IsNull(errorCodes))
					{
						comments = new string[] { string.Empty };
						downloads = new bool[] { true };
					}
					else
					{
						comments = null;
						downloads = null;
					}
					
					if (itemDatas is OZBinary)
					{
						return checkOut(
							null,
							new OZBinary[] { (OZBinary)itemDatas },
							new string[] { (string)itemIDs },
							downloads,
							null,
							comments); 
					}
					else if (itemDatas is string)
					{
						return checkOut(
							new string[] { (string)itemDatas },
							null,
							new string[] { (string)itemIDs },
							downloads,
							null,
							comments); 
					}
				}
			}
			throw new System.Runtime.InteropServices.COMException("Method execution omitted due to inappropriate parameters. ");
		}
		
		/// <summary>
		/// Builds one name per item from the target file path or the OZBinary's Name and turns
		/// missing comments into empty strings. It then checks out all items in one repository call
		/// and delivers the returned streams through transferItems.
		/// </summary>
		private bool checkOut(string[] filePaths, OZBinary[] binaries, string[] itemIDs, bool[] download, object errorCodes, string[] checkOutCmts)
		{
			int count = itemIDs.Length;
			string[] names = new string[count];
			string[] comments = new string[count];
			
			for (int i = 0; i < count; i ++)
			{
				if (null != checkOutCmts && null != checkOutCmts[i])
				{
					comments[i] = checkOutCmts[i];
				}
				else
				{
					comments[i] = "";
				}
				
				if (null != filePaths && null != filePaths[i])
				{
					names[i] = filePaths[i];
				}
				else if (null != binaries && null != binaries[i])
				{
					names[i] = binaries[i].Name;
				}
			}
			
			Stream[] items = _repository.CheckOut(itemIDs, names, download, comments);
			try
			{
				return transferItems(items, filePaths, binaries, download, errorCodes);
			}
			finally
			{
				// Returned streams are finalized even if transferItems throws, because the finally
				// block runs either way.
				foreach (Stream item in items) zskZ.Finalize(item);
			}
		}		
		
		/// <summary>
		/// Shared by check-out and undo. An item whose download flag is false fails only if the
		/// repository reports a nonzero code for it. An item whose download flag is true fails when
		/// its stream is null or Stream.Null, or when writing throws.
		/// </summary>
		private bool transferItems(Stream[] items, string[] filePaths, OZBinary[] binaries, bool[] download, object errorCodes)
		{
			int count = items.Length;
			bool result = true;
			
			for (int i = 0; i < count; i ++)
			{
				try
				{
					if (!download[i])
					{
						if ((int)_repository.GetLastErrorCode(i) != 0) result = false;
						continue;
					}
					else if (null == items[i] || Stream.Null == items[i])
					{
						result = false; continue;
					}
					
					if (null != filePaths && null != filePaths[i])
					{
						using (Stream temp = OZFile.CreateFile(filePaths[i]))
						{
							zskZ.Transfer(items[i], temp);
						}
					}
					else if (null != binaries && null != binaries[i])
					{
						binaries[i].Construct(items[i]);
					}
				}
				catch (System.Exception e)
				{
					setLastError(e); result = false;
				}
				finally
				{
					// Runs for every item, skipped ones included. Without a caller array, this
					// overwrites any exception just recorded in the catch block with the
					// repository's code for that index.
					if (zchZ.IsNotNull(errorCodes))
					{
						zchZ.Set(errorCodes, i, _repository.GetLastErrorCode(i));
					}
					else
					{
						setLastError(
							new zRgZ
							(	  _repository.GetLastErrorCode(i)
								, _repository.GetLastErrorMessage(i)));
					}
				}
			}
			return result;
		}		
		
		/// <summary>
		/// In the batch path the download flags default to all false, and no length check is made.
		/// For a single ID, the third argument is the target, and the second argument is the
		/// download flag, false when absent.
		/// </summary>
		public bool UndoCheckOut(
			object itemIDs, [Optional]object errorCodes, 
			[Optional]object download, [Optional]object itemDatas)
		{
			if (zchZ.IsVariantArray(itemIDs))
			{
				string[] filePaths;
				OZBinary[] binaries;
				extract(itemDatas, out filePaths, out binaries);
				
				return undoCheckOut(
					filePaths,
					binaries,
					zchZ.UnwrapStringArray(itemIDs),
					zchZ.IsNull(download) 
						? new bool[getLength(itemIDs)] 
						: zchZ.UnwrapBoolArray(download),
					errorCodes);
			}
			else
			{
				if (itemIDs is string)
				{
					if (download is OZBinary)
					{
						return undoCheckOut(
							null, 
							new OZBinary[] { (OZBinary)download },
							new string[] { (string)itemIDs },
							new bool[] { zchZ.IsNull(errorCodes) ? false : (bool)errorCodes },
							null);
					}
					else if (download is string)
					{
						return undoCheckOut(
							new string[] { (string)download },
							null,
							new string[] { (string)itemIDs },
							new bool[] { zchZ.IsNull(errorCodes) ? false : (bool)errorCodes },
							null);
					}
					else
					{
						// A single ID with no usable target is undone without downloading
						// anything.
						return undoCheckOut(
							null, 
							null,
							new string[] { (string)itemIDs },
							new bool[] { false },
							null);
					}
				}
			}
			throw new System.Runtime.InteropServices.COMException("Method execution omitted due to inappropriate parameters. ");
		}
		
		private bool undoCheckOut(string[] filePaths, OZBinary[] binaries, string[] itemIDs, bool[] download, object errorCodes)
		{
			Stream[] items = _repository.UndoCheckOut(itemIDs, download);
			try
			{
				return transferItems(items, filePaths, binaries, download, errorCodes);
			}
			finally
			{
				foreach (Stream item in items) zskZ.Finalize(item);
			}
		}		
		
		/// <summary>
		/// Returns an empty string on failure, with the reason left in the error fields.
		/// </summary>
		public string GetCheckOutFolder(string itemID)
		{
			clearError();
			
			string result = string.Empty;
			try
			{
				result = _repository.GetCheckOutFolder(itemID);
			}
			catch (System.Exception e)
			{
				setLastError(e);
			}
			return result;
		}
		
		public string GetCheckOutUserName(string itemID)
		{
			clearError();
			
			string result = string.Empty;
			try
			{
				result = _repository.GetCheckOutUserName(itemID);
			}
			catch (System.Exception e)
			{
				setLastError(e);
			}
			return result;
		}
		
		public bool AddCategory(string categoryID, string newCategoryName, string comment)
		{
			clearError();
			try
			{
				// The repository call takes the new name first and the parent category second, the
				// reverse of this method's parameter order.
				return _repository.AddCategory(newCategoryName, categoryID, comment);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool DeleteCategory(string categoryID, string comment)
		{
			clearError();
			try
			{
				return _repository.DeleteCategory(categoryID, comment);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		/// <summary>
		/// Runs without a try block and without clearing the error state, so repository exceptions
		/// reach the script host directly. An empty or zero-length ID list returns false before any
		/// call. Per-item codes are copied only when the caller passes an array.
		/// </summary>
		public bool DeleteItems(object itemIDs, object errorCodes, string comment)
		{
			if (!checkLength(itemIDs)) return false;
			
			string[] ids = zchZ.UnwrapStringArray(itemIDs);
			bool result = _repository.DeleteItems(ids, comment);
			
			for (int i = 0; i < ids.Length; i ++)
			{
				if (zchZ.IsNotNull(errorCodes)) zchZ.Set(errorCodes, i, _repository.GetLastErrorCode(i));
			}
			return result;
		}
		
		/// <summary>
		/// Wraps the single ID in a one-element array. Per-item codes are discarded because no
		/// error array is passed.
		/// </summary>
		public bool DeleteItem(string itemID, string comment)
		{
			string[] itemIDs = new string[] { itemID };
			return DeleteItems(itemIDs, null, comment);
		}
		
		public bool RenameCategory(string categoryID, string newCategoryName, string comment)
		{
			clearError();
			try
			{
				return _repository.RenameCategory(categoryID, newCategoryName, comment);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool RenameItem(string itemID, string newItemName, string comment)
		{
			clearError();
			try
			{
				return _repository.RenameItem(itemID, newItemName, comment);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool GetHistoryItemList(
			string itemID, object historyItemPaths
			, object historyItemVersions, object historyItemDates
			, object historyItemCheckInUser, [Optional]object checkinComments)
		{
			clearError();
			
			bool result = false;
			// Comments are written only when the optional array was supplied. Check-in times are
			// converted with OZSystem.ToDateTime before they are written.
			bool hasComments = zchZ.IsNotNull(checkinComments);
			try
			{
				IHistoryInfo[] histories = _repository.GetHistoryInfos(itemID);
				for (int i = 0, count = histories.Length; i < count; i ++)
				{
					IHistoryInfo history = histories[i];
					zchZ.Set(historyItemPaths, i, history.ItemID	);
					zchZ.Set(historyItemVersions, i, history.Version);
					zchZ.Set(historyItemDates, i, OZSystem.ToDateTime(history.CheckInTime));
					zchZ.Set(historyItemCheckInUser, i, history.CheckInUser		);
					if (hasComments) zchZ.Set(checkinComments, i, history.CheckInComment);
				}
				result = true;
			}
			catch (System.Exception e)
			{
				setLastError(e);
			}
			// Stays false when any exception occurs, even if some rows were already written into
			// the caller arrays.
			return result;
		}
		
		public bool RollbackItem(string itemID, int version, string commen)
		{
			clearError();
			try
			{
				return _repository.RollBack(itemID, version, commen);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool ClearHistoryItem(string itemID, int version)
		{
			clearError();
			try
			{
				return _repository.ClearHistory(itemID, version);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public string GetGroupPathOfUser(string userName)
		{
			clearError();
			try
			{
				return _repository.GetGroupPath(userName);
			}
			catch (System.Exception e)
			{
				setLastError(e); return string.Empty;
			}
		}
		
		public bool GetGroupListInGroup(string groupID, object groupNames, object groupFullPaths)
		{
			clearError();
			try
			{
				IGroupInfo[] groups = _repository.GetChildGroupInfos(groupID);
				for (int i = 0, count = groups.Length; i < count; i ++)
				{
					IGroupInfo group = groups[i];
					zchZ.Set(groupNames, i, group.Name);
					zchZ.Set(groupFullPaths, i, group.ID  );
				}
				
				return true;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool GetGroupAdminListInGroup(string groupID, object groupAdminNames)
		{
			clearError();
			try
			{
				IGroupInfo group = _repository.GetGroupInfo(groupID);
				
				int index = 0;
				// Administrators are enumerated as dictionary entries, and only each key is
				// written. The index counts up from 0 in enumeration order.
				foreach (DictionaryEntry admin in group.Administrators)
				{
					zchZ.Set(groupAdminNames, index ++, admin.Key);
				}
				return true;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		/// <summary>
		/// Writes user name, password and description at the same index into three parallel caller
		/// arrays.
		/// </summary>
		public bool GetUserListInGroup(string groupID, object userNames, object passwords, object descriptions)
		{
			clearError();
			try
			{
				IUserInfo[] users = _repository.GetUserInfos(groupID);
				for (int i = 0, count = users.Length; i < count; i ++)
				{
					IUserInfo _user = users[i];
					zchZ.Set(userNames, i, _user.Name	  );
					zchZ.Set(passwords, i, _user.Password	  );
					zchZ.Set(descriptions, i, _user.Description);
				}
				
				return true;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool CreateGroup(string parentGroupPath, string newGroupName, [Optional]object description)
		{
			clearError();
			try
			{
				// A missing description is sent as an empty string.
				return _repository.CreateGroup(
					parentGroupPath, newGroupName, zchZ.IsNull(description) ? string.Empty : (string)description);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool DeleteGroup(string groupID)
		{
			clearError();
			try
			{
				return _repository.DeleteGroup(groupID);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool UpdateGroupName(string groupID, string newGroupName)
		{
			clearError();
			try
			{
				return _repository.UpdateGroupName(groupID, newGroupName);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}

		public bool CreateUser(string groupID, string userName, string password, [Optional]object description)
		{
			clearError();
			try
			{
				return _repository.CreateUser(
					groupID, userName, password, zchZ.IsNull(description) ? string.Empty : (string)description);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool UpdateUserName(string userName, string newUsername)
		{
			clearError();
			try
			{
				return _repository.UpdateUserName(userName, newUsername);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool CheckUserPassword(string userName, string password)
		{
			clearError();
			try
			{
				return _repository.CheckPassword(userName, password);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool UpdateUserPassword(string userName, string previousPassword, string newPassword)
		{
			clearError();
			try
			{
				return _repository.UpdatePassword(userName, previousPassword, newPassword);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool UpdateUserDescription(string userName, string newDescription)
		{
			clearError();
			try
			{
				return _repository.UpdateUserDescription(userName, newDescription);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool DeleteUser(string userName)
		{
			clearError();
			try
			{
				return _repository.DeleteUser(userName);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool AddGroupAdmin(string groupID, string userName)
		{
			clearError();
			try
			{
				return _repository.AddGroupAdmin(groupID, userName);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool RemoveGroupAdmin(string groupID, string userName)
		{
			clearError();
			try
			{
				return _repository.RemoveGroupAdmin(groupID, userName);
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool GetGroupListAuthToItem(
			string itemID, string permission, object groupNames, object groupFullPaths)
		{
			clearError();
			try
			{
				// The permission text is parsed into Authority, with Authority.None passed as the
				// fallback value. The matching groups are then written into the caller arrays.
				fill(
					_repository.GetGroupInfosOfItem(itemID
						, (Authority)OZString.ParseEnum(permission, Authority.None))
					, groupNames, groupFullPaths);
				return true;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool GetUserListAuthToItem(
			string itemID, string permission, object userNames, object passwords
			, object descriptions
		)
		{
			clearError();
			try
			{
				fill(
					_repository.GetUserInfosOfItem(itemID
						, (Authority)OZString.ParseEnum(permission, Authority.None))
					, userNames, passwords, descriptions);
				return true;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		
		public bool GetGroupListAuthToCategory(
			string categoryID, string permission, object groupNames, object groupFullPaths)
		{
			clearError();
			try
			{
				fill(
					_repository.GetGroupInfosOfCategory(categoryID
						, (Authority)OZString.ParseEnum(permission, Authority.None))
					, groupNames, groupFullPaths);
				return true;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}		
		}
		
		public bool GetUserListAuthToCategory(
			string categoryID, string permission, object userNames, object passwords
			, object descriptions
		)
		{
			clearError();
			try
			{
				fill(
					_repository.GetUserInfosOfCategory(categoryID
						, (Authority)OZString.ParseEnum(permission, Authority.None))
					, userNames, passwords, descriptions);
				return true;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}		
		}		
		
		/// <summary>
		/// Writes names and IDs at matching indexes. It does not clear any slots beyond the number
		/// of groups returned.
		/// </summary>
		private void fill(IGroupInfo[] groups, object groupNames, object groupFullPaths)
		{
			for (int i = 0, count = groups.Length; i < count; i ++)
			{
				IGroupInfo temp = groups[i];
				zchZ.Set(groupNames, i, temp.Name);
				zchZ.Set(groupFullPaths, i, temp.ID  );
			}
		}
		
		private void fill(IUserInfo[] users, object userNames, object passwords, object descriptions)
		{
			for (int i = 0, count = users.Length; i < count; i ++)
			{
				IUserInfo temp = users[i];
				zchZ.Set(userNames, i, temp.Name);
				zchZ.Set(passwords, i, temp.Password);
				zchZ.Set(descriptions, i, temp.Description);
			}
		}
		
		/// <summary>
		/// Returns the authority value as its enum name, or an empty string when the lookup throws.
		/// The four Get*Auth* methods differ only in the owner and target types passed.
		/// </summary>
		public string GetUserAuthToCategory(string categoryID, string userName)
		{
			clearError();
			try
			{
				return _repository.GetAuthority(
					zTfZ.User,
					zUfZ.Category,
					userName,
					categoryID).ToString();
			}
			catch (System.Exception e)
			{
				setLastError(e); return string.Empty;
			}
		}
		
		public string GetGroupAuthToCategory(string categoryID, string groupID)
		{
			clearError();
			try
			{
				return _repository.GetAuthority(
					zTfZ.Group,
					zUfZ.Category,
					groupID,
					categoryID).ToString();
			}
			catch (System.Exception e)
			{
				setLastError(e); return string.Empty;
			}
		}		
		
		public string GetUserAuthToItem(string itemID, string userName)
		{
			clearError();
			try
			{
				return _repository.GetAuthority(
					zTfZ.User,
					zUfZ.Item,
					userName,
					itemID).ToString();
			}
			catch (System.Exception e)
			{
				setLastError(e); return string.Empty;
			}
		}
		
		public string GetGroupAuthToItem(string itemID, string groupID)
		{
			clearError();
			try
			{
				return _repository.GetAuthority(
					zTfZ.Group,
					zUfZ.Item,
					groupID,
					itemID).ToString();
			}
			catch (System.Exception e)
			{
				setLastError(e); return string.Empty;
			}
		}		
		
		public bool UpdateItemUserAuth(string userName, string itemID, string newPermission)
		{
			clearError();
			try
			{
				// newPermission is parsed with Authority.None as the fallback, so the update
				// receives that value for text the parser does not accept.
				return _repository.UpdateAuthority(
					zTfZ.User,
					zUfZ.Item,
					userName,
					itemID,
					(Authority)OZString.ParseEnum(newPermission, Authority.None));
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool UpdateItemGroupAuth(string groupID, string itemID, string newPermission)
		{
			clearError();
			try
			{
				return _repository.UpdateAuthority(
					zTfZ.Group,
					zUfZ.Item,
					groupID,
					itemID,
					(Authority)OZString.ParseEnum(newPermission, Authority.None));
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool UpdateCategoryUserAuth(string userName, string categoryID, string newPermission)
		{
			clearError();
			try
			{
				return _repository.UpdateAuthority(
					zTfZ.User,
					zUfZ.Category,
					userName,
					categoryID,
					(Authority)OZString.ParseEnum(newPermission, Authority.None));
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		public bool UpdateCategoryGroupAuth(string groupID, string categoryID, string newPermission)
		{
			clearError();
			try
			{
				return _repository.UpdateAuthority(
					zTfZ.Group,
					zUfZ.Category,
					groupID,
					categoryID,
					(Authority)OZString.ParseEnum(newPermission, Authority.None));
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
		
		/// <summary>
		/// Every search result takes the index it has in the result list. A current-item match
		/// writes version 0, and a history match writes its own version number.
		/// </summary>
		public bool SearchItems(string categoryID
			, SearchOptions options
			, string searchText
			, string checkOutUser
			, string startDate
			, string endDate
			, string fileFilter
			, object itemIDs, object versions
		)
		{
			clearError();
			try
			{
				ISearchResult[] results = _repository.SearchItem(
					categoryID
					, options, searchText
					, checkOutUser	, startDate
					, endDate	, fileFilter);
				for (int i = 0, count = results.Length; i < count; i ++)
				{
					ISearchResult temp = results[i];
					// A result that is neither an item nor a history match writes nothing, which
					// leaves a gap at that index in both caller arrays.
					if (temp.IsItemInfo)
					{
						zchZ.Set(itemIDs, i, temp.ItemInfo.ID);
						zchZ.Set(versions, i, 0);
					}
					else if (temp.IsHistoryInfo)
					{
						zchZ.Set(itemIDs, i, temp.HistoryInfo.ItemID);
						zchZ.Set(versions, i, temp.HistoryInfo.Version);
					}
				}
				return true;
			}
			catch (System.Exception e)
			{
				setLastError(e); return false;
			}
		}
	}
}
