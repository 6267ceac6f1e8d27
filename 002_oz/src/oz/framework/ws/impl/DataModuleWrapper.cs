/*
 * Converts an XML web service request into one data module fetch request, and converts the
 * framework's response back into a web service result. Wrap creates the request through the
 * framework factory and fills it with readParameters. readParameters walks the XML once, using a
 * scratch list that each parameter block rebuilds and that the block's end tag turns into request
 * fields. Unwrap passes the first response to BuildResult, which builds field metadata for each
 * data set group and decodes each record's values from the module's body stream. For
 * GET_DATAMODULE responses, detail groups are linked to master groups by name, so a master group
 * must come before its details and must not be hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using oz.dm;
using oz.dm.meta;
using oz.dm.mid;
using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.framework.db;
using oz.framework.errorcode;
using oz.framework.logger;
using oz.util;
using oz.util.io;
using System.Xml;
using oz.framework.ws;
using WebServiceResult = oz.framework.ws.WSResponse;
using ResponseMessage = OZMessage;
using WrapException = oz.framework.ws.OZWebServiceException;
using OZGZip = IOUtil;
using DataSetRecordInfo = RecordInfo;
using FieldInfo = oz.dm.mid.RawField;

namespace oz.framework.ws.impl {
	/// <summary>
	/// OZWrap for DataModule.
	/// </summary>
	sealed class DataModuleWrapper : WebServiceWrapper
	{
		override internal oz.framework.cp.message.OZCPRequest[] Wrap(XmlTextReader reader) {

			if(logger.IsDebugEnabled)
			{
				logger.Debug("Start to read DataModule web service");
			}

			// The request is created through the framework factory, looked up by the type's full
			// name, rather than constructed directly.
			FrameworkRequestDataModule request = OZFrameworkFactory.GetClass(typeof(oz.framework.cp.message.FrameworkRequestDataModule).FullName) as FrameworkRequestDataModule;

			try {

				readParameters(request, reader);

			} catch(System.Web.Services.Protocols.SoapException) {

				// SoapExceptions pass through unchanged; any other parse failure becomes a
				// client-fault SoapException that carries the original message.
				throw;

			} catch(Exception cause) {

				throw new System.Web.Services.Protocols.SoapException(cause.Message, System.Web.Services.Protocols.SoapException.ClientFaultCode);
			}

			// Exactly one request is returned, and Unwrap likewise reads only the first response.
			OZCPRequest[] requests = { request };

			return requests;
		}

		/// <summary>
		/// If the first response is missing or of another type, the failure is logged and a
		/// WrapException with WEBSERVICE_USER_ERROR is thrown.
		/// </summary>
		override internal WebServiceResult Unwrap(ResponseMessage[] responses) {

			FrameworkResponseDataModule response = responses[ 0 ] as FrameworkResponseDataModule;

			if(response == null) {

				string msg = "Illegal message state. Concurrent data module is not supported";

				logger.Error(msg);

				throw new WrapException(OZErrorCode.WEBSERVICE_USER_ERROR, msg);
			}

			return (new oz.framework.ws.DataModule(BuildResult(response)));
		}

		/// <summary>
		/// Defaults are set first so that any element absent from the XML still leaves a usable
		/// request: forced refresh, batch fetch, memory cache, whole-module fetch and an empty
		/// parameter list.
		/// </summary>
		private static void readParameters(FrameworkRequestDataModule request, XmlTextReader reader) {

			request.ForceRefresh		= true;
			request.FetchMode			= BindingType.Batch;
			request.CacheDataModuleType	= DataModuleType.MemoryCache;
			request.MessageCode			= (int) OZFrameworkConst.FETCH_DATAMODULE;
			request.Parameters			= new OZAttributeList();

			string val = null;
			// tmp is the scratch list shared by all blocks. OZPARAMS, INVALIDSET, MAXROWSOFSET and
			// MASTERPARAMETERLIST each start a new list, child elements append to it or fill it,
			// and the matching end tag moves it into the request and resets it to null.
			ArrayList tmp = null;

			try {

				while(reader.Read()) {

					switch(reader.NodeType) {

					case System.Xml.XmlNodeType.Element: {

						// suppoted only 'MASTERPARAMTER' empty element
						if(reader.IsEmptyElement && "MASTERPARAMETER" != reader.LocalName) {
							// Empty elements carry no text and are skipped. An empty
							// MASTERPARAMETER is the exception: it still adds a field group.
							break;
						}

						switch(reader.LocalName) {

						case "ODINAME": {
							request.ItemName = reader.ReadString();
							break;
						}
						case "CATEGORY": {
							request.CategoryName = reader.ReadString();
							break;
						}
						case "REFRESH": {
							request.ForceRefresh = OZString.ParseBool(reader.ReadString(), true);
							break;
						}
						case "CACHEDMTYPE": {
							val = reader.ReadString();
							// The comparison is exact, so any value other than "MEMORY", including
							// "memory", selects SharedMemoryCache.
							request.CacheDataModuleType = ("MEMORY" == val) ? DataModuleType.MemoryCache : DataModuleType.SharedMemoryCache;
							break;
						}
						case "FETCHUNIT": {
							// Only the exact text "PER_DATASET" switches to per-data-set fetching;
							// any other value keeps the whole-module fetch.
							request.MessageCode = ("PER_DATASET" == reader.ReadString()) ? (int) OZFrameworkConst.FETCH_DATASET : (int) OZFrameworkConst.FETCH_DATAMODULE;
							break;
						}
						case "OZPARAMS": {
							tmp = new ArrayList();
							break;
						}
						// When the last item is a nested list from MASTERPARAMETER, the new entry
						// goes into that group; otherwise it is added at the top level. NAME,
						// VALUE and TYPE then fill whichever entry was added last.
						case "PARAM": {
							if(0 == tmp.Count) {
								tmp.Add(new RequestParam());
								break;
							}

							if(tmp[tmp.Count - 1] is ArrayList) {
								((ArrayList) tmp[tmp.Count - 1]).Add(new RequestParam());
							} else {
								tmp.Add(new RequestParam());
							}

							break;
						}
						// Inside a block, the text names the last entry, or the last entry of the
						// last nested group. With no open block, it becomes the requested
						// DataSetName.
						case "NAME": {
							val = reader.ReadString();

							if(null != tmp) {

								if(tmp[tmp.Count - 1] is RequestParam) {

									((RequestParam) tmp[tmp.Count - 1]).Name = val;

								} else if(tmp[tmp.Count - 1] is ArrayList) {

									ArrayList lst = (ArrayList) tmp[tmp.Count - 1];

									((RequestParam) lst[lst.Count - 1]).Name = val;
								}

							} else {

								request.DataSetName = val;
							}

							break;
						}
						case "VALUE": {
							val = reader.ReadString();

							if(tmp[tmp.Count - 1] is RequestParam) {

								((RequestParam) tmp[tmp.Count - 1]).Value = val;

							} else if(tmp[tmp.Count - 1] is ArrayList) {

								ArrayList lst = (ArrayList) tmp[tmp.Count - 1];
								((RequestParam) lst[lst.Count - 1]).Value = val;
							}

							break;
						}
						case "TYPE": {
							val = reader.ReadString();

							// A type is stored only for entries inside a master parameter group.
							// Those are the only entries whose type is read, when the referencing
							// fields are built.
							if(tmp[tmp.Count - 1] is ArrayList) {

								ArrayList lst = (ArrayList) tmp[tmp.Count - 1];
								((RequestParam) lst[lst.Count - 1]).Type  = val;
							}

							break;
						}
						case "MAXROW": {
							// Sets the row limit on the last top-level entry, which a DATASET
							// element inside MAXROWSOFSET has added.
							if(null != tmp) {
								((RequestParam) tmp[tmp.Count - 1]).Max = OZString.ParseInt(reader.ReadString());
							}

							break;
						}
						case "INVALIDSET": {

							tmp = new ArrayList();
							break;
						}
						case "DATASET": {

							// DATASET adds an entry that later NAME and MAXROW elements fill.
							// INVALIDSET and MAXROWSOFSET blocks build their lists this way.
							if(null != tmp) {
								tmp.Add(new RequestParam());
							}

							break;
						}
						case "MAXROWSOFSET": {

							tmp = new ArrayList();
							break;
						}
						case "MASTERPARAMETERLIST": {

							tmp = new ArrayList();
							break;
						}
						case "MASTERPARAMETER": {

							// Each MASTERPARAMETER opens a nested list holding one set of master
							// field values.
							tmp.Add(new ArrayList());
							break;
						}
						default: {
							logger.Error("Unexpected element name; " + reader.LocalName);
							break;
						}
						}

						break;
					}
					case System.Xml.XmlNodeType.EndElement: {

						switch(reader.LocalName) {

						case "OZPARAMS": {

							if(null != tmp) {

								// Each collected entry becomes a name-to-value pair in
								// request.Parameters.
								foreach(RequestParam param in tmp) {
									request.Parameters[(string) param.Name] = param.Value;
								}
							}

							tmp = null;
							break;
						}
						case "INVALIDSET": {

							if(null != tmp) {

								// The collected names become the data sets not to be used, in
								// document order.
								request.NotUsedSets = new string[ tmp.Count ];

								for(int i = 0; i < tmp.Count; i++) {
									request.NotUsedSets[i] = ((RequestParam) tmp[i]).Name;
								}
							}

							tmp = null;
							break;
						}
						case "MAXROWSOFSET": {

							if(null != tmp) {

								// Each entry becomes an OZMaxRow that pairs a data set name with
								// its row limit.
								request.MaxRows = new OZMaxRow[ tmp.Count ];

								for(int j = 0; j < tmp.Count; j++) {

									RequestParam param = (RequestParam) tmp[j];
									request.MaxRows[j] = new OZMaxRow(param.Name, param.Max);
								}
							}

							tmp = null;
							break;
						}
						case "MASTERPARAMETERLIST": {

							if(null != tmp) {

								// One field collection is made per MASTERPARAMETER, so index i of
								// ReferencingFields matches the i-th group in the XML. The type
								// text is mapped through DataTypeConvert.
								request.ReferencingFields = new OZFieldCollections(tmp.Count);

								for(int i = 0; i < tmp.Count; i++) {

									ArrayList fields = (ArrayList) tmp[i];

									request.ReferencingFields.Add(new OZFieldCollection());

									for(int j = 0; j < fields.Count; j++) {

										RequestParam param = (RequestParam) fields[j];

										OZBasicDataField field = new OZBasicDataField();

										field.FieldName	= param.Name;
										field.Value		= param.Value;
										field.FieldType	= DataTypeConvert.GetDataType(param.Type);

										request.ReferencingFields[i].Add(field);
									}
								}
							}

							tmp = null;
							break;
						}
						default: break;
						}

						break;
					}
					}
				}

			} finally {

				// The reader is closed even when parsing fails, so it cannot be reused after Wrap.
				reader.Close();
			}
		}

		/// <summary>
		/// All groups share one stream over the module body. Each record seeks to its own stored
		/// position, so the order in which groups are read does not have to match the order of
		/// bytes in the stream.
		/// </summary>
		internal static OZData BuildResult(FrameworkResponseDataModule response) {

			if(logger.IsDebugEnabled)
			{
				logger.Debug("Start to build webservice response data module");
			}

			oz.dm.mid.DataModule dataModule = response.DataModule;

			OZFrameworkConst msgCode = (OZFrameworkConst) response.MessageCode;

			OZData result = new OZData();
			result.Version = "10";

			IDictionary details = new Hashtable();

			Stream stream = dataModule.Body;
			OZDataStream	@in = new OZDataStream(stream);

			if(OZFrameworkConst.GET_DATAMODULE == msgCode)
			{
				// For GET_DATAMODULE, group 0 holds the parameters. The first record of its first
				// data set is paired column by column with its field names. For example, fields A
				// and B with first record ["1","x"] give A=1 and B=x. This group is not added to
				// DataSetInfos or Results.
				DataSetGroup tmp		= dataModule.GetDataSetGroup(0);
				DataSetInfo info		= buildDataSetInfo(tmp);
				IList		datasets	= buildDataSet(tmp, @in);

				ArrayList parameters = new ArrayList();
				if(0 < datasets.Count && 0 < ((OZDataSet) datasets[0]).Records.Length)
				{
					string[]	fields = ((OZDataSet) datasets[0]).Records[0].Columns;
					Field[]		names = info.FieldInfos;

					for(int i = 0; i < fields.Length; i++)
					{
						Param param = new Param();
						param.Name	= names[i].Name;
						param.Value	= fields[i];

						parameters.Add(param);
					}
				}

				result.Parameters = (Param[]) parameters.ToArray(typeof(Param));

				int size = dataModule.DataSetGroupSize;

				ArrayList infos		= new ArrayList();
				ArrayList rootSets	= new ArrayList();

				// Groups are read from index 1 onward, and hidden groups are skipped. Each group's
				// data sets are stored by name so that later detail groups can find them.
				for(int i = 1; i < size; i++)
				{
					tmp = dataModule.GetDataSetGroup(i);

					if(tmp.Hidden)
					{
						continue;
					}

					info	= buildDataSetInfo(tmp);
					infos.Add(info);

					datasets = buildDataSet(tmp, @in);

					// Save data set for reference
					details[info.Name] = datasets;

					if(!OZString.IsNullOrEmpty(info.MasterSetName))
					{
						IList masters = details[info.MasterSetName] as IList;

						if(null == masters)
						{
							throw new WrapException("Invalid record status. Master set is not found; " + info.Name);
						}

						// A detail group holds one data set per master record, counted across all
						// of the master's data sets in order. For example, master data sets with 3
						// and 2 records take 5 detail data sets, and the 4th goes to the first
						// record of the second master data set.
						int fields = 0;

						foreach(OZDataSet master in masters)
						{
							foreach(Record record in master.Records)
							{
								record.DetailSets.Add(datasets[fields++]);
							}
						}

					} else {

						// A group without a master is a root, and only its first data set appears
						// in Results.
						rootSets.Add(datasets[0]);
					}
				}

				// Once every group is linked, each record's DetailSets working list is copied into
				// its Details array. Records with no details leave Details unassigned.
				foreach(IList masters in details.Values)
				{
					foreach(OZDataSet item in masters)
					{
						foreach(Record record in item.Records)
						{
							if(0 < record.DetailSets.Count)
							{
								record.Details = (OZDataSet[]) record.DetailSets.ToArray(typeof(OZDataSet));
							}
						}
					}
				}

				result.DataSetInfos		= (DataSetInfo[]) infos.ToArray(typeof(DataSetInfo));
				result.Results			= (OZDataSet[]) rootSets.ToArray(typeof(OZDataSet));
			}
			else
			{
				// For the other message codes, only the first group and its first data set are
				// returned.
				DataSetGroup	dsg			= dataModule.GetDataSetGroup(0);
				DataSetInfo		info		= buildDataSetInfo(dsg);
				IList			datasets	= buildDataSet(dsg, @in);

				result.DataSetInfos					= new DataSetInfo[]{ info };
				result.Results						= new OZDataSet[]{ datasets[0] as OZDataSet };
			}

			if(logger.IsDebugEnabled)
			{
				logger.Debug("Success to build webservice response data module");
			}

			return result;
		}

		/// <summary>
		/// Builds one OZDataSet per data set in the group, and every one is named after the group.
		/// Each record holds the data fields followed by the calculated fields, the same order
		/// buildDataSetInfo uses, so column i is described by field info i.
		/// </summary>
		private static ArrayList buildDataSet(DataSetGroup dsg, OZDataStream @in) {

			if(logger.IsDebugEnabled)
			{
				logger.Debug(dsg.DataSetName, "Building data set result");
			}

			ArrayList datasets = new ArrayList();

			for(int i = 0; i < dsg.DataSetSize; i++)
			{
				OZDataSet @set	= new OZDataSet();
				set.Name		= dsg.DataSetName;

				oz.dm.mid.DataSet dset	= dsg[i];

				ArrayList rcd	= new ArrayList();

				foreach(DataSetRecordInfo info in dset.RecordInfos)
				{
					// Seeking to the record's stored position makes each record independent of
					// earlier reads. The values within a record are then read one after another.
					@in.Position = info.Position;

					Record record = new Record();

					int normals = dsg.MetaSet.DataFields.Length;
					int calcs	= OZCollection.GetLength(dsg.MetaSet.CalculatedFields);

					// Sized for the data fields plus the calculated fields.
					record.Columns			= new string[normals + calcs];

					int next				= 0;

					foreach(FieldInfo field in dsg.MetaSet.DataFields)
					{
						record.Columns[next++] = getValue(dset.DataSetType, @in, field.DataType);
					}

					foreach(FieldInfo field in dsg.MetaSet.CalculatedFields)
					{
						record.Columns[next++] = getValue(dset.DataSetType, @in, field.DataType);
					}

					rcd.Add(record);
				}

				@set.Records	= (Record[]) rcd.ToArray(typeof(Record));

				datasets.Add(@set);
			}

			return datasets;
		}

		/// <summary>
		/// Field names and the string form of each field's DataType are listed in record column
		/// order: data fields first, then calculated fields.
		/// </summary>
		private static DataSetInfo buildDataSetInfo(DataSetGroup dsg) {

			if(logger.IsDebugEnabled)
			{
				logger.Debug(dsg.DataSetName, "Building data set metadata");
			}

			DataSetInfo info	= new DataSetInfo();

			info.MasterSetName	= dsg.MasterSetName;
			info.Name			= dsg.DataSetName;

			ArrayList fldInfos	= new ArrayList();

			foreach(FieldInfo field in dsg.MetaSet.DataFields)
			{
				Field info2		= new Field();

				info2.Name		= field.Name;
				info2.Type		= ""+field.DataType;

				fldInfos.Add(info2);
			}

			foreach(FieldInfo field in dsg.MetaSet.CalculatedFields)
			{
				Field info2		= new Field();

				info2.Name		= field.Name;
				info2.Type		= ""+field.DataType;

				fldInfos.Add(info2);
			}

			info.FieldInfos = (Field[]) fldInfos.ToArray(typeof(Field));

			return info;
		}

		/// <summary>
		/// UTFSet data sets store most values as text. All other protocol types use the binary
		/// layout that getByteArray reads.
		/// </summary>
		private static string getValue(ProtocolType type, OZDataStream @in, DataType dataType) {

			if(ProtocolType.UTFSet == type)
			{
				return getUTF(@in, dataType);
			}

			return getByteArray(@in, dataType);
		}

		/// <summary>
		/// Numeric and date/time values are a single UTF string with no null flag. Binary columns
		/// become a gzip base64 data URI, and CLOB becomes a plain base64 data URI. Any other type
		/// reads a boolean that, when true, marks null and yields an empty string.
		/// </summary>
		private static string getUTF(OZDataStream @in, DataType dataType) {

			switch(dataType)
			{
			case DataType.BIT:
			case DataType.TINYINT:
			case DataType.BIGINT:
			case DataType.DECIMAL:
			case DataType.NUMERIC:
			case DataType.INTEGER:
			case DataType.SMALLINT:
			case DataType.FLOAT:
			case DataType.REAL:
			case DataType.DOUBLE:
			case DataType.DATE:
			case DataType.TIME:
			case DataType.TIMESTAMP:
			{
				return @in.ReadUTF();
			}
			case DataType.LONGVARBINARY:
			case DataType.BINARY:
			case DataType.VARBINARY:
			case DataType.BLOB:
			{
				byte[] bytes;
				// The raw bytes are read, compressed with gzip, and then base64-encoded behind the
				// data URI prefix.
				OZGZip.Read(out bytes, @in);

				// Creates base64 binary output string
				return "data:application/x-gzip-compressed;base64," + 
					Convert.ToBase64String(OZGZip.CompressGZip(
							new MemoryStream(bytes)).ToArray());
			}
			case DataType.CLOB:
			{
				bool isNull	= @in.ReadBoolean();
				string tmp	= isNull ? string.Empty : @in.ReadUTF();

				// Creates base64 binary output string
				return "data:;base64," + OZString.ToBase64String(tmp);
			}
			default:
			{
				bool isNull	= @in.ReadBoolean();

				if(!isNull)
				{
					return @in.ReadUTF();
				}

				break;
			}
			}

			return string.Empty;
		}

		/// <summary>
		/// Each type is read in its own binary layout. Nulls are marked either by a leading true
		/// boolean or by a MinValue sentinel, and they come back as 0 or an empty string, so a null
		/// cannot be told apart from zero. Binary and CLOB columns return data URIs directly.
		/// </summary>
		private static string getByteArray(OZDataStream @in, DataType dataType) {

			object result;

			switch(dataType)
			{
			case DataType.TINYINT:
			case DataType.SMALLINT:
			{
				int tmpval	= @in.ReadInt();
				// TINYINT and SMALLINT have no null flag. The value int.MinValue marks null and is
				// returned as 0.
				result		= int.MinValue == tmpval ? 0 : (int) tmpval;

				break;
			}
			case DataType.INTEGER:
			{
				bool isNull	= @in.ReadBoolean();
				result		= isNull ? (int) 0 : @in.ReadInt();

				break;
			}
			case DataType.BIGINT:
			{
				bool isNull	= @in.ReadBoolean();
				result		= isNull ? (long) 0 : @in.ReadLong();

				break;
			}
			case DataType.REAL:
			{
				bool isNull	= @in.ReadBoolean();
				result		= isNull ? (float) 0 : @in.ReadFloat();

				break;
			}
			case DataType.DOUBLE:
			case DataType.FLOAT:
			{
				bool isNull	= @in.ReadBoolean();
				result		= isNull ? (double) 0 : @in.ReadDouble();

				break;
			}
			case DataType.BIT:
			{
				// BIT has no null flag: the boolean read is the value itself, returned as "True"
				// or "False".
				result = @in.ReadBoolean();
				break;
			}
			case DataType.LONGVARBINARY:
			case DataType.BINARY:
			case DataType.VARBINARY:
			case DataType.BLOB:
			{
				byte[] bytes;
				OZGZip.Read(out bytes, @in);

				// Creates base64 binary output string
				return "data:application/x-gzip-compressed;base64," + 
					Convert.ToBase64String(OZGZip.CompressGZip(
								new MemoryStream(bytes)).ToArray());
			}
			case DataType.NUMERIC:
			case DataType.DECIMAL:
			{
				// NUMERIC and DECIMAL arrive as text with no null flag and are returned unchanged.
				result = @in.ReadUTF();
				break;
			}
			case DataType.DATE:
			case DataType.TIME:
			case DataType.TIMESTAMP:
			{
				long tmpval		= @in.ReadLong();
				// The value long.MinValue marks a null date or time. It is replaced by 0 before
				// being converted with OZSystem.ToDateTime and formatted by OZData.Format.
				tmpval			= long.MinValue == tmpval ? 0 : tmpval;
				DateTime time	= OZSystem.ToDateTime(tmpval);
				result			= oz.util.OZData.Format(time);

				break;
			}
			case DataType.CLOB:
			{
				bool isNull	= @in.ReadBoolean();
				string tmp	= isNull ? string.Empty : @in.ReadUTF();

				// Creates base64 binary output string
				return "data:;base64," + OZString.ToBase64String(tmp);
			}
			default:
			{
				bool isNull	= @in.ReadBoolean();
				// For any other type, a true flag means null and gives an empty string; otherwise
				// the UTF text follows.
				result		= isNull ? string.Empty : @in.ReadUTF();

				break;
			}
			}

			// Concatenation turns the boxed value into its default string form; for example, a
			// double 1.5 becomes "1.5" under the current culture.
			return "" + string.Empty + result;
		}
	}
}
