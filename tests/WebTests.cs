/*
 * Tests the server's web entries: a bare HTTP server started through the loader, and the ASP.NET
 * page hosted inside the test process. The class fixture PageBehindTheCheck is shared by every
 * test of WebTests; on the first read of App it fills a PostgreSQL table, writes repository
 * settings, starts an AspNetApp whose domain runs a bare server, and stores a report and three
 * data modules through the client API. AspNetApp builds a temporary application folder and creates
 * a PageHost in a new ASP.NET application domain, and PageHost hands each HttpListener request,
 * wrapped in a ListenerWorkerRequest, to HttpRuntime. Tests reach it through Get, Post and Soap,
 * which all end in Send and return a Reply read whole, error statuses included. The data-changing
 * tests recreate web_dac themselves, and the fixture's Dispose drops both tables and deletes the
 * folders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using com.jaltalin.bareserver.dotnet;
using oz.framework.api;
using Xunit;

namespace tests
{
    /// <summary>
    /// The web entries: the bare HTTP server, the ASP.NET page and the handlers behind it.
    /// </summary>
    public class WebTests : IClassFixture<WebTests.PageBehindTheCheck>
    {
        /// <summary>
        /// The shared fixture. Its application starts only when a test reads App, so tests that
        /// never read it (the bare HTTP server and the unlicensed page) create no table and start
        /// no application.
        /// </summary>
        private readonly PageBehindTheCheck m_page;

        /// <summary>
        /// xUnit passes the same fixture instance to every instance of this class, so the
        /// application and its repository items are built at most once for all tests here.
        /// </summary>
        public WebTests(PageBehindTheCheck page)
        {
            m_page = page;
        }

        /// <summary>
        /// The page in an ASP.NET application whose server context was started in bare mode, so
        /// the page finds it started and skips the licence check. Its repository is a local one
        /// in a folder of its own, open to HTTP GET, holding what the client API put in: a report
        /// /web/report.ozr and the data modules /web/emp.odi, /web/dac.odi and /web/pic.odi over
        /// PostgreSQL.
        /// </summary>
        public sealed class PageBehindTheCheck : IDisposable
        {
            /// <summary>
            /// Content of /web/report.ozr; the GET test decompresses the reply body and compares it
            /// with this text.
            /// </summary>
            internal const string Report = "<ozr>report web</ozr>";
            /// <summary>
            /// Stays null until start runs; Dispose uses that to skip all cleanup when no test read
            /// App.
            /// </summary>
            private AspNetApp m_app;
            private string m_root;

            internal AspNetApp App
            {
                get
                {
                    if (m_app == null)
                    {
                        start();
                    }
                    return m_app;
                }
            }

            /// <summary>
            /// The order matters: the table and the administrator exist before anything connects,
            /// and repository.properties must be in place while the AspNetApp constructor starts
            /// its bare server, because the finally block deletes it right after. The items are
            /// written last, over the port that bare server reports.
            /// </summary>
            private void start()
            {
                // Three employees, two of them in department 10, which gives the rows 1|KING and
                // 2|CLARK the data tests expect for deptno=10; the module's default of 20 would
                // give SMITH alone.
                Pg("drop table if exists web_emp; create table web_emp(empno int, ename varchar(20), deptno int);"
                    + "insert into web_emp values (1,'KING',10),(2,'CLARK',10),(3,'SMITH',20);");
                // An administrator in bin/user.cif for the client below.
                new BareServer().Dispose();
                // The "N" format gives 32 hex digits without hyphens, so each fixture gets a
                // folder of its own; its temporary folder is the sibling m_root + "_tmp", and
                // Dispose removes both.
                m_root = Path.Combine(Path.GetTempPath(), "web-repo-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(m_root);
                string config = Path.Combine(BareServer.Home, "config");
                Directory.CreateDirectory(config);
                string properties = Path.Combine(config, "repository.properties");
                // One key=value per line; both folder paths end in a slash. The file lives in the
                // server home's config folder only for the duration of the try block below.
                File.WriteAllText(properties, "REPOSITORY_TYPE=NONE\nREPOSITORY_FILE_PATH=" + m_root + "/\nREPOSITORY_TEMP_DIRECTORY=" + m_root + "_tmp/\nREPOSITORY_ACCESS_BY_HTTP_GET=true\n");
                try
                {
                    // Since the file is deleted as soon as this call returns, the bare server
                    // started inside it must read these settings during the call; BarePort then
                    // holds the port the repository client below uses.
                    m_app = new AspNetApp(true);
                }
                finally
                {
                    File.Delete(properties);
                }
                // The administrator written to bin/user.cif above signs in here; the connection is
                // disposed once the items are stored.
                using (RepositoryEx repository = new RepositoryEx("127.0.0.1", m_app.BarePort, BareServer.Admin, BareServer.AdminPassword, false))
                {
                    // One category "web" under the root "/", which gives the category path /web
                    // that the item calls and every test use.
                    repository.CreateCategories(new[] { "web" }, new[] { "/" }, "web");
                    // Parallel arrays matched by index, four entries each: item name, description,
                    // category path, a flag per item (all false here) and the content stream;
                    // index 0 is the report, 1 to 3 the data modules.
                    repository.CreateItems(new[] { "report.ozr", "emp.odi", "dac.odi", "pic.odi" }, new[] { "web report", "web data module", "web data actions", "web binary field" }, new[] { "/web", "/web", "/web", "/web" }, new[] { false, false, false, false },
                        new Stream[] { new MemoryStream(Encoding.UTF8.GetBytes(Report)), new MemoryStream(Encoding.UTF8.GetBytes(Odi)), new MemoryStream(Encoding.UTF8.GetBytes(DacOdi)), new MemoryStream(Encoding.UTF8.GetBytes(PicOdi)) }, "web");
                }
            }

            /// <summary>
            /// The data module /web/emp.odi: the employees of one department (parameter deptno,
            /// default 20) from the PostgreSQL table web_emp, in data set "emp".
            /// </summary>
            internal const string Odi = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><OZDATAMODULE NAME=\"dm\">"
                + "<OZPARAMETERSTORE NAME=\"paramStore\"><OZPARAMETERSET NAME=\"OZParam\"><PARAMFIELD NAME=\"deptno\" TYPE=\"4\" VALUE=\"20\"/></OZPARAMETERSET></OZPARAMETERSTORE>"
                + "<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                + "<OZQUERY NAME=\"emp\"><![CDATA[select empno, ename from web_emp where deptno = #OZParam.deptno# order by empno]]>"
                + "<DATAFIELD NAME=\"empno\" TYPE=\"4\"/><DATAFIELD NAME=\"ename\" TYPE=\"12\"/></OZQUERY></OZDBSTORE></OZDATAMODULE>";

            /// <summary>
            /// The data module /web/pic.odi: one row of data set "pic", with the two bytes "hi" in
            /// the binary field "pic" and the text "hi" in the CLOB field "memo".
            /// </summary>
            internal const string PicOdi = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><OZDATAMODULE NAME=\"pic\">"
                + "<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                + "<OZQUERY NAME=\"pic\"><![CDATA[select decode('6869', 'hex') as pic, 'hi'::text as memo]]><DATAFIELD NAME=\"pic\" TYPE=\"2004\"/><DATAFIELD NAME=\"memo\" TYPE=\"2005\"/></OZQUERY></OZDBSTORE></OZDATAMODULE>";

            /// <summary>
            /// The data module /web/dac.odi: data set "rows" over the PostgreSQL table web_dac, with
            /// insert, update and delete commands.
            /// </summary>
            internal const string DacOdi = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><OZDATAMODULE NAME=\"dac\">"
                + "<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                + "<OZQUERY NAME=\"rows\" INSERT_ROW_QUERY=\"INSERT INTO web_dac (id, name) VALUES (?, ?)\" UPDATE_ROW_QUERY=\"UPDATE web_dac SET name = ? WHERE id = ?\" DELETE_ROW_QUERY=\"DELETE FROM web_dac WHERE id = ?\">"
                + "<![CDATA[select id, name from web_dac order by id]]><DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZQUERY></OZDBSTORE></OZDATAMODULE>";

            /// <summary>
            /// Opens its own connection, runs sql and joins the first two columns of each row as
            /// "a:b", rows separated by commas; for example, rows (1,'uno') and (3,'three') give
            /// "1:uno,3:three". The query needs at least two columns, and no rows gives "".
            /// </summary>
            internal static string Query(string sql)
            {
                List<string> rows = new List<string>();
                using (Npgsql.NpgsqlConnection connection = new Npgsql.NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=oztest;Username=oz;Password=oz"))
                {
                    connection.Open();
                    using (Npgsql.NpgsqlCommand command = new Npgsql.NpgsqlCommand(sql, connection))
                    using (Npgsql.NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // GetValue returns the boxed value, so an int column turns into its
                            // decimal text through the string concatenation.
                            rows.Add(reader.GetValue(0) + ":" + reader.GetValue(1));
                        }
                    }
                }
                return string.Join(",", rows);
            }

            /// <summary>
            /// Runs a script that returns nothing; the tests pass several statements separated by
            /// semicolons in a single command to drop, create and fill a table at once.
            /// </summary>
            internal static void Pg(string sql)
            {
                using (Npgsql.NpgsqlConnection connection = new Npgsql.NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=oztest;Username=oz;Password=oz"))
                {
                    connection.Open();
                    using (Npgsql.NpgsqlCommand command = new Npgsql.NpgsqlCommand(sql, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }

            /// <summary>
            /// Stops the application first (its listener and the bare server in its domain), then
            /// drops web_emp and also web_dac, which only the DAC tests create; "if exists" keeps
            /// the script from failing when a table is absent.
            /// </summary>
            public void Dispose()
            {
                if (m_app != null)
                {
                    m_app.Dispose();
                    Pg("drop table if exists web_emp; drop table if exists web_dac");
                    // The repository folder and its temporary sibling; a failed delete is ignored,
                    // so one leftover folder neither stops the other from being removed nor fails
                    // the teardown.
                    foreach (string dir in new[] { m_root, m_root + "_tmp" })
                    {
                        try
                        {
                            Directory.Delete(dir, true);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The bare server in HTTP mode, as the desktop host starts it through Loader80.
        /// </summary>
        private sealed class BareHttpServer : IDisposable
        {
            /// <summary>
            /// The port the server really listens on, read back after Start, since Start receives
            /// it by ref.
            /// </summary>
            internal readonly int Port;

            internal BareHttpServer()
            {
                // FreePort only picks a candidate; Start may change the value through the ref
                // parameter, which is why Port is assigned only after the call.
                int port = BareServer.FreePort();
                new OZBareServerLoader80().Start("-DoBareHttpServer", ref port, true, Path.GetTempPath());
                Port = port;
            }

            /// <summary>
            /// Ends in a slash, so tests append a file name, a query or "upload" directly.
            /// </summary>
            internal string Url
            {
                get { return "http://127.0.0.1:" + Port + "/"; }
            }

            /// <summary>
            /// StopBareServer is static and takes no port, so it stops the bare server of the
            /// process; the test then checks that the port no longer accepts connections.
            /// </summary>
            public void Dispose()
            {
                oz.server.OZServer.StopBareServer();
            }
        }

        [Fact]
        public void BareHttpServerServesViewerFilesProtocolAndUploads()
        {
            // The server serves viewer files from this folder under its home, so the file is
            // written before the server starts.
            string viewer = Path.Combine(BareServer.Home, "viewer");
            Directory.CreateDirectory(viewer);
            File.WriteAllText(Path.Combine(viewer, "web-index.html"), "<html>viewer</html>");
            // Kept outside the using block so the port can be checked after Dispose has stopped
            // the server.
            int port;
            using (BareHttpServer server = new BareHttpServer())
            {
                port = server.Port;
                Reply file = Get(server.Url + "web-index.html");
                Assert.Equal(HttpStatusCode.OK, file.Status);
                Assert.Equal("text/html", file.Headers["Content-Type"]);
                Assert.Equal("<html>viewer</html>", file.Text);
                // A missing viewer file gets 404 with the text "Cannot find " followed by the
                // request path.
                Reply missing = Get(server.Url + "web-none.html");
                Assert.Equal(HttpStatusCode.NotFound, missing.Status);
                Assert.Equal("Cannot find /web-none.html", missing.Text);

                // A Service built from a URL rather than a host and port speaks the protocol over
                // HTTP to the same server.
                Assert.True(new Service(server.Url, "guest", "guest", false, false).Ping());
                // A form post that names no viewer command nor export goes to the protocol handler whole.
                Reply unrouted = Post(server.Url + "?getFoo", "application/x-www-form-urlencoded", "q={}");
                // The protocol error still comes back with status 200; its body is UTF-16
                // big-endian text, hence the BigEndianUnicode decoding rather than Reply.Text.
                Assert.Equal(HttpStatusCode.OK, unrouted.Status);
                Assert.Contains("OZCPExceptionMessage", Encoding.BigEndianUnicode.GetString(unrouted.Body));

                // The first part is a plain form field; only the file part's bytes come back,
                // base64-encoded, as the reply body.
                string boundary = "webboundary";
                string body = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"x\"\r\n\r\nskip\r\n"
                    + "--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"a.bin\"\r\nContent-Type: application/octet-stream\r\n\r\nhello upload\r\n"
                    + "--" + boundary + "--\r\n";
                Reply upload = Post(server.Url + "upload", "multipart/form-data; boundary=" + boundary, body);
                Assert.Equal(Convert.ToBase64String(Encoding.ASCII.GetBytes("hello upload")), upload.Text);
                // The same body under a boundary that matches none of its parts fails with 500 and
                // the multipart error text.
                Reply broken = Post(server.Url + "upload", "multipart/form-data; boundary=other", body);
                Assert.Equal(HttpStatusCode.InternalServerError, broken.Status);
                Assert.StartsWith("Processing of multipart/form-data request failed.", broken.Text);
            }
            Assert.False(BareServer.Accepts(port));
        }

        [Fact]
        public void PageWithoutALicenceRefuses()
        {
            // Without startBareServer no server context is started in the domain, so the page does
            // its own licence check, and the request below fails it.
            using (AspNetApp app = new AspNetApp(false))
            {
                // The same URL PageServesTheWsdl gets with status 200 from the started
                // application.
                Reply reply = Get(app.Url + "OZServer.aspx/ODIService?wsdl");
                Assert.Equal(HttpStatusCode.ServiceUnavailable, reply.Status);
                Assert.StartsWith("OZLicenseCheckException", reply.Text);
            }
        }

        [Fact]
        public void PageServesTheWsdl()
        {
            // Xml asserts status 200 before parsing; XPath prefixes only work once bound through
            // the namespace manager below.
            XmlDocument wsdl = Get(m_page.App.Url + "OZServer.aspx/ODIService?wsdl").Xml();
            XmlNamespaceManager ns = new XmlNamespaceManager(wsdl.NameTable);
            ns.AddNamespace("wsdl", "http://schemas.xmlsoap.org/wsdl/");
            ns.AddNamespace("soap", "http://schemas.xmlsoap.org/wsdl/soap/");
            Assert.NotNull(wsdl.SelectSingleNode("//wsdl:operation[@name='requestDataModule']", ns));
            // The service address in the WSDL names the same host and port the request used.
            Assert.Equal(m_page.App.Url + "OZServer.aspx/ODIService", wsdl.SelectSingleNode("//soap:address/@location", ns).Value);
        }

        [Fact]
        public void PageGivesARepositoryItemByGetAndNotModifiedOnItsETag()
        {
            // %2Fweb is the URL-encoded category path /web.
            string url = m_page.App.Url + "OZServer.aspx?category_id=%2Fweb&item_name=report.ozr";
            Reply reply = Get(url);
            Assert.Equal(HttpStatusCode.OK, reply.Status);
            string etag = reply.Headers["ETag"];
            Assert.NotNull(etag);
            // An unencrypted report goes out gzip-compressed.
            using (Stream body = new System.IO.Compression.GZipStream(new MemoryStream(reply.Body), System.IO.Compression.CompressionMode.Decompress))
            {
                Assert.Equal(PageBehindTheCheck.Report, new StreamReader(body).ReadToEnd());
            }

            // Sending back the ETag gives 304; force_refresh=true gives 200 despite the match; an
            // item that does not exist gives 400.
            Assert.Equal(HttpStatusCode.NotModified, Get(url, "If-None-Match", etag).Status);
            Assert.Equal(HttpStatusCode.OK, Get(url + "&force_refresh=true", "If-None-Match", etag).Status);
            Assert.Equal(HttpStatusCode.BadRequest, Get(m_page.App.Url + "OZServer.aspx?category_id=%2Fweb&item_name=none.ozr").Status);
        }

        [Fact]
        public void SoapRequestDataModuleReturnsTheRowsOfTheDataModule()
        {
            // xmlns="" on OZDATA resets the default namespace, so the elements inside are
            // unqualified. deptno=10 overrides the module's default of 20; "other" names no
            // parameter the module declares.
            string request = "<requestDataModule xmlns=\"http://ws.jaltalin.com\"><OZDATA xmlns=\"\"><ODINAME>emp.odi</ODINAME><CATEGORY>/web</CATEGORY>"
                + "<OZPARAMS><PARAM><NAME>deptno</NAME><VALUE>10</VALUE></PARAM><PARAM><NAME>other</NAME><VALUE>0</VALUE></PARAM></OZPARAMS></OZDATA></requestDataModule>";
            XmlDocument reply = Soap(request, "requestDataModule").Xml();
            List<string> rows = new List<string>();
            // local-name() matches regardless of namespaces: the data set whose NAME child is
            // "emp", then each of its RECORD elements, whose COLS/COL values are joined in order
            // with "|".
            foreach (XmlNode record in reply.SelectNodes("//*[local-name()='OZDATASET'][*[local-name()='NAME']='emp']//*[local-name()='RECORD']"))
            {
                List<string> cols = new List<string>();
                foreach (XmlNode col in record.SelectNodes("*[local-name()='COLS']/*[local-name()='COL']"))
                {
                    cols.Add(col.InnerText);
                }
                rows.Add(string.Join("|", cols));
            }
            Assert.Equal(new[] { "1|KING", "2|CLARK" }, rows.ToArray());

            // A CLOB is its text in a plain base64 data URI.
            reply = Soap(request.Replace("emp.odi", "pic.odi"), "requestDataModule").Xml();
            // Index 1 is the second column, memo; "aGk=" is the base64 of the two bytes of "hi".
            // The request keeps the deptno and other parameters, which pic.odi does not declare.
            Assert.Equal("data:;base64,aGk=", reply.SelectNodes("//*[local-name()='OZDATASET'][*[local-name()='NAME']='pic']//*[local-name()='COL']")[1].InnerText);
        }

        [Fact]
        public void DataServiceReturnsTheRowsInXmlJsonAndCsv()
        {
            // The URL ends in "ozds.format=" so each call below appends the format name; deptno=10
            // goes in as a plain query parameter.
            string url = m_page.App.Url + "OZServer.aspx?ozds.enable=true&ozds.odifullpath=%2Fweb%2Femp.odi&deptno=10&ozds.format=";
            List<string> rows = new List<string>();
            foreach (XmlNode record in Get(url + "xml").Xml().SelectNodes("/OZDATASERVICE/DATASETS/DATASET[@NAME='emp']/RECORD"))
            {
                rows.Add(record.SelectSingleNode("empno").InnerText + "|" + record.SelectSingleNode("ename").InnerText);
            }
            Assert.Equal(new[] { "1|KING", "2|CLARK" }, rows.ToArray());

            // All whitespace is removed before comparing, so the server's formatting does not
            // matter; the values compared contain no spaces.
            string json = System.Text.RegularExpressions.Regex.Replace(Get(url + "json").Text, "\\s", "");
            Assert.Equal("{\"emp\":[{\"empno\":1,\"ename\":\"KING\"},{\"empno\":2,\"ename\":\"CLARK\"}]}", json);

            string csv = Get(url + "csv&ozds.csvincludefieldname=true").Text;
            // With the field-name flag the header row comes first, and every line ends in CRLF,
            // the last one included.
            Assert.Equal("empno,ename\r\n1,KING\r\n2,CLARK\r\n", csv);

            // A client that takes gzip gets the body compressed.
            Reply gzip = Get(url + "csv&ozds.csvincludefieldname=true", "Accept-Encoding", "gzip");
            // The decompressed body must equal the uncompressed reply above, byte for byte after
            // UTF-8 decoding.
            Assert.Equal("gzip", gzip.Headers["Content-Encoding"]);
            using (Stream body = new System.IO.Compression.GZipStream(new MemoryStream(gzip.Body), System.IO.Compression.CompressionMode.Decompress))
            {
                Assert.Equal(csv, new StreamReader(body).ReadToEnd());
            }

            // A binary field is a base64 data URI in the XML.
            XmlNode pic = Get(url.Replace("emp.odi", "pic.odi") + "xml").Xml().SelectSingleNode("/OZDATASERVICE/DATASETS/DATASET[@NAME='pic']/RECORD/pic");
            // Replacing "emp.odi" also turns %2Femp.odi into %2Fpic.odi; the binary field holds
            // the bytes 0x68 0x69, which base64 turns into "aGk=".
            Assert.Equal("data:;base64,aGk=", pic.InnerText);
        }

        [Fact]
        public void SoapRequestDacInsertsUpdatesAndDeletesRows()
        {
            // Starts from exactly the rows 1 and 2 on every run, whatever an earlier run left
            // behind.
            PageBehindTheCheck.Pg("drop table if exists web_dac; create table web_dac(id int primary key, name varchar(20)); insert into web_dac values (1,'one'),(2,'two');");
            // The update's SOURCE carries the new name and its DESTINATION the id, the two
            // placeholders of UPDATE_ROW_QUERY in that order; the insert needs only SOURCE and the
            // delete only DESTINATION.
            XmlDocument reply = Soap(DacRequest("requestDAC", DacAction("Insert", "<SOURCE>" + Field("S", "id", "INTEGER", "3") + Field("S", "name", "VARCHAR", "three") + "</SOURCE>")
                + DacAction("RowUpdate", "<SOURCE>" + Field("S", "name", "VARCHAR", "uno") + "</SOURCE><DESTINATION>" + Field("D", "id", "INTEGER", "1") + "</DESTINATION>")
                + DacAction("Delete", "<DESTINATION>" + Field("D", "id", "INTEGER", "2") + "</DESTINATION>")), "requestDAC").Xml();
            List<string> messages = new List<string>();
            foreach (XmlNode message in reply.SelectNodes("//*[local-name()='DATAACTIONINFO']/*[local-name()='MESSAGE']"))
            {
                messages.Add(message.InnerText);
            }
            // One MESSAGE per action, in the order sent, each "1".
            Assert.Equal(new[] { "1", "1", "1" }, messages.ToArray());
            // Afterwards row 1 is renamed, row 2 is gone and row 3 was added.
            Assert.Equal("1:uno,3:three", PageBehindTheCheck.Query("select id, name from web_dac order by id"));
        }

        [Fact]
        public void SoapRequestDac2InsertsAndReturnsTheDataModuleAfterwards()
        {
            // A single row 1 before the call; the reply must show the inserted row 2 too, so the
            // data set is queried after the insert runs.
            PageBehindTheCheck.Pg("drop table if exists web_dac; create table web_dac(id int primary key, name varchar(20)); insert into web_dac values (1,'one');");
            XmlDocument reply = Soap(DacRequest("requestDAC2", DacAction("Insert", "<SOURCE>" + Field("S", "id", "INTEGER", "2") + Field("S", "name", "VARCHAR", "two") + "</SOURCE>")), "requestDAC2").Xml();
            List<string> rows = new List<string>();
            foreach (XmlNode record in reply.SelectNodes("//*[local-name()='OZDATASET'][*[local-name()='NAME']='rows']//*[local-name()='RECORD']"))
            {
                List<string> cols = new List<string>();
                foreach (XmlNode col in record.SelectNodes("*[local-name()='COLS']/*[local-name()='COL']"))
                {
                    cols.Add(col.InnerText);
                }
                rows.Add(string.Join(":", cols));
            }
            Assert.Equal(new[] { "1:one", "2:two" }, rows.ToArray());
        }

        /// <summary>
        /// The action name is both the element name and the SOAPAction of the call. dac.odi
        /// declares no parameter, so "unused" only fills OZPARAMS; actions is a run of
        /// DATAACTIONINFO elements placed inside OZDATAACTIONS.
        /// </summary>
        private static string DacRequest(string action, string actions)
        {
            return "<" + action + " xmlns=\"http://ws.jaltalin.com\"><OZDATA xmlns=\"\"><ODINAME>dac.odi</ODINAME><CATEGORY>/web</CATEGORY>"
                + "<OZPARAMS><PARAM><NAME>unused</NAME><VALUE>0</VALUE></PARAM></OZPARAMS><OZDATAACTIONS>" + actions + "</OZDATAACTIONS></OZDATA></" + action + ">";
        }

        /// <summary>
        /// SETNAME "rows" is the name of the OZQUERY in DacOdi whose insert, update and delete
        /// commands the action runs.
        /// </summary>
        private static string DacAction(string type, string fields)
        {
            return "<DATAACTIONINFO><SETNAME>rows</SETNAME><TYPE>" + type + "</TYPE>" + fields + "</DATAACTIONINFO>";
        }

        /// <summary>
        /// element is "S" inside SOURCE or "D" inside DESTINATION. Name and value go into the XML
        /// as they are, without escaping, so they must not contain "&lt;" or "&amp;".
        /// </summary>
        private static string Field(string element, string name, string type, string value)
        {
            return "<" + element + "><NAME>" + name + "</NAME><TYPE>" + type + "</TYPE><VALUE>" + value + "</VALUE></" + element + ">";
        }

        [Fact]
        public void PageAnswersABadSoapBodyWithAFault()
        {
            string url = m_page.App.Url + "OZServer.aspx/ODIService";
            // Not XML at all gives 500 with a soap:Server fault; a well-formed body naming an
            // unknown method gives 500 with a soap:Client fault naming that method.
            Reply reply = Post(url, "text/xml; charset=utf-8", "not a soap envelope", "SOAPAction", "\"requestDataModule\"");
            Assert.Equal(HttpStatusCode.InternalServerError, reply.Status);
            Assert.Contains("soap:Server", reply.Fault());

            reply = Soap("<requestSomething xmlns=\"http://ws.jaltalin.com\"/>", "requestSomething");
            Assert.Equal(HttpStatusCode.InternalServerError, reply.Status);
            string fault = reply.Fault();
            Assert.Contains("soap:Client", fault);
            Assert.Contains("Not supported web method; requestSomething", fault);
        }

        [Fact]
        public void PageAnswersProtocolRequestsAndUploads()
        {
            string url = m_page.App.Url + "OZServer.aspx";
            // A protocol call through the page instead of the bare HTTP server.
            Assert.True(new Service(url, "guest", "guest", false, false).Ping());

            string boundary = "webpage";
            string body = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"a.bin\"\r\nContent-Type: application/octet-stream\r\n\r\npage upload\r\n--" + boundary + "--\r\n";
            // An upload with the file part alone: the reply is the base64 of its content.
            Assert.Equal(Convert.ToBase64String(Encoding.ASCII.GetBytes("page upload")), Post(url, "multipart/form-data; boundary=" + boundary, body).Text);
        }

        /// <summary>
        /// A SOAP call of the web service.
        /// </summary>
        private Reply Soap(string body, string action)
        {
            // Wraps the body in a SOAP 1.1 envelope and sends the action quoted in the SOAPAction
            // header, to the same address the WSDL names.
            return Post(m_page.App.Url + "OZServer.aspx/ODIService", "text/xml; charset=utf-8",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>",
                "SOAPAction", "\"" + action + "\"");
        }

        /// <summary>
        /// An HTTP reply, read whole.
        /// </summary>
        private sealed class Reply
        {
            internal HttpStatusCode Status;
            internal WebHeaderCollection Headers;
            /// <summary>
            /// Whole body as received; it may be gzip, XML or UTF-16 text, so each test decodes it
            /// itself.
            /// </summary>
            internal byte[] Body;

            /// <summary>
            /// Decodes as UTF-8; the UTF-16 protocol replies need Body directly.
            /// </summary>
            internal string Text
            {
                get { return Encoding.UTF8.GetString(Body); }
            }

            /// <summary>
            /// The body of a successful reply as XML.
            /// </summary>
            internal XmlDocument Xml()
            {
                // The assertion message carries status and body, so a failed request shows the
                // server's text.
                Assert.True(Status == HttpStatusCode.OK, Status + " " + Text);
                XmlDocument xml = new XmlDocument();
                // Loading from bytes lets XmlDocument take the encoding from the document itself.
                xml.Load(new MemoryStream(Body));
                return xml;
            }

            /// <summary>
            /// The fault code and text of a SOAP fault reply.
            /// </summary>
            internal string Fault()
            {
                // No status check here: faults come back with status 500. faultcode and
                // faultstring are unqualified children of Fault; the result is "code text", for
                // example "soap:Client Not supported web method; requestSomething".
                XmlDocument reply = new XmlDocument();
                reply.Load(new MemoryStream(Body));
                XmlNamespaceManager ns = new XmlNamespaceManager(reply.NameTable);
                ns.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                XmlNode fault = reply.SelectSingleNode("/soap:Envelope/soap:Body/soap:Fault", ns);
                Assert.NotNull(fault);
                return fault.SelectSingleNode("faultcode").InnerText + " " + fault.SelectSingleNode("faultstring").InnerText;
            }
        }

        /// <summary>
        /// The body is always encoded as UTF-8, whatever charset contentType names; headers come as
        /// name, value pairs.
        /// </summary>
        private static Reply Post(string url, string contentType, string body, params string[] headers)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = contentType;
            byte[] data = Encoding.UTF8.GetBytes(body);
            return Send(request, data, headers);
        }

        private static Reply Get(string url, params string[] headers)
        {
            // No body, so Send opens no request stream.
            return Send((HttpWebRequest)WebRequest.Create(url), null, headers);
        }

        /// <summary>
        /// Extra headers are read in pairs, even index the name and odd index the value, so the
        /// array must have an even length. A WebException that carries a response becomes an
        /// ordinary Reply, so tests can assert 304, 400, 500 or 503; one without a response
        /// (refused connection, timeout) is rethrown.
        /// </summary>
        private static Reply Send(HttpWebRequest request, byte[] data, string[] headers)
        {
            request.Timeout = 60000;
            for (int i = 0; i < headers.Length; i += 2)
            {
                request.Headers[headers[i]] = headers[i + 1];
            }
            if (data != null)
            {
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                if (e.Response == null)
                {
                    throw;
                }
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            {
                // Read whole before the response is disposed, together with its status and
                // headers.
                MemoryStream body = new MemoryStream();
                response.GetResponseStream().CopyTo(body);
                return new Reply { Status = response.StatusCode, Headers = response.Headers, Body = body.ToArray() };
            }
        }
    }

    /// <summary>
    /// Stand-in for xsp4, whose Debian build (4.2) does not start on Mono 6.8: an ASP.NET
    /// application in its own application domain (System.Web.Hosting.ApplicationHost) with a
    /// web.config that maps every path to the server's page and names the server home in
    /// appSettings "ozserver.properties". Requests reach it through an HttpListener on loopback.
    /// With startBareServer the domain first starts a bare server, whose context the page then
    /// finds started.
    /// </summary>
    internal sealed class AspNetApp : IDisposable
    {
        /// <summary>
        /// The listener's address, ending in a slash.
        /// </summary>
        internal readonly string Url;
        /// <summary>
        /// Stays 0 when the constructor was given false.
        /// </summary>
        internal readonly int BarePort;
        private readonly string m_dir;
        private readonly PageHost m_host;

        /// <summary>
        /// Steps in order: folder, bin link, web.config, application domain, optional bare server,
        /// listener; the listener starts last, so no request reaches the page before the bare
        /// server is running.
        /// </summary>
        internal AspNetApp(bool startBareServer)
        {
            m_dir = Path.Combine(Path.GetTempPath(), "web-aspnet-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
            // The application's bin folder is the server's folder.
            run("ln", "-s \"" + BareServer.Home + "\" \"" + Path.Combine(m_dir, "bin") + "\"");
            // appSettings names the server home; every verb and every path go to the page handler,
            // so the page needs no file in the folder; shadow copying of bin assemblies is turned
            // off.
            File.WriteAllText(Path.Combine(m_dir, "web.config"),
                "<?xml version=\"1.0\"?>\n<configuration>\n"
                + "  <appSettings>\n    <add key=\"ozserver.properties\" value=\"" + BareServer.Home + "\" />\n  </appSettings>\n"
                + "  <system.web>\n"
                + "    <hostingEnvironment shadowCopyBinAssemblies=\"false\" />\n"
                + "    <httpHandlers>\n      <add verb=\"*\" path=\"*\" type=\"oz.server.OZIISPage, oz\" />\n    </httpHandlers>\n"
                + "  </system.web>\n</configuration>\n");
            // Creates the new application domain with virtual path "/" over m_dir and returns a
            // remoting proxy; every call on m_host runs inside that domain.
            m_host = (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", m_dir);
            if (startBareServer)
            {
                // The port passed is only a candidate; the port the server started on is what gets
                // stored.
                BarePort = m_host.StartBareServer(BareServer.FreePort());
            }
            // The listener takes another free port of its own, apart from the bare server's.
            int port = BareServer.FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            m_host.Listen(Url);
        }

        /// <summary>
        /// Starts the command and blocks until it ends; used for ln and rm.
        /// </summary>
        private static void run(string command, string arguments)
        {
            using (Process process = Process.Start(command, arguments))
            {
                process.WaitForExit();
            }
        }

        public void Dispose()
        {
            // Stops the listener and, if it was started, the domain's bare server before any file
            // is removed.
            m_host.Stop();
            try
            {
                // The link first, so that nothing behind it is touched.
                run("rm", "\"" + Path.Combine(m_dir, "bin") + "\"");
                Directory.Delete(m_dir, true);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Lives in the ASP.NET application domain: hands each request of its listener to HttpRuntime.
    /// </summary>
    public sealed class PageHost : MarshalByRefObject
    {
        /// <summary>
        /// Created by Listen; Stop closes it, which ends the accept loop.
        /// </summary>
        private HttpListener m_listener;
        /// <summary>
        /// Set only by StartBareServer, so Stop stops a bare server only when this domain started
        /// one.
        /// </summary>
        private bool m_bare;

        /// <summary>
        /// A null lease keeps this object alive for good, so the proxy AspNetApp holds does not
        /// expire however long the tests run.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public int StartBareServer(int port)
        {
            m_bare = true;
            // Runs inside the application domain, which is why the page there finds the server
            // context started; returns the port actually used.
            return oz.server.OZServer.StartBareServer(port, true);
        }

        public void Listen(string prefix)
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(prefix);
            m_listener.Start();
            // GetContext blocks until a request arrives; once Stop closes the listener it throws,
            // and the loop returns. Each request is handed to the thread pool, so a slow page does
            // not hold up accepting.
            Thread thread = new Thread(() =>
            {
                while (m_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = m_listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    ThreadPool.QueueUserWorkItem(handle, context);
                }
            });
            // A background thread does not keep the process alive after the tests end.
            thread.IsBackground = true;
            thread.Start();
        }

        private static void handle(object state)
        {
            HttpListenerContext context = (HttpListenerContext)state;
            try
            {
                // The request body is read whole in this constructor, before the runtime sees the
                // request.
                ListenerWorkerRequest request = new ListenerWorkerRequest(context);
                HttpRuntime.ProcessRequest(request);
                // ProcessRequest may finish the request later; EndOfRequest sets Done, and the
                // wait gives up after 60 seconds.
                request.Done.WaitOne(60000);
            }
            finally
            {
                try
                {
                    // Closing sends whatever the page wrote; an error here, such as a client
                    // already gone, is ignored.
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        public void Stop()
        {
            // Makes the blocked GetContext throw, which ends the accept thread.
            m_listener.Close();
            if (m_bare)
            {
                oz.server.OZServer.StopBareServer();
            }
        }
    }

    /// <summary>
    /// An HttpListener request as ASP.NET sees it.
    /// </summary>
    internal sealed class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext m_context;
        private readonly byte[] m_body;
        private readonly string m_filePath;
        private readonly string m_pathInfo;
        /// <summary>
        /// Set by EndOfRequest; handle waits on it before closing the response.
        /// </summary>
        internal readonly ManualResetEvent Done = new ManualResetEvent(false);

        /// <summary>
        /// The base gets the page path without its leading slash and the query without "?"; its
        /// output writer is TextWriter.Null, because the response goes out through the Send
        /// overrides below.
        /// </summary>
        internal ListenerWorkerRequest(HttpListenerContext context)
            : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            m_context = context;
            MemoryStream body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            m_body = body.ToArray();
            // "/OZServer.aspx/ODIService": the page is the file, the rest the path info.
            string path = context.Request.Url.AbsolutePath;
            // The first dot marks the page, and the first slash after it starts the path info: in
            // "/OZServer.aspx/ODIService" the dot is at 9 and the slash at 14. A path without a
            // dot, such as "/upload", keeps the whole path as file and "" as path info.
            int dot = path.IndexOf('.');
            int slash = dot < 0 ? -1 : path.IndexOf('/', dot);
            m_filePath = slash < 0 ? path : path.Substring(0, slash);
            m_pathInfo = slash < 0 ? "" : path.Substring(slash);
        }

        /// <summary>
        /// The full path, while GetFilePath and GetPathInfo return its two halves.
        /// </summary>
        public override string GetUriPath() { return m_context.Request.Url.AbsolutePath; }
        public override string GetFilePath() { return m_filePath; }
        public override string GetPathInfo() { return m_pathInfo; }
        public override string GetQueryString() { return m_context.Request.Url.Query.TrimStart('?'); }
        public override string GetRawUrl() { return m_context.Request.RawUrl; }
        public override string GetHttpVerbName() { return m_context.Request.HttpMethod; }
        /// <summary>
        /// Always reports HTTP/1.1, whatever version the client used.
        /// </summary>
        public override string GetHttpVersion() { return "HTTP/1.1"; }
        public override string GetRemoteAddress() { return m_context.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return m_context.Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return m_context.Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return m_context.Request.LocalEndPoint.Port; }
        public override string GetServerName() { return m_context.Request.Url.Host; }

        /// <summary>
        /// The index maps to a header name through the base class's table; a header the client did
        /// not send gives null.
        /// </summary>
        public override string GetKnownRequestHeader(int index)
        {
            return m_context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return m_context.Request.Headers[name];
        }

        /// <summary>
        /// Every request header without a known index, as name, value pairs.
        /// </summary>
        public override string[][] GetUnknownRequestHeaders()
        {
            List<string[]> headers = new List<string[]>();
            foreach (string name in m_context.Request.Headers.AllKeys)
            {
                if (GetKnownRequestHeaderIndex(name) < 0)
                {
                    headers.Add(new string[] { name, m_context.Request.Headers[name] });
                }
            }
            return headers.ToArray();
        }

        /// <summary>
        /// The whole body was read in the constructor, so all of it counts as preloaded and
        /// ReadEntityBody has nothing left to give.
        /// </summary>
        public override byte[] GetPreloadedEntityBody() { return m_body; }
        public override int GetPreloadedEntityBodyLength() { return m_body.Length; }
        public override int GetTotalEntityBodyLength() { return m_body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        /// <summary>
        /// Only the code is passed on; the listener supplies its own reason phrase.
        /// </summary>
        public override void SendStatus(int statusCode, string statusDescription)
        {
            m_context.Response.StatusCode = statusCode;
        }

        /// <summary>
        /// Content type and length go through the listener's properties; transfer encoding,
        /// connection, keep-alive, server and date are left to the listener; any other known header
        /// is added under its name.
        /// </summary>
        public override void SendKnownResponseHeader(int index, string value)
        {
            switch (index)
            {
                case HeaderContentType:
                    m_context.Response.ContentType = value;
                    break;
                case HeaderContentLength:
                    // The listener then expects exactly this many body bytes.
                    m_context.Response.ContentLength64 = long.Parse(value);
                    break;
                case HeaderTransferEncoding:
                case HeaderConnection:
                case HeaderKeepAlive:
                case HeaderServer:
                case HeaderDate:
                    break;
                default:
                    m_context.Response.AddHeader(GetKnownResponseHeaderName(index), value);
                    break;
            }
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            m_context.Response.AddHeader(name, value);
        }

        /// <summary>
        /// Writes the first length bytes of data as they arrive; nothing is buffered here.
        /// </summary>
        public override void SendResponseFromMemory(byte[] data, int length)
        {
            m_context.Response.OutputStream.Write(data, 0, length);
        }

        public override void FlushResponse(bool finalFlush)
        {
            // Every flush, final or not, flushes the listener's output stream.
            m_context.Response.OutputStream.Flush();
        }

        public override void EndOfRequest()
        {
            // Releases the wait in PageHost.handle, which then closes the response.
            Done.Set();
        }
    }
}
