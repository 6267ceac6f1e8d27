// Stand-in for the HTML5 manager / scheduler render server (html5manager_ip:html5manager_port,
// default 9521), an outside server that can't be had here. The OZ server relays the HTML5/SVG
// viewer's calls to it (SVGViewrService -> zbgZ -> OZSCHDRequestSVGViewer). This stand-in reads
// each request field by field as OZSCHDRequestSVGViewer.WriteInternal writes it, keeps the frames,
// exports and print jobs it is asked for in memory, renders them as plain SVG, HTML and PDF pages
// from the JSON and documents it is given, and answers in the layout that OZSCHDResponse.ReadResponse
// and OZSCHDResponseSVGViewer.ReadInternal read: class name, version 6555, message code, status 0,
// then the reply fields. A message code it does not know gets an error status and its message.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using OZStandIn;

namespace OZHtml5Manager
{
    /// <summary>One request as it arrived: message code and fields in wire order.</summary>
    public sealed class ReceivedRequest
    {
        public string ClassName;
        public int Version;
        public int MessageCode;
        public List<object> Fields = new List<object>();
    }

    public sealed class RenderServer : IDisposable
    {
        private const string ResponseClass = "oz.scheduler.cp.message.OZSCHDResponseSVGViewer";
        private const string ErrorClass = "oz.scheduler.cp.message.OZSCHDResponse";
        private const int Version = 6555;
        private const string Sep = "@SEP@";

        // Message codes (oz.framework.svgviewer.Messages).
        private const int NEWFRAME = 110, CHECKSTATUS = 111, GETPAGE = 112, REQUEST_EXPORT = 113,
            CHECK_EXPORT = 114, GET_EXPORT = 115, REQUEST_PRINT = 116, CHECK_PRINT = 117, GET_PRINT = 118,
            REQUEST_SCHEDULER_PRINT = 122, CHECK_SCHEDULER_PRINT = 123, GET_SCHEDULER_PRINT = 124,
            REQUEST_SCHEDULER_EXPORT = 125, CHECK_SCHEDULER_EXPORT = 126, GET_SCHEDULER_EXPORT = 127,
            GETMHTPAGE = 128, GETIMAGE = 129, GETPDFPAGE = 130, REQUEST_SCHEDULER_REFLECT = 133,
            CHECK_SCHEDULER_REFLECT = 134, GET_SCHEDULER_REFLECT = 135;

        // A 1x1 grey JPEG, the picture every image request gets.
        private static readonly byte[] Jpeg = Convert.FromBase64String(
            "/9j/4AAQSkZJRgABAQEASABIAAD/2wBDAP//////////////////////////////////////////////////////////////////////////////////////wgALCAABAAEBAREA/8QAFBABAAAAAAAAAAAAAAAAAAAAAP/aAAgBAQABPxD/2Q==");

        private readonly TcpListener m_listener;
        private readonly Thread m_thread;
        private readonly Dictionary<string, Job> m_jobs = new Dictionary<string, Job>();
        private readonly List<ReceivedRequest> m_requests = new List<ReceivedRequest>();
        private int m_next;
        private volatile bool m_stopped;

        private sealed class Job
        {
            public string Kind;
            public string Alias;
            public string Report = "report";
            public string Json = "";
            public int PageCount = 2;
            public string Format = "pdf";
            public string FileName;
            public List<string[]> Documents = new List<string[]>();
            public byte[] Content;
        }

        /// <summary>Listens on 127.0.0.1; port 0 takes a free one (see Port).</summary>
        public RenderServer(int port)
        {
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            m_thread = new Thread(acceptLoop);
            m_thread.IsBackground = true;
            m_thread.Name = "OZHtml5Manager";
            m_thread.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
        }

        /// <summary>The requests received so far, oldest first.</summary>
        public ReceivedRequest[] Requests
        {
            get { lock (m_requests) { return m_requests.ToArray(); } }
        }

        public void Dispose()
        {
            m_stopped = true;
            m_listener.Stop();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9521;
            using (RenderServer server = new RenderServer(port))
            {
                Console.WriteLine("HTML5 manager stand-in listening on 127.0.0.1:" + server.Port);
                Console.ReadLine();
            }
        }

        private void acceptLoop()
        {
            while (!m_stopped)
            {
                TcpClient client;
                try
                {
                    client = m_listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(delegate { serve(client); });
            }
        }

        private void serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream ns = client.GetStream();
                    Wire wire = new Wire(ns);
                    ReceivedRequest request = new ReceivedRequest();
                    request.ClassName = wire.ReadString();
                    request.Version = wire.ReadInt();
                    request.MessageCode = wire.ReadInt();
                    MemoryStream reply = new MemoryStream();
                    handle(request, new Wire(ns), new Wire(reply));
                    lock (m_requests)
                    {
                        m_requests.Add(request);
                    }
                    byte[] bytes = reply.ToArray();
                    ns.Write(bytes, 0, bytes.Length);
                    ns.Flush();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("OZHtml5Manager: " + e);
                }
            }
        }

        private void handle(ReceivedRequest r, Wire @in, Wire @out)
        {
            switch (r.MessageCode)
            {
                case NEWFRAME:
                {
                    string json = str(r, @in), alias = str(r, @in);
                    num(r, @in);
                    str(r, @in); str(r, @in); str(r, @in); str(r, @in); str(r, @in);
                    Job frame = newJob("F", "frame", alias);
                    frame.Json = json;
                    Dictionary<string, object> q = parse(json);
                    frame.Report = text(q, "connection.reportname", text(q, "report", "report"));
                    frame.PageCount = Math.Max(1, int.Parse(text(q, "pagecount", "2")));
                    replyJson(@out, r, "{\"token\":\"" + frame.FileName + Sep + alias + "\",\"errcode\":0,\"errmsg\":\"\",\"info\":{\"report\":"
                        + quote(frame.Report) + ",\"pagecount\":" + frame.PageCount + "}}");
                    break;
                }
                case CHECKSTATUS:
                {
                    Job frame = frameOf(r, @in);
                    replyJson(@out, r, frame == null ? error("No such report")
                        : "{\"docinfo\":[{\"docindex\":0,\"pagecount\":" + frame.PageCount + "}],\"complete\":true,\"doc_init\":true,\"doc_end\":true,"
                        + "\"paperinfo\":{\"width\":595,\"height\":842},\"errcode\":0,\"errmsg\":\"\",\"total_complete\":true,\"frame_end\":true}");
                    break;
                }
                case GETPAGE:
                case GETMHTPAGE:
                case GETPDFPAGE:
                {
                    string token = str(r, @in), json = str(r, @in);
                    str(r, @in); str(r, @in); str(r, @in);
                    Job frame = job(token);
                    if (frame == null)
                    {
                        replyPage(@out, r, token, null, "No such report: " + token);
                        break;
                    }
                    int page = int.Parse(text(parse(json), "pagenum", "1"));
                    string line = frame.Report + " page " + page + " of " + frame.PageCount;
                    if (r.MessageCode == GETPAGE)
                        replyPage(@out, r, token, gzip(Encoding.UTF8.GetBytes(
                            "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"595\" height=\"842\"><text x=\"50\" y=\"50\">" + line + "</text></svg>")), null);
                    else if (r.MessageCode == GETPDFPAGE)
                        replyPage(@out, r, token, TextPdf.Write(new[] { line }), null);
                    else if (OZEmpty(json))
                        // The relay's image call arrives with the MHT code and no JSON.
                        replyPage(@out, r, token, gzip(Jpeg), null);
                    else
                        replyPage(@out, r, token, gzip(Encoding.UTF8.GetBytes("<html><body><p>" + line + "</p></body></html>")), null);
                    break;
                }
                case REQUEST_EXPORT:
                case REQUEST_PRINT:
                {
                    string token = str(r, @in), json = str(r, @in);
                    str(r, @in); str(r, @in); str(r, @in);
                    Job frame = job(token);
                    if (frame == null)
                    {
                        replyJson(@out, r, error("No such report: " + token));
                        break;
                    }
                    bool print = r.MessageCode == REQUEST_PRINT;
                    Job export = newJob(print ? "P" : "X", print ? "print" : "export", frame.Alias);
                    Dictionary<string, object> q = parse(json);
                    export.Report = frame.Report;
                    export.PageCount = frame.PageCount;
                    export.Format = print ? "pdf" : text(q, "export.format", "pdf");
                    export.Documents.Add(new[] { frame.Report, frame.Json });
                    string id = export.FileName;
                    export.FileName = text(q, "export.filename", frame.Report);
                    replyJson(@out, r, "{\"token\":\"" + token + Sep + frame.Alias + "\",\"" + (print ? "printtoken" : "exporttoken") + "\":\"" + id
                        + "\",\"errcode\":0,\"errmsg\":\"\"}");
                    break;
                }
                case CHECK_EXPORT:
                case CHECK_PRINT:
                {
                    string token = str(r, @in);
                    str(r, @in); str(r, @in); str(r, @in); str(r, @in);
                    replyJson(@out, r, job(token) == null ? error("No such report: " + token) : "{\"complete\":true,\"errcode\":0,\"errmsg\":\"\"}");
                    break;
                }
                case GET_EXPORT:
                case GET_PRINT:
                {
                    string token = str(r, @in), fileToken = str(r, @in);
                    if (r.MessageCode == GET_EXPORT)
                        str(r, @in);
                    str(r, @in); str(r, @in); str(r, @in);
                    replyFile(@out, r, token, job(fileToken));
                    break;
                }
                case REQUEST_SCHEDULER_PRINT:
                case REQUEST_SCHEDULER_EXPORT:
                {
                    string alias = str(r, @in);
                    int count = num(r, @in);
                    bool print = r.MessageCode == REQUEST_SCHEDULER_PRINT;
                    Job batch = newJob("S", print ? "print" : "export", alias);
                    for (int i = 0; i < count; i++)
                        batch.Documents.Add(new[] { str(r, @in), str(r, @in) });
                    num(r, @in);
                    str(r, @in); str(r, @in); str(r, @in); str(r, @in); str(r, @in);
                    Dictionary<string, string> first = pairs(batch.Documents[0][1]);
                    batch.Format = print ? "pdf" : get(first, "export.format", "pdf");
                    string id = batch.FileName;
                    batch.FileName = get(first, "export.filename", "report");
                    replyJson(@out, r, "{\"token\":\"" + id + Sep + alias + "\",\"errcode\":0,\"errmsg\":\"\",\"info\":{\"doccount\":" + count + "}}");
                    break;
                }
                case REQUEST_SCHEDULER_REFLECT:
                {
                    string alias = str(r, @in);
                    num(r, @in);
                    string fileName = str(r, @in), pdf = str(r, @in);
                    num(r, @in);
                    str(r, @in); str(r, @in); str(r, @in); str(r, @in);
                    Job reflect = newJob("R", "reflect", alias);
                    string id = reflect.FileName;
                    reflect.FileName = fileName;
                    reflect.Format = "pdf";
                    try
                    {
                        reflect.Content = Convert.FromBase64String(pdf);
                    }
                    catch (FormatException)
                    {
                        reflect.Content = Encoding.UTF8.GetBytes(pdf);
                    }
                    replyJson(@out, r, "{\"token\":\"" + id + Sep + alias + "\",\"errcode\":0,\"errmsg\":\"\",\"info\":null}");
                    break;
                }
                case CHECK_SCHEDULER_PRINT:
                case CHECK_SCHEDULER_EXPORT:
                case CHECK_SCHEDULER_REFLECT:
                {
                    string token = str(r, @in);
                    str(r, @in); str(r, @in); str(r, @in);
                    replyJson(@out, r, job(token) == null ? error("No such job: " + token) : "{\"complete\":true,\"errcode\":0,\"errmsg\":\"\"}");
                    break;
                }
                case GET_SCHEDULER_PRINT:
                case GET_SCHEDULER_REFLECT:
                case GET_SCHEDULER_EXPORT:
                {
                    string token = str(r, @in);
                    if (r.MessageCode == GET_SCHEDULER_EXPORT)
                        str(r, @in);
                    str(r, @in); str(r, @in); str(r, @in);
                    replyFile(@out, r, token, job(token));
                    break;
                }
                case GETIMAGE:
                {
                    string token = str(r, @in);
                    for (int i = 0; i < 7; i++)
                        str(r, @in);
                    replyPage(@out, r, token, job(token) == null ? null : gzip(Jpeg), "No such report: " + token);
                    break;
                }
                default:
                    @out.WriteString(ErrorClass);
                    @out.WriteInt(Version);
                    @out.WriteInt(r.MessageCode);
                    @out.WriteInt(-1);
                    @out.WriteString("Unknown message code " + r.MessageCode);
                    break;
            }
        }

        private Job newJob(string prefix, string kind, string alias)
        {
            lock (m_jobs)
            {
                Job job = new Job();
                job.Kind = kind;
                job.Alias = alias;
                job.FileName = prefix + (++m_next);
                m_jobs[job.FileName] = job;
                return job;
            }
        }

        private Job job(string id)
        {
            lock (m_jobs)
            {
                Job job;
                return id != null && m_jobs.TryGetValue(id, out job) ? job : null;
            }
        }

        private Job frameOf(ReceivedRequest r, Wire @in)
        {
            string token = str(r, @in);
            str(r, @in); str(r, @in); str(r, @in); str(r, @in);
            return job(token);
        }

        private static void header(Wire @out, ReceivedRequest r)
        {
            @out.WriteString(ResponseClass);
            @out.WriteInt(Version);
            @out.WriteInt(r.MessageCode);
            @out.WriteInt(0);
        }

        private static void replyJson(Wire @out, ReceivedRequest r, string json)
        {
            header(@out, r);
            @out.WriteString(json);
        }

        /// <summary>Page replies: result, error message, token id, then the length and bytes.</summary>
        private static void replyPage(Wire @out, ReceivedRequest r, string token, byte[] data, string error)
        {
            header(@out, r);
            @out.WriteString(data != null ? "true" : "false");
            @out.WriteString(data != null ? "" : error);
            @out.WriteString(token);
            if (data != null)
            {
                @out.WriteInt(data.Length);
                @out.Write(data);
            }
        }

        /// <summary>File replies: result, file name, token id, then the length and the file (or the
        /// error text when the result is false).</summary>
        private void replyFile(Wire @out, ReceivedRequest r, string token, Job job)
        {
            header(@out, r);
            if (job == null)
            {
                byte[] message = Encoding.UTF8.GetBytes("No such job: " + token);
                @out.WriteString("false");
                @out.WriteString("");
                @out.WriteString(token);
                @out.WriteInt(message.Length);
                @out.Write(message);
                return;
            }
            string name;
            byte[] data = render(job, out name);
            @out.WriteString("true");
            @out.WriteString(name);
            @out.WriteString(token);
            @out.WriteInt(data.Length);
            @out.Write(data);
        }

        /// <summary>The file of an export, print or reflect job. Prints are one PDF of every
        /// document; an export of several documents is a zip of one file per document.</summary>
        private static byte[] render(Job job, out string name)
        {
            if (job.Content != null)
            {
                name = job.FileName;
                return job.Content;
            }
            string ext = job.Format.ToLowerInvariant();
            List<string> pages = new List<string>();
            foreach (string[] doc in job.Documents)
                pages.Add(describe(job, doc));
            if (job.Kind == "print" || job.Documents.Count == 1)
            {
                name = withExtension(job.FileName, ext);
                return file(ext, pages);
            }
            name = withExtension(job.FileName, "zip");
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                for (int i = 0; i < pages.Count; i++)
                {
                    Dictionary<string, string> p = pairs(job.Documents[i][1]);
                    string entryName = withExtension(get(p, "export.filename", job.FileName + "_" + (i + 1)), ext);
                    using (Stream s = zip.CreateEntry(entryName).Open())
                    {
                        byte[] b = file(ext, new[] { pages[i] });
                        s.Write(b, 0, b.Length);
                    }
                }
            }
            return ms.ToArray();
        }

        private static string describe(Job job, string[] doc)
        {
            if (job.Kind != "export" && job.Kind != "print" || job.Documents.Count == 0)
                return job.Report;
            string report;
            try
            {
                report = Encoding.UTF8.GetString(Convert.FromBase64String(doc[0]));
            }
            catch (FormatException)
            {
                report = doc[0];
            }
            StringBuilder sb = new StringBuilder(report);
            foreach (KeyValuePair<string, string> p in pairs(doc[1]))
                sb.Append('\n').Append(p.Key).Append('=').Append(p.Value);
            return sb.ToString();
        }

        private static byte[] file(string ext, IList<string> pages)
        {
            if (ext == "pdf")
                return TextPdf.Write(pages);
            string all = string.Join("\n", pages);
            if (ext == "html" || ext == "mht")
                return Encoding.UTF8.GetBytes("<html><body><pre>" + all + "</pre></body></html>");
            return Encoding.UTF8.GetBytes(all);
        }

        private static string withExtension(string name, string ext)
        {
            return name.EndsWith("." + ext, StringComparison.OrdinalIgnoreCase) ? name : name + "." + ext;
        }

        /// <summary>A document's parameters: a JSON array of alternating names and values, or a
        /// JSON object.</summary>
        private static Dictionary<string, string> pairs(string json)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (OZEmpty(json))
                return result;
            object value;
            try
            {
                value = new JavaScriptSerializer().DeserializeObject(json);
            }
            catch (Exception)
            {
                return result;
            }
            object[] list = value as object[];
            if (list != null)
            {
                for (int i = 0; i + 1 < list.Length; i += 2)
                    result[Convert.ToString(list[i])] = Convert.ToString(list[i + 1]);
            }
            Dictionary<string, object> map = value as Dictionary<string, object>;
            if (map != null)
            {
                foreach (KeyValuePair<string, object> p in map)
                    result[p.Key] = Convert.ToString(p.Value);
            }
            return result;
        }

        private static Dictionary<string, object> parse(string json)
        {
            try
            {
                Dictionary<string, object> map = new JavaScriptSerializer().DeserializeObject(json) as Dictionary<string, object>;
                if (map != null)
                    return map;
            }
            catch (Exception)
            {
            }
            return new Dictionary<string, object>();
        }

        private static string text(Dictionary<string, object> map, string key, string otherwise)
        {
            object value;
            return map.TryGetValue(key, out value) && value != null && Convert.ToString(value) != "" ? Convert.ToString(value) : otherwise;
        }

        private static string get(Dictionary<string, string> map, string key, string otherwise)
        {
            string value;
            return map.TryGetValue(key, out value) && !OZEmpty(value) ? value : otherwise;
        }

        private static bool OZEmpty(string s)
        {
            return s == null || s.Trim().Length == 0;
        }

        private static string error(string message)
        {
            return "{\"errcode\":-1,\"errmsg\":" + quote(message) + ",\"complete\":false}";
        }

        private static string quote(string s)
        {
            return new JavaScriptSerializer().Serialize(s);
        }

        private static byte[] gzip(byte[] data)
        {
            MemoryStream ms = new MemoryStream();
            using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
            {
                gz.Write(data, 0, data.Length);
            }
            return ms.ToArray();
        }

        private static string str(ReceivedRequest r, Wire @in)
        {
            string s = @in.ReadString();
            r.Fields.Add(s);
            return s;
        }

        private static int num(ReceivedRequest r, Wire @in)
        {
            int n = @in.ReadInt();
            r.Fields.Add(n);
            return n;
        }

        /// <summary>The OZ data stream layout: big-endian ints; a string is its UTF-16 character
        /// count and then its UTF-16BE bytes.</summary>
        private sealed class Wire
        {
            private readonly Stream m_stream;

            internal Wire(Stream stream)
            {
                m_stream = stream;
            }

            internal int ReadInt()
            {
                byte[] b = read(4);
                return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
            }

            internal string ReadString()
            {
                int count = ReadInt();
                if (count < 0 || count > 64 * 1024 * 1024)
                    throw new InvalidDataException("Bad string length " + count);
                return Encoding.BigEndianUnicode.GetString(read(count * 2));
            }

            internal void WriteInt(int value)
            {
                Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
            }

            internal void WriteString(string s)
            {
                byte[] b = Encoding.BigEndianUnicode.GetBytes(s ?? "");
                WriteInt(b.Length / 2);
                Write(b);
            }

            internal void Write(byte[] b)
            {
                m_stream.Write(b, 0, b.Length);
            }

            private byte[] read(int count)
            {
                byte[] b = new byte[count];
                int done = 0;
                while (done < count)
                {
                    int n = m_stream.Read(b, done, count - done);
                    if (n <= 0)
                        throw new EndOfStreamException();
                    done += n;
                }
                return b;
            }
        }
    }
}
