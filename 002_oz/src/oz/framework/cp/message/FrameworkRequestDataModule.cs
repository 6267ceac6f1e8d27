/*
 * Serves the data module messages. FetchMessage dispatches on the message code; for the two bind
 * codes, bindOrCached either reads a stored copy from the cache manager or calls bind. bind may
 * return a scheduled module, or it loads the definition through loadODI, applies the request's row
 * limits, parameters and master fields, and binds it. The stream carries no field tags, so
 * ReadInternal and WriteInternal must visit the same fields in the same order, and so must the
 * response's pair. The stream helpers write an absent byte array or field set as a count of -1,
 * and an array as its count followed by its items.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;

using oz.dm;
using oz.dm.meta;
using oz.dm.mid;
using oz.framework.cp.io;
using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.odm;
using oz.framework.repository;
using oz.server;
using oz.util;
using OZCPResponse = OZMessage;
using OZCacheManager = oz.framework.mid.OZCacheManager;

namespace oz.framework.cp.message
{
	/// <summary>
	/// Runs a data module (ODI) and returns the bound data: GET_DATAMODULE (380) binds the whole
	/// module for a report, GET_APPLICATION_DM (383) one data set for an application.
	/// GET_EMPTY_DATAMODULE gives the data set infos only, GET_DM_VERSION the streaming version.
	/// </summary>
	public sealed class FrameworkRequestDataModule : OZCPRequest
	{
		private OZItemType m_itemType = OZItemType.ODI;
		private OZAttributeList m_parameters = new OZAttributeList();
		private bool m_compress;
		private bool m_forceRefresh;
		private DataModuleType m_dataModuleType = DataModuleType.Normal;
		private BindingType m_fetchMode = BindingType.Batch;
		/// <summary>
		/// Empty rather than null, so bindOrCached can test Length and the writers can loop without
		/// a null check; the setters keep this rule.
		/// </summary>
		private string[] m_notUsedSets = new string[0];
		private OZMaxRow[] m_maxRows = new OZMaxRow[0];
		private DataModuleType m_cacheDataModuleType = DataModuleType.MemoryCache;
		private string m_dataSetName = string.Empty;
		/// <summary>
		/// Null means no master fields: writeFields sends -1 for it, and readFields turns -1 back
		/// into null.
		/// </summary>
		private OZFieldCollections m_referencingFields;
		/// <summary>
		/// Null unless the client sent a definition; writeBytes sends -1 for null and readBytes
		/// returns null for any negative length.
		/// </summary>
		private byte[] m_odi;

		#region properties

		internal string ItemName
		{
			get { return m_itemName; }
			set { m_itemName = value; }
		}

		internal string CategoryName
		{
			get { return m_categoryName; }
			set { m_categoryName = value; }
		}

		internal OZItemType ItemType
		{
			get { return m_itemType; }
			set { m_itemType = value; }
		}

		internal OZAttributeList Parameters
		{
			get { return m_parameters; }
			// A null assignment becomes an empty list, so cacheKey, bind and OZDictionary.Write
			// never get a null list.
			set { m_parameters = value == null ? new OZAttributeList() : value; }
		}

		internal bool Compress
		{
			get { return m_compress; }
			set { m_compress = value; }
		}

		internal bool ForceRefresh
		{
			get { return m_forceRefresh; }
			set { m_forceRefresh = value; }
		}

		/// <summary>Kind of module the client builds from the reply.</summary>
		internal DataModuleType DataModuleType
		{
			get { return m_dataModuleType; }
			set { m_dataModuleType = value; }
		}

		internal BindingType FetchMode
		{
			get { return m_fetchMode; }
			set { m_fetchMode = value; }
		}

		/// <summary>Data sets the client does not want bound.</summary>
		internal string[] NotUsedSets
		{
			get { return m_notUsedSets; }
			set { m_notUsedSets = value == null ? new string[0] : value; }
		}

		internal OZMaxRow[] MaxRows
		{
			get { return m_maxRows; }
			set { m_maxRows = value == null ? new OZMaxRow[0] : value; }
		}

		internal DataModuleType CacheDataModuleType
		{
			get { return m_cacheDataModuleType; }
			set { m_cacheDataModuleType = value; }
		}

		/// <summary>The data set of a GET_APPLICATION_DM request.</summary>
		internal string DataSetName
		{
			get { return m_dataSetName; }
			set { m_dataSetName = value == null ? string.Empty : value; }
		}

		/// <summary>Master field values of the requested set, one collection per master set.</summary>
		internal OZFieldCollections ReferencingFields
		{
			get { return m_referencingFields; }
			set { m_referencingFields = value; }
		}

		/// <summary>
		/// An ODI sent with the request (380/383); when set, the repository is not asked and
		/// ItemName only names the module in messages.
		/// </summary>
		internal byte[] ODI
		{
			get { return m_odi; }
			set { m_odi = value; }
		}

		internal override Type MessageCodeType
		{
			get { return typeof(OZFrameworkConst); }
		}

		#endregion

		internal override OZCPResponse FetchMessage(OZDataStream @out, HttpContext current, object session)
		{
			FrameworkResponseDataModule response = new FrameworkResponseDataModule();
			// The response carries the same code because its WriteInternal chooses what to send by
			// that code.
			response.MessageCode = MessageCode;
			Environment.CopyTo(response.Environment);

			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_DATAMODULE:
				case OZFrameworkConst.GET_APPLICATION_DM:
					response.DataModule = bindOrCached(current, session);
					// The type the client asked for is sent back beside the module.
					response.DataModuleType = m_dataModuleType;
					break;

				case OZFrameworkConst.GET_EMPTY_DATAMODULE:
					response.OZDataInfos = getDataSetInfos(session);
					break;

				case OZFrameworkConst.GET_DM_VERSION:
					response.DataModuleVersion = OZDSProtocolVersion.Streaming;
					break;

				case OZFrameworkConst.GET_USDM:
					// GET_USDM names a stored file by ItemName and ignores the bind settings,
					// which its request does not carry.
					response.DataModule = readScheduledDataModule();
					response.DataModuleType = DataModuleType.Normal;
					break;

				default:
					// Codes not listed here are rejected.
					throw OZServiceExceptions.UnknownServiceException;
			}
			return response;
		}

		/// <summary>
		/// A stored (scheduled) data module: ItemName is its file name, relative to CategoryName
		/// unless it starts with "/", inside the scheduled data module storage.
		/// </summary>
		private oz.dm.mid.DataModule readScheduledDataModule()
		{
			string fileName = m_itemName;
			// A null or empty name is refused, and so is any name with ".." anywhere in it (even
			// "a..b").
			if (OZString.IsNullOrEmpty(fileName) || fileName.Replace('\\', '/').IndexOf("..") >= 0)
			{
				throw new ArgumentException("Invalid data module file name; " + fileName);
			}
			// A name such as "daily.odi" is joined to CategoryName by MakeFilePath; a name such as
			// "/daily.odi" is used as given.
			if (!fileName.StartsWith("/"))
			{
				fileName = OZString.MakeFilePath(m_categoryName, fileName);
			}
			// Filled through ref by the manager; not used afterwards here.
			long modifiedTime = 0;
			oz.dm.mid.DataModule dm = zWjZ.SDMManager.ReadScheduledDataModule(fileName, ref modifiedTime);
			// A null result means no such file, reported as FileNotFoundException.
			if (dm == null)
			{
				throw new FileNotFoundException("Cannot find the data module file; " + fileName);
			}
			return dm;
		}

		/// <summary>
		/// A repository ODI whose path has a cache entry in cachemngr.properties (the longest
		/// configured name that starts the key "/category/item?p1=v1&...") is answered from the
		/// cache until the entry expires or the client asks ForceRefresh; every bind refreshes it.
		/// </summary>
		private oz.dm.mid.DataModule bindOrCached(HttpContext current, object session)
		{
			OZCacheManager cache = zWjZ.CacheManager;
			// The key from cacheKey holds only the path and the parameters. Requests that also
			// send an ODI, a single set name, excluded sets or row limits therefore bypass the
			// cache, and so does every request when there is no cache manager.
			if (cache == null || m_odi != null || !OZString.IsNullOrEmpty(m_dataSetName) || m_notUsedSets.Length > 0 || m_maxRows.Length > 0)
			{
				return bind(current, session);
			}

			DataModuleCacheEntry entry = new DataModuleCacheEntry(cacheKey());
			CacheResult cached = cache.GetCacheData(entry);
			// With ForceRefresh a hit is ignored: the module is bound again and, if the path is
			// cached, the entry is registered anew.
			if (cached.CacheHit && !m_forceRefresh)
			{
				Stream data = cached.CacheData;
				// Each read of the cached stream is bracketed by StartRead and FinishRead; the
				// finally runs FinishRead and closes the stream even when Read throws.
				cache.StartRead(data);
				try
				{
					oz.dm.mid.DataModule dm = DataModuleFactory.GetInstance(DataModuleType.Normal);
					dm.Read(new OZDataStream(data));
					return dm;
				}
				finally
				{
					cache.FinishRead(data);
					data.Close();
				}
			}

			oz.dm.mid.DataModule bound = bind(current, session);
			// Only paths whose cache info has UseCache set are stored; other paths return the
			// bound module directly.
			if (cached.CacheInfo != null && cached.CacheInfo.UseCache)
			{
				MemoryStream buffer = new MemoryStream();
				bound.Write(new OZDataStream(buffer));
				entry.CacheData = buffer.ToArray();
				cache.RegisterCacheData(entry, cached);
				// The module was written once already: the reply is read back from the bytes.
				bound = DataModuleFactory.GetInstance(DataModuleType.Normal);
				// The read-only MemoryStream wraps the same array the entry holds.
				bound.Read(new OZDataStream(new MemoryStream(entry.CacheData, false)));
			}
			return bound;
		}

		private string cacheKey()
		{
			ArrayList names = new ArrayList();
			// Each parameter becomes "key=value". The ordinal sort makes the key independent of
			// parameter order: b=2 and a=1 give the MakeCategoryPath path followed by "?a=1&b=2".
			// With no parameters the key ends in "?".
			foreach (StringDictionaryEntry p in m_parameters)
			{
				names.Add(p.Key + "=" + p.Value);
			}
			names.Sort(StringComparer.Ordinal);
			return OZString.MakeCategoryPath(m_categoryName, m_itemName) + "?" + string.Join("&", (string[])names.ToArray(typeof(string)));
		}

		private OZDataModule loadODI(object session)
		{
			// This path is used for the repository lookup and as ODIFileName, even when the
			// definition came from the client.
			string path = OZString.MakeCategoryPath(m_categoryName, m_itemName);
			// A definition sent by the client runs its own queries: administrators only, as for
			// the query designer.
			if (m_odi != null && !zWjZ.Repository2.User.IsAdministrator(session, zWjZ.Repository2.Repository.GetUserName(session)))
			{
				throw OZServiceExceptions.NotPermissionException;
			}
			// Viewer environments pass true as GetItem's last argument; the stream is disposed
			// once parsing ends.
			using (Stream odi = m_odi != null ? new MemoryStream(m_odi, false) : zWjZ.Repository2.GetItem(session, path, Environment.IsApplicationViewer || Environment.IsReportViewer))
			{
				OZDataModule dm = ODILoader.ParseODI(odi, session, false);
				dm.ODIFileName = path;
				return dm;
			}
		}

		private oz.dm.mid.DataModule bind(HttpContext current, object session)
		{
			// A module the scheduler stored for these parameters (SET_USDM) is served as is,
			// unless the client asks for fresh data.
			if ((OZFrameworkConst)MessageCode == OZFrameworkConst.GET_DATAMODULE && !m_forceRefresh
				&& zWjZ.SDMManager != null && zWjZ.SDMManager.UseScheduledDataModule)
			{
				// Looked up by category, item and parameters. GET_APPLICATION_DM never takes this
				// path, and a null result falls through to a live bind.
				oz.dm.mid.DataModule scheduled = zWjZ.SDMManager.ReadScheduledDataModule(m_categoryName, m_itemName, m_parameters);
				if (scheduled != null)
				{
					return scheduled;
				}
			}
			// Loaded before the try, so a permission failure in loadODI leaves nothing to dispose.
			OZDataModule odi = loadODI(session);
			try
			{
				odi.UserID = Environment.UserName;
				odi.IPAddress = ClientIP;
				odi.ProcessorID = Environment.ProcessorID;
				odi.CurrentHttpContext = current;
				// Without an HttpContext no session is given to the definition.
				if (current != null)
				{
					odi.Session = current.Session;
				}

				bool perDataSet = (OZFrameworkConst)MessageCode == OZFrameworkConst.GET_APPLICATION_DM;
				odi.BindingUnit = perDataSet ? BindingUnit.Application : BindingUnit.Report;
				odi.FetchType = m_fetchMode;
				// FetchUnit receives the raw message code.
				odi.FetchUnit = MessageCode;
				odi.ClientDMType = m_dataModuleType;
				odi.CacheType = m_cacheDataModuleType;
				odi.ConnectionManager = zWjZ.ConnectionManager;

				// A limit whose set name is not in the definition is skipped.
				foreach (OZMaxRow maxRow in m_maxRows)
				{
					OZDataSet set = odi.GetDataSet(maxRow.SetName);
					if (set != null)
					{
						set.MaxRow = maxRow.MaxRow;
					}
				}

				// Master field values are applied after the request parameters;
				// m_referencingFields may be null here.
				odi.SetParameters(m_parameters);
				odi.SetParameters(m_referencingFields);

				// A single set is bound only for GET_APPLICATION_DM with a set name. Without one,
				// GET_APPLICATION_DM binds the whole module minus NotUsedSets, like
				// GET_DATAMODULE.
				oz.dm.mid.DataModule dm = perDataSet && !OZString.IsNullOrEmpty(m_dataSetName)
					? odi.BindDataSet(DataModuleType.Normal, m_dataSetName)
					: odi.Bind(DataModuleType.Normal, m_notUsedSets);
				dm.Address.Reset();
				dm.FillUp();
				return dm;
			}
			finally
			{
				// The loaded definition is disposed whether or not binding succeeds.
				odi.Dispose();
			}
		}

		private OZDataSetInfo[] getDataSetInfos(object session)
		{
			OZDataModule odi = loadODI(session);
			ArrayList infos = new ArrayList();
			// One info per data set. Each field maps to the decimal text of its DataType value;
			// both flags are true, the service type is OZODIITEM and the max row comes from the
			// set.
			foreach (OZDataSet set in odi.DataSets.Values)
			{
				OZAttributeList fields = new OZAttributeList();
				foreach (OZField field in set.DataFields.Values)
				{
					fields[field.FieldName] = ((int)field.FieldType).ToString();
				}
				infos.Add(new OZDataSetInfo(set.Name, OZDataSetInfo.OZODIITEM, true, true, fields, set.MaxRow));
			}
			return (OZDataSetInfo[])infos.ToArray(typeof(OZDataSetInfo));
		}

		/// <summary>
		/// Field order for 380/383: item, category, item type, parameters, compress, refresh,
		/// module type, fetch mode, unused sets, max rows, cache type, set name, master fields,
		/// ODI bytes.
		/// The other codes carry item and category only.
		/// </summary>
		internal override void ReadInternal(OZDataStream @in)
		{
			// Item and category come first for every code.
			m_itemName = @in.ReadString();
			m_categoryName = @in.ReadString();
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_DATAMODULE:
				case OZFrameworkConst.GET_APPLICATION_DM:
					m_itemType = (OZItemType)@in.ReadInt();
					// A fresh list replaces any earlier one before it is filled from the stream.
					m_parameters = new OZAttributeList();
					OZDictionary.Read(m_parameters, @in);
					m_compress = @in.ReadBoolean();
					m_forceRefresh = @in.ReadBoolean();
					m_dataModuleType = (DataModuleType)@in.ReadInt();
					m_fetchMode = (BindingType)@in.ReadInt();
					m_notUsedSets = readStrings(@in);
					m_maxRows = readMaxRows(@in);
					m_cacheDataModuleType = (DataModuleType)@in.ReadInt();
					m_dataSetName = @in.ReadString();
					m_referencingFields = readFields(@in);
					m_odi = readBytes(@in);
					// Appends a summary of the request to m_svcParams.
					m_svcParams.AppendFormat("report name;{0},category name;{1},data set;{2},report parameter;{3}", m_itemName, m_categoryName, m_dataSetName, m_parameters.ToKeyString());
					break;
				case OZFrameworkConst.GET_EMPTY_DATAMODULE:
				case OZFrameworkConst.GET_DM_VERSION:
				case OZFrameworkConst.GET_USDM:
					// These codes carry item and category only.
					break;
				default:
					// An unknown code fails here, before FetchMessage is reached.
					throw OZServiceExceptions.UnknownServiceException;
			}
		}

		/// <summary>
		/// Must write exactly the fields ReadInternal reads, in the same order.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)
		{
			@out.WriteString(m_itemName);
			@out.WriteString(m_categoryName);
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_DATAMODULE:
				case OZFrameworkConst.GET_APPLICATION_DM:
					@out.WriteInt((int)m_itemType);
					OZDictionary.Write(m_parameters, @out);
					@out.WriteBoolean(m_compress);
					@out.WriteBoolean(m_forceRefresh);
					@out.WriteInt((int)m_dataModuleType);
					@out.WriteInt((int)m_fetchMode);
					writeStrings(@out, m_notUsedSets);
					writeMaxRows(@out, m_maxRows);
					@out.WriteInt((int)m_cacheDataModuleType);
					@out.WriteString(m_dataSetName);
					writeFields(@out, m_referencingFields);
					writeBytes(@out, m_odi);
					break;
				default:
					// Unlike ReadInternal, an unknown code does not throw; it writes item and
					// category only.
					break;
			}
		}

		#region stream helpers

		/// <summary>-1 for none, else the length and the bytes.</summary>
		private static byte[] readBytes(OZDataStream @in)
		{
			int length = @in.ReadInt();
			if (length < 0)
			{
				return null;
			}
			byte[] bytes = new byte[length];
			@in.ReadFully(bytes);
			return bytes;
		}

		private static void writeBytes(OZDataStream @out, byte[] bytes)
		{
			if (bytes == null)
			{
				@out.WriteInt(-1);
				return;
			}
			@out.WriteInt(bytes.Length);
			@out.Write(bytes);
		}

		private static string[] readStrings(OZDataStream @in)
		{
			// A negative count gives an empty array, never null.
			string[] values = new string[Math.Max(0, @in.ReadInt())];
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = @in.ReadString();
			}
			return values;
		}

		private static void writeStrings(OZDataStream @out, string[] values)
		{
			// values must not be null; the NotUsedSets setter keeps it non-null.
			@out.WriteInt(values.Length);
			foreach (string v in values)
			{
				@out.WriteString(v);
			}
		}

		private static OZMaxRow[] readMaxRows(OZDataStream @in)
		{
			// A negative count gives no limits.
			OZMaxRow[] rows = new OZMaxRow[Math.Max(0, @in.ReadInt())];
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i] = new OZMaxRow();
				rows[i].Read(@in);
			}
			return rows;
		}

		private static void writeMaxRows(OZDataStream @out, OZMaxRow[] rows)
		{
			@out.WriteInt(rows.Length);
			foreach (OZMaxRow row in rows)
			{
				row.Write(@out);
			}
		}

		/// <summary>
		/// -1 for none; else the set count, then per master set its name, the field count and the
		/// fields (name, type, value text).
		/// </summary>
		private static OZFieldCollections readFields(OZDataStream @in)
		{
			// -1 gives null; 0 gives an empty collection.
			int sets = @in.ReadInt();
			if (sets < 0)
			{
				return null;
			}
			OZFieldCollections result = new OZFieldCollections(sets);
			for (int i = 0; i < sets; i++)
			{
				string setName = @in.ReadString();
				OZFieldCollection fields = new OZFieldCollection();
				int count = @in.ReadInt();
				for (int j = 0; j < count; j++)
				{
					OZBasicDataField field = new OZBasicDataField();
					field.FieldName = @in.ReadString();
					field.FieldType = (DataType)@in.ReadInt();
					// The value travels as text; its type is carried only by FieldType.
					field.Value = @in.ReadString();
					fields.Add(field);
				}
				result[setName] = fields;
			}
			return result;
		}

		private static void writeFields(OZDataStream @out, OZFieldCollections sets)
		{
			if (sets == null)
			{
				@out.WriteInt(-1);
				return;
			}
			@out.WriteInt(sets.Count);
			// Names and collections are paired by position, so the writer relies on Keys and the
			// indexer sharing one order.
			string[] names = sets.Keys;
			for (int i = 0; i < sets.Count; i++)
			{
				OZFieldCollection fields = sets[i];
				@out.WriteString(names[i]);
				@out.WriteInt(fields.Count);
				foreach (OZField field in fields.Values)
				{
					@out.WriteString(field.FieldName);
					@out.WriteInt((int)field.FieldType);
					// A null value is written as a null string.
					@out.WriteString(field.Value == null ? null : field.Value.ToString());
				}
			}
		}

		#endregion
	}

	/// <summary>A bound data module in its stream form, under its cache key.</summary>
	internal sealed class DataModuleCacheEntry : ICacheEntry
	{
		private readonly string m_key;
		private byte[] m_data;

		internal DataModuleCacheEntry(string key)
		{
			// The key comes from cacheKey; CacheData stays null until bindOrCached fills it after
			// a bind.
			m_key = key;
		}

		public string CacheKey
		{
			get { return m_key; }
		}

		public byte[] CacheData
		{
			get { return m_data; }
			set { m_data = value; }
		}
	}

	/// <summary>
	/// Reply to FrameworkRequestDataModule: the module type and the bound module in its stream
	/// form, the data set infos, or the streaming version.
	/// </summary>
	[DenyObfuscation]
	internal sealed class FrameworkResponseDataModule : OZCPResponse
	{
		private oz.dm.mid.DataModule m_dataModule;
		private DataModuleType m_dataModuleType = DataModuleType.Normal;
		/// <summary>
		/// Set only by ReadInternal; the write side never uses it.
		/// </summary>
		private OZDataStream m_inputStream;
		private int m_dataModuleVersion;
		private OZDataSetInfo[] m_infos = new OZDataSetInfo[0];

		internal oz.dm.mid.DataModule DataModule
		{
			get { return m_dataModule; }
			set { m_dataModule = value; }
		}

		internal DataModuleType DataModuleType
		{
			get { return m_dataModuleType; }
			set { m_dataModuleType = value; }
		}

		/// <summary>The stream the reply was read from (client side).</summary>
		internal OZDataStream InputStream
		{
			get { return m_inputStream; }
		}

		internal int DataModuleVersion
		{
			get { return m_dataModuleVersion; }
			set { m_dataModuleVersion = value; }
		}

		internal OZDataSetInfo[] OZDataInfos
		{
			get { return m_infos; }
			set { m_infos = value == null ? new OZDataSetInfo[0] : value; }
		}

		/// <summary>
		/// The field order for each code must match ReadInternal; an unknown code writes nothing.
		/// </summary>
		internal override void WriteInternal(OZDataStream @out)
		{
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_DATAMODULE:
				case OZFrameworkConst.GET_APPLICATION_DM:
				case OZFrameworkConst.GET_USDM:
					@out.WriteInt((int)m_dataModuleType);
					// DataModule must be set for these three codes.
					m_dataModule.Write(@out);
					break;
				case OZFrameworkConst.GET_EMPTY_DATAMODULE:
					@out.WriteInt(m_infos.Length);
					foreach (OZDataSetInfo info in m_infos)
					{
						@out.WriteString(info.GetDataSetName());
						@out.WriteString(info.GetDataSetServiceType());
						@out.WriteBoolean(info.GetUse());
						@out.WriteBoolean(info.GetExportable());
						OZDictionary.Write(info.GetDataSetFields(), @out);
						@out.WriteInt(info.GetMaxRowCount());
					}
					break;
				case OZFrameworkConst.GET_DM_VERSION:
					@out.WriteInt(m_dataModuleVersion);
					break;
			}
		}

		internal override void ReadInternal(OZDataStream @in)
		{
			m_inputStream = @in;
			switch ((OZFrameworkConst)MessageCode)
			{
				case OZFrameworkConst.GET_DATAMODULE:
				case OZFrameworkConst.GET_APPLICATION_DM:
				case OZFrameworkConst.GET_USDM:
					m_dataModuleType = (DataModuleType)@in.ReadInt();
					// The module is always built as Normal, whatever type was just read.
					m_dataModule = DataModuleFactory.GetInstance(DataModuleType.Normal);
					m_dataModule.Read(@in);
					break;
				case OZFrameworkConst.GET_EMPTY_DATAMODULE:
					// A negative count gives no infos.
					m_infos = new OZDataSetInfo[Math.Max(0, @in.ReadInt())];
					for (int i = 0; i < m_infos.Length; i++)
					{
						string name = @in.ReadString();
						string type = @in.ReadString();
						bool used = @in.ReadBoolean();
						bool exportable = @in.ReadBoolean();
						OZAttributeList fields = new OZAttributeList();
						OZDictionary.Read(fields, @in);
						int maxRow = @in.ReadInt();
						m_infos[i] = new OZDataSetInfo(name, type, used, exportable, fields, maxRow);
					}
					break;
				case OZFrameworkConst.GET_DM_VERSION:
					m_dataModuleVersion = @in.ReadInt();
					break;
			}
		}
	}
}
