/*
 * Tests of the viewer services over HTTP. Most tests write the HTML5 manager settings for one
 * alias pointing at a RenderServer on loopback, or at a dead port. They then start the bare server
 * in HTTP mode or the ASP.NET app and drive it with form POSTs and GETs. Relay calls begin with
 * newFrame, whose token ends in @SEP@ plus the alias, and later calls pass that token back. The
 * RenderServer records the fields it receives, so tests can check what the relay forwarded. The
 * helpers at the end build url-encoded forms, read replies of any status, and pick values out of
 * flat JSON, gzip and zip bodies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using com.jaltalin.bareserver.dotnet;
using ICSharpCode.SharpZipLib.Zip;
using oz.framework.cp.message;
using oz.framework.errorcode;
using oz.util;
using OZHtml5Manager;
using Xunit;

namespace tests
{
    /// <summary>
    /// Viewer services: the HTML5/SVG viewer relay to the render server (stand-in
    /// stubs/OZHtml5Manager), server export and print and the bare server's preview (report viewer
    /// stand-in stubs/OZWPFViewer, alias OZWPFViewer in home/config/assembly.properties), and the
    /// HTML5 manager alias administration.
    /// </summary>
    public class ViewerTests
    {
        private const string Alias = "render1";

        [Fact]
        public void NewFrameAndPageComeBackThroughThePage()
        {
            // The render server's port is written into the manager settings before the app starts,
            // so the order of these usings matters.
            using (RenderServer render = new RenderServer(0))
            using (new ManagerSettings(render.Port))
            using (AspNetApp app = new AspNetApp(true))
            {
                string page = app.Url + "OZServer.aspx";
                // The q field's JSON is forwarded unchanged as the first field of the render
                // server's first request.
                string frame = Text(Call(page + "?newFrame", Form("q", "{\"connection.reportname\":\"sales.ozr\",\"pagecount\":3}")));
                string token = Json(frame, "token");
                // Relay tokens start with F and end with the separator and alias, as in
                // F…@SEP@render1.
                Assert.Equal("F", token.Substring(0, 1));
                Assert.EndsWith("@SEP@" + Alias, token);
                Assert.Equal("{\"connection.reportname\":\"sales.ozr\",\"pagecount\":3}", render.Requests[0].Fields[0]);

                // The token is escaped because its @ characters go into a query string.
                Reply svg = Call(page + "?getPage&token=" + Uri.EscapeDataString(token), Form("q", "{\"docindex\":0,\"pagenum\":2}"));
                Assert.StartsWith("image/svg+xml", svg.ContentType);
                Assert.Contains("sales.ozr page 2 of 3", Text(svg));
                // The relay sends the scheduler only the part of the token before the separator.
                Assert.Equal(token.Substring(0, token.IndexOf("@SEP@")), render.Requests[1].Fields[0]);
            }
        }

        [Fact]
        public void FrameStatusPagesAndImagesThroughTheBareHttpServer()
        {
            using (RenderServer render = new RenderServer(0))
            using (new ManagerSettings(render.Port))
            using (BareHttp server = new BareHttp())
            {
                // Every later call carries this token as an escaped query parameter, built once as
                // at.
                string token = Json(Text(Call(server.Url + "?newFrame", Form("q", "{\"report\":\"stock\"}"))), "token");
                string at = "&token=" + Uri.EscapeDataString(token);

                // checkStatus takes the token plus a q form, here an empty JSON object.
                string status = Text(Call(server.Url + "?checkStatus" + at, Form("q", "{}")));
                Assert.Contains("\"complete\":true", status);
                Assert.Contains("\"pagecount\":2", status);

                // Accepted gzip passes the scheduler's bytes on; otherwise they are unpacked.
                Reply packed = Call(server.Url + "?getPage" + at, Form("q", "{\"pagenum\":1}"), "gzip");
                // With gzip accepted, the scheduler's packed bytes pass through under
                // Content-Encoding gzip and are unpacked here. Without it, page 2 arrives as plain
                // text.
                Assert.Equal("gzip", packed.Headers["Content-Encoding"]);
                Assert.Contains("stock page 1 of 2", Encoding.UTF8.GetString(Gunzip(packed.Body)));
                Assert.Contains("stock page 2 of 2", Text(Call(server.Url + "?getPage" + at, Form("q", "{\"pagenum\":2}"))));

                // getMHTPage follows the same gzip rule as getPage, checked here both ways.
                Assert.Contains("<p>stock page 1 of 2</p>", Text(Call(server.Url + "?getMHTPage" + at, Form("q", "{\"pagenum\":1}"))));
                Reply packedMht = Call(server.Url + "?getMHTPage" + at, Form("q", "{\"pagenum\":1}"), "gzip");
                Assert.Equal("gzip", packedMht.Headers["Content-Encoding"]);
                Assert.Contains("<p>stock page 1 of 2</p>", Encoding.UTF8.GetString(Gunzip(packedMht.Body)));

                Reply pdf = Call(server.Url + "?getPDFPage" + at, Form("q", "{\"pagenum\":2}"));
                Assert.Equal("application/pdf", pdf.ContentType);
                Assert.Contains("(stock page 2 of 2)", Encoding.ASCII.GetString(pdf.Body));

                // getIMAGE is a GET with all its parameters in the query. The body must begin with
                // the JPEG start marker FF D8.
                Reply image = Call(server.Url + "?getIMAGE" + at + "&docindex=0&pagenum=1&htmlstatus=1&fn=img&fm=13", null);
                Assert.Equal("image/jpeg", image.ContentType);
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { image.Body[0], image.Body[1] });
                // Error replies carry the code; the message text is blanked at the default secure level.
                Assert.Equal((int)OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, int.Parse(Json(Text(Call(server.Url + "?getIMAGE" + at + "&fm=7", null)), "errcode")));
            }
        }

        [Fact]
        public void ViewerExportAndPrintComeBackAsFiles()
        {
            using (RenderServer render = new RenderServer(0))
            using (new ManagerSettings(render.Port))
            using (BareHttp server = new BareHttp())
            {
                string token = Json(Text(Call(server.Url + "?newFrame", Form("q", "{\"report\":\"sales\"}"))), "token");
                string at = "&token=" + Uri.EscapeDataString(token);

                // requestExport returns an export token. checkExport reports completion for the
                // frame, and getExport needs both tokens.
                string requested = Text(Call(server.Url + "?requestExport" + at, Form("q", "{\"export.format\":\"pdf\",\"export.filename\":\"Sales Q1\"}")));
                string exportToken = Json(requested, "exporttoken");
                Assert.Contains("\"complete\":true", Text(Call(server.Url + "?checkExport" + at, Form("q", "{}"))));
                Reply export = Call(server.Url + "?getExport" + at + "&exporttoken=" + exportToken, null);
                Assert.Equal(HttpStatusCode.OK, export.Status);
                Assert.Equal("application/pdf", export.ContentType);
                // The header puts a tab after the semicolon and form-encodes the name, so "Sales
                // Q1" with format pdf becomes Sales+Q1.pdf.
                Assert.Equal("attachment;\tfilename=Sales+Q1.pdf;", export.Headers["Content-Disposition"]);
                Assert.StartsWith("%PDF", Encoding.ASCII.GetString(export.Body));

                string printToken = Json(Text(Call(server.Url + "?requestPrint" + at, Form("q", "{}"))), "printtoken");
                Assert.Contains("\"complete\":true", Text(Call(server.Url + "?checkPrint" + at, Form("q", "{}"))));
                Reply print = Call(server.Url + "?getPrint" + at + "&printtoken=" + printToken, null);
                Assert.Equal("application/pdf", print.ContentType);
                // Print files come back inline rather than as attachments.
                Assert.StartsWith("inline;", print.Headers["Content-Disposition"]);
                Assert.Contains("(sales)", Encoding.ASCII.GetString(print.Body));

                // A download the render server has nothing for is a 404 with its message.
                Reply missing = Call(server.Url + "?getExport" + at + "&exporttoken=X999", null);
                Assert.Equal(HttpStatusCode.NotFound, missing.Status);
                // The 404 body is the render server's message, and it names only the token part
                // before the separator.
                Assert.Equal("No such job: " + token.Substring(0, token.IndexOf("@SEP@")), Text(missing));
            }
        }

        [Fact]
        public void SchedulerExportOfSeveralDocumentsIsAZipAndPrintAndReflectArePdfs()
        {
            using (RenderServer render = new RenderServer(0))
            using (new ManagerSettings(render.Port))
            using (BareHttp server = new BareHttp())
            {
                // Each ozdN is Base64 report text and each paramN a flat JSON array of name, value
                // pairs. Only the first names csv, yet both entries are expected as .csv files.
                byte[] documents = Form("doc.cnt", "2",
                    "ozd1", Base64("North sales"), "param1", "[\"export.format\",\"csv\",\"export.filename\",\"north\"]",
                    "ozd2", Base64("South sales"), "param2", "[\"export.filename\",\"south\"]");
                // Scheduler batch calls need no frame; the token comes straight from the request
                // call.
                string token = Json(Text(Call(server.Url + "?requestSchedulerExport", documents)), "token");
                string at = "&token=" + Uri.EscapeDataString(token);
                // checkSchedulerExport is sent as a GET, while the print and reflect checks post
                // an empty q.
                Assert.Contains("\"complete\":true", Text(Call(server.Url + "?checkSchedulerExport" + at, null)));
                Reply zip = Call(server.Url + "?getSchedulerExport" + at, null);
                Assert.Equal("application/zip", zip.ContentType);
                Dictionary<string, string> entries = Unzip(zip.Body);
                Assert.Equal(new[] { "north.csv", "south.csv" }, Sorted(entries.Keys));
                Assert.StartsWith("South sales", entries["south.csv"]);

                string printToken = Json(Text(Call(server.Url + "?requestSchedulerPrint", documents)), "token");
                Assert.Contains("\"complete\":true", Text(Call(server.Url + "?checkSchedulerPrint&token=" + Uri.EscapeDataString(printToken), Form("q", "{}"))));
                Reply print = Call(server.Url + "?getSchedulerPrint&token=" + Uri.EscapeDataString(printToken), null);
                Assert.Equal("application/pdf", print.ContentType);
                string pdf = Encoding.ASCII.GetString(print.Body);
                Assert.Contains("(North sales)", pdf);
                Assert.Contains("(South sales)", pdf);

                byte[] signed = Encoding.ASCII.GetBytes("%PDF-1.4 signed form");
                // Reflect sends a PDF as Base64 with a name and an fm value. The same bytes come
                // back inline, named contract.pdf.
                string reflectToken = Json(Text(Call(server.Url + "?requestSchedulerReflect", Form("fn", "contract", "pdf", Convert.ToBase64String(signed), "fm", "3"))), "token");
                Assert.Contains("\"complete\":true", Text(Call(server.Url + "?checkSchedulerReflect&token=" + Uri.EscapeDataString(reflectToken), Form("q", "{}"))));
                Reply reflected = Call(server.Url + "?getSchedulerReflect&token=" + Uri.EscapeDataString(reflectToken), null);
                Assert.Equal(signed, reflected.Body);
                Assert.Equal("inline;\tfilename=contract.pdf;", reflected.Headers["Content-Disposition"]);

                // Batch documents are checked before any scheduler is asked.
                int before = render.Requests.Length;
                // doc.cnt of 2 with only ozd1 and an empty array, and doc.cnt of 1001 with no
                // documents, both get the no-JSON-value code.
                Assert.Equal((int)OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, int.Parse(Json(Text(Call(server.Url + "?requestSchedulerPrint", Form("doc.cnt", "2", "ozd1", "x", "param1", "[]"))), "errcode")));
                Assert.Equal((int)OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, int.Parse(Json(Text(Call(server.Url + "?requestSchedulerExport", Form("doc.cnt", "1001"))), "errcode")));
                Assert.Equal(before, render.Requests.Length);
            }
        }

        [Fact]
        public void DeadOrRefusingRenderServerComesBackAsTheViewerErrors()
        {
            // A port nothing listens on, so the relay cannot connect.
            int dead = BareServer.FreePort();
            using (new ManagerSettings(dead))
            using (BareHttp server = new BareHttp())
            {
                string frame = Text(Call(server.Url + "?newFrame", Form("q", "{\"report\":\"x\"}")));
                // The failed connection returns the gzip I/O code, and the text names the alias.
                Assert.Equal((int)OZErrorCode.SVGVIEWER_GZIP_IOERROR, int.Parse(Json(frame, "errcode")));
                Assert.Contains("Cannot connect to HTML5 manager " + Alias, frame);

                // newFrame without a form lacks its JSON, and getPage without a token gets the
                // no-token code.
                Assert.Equal((int)OZErrorCode.SVGVIEWER_RESTFUL_NOJSONVALUE, int.Parse(Json(Text(Call(server.Url + "?newFrame", null)), "errcode")));
                Assert.Equal((int)OZErrorCode.SVGVIEWER_RESTFUL_NOTOKENVALUE, int.Parse(Json(Text(Call(server.Url + "?getPage", Form("q", "{}"))), "errcode")));
            }
            using (RenderServer render = new RenderServer(0))
            using (new ManagerSettings(render.Port))
            using (BareHttp server = new BareHttp())
            {
                // The render server knows no such report: the page call fails with the network code.
                string page = Text(Call(server.Url + "?getPage&token=" + Uri.EscapeDataString("F404@SEP@" + Alias), Form("q", "{}")));
                // F404 is a token the render server has no frame for.
                Assert.Equal((int)OZErrorCode.SVGVIEWER_SCHEDUlER_NETWORK_IOERROR, int.Parse(Json(page, "errcode")));

                // A request the render server does not know comes back with its error status,
                // which the channel turns into a viewer error.
                oz.scheduler.cp.message.OZSCHDRequestSVGViewer unknown = new oz.scheduler.cp.message.OZSCHDRequestSVGViewer();
                unknown.MessageCode = 999;
                // Message code 999 is sent straight through zbgZ to the render server. The zggZ
                // thrown back carries -1 as its error code.
                zggZ refused = Assert.Throws<zggZ>(() => new zbgZ(new oz.platform.hm.Html5SchedulerInfo("127.0.0.1", render.Port, Alias, "")).Process(unknown));
                Assert.Equal(-1, (int)refused.ErrorCode);
            }
        }

        [Fact]
        public void ServerExportReturnsTheFileOrAZipOfSeveral()
        {
            using (BareHttp server = new BareHttp())
            {
                // ozserverexport=export in the form selects export. doc.cnt, ozdN and paramN
                // describe the documents, and export.filename names the single file.
                Reply one = Call(server.Url, Form("ozserverexport", "export", "doc.cnt", "1",
                    "ozd1", Base64("Sales report"), "param1", "[\"region\",\"north\"]",
                    "export.filename", "Sales.pdf", "export.format", "pdf"));
                Assert.Equal(HttpStatusCode.OK, one.Status);
                Assert.Equal("application/pdf", one.ContentType);
                Assert.Equal("attachment;\tfilename=Sales.pdf;", one.Headers["Content-Disposition"]);
                string pdf = Encoding.ASCII.GetString(one.Body);
                Assert.Contains("(Sales report)", pdf);
                // The body holds the report text and each parameter as name=value.
                Assert.Contains("(region=north)", pdf);

                Reply two = Call(server.Url, Form("ozserverexport", "export", "doc.cnt", "2",
                    "ozd1", Base64("Sales"), "param1", "[\"export.filename\",\"sales.txt\"]",
                    "ozd2", Base64("Stock"), "param2", "[\"export.filename\",\"stock.txt\",\"site\",\"b\"]",
                    "export.format", "txt", "OZ-Content-Disposition-Type", "inline"));
                // Two documents give a zip named from the first entry's base name: sales.txt leads
                // to sales.zip. OZ-Content-Disposition-Type turns the header to inline.
                Assert.Equal("application/zip", two.ContentType);
                Assert.Equal("inline;\tfilename=sales.zip;", two.Headers["Content-Disposition"]);
                Dictionary<string, string> entries = Unzip(two.Body);
                Assert.Equal(new[] { "sales.txt", "stock.txt" }, Sorted(entries.Keys));
                // A txt entry is the report text, then one name=value line per parameter, with
                // export.filename left out.
                Assert.Equal("Stock\nsite=b", entries["stock.txt"]);
            }
        }

        [Fact]
        public void ServerPrintReturnsThePdfInline()
        {
            using (BareHttp server = new BareHttp())
            {
                // Here the command travels in the query string, not the form. The two documents
                // are merged into one two-page PDF.
                Reply print = Call(server.Url + "?ozserverexport=print", Form("doc.cnt", "2",
                    "ozd1", Base64("Invoice 1"), "param1", "[\"customer\",\"ACME\"]",
                    "ozd2", Base64("Invoice 2"), "param2", "[]", "export.filename", "invoices.pdf"));
                Assert.Equal(HttpStatusCode.OK, print.Status);
                Assert.Equal("application/pdf", print.ContentType);
                Assert.Equal("inline;\tfilename=invoices.pdf;", print.Headers["Content-Disposition"]);
                string pdf = Encoding.ASCII.GetString(print.Body);
                Assert.Contains("/Count 2", pdf);
                Assert.Contains("(customer=ACME)", pdf);
                Assert.Contains("(Invoice 2)", pdf);
            }
        }

        [Fact]
        public void ServerExportFailuresAnswer404WithTheMessage()
        {
            using (BareHttp server = new BareHttp())
            {
                Reply noCount = Call(server.Url, Form("ozserverexport", "export", "ozd1", Base64("x")));
                Assert.Equal(HttpStatusCode.NotFound, noCount.Status);
                // A missing doc.cnt is a 404 whose body is the message text itself.
                Assert.Equal("The \"doc.cnt\" parameter not found.", Text(noCount));

                Reply noParams = Call(server.Url, Form("ozserverexport", "print", "doc.cnt", "1", "ozd1", Base64("x"), "param1", " "));
                // A param1 of only a space counts as no parameters.
                Assert.Equal("Document parameters not found.", Text(noParams));

                // The report viewer gets no file name to write: the export fails inside MakeExport.
                Reply noName = Call(server.Url, Form("ozserverexport", "export", "doc.cnt", "1", "ozd1", Base64("x"), "param1", "[]", "export.format", "pdf"));
                Assert.Equal(HttpStatusCode.NotFound, noName.Status);

                Reply unknown = Call(server.Url, Form("ozserverexport", "fax", "doc.cnt", "1"));
                // An unknown command value is echoed in the 404 text.
                Assert.Equal(HttpStatusCode.NotFound, unknown.Status);
                Assert.Equal("Unknown command; ozserverexport=fax", Text(unknown));
            }
        }

        [Fact]
        public void PreviewThreadWritesTheFileAndReportsThroughIsAliveThread()
        {
            // A fresh temp root per run; the preview writes its PDF into a preview folder below
            // it.
            string temp = Path.Combine(Path.GetTempPath(), "v9-preview-" + Guid.NewGuid().ToString("N"));
            // The display must be set before the server and its window system start.
            EnsureDisplay();
            using (new FrameworkRegistryKey())
            using (BareServer server = new BareServer(new OZBareServerLoader70()))
            {
                IServerPreviewEx preview = (IServerPreviewEx)server.Loader;
                // Connection parameters are separated by the given "|". Pdf is the format and temp
                // the output root. The returned id names the preview thread.
                string id = preview.setExportBindingPreviewReturn("connection.openfile=/Sales/west.ozr|region=west", "|", "Pdf", temp, false);
                Assert.True(preview.isAliveThread(id));

                // The file is written, then opened with the shell. No program opens a PDF here, so
                // the thread shows its error window and waits for it.
                Form window = null;
                // Waits up to thirty seconds (300 × 100 ms) for the thread's error window to show
                // among the open forms.
                for (int i = 0; i < 300 && window == null; i++)
                {
                    Thread.Sleep(100);
                    if (Application.OpenForms.Count > 0)
                        window = Application.OpenForms[0];
                }
                Assert.NotNull(window);
                string[] written = Directory.GetFiles(Path.Combine(temp, "preview"), "*.pdf");
                Assert.Single(written);
                string pdf = File.ReadAllText(written[0]);
                Assert.Contains("(/Sales/west.ozr)", pdf);
                Assert.Contains("(region=west)", pdf);
                // The thread stays alive while its window is open.
                Assert.True(preview.isAliveThread(id));

                // Close runs on the window's own thread through Invoke. The thread is then given
                // up to five seconds to end.
                window.Invoke(new Action(window.Close));
                for (int i = 0; i < 100 && preview.isAliveThread(id); i++)
                    Thread.Sleep(50);
                Assert.False(preview.isAliveThread(id));
                // An id that was never issued is reported as not alive rather than throwing.
                Assert.False(preview.isAliveThread("no-such-thread"));
            }
            Directory.Delete(temp, true);
        }

        [Fact]
        public void Html5ManagerAliasesAreAddedModifiedListedAndRemoved()
        {
            // The alias file the administration writes, deleted in finally whatever the test does.
            string file = Path.Combine(Path.Combine(BareServer.Home, "config"), "schedulerforhtml5svgviewer.properties");
            try
            {
                using (RenderServer render = new RenderServer(0))
                using (BareHttp server = new BareHttp())
                {
                    ServerConnector admin = new ServerConnector(server.Url, BareServer.Admin, BareServer.AdminPassword, true, false);
                    // Adds edge with a dead port, then renames it to render2 pointing at the live
                    // render server, whose port the file must then hold.
                    SendAlias(admin, OZFrameworkConst.ADD_SVGVIEWER_ALIAS, "edge", null, "127.0.0.1", BareServer.FreePort());
                    SendAlias(admin, OZFrameworkConst.MODIFY_SVGVIEWER_ALIAS, "edge", "render2", "127.0.0.1", render.Port);
                    Assert.Contains("render2.html5manager_port=" + render.Port, File.ReadAllText(file));

                    IDictionary list = Aliases(admin);
                    // Only render2 is listed, because the rename replaced edge.
                    Assert.Equal(new[] { "render2" }, Sorted(list.Keys));
                    Assert.Equal(render.Port.ToString(), ((IStringDictionary)list["render2"])["html5manager_port"]);

                    // The relay takes the changed alias at once.
                    string frame = Text(Call(server.Url + "?newFrame", Form("q", "{\"report\":\"a\"}")));
                    Assert.EndsWith("@SEP@render2", Json(frame, "token"));

                    // Removal needs only the alias. After it the list is empty and newFrame fails
                    // with the network code.
                    SendAlias(admin, OZFrameworkConst.REMOVE_SVGVIEWER_ALIAS, "render2", null, null, 0);
                    Assert.Empty(Aliases(admin).Keys);
                    Assert.Equal((int)OZErrorCode.SVGVIEWER_SCHEDUlER_NETWORK_IOERROR,
                        int.Parse(Json(Text(Call(server.Url + "?newFrame", Form("q", "{}"))), "errcode")));

                    ServerConnector guest = new ServerConnector(server.Url, "guest", "guest", false, false);
                    // A guest connector may not list aliases.
                    Assert.Throws<oz.framework.api.OZAPIException>(() => Aliases(guest));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// The connector fills in the session fields for the code, then the alias, new name and
        /// properties are set. A null ip sends an empty property list, as removal does.
        /// </summary>
        private static void SendAlias(ServerConnector admin, OZFrameworkConst code, string alias, string newAlias, string ip, int port)
        {
            FrameworkRequestProperties request = new FrameworkRequestProperties();
            admin.fillEssentialInformation(request, code);
            request.AliasName = alias;
            request.ModifiedAliasName = newAlias;
            OZAttributeList props = new OZAttributeList();
            if (ip != null)
            {
                props["html5manager_ip"] = ip;
                props["html5manager_port"] = port.ToString();
                props["serverURL"] = "http://127.0.0.1/";
                props["active"] = "true";
            }
            request.Properties = props;
            admin.Process(request);
        }

        private static IDictionary Aliases(ServerConnector admin)
        {
            FrameworkRequestProperties request = new FrameworkRequestProperties();
            admin.fillEssentialInformation(request, OZFrameworkConst.GET_SVGVIEWER_ALIAS_LIST);
            // Keys are alias names, and each value is that alias's property dictionary.
            return ((FrameworkResponseProperties)admin.Process(request)).Dictionary;
        }

        // ---------------------------------------------------------------- fixtures

        /// <summary>The HTML5 manager settings (config/html5manager.properties) naming one render
        /// server on loopback; written before the server starts, removed after.</summary>
        private sealed class ManagerSettings : IDisposable
        {
            private readonly string m_file = Path.Combine(Path.Combine(BareServer.Home, "config"), "html5manager.properties");

            internal ManagerSettings(int port)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_file));
                // Four keys per alias: ip, port, serverURL and active, each prefixed with the
                // alias and a dot.
                File.WriteAllText(m_file, Alias + ".html5manager_ip=127.0.0.1\n" + Alias + ".html5manager_port=" + port + "\n"
                    + Alias + ".serverURL=http://127.0.0.1/\n" + Alias + ".active=true\n");
            }

            public void Dispose()
            {
                File.Delete(m_file);
            }
        }

        /// <summary>The bare server in HTTP mode, started as the desktop host does (Loader80).</summary>
        private sealed class BareHttp : IDisposable
        {
            internal readonly string Url;

            internal BareHttp()
            {
                // The chosen port is passed by ref, so the URL uses whatever port the loader
                // writes back.
                int port = BareServer.FreePort();
                new OZBareServerLoader80().Start("-DoBareHttpServer", ref port, true, Path.GetTempPath());
                Url = "http://127.0.0.1:" + port + "/";
            }

            public void Dispose()
            {
                // Stops through the static OZServer.StopBareServer rather than through an
                // instance.
                oz.server.OZServer.StopBareServer();
            }
        }

        /// <summary>The registry key of installed .NET Framework versions that the preview checks
        /// (present on Windows; Mono emulates the registry). Created when missing, removed after.</summary>
        private sealed class FrameworkRegistryKey : IDisposable
        {
            private const string Ndp = "Software\\Microsoft\\NET Framework Setup\\NDP";
            private readonly bool m_created;

            internal FrameworkRegistryKey()
            {
                // Only the v4.0.30319 subkey is checked. m_created records whether this fixture
                // made it, so Dispose removes the tree only in that case.
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Ndp + "\\v4.0.30319"))
                {
                    if (key == null)
                    {
                        Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Ndp + "\\v4.0.30319").Close();
                        m_created = true;
                    }
                }
            }

            public void Dispose()
            {
                if (m_created)
                    Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(Ndp);
            }
        }

        /// <summary>A display for the preview's error window: the one in DISPLAY, else an Xvfb
        /// started for the test. The window system keeps its X connection for the life of this
        /// process, so the Xvfb is left to a watcher that stops it when this process ends.</summary>
        private static void EnsureDisplay()
        {
            // An existing DISPLAY is used as it is.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            Assert.True(File.Exists("/usr/bin/Xvfb"), "The preview's error window needs an X display (apt-get install xvfb).");
            // Starts at a random display from 90 to 189 and steps up past any with a lock file or
            // socket; if 120 is taken, 121 is tried.
            int display = 90 + new Random().Next(100);
            while (File.Exists("/tmp/.X" + display + "-lock") || File.Exists("/tmp/.X11-unix/X" + display))
                display++;
            int self = Process.GetCurrentProcess().Id;
            // Xvfb runs in the background while the shell checks each second that both this
            // process and Xvfb live, then kills Xvfb.
            string watch = "/usr/bin/Xvfb :" + display + " -nolisten tcp >/dev/null 2>&1 & x=$!; "
                + "while kill -0 " + self + " 2>/dev/null && kill -0 $x 2>/dev/null; do sleep 1; done; kill $x 2>/dev/null";
            ProcessStartInfo start = new ProcessStartInfo("/bin/sh", "-c \"" + watch + "\"");
            start.UseShellExecute = false;
            // The handle is disposed at once because nothing waits on the shell.
            Process.Start(start).Dispose();
            // Waits up to five seconds for the display socket, then points DISPLAY at it.
            for (int i = 0; i < 50 && !File.Exists("/tmp/.X11-unix/X" + display); i++)
                Thread.Sleep(100);
            Environment.SetEnvironmentVariable("DISPLAY", ":" + display);
        }

        // ---------------------------------------------------------------- HTTP as curl does it

        internal sealed class Reply
        {
            internal HttpStatusCode Status;
            internal string ContentType;
            internal WebHeaderCollection Headers;
            internal byte[] Body;
        }

        /// <summary>GET, or POST of a form body when one is given.</summary>
        internal static Reply Call(string url, byte[] form, string acceptEncoding = null)
        {
            // Status replies such as 404 are read like successes, so tests can assert on status
            // and body. Only a WebException without a response is rethrown.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.UserAgent = "curl/8.0";
            request.Timeout = 60000;
            // Accept-Encoding is sent only when asked for, so by default replies may come back
            // unpacked.
            if (acceptEncoding != null)
                request.Headers[HttpRequestHeader.AcceptEncoding] = acceptEncoding;
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream body = request.GetRequestStream())
                    body.Write(form, 0, form.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                if (e.Response == null)
                    throw;
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            {
                MemoryStream body = new MemoryStream();
                response.GetResponseStream().CopyTo(body);
                return new Reply { Status = response.StatusCode, ContentType = response.ContentType, Headers = response.Headers, Body = body.ToArray() };
            }
        }

        internal static byte[] Form(params string[] pairs)
        {
            StringBuilder sb = new StringBuilder();
            // Arguments alternate name, value, so an odd count throws on pairs[i + 1].
            // EscapeDataString turns a space into %20, not +.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                if (sb.Length > 0)
                    sb.Append('&');
                sb.Append(Uri.EscapeDataString(pairs[i])).Append('=').Append(Uri.EscapeDataString(pairs[i + 1]));
            }
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        internal static string Text(Reply reply)
        {
            return Encoding.UTF8.GetString(reply.Body);
        }

        /// <summary>A string or number member of a flat JSON reply.</summary>
        internal static string Json(string json, string name)
        {
            // Matches "name": followed by a quoted string with backslash escapes, or by an
            // optional minus and digits, with no space after the colon. Group 2 holds the string,
            // group 1 the number; {"token":"F1"} gives F1.
            Match m = Regex.Match(json, "\"" + Regex.Escape(name) + "\":(\"((?:[^\"\\\\]|\\\\.)*)\"|-?\\d+)");
            Assert.True(m.Success, name + " not in " + json);
            // String values are unescaped; numbers come back as their digits.
            return m.Groups[2].Success ? Regex.Unescape(m.Groups[2].Value) : m.Groups[1].Value;
        }

        private static string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        private static byte[] Gunzip(byte[] data)
        {
            using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                MemoryStream ms = new MemoryStream();
                gz.CopyTo(ms);
                return ms.ToArray();
            }
        }

        private static Dictionary<string, string> Unzip(byte[] data)
        {
            Dictionary<string, string> entries = new Dictionary<string, string>();
            using (ZipInputStream zip = new ZipInputStream(new MemoryStream(data)))
            {
                ZipEntry entry;
                // Entries are read in stream order, and a later duplicate name overwrites an
                // earlier one.
                while ((entry = zip.GetNextEntry()) != null)
                {
                    MemoryStream ms = new MemoryStream();
                    zip.CopyTo(ms);
                    entries[entry.Name] = Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            return entries;
        }

        private static string[] Sorted(ICollection keys)
        {
            List<string> list = new List<string>();
            foreach (object k in keys)
                list.Add(k.ToString());
            // An ordinal sort gives a fixed order for comparing key sets whatever order the
            // collection yields.
            list.Sort(StringComparer.Ordinal);
            return list.ToArray();
        }
    }
}
