/*
 * Keeps cached query results in memory or in .cah files and decides when a cached copy may be
 * served. The serverbind property group sets the server-bind values; every other group becomes a
 * CacheInfo keyed by its name. GetCacheData matches a request key to the longest configured prefix
 * and tests the memory entry, then the disk file, against that CacheInfo's valid times.
 * RegisterCacheData stores new data where the resulting CacheResult points. StartRead and
 * FinishRead count the readers of each disk file, so a file replaced or cleared during a read is
 * deleted after its last reader finishes.
 */
using System;
using System.Collections;
using System.IO;

using oz.framework.cp.io;
using oz.dm;
using oz.server;
using oz.util;

using com.jaltalin.log4oz;
using LifecycleComponent = PropertiesConfigurationFile;
using CacheTarget = ICacheEntry;
using CacheInfo = CacheConfig;
using FileState = CacheEntryStatus;
using OZUtil = IOUtil;

/*****************************************************
 * OZCacheManager accept and handles cache request from OZClient(OZ.NET).
 * To handle the cache efficiently OZCacheManager must find a certain interceptor or DAO
 * out of target request and retrieve it.
 * Eventually, it compares the state of cache and return the cached data or execute the transaction.
 *****************************************************/
namespace oz.framework.mid
{
	/// <summary>
	/// Summary description for Cache Manager
	/// </summary>
	internal sealed class OZCacheManager : LifecycleComponent
	{
		#region constructor

		public OZCacheManager() : base(PathFinder.CacheConfigFileName, oz.server.OZBareServerConfiguration.Cache, true) 
		{
		}

		#endregion


		#region overriding properties

		/// <summary>Cache configuration property.</summary>
		public OZProperties Configuration
		{
			get { return this.m_props; }
			
			// Setting new properties first validates and creates both directories and empties the
			// memory, disk and file-state tables, then rebuilds the CacheInfo table. Entries
			// cached earlier are forgotten, but their files are not deleted here.
			set
			{
				this.m_props = value;
				setDiskFilePath(value, true);
				configure(value);
			}
		}
		
		
		/// <summary>Data module cache directory</summary>
		public string DataModuleFilePath
		{
			get { return m_tempPath2; }
		}
		
		
		/// <summary>Cache directory</summary>
		public string CacheFilePath
		{
			get { return m_tempPath1; }
		}
		
		
		/// <summary>Component's name</summary>
		internal override string Name
		{
			get { return "Cache"; }
		}
		
		
		/// <summary>True is serverbind cache is active.</summary>
		public bool isServerBindCache 
		{
			get { return isActive; }
		}
		
		
		/// <summary>Serverbind valid time</summary>
		public int ServerBindValidTime
		{
			get { return m_validTime; }
		}
		
		
		/// <summary>Class storing serbind data</summary>
		public ServerBindData ServerBindCacheInfo
		{
			get { return m_fmi; }
		}
		
		#endregion


		#region overriding methods

		/// <summary>
		/// Initializes
		/// </summary>
		/// <param name="props"></param>
		/// <param name="throwOnError"></param>
		protected internal override void initialize(OZProperties props, bool throwOnError)
		{
			// cache file path
			m_tempPath1 = props.GetProperty("CACHE_FILE_PATH", "%OZ_HOME%/caches/cache/") + "/" ;
			m_tempPath2 = props.GetProperty("DM_CACHE_FILE_PATH", "%OZ_HOME%/caches/dm_cache/") + "/" ;
			PathFinder.ReplaceOZHOME(ref m_tempPath1);
			PathFinder.ReplaceOZHOME(ref m_tempPath2);

			if(m_log.IsDebugEnabled)
			{
				m_log.Debug("Cache file path : " + m_tempPath1);
				m_log.Debug("Data module cache file path : " + m_tempPath2);
			}
			
			// The data module directory must not lie inside the cache directory. Because of the
			// appended slash, C:/oz/cache/ with C:/oz/cache/dm/ is rejected, while C:/oz/cache/
			// with C:/oz/cache2/ passes.
			if(m_tempPath2.StartsWith(m_tempPath1))
			{
				string msg = "Cache file path and dm cache file path should be independent";
				m_log.Error(msg);
				throw new CacheException(oz.framework.errorcode.OZErrorCode.MNGR_CACHE_GENERAL, msg);					
			}

			// Directories are created here only when not running as a bare server;
			// setDiskFilePath, used by the Configuration setter, creates them in every case.
			if(!oz.util.OZSystem.IsBareServer)
			{
				string error, msg;
				if(!OZFile.InitializeDirectory(out error, m_tempPath1, m_tempPath2))
				{
					msg = "Failed to initialize cache directory; " + error;
					m_log.Error(msg);
					throw new CacheException(oz.framework.errorcode.OZErrorCode.MNGR_CACHE_GENERAL, msg);					
				}
			}
			
			// Every table is created before configure runs, because configure clears cached and
			// all later lookups expect each table to exist.
			cached = new Hashtable(); 

			// memory cache
			cachedInMemoryTime		= new Hashtable();
			// disk cache
			cachedInDiskTime		= new Hashtable();    
			cachedFile				= new Hashtable();

			fileState		= new Hashtable();

			configure(props);	
		}
		
		
		/// <summary>
		/// Start to read rawdata storage to transfer the data. Before returning this method, we count up the internal counter by 1
		/// </summary>
		/// <param name="stream"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void StartRead(Stream stream)
		{
			// Only file-backed streams are counted; memory hits come back as MemoryStream and
			// return at once. A disk file must already have a state entry, which GetCacheData
			// creates when it opens the file.
			FileStream fos = stream as FileStream;
			if(fos == null)
				return;
			
			// The name is passed through MakeFilePath, the same helper GetCacheData uses to build
			// fileState keys, so the lookup can match.
			string fileName = OZString.MakeFilePath(fos.Name);
			FileState state = (FileState)fileState[fileName];

			if(state == null)
				throw new CacheException("Illegal state. FileState instance does not exist");

			state.ReadCount++;
		}
		

		/// <summary>
		/// Finish to read rawdata storage to transfer the data.
		/// </summary>
		/// <param name="stream"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void FinishRead(Stream stream)
		{
			FileStream fos = stream as FileStream;
			if(fos == null)
				return;
			
			string fileName = OZString.MakeFilePath(fos.Name);
			FileState state = (FileState)fileState[fileName];

			if(state == null)
				throw new CacheException("Illegal state. FileState instance does not exist");

			// After it is determined to remove the file, it cannot read by a client any more.
			state.ReadCount--;
			
			// The file is deleted only when it was marked for removal and this was its last open
			// read. With two readers and the flag set, the file goes on the second FinishRead, not
			// the first.
			if(state.ReadCount == 0 && state.NeedToBeRemoved)
			{
				removeFile(fileName);
				fileState.Remove(fileName);
			}
		}


		/// <summary>
		/// Deletes a cache file, and when its header gives the File data module type, also deletes
		/// the transfer file named after the type and row count. The cache file is removed in
		/// finally, so it is deleted even when opening or parsing the header throws, though that
		/// exception still propagates.
		/// </summary>
		private void removeFile(string fileName)
		{
			OZDataStream @in = null;
			string actualTransferFile = null; 
			try
			{		
				// 1. remove client data storage
				@in = new OZDataStream(OZFile.OpenFile(fileName));
				DataModuleType type = (DataModuleType)@in.ReadInt();
				if(DataModuleType.File == type)
				{
					@in.ReadInt(); // skip rowCount
					actualTransferFile = @in.ReadUTF();
					OZFile.Remove(actualTransferFile);
				}
			}
			finally
			{
				OZUtil.Finalize(@in);
				// 2. remove data module storage
				bool result = OZFile.Remove(fileName);
					
				if(m_log.IsDebugEnabled)
					m_log.Debug((result ? "Removed file ":"Failed to remove file ") + fileName);
			}
		}
		
		
		/// <summary>
		/// Rebuilds the file name from the sequence and time stored for key; sequence 7 stored at
		/// 500 gives 7_500.cah in the cache directory. The file is deleted at once unless a reader
		/// holds it, in which case it is flagged for FinishRead.
		/// </summary>
		private void determineFileRemoval(string key)
		{
			string deleteName = OZString.MakeFilePath(m_tempPath1, cachedFile[key] + "_" + cachedInDiskTime[key] + ".cah");
			FileState state = (FileState)fileState[deleteName];
			// SELECT statement does not reach at here. It means that only non SELECT statement execution
			// can reach here.
			if(state == null || state.ReadCount == 0)
				removeFile(deleteName);
			else 
				state.NeedToBeRemoved = true;
		}

		
		protected internal override void save(Stream @out) 
		{
			m_log.Info("Start to save cache properties");
			// Writes both paths, each CacheInfo's own lines and the serverbind values as key=value
			// lines between header and end markers.
			using(StreamWriter wr = new StreamWriter(@out))
			{
				wr.WriteLine("###");
				wr.WriteLine("###    Cache Properties");
				wr.WriteLine("###    Last Modified : " + System.DateTime.Now.ToString("yyyy.MM.dd.hh.mm.ss"));
				wr.WriteLine("###");
				wr.WriteLine();
			
				wr.WriteLine("CACHE_FILE_PATH=" + m_props["CACHE_FILE_PATH"]);
				wr.WriteLine("DM_CACHE_FILE_PATH=" + m_props["DM_CACHE_FILE_PATH"]);
				wr.WriteLine();

				foreach(CacheInfo info in cached.Values)
				{
					info.Save(wr);
					wr.WriteLine();
				}

				// serverbind
				wr.WriteLine();
				wr.WriteLine("serverbind.active=" + isActive);
				wr.WriteLine("serverbind.validtime=" + m_validTime);
				wr.WriteLine();

				wr.WriteLine("###    End.");
				wr.Flush();

				m_log.Info("Finished to save cache property");
			}
		}

		
		/// <summary>
		/// Write cache properties
		/// </summary>
		/// <param name="out"></param>
		public void WriteProperties(OZDataStream @out)
		{
			// The leading count is the number of name/value pairs that follow: 2 for the paths
			// plus 4 for each CacheInfo, so 3 configured entries give 14.
			@out.WriteInt(cached.Count*4 + 2); // (nCachedFile*4(NumOfProp) + cache_file_path(2) + dm_cache_file_path(2))
			@out.WriteString("CACHE_FILE_PATH");
			@out.WriteString(m_props["CACHE_FILE_PATH"]);
			@out.WriteString("DM_CACHE_FILE_PATH");
			@out.WriteString(m_props["DM_CACHE_FILE_PATH"]);
			foreach(CacheInfo info in cached.Values)
			{
				info.Write(@out);
			}
		}

		/// <summary>
		/// Empties every table and disposes the server-bind data; cache files on disk stay where
		/// they are.
		/// </summary>
		internal override void Release()
		{
			cached.Clear();

			cachedInMemoryTime.Clear();
			cachedInDiskTime.Clear();
			cachedFile.Clear();

			fileState.Clear();

			if(m_fmi != null) m_fmi.Dispose();
		}
		
		#endregion
		
		
		#region methods
		
		/// <summary>
		/// Rebuilds only the CacheInfo table; memory and disk entries are left as they are. Each
		/// non-empty group key from OZDictionary.Split becomes one CacheInfo, except serverbind,
		/// which sets isActive (default false), m_validTime (default 1200) and a new
		/// ServerBindData. Without a serverbind group, the earlier server-bind values remain.
		/// </summary>
		private void configure(OZProperties props)
		{
			cached.Clear();
			
			OZStringDictionaryCollection grouped = (OZStringDictionaryCollection)OZDictionary.Split(props);

			foreach(string key in grouped.Keys)
			{
				if(!OZString.IsNullOrEmpty(key))
				{
					// server bind
					if("serverbind".Equals(key))
					{
						isActive = OZString.ParseBool(props.GetProperty(key + ".active", "false"));
						m_validTime = OZString.ParseInt(props.GetProperty(key + ".validtime", "1200"));
						m_fmi = new ServerBindData();
					}
					else
					{
						CacheInfo info = new CacheInfo();
						info.Configure(key, grouped[key]);

						cached[key] = info;
					}
				}
			}
		}

		
		/// <summary>
		/// Applies the same path rules as initialize, but always creates the directories. The new
		/// paths are stored only after both checks pass, and then every memory, disk and file-state
		/// entry is dropped.
		/// </summary>
		private void setDiskFilePath(OZProperties props, bool throwOnError)
		{
			string tempPath1 = props.GetProperty("CACHE_FILE_PATH", "%OZ_HOME%/caches/cache/") + "/" ;
			string tempPath2 = props.GetProperty("DM_CACHE_FILE_PATH", "%OZ_HOME%/caches/dm_cache/") + "/" ;
			PathFinder.ReplaceOZHOME(ref tempPath1);
			PathFinder.ReplaceOZHOME(ref tempPath2);

			if(m_log.IsDebugEnabled)
			{
				m_log.Debug("Cache file path : " + tempPath1);
				m_log.Debug("Data module cache file path : " + tempPath2);
			}
			
			if(tempPath2.StartsWith(tempPath1))
			{
				string msg = "Cache file path and dm cache file path should be independent";
				m_log.Error(msg);
				throw new CacheException(oz.framework.errorcode.OZErrorCode.MNGR_CACHE_GENERAL, msg);					
			}

			string error;
			string err;
			if(!OZFile.InitializeDirectory(out error, tempPath1, tempPath2))
			{
				err = "Failed to initialize cache directory; " + error;
				m_log.Error(err);
				throw new CacheException(oz.framework.errorcode.OZErrorCode.MNGR_CACHE_GENERAL, err);					
			}

			m_tempPath1 = tempPath1;
			m_tempPath2 = tempPath2;

			cachedInMemoryTime.Clear();
			cachedInDiskTime.Clear();
			cachedFile.Clear();

			fileState.Clear();
		}
		
		
		/// <summary>
		/// Writes the bytes to a new file named sequence_seconds.cah, so the 3rd file made at time
		/// 500 becomes 3_500.cah. Sequence and time are recorded under key only after the write
		/// succeeds, so a failed write adds no table entry and surfaces as CacheException.
		/// </summary>
		private void makeCacheFile(byte[] item, string key)
		{			
			FileStream fos = null;
			fileSeq++;
			
			try
			{
				string cachedTime;
				try
				{
					long currTime = OZSystem.CurrentTimeInSec;
					cachedTime = currTime.ToString();
					string deletePattern = OZString.MakeFilePath(m_tempPath1, fileSeq + "_" + cachedTime + ".cah");
					fos = (FileStream)OZFile.CreateFile(deletePattern);
					fos.Write(item, 0, item.Length);
					fos.Flush();

					cachedFile[key]			= fileSeq;
					cachedInDiskTime[key]	= cachedTime;
				}
				catch (IOException ioe)
				{
					string errorMsg = "Failed to make cache file; " + ioe.Message;
					throw new CacheException(oz.framework.errorcode.OZErrorCode.MNGR_CACHE_GENERAL_MAKE_CACHEFIlE, errorMsg);
				}
			}
			finally 
			{
				OZUtil.Finalize(fos);
			}
		}

		/// <summary>
		/// Replaces key with the longest configured name that prefixes it and reports whether any
		/// matched. With entries EMP and EMP_DEPT, key EMP_DEPT_01 becomes EMP_DEPT; with no match,
		/// key becomes empty.
		/// </summary>
		private bool findCacheConfigurationKey(ref string key)
		{
			bool ret = false;
			string resultKey = String.Empty;

			foreach (string tableName in cached.Keys)
			{
				if(key.StartsWith(tableName))
				{
					if(tableName.Length > resultKey.Length)
					{
						resultKey = tableName;
					}

					ret = true;					
				}
			}
			key = resultKey;

			return ret;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public CacheResult GetCacheData(CacheTarget target)
		{
			CacheResult result = new CacheResult();

			string originKey = target.CacheKey;
			string modifiedKey = originKey;
			// A key with no configured prefix returns a result without CacheInfo, which
			// RegisterCacheData then ignores.
			if(!findCacheConfigurationKey(ref modifiedKey))
				return result;
			CacheInfo info = (CacheInfo)cached[modifiedKey];
			result.CacheInfo = info;
			if(!info.UseCache) 
				return result;

			// Memory is checked first. An expired memory entry is not removed and the check falls
			// through to disk, which overwrites the position with InDisk whenever a disk entry
			// exists. With MemoryValidTime 60, an entry stored 61 seconds ago misses.
			if(info.MemoryValidTime > 0 && cachedInMemoryTime.Contains(originKey))
			{ // in memory
				result.CachePosition = CachePosition.InMemory;
				
				if((OZSystem.CurrentTimeInSec - ((CacheItem)cachedInMemoryTime[originKey]).CacheDataTime) <= info.MemoryValidTime)
				{
					result.CacheHit = true;
					result.CacheData = new MemoryStream(((CacheItem)cachedInMemoryTime[originKey]).CacheData);
					
					return result;
				}
			}

			if(info.DiskValidTime > 0 && cachedInDiskTime.Contains(originKey))
			{ // in disk storage
				result.CachePosition = CachePosition.InDisk;

				// The stored disk value is the creation time in seconds and is also part of the
				// file name, so one number drives both the age test and the path.
				long file_index = long.Parse(((string)cachedInDiskTime[originKey]));
				string filePath = string.Empty;
				if((OZSystem.CurrentTimeInSec - file_index) <= info.DiskValidTime) 
				{
					try
					{ // fill rawdata
						result.CacheHit = true;
						filePath = OZString.MakeFilePath(m_tempPath1, cachedFile[originKey] + "_" + file_index + ".cah");
						result.CacheData = OZFile.OpenFile(filePath);

						// count file access state
						FileState state = (FileState)fileState[filePath];
						// A state entry is created on the first disk hit so that StartRead and
						// FinishRead can count readers of this file; the count itself is not
						// raised here.
						if(state == null)
						{
							state = new FileState();
							state.ReadCount = 0;
							state.NeedToBeRemoved = false;

							fileState[filePath] = state;
						}
					}
					catch (FileNotFoundException e)
					{ 
						string msg = filePath + " file does not exist; " + e.Message;
						if(m_log.IsDebugEnabled) m_log.Debug(msg);
						throw new CacheException(oz.framework.errorcode.OZErrorCode.MNGR_CACHE_GENERAL_NO_CACHEFILE, msg);
					} 
					catch (Exception e)
					{
						string msg = "Failed to read file - " + filePath + "; " + e.Message;
						if(m_log.IsDebugEnabled) m_log.Debug(msg);
						throw new CacheException(oz.framework.errorcode.OZErrorCode.MNGR_CACHE_GENERAL_READ_CACHEFILE, msg);
					}
				}
			}

			return result;
		}
		
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RegisterCacheData(CacheTarget target, CacheResult result)
		{
			string key = target.CacheKey;

			// Results without a matching configuration, or with caching switched off, are ignored.
			if(result.CacheInfo == null || !result.CacheInfo.UseCache)
				return;
			
			// NotCached and InDisk results go to memory when a memory valid time is set and
			// otherwise to disk. An InDisk entry is first passed to determineFileRemoval, so its
			// old file is deleted now or after its last reader.
			switch(result.CachePosition)
			{
				case CachePosition.NotCached:
					if(result.CacheInfo.MemoryValidTime > 0)
						registerMemoryCache(target, result.CacheInfo);
					else 
						registerDiskCache(target, result.CacheInfo);
					break;
				case CachePosition.InMemory:
					registerMemoryCache(target, result.CacheInfo);
					break;
				case CachePosition.InDisk:
					determineFileRemoval(key);

					if(result.CacheInfo.MemoryValidTime > 0)
						registerMemoryCache(target, result.CacheInfo);
					else 
						registerDiskCache(target, result.CacheInfo);
					break;
				default:
					break;	
			}
		}


		private void registerMemoryCache(CacheTarget target, CacheInfo info)
		{
			CacheItem tempItem = new CacheItem();
			tempItem.CacheData = target.CacheData;
			tempItem.CacheDataTime = OZSystem.CurrentTimeInSec;

			// When free memory falls below the configured threshold, the data goes to disk
			// instead; a threshold of 20 with 15% free writes a file.
			if(OZSystem.FreeMemoryPercentage  < info.MemoryThreshold)
			{
				tempItem = null;
				registerDiskCache(target, info);

				return;
			}

			cachedInMemoryTime[target.CacheKey] = tempItem;
		}
		
		
		private void registerDiskCache(CacheTarget target, CacheInfo info)
		{
			// Nothing is stored when the disk valid time is zero or less.
			if(info.DiskValidTime > 0)
				makeCacheFile(target.CacheData, target.CacheKey);
		}
		
		
		/// <summary>
		/// Clear the cache entry of target tablename
		/// </summary>
		/// <param name="target"></param>
		public void ClearCachedData(CacheTarget target)
		{
			ClearCachedData(target.CacheKey);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		/// <summary>
		/// Clear the cache entry of target tablename
		/// </summary>
		/// <param name="key"></param>
		public void ClearCachedData(string key)
		{
			// Matching is by prefix, so clearing EMP also clears EMP_DEPT entries. Keys are
			// gathered first and removed in a second loop, because a Hashtable cannot change while
			// it is being enumerated.
			ArrayList clearList = new ArrayList(Math.Max(cachedInMemoryTime.Count, cachedFile.Count));
			
			foreach(string clearKey in cachedInMemoryTime.Keys)
			{
				if(clearKey.StartsWith(key))
					clearList.Add(clearKey);
			}

			foreach(string clearKey in clearList)
			{
				cachedInMemoryTime.Remove(clearKey);
			}
			// If this is not included, the memory the removed object uses
			// cannot be freed until server is terminated.
			GC.Collect();


			clearList.Clear();
			foreach(string clearKey in cachedInDiskTime.Keys)
			{
				if(clearKey.StartsWith(key))
					clearList.Add(clearKey);
			}

			foreach(string clearKey in clearList)
			{
				// Each file is removed or flagged before its table rows are dropped, because
				// determineFileRemoval needs those rows to rebuild the file name.
				determineFileRemoval(clearKey);

				cachedFile.Remove(clearKey);
				cachedInDiskTime.Remove(clearKey);
			}
		}
		

		/// <summary>
		/// Reports whether caching is switched on for the longest matching configured name, not
		/// whether data is stored for key.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public bool IsCached(string key)
		{
			string modifiedKey = key;
			if(!findCacheConfigurationKey(ref modifiedKey))
				return false;
			CacheInfo info = (CacheInfo)cached[modifiedKey];
			return info.UseCache;
		}
		#endregion


		#region fields

		/// <summary>
		/// CacheInfo per configured name.
		/// </summary>
		private Hashtable cached;
		/// <summary>
		/// CacheItem per full cache key, holding the data and its time in seconds.
		/// </summary>
		private Hashtable cachedInMemoryTime;
		/// <summary>
		/// Creation time in seconds, as a string, per disk-cached key; cachedFile holds the
		/// matching file sequence.
		/// </summary>
		private Hashtable cachedInDiskTime;
		private Hashtable cachedFile;
		/// <summary>
		/// Reader count and removal flag per cache file path.
		/// </summary>
		private Hashtable fileState;
		/// <summary>
		/// Raised on every makeCacheFile call, including failed ones.
		/// </summary>
		private int fileSeq;
		private string m_tempPath1;
		private string m_tempPath2;
		private bool isActive;
		private int m_validTime;
		private ServerBindData m_fmi;

		#endregion
	}
}
