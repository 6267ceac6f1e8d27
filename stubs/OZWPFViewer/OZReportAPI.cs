// Stand-in for the report viewer assembly "OZWPFViewer" (type oz.api.OZReportAPI), an outside
// program that can't be had here. The server loads it through the assembly settings (alias
// OZWPFViewer in assembly.properties) and calls it by reflection: ServerExport and ServerPrint
// (MakeOZBinaryURL, runToServer) and the bare server's preview (previewRunToServer). It does the
// viewer's part from the input it is given: each report binary handed to MakeOZBinaryURL gets a
// key; a run renders every document of the parameter map (connection.openfile, childN.*) in the
// export format asked for, one file per document or all in one (export.saveonefile), and returns
// the files keyed by export.path + export.filename with Windows separators, as the viewer does
// ("C:/" + "a.pdf" gives "C:\a.pdf"). Nothing is written to disk.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using OZStandIn;

namespace oz.api
{
    public class OZReportAPI
    {
        private static readonly Dictionary<string, byte[]> s_binaries = new Dictionary<string, byte[]>();

        /// <summary>Keeps the report binary and gives the key that connection.openfile takes.</summary>
        public string MakeOZBinaryURL(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            string key = "ozbinary://" + Guid.NewGuid().ToString("N");
            lock (s_binaries)
            {
                s_binaries[key] = data;
            }
            return key;
        }

        /// <summary>The server export and print run: the second argument is the parameter map.</summary>
        public Hashtable runToServer(object target, object param, object log, object context)
        {
            return run((Hashtable)param);
        }

        /// <summary>The bare server's preview run: the first argument is the parameter map.</summary>
        public Hashtable previewRunToServer(object param, object log)
        {
            return run((Hashtable)param);
        }

        private static Hashtable run(Hashtable param)
        {
            string format = value(param, "export.format", "pdf").ToLowerInvariant();
            string path = value(param, "export.path", "");
            string name = value(param, "export.filename", "report." + format);
            int children = int.Parse(value(param, "viewer.childcount", "0"));

            List<string> main = new List<string>();
            main.Add(describe(param, ""));
            Hashtable result = new Hashtable();
            if (bool.Parse(value(param, "export.saveonefile", "false")))
            {
                for (int i = 1; i <= children; i++)
                    main.Add(describe(param, "child" + i + "."));
                result[key(path, name, format)] = render(format, main);
                return result;
            }
            result[key(path, name, format)] = render(format, main);
            for (int i = 1; i <= children; i++)
            {
                string prefix = "child" + i + ".";
                string childFormat = value(param, prefix + "export.format", format).ToLowerInvariant();
                string childName = value(param, prefix + "export.filename", baseName(name) + "_" + i + "." + childFormat);
                result[key(value(param, prefix + "export.path", path), childName, childFormat)] = render(childFormat, new[] { describe(param, prefix) });
            }
            return result;
        }

        /// <summary>One document as text: the report binary read as UTF-8, then its parameters
        /// (the keys with the document's prefix that are not viewer settings).</summary>
        private static string describe(Hashtable param, string prefix)
        {
            string url = value(param, prefix + "connection.openfile", null);
            if (url == null)
                throw new ArgumentException("No report to open; " + prefix + "connection.openfile");
            // A key from MakeOZBinaryURL opens that binary; any other value names the report
            // (a repository path such as "/Sales/west.ozr"), which stands for its content.
            byte[] report;
            lock (s_binaries)
            {
                if (!s_binaries.TryGetValue(url, out report))
                {
                    if (url.StartsWith("ozbinary://"))
                        throw new ArgumentException("Report binary not found; " + url);
                    report = Encoding.UTF8.GetBytes(url);
                }
            }
            StringBuilder sb = new StringBuilder(Encoding.UTF8.GetString(report));
            List<string> keys = new List<string>();
            foreach (object k in param.Keys)
            {
                string s = k.ToString();
                if (!s.StartsWith(prefix) || (prefix == "" && s.StartsWith("child")))
                    continue;
                string bare = s.Substring(prefix.Length);
                if (bare.StartsWith("connection.openfile") || bare.StartsWith("export.") || bare.StartsWith("applet.") || bare.StartsWith("viewer.")
                    || bare.StartsWith("information.") || bare.StartsWith("html5svgviewer.") || bare.Contains("savemultipage")
                    || bare == "client_browser" || bare == "ie_old_version")
                    continue;
                keys.Add(s);
            }
            keys.Sort(StringComparer.Ordinal);
            foreach (string k in keys)
                sb.Append('\n').Append(k.Substring(prefix.Length)).Append('=').Append(param[k]);
            return sb.ToString();
        }

        private static byte[] render(string format, IList<string> documents)
        {
            if (format == "pdf")
                return TextPdf.Write(documents);
            string all = string.Join("\n", documents);
            if (format == "html" || format == "mht")
                return Encoding.UTF8.GetBytes("<html><head><title>OZ Report</title></head><body><pre>" + all + "</pre></body></html>");
            if (format == "svg")
                return Encoding.UTF8.GetBytes("<svg xmlns=\"http://www.w3.org/2000/svg\"><text x=\"10\" y=\"20\">" + all + "</text></svg>");
            return Encoding.UTF8.GetBytes(all);
        }

        private static string key(string path, string name, string format)
        {
            if (name.IndexOf('.') < 0)
                name = name + "." + format;
            string dir = path.Replace('/', '\\');
            if (dir.Length > 0 && !dir.EndsWith("\\"))
                dir += "\\";
            return dir + name;
        }

        private static string baseName(string name)
        {
            int dot = name.LastIndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }

        private static string value(Hashtable param, string key, string otherwise)
        {
            object v = param[key];
            return v == null || v.ToString() == "" ? otherwise : v.ToString();
        }
    }
}
