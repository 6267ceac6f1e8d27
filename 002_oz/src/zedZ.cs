/*
 * Builds exported report and application packages from repository items and data-server data
 * modules, with both clients opened using the same credentials. Callers first register state
 * (form, ODI and application parameters, ODI redirects, and reports added through AddReport as
 * ReportInfo objects) and then call a GetOZD or GetOZU overload. Each output path fetches the
 * form, parses its ODI list, overlays registered values onto default parameters, and fetches data
 * as a data module or, for FX ODIs, by HTTP POST. It then writes everything, with generated config
 * files, into a container saved with the password. Redirects change the ODI name and category
 * wherever lookupODI and lookupCategory are used.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Web;
using oz.util;
using oz.dm;
using oz.dm.meta;
using oz.framework.repository;
using oz.framework.api;
using oz.framework.odm;
using oz.framework.cp;
using oz.framework.cp.io;
using OZParameter = oz.util.OZParameter;
using zdfZ = oz.client.api.ODIInfo;
using zhdZ = oz.client.api.DataServerClient;
using zmdZ = RepositoryClient;
using zefZ = oz.framework.data.item.ItemFileHeader;
using zdcZ = oz.dm.meta.querylanguage.ParamLoader;
using zsdZ = ClientProtocolMaker;
using zskZ = IOUtil;
using zfbZ = oz.file.OZZFileBuilder;
using zgfZ = oz.client.api.ODILoader;
using zrdZ = FormCacheEncoder;

/// <summary>
/// State builds up across calls because only the reports list is ever cleared, by the GetOZD
/// overload that takes URLs, so parameters, redirects and ODI entries carry into later exports.
/// </summary>
internal class ReportExporter
{
	private const String OdiExtension = "odi";
	private const bool UseUnicodeCharSet = true;
	private const bool DefaultEnabled = true;
	/// <summary>
	/// Passed to zfbZ in the single-stream GetOZD and to the root startup file in the container
	/// GetOZD.
	/// </summary>
	private bool memoAllowed;
	private zmdZ repository;
	private zhdZ dataClient;
	private String password = String.Empty;
	private DataModuleType dataModuleType = DataModuleType.MemoryCache;
	private static readonly DataModuleType DefaultModuleType = DataModuleType.Normal;
	private System.Collections.IDictionary formParameters = new System.Collections.Hashtable();
	/// <summary>
	/// Holds the current parameters for each ODI name as a key-to-value dictionary, which the
	/// overlay in getParameters looks up by the name without its extension.
	/// </summary>
	private System.Collections.IDictionary odiParameters = new System.Collections.Hashtable();
	private System.Collections.IDictionary applicationParameters = new System.Collections.Hashtable();
	private System.Collections.IList odiInfos = new System.Collections.ArrayList();
	/// <summary>
	/// Maps each ODI name to a list of parameter dictionaries, and GetOZU writes one data file for
	/// each distinct set, but only for names that have an entry in odiInfos.
	/// </summary>
	private System.Collections.IDictionary odiParameterLists = new System.Collections.Hashtable();
	private System.Collections.IDictionary redirects = new System.Collections.Hashtable();
	private System.Collections.IList reports = new System.Collections.ArrayList();
	public ReportExporter(String url, String id, String password, bool autoLogin, bool useUSL)
	{
		repository = new zmdZ (url, id, password, autoLogin, useUSL);
		dataClient = new zhdZ (url, id, password, autoLogin, useUSL);
	}
	internal ReportExporter(String ip, int port, String id, String password, bool autoLogin, bool useUSL)
	{
		repository = new zmdZ (ip, port, id, password, autoLogin, useUSL);
		dataClient = new zhdZ (ip, port, id, password, autoLogin, useUSL);
	}
	public bool MemoAllowed
	{
		set {
			memoAllowed = value;
		}
	}
	public String Password
	{
		set {
			password = value;
		}
	}
	public void AddParameter(String key, String value)
	{
		formParameters[key] = value;
	}
	public void AddApplicationParameter(String key, String value)
	{
		applicationParameters[key] = value;
	}
	/// <summary>
	/// The name is trimmed of its extension, so "sales.odi" and "sales" share an entry. The first
	/// call creates a dictionary, stores it as the current parameters and appends that same
	/// instance to the list, and later calls write into it, so ("sales.odi","a","1") followed by
	/// ("sales","b","2") leaves one listed dictionary {a:1, b:2}.
	/// </summary>
	public void AddODIParameter(String odiName, String key, String value)
	{
		OZString.TrimExtension(ref odiName, OdiExtension);
		System.Collections.IDictionary odiParams = (System.Collections.IDictionary)odiParameters[odiName];
		if(odiParams == null)
		{
			odiParams = new System.Collections.Hashtable();
			odiParameters[odiName] = odiParams;
			System.Collections.IList paramList = (System.Collections.IList)odiParameterLists[odiName];
			if(paramList == null)
			{
				paramList = new System.Collections.ArrayList();
				odiParameterLists[odiName] = paramList;
			}
			paramList.Add(odiParams);
		}
		odiParams[key] = value;
	}
	/// <summary>
	/// Registers an ODI entry for GetOZU, adding one on every call, even for a repeated name;
	/// itemname gets the extension attached, but odiName is used as given.
	/// </summary>
	public void AddODIParameter(String odiName, String itemname, String categoryName, System.Collections.IDictionary parameters)
	{
		OZString.AttachExtension(ref itemname, OdiExtension);
		zdfZ odiInfo = new zdfZ(String.Empty, categoryName, itemname);
		odiInfo.Name = odiName;
		// A value stored under the ODI's own name selects the form: none means a plain map, which
		// must hold only strings; an IList supplies prepared parameter sets; a string keeps the
		// map as one plain set.
		object value = parameters[odiName];
		if(value == null)
		{
			if(parameters.Count != 0)
			{
				foreach (System.Collections.DictionaryEntry e in parameters)
				{
					if (!(e.Value is String))
					{
						throw new OZAPIException("Illegal odi name");
					}
				}
			}
			addODIParameter(odiName, parameters);
		}
		else if(value is System.Collections.IList)
		{
			odiParameterLists[odiName] = value;
			// This list replaces any earlier one for the name and its first dictionary becomes the
			// current parameters, so an empty list fails when element zero is read.
			parameters = (System.Collections.IDictionary) (((System.Collections.IList)value)[0]);
		}
		else if(value is String)
		{
			addODIParameter(odiName, parameters);
		}
		else
		{
			throw new OZAPIException("Illegal data type; " + value);
		}
		odiInfos.Add(odiInfo);
		odiParameters[odiName] = parameters;
	}
	private void addODIParameter(String odiName, System.Collections.IDictionary parameters)
	{
		System.Collections.IList paramList = (System.Collections.IList)odiParameterLists[odiName];
		if(paramList == null)
		{
			paramList = new System.Collections.ArrayList();
			odiParameterLists[odiName] = paramList;
		}
		paramList.Add(parameters);
	}
	public void RedirectODI(String odiName, String path)
	{
		OZString.Normalize(ref path);
		redirects[odiName] = path;
	}
	/// <summary>
	/// Called before any repository access by the entry points that take an item and category, so
	/// null or empty names raise OZAPIException.
	/// </summary>
	private static void assert(String itemName, String categoryName)
	{
		if(OZString.IsNullOrEmpty(itemName))
		{
			throw new OZAPIException("Item name is null");
		}
		if(OZString.IsNullOrEmpty(categoryName))
		{
			throw new OZAPIException("Category name is null");
		}
	}
	/// <summary>
	/// Returns an item's bytes with a rebuilt file header. FetchHeader reads the old header and,
	/// because it takes the stream by reference, leaves the remainder to be copied out as content.
	/// </summary>
	private byte[] getForm(String itemName, String categoryName, OZItemType itemType)
	{
		Stream stream = repository.GetItemDirectly(itemName, itemType, categoryName);
		MemoryStream outStream = new MemoryStream();
		zskZ.Transfer(stream, outStream);
		byte[] bytes = outStream.ToArray();
		outStream.Close();
		stream.Position = 0;
		zefZ header = new zefZ(itemType.ToString());
		try
		{
			header.FetchHeader(ref stream, true);
			outStream = new MemoryStream();
			zskZ.Transfer(stream, outStream);
			bytes = outStream.ToArray();
			stream.Close();
			outStream.Close();
			stream = null;
			// Content that starts with the ASCII text "<?xml" is returned bare, with no header.
			if(bytes.Length > 5)
			{
				if(bytes[0] == '<' && bytes[1] == '?' && bytes[2] == 'x' && bytes[3] == 'm' && bytes[4] == 'l')
				{
					return bytes;
				}
			}
			// Other content gets a fresh header made of the original file type, the first four
			// Xunq values as the version and an OZR-or-other description, followed by the content.
			zefZ newHeader = new zefZ(header.FileType);
			newHeader.SetVersion(header.Xunq()[0], header.Xunq()[1], header.Xunq()[2], header.Xunq()[3]);
			if(OZItemType.OZR == itemType)
			{
				newHeader.DescriptionText = "VALNOLIN Report File";
			}
			else
			{
				newHeader.DescriptionText = "VALNOLIN Application File";
			}
			MemoryStream content = new MemoryStream();
			if(!newHeader.WriteHeader(content))
			{
				throw new OZCPException("Error In FileHeader Writer");
			}
			content.Write(bytes, 0, bytes.Length);
			bytes = content.ToArray();
			return bytes;
		}
		catch(OZAPIException)
		{
			// OZAPIException is rethrown unchanged after zskZ.Finalize, while the IOException
			// handler below also finalizes the stream and then rewraps the error with the item's
			// category path.
			zskZ.Finalize(stream);
			throw;
		}
		catch(System.IO.IOException)
		{
			zskZ.Finalize(stream);
			throw new OZAPIException("IO error occurred during handling item file; " + OZString.MakeCategoryPath(categoryName, itemName));
		}
	}
	/// <summary>
	/// Writes an int count, then for each ODI its UTF name, an int byte length and that many
	/// payload bytes, and rewinds the stream before returning it.
	/// </summary>
	private System.IO.MemoryStream getSDM(zdfZ[] odis, System.Collections.IDictionary formParams, System.Collections.IDictionary odiParams, String formName, String formCategoryName)
	{
		MemoryStream dkey = new MemoryStream();
		OZDataStream dkeyStream = new OZDataStream(dkey);
		int f;
		dkeyStream.WriteInt(f = OZCollection.GetLength(odis));
		for(int i = 0; i < f; ++i)
		{
			String odiName = lookupODI(odis[i]);
			String categoryName = lookupCategory(odis[i]);
			dkeyStream.WriteUTF(odis[i].Name);
			if(odis[i].IsFXData)
			{
				getParameters(formName, formCategoryName, OZItemType.OZR, odis[i], formParams, odiParams);
				MemoryStream fxdt = new MemoryStream();
				getSDM(odis[i], odis[i].Parameters, odis[i].Name, fxdt);
				// The nested getSDM leaves fxdt flushed and rewound, so its whole length is
				// written and then copied.
				dkeyStream.WriteInt((int)fxdt.Length);
				zskZ.Transfer(fxdt, dkeyStream);
			}
			else
			{
				OZParameter[] parameters = getParameters(odis[i].Name, odiName, categoryName, formParams, odiParams);
				ClientDataModule dm = dataClient.GetDataModule(odiName, categoryName, parameters, true, true, DefaultModuleType, new String[0], new OZMaxRow[0], dataModuleType);
				dkeyStream.WriteInt((int)dm.CalculateStreamSize());
				dm.Write(dkeyStream);
			}
		}
		dkeyStream.Flush();
		dkey.Position = 0;
		return dkey;
	}
	/// <summary>
	/// Redirect keys are the ODI's Name, not its file name, and without a redirect the stored
	/// ODIName and CategoryName are used.
	/// </summary>
	private String lookupODI(zdfZ odi)
	{
		String alias = (String)redirects[odi.Name];
		if(alias != null)
		{
			return OZString.ExtractRight(alias, "/");
		}
		else
		{
			return odi.ODIName;
		}
	}
	private String lookupCategory(zdfZ odi)
	{
		String alias = (String)redirects[odi.Name];
		if(alias != null)
		{
			return OZString.TrimRight(alias, "/");
		}
		else
		{
			return odi.CategoryName;
		}
	}
	/// <summary>
	/// Parameter definitions come straight from the ODI item through zdcZ.ParseParameters before
	/// the overlay, and the item stream is disposed afterwards.
	/// </summary>
	private OZParameter[] getParameters(String odiName, String itemName, String categoryName, System.Collections.IDictionary formParams, System.Collections.IDictionary odiParams)
	{
		using(Stream stream = repository.GetItemDirectly(itemName, OZItemType.ODI, categoryName))
		{
			return getParameters(odiName, zdcZ.ParseParameters(stream, OZItemType.ODI), formParams, odiParams);
		}
	}
	/// <summary>
	/// For FX ODIs the defaults are the form's parameters prefixed by the ODI name and a dot, with
	/// that prefix cut off the keys in place, so "fx1.id" under ODI "fx1" becomes "id". Other ODIs
	/// use their own defaults without any redirect lookup.
	/// </summary>
	private void getParameters(String reportName, String categoryName, OZItemType itemType, zdfZ odiInfo, System.Collections.IDictionary formParams, System.Collections.IDictionary odiParams)
	{
		OZParameter[] odiParameters = null;
		if(odiInfo.IsFXData)
		{
			OZParameter[] formParameters = dataClient.GetDefaultParameters(reportName, OZItemType.OZR, categoryName);
			System.Collections.IList parentParameters = new System.Collections.ArrayList();
			String fxName = odiInfo.Name + ".";
			for(int i = 0; i < formParameters.Length; ++i)
			{
				if(formParameters[i].Key.StartsWith(fxName))
				{
					formParameters[i].Key = formParameters[i].Key.Substring(fxName.Length);
					parentParameters.Add(formParameters[i]);
				}
			}
			odiParameters = OZParameter.ToArray(parentParameters);
		}
		else
		{
			odiParameters = dataClient.GetDefaultParameters(odiInfo.ODIName, OZItemType.ODI, odiInfo.CategoryName);
		}
		odiInfo.Parameters = getParameters(odiInfo.Name, odiParameters, formParams, odiParams);
	}
	/// <summary>
	/// Overlays values in place and returns the same array. The ODI's dictionary, keyed by name
	/// without extension, is used when present, and formParams are used only when it is absent,
	/// never merged, while a null value keeps the default. So odiParams {sales: {region: east}}
	/// sets region for "sales.odi" and ignores any form value for region.
	/// </summary>
	private OZParameter[] getParameters(String odiName, OZParameter[] parameters, System.Collections.IDictionary formParams, System.Collections.IDictionary odiParams)
	{
		System.Collections.IDictionary parentParam = (System.Collections.IDictionary)odiParams[OZString.TrimExtension(odiName, OdiExtension)];
		if(parentParam == null)
		{
			parentParam = formParams;
		}
		for(int j = OZCollection.GetLength(parameters) - 1; j >= 0; j--)
		{
			String value = (String)parentParam[parameters[j].Key];
			if(value != null)
			{
				parameters[j].Value = value;
			}
		}
		return parameters;
	}
	public Stream GetOZD(String itemName, String categoryName)
	{
		assert(itemName, categoryName);
		MemoryStream formInBin = new MemoryStream(getForm(itemName, categoryName, OZItemType.OZR));
		MemoryStream dkey = getSDM(zgfZ.ParseOZR(formInBin, UseUnicodeCharSet, categoryName, itemName), formParameters, odiParameters, itemName, categoryName);
		MemoryStream document = new MemoryStream();
		MemoryStream docpara = new MemoryStream();
		zlbZ dmkutsu = new zlbZ();
		// ParseOZR has already read formInBin, so it is rewound before zlbZ writes it.
		formInBin.Position = 0;
		dmkutsu.Write(document, formInBin);
		MemoryStream reportParams = new MemoryStream();
		zsdZ.MakeReportParameters(formParameters, reportParams);
		dmkutsu.Write(docpara, reportParams);
		MemoryStream result = new MemoryStream();
		zefZ header = new zefZ("OZD");
		header.SetVersion(3, 0, 0, 1);
		header.DescriptionText = "VALNOLIN Document File";
		header.WriteHeader(result);
		zfbZ reportHeader = new zfbZ();
		reportHeader.MemoAllowed = memoAllowed;
		reportHeader.SetParameter(docpara);
		reportHeader.SetInput(document, dkey);
		reportHeader.SetModification(new MemoryStream());
		reportHeader.Save(result, password);
		result.Position = 0;
		return result;
	}
	private void getSDM(zdfZ odi, OZParameter[] parameters, String key, Stream @out)
	{
		if(odi.IsFXData)
		{
			WebRequest request = WebRequest.Create(odi.FXURL);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			int length = OZCollection.GetLength(parameters);
			StringBuilder dataBuilder = new StringBuilder();
			// CharSet "base64/utf-8" becomes "BASE64/UTF-8", sets base64 and leaves "UTF-8",
			// whereas a bare "BASE64/" fails the length test and stays whole.
			String charset = odi.CharSet.ToUpper();
			bool base64 = false;
			if(charset.Length > 7 && charset.StartsWith("BASE64/"))
			{
				base64 = true;
				charset = charset.Substring(7);
			}
			Encoding encoding = OZString.GetEncoding(charset);
			for(int i = 0; i < length; ++i)
			{
				if(i > 0)
				{
					dataBuilder.Append('&');
				}
				// Keys use the charset's encoding. Values use the default encoding when charset is
				// empty, base64 of the charset bytes followed by URL-encoding when the prefix was
				// present, and otherwise the charset encoding.
				dataBuilder.Append(HttpUtility.UrlEncode(parameters[i].Key, encoding)).Append('=');
				if(OZString.AreNullOrEmpty(charset))
				{
					dataBuilder.Append(HttpUtility.UrlEncode(parameters[i].Value));
				}
				else if(base64)
				{
					dataBuilder.Append(HttpUtility.UrlEncode(Convert.ToBase64String(encoding.GetBytes(parameters[i].Value))));
				}
				else
				{
					dataBuilder.Append(HttpUtility.UrlEncode(parameters[i].Value, encoding));
				}
			}
			// The body holds only URL-encoded ASCII, so its character count equals the UTF-8 byte
			// count written below.
			request.ContentLength = dataBuilder.Length;
			byte[] data = Encoding.UTF8.GetBytes(dataBuilder.ToString());
			using(Stream output = request.GetRequestStream())
			{
				output.Write(data, 0, data.Length);
			}
			using(HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			{
				using(Stream input = response.GetResponseStream())
				{
					zskZ.Transfer(input, @out);
				}
			}
		}
		else
		{
			OZDataStream dout = new OZDataStream(@out);
			dout.WriteString(key);
			dout.WriteBoolean(true);
			ClientDataModule dm = dataClient.GetDataModule(lookupODI(odi), lookupCategory(odi), parameters, true, true, DefaultModuleType, new String[0], new OZMaxRow[0], dataModuleType);
			dm.Write(dout);
			dout.Flush();
		}
		@out.Flush();
		@out.Position = 0;
	}
	/// <summary>
	/// The same item may be added more than once, and each entry gets its own base path index in
	/// GetOZD.
	/// </summary>
	public ReportInfo AddReport(String categoryName, String itemName)
	{
		assert(itemName, categoryName);
		ReportInfo info = new ReportInfo(categoryName, itemName);
		reports.Add(info);
		return info;
	}
	public IReportInfo AddReport(String categoryName, String itemName, String displayName)
	{
		ReportInfo info = AddReport(categoryName, itemName);
		info.DisplayName = displayName;
		return info;
	}
	/// <summary>
	/// Handles each report in this order: form, parameters for all ODIs, object streams, data
	/// files, URL caches, then config files; the root startup lists every base path joined by ";".
	/// </summary>
	public void GetOZD(Stream @out)
	{
		if(OZCollection.IsNullOrEmpty(reports))
		{
			throw new OZAPIException("No report entry is registered. Call AddReport(string,string) in advance. ");
		}
		zrdZ outputer = new zrdZ();
		System.Collections.ArrayList items = new System.Collections.ArrayList();
		MemoryStream client = new MemoryStream();
		int i = 0;
		foreach (ReportInfo report in reports)
		{
			String[] urls = OZCollection.ToStringArray(report.URLs);
			String basePath = zsdZ.MakeBase(i++, report.ItemName);
			items.Add(basePath);
			Stream container = new MemoryStream(getForm(report.ItemName, report.CategoryName, OZItemType.OZR));
			outputer.PutFile(report.CategoryName, report.ItemName, container);
			container.Position = 0;
			zdfZ[] odis = zgfZ.ParseOZR(container, UseUnicodeCharSet, report.CategoryName, report.ItemName);
			// Parameters are resolved first because the following loops read item.Parameters to
			// build data keys and POST bodies.
			foreach (zdfZ item in odis)
			{
				getParameters(report.ItemName, report.CategoryName, OZItemType.OZR, item, report.FormParameters, report.ODIParameters);
			}
			foreach (zdfZ item in odis)
			{
				if(item.IsFXData)
				{
					// Values are two-slot arrays of URL then charset from AddFrameworkURL, and
					// without one the FX ODI keeps what the form gave; FX ODIs get no object
					// stream.
					object urlData = report.FrameworkURL[item.Name];
					if(urlData != null)
					{
						item.FXURL = ((String[])urlData)[0];
						item.CharSet = ((String[])urlData)[1];
					}
					continue;
				}
				// The content comes from the redirected ODI but is filed under the original
				// category and ODIName.
				Stream stream = repository.GetOdiObjstream(lookupODI(item), lookupCategory(item));
				client.SetLength(0L);
				zskZ.DecompressZip(stream, client);
				stream.Close();
				outputer.PutFile(item.CategoryName, "@" + item.ODIName + "_obj_stream", client);
			}
			foreach (zdfZ item in odis)
			{
				// Non-FX names derive from ODIName and parameter values, so equal parameters share
				// a file, while FX data is keyed by Name and kept under the report's base path.
				String name = (item.IsFXData ? item.Name : zsdZ.MakeSDMKey(item.ODIName, item.Parameters));
				String dkeyName = zsdZ.MakeSDMFileName(name, item.IsFXData);
				client.SetLength(0L);
				getSDM(item, item.Parameters, name, client);
				if(item.IsFXData)
				{
					outputer.PutFile(basePath + "/usescheduleddata", dkeyName, client);
				}
				else
				{
					outputer.PutFile(item.CategoryName, dkeyName, client);
				}
			}
			for(int j = 0; j < urls.Length; ++j)
			{
				client.SetLength(0L);
				getFile(urls[j], client);
				outputer.PutFile(basePath + "/ra_cache", j.ToString(), client);
			}
			client.SetLength(0L);
			client.Position = 0;
			zsdZ.MakeRAConf(report.CategoryName, report.ItemName, basePath, odis, urls, client);
			outputer.PutFile(basePath, "ra.conf", client);
			client.SetLength(0L);
			zsdZ.MakeReportParameters(report.FormParameters, client);
			outputer.PutFile(basePath, "report.param", client);
			client.SetLength(0L);
			zsdZ.MakeReportODIParameters(ref odis, client);
			outputer.PutFile(basePath, "report.odiparam", client);
			client.SetLength(0L);
			zsdZ.MakeFormPassword(client);
			outputer.PutFile(basePath, "report.formpass", client);
			if(repository != null && repository.IsEform)
			{
				MemoryStream tempStream = new MemoryStream();
				OZDataStream tempOutput = new OZDataStream(tempStream);
				tempOutput.WriteInt(2002);
				tempOutput.WriteInt(0);
				byte[] formTemp = tempStream.ToArray();
				tempStream.Close();
				MemoryStream tempContent = new MemoryStream(formTemp);
				outputer.PutFile(basePath, "report.input", tempContent);
				tempContent.Close();
			}
			client.SetLength(0L);
			// Only a use_ozd_parameter value equal to "false", ignoring case, turns this flag off.
			zsdZ.MakeStartup(report.CategoryName, report.ItemName, report.DisplayName, ref odis, !OZString.EqualsIgnoreCase("false", report.GetPropertiesValue("use_ozd_parameter")), repository.MultiScreenLicense, client);
			outputer.PutFile(basePath, "startup.conf", client);
		}
		client.SetLength(0L);
		zsdZ.MakeRootStartup(OZString.ToString(";", items), password, memoAllowed, client);
		outputer.PutFile("/@oz_system/ozreport3.0", "startup.conf", client);
		outputer.Save(@out, password);
	}
	/// <summary>
	/// Replaces all registered reports with a single one built from the exporter-level form and ODI
	/// parameters plus the given URLs, then runs the container export.
	/// </summary>
	public void GetOZD(Stream @out, String itemName, String categoryName, params String[] urls)
	{
		reports.Clear();
		IReportInfo info = AddReport(categoryName, itemName);
		foreach (System.Collections.DictionaryEntry entry in formParameters)
		{
			info.AddParameter((String)entry.Key, (String)entry.Value);
		}
		foreach (System.Collections.DictionaryEntry entry in odiParameters)
		{
			String key = (String)entry.Key;
			System.Collections.IDictionary param = (System.Collections.IDictionary)entry.Value;
			foreach (System.Collections.DictionaryEntry procRangeParam in param)
			{
				info.AddODIParameter(key, (String)procRangeParam.Key, (String)procRangeParam.Value);
			}
		}
		info.AddURL(urls);
		GetOZD(@out);
	}
	/// <summary>
	/// Exports an OZA item with the ODIs registered by the four-argument AddODIParameter. Each ODI
	/// gets redirected defaults, an object stream and one data file per parameter set, with putted
	/// preventing equal sets from being written twice.
	/// </summary>
	public void GetOZU(Stream target, string itemName, string categoryName, params string[] urls)
	{
		assert(itemName, categoryName);
		zrdZ outputer = new zrdZ();
		String basePath = zsdZ.MakeOZUBase(itemName);
		Stream container = new MemoryStream(getForm(itemName, categoryName, OZItemType.OZA));
		System.Collections.IDictionary putted = new System.Collections.Hashtable();
		outputer.PutFile(categoryName, itemName, container);
		MemoryStream client = new MemoryStream();
		zdfZ[] items = new zdfZ[odiInfos.Count];
		odiInfos.CopyTo(items, 0);
		for(int i = 0; i < items.Length; ++i)
		{
			items[i].Parameters = dataClient.GetDefaultParameters(lookupODI(items[i]), OZItemType.ODI, lookupCategory(items[i]));
			client.SetLength(0L);
			Stream stream = repository.GetOdiObjstream(lookupODI(items[i]), lookupCategory(items[i]));
			zskZ.DecompressZip(stream, client);
			stream.Close();
			outputer.PutFile(items[i].CategoryName, "@" + items[i].ODIName + "_obj_stream", client);
			// Each four-argument AddODIParameter call fills this list for its name, so no
			// registered entry lacks one.
			System.Collections.IList parms = (System.Collections.IList)odiParameterLists[items[i].Name];
			for(int j = 0; j < parms.Count; ++j)
			{
				System.Collections.IDictionary items2Params = (System.Collections.IDictionary)parms[j];
				// An empty dictionary falls back to the defaults fetched above.
				OZParameter[] current = OZCollection.IsNullOrEmpty(items2Params) ? items[i].Parameters : OZParameter.Load(items2Params);
				String key = zsdZ.MakeSDMKey(items[i].Name, current);
				String name = zsdZ.MakeSDMFileName(key);
				String idx = OZString.MakeCategoryPath(items[i].CategoryName, name);
				Object check = putted[idx];
				if(check == null)
				{
					client.SetLength(0L);
					getSDM(items[i], current, key, client);
					outputer.PutFile(items[i].CategoryName, name, client);
					putted[idx] = "";
				}
			}
		}
		for(int i = 0; urls != null && i < urls.Length; ++i)
		{
			client.SetLength(0L);
			getFile(urls[i], client);
			outputer.PutFile(basePath + "/ra_cache", i.ToString(), client);
		}
		client.SetLength(0L);
		zsdZ.MakeRAConf(categoryName, itemName, basePath, items, urls, client);
		outputer.PutFile(basePath, "ra.conf", client);
		client.SetLength(0L);
		zsdZ.MakeApplicationParameters(ref applicationParameters, client);
		outputer.PutFile(basePath, "application.param", client);
		client.SetLength(0L);
		zsdZ.MakeOZUStartup(categoryName, itemName, client);
		outputer.PutFile(basePath, "startup.conf", client);
		client.SetLength(0L);
		zsdZ.MakeOZURootStartup(basePath, client);
		outputer.PutFile("/@oz_system/ozapplication3.0", "startup.conf", client);
		outputer.Save(target, password);
	}
	public OZReportParameter GetOZReportParameter(String category, String reportName)
	{
		assert(reportName, category);
		Stream requestStream = new MemoryStream(getForm(reportName, category, OZItemType.OZR));
		if(requestStream == null)
		{
			throw new OZCPException("OZR data is null.");
		}
		else
		{
			return zgfZ.GetOZReportParameter(requestStream, UseUnicodeCharSet, category, reportName);
		}
	}
	public oz.framework.odm.OZParameter[] GetODIParameter(String category, String odiName)
	{
		assert(odiName, category);
		OZParameter[] ozdParameters = dataClient.GetDefaultParametersEx(odiName, OZItemType.ODI, category);
		return zdfZ.ConvertParam(ozdParameters);
	}
	/// <summary>
	/// Passes this exporter to ParseOZQ, and the item stream goes to zskZ.Finalize whether parsing
	/// returns or throws.
	/// </summary>
	public OZODIItem[] GetOZQReportParameter(String category, String ozqItemName)
	{
		assert(ozqItemName, category);
		Stream stream = null;
		try
		{
			stream = repository.GetItemDirectly(ozqItemName, OZItemType.DEFAULT, category);
			return zgfZ.ParseOZQ(stream, this);
		}
		finally
		{
			zskZ.Finalize(stream);
		}
	}
	public OZDataSetInfo[] GetReportDataSetInfo(String category, String reportName)
	{
		assert(reportName, category);
		return dataClient.GetReportDataSetInfo(category, reportName);
	}
	private void getFile(String location, Stream @out)
	{
		long position = @out.Position;
		// Uri.UriSchemeHttp is "http", which is also a prefix of "https", so HTTPS locations take
		// this branch too, and both branches make the same request.
		if(OZString.StartsWith(location, Uri.UriSchemeHttp, true))
		{
			// HTTPでの取得
			using(WebResponse response = WebRequest.Create(location).GetResponse())
			using(Stream input = response.GetResponseStream())
			{
				zskZ.Transfer(input, @out);
			}
		}
		else if(OZString.StartsWith(location, Uri.UriSchemeHttps, true))
		{
			// HTTPSでの取得
			using(WebResponse response = WebRequest.Create(location).GetResponse())
			using(Stream input = response.GetResponseStream())
			{
				zskZ.Transfer(input, @out);
			}
		}
		else if(OZString.StartsWith(location, "ozp://", true))
		{
			// ozp[カテゴリ]:[アイテム]での取得
			String categoryName;
			String itemName;
			// The scheme is cut off and the remainder is split into category and item for a
			// DEFAULT-type repository read.
			location = OZString.MakeCategoryPath(OZString.ExtractRight(location, "ozp://"));
			OZString.Split(location, out categoryName, out itemName);
			Stream stream =  repository.GetItemDirectly(itemName, OZItemType.DEFAULT, categoryName);
			zskZ.Transfer(stream, @out);
		}
		else
		{
			if(OZString.StartsWith(location, "file://", true))
			{
				location = location.Substring(7);
			}
			// ローカルファイルから取得
			Stream stream = OZFile.OpenFile(location);
			try
			{
				zskZ.Transfer(stream, @out);
			}
			finally
			{
				if(stream != null)
				{
					((IDisposable)stream).Dispose();
				}
			}
		}
		@out.Position = position;
	}
}

/// <summary>
/// Holds per-report settings read by the container GetOZD, and every collection is created in the
/// constructor, so FormParameters, URLs and ODIParameters are never null.
/// </summary>
internal class ReportInfo : IReportInfo
{
	private String itemName;
	private String categoryName;
	private String displayName;
	private System.Collections.IDictionary formParameters;
	private System.Collections.IDictionary odiParameters;
	private System.Collections.IDictionary properties;
	private System.Collections.IDictionary frameworkUrls;
	private System.Collections.ArrayList urls;
	internal ReportInfo(String categoryName, String itemName)
	{
		this.categoryName = categoryName;
		this.itemName = itemName;
		formParameters = new System.Collections.Hashtable();
		odiParameters = new System.Collections.Hashtable();
		properties = new System.Collections.Hashtable();
		urls = new System.Collections.ArrayList();
		frameworkUrls = new System.Collections.Hashtable();
	}
	public String ItemName
	{
		set {
			itemName = value;
		}
		get {
			return itemName;
		}
	}
	public String CategoryName
	{
		set {
			categoryName = value;
		}
		get {
			return categoryName;
		}
	}
	public String DisplayName
	{
		set {
			displayName = value;
		}
		get {
			return displayName;
		}
	}
	/// <summary>
	/// Null or empty input is ignored, while order and duplicates are kept, and each URL's position
	/// becomes its ra_cache file name.
	/// </summary>
	public void AddURL(params String[] urls)
	{
		if(!OZCollection.IsNullOrEmpty(urls))
		{
			this.urls.AddRange(urls);
		}
	}
	public void AddParameter(String key, String value)
	{
		if(OZString.IsNullOrEmpty(key))
		{
			throw new ArgumentNullException("key", "Parameter name should not be null. ");
		}
		formParameters[key] = value;
	}
	/// <summary>
	/// Trimming ".odi" lets keys match the exporter's name-without-extension lookup; a dictionary
	/// per ODI is created on first use, and repeated keys overwrite earlier values.
	/// </summary>
	public void AddODIParameter(String odiName, String key, String value)
	{
		if(OZString.IsNullOrEmpty(odiName))
		{
			throw new ArgumentNullException("odiName", "ODI name should not be null. ");
		}
		if(OZString.IsNullOrEmpty(key))
		{
			throw new ArgumentNullException("key", "Parameter name should not be null. ");
		}
		OZString.TrimExtension(ref odiName, ".odi");
		if (!odiParameters.Contains(odiName))
		{
			odiParameters.Add(odiName, new System.Collections.Hashtable());
		}
		((System.Collections.IDictionary)odiParameters[odiName])[key] = value;
	}
	public void AddProperties(String key, String value)
	{
		if(OZString.IsNullOrEmpty(key))
		{
			throw new ArgumentNullException("key", "Properties name should not be null. ");
		}
		properties[key] = value;
	}
	internal System.Collections.IDictionary FormParameters
	{
		get {
			return formParameters;
		}
	}
	internal System.Collections.IList URLs
	{
		get {
			return urls;
		}
	}
	internal System.Collections.IDictionary ODIParameters
	{
		get {
			return odiParameters;
		}
	}
	internal System.Collections.IDictionary GetODIParameters(String odiName)
	{
		return (System.Collections.IDictionary)odiParameters[odiName];
	}
	internal String GetPropertiesValue(String key)
	{
		return (String)properties[key];
	}
	/// <summary>
	/// A repeated fxName overwrites both slots of its existing array, with slot 0 holding the URL
	/// and slot 1 the charset.
	/// </summary>
	public void AddFrameworkURL(String fxName, String url, String charset)
	{
		if (!frameworkUrls.Contains(fxName))
		{
			frameworkUrls.Add(fxName, new String[2]);
		}
		((String[])frameworkUrls[fxName])[0] = url;
		((String[])frameworkUrls[fxName])[1] = charset;
	}
	public System.Collections.IDictionary FrameworkURL
	{
		get {
			return frameworkUrls;
		}
	}
}
