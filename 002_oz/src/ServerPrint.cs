/*
 * Serves a posted report as a PDF shown inline over HttpListener. The constructor reads doc.cnt
 * and the 1-based ozd/param pairs. get_param_map turns them into a viewer parameter map with bare
 * keys for the first document and "childN." keys for the rest. MakePDF adds fixed PDF export
 * settings for the main report and each child, runs OZReportAPI.runToServer by reflection, and
 * writes the file stored under "C:\" plus export.filename. Failures in MakePDF become a 404
 * response with the exception message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;

using oz.framework.log;
using oz.util;
using oz.util.json;
using oz.server;
using OZHttpUtils = IOUtil;

internal class ServerPrint {
    private HttpListenerContext context;

    private string[] documents;
    private string[] documentParams;

    private Dictionary<String, String> postParams;
    internal static readonly OZLog log = OZLogManager.GetLogger("OZPrint");

    /// <summary>
    /// Validation runs in the constructor, so a bad request throws HttpException before MakePDF can
    /// run.
    /// </summary>
    internal ServerPrint(HttpListenerContext context, Dictionary<String, String> postParams) {
        this.context = context;
        this.postParams = postParams;
        ParseParameters();
    }

    internal void ParseParameters() {
        int cnt = OZString.ParseInt(GetDictionary(postParams, "doc.cnt"), 0);
        if (cnt == 0) {
            throw new HttpException("The \"doc.cnt\" parameter not found.");
        }
        // doc.cnt must be positive and no larger than the number of posted entries, since each
        // document needs its own ozd and param values.
        if (cnt < 0 || cnt > postParams.Count) {
            throw new HttpException("Document parameters not found.");
        }
        documents = new string[cnt];
        documentParams = new string[cnt];
        // For doc.cnt=2, ozd1, param1, ozd2 and param2 must all be present and non-empty, with the
        // params checked after trimming.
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
        for (int i = 0; i < documents.Length; i++) {
            if (i == 0) {
                paramMap.Add("connection.openfile", MakeOZBinaryURL(documents[i]));
            } else {
                paramMap.Add(childPrefix + i + ".connection.openfile", MakeOZBinaryURL(documents[i]));
            }
            JSONArray jAry = new JSONArray(documentParams[i]);
            // Flat JSON pairs: ["title","X","year","2"] yields title=X and year=2, with a
            // "childN." prefix for later documents. A key already in the map makes Hashtable.Add
            // throw.
            for (int s = 0; s < jAry.length(); s = s + 2) {
                if (i == 0) {
                    paramMap.Add(jAry.get(s).ToString(), jAry.get(s + 1).ToString());
                } else {
                    paramMap.Add(childPrefix + i + "." + jAry.get(s).ToString(), jAry.get(s + 1).ToString());
                }
            }
        }
        // E.g. "0" for a single document; MakePDF uses it to add settings for child1 through
        // childN.
        paramMap.Add("viewer.childcount", (documents.Length - 1) + "");
        return paramMap;
    }

    /// <summary>
    /// Header failures are logged and otherwise ignored, so the PDF is still written.
    /// </summary>
    private void NoCache(HttpListenerResponse Response) {
        try {
            Response.AppendHeader("Cache-Control", "no-cache, no-store, must-revalidate");
            Response.AppendHeader("Pragma", "no-cache");
            Response.AppendHeader("Expires", "0");
        }
        catch (Exception e) {
            log.Error(e.Message, e);
        }
    }

    /// <summary>
    /// Decodes the Base64 document, then asks OZReportAPI.MakeOZBinaryURL for the key string stored
    /// as connection.openfile. A decoding error escapes before the try and is not logged here.
    /// </summary>
    private String MakeOZBinaryURL(String source) {
        String keyUri = "";
        byte[] data = null;

        // base64 - decode 처리
        data = System.Convert.FromBase64String(source);
        try {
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

    internal void MakePDF(Hashtable expMap) {
        try {
            Hashtable paramMap = new Hashtable();
            String savePath = null;
            String saveFileName = (String)expMap["export.filename"];
            // Forcing pdf and saveonefile gives one output file, which is looked up later by
            // savePath.
            paramMap.Add("export.format", "pdf");
            paramMap.Add("export.path", "C:/");
            paramMap.Add("export.saveonefile", "true");

            paramMap.Add("information.debug", "debug");
            savePath = @"C:\" + saveFileName;
            paramMap.Add("export.mode", "silent");
            paramMap.Add("export.confirmsave", "false");
            paramMap.Add("applet.mode", "export");
            paramMap.Add("applet.useprogressbar", "false");
            paramMap.Add("applet.allowmultiframe", "true");
            paramMap.Add("applet.showerrormessage", "false");
            paramMap.Add("viewer.errorcommand", "true");
            paramMap.Add("html5svgviewer.command", "pdf_print");

            if (expMap.ContainsKey("viewer.childcount")) {
                int ChildCount = 0;
                try {
                    ChildCount = Convert.ToInt32((string)expMap["viewer.childcount"]);
                }
                catch (ArgumentException) {
                    ChildCount = 0;
                }
                String prefix = "child";
                // Child i+1 gets the same format, path, single-file and debug settings as the main
                // report, e.g. child1.export.format=pdf.
                for (int i = 0; i < ChildCount; i++) {
                    prefix = "child" + (i + 1);
                    paramMap.Add(prefix + ".export.format", "pdf");
                    paramMap.Add(prefix + ".export.path", "C:/");
                    paramMap.Add(prefix + ".export.saveonefile", "true");
                    paramMap.Add(prefix + ".information.debug", "debug");
                }
            }
            // Caller entries are added after the fixed ones; a repeated key such as export.format
            // makes Add throw, and the request ends in the 404 path.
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

            // The result map is keyed by full output path, so export.filename "a.pdf" is read from
            // "C:\a.pdf". A missing entry leaves reader null, and the write below fails into the
            // catch.
            byte[] reader = (byte[])retVal[savePath];
            String client = context.Request.UserAgent;
            // Content-Disposition is always inline, so the browser is asked to display the PDF
            // rather than save it.
            String ext1 = "inline";
            String conentType = "application/pdf";

            // Only the extension is lowercased, so "Doc.PDF" becomes "Doc.pdf"; a name without a
            // dot makes Substring throw.
            int tokenIndex = saveFileName.LastIndexOf(".") + 1;
            String fileExt = saveFileName.Substring(tokenIndex);
            saveFileName = saveFileName.Substring(0, tokenIndex - 1) + "." + fileExt.ToLower();
            string fileExtValue = fileExt.ToLower();

            client = GetClient(client);
            this.NoCache(context.Response);
            context.Response.ContentType = conentType;
            // UTF-8 URL encoding keeps non-ASCII names intact in the header, with spaces as '+'.
            saveFileName = System.Web.HttpUtility.UrlEncode(saveFileName, System.Text.Encoding.UTF8);
            if (client.IndexOf("MSIE\t5.5") > -1) {
                context.Response.AddHeader("Content-Disposition", "filename=" + saveFileName + ";");
            } else if (client.IndexOf("MSIE") > -1) {
                context.Response.AddHeader("Content-Disposition", ext1 + ";\tfilename=" + saveFileName + ";");
            } else {
                context.Response.AddHeader("Content-Disposition", ext1 + ";\tfilename=" + saveFileName + ";");
            }

            context.Response.OutputStream.Write(reader, 0, reader.Length);
            log.Debug("write Item size = " + reader.Length);
        }
        catch (Exception e) {
            // Errors are logged with their exception and answered with a 404 whose body is the
            // message.
            log.Error("ServerPrint Error :" + e.Message, e);
            OZHttpUtils.SendMessage(context.Response, HttpStatusCode.NotFound, e.Message);
        }
    }

    /// <summary>
    /// An absent key yields an empty string rather than null.
    /// </summary>
    private String GetDictionary(Dictionary<String, String> dictionary, String key) {
        String val = string.Empty;
        if (dictionary.ContainsKey(key)) {
            val = dictionary[key];
        }
        return val;
    }

    /// <summary>
    /// Maps a User-Agent to "MSIE 5.5", to "MSIE" for other MSIE or Trident strings, or else to an
    /// empty string.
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
    /// Calls runToServer with null, the parameter map, the logger and the listener context, and
    /// casts the result to the Hashtable of output paths and bytes.
    /// </summary>
    private Hashtable ExecuteOZWPFViewer(Hashtable param, OZLog cat, HttpListenerContext context) {
        Type cls = zWjZ.AssemblyManager.Assemblies["OZWPFViewer"].Assembly.GetType("oz.api.OZReportAPI", true, true);
        object report = Activator.CreateInstance(cls);
        MethodInfo mi = cls.GetMethod("runToServer", new Type[] { typeof(object), typeof(object), typeof(object), typeof(object) });
        return (System.Collections.Hashtable)mi.Invoke(report, new object[] { null, param, cat, context });
    }
    /// <summary>
    /// Prefix joined with the 1-based document index in get_param_map.
    /// </summary>
    private static String childPrefix = "child";
    private static String openFileKey = "connection.openfile";
    private static String childOpenFileSuffix = ".connection.openfile";
    private static String childCountKey = "viewer.childcount";

}
