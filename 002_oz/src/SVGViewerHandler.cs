/*
 * Routes an HTTP request to the viewer service. FetchMessage tests the query string against the
 * viewer command pattern. On a match it reads the payload through GetBody, takes the payload and
 * token from it when the text looks like JSON, and passes them with the client address to a new
 * FrameProcessor. Other requests skip body reading and pass only the token from the request
 * parameters. GetBody prefers a form field named q, then the URL-decoded body, then the q request
 * parameter.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;
using System.Collections.Specialized;
using oz.framework.log;
using oz.util;
using oz.util.json;
using FrameProcessor = oz.framework.svgviewer.SVGViewrService;

/// <summary>
/// Http請求處理類
/// </summary>
internal class SVGViewerHandler
{
    /// <summary>
    /// 日志對象
    /// </summary>
    internal static readonly OZLog Logger = OZLogManager.GetLogger("SVGViewerHandler");

    /// <summary>
    /// SVGViewer和OZServer通信的命令名稱。
    /// </summary>
    internal const string ViewerCommands = "newFrame|checkStatus|getPage|requestExport|checkExport|requestPrint|checkPrint|checkSchedulerPrint|getPDFPage|checkSchedulerReflect";

    /// <summary>
    /// Every operation the viewer service answers; a request naming one of them goes to this handler.
    /// </summary>
    internal const string AllCommands = "newFrame|checkStatus|getPage|requestExport|checkExport|getExport|requestPrint|checkPrint|getPrint|requestSchedulerPrint|checkSchedulerPrint|getSchedulerPrint|requestSchedulerExport|checkSchedulerExport|getSchedulerExport|getMHTPage|getPDFPage|getIMAGE|requestSchedulerReflect|checkSchedulerReflect|getSchedulerReflect";

    /// <summary>
    /// 構造函數
    /// </summary>
    internal SVGViewerHandler()
    {
    }

    internal void FetchMessage(HttpContext context, string queryString)
    {
        Logger.Info("Start Handing Message.");
        FrameProcessor oFrameProcessor = null;
        //獲取請求的類型
        //SVGViewer和OZServer通信時，請求中會包含上述命令名稱之一，如果匹配說明是和SVGViewer的通信
        bool Command = Regex.IsMatch(queryString, ViewerCommands);
        if (Command)
        {
            //和SVGViewer通信
            //組織請求參數(json格式)
            string jstr = GetBody(context, queryString);
            Logger.Debug("jstr=" + jstr);
            string q = "";
            string tkid = "";
            // When the text is not JSON-shaped, q and tkid stay empty and the processor receives
            // empty Jstr and TokenID.
            if (IsJson(jstr))
            {
                JSONTokener jt = null;
                jt = new JSONTokener(jstr);
                JSONObject jo = (JSONObject)jt.nextValue();
                q = jo.optString("q", "");
                // A JSON object without a non-empty q field is itself the payload, and its token
                // then comes from the request parameters instead of the body.
                if (OZString.IsNullOrEmpty(q))
                {
                    q = jstr;
                    tkid = context.Request[FrameProcessor.TokenKey];
                }
                else
                {
                    tkid = jo.optString(FrameProcessor.TokenKey, "");
                }

            }
            // Jstr, TokenID and ClientIP are all set before FetchMessage is called on the
            // processor.
            oFrameProcessor = new FrameProcessor(queryString);
            oFrameProcessor.Jstr = q;
            oFrameProcessor.TokenID = tkid;
            oFrameProcessor.ClientIP = context.Request.UserHostAddress;
            oFrameProcessor.FetchMessage(context);
        }
        else
        {
            //其他類型的請求
            string id = context.Request[FrameProcessor.TokenKey];

            oFrameProcessor = new FrameProcessor(queryString);
            oFrameProcessor.ClientIP = context.Request.UserHostAddress;
            oFrameProcessor.TokenID = id;
            oFrameProcessor.FetchMessage(context);
        }
        Logger.Info("End Handing Message.");
    }

    private bool IsJson(String str)
    {
        // Null, empty and whitespace-only strings are rejected.
        if (str == null || str.Trim().Length == 0)
        {
            return false;
        }
        string tmp = str.Trim();
        // Only the outer characters are checked, so "{abc]" fails while any text between matching
        // braces passes.
        return ((tmp.StartsWith("{") && tmp.EndsWith("}")) || (tmp.StartsWith("[") && tmp.EndsWith("]")));
    }

    private string GetBody(HttpContext context, string command)
    {
        string ret = string.Empty;
        // The whole body is read as UTF-8, and both reader and stream are disposed afterwards.
        using (Stream stream = context.Request.InputStream)
        {
            using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
            {
                ret = sr.ReadToEnd();
            }
        }
        // The body is first parsed as form data, so "q=%7B%7D" yields "{}".
        NameValueCollection nameValue = HttpUtility.ParseQueryString(ret);
        if (!OZString.IsNullOrEmpty(nameValue["q"]))
        {
            ret = nameValue["q"];
        }
        else if (!OZString.IsNullOrEmpty(ret))
        {
            // Without a q field the full body is URL-decoded, which changes raw JSON only where it
            // contains percent escapes or plus signs.
            ret = HttpUtility.UrlDecode(ret, Encoding.UTF8);
        }
        Logger.Debug(command + " post : " + ret);

        //如果参数中没有q,则使用Get方式传递
        if (OZString.IsNullOrEmpty(ret))
        {
            // Only an empty result from the body falls back to the q request value, or to an empty
            // string when that value is absent.
            ret = context.Request["q"] != null ? context.Request["q"] : "";
            Logger.Debug(command + " get : " + ret);
        }

        return ret;
    }
}
