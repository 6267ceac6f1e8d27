/*
 * Turns a posted export request into a file download served over HttpListener. The constructor
 * reads doc.cnt, the 1-based ozd/param pairs and zip.encoding from the posted values.
 * get_param_map builds a viewer parameter map in which the first document uses bare keys and each
 * later one a "childN." prefix, plus viewer.childcount. MakeExport adds fixed silent-export
 * settings to such a map, calls OZReportAPI.runToServer from the OZWPFViewer assembly by
 * reflection, and writes the one matching output file, or a ZIP of several, to the response. Any
 * failure in MakeExport is answered with a 404 that carries the exception message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;

using oz.util;
using oz.util.json;
using oz.framework.log;
using oz.server;
using OZHttpUtils = IOUtil;
using ICSharpCode.SharpZipLib.Zip;

internal class ServerExport {
    private HttpListenerContext context;

    private string[] documents;
    private string[] documentParams;

    private oz.server.OZIISPage iisPage;

    private Dictionary<String, String> postParams;
    /// <summary>
    /// Read from zip.encoding; CompressZip marks entry names as Unicode only when this value equals
    /// "UTF-8", ignoring case.
    /// </summary>
    private string zipEncoding = string.Empty;

    internal static readonly OZLog log = OZLogManager.GetLogger("OZExport");
    private static String zipEncodingKey = "zip.encoding";

    /// <summary>
    /// Parsing happens in the constructor, so an invalid request throws HttpException before any
    /// export work starts.
    /// </summary>
    internal ServerExport(HttpListenerContext context, Dictionary<String, String> postParams) {
        this.context = context;
        this.postParams = postParams;
        ParseParameters();
    }

    internal void ParseParameters() {
        // A missing doc.cnt gives an empty string from GetDictionary, and a count of zero is
        // rejected as absent.
        int cnt = OZString.ParseInt(GetDictionary(postParams, "doc.cnt"), 0);
        if (cnt == 0) {
            throw new HttpException("The \"doc.cnt\" parameter not found.");
        }
        // Each document needs at least an ozd entry and a param entry, so a count larger than the
        // number of posted entries cannot be met.
        if (cnt < 0 || cnt > postParams.Count) {
            throw new HttpException("Document parameters not found.");
        }
        documents = new string[cnt];
        documentParams = new string[cnt];
        zipEncoding = GetDictionary(postParams, zipEncodingKey);
        // Keys are 1-based: doc.cnt=2 needs non-empty ozd1, param1, ozd2 and param2, and the
        // params are checked after trimming.
        for (int i = 0; i < cnt; i++) {
            documents[i] = GetDictionary(postParams, "ozd" + (i + 1));
            documentParams[i] = GetDictionary(postParams, "param" + (i + 1)).Trim();
            if (OZString.IsNullOrEmpty(documents[i]) || OZString.IsNullOrEmpty(documentParams[i])) {
                throw new HttpException("Document parameters not found.");
            }
        }
    }

    internal System.Collections.Hashtable get_param_map() {
        System.Collections.Hashtable paramMap = new System.Collections.Hashtable();
        // Document 0 is the main report with bare keys. Document i (i ≥ 1) gets "child" + i + "."
        // keys, so the second document's ["a","1"] becomes child1.a=1 next to
        // child1.connection.openfile.
        for (int i = 0; i < documents.Length; i++) {
            if (i == 0) {
                paramMap.Add("connection.openfile", MakeOZBinaryURL(documents[i]));
            } else {
                paramMap.Add(childPrefix + i + ".connection.openfile", MakeOZBinaryURL(documents[i]));
            }
            JSONArray jAry = new JSONArray(documentParams[i]);
            // The JSON array is read as flat pairs: even positions hold names and odd positions
            // hold their values. Hashtable.Add throws on a repeated key, so a param naming
            // connection.openfile for the same document fails.
            for (int s = 0; s < jAry.length(); s = s + 2) {
                if (i == 0) {
                    paramMap.Add(jAry.get(s).ToString(), jAry.get(s + 1).ToString());
                } else {
                    paramMap.Add(childPrefix + i + "." + jAry.get(s).ToString(), jAry.get(s + 1).ToString());
                }
            }
        }
        // One less than the document count, e.g. "2" for three documents; MakeExport reads this
        // key to add per-child export paths.
        paramMap.Add("viewer.childcount", (documents.Length - 1) + "");
        return paramMap;
    }

    /// <summary>
    /// The source is Base64 document content. Decoding happens outside the try, so a
    /// FormatException from bad input leaves without being logged here. The decoded bytes go to
    /// OZReportAPI.MakeOZBinaryURL, and the returned string becomes a connection.openfile value.
    /// </summary>
    private String MakeOZBinaryURL(String source) {
        String keyUri = "";
        byte[] data = null;

        // base64 - decode 처리
        data = System.Convert.FromBase64String(source);
        try {
            // The type name is matched ignoring case, a missing type throws instead of returning
            // null, and a new API instance is created on every call.
            Type cls = zWjZ.AssemblyManager.Assemblies["OZWPFViewer"].Assembly.GetType("oz.api.OZReportAPI", true, true);
            object report = Activator.CreateInstance(cls);
            MethodInfo mi = cls.GetMethod("MakeOZBinaryURL", new Type[] { typeof(byte[]) });
            if (mi == null) {
                log.Debug("MakeOZBinaryURL is Null");
            }
            keyUri = (string)mi.Invoke(report, new System.Object[] { data });
        }
        catch (Exception e) {
            log.Error(e.Message, e);
            throw e;
        }
        log.Debug("sourceKey=" + keyUri);
        return keyUri;
    }


    /// <summary>
    /// Any exception while adding the three cache headers is swallowed, so the download still goes
    /// ahead.
    /// </summary>
    private void NoCache(HttpListenerResponse Response) {
        try {
            Response.AppendHeader("Cache-Control", "no-cache, no-store, must-revalidate"); // HTTP 1.1.
            Response.AppendHeader("Pragma", "no-cache"); // HTTP 1.0.
            Response.AppendHeader("Expires", "0"); // Proxies.
        }
        catch (Exception) {

        }

    }

    //HTML,MHTML,PDF,DOC,XLS,PPT,HWP,TIF,JPG,GIF,TXT,PNG,SVG
    internal void MakeExport(Hashtable expMap) {
        try {
            // These fixed settings run the viewer without dialogs or a progress bar. They are
            // added first, so an expMap entry with one of the same keys makes Add throw and the
            // request ends in the 404 path.
            Hashtable paramMap = new Hashtable();
            String saveFileName = (String)expMap["export.filename"];
            String fileExt = (String)expMap["export.format"];
            paramMap.Add("export.path", "C:/");
            paramMap.Add("information.debug", "debug");

            String savePath = @"C:\" + saveFileName;

            paramMap.Add("export.mode", "silent");
            paramMap.Add("export.confirmsave", "false");
            paramMap.Add("applet.mode", "export");
            paramMap.Add("applet.useprogressbar", "false");
            paramMap.Add("applet.allowmultiframe", "true");
            paramMap.Add("applet.showerrormessage", "false");
            paramMap.Add("viewer.errorcommand", "true");

            if (expMap.ContainsKey("viewer.childcount")) {
                int ChildCount = 0;
                try {
                    // A null childcount string converts to 0, so no child paths are added.
                    ChildCount = Convert.ToInt32((string)expMap["viewer.childcount"]);
                } catch (ArgumentException) {
                    ChildCount = 0;
                }

                String prefix = "child";
                // Children are numbered from 1, matching the child1, child2 prefixes that
                // get_param_map writes.
                for (int i = 0; i < ChildCount; i++) {
                    prefix = "child" + (i + 1);

                    paramMap.Add(prefix + ".export.path", "C:/");

                }
            }
            System.Collections.IEnumerator objs = expMap.Keys.GetEnumerator();
            while (objs.MoveNext()) {
                String key = (String)objs.Current;
                paramMap.Add(key, expMap[key].ToString());
            }
            objs = paramMap.Keys.GetEnumerator();
            while (objs.MoveNext()) {
                String key = (String)objs.Current;
                log.Debug(key + "=" + paramMap[key].ToString());
            }
            Hashtable retVal = null;


            log.Debug("OZ Report api server start.");
            retVal = ExecuteOZWPFViewer(paramMap, log, context);
            log.Debug("OZ Report api server finish.");

            // retVal maps output file names to their bytes. CompressZip and the loop below both
            // pick the keys that end in the requested format, so they agree on the count.
            byte[] reader = CompressZip(retVal, fileExt);

            objs = retVal.Keys.GetEnumerator();
            ArrayList cntKey = new ArrayList();
            while (objs.MoveNext()) {
                String key = (String)objs.Current;
                if (key.EndsWith(fileExt)) {
                    cntKey.Add(key);
                }
            }
            // Several outputs turn the download into a ZIP: "report.pdf" with two keys ending in
            // "pdf" is sent as "report.zip" with type application/zip. A file name without a dot
            // makes Substring throw here or below, which ends in the 404 response.
            if (cntKey.Count > 1) {
                saveFileName = saveFileName.Substring(0, saveFileName.LastIndexOf(".")) + ".zip";
                fileExt = "zip";
            }

            String client = context.Request.UserAgent;

            String conentType = GetConentType(fileExt);
            // Lowercases only the extension, so "Report.PDF" becomes "Report.pdf".
            int tokenIndex = saveFileName.LastIndexOf(".") + 1;
            String fileExtValue = saveFileName.Substring(tokenIndex);
            saveFileName = saveFileName.Substring(0, tokenIndex - 1) + "." + fileExtValue.ToLower();

            client = GetClient(client);

            // A posted OZ-Content-Disposition-Type value such as inline replaces the attachment
            // default.
            String contentDisposition = GetDictionary(postParams, "OZ-Content-Disposition-Type");
            if (OZString.IsNullOrEmpty(contentDisposition)) {
                contentDisposition = "attachment";
            }

            this.NoCache(context.Response);
            context.Response.ContentType = conentType;
            // UTF-8 URL encoding keeps non-ASCII names intact in the header; spaces become '+'.
            saveFileName = System.Web.HttpUtility.UrlEncode(saveFileName, System.Text.Encoding.UTF8);
            if (client.IndexOf("MSIE\t5.5") > -1) {
                context.Response.AddHeader("Content-Disposition", "filename=" + saveFileName + ";");
            } else if (client.IndexOf("MSIE") > -1) {
                context.Response.AddHeader("Content-Disposition",   contentDisposition + ";\tfilename=" + saveFileName + ";");
            } else {
                context.Response.AddHeader("Content-Disposition", contentDisposition + ";\tfilename=" + saveFileName + ";");
            }

            context.Response.OutputStream.Write(reader, 0, reader.Length);
            log.Debug("write Item size = " + reader.Length);
        }
        catch (Exception e) {
            // Errors are not rethrown; the caller sees only a 404 response from
            // OZHttpUtils.SendMessage whose body is the exception message.
            log.Error("ServerExport Error :" + e.Message);

            OZHttpUtils.SendMessage(context.Response, HttpStatusCode.NotFound, e.Message);
        }
    }

    /// <summary>
    /// Returns an empty string for an absent key, so callers test for emptiness rather than null.
    /// </summary>
    private String GetDictionary(Dictionary<String, String> dictionary, String key) {
        String val = string.Empty;
        if (dictionary.ContainsKey(key)) {
            val = dictionary[key];
        }
        return val;
    }

    /// <summary>
    /// Reduces a User-Agent to "MSIE 5.5", to "MSIE" for other MSIE or Trident strings, or else to
    /// an empty string.
    /// </summary>
    private String GetClient(String strClient) {
        if (strClient.IndexOf("MSIE 5.5") > -1) {
            strClient = "MSIE 5.5";
        } else if (strClient.IndexOf("MSIE") >= 0 || strClient.IndexOf("Trident") >= 0) { // IE10이하 : "MSIE" , IE11 : "Trident" 
            strClient = "MSIE";
        } else {
            strClient = "";
        }

        return strClient;
    }

    /// <summary>
    /// Invokes runToServer(object, object, object, object) with a null first argument, the
    /// parameter map, the logger and the listener context. The returned Hashtable is the
    /// name-to-bytes map that MakeExport reads.
    /// </summary>
    private Hashtable ExecuteOZWPFViewer(Hashtable param, OZLog cat, HttpListenerContext context) {
        Type cls = zWjZ.AssemblyManager.Assemblies["OZWPFViewer"].Assembly.GetType("oz.api.OZReportAPI", true, true);
        object report = Activator.CreateInstance(cls);
        MethodInfo mi = cls.GetMethod("runToServer", new Type[] { typeof(object), typeof(object), typeof(object), typeof(object) });
        return (System.Collections.Hashtable)mi.Invoke(report, new object[] { null, param, cat, context });
    }
    /// <summary>
    /// Keys are matched with case-sensitive EndsWith against the format string.
    /// </summary>
    private byte[] CompressZip(Hashtable retVal, String fileExt) {
        System.Collections.IEnumerator objs = retVal.Keys.GetEnumerator();
        ArrayList cntKey = new ArrayList();
        while (objs.MoveNext()) {
            String key = (String)objs.Current;
            if (key.EndsWith(fileExt)) {
                cntKey.Add(key);
            }
        }

        // Exactly one match is returned as raw bytes; zero matches fall through and produce an
        // empty ZIP archive.
        if (cntKey.Count == 1) {
            return (byte[])retVal[cntKey[0].ToString()];
        }
        else
        {

            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                ZipEntry entry = null;
                ZipOutputStream zipStream = null;
                zipStream = new ZipOutputStream(memoryStream);

                for (int i = 0; i < cntKey.Count; i++)
                {
                    // Entry names drop the first three characters of each result key.
                    entry = new ZipEntry(cntKey[i].ToString().Substring(3));
                    // Entry names are stored as UTF-8 when zip.encoding asks for it.
                    entry.IsUnicodeText = OZString.EqualsIgnoreCase(zipEncoding, "UTF-8");
                    zipStream.PutNextEntry(entry);
                    byte[] arrFileBody;
                    arrFileBody = ((byte[])retVal[cntKey[i].ToString()]);
                    zipStream.Write(arrFileBody, 0, arrFileBody.Length);
                    zipStream.CloseEntry();
                    zipStream.Flush();
                }

                // Finish writes the ZIP central directory before the bytes are read; ToArray still
                // works after Close has closed the MemoryStream.
                zipStream.Finish();

                zipStream.Close();

                return memoryStream.ToArray();
            }
        }
    }

    /// <summary>
    /// Each comparison goes through OZString.EqualsIgnoreCase; an extension not listed, such as
    /// "jpeg", yields an empty content type.
    /// </summary>
    private String GetConentType(String fileExt) {
        String conentType = "";
        if (OZString.EqualsIgnoreCase(fileExt, "HTML")) {
            conentType = "text/html";
        } else if (OZString.EqualsIgnoreCase(fileExt, "MHT")) {
            conentType = "text/html";
        } else if (OZString.EqualsIgnoreCase(fileExt, "PDF")) {
            conentType = "application/pdf";
        } else if (OZString.EqualsIgnoreCase(fileExt, "DOC")) {
            conentType = "application/doc";
        } else if (OZString.EqualsIgnoreCase(fileExt, "PPT")) {
            conentType = "application/ppt";
        } else if (OZString.EqualsIgnoreCase(fileExt, "XLS")) {
            conentType = "application/excel";
        } else if (OZString.EqualsIgnoreCase(fileExt, "HWP")) {
            conentType = "application/hwp";
        } else if (OZString.EqualsIgnoreCase(fileExt, "TIF")) {
            conentType = "image/tiff";
        } else if (OZString.EqualsIgnoreCase(fileExt, "CSV")) {
            conentType = "text/plain";
        } else if (OZString.EqualsIgnoreCase(fileExt, "TXT")) {
            conentType = "text/plain";
        } else if (OZString.EqualsIgnoreCase(fileExt, "JPG")) {
            conentType = "image/jpeg";
        } else if (OZString.EqualsIgnoreCase(fileExt, "GIF")) {
            conentType = "image/gif";
        } else if (OZString.EqualsIgnoreCase(fileExt, "PNG")) {
            conentType = "image/png";
        } else if (OZString.EqualsIgnoreCase(fileExt, "SVG")) {
            conentType = "image/svg+xml";
        } else if (OZString.EqualsIgnoreCase(fileExt, "xlsx")) {
            conentType = "application/xlsx";
        } else if (OZString.EqualsIgnoreCase(fileExt, "zip")) {
            conentType = "application/zip";
        }

        return conentType;
    }


    /// <summary>
    /// Joined with the 1-based document index to form child parameter names in get_param_map.
    /// </summary>
    private static String childPrefix = "child";

    private static String openFileKey = "connection.openfile";

    private static String childOpenFileSuffix = ".connection.openfile";
    private static String childCountKey = "viewer.childcount";

}
