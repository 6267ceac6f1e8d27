/*
 * Runs data-module definitions (ODI XML) of many store kinds against a local server and checks the
 * rows the client API reads back. Each test makes its source data first: tables through Db, files
 * through TempFile, or a loopback HTTP endpoint through DmHttp. It then builds the definition text
 * with Odi and Params and saves it with Put under the Category folder of the server's repository.
 * Finally it starts a BareServer and reads sets through Fetch and Rows. DmSetting swaps a config
 * file for the life of a using block, so settings are opened before the server and restored after
 * it is disposed. DmUserStore, DmUdlLogger and DmSessionApp are loaded by the class names that the
 * definitions, settings files or Global.asax give.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using oz.client.api;
using oz.dm;
using oz.framework.api;
using Xunit;

namespace tests
{
    /// <summary>
    /// Data modules (ODI) run by the bare server and read by the client API: each kind of data
    /// set against data made for the run.
    /// </summary>
    public class DataModuleTests
    {
        internal const string Category = "dmtests";

        /// <summary>
        /// dept 10 holds KING and CLARK and dept 20 holds SMITH, so the parameterised set and the
        /// grouped set have fixed expected rows.
        /// </summary>
        [Fact]
        public void PostgreSqlQueriesThroughAPoolReturnTheirRowsWithAParameter()
        {
            // The table is dropped and recreated on each run, so rows left by earlier runs cannot
            // change the counts.
            Db.Pg("drop table if exists dm_emp; create table dm_emp(empno int, ename varchar(20), deptno int, hired date);"
                + "insert into dm_emp values (1,'KING',10,'2001-02-03'),(2,'CLARK',10,'2002-03-04'),(3,'SMITH',20,'2003-04-05');");
            // The store names a pool through USEALIAS and POOLALIAS instead of giving an address
            // and credentials, unlike the MariaDB test below; "emp" uses the parameter and "depts"
            // does not.
            string odi = Odi(Params("deptno", "12")
                + "<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                + "<OZQUERY NAME=\"emp\"><![CDATA[select empno, ename, hired from dm_emp where deptno = #OZParam.deptno# order by empno]]>"
                + "<DATAFIELD NAME=\"empno\" TYPE=\"4\"/><DATAFIELD NAME=\"ename\" TYPE=\"12\"/><DATAFIELD NAME=\"hired\" TYPE=\"91\"/></OZQUERY>"
                + "<OZQUERY NAME=\"depts\"><![CDATA[select deptno, count(*) as n from dm_emp group by deptno order by deptno]]>"
                + "<DATAFIELD NAME=\"deptno\" TYPE=\"4\"/><DATAFIELD NAME=\"n\" TYPE=\"4\"/></OZQUERY></OZDBSTORE>");
            using (BareServer server = new BareServer())
            {
                Put("pg_emp.odi", odi);
                // deptno=10 is put in place of #OZParam.deptno#, giving "where deptno = 10" and
                // the rows empno 1 and 2 in empno order.
                ClientDataModule dm = Fetch(server, "pg_emp.odi", "deptno", "10");
                List<object[]> rows = Rows(dm, "emp", "empno", "ename", "hired");
                Assert.Equal(2, rows.Count);
                Assert.Equal("1|KING", rows[0][0] + "|" + rows[0][1]);
                Assert.Equal("2|CLARK", rows[1][0] + "|" + rows[1][1]);
                // Convert.ToDateTime followed by .Date drops any time of day, so only the calendar
                // date 2001-02-03 is compared, whatever type the reader returns.
                Assert.Equal(new DateTime(2001, 2, 3), Convert.ToDateTime(rows[0][2]).Date);
                // The grouped set ignores the parameter: dept 10 counts 2 rows and dept 20 counts
                // 1, giving "10:2" and "20:1".
                Assert.Equal(new[] { "10:2", "20:1" }, Rows(dm, "depts", "deptno", "n").ConvertAll(r => r[0] + ":" + r[1]).ToArray());
            }
        }

        [Fact]
        public void MariaDbStoreWithItsOwnConnectionReadsSeveralResultSets()
        {
            // Prices 1.50, 12.00 and 30.25 put one item below a threshold of 10 and two at or
            // above it.
            Db.Maria("drop table if exists dm_item; create table dm_item(id int, name varchar(20), price decimal(8,2));"
                + "insert into dm_item values (1,'pen',1.50),(2,'book',12.00),(3,'bag',30.25);");
            // Both multiset entries share MULTISETNAME g. The one with MULTIINDEX 0 carries the
            // two-statement SQL, and the one with index 1 has no text of its own; the assertions
            // show it receives the second result set.
            string odi = Odi(Params("minprice", "3")
                + "<OZDBSTORE NAME=\"maria\" VENDOR=\"MARIADB\" serverAddress=\"127.0.0.1\" portNo=\"3306\" dbName=\"oztest\" USERNAME=\"oz\" PASSWORD=\"oz\">"
                + "<OZRDBMULTISET NAME=\"cheap\" MULTISETNAME=\"g\" MULTIINDEX=\"0\"><![CDATA[select id, name from dm_item where price < #OZParam.minprice# order by id; select id, name from dm_item where price >= #OZParam.minprice# order by id]]>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZRDBMULTISET>"
                + "<OZRDBMULTISET NAME=\"dear\" MULTISETNAME=\"g\" MULTIINDEX=\"1\">"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZRDBMULTISET></OZDBSTORE>");
            using (BareServer server = new BareServer())
            {
                Put("maria_items.odi", odi);
                // minprice=10 makes the first statement return pen (1.50) and the second return
                // book (12.00) and bag (30.25) in id order.
                ClientDataModule dm = Fetch(server, "maria_items.odi", "minprice", "10");
                Assert.Equal(new[] { "pen" }, Rows(dm, "cheap", "name").ConvertAll(r => r[0].ToString()).ToArray());
                Assert.Equal(new[] { "book", "bag" }, Rows(dm, "dear", "name").ConvertAll(r => r[0].ToString()).ToArray());
            }
        }

        /// <summary>
        /// Runs once per database, with the same table, procedure names and expected rows, so only
        /// the setup SQL and the pool alias differ.
        /// </summary>
        [Theory]
        [InlineData("pg")]
        [InlineData("maria")]
        public void StoredProcedureReturnsItsResultSetOrItsOutputParameters(string db)
        {
            // "rows" returns a result set (RETURNVALUE); "outs" gives its OUT parameters as one row.
            if (db == "pg")
            {
                // dm_proc_rows returns the rows with id at or above minid, and dm_proc_outs
                // returns their count and largest name.
                Db.Pg("drop table if exists dm_proc_t; create table dm_proc_t(id int, name varchar(20)); insert into dm_proc_t values (1,'a'),(2,'b'),(3,'c');"
                    + "create or replace function dm_proc_rows(minid int) returns table(id int, name varchar) language sql as $$ select t.id, t.name from dm_proc_t t where t.id >= minid order by t.id $$;"
                    + "create or replace function dm_proc_outs(minid int, out n int, out top varchar) language sql as $$ select count(*)::int, max(t.name)::varchar from dm_proc_t t where t.id >= minid $$;");
            }
            else
            {
                // The MariaDB procedures keep the PostgreSQL functions' names and results;
                // dm_proc_outs writes count and max into n and top.
                Db.Maria("drop table if exists dm_proc_t; create table dm_proc_t(id int, name varchar(20)); insert into dm_proc_t values (1,'a'),(2,'b'),(3,'c');"
                    + "drop procedure if exists dm_proc_rows; create procedure dm_proc_rows(IN minid INT) select id, name from dm_proc_t where id >= minid order by id;"
                    + "drop procedure if exists dm_proc_outs; create procedure dm_proc_outs(IN minid INT, OUT n INT, OUT top VARCHAR(20)) select count(*), max(name) into n, top from dm_proc_t where id >= minid;");
            }
            // Each database is reached through its own pool alias, oztest_pg or oztest_maria.
            string store = db == "pg" ? "<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                : "<OZDBSTORE NAME=\"maria\" VENDOR=\"MARIADB\" USEALIAS=\"true\" POOLALIAS=\"oztest_maria\">";
            // "rows" sets RETURNVALUE and declares only the input minid. "outs" also declares n
            // and top with direction 2, and its DATAFIELDs have the same names as those
            // parameters.
            string odi = Odi(Params("minid", "4")
                + store
                + "<OZPROCEDURESET NAME=\"rows\" PROCEDURENAME=\"dm_proc_rows\" RETURNVALUE=\"true\">"
                + "<PROCEDUREPARAMETER NAME=\"minid\" TYPE=\"4\" DIRECTION=\"1\" VALUE=\"#OZParam.minid#\"/>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZPROCEDURESET>"
                + "<OZPROCEDURESET NAME=\"outs\" PROCEDURENAME=\"dm_proc_outs\">"
                + "<PROCEDUREPARAMETER NAME=\"minid\" TYPE=\"4\" DIRECTION=\"1\" VALUE=\"#OZParam.minid#\"/>"
                + "<PROCEDUREPARAMETER NAME=\"n\" TYPE=\"4\" DIRECTION=\"2\"/><PROCEDUREPARAMETER NAME=\"top\" TYPE=\"12\" DIRECTION=\"2\"/>"
                + "<DATAFIELD NAME=\"n\" TYPE=\"4\"/><DATAFIELD NAME=\"top\" TYPE=\"12\"/></OZPROCEDURESET></OZDBSTORE>");
            using (BareServer server = new BareServer())
            {
                Put(db + "_proc.odi", odi);
                // minid=2 selects ids 2 and 3, so "rows" gives names b and c, and "outs" gives
                // count 2 and max name c, read as "2|c".
                ClientDataModule dm = Fetch(server, db + "_proc.odi", "minid", "2");
                Assert.Equal(new[] { "b", "c" }, Rows(dm, "rows", "name").ConvertAll(r => r[0].ToString()).ToArray());
                Assert.Equal(new[] { "2|c" }, Rows(dm, "outs", "n", "top").ConvertAll(r => r[0] + "|" + r[1]).ToArray());
            }
        }

        [Fact]
        public void OdiSentWithTheRequestRuns()
        {
            // Values 5, 6 and 7 let an explicit lo of 5 and the default lo of 6 give different
            // results.
            Db.Pg("drop table if exists dm_req; create table dm_req(v int); insert into dm_req values (5),(6),(7);");
            // The parameter field's VALUE is the default when the client sends none.
            string odi = Odi("<OZPARAMETERSTORE NAME=\"paramStore\"><OZPARAMETERSET NAME=\"OZParam\"><PARAMFIELD NAME=\"lo\" TYPE=\"4\" VALUE=\"6\"/></OZPARAMETERSET></OZPARAMETERSTORE>"
                + "<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                + "<OZQUERY NAME=\"vals\"><![CDATA[select v from dm_req where v > #OZParam.lo# order by v]]>"
                + "<DATAFIELD NAME=\"v\" TYPE=\"4\"/></OZQUERY></OZDBSTORE>");
            using (BareServer server = new BareServer())
            {
                // The definition goes in the request as a stream, so no Put is needed; the client
                // still logs in as administrator.
                DataServerClient client = Client(server);
                // lo=5 makes the condition "v > 5", which returns 6 and 7.
                ClientDataModule dm = client.GetDataModule(new MemoryStream(Encoding.UTF8.GetBytes(odi)), "sent.odi",
                    new[] { new oz.util.OZParameter("lo", "5") }, false, DataModuleType.Normal);
                Assert.Equal(new[] { "6", "7" }, Rows(dm, "vals", "v").ConvertAll(r => r[0].ToString()).ToArray());
                // With an empty parameter array the field's VALUE of 6 is used, so "v > 6" leaves
                // only 7.
                dm = client.GetDataModule(new MemoryStream(Encoding.UTF8.GetBytes(odi)), "sent.odi", new oz.util.OZParameter[0], false, DataModuleType.Normal);
                Assert.Equal(new[] { "7" }, Rows(dm, "vals", "v").ConvertAll(r => r[0].ToString()).ToArray());

                // Only an administrator may run a definition of its own.
                DataServerClient guest = new DataServerClient("127.0.0.1", server.Port, "guest", "guest", true, false);
                // The guest client sends the same stream and must get an OZAPIException back, not
                // rows.
                Assert.Throws<OZAPIException>(() => guest.GetDataModule(new MemoryStream(Encoding.UTF8.GetBytes(odi)), "sent.odi", new oz.util.OZParameter[0], false, DataModuleType.Normal));
            }
        }

        [Fact]
        public void BadSqlAndMissingOdiComeBackAsServerErrors()
        {
            // The query names a column and table that do not exist, so running it fails on the
            // database.
            string odi = Odi("<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                + "<OZQUERY NAME=\"bad\"><![CDATA[select nosuchcolumn from nosuchtable_dm]]><DATAFIELD NAME=\"x\" TYPE=\"4\"/></OZQUERY></OZDBSTORE>");
            // The using order writes spmgr.properties before the server is created and restores it
            // after the server is disposed; the assertions read the server's error text from the
            // exception message.
            using (new DmSetting("spmgr.properties", "client_message_secure_level=MIDDLE\n"))
            using (BareServer server = new BareServer())
            {
                Put("bad_sql.odi", odi);
                // The database failure reaches the client as OZAPIException, whose message
                // contains "execute query".
                OZAPIException bad = Assert.Throws<OZAPIException>(() => Fetch(server, "bad_sql.odi"));
                Assert.Contains("execute query", bad.Message);
                // An ODI that was never put gives an OZAPIException naming the missing file.
                OZAPIException missing = Assert.Throws<OZAPIException>(() => Fetch(server, "no_such.odi"));
                Assert.Contains("no_such.odi", missing.Message);
            }
        }

        [Fact]
        public void CsvFileSetReadsItsRows()
        {
            // Row 2 has a quoted name containing the delimiter, and row 3 has the literal NULL
            // matching NULLMARK.
            string csv = TempFile("dm_items.csv", "id,name,price\n1,pen,1.5\n2,\"book, red\",12\n3,NULL,30\n");
            // HASDOUBLEQUOTES lets the quoted "book, red" stay one value, and NULLMARK turns the
            // text NULL into a null value.
            string odi = Odi("<OZFILESTORE NAME=\"files\"><OZCSVSET NAME=\"items\" FIELDDELIMETER=\",\" NULLMARK=\"NULL\" HASDOUBLEQUOTES=\"true\" CHARACTERSET=\"UTF-8\">"
                + "<OZFILESTATEMENT FILENAME=\"" + csv + "\"/>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/><DATAFIELD NAME=\"price\" TYPE=\"8\"/></OZCSVSET></OZFILESTORE>");
            using (BareServer server = new BareServer())
            {
                Put("csv_items.odi", odi);
                // Fetch with no parameters reads all three data rows; the header line is not
                // returned as data.
                List<object[]> rows = Rows(Fetch(server, "csv_items.odi"), "items", "id", "name", "price");
                Assert.Equal(3, rows.Count);
                // The surrounding quotes are removed and the comma inside them stays part of the
                // value.
                Assert.Equal("book, red", rows[1][1]);
                Assert.Equal(12.0, Convert.ToDouble(rows[1][2]));
                // The null mark reads as null, which the client shows as an empty text.
                Assert.Equal("", rows[2][1]);

                // A line delimiter of two characters, the first of which also ends a value.
                Put("csv_lines.odi", Odi("<OZFILESTORE NAME=\"files\"><OZCSVSET NAME=\"items\" FIELDDELIMETER=\",\" LINEDELIMITER=\"|;\">"
                    + "<OZFILESTATEMENT FILENAME=\"" + TempFile("dm_lines.csv", "id,name|;1,a||;2,b|;") + "\"/>"
                    + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZCSVSET></OZFILESTORE>"));
                // In "1,a||;2,b|;" only the pair "|;" ends a line, so the first "|" after "a"
                // stays in the value and the name reads "a|".
                rows = Rows(Fetch(server, "csv_lines.odi"), "items", "id", "name");
                // Rows are joined with commas, so the expected text is "1:a|" followed by "2:b".
                Assert.Equal("1:a|,2:b", string.Join(",", rows.ConvertAll(r => r[0] + ":" + r[1])));
            }
        }

        [Fact]
        public void XmlFileSetReadsItsRecords()
        {
            // Two item records sit under items, and their child element names match the DATAFIELD
            // names id and name.
            string xml = TempFile("dm_items.xml", "<?xml version=\"1.0\"?><root><items><item><id>1</id><name>pen</name></item><item><id>2</id><name>book</name></item></items></root>");
            // DATASETNODENAME picks the items element and RECORDNODENAME makes each item one row.
            string odi = Odi("<OZFILESTORE NAME=\"files\"><OZXMLSET NAME=\"items\" DATASETNODENAME=\"items\" RECORDNODENAME=\"item\">"
                + "<OZFILESTATEMENT FILENAME=\"" + xml + "\"/>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZXMLSET></OZFILESTORE>");
            using (BareServer server = new BareServer())
            {
                Put("xml_items.odi", odi);
                // Records come back in document order: 1 pen, then 2 book.
                Assert.Equal(new[] { "1:pen", "2:book" }, Rows(Fetch(server, "xml_items.odi"), "items", "id", "name").ConvertAll(r => r[0] + ":" + r[1]).ToArray());
            }
        }

        [Fact]
        public void XPathSetReadsAFileWithACondition()
        {
            // Three orders with sums 10, 20 and 30; the order number is an attribute and the
            // customer a child element.
            string xml = TempFile("dm_orders.xml", "<?xml version=\"1.0\"?><orders><order no=\"1\"><who>ann</who><sum>10</sum></order><order no=\"2\"><who>bob</who><sum>20</sum></order><order no=\"3\"><who>cid</who><sum>30</sum></order></orders>");
            // BASEXPATH is escaped with &gt; because it sits in an XML attribute. With min=15 it
            // becomes /orders/order[sum >= 15], which keeps orders 2 and 3. Field XPATHs are
            // relative to each selected order: @no reads the attribute and who reads the child.
            string odi = Odi(Params("min", "4")
                + "<OZXMLEXSTORE NAME=\"x\" XMLURL=\"" + xml + "\">"
                + "<OZXMLEXSET NAME=\"orders\" BASEXPATH=\"/orders/order[sum &gt;= #OZParam.min#]\">"
                + "<OZXMLEXFIELD NAME=\"no\" TYPE=\"4\" XPATH=\"@no\"/><OZXMLEXFIELD NAME=\"who\" TYPE=\"12\" XPATH=\"who\"/></OZXMLEXSET></OZXMLEXSTORE>");
            using (BareServer server = new BareServer())
            {
                Put("xpath_orders.odi", odi);
                // min=15 removes order 1 (sum 10) and keeps 2:bob and 3:cid.
                Assert.Equal(new[] { "2:bob", "3:cid" }, Rows(Fetch(server, "xpath_orders.odi", "min", "15"), "orders", "no", "who").ConvertAll(r => r[0] + ":" + r[1]).ToArray());
            }
        }

        [Fact]
        public void HttpCsvSetFromADataSourceAliasSendsTheParameter()
        {
            // The CSV set gets its address from the data source alias dm_http; the empty
            // OZHTTPSTATEMENT adds nothing of its own.
            string odi = Odi(Params("min", "4")
                + "<OZHTTPSTORE NAME=\"web\"><OZCSVSET NAME=\"items\" USEALIAS=\"true\" ALIAS=\"dm_http\"><OZHTTPSTATEMENT/>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZCSVSET></OZHTTPSTORE>");
            // DmHttp answers every request with the same CSV whatever the body. The settings file
            // gives the alias a URL on that endpoint, with #OZParam.min# in the query string.
            using (DmHttp http = new DmHttp(body => "id,name\n7,seven\n8,eight\n"))
            using (new DmSetting("datasource.properties", "dm_http.VENDOR=HTTP\ndm_http.URL=" + http.Url + "items.csv?min=#OZParam.min#\n"
                + "dm_http.FIELDDELIMETER=,\ndm_http.CHARACTERSET=UTF-8\n"))
            using (BareServer server = new BareServer())
            {
                Put("http_items.odi", odi);
                // min=7 is put into the alias URL before the request, so the endpoint is asked for
                // items.csv?min=7.
                List<object[]> rows = Rows(Fetch(server, "http_items.odi", "min", "7"), "items", "id", "name");
                Assert.Equal(new[] { "7:seven", "8:eight" }, rows.ConvertAll(r => r[0] + ":" + r[1]).ToArray());
                // LastPath holds the request's RawUrl: path and query string without the host.
                Assert.Equal("/items.csv?min=7", http.LastPath);
            }
        }

        [Fact]
        public void SoapStoreReadsTheReplyByXPath()
        {
            // Fixed SOAP reply holding two city elements, each with a name and a population.
            string reply = "<?xml version=\"1.0\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<GetCitiesResponse><city><name>Oslo</name><pop>700</pop></city><city><name>Bergen</name><pop>290</pop></city></GetCitiesResponse>"
                + "</soap:Body></soap:Envelope>";
            // The request template carries #OZParam.country#, which must be replaced before it is
            // sent.
            string request = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><GetCities><country>#OZParam.country#</country></GetCities></soap:Body></soap:Envelope>";
            using (DmHttp http = new DmHttp(body => reply))
            {
                // The REQUEST attribute holds the template as Base64 of its UTF-8 bytes, which
                // keeps its markup out of the attribute. BASEXPATH //city finds both cities inside
                // the envelope.
                string odi = Odi(Params("country", "12")
                    + "<OZSOAPSTORE NAME=\"soap\" ENDPOINT=\"" + http.Url + "cities\" SOAPACTION=\"urn:GetCities\" REQUEST=\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes(request)) + "\">"
                    + "<OZXMLEXSET NAME=\"cities\" BASEXPATH=\"//city\">"
                    + "<OZXMLEXFIELD NAME=\"name\" TYPE=\"12\" XPATH=\"name\"/><OZXMLEXFIELD NAME=\"pop\" TYPE=\"4\" XPATH=\"pop\"/></OZXMLEXSET></OZSOAPSTORE>");
                using (BareServer server = new BareServer())
                {
                    Put("soap_cities.odi", odi);
                    // country=NO must reach the posted body; the reply rows are read in document
                    // order.
                    List<object[]> rows = Rows(Fetch(server, "soap_cities.odi", "country", "NO"), "cities", "name", "pop");
                    Assert.Equal(new[] { "Oslo:700", "Bergen:290" }, rows.ConvertAll(r => r[0] + ":" + r[1]).ToArray());
                    // LastBody is the text the server posted, which shows the placeholder was
                    // replaced by NO.
                    Assert.Contains("<country>NO</country>", http.LastBody);
                }
            }
        }

        [Fact]
        public void AdoDataSetOverSoapReturnsItsTable()
        {
            // A DataSet named Result with one table Fruit of two rows is the payload the SOAP
            // reply carries.
            DataSet ds = new DataSet("Result");
            DataTable table = ds.Tables.Add("Fruit");
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("name", typeof(string));
            table.Rows.Add(1, "apple");
            table.Rows.Add(2, "pear");
            StringWriter sw = new StringWriter();
            // WriteSchema puts the inline schema before the rows, so the reply carries column
            // types along with the data.
            ds.WriteXml(sw, XmlWriteMode.WriteSchema);
            // The Regex removes the leading XML declaration from the DataSet text, because a
            // second declaration inside GetFruitResult would make the envelope invalid XML.
            string reply = "<?xml version=\"1.0\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><GetFruitResponse><GetFruitResult>"
                + System.Text.RegularExpressions.Regex.Replace(sw.ToString(), "^<\\?xml[^>]*>", "") + "</GetFruitResult></GetFruitResponse></soap:Body></soap:Envelope>";
            using (DmHttp http = new DmHttp(body => reply))
            {
                // The request body takes no parameters and is Base64-encoded like the SOAP test's.
                string request = Convert.ToBase64String(Encoding.UTF8.GetBytes("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><GetFruit/></soap:Body></soap:Envelope>"));
                // MULTISETNAME g with MULTIINDEX 0 points at the first table of the returned
                // DataSet, which here is its only table Fruit.
                string odi = Odi("<OZADODATASETSTORE NAME=\"ado\">"
                    + "<OZADODATASET NAME=\"fruit\" ENDPOINT=\"" + http.Url + "fruit\" SOAPACTION=\"urn:GetFruit\" REQUEST=\"" + request + "\" MULTISETNAME=\"g\" MULTIINDEX=\"0\">"
                    + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZADODATASET></OZADODATASETSTORE>");
                using (BareServer server = new BareServer())
                {
                    Put("ado_fruit.odi", odi);
                    // Both table rows come back in order as 1 apple and 2 pear.
                    List<object[]> rows = Rows(Fetch(server, "ado_fruit.odi"), "fruit", "id", "name");
                    Assert.Equal(new[] { "1:apple", "2:pear" }, rows.ConvertAll(r => r[0] + ":" + r[1]).ToArray());
                }
            }
        }

        [Fact]
        public void UserDataStoreClassGetsTheCommandAndTheParameters()
        {
            // CLASSNAME names the DmUserStore class below. The set text "rows=#OZParam.rows#"
            // becomes the command passed to GetDataTable, although only prefix is declared in the
            // parameter store.
            string odi = Odi(Params("prefix", "12")
                + "<OZUDSTORE NAME=\"uds\" CLASSNAME=\"tests.DmUserStore\">"
                + "<OZUDSET NAME=\"made\"><![CDATA[rows=#OZParam.rows#]]>"
                + "<DATAFIELD NAME=\"n\" TYPE=\"4\"/><DATAFIELD NAME=\"label\" TYPE=\"12\"/></OZUDSET></OZUDSTORE>");
            using (BareServer server = new BareServer())
            {
                Put("uds_made.odi", odi);
                // prefix=x and rows=3 make the command "rows=3", so the class builds rows 1 to 3
                // labelled x1, x2 and x3.
                List<object[]> rows = Rows(Fetch(server, "uds_made.odi", "prefix", "x", "rows", "3"), "made", "n", "label");
                Assert.Equal(new[] { "1:x1", "2:x2", "3:x3" }, rows.ConvertAll(r => r[0] + ":" + r[1]).ToArray());
            }
        }

        [Fact]
        public void IncludedOdiAddsItsDataSets()
        {
            // The included module is put first; it holds a CSV set "part" with two data rows.
            Put("inc_part.odi", Odi("<OZFILESTORE NAME=\"partfiles\"><OZCSVSET NAME=\"part\" FIELDDELIMETER=\",\">"
                + "<OZFILESTATEMENT FILENAME=\"" + TempFile("dm_part.csv", "k,v\na,1\nb,2\n") + "\"/>"
                + "<DATAFIELD NAME=\"k\" TYPE=\"12\"/><DATAFIELD NAME=\"v\" TYPE=\"4\"/></OZCSVSET></OZFILESTORE>"));
            string odi = Odi("<OZINCLUDESTORE NAME=\"inc\"><OZINCLUDESET NAME=\"included\">"
                + "<OZINCLUDEFIELD NAME=\"partodi\" OZURL=\"ozp://" + Category + "/inc_part.odi\"/></OZINCLUDESET></OZINCLUDESTORE>");
            using (BareServer server = new BareServer())
            {
                Put("inc_main.odi", odi);
                // Set "part" is read from the main module, with rows a:1 and b:2 from the included
                // CSV.
                Assert.Equal(new[] { "a:1", "b:2" }, Rows(Fetch(server, "inc_main.odi"), "part", "k", "v").ConvertAll(r => r[0] + ":" + r[1]).ToArray());
            }
        }

        [Fact]
        public void PivotAndShadowSetsRereadAnotherSet()
        {
            // grid has two rows with columns a and b: (1,2) and (3,4).
            string csv = TempFile("dm_pivot.csv", "a,b\n1,2\n3,4\n");
            // The pivot set rereads grid, one row per grid cell, numbering grid rows from
            // STARTINDEX 1. The shadow set copies each grid row whose a is positive, which both
            // rows are.
            string odi = Odi("<OZFILESTORE NAME=\"files\"><OZCSVSET NAME=\"grid\" FIELDDELIMETER=\",\">"
                + "<OZFILESTATEMENT FILENAME=\"" + csv + "\"/>"
                + "<DATAFIELD NAME=\"a\" TYPE=\"4\"/><DATAFIELD NAME=\"b\" TYPE=\"4\"/></OZCSVSET>"
                + "<OZPIVOTINGSET NAME=\"pivot\" SOURCESET=\"grid\" STARTINDEX=\"1\">"
                + "<DATAFIELD NAME=\"ROWIDX\" TYPE=\"4\"/><DATAFIELD NAME=\"COLUMN\" TYPE=\"12\"/><DATAFIELD NAME=\"VALUE\" TYPE=\"12\"/></OZPIVOTINGSET></OZFILESTORE>"
                + "<OZSHADOWDATAGROUP NAME=\"shadows\" SUBJECTSET=\"grid\"><OZSHADOWDATASET NAME=\"copy\" CONSUMESUBJECTSETROW=\"true\"><![CDATA[#grid.a# > 0]]>"
                + "<DATAFIELD NAME=\"a\" TYPE=\"12\"/><DATAFIELD NAME=\"b\" TYPE=\"12\"/></OZSHADOWDATASET></OZSHADOWDATAGROUP>");
            using (BareServer server = new BareServer())
            {
                Put("pivot_shadow.odi", odi);
                // The longer overload passes OZMaxRow entries of 10 for pivot and copy and the
                // MemoryCache type, where Fetch passes only the short form.
                ClientDataModule dm = Client(server).GetDataModule("pivot_shadow.odi", Category, new oz.util.OZParameter[0], false, true, DataModuleType.Normal,
                    new string[0], new[] { new oz.util.OZMaxRow("pivot", 10), new oz.util.OZMaxRow("copy", 10) }, DataModuleType.MemoryCache);
                // Grid row 1 (a=1, b=2) gives 1:a:1 and 1:b:2, and grid row 2 (a=3, b=4) gives
                // 2:a:3 and 2:b:4.
                Assert.Equal(new[] { "1:a:1", "1:b:2", "2:a:3", "2:b:4" }, Rows(dm, "pivot", "ROWIDX", "COLUMN", "VALUE").ConvertAll(r => r[0] + ":" + r[1] + ":" + r[2]).ToArray());
                // Both grid rows pass the condition #grid.a# > 0, so the copy holds 1:2 and 3:4.
                Assert.Equal(new[] { "1:2", "3:4" }, Rows(dm, "copy", "a", "b").ConvertAll(r => r[0] + ":" + r[1]).ToArray());
            }
        }

        [Fact]
        public void MergeSetSelectsAndJoinsOverTwoOtherSets()
        {
            // dan's dept 30 has no match in the dept file, which lets the inner and outer joins
            // give different rows.
            string emp = TempFile("dm_merge_emp.csv", "id,name,dept\n1,ann,10\n2,bob,20\n3,cid,10\n4,dan,30\n");
            // Departments are listed 20 then 10, so the join order follows emp, not dept.
            string dept = TempFile("dm_merge_dept.csv", "dno,dname\n20,sales\n10,lab\n");
            // ORIGINALSETS lists emp and dept joined by the separator as written. Each merge set
            // runs SQL over those two sets with the given aliases.
            string odi = Odi("<OZFILESTORE NAME=\"files\"><OZCSVSET NAME=\"emp\" FIELDDELIMETER=\",\"><OZFILESTATEMENT FILENAME=\"" + emp + "\"/>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/><DATAFIELD NAME=\"dept\" TYPE=\"4\"/></OZCSVSET>"
                + "<OZCSVSET NAME=\"dept\" FIELDDELIMETER=\",\"><OZFILESTATEMENT FILENAME=\"" + dept + "\"/>"
                + "<DATAFIELD NAME=\"dno\" TYPE=\"4\"/><DATAFIELD NAME=\"dname\" TYPE=\"12\"/></OZCSVSET></OZFILESTORE>"
                + "<OZMERGESTORE NAME=\"merge\" ORIGINALSETS=\"emp^|VALNOLIN|^dept\">"
                + "<OZMERGESET NAME=\"joined\"><![CDATA[SELECT e.name, d.dname FROM emp e INNER JOIN dept d ON e.dept = d.dno WHERE e.id > 1]]>"
                + "<DATAFIELD NAME=\"name\" TYPE=\"12\"/><DATAFIELD NAME=\"dname\" TYPE=\"12\"/></OZMERGESET>"
                + "<OZMERGESET NAME=\"outer\"><![CDATA[SELECT e.name, d.dname FROM emp e LEFT OUTER JOIN dept d ON e.dept = d.dno WHERE e.id >= 3]]>"
                + "<DATAFIELD NAME=\"name\" TYPE=\"12\"/><DATAFIELD NAME=\"dname\" TYPE=\"12\"/></OZMERGESET>"
                + "<OZMERGESET NAME=\"both\"><![CDATA[SELECT name FROM emp WHERE dept = 10 UNION ALL SELECT dname FROM dept WHERE dname <> 'lab']]>"
                + "<DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZMERGESET></OZMERGESTORE>");
            using (BareServer server = new BareServer())
            {
                Put("merge_sets.odi", odi);
                ClientDataModule dm = Fetch(server, "merge_sets.odi");
                // Inner join with id > 1: bob (20, sales), cid (10, lab), and dan (30) has no
                // match and is dropped.
                Assert.Equal(new[] { "bob:sales", "cid:lab" }, Rows(dm, "joined", "name", "dname").ConvertAll(r => r[0] + ":" + r[1]).ToArray());
                // Left outer join with id >= 3: cid pairs with lab, and dan keeps a null dname,
                // which reads as empty text, hence "dan:".
                Assert.Equal(new[] { "cid:lab", "dan:" }, Rows(dm, "outer", "name", "dname").ConvertAll(r => r[0] + ":" + r[1]).ToArray());
                // First part: dept 10 gives ann and cid; second part: the dname other than lab
                // gives sales.
                Assert.Equal(new[] { "ann", "cid", "sales" }, Rows(dm, "both", "name").ConvertAll(r => r[0].ToString()).ToArray());

                // What the in-memory SQL does not run comes back as the server's error.
                Put("merge_grouped.odi", odi.Replace("WHERE dept = 10 UNION ALL", "GROUP BY name UNION ALL"));
                // The replaced text makes the first query "SELECT name FROM emp GROUP BY name
                // UNION ALL ...", which must come back as OZAPIException.
                Assert.Throws<OZAPIException>(() => Fetch(server, "merge_grouped.odi"));
            }
        }

        /// <summary>A module whose XPath set is chosen by the session field OZParam.who (default ann).</summary>
        private static string SessionOdi()
        {
            // Two people, ann with n=1 and cid with n=3, so the result shows which session value
            // was used.
            string xml = TempFile("dm_people.xml", "<?xml version=\"1.0\"?><people><p who=\"ann\" n=\"1\"/><p who=\"cid\" n=\"3\"/></people>");
            // The session field reads key dm_who and falls back to VALUE ann, and BASEXPATH keeps
            // only the p element whose who attribute equals that value.
            return Odi("<OZPARAMETERSTORE NAME=\"paramStore\"><OZPARAMETERSET NAME=\"OZParam\">"
                + "<SESSIONFIELD NAME=\"who\" TYPE=\"12\" SESSION_KEY=\"dm_who\" VALUE=\"ann\"/></OZPARAMETERSET></OZPARAMETERSTORE>"
                + "<OZXMLEXSTORE NAME=\"x\" XMLURL=\"" + xml + "\"><OZXMLEXSET NAME=\"people\" BASEXPATH=\"/people/p[@who='#OZParam.who#']\">"
                + "<OZXMLEXFIELD NAME=\"n\" TYPE=\"4\" XPATH=\"@n\"/></OZXMLEXSET></OZXMLEXSTORE>");
        }

        [Fact]
        public void SessionFieldWithoutAnHttpSessionTakesItsDefault()
        {
            using (BareServer server = new BareServer())
            {
                Put("session_people.odi", SessionOdi());
                // With no session the default ann selects n=1.
                Assert.Equal(new[] { "1" }, Rows(Fetch(server, "session_people.odi"), "people", "n").ConvertAll(r => r[0].ToString()).ToArray());
            }
        }

        [Fact]
        public void SessionFieldReadsTheSessionOfThePageRequest()
        {
            // The definition is put into the repository before the ASP.NET application starts.
            Put("session_people.odi", SessionOdi());
            using (AspNetApp app = new AspNetApp(true))
            {
                // The application sets the session value when the session starts (tests.DmSessionApp).
                string dir = (string)typeof(AspNetApp).GetField("m_dir", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(app);
                // The directory is read from AspNetApp's private m_dir field by reflection.
                // Global.asax there makes DmSessionApp the application class, so its Session_Start
                // sets dm_who to cid.
                File.WriteAllText(Path.Combine(dir, "Global.asax"), "<%@ Application Inherits=\"tests.DmSessionApp\" %>\n");
                // The client speaks to the OZServer.aspx page of the ASP.NET application, not to a
                // BareServer port.
                DataServerClient client = new DataServerClient(app.Url + "OZServer.aspx", BareServer.Admin, BareServer.AdminPassword, true, false);
                ClientDataModule dm = client.GetDataModule("session_people.odi", Category, new oz.util.OZParameter[0], false, true, DataModuleType.Normal);
                // The session value cid replaces the default, so the XPath picks the p with n=3.
                Assert.Equal(new[] { "3" }, Rows(dm, "people", "n").ConvertAll(r => r[0].ToString()).ToArray());
            }
        }

        [Fact]
        public void CachedModuleIsServedUntilTheClientForcesARefresh()
        {
            // Two rows are cached first, and a third is added later to tell a cached answer from a
            // fresh one.
            Db.Pg("drop table if exists dm_cached; create table dm_cached(v int); insert into dm_cached values (1),(2);");
            string odi = Odi("<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                + "<OZQUERY NAME=\"vals\"><![CDATA[select v from dm_cached order by v]]><DATAFIELD NAME=\"v\" TYPE=\"4\"/></OZQUERY></OZDBSTORE>");
            // Cache settings are keyed by the module's path "/dmtests/cached.odi".
            string key = "/" + Category + "/cached.odi";
            // The three properties turn the cache on for this module with memoryCacheValidTime 600
            // and freeMemoryPercentage 0.
            using (new DmSetting("cachemngr.properties", key + ".active=true\n" + key + ".memoryCacheValidTime=600\n" + key + ".freeMemoryPercentage=0\n"))
            using (BareServer server = new BareServer())
            {
                Put("cached.odi", odi);
                DataServerClient client = Client(server);
                // force goes into the argument where Fetch always passes true, so only this lambda
                // can ask without forcing.
                Func<bool, int> count = force => Rows(client.GetDataModule("cached.odi", Category, new oz.util.OZParameter[0], false, force, DataModuleType.Normal), "vals", "v").Count;
                // The first unforced call runs the query and gets 2 rows.
                Assert.Equal(2, count(false));
                Db.Pg("insert into dm_cached values (3);");
                // After the insert an unforced call still gets the cached 2 rows.
                Assert.Equal(2, count(false));
                // A forced call reruns the query and sees all 3 rows.
                Assert.Equal(3, count(true));
                // The forced run replaced the cached result, so the next unforced call also gets
                // 3.
                Assert.Equal(3, count(false));
            }
        }

        [Fact]
        public void SapSetRunsItsFunctionOnTheStandInConnector()
        {
            // Separates the parameter names and their values in the OZSAPSET attributes; "&amp;"
            // is the XML escape of the ampersand inside an attribute.
            const string sep = "#%$oz*&amp;^";
            // Names PLANT and LANG are paired by position with the values #OZParam.plant# and EN.
            string odi = Odi(Params("plant", "12")
                + "<OZSAPSTORE NAME=\"sap\" HOSTNAME=\"127.0.0.1\" CLIENT=\"100\" USERNAME=\"u\" PASSWORD=\"p\">"
                + "<OZSAPSET NAME=\"rfc\" FUNCTIONNAME=\"Z_MATERIALS\" INPUTPARAMETERNAME=\"PLANT" + sep + "LANG\" INPUTPARAMETERVALUE=\"#OZParam.plant#" + sep + "EN\">"
                + "<DATAFIELD NAME=\"FUNCTION\" TYPE=\"12\"/><DATAFIELD NAME=\"PARAMETER\" TYPE=\"12\"/><DATAFIELD NAME=\"VALUE\" TYPE=\"12\"/></OZSAPSET></OZSAPSTORE>");
            // The connector assembly is registered by alias in assembly.properties before the
            // server starts and is removed again after it stops.
            using (DmSetting.Assembly("OZSAPConnector", "OZSAPConnector.dll"))
            using (BareServer server = new BareServer())
            {
                Put("sap_rfc.odi", odi);
                // plant=P01 gives one row per input parameter: Z_MATERIALS with PLANT P01, then
                // with LANG EN.
                List<object[]> rows = Rows(Fetch(server, "sap_rfc.odi", "plant", "P01"), "rfc", "FUNCTION", "PARAMETER", "VALUE");
                Assert.Equal(new[] { "Z_MATERIALS:PLANT:P01", "Z_MATERIALS:LANG:EN" }, rows.ConvertAll(r => r[0] + ":" + r[1] + ":" + r[2]).ToArray());
            }
        }

        [Fact]
        public void ClearQuestQueryAndSqlSetsRunOnTheStandInServer()
        {
            // Defect.csv is written into the temp folder, and that folder is passed as DATABASE;
            // CQ1 and CQ3 are Open and CQ4 is Resolved.
            string database = Path.GetDirectoryName(TempFile("Defect.csv",
                "id,Headline,State,Owner\nCQ1,Disk full,Open,eve\nCQ2,Bad font,Closed,dan\nCQ3,Lost page,Open,fay\nCQ4,Late mail,Resolved,eve\n"));
            // "open" is a Query over record type Defect with a filter on State equal to Open.
            // "bysql" runs SQL with the state parameter quoted inside it.
            string odi = Odi(Params("state", "12")
                + "<OZCQSTORE NAME=\"cq\" SCHEMA=\"CQMS\" DATABASE=\"" + database + "\" USERNAME=\"admin\" PASSWORD=\"\">"
                + "<OZCQSET NAME=\"open\" TYPE=\"Query\" SUBTYPE=\"Query\">Defect"
                + "<CQFILTER NAME=\"1\" TYPE=\"CONDITION\"><CQFILTER NAME=\"State\" TYPE=\"FIELD\" OPERATOR=\"1\" VALUE=\"Open\"/></CQFILTER>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"12\"/><DATAFIELD NAME=\"Owner\" TYPE=\"12\"/></OZCQSET>"
                + "<OZCQSET NAME=\"bysql\" TYPE=\"SQL\"><![CDATA[select id, Headline from Defect where State = '#OZParam.state#']]>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"12\"/><DATAFIELD NAME=\"Headline\" TYPE=\"12\"/></OZCQSET></OZCQSTORE>");
            // The ClearQuest assembly alias is registered before the server starts.
            using (DmSetting.Assembly("ClearQuest", "ClearQuest.dll"))
            using (BareServer server = new BareServer())
            {
                Put("cq_defects.odi", odi);
                // state=Resolved is used only by "bysql"; "open" uses its fixed filter value Open.
                ClientDataModule dm = Fetch(server, "cq_defects.odi", "state", "Resolved");
                // The filter keeps the two Open defects, CQ1 owned by eve and CQ3 owned by fay.
                Assert.Equal(new[] { "CQ1:eve", "CQ3:fay" }, Rows(dm, "open", "id", "Owner").ConvertAll(r => r[0] + ":" + r[1]).ToArray());
                // The SQL set with State = 'Resolved' returns only CQ4 "Late mail".
                Assert.Equal(new[] { "CQ4:Late mail" }, Rows(dm, "bysql", "id", "Headline").ConvertAll(r => r[0] + ":" + r[1]).ToArray());
            }
        }

        [Fact]
        public void CalculatedFieldIsEvaluatedForEachRow()
        {
            // Three rows whose price is ten times their id.
            string csv = TempFile("dm_calc.csv", "id,price\n1,10\n2,20\n3,30\n");
            // The script of "total" sets each row's value to price * 2 + id.
            string odi = Odi("<OZFILESTORE NAME=\"files\"><OZCSVSET NAME=\"items\" FIELDDELIMETER=\",\">"
                + "<OZFILESTATEMENT FILENAME=\"" + csv + "\"/>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"price\" TYPE=\"4\"/>"
                + "<CALCULATEFIELD NAME=\"total\" TYPE=\"4\"><![CDATA[!setFieldData(#items.price# * 2 + #items.id#);]]></CALCULATEFIELD></OZCSVSET></OZFILESTORE>");
            using (BareServer server = new BareServer())
            {
                Put("calc_items.odi", odi);
                // Row 1: 10*2+1=21; row 2: 20*2+2=42; row 3: 30*2+3=63.
                Assert.Equal(new[] { "1:21", "2:42", "3:63" }, Rows(Fetch(server, "calc_items.odi"), "items", "id", "total").ConvertAll(r => r[0] + ":" + r[1]).ToArray());
            }
        }

        [Fact]
        public void DetailSetIsBoundForEachMasterRowAndAloneForAnApplication()
        {
            // SALES (10) has ann, and IT (20) has bob and cid, so the detail set differs per
            // master row.
            Db.Pg("drop table if exists dm_dept; drop table if exists dm_staff; create table dm_dept(deptno int, dname varchar(10)); create table dm_staff(name varchar(10), deptno int);"
                + "insert into dm_dept values (10,'SALES'),(20,'IT'); insert into dm_staff values ('ann',10),('bob',20),('cid',20);");
            // staff names dept as its MASTERSET and uses #dept.deptno# in its SQL, so it is run
            // once per dept row.
            string odi = Odi("<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                + "<OZQUERY NAME=\"dept\"><![CDATA[select deptno, dname from dm_dept order by deptno]]><DATAFIELD NAME=\"deptno\" TYPE=\"4\"/><DATAFIELD NAME=\"dname\" TYPE=\"12\"/></OZQUERY>"
                + "<OZQUERY NAME=\"staff\" MASTERSET=\"dept\"><![CDATA[select name from dm_staff where deptno = #dept.deptno# order by name]]><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZQUERY></OZDBSTORE>");
            using (BareServer server = new BareServer())
            {
                Put("pg_master.odi", odi);
                ClientDataModule dm = Fetch(server, "pg_master.odi");
                // dept rows come in deptno order: SALES then IT.
                Assert.Equal(new[] { "SALES", "IT" }, Rows(dm, "dept", "dname").ConvertAll(r => r[0].ToString()).ToArray());
                // Index 0 is the detail list for the first master row, deptno 10, which holds ann.
                Assert.Equal(new[] { "ann" }, Rows(dm, "staff", 0, "name").ConvertAll(r => r[0].ToString()).ToArray());
                // Index 1 is bound to deptno 20, giving bob and cid in name order.
                Assert.Equal(new[] { "bob", "cid" }, Rows(dm, "staff", 1, "name").ConvertAll(r => r[0].ToString()).ToArray());

                // GetDataSet asks for staff alone, with master dept and deptno=20 given directly
                // instead of running dept.
                ClientDataModule one = Client(server).GetDataSet("pg_master.odi", Category, new oz.util.OZParameter[0], "staff", "dept",
                    new[] { new oz.util.OZParameter("deptno", "20") });
                // The single bound detail set is read at index 0 through the short Rows overload.
                Assert.Equal(new[] { "bob", "cid" }, Rows(one, "staff", "name").ConvertAll(r => r[0].ToString()).ToArray());
            }
        }

        [Fact]
        public void UserDefinedLoggerTracesEachQueryThroughAPoolConnection()
        {
            // dm_udl_log's three columns take ODI name, set name and query text; dm_udl_t holds a
            // single row.
            Db.Pg("drop table if exists dm_udl_log; create table dm_udl_log(odi varchar(100), setname varchar(20), query varchar(200));"
                + "drop table if exists dm_udl_t; create table dm_udl_t(v int); insert into dm_udl_t values (1);");
            string odi = Odi("<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                + "<OZQUERY NAME=\"logged\"><![CDATA[select v from dm_udl_t]]><DATAFIELD NAME=\"v\" TYPE=\"4\"/></OZQUERY></OZDBSTORE>");
            // ozudl.properties turns user-defined logging on and names DmUdlLogger as the class.
            using (new DmSetting("ozudl.properties", "OZ_USER_DEFINED_LOG.Active=true\nOZ_USER_DEFINED_LOG.Class=tests.DmUdlLogger\n"))
            using (BareServer server = new BareServer())
            {
                Put("udl_logged.odi", odi);
                // The query itself must still return its one row while logging is on.
                Assert.Single(Rows(Fetch(server, "udl_logged.odi"), "logged", "v"));
                // The trace runs asynchronously.
                string logged = null;
                // Up to 50 tries of 100 ms each wait about five seconds for the logged row.
                for (int i = 0; i < 50 && logged == null; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    // ExecuteScalar returns null while the log table is empty, and "as string"
                    // keeps it null so the loop goes on.
                    logged = Db.PgScalar("select odi || '|' || setname || '|' || query from dm_udl_log") as string;
                }
                // The logger records the repository path, the set name and the query text exactly
                // as sent.
                Assert.Equal("/" + Category + "/udl_logged.odi|logged|select v from dm_udl_t", logged);
            }
        }

        [Fact]
        public void ShadowSetBindsItsUnboundSourceAndRejectsItsOwnMasterAsSource()
        {
            // src has two rows, 1 and 2, both of which pass "a > 0".
            string csv = TempFile("dm_ref.csv", "a\n1\n2\n");
            // The same source store text is put after the shadow group in the first module and
            // before it in the second.
            string source = "<OZFILESTORE NAME=\"files\"><OZCSVSET NAME=\"src\" FIELDDELIMETER=\",\"><OZFILESTATEMENT FILENAME=\"" + csv + "\"/>"
                + "<DATAFIELD NAME=\"a\" TYPE=\"4\"/></OZCSVSET></OZFILESTORE>";
            // The message level setting is in force while the second module's error is read.
            using (new DmSetting("spmgr.properties", "client_message_secure_level=MIDDLE\n"))
            using (BareServer server = new BareServer())
            {
                // The shadow group comes first, so its source set is still unbound when it is read.
                Put("ref_first.odi", Odi("<OZSHADOWDATAGROUP NAME=\"shadows\" SUBJECTSET=\"src\"><OZSHADOWDATASET NAME=\"copy\" CONSUMESUBJECTSETROW=\"true\"><![CDATA[#src.a# > 0]]>"
                    + "<DATAFIELD NAME=\"a\" TYPE=\"12\"/></OZSHADOWDATASET></OZSHADOWDATAGROUP>" + source));
                // The copy gets both source rows, and src itself still reads 1 and 2 through the
                // client afterwards.
                ClientDataModule dm = Fetch(server, "ref_first.odi");
                Assert.Equal(new[] { "1", "2" }, Rows(dm, "copy", "a").ConvertAll(r => r[0].ToString()).ToArray());
                Assert.Equal(new[] { "1", "2" }, Rows(dm, "src", "a").ConvertAll(r => r[0].ToString()).ToArray());

                // A shadow set detailed to its own source reaches the source while that is binding.
                Put("ref_master.odi", Odi(source + "<OZSHADOWDATAGROUP NAME=\"shadows\" SUBJECTSET=\"src\"><OZSHADOWDATASET NAME=\"copy\" MASTERSET=\"src\"><![CDATA[#src.a# > 0]]>"
                    + "<DATAFIELD NAME=\"a\" TYPE=\"12\"/></OZSHADOWDATASET></OZSHADOWDATAGROUP>"));
                // A shadow set that takes its own subject set as master must fail with a message
                // containing "should not have any relationship".
                OZAPIException e = Assert.Throws<OZAPIException>(() => Fetch(server, "ref_master.odi"));
                Assert.Contains("should not have any relationship", e.Message);
            }
        }

        [Fact]
        public void ShadowSetsInAGroupSplitTheSourceRowsByTheirConditions()
        {
            // Each consuming shadow set takes source rows while its condition holds; the next set goes on from the first row refused.
            string csv = TempFile("dm_split.csv", "a\n1\n2\n3\n");
            using (BareServer server = new BareServer())
            {
                // Three consuming shadow sets read src in turn: low (a < 3), high (a > 1), then
                // none (a > 0).
                Put("split.odi", Odi("<OZFILESTORE NAME=\"files\"><OZCSVSET NAME=\"src\" FIELDDELIMETER=\",\"><OZFILESTATEMENT FILENAME=\"" + csv + "\"/>"
                    + "<DATAFIELD NAME=\"a\" TYPE=\"4\"/></OZCSVSET></OZFILESTORE>"
                    + "<OZSHADOWDATAGROUP NAME=\"shadows\" SUBJECTSET=\"src\"><OZSHADOWDATASET NAME=\"low\" CONSUMESUBJECTSETROW=\"true\"><![CDATA[#src.a# < 3]]>"
                    + "<DATAFIELD NAME=\"a\" TYPE=\"12\"/></OZSHADOWDATASET><OZSHADOWDATASET NAME=\"high\" CONSUMESUBJECTSETROW=\"true\"><![CDATA[#src.a# > 1]]>"
                    + "<DATAFIELD NAME=\"a\" TYPE=\"12\"/></OZSHADOWDATASET><OZSHADOWDATASET NAME=\"none\" CONSUMESUBJECTSETROW=\"true\"><![CDATA[#src.a# > 0]]>"
                    + "<DATAFIELD NAME=\"a\" TYPE=\"12\"/></OZSHADOWDATASET></OZSHADOWDATAGROUP>"));
                // low takes 1 and 2 and stops at 3. high starts at 3, which passes a > 1. none
                // starts after the last row and gets nothing, though every value passes a > 0.
                ClientDataModule dm = Fetch(server, "split.odi");
                Assert.Equal(new[] { "1", "2" }, Rows(dm, "low", "a").ConvertAll(r => r[0].ToString()).ToArray());
                Assert.Equal(new[] { "3" }, Rows(dm, "high", "a").ConvertAll(r => r[0].ToString()).ToArray());
                Assert.Empty(Rows(dm, "none", "a"));
            }
        }

        [Fact]
        public void OracleStoreReachesTheOracleClientAndReturnsItsConnectionError()
        {
            // No Oracle server here: the store must get as far as the vendor's driver and come back as an error.
            string odi = Odi("<OZDBSTORE NAME=\"ora\" VENDOR=\"ORACLE\" dsn=\"127.0.0.1:1/none\" USERNAME=\"oz\" PASSWORD=\"oz\">"
                + "<OZQUERY NAME=\"dual\"><![CDATA[select 1 as x from dual]]><DATAFIELD NAME=\"x\" TYPE=\"4\"/></OZQUERY></OZDBSTORE>");
            // The message level setting exposes the driver's error text. The assembly.properties
            // entries are appended, so the file's existing entries stay, and the whole file is
            // restored on dispose.
            using (new DmSetting("spmgr.properties", "client_message_secure_level=MIDDLE\n"))
            using (new DmSetting("assembly.properties", "oracleclient.name=System.Data.OracleClient\noracleclient.version=4.0.0.0\noracleclient.culture=neutral\noracleclient.publickey=b77a5c561934e089\n", true))
            using (BareServer server = new BareServer())
            {
                Put("ora.odi", odi);
                // The request gets as far as the driver, and the failure comes back as
                // OZAPIException.
                OZAPIException e = Assert.Throws<OZAPIException>(() => Fetch(server, "ora.odi"));
                // Mono's System.Data.OracleClient needs the Oracle client library, which is not installed.
                Assert.Contains("libclntsh", e.Message);
                // The server goes on serving.
                Put("after_ora.odi", Odi(Params("p", "12")));
                // Fetching a second module after the failure must not throw; no rows are checked.
                Fetch(server, "after_ora.odi", "p", "x");
            }
        }

        [Fact]
        public void EmptyDataModuleGivesTheSetsAndFieldTypesWithoutRunningThem()
        {
            // The file does not exist: only the definition is read, no set is run.
            string odi = Odi("<OZFILESTORE NAME=\"files\"><OZCSVSET NAME=\"items\" FIELDDELIMETER=\",\"><OZFILESTATEMENT FILENAME=\"/nonexistent/dm_none.csv\"/>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZCSVSET></OZFILESTORE>");
            // Only the definition is read, so the missing file causes no error.
            using (BareServer server = new BareServer())
            {
                Put("empty_dm.odi", odi);
                // GetReportDataSetInfo lists the sets and field types of the named module.
                oz.framework.odm.OZDataSetInfo[] infos = Client(server).GetReportDataSetInfo(Category, "empty_dm.odi");
                oz.framework.odm.OZDataSetInfo items = Array.Find(infos, i => i.GetDataSetName() == "items");
                Assert.NotNull(items);
                // Field types come back as the text of each DATAFIELD's TYPE attribute: "4" for id
                // and "12" for name.
                Assert.Equal("4", items.GetDataSetFields()["id"]);
                Assert.Equal("12", items.GetDataSetFields()["name"]);
                // A module that does not exist gives OZAPIException here too.
                Assert.Throws<OZAPIException>(() => Client(server).GetReportDataSetInfo(Category, "no_such_dm.odi"));
            }
        }

        #region fixture

        /// <summary>Writes a data file for the run under the temp folder and returns its path.</summary>
        internal static string TempFile(string name, string content)
        {
            // All data files share the folder oz-dmtests in the system temp path; the same name
            // overwrites the file of an earlier call.
            string dir = Path.Combine(Path.GetTempPath(), "oz-dmtests");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            // UTF8Encoding(false) writes no byte order mark, so a CSV file starts with its header
            // text.
            File.WriteAllText(path, content, new UTF8Encoding(false));
            return path;
        }

        /// <summary>
        /// Builds the OZParam parameter store from pairs of name and type, such as ("deptno",
        /// "12"). An odd count throws IndexOutOfRangeException at nameType[i + 1], and no arguments
        /// give an empty set.
        /// </summary>
        internal static string Params(params string[] nameType)
        {
            StringBuilder sb = new StringBuilder("<OZPARAMETERSTORE NAME=\"paramStore\"><OZPARAMETERSET NAME=\"OZParam\">");
            for (int i = 0; i < nameType.Length; i += 2)
            {
                // Fields get no VALUE attribute, so parameters made here have no default; the
                // caller must send each one.
                sb.Append("<PARAMFIELD NAME=\"" + nameType[i] + "\" TYPE=\"" + nameType[i + 1] + "\"/>");
            }
            return sb.Append("</OZPARAMETERSET></OZPARAMETERSTORE>").ToString();
        }

        /// <summary>
        /// Wraps the stores in the root OZDATAMODULE named dm under a declaration of UTF-8, which
        /// matches the BOM-free UTF-8 bytes written by Put and sent as a stream.
        /// </summary>
        internal static string Odi(string body)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><OZDATAMODULE NAME=\"dm\">" + body + "</OZDATAMODULE>";
        }

        /// <summary>Puts an ODI into the bare server's local repository.</summary>
        internal static void Put(string name, string odi)
        {
            // Files go to repository_oztmp/dmtests under the server home, the folder Fetch names
            // by Category; putting the same name again overwrites it.
            string dir = Path.Combine(BareServer.Home, "repository_oztmp", Category);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name), odi, new UTF8Encoding(false));
        }

        /// <summary>
        /// A fresh administrator client on the loopback address and the server's port, with the
        /// same true and false flags every test uses.
        /// </summary>
        internal static DataServerClient Client(BareServer server)
        {
            return new DataServerClient("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, true, false);
        }

        /// <summary>
        /// Takes pairs of name and value; the count is halved with integer division, so a trailing
        /// lone name is ignored, such as three strings giving one parameter.
        /// </summary>
        internal static ClientDataModule Fetch(BareServer server, string odiName, params string[] parameters)
        {
            DataServerClient client = Client(server);
            oz.util.OZParameter[] ps = new oz.util.OZParameter[parameters.Length / 2];
            for (int i = 0; i < ps.Length; i++)
            {
                ps[i] = new oz.util.OZParameter(parameters[2 * i], parameters[2 * i + 1]);
            }
            // Passes true in the argument the cache test sets with its force flag, so every Fetch
            // asks for a fresh run.
            return client.GetDataModule(odiName, Category, ps, false, true, DataModuleType.Normal);
        }

        /// <summary>The values of the named fields, row by row, as the client reads them.</summary>
        internal static List<object[]> Rows(ClientDataModule dm, string setName, params string[] fields)
        {
            // Reads the first list entry, which is the whole set for a set without a master.
            return Rows(dm, setName, 0, fields);
        }

        /// <summary>The rows of one set of the list: detail sets have one per master row.</summary>
        internal static List<object[]> Rows(ClientDataModule dm, string setName, int index, params string[] fields)
        {
            List<object[]> rows = new List<object[]>();
            // The reader is disposed by the using block even if a field lookup throws.
            using (IDataReader reader = dm.GetSetList(setName)[index].GetDataReader())
            {
                while (reader.Read())
                {
                    object[] row = new object[fields.Length];
                    for (int i = 0; i < fields.Length; i++)
                    {
                        // Values are read by field name, in the order of fields, as the reader
                        // returns them, including empty text for a null.
                        row[i] = reader[fields[i]];
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        #endregion
    }

    /// <summary>
    /// Writes (or appends to) a settings file of the server home's config folder for the life
    /// of the object, then puts back what was there.
    /// </summary>
    /// <summary>The ASP.NET application of the session field test: puts the session value in.</summary>
    public class DmSessionApp : System.Web.HttpApplication
    {
        /// <summary>
        /// ASP.NET calls this handler by its name when a session starts; the key dm_who matches the
        /// SESSION_KEY of SessionOdi, and cid is the value that test expects.
        /// </summary>
        protected void Session_Start(object sender, EventArgs e)
        {
            Session["dm_who"] = "cid";
        }
    }

    /// <summary>
    /// Writes a file in the server home's config folder on construction and puts back the earlier
    /// state on Dispose; nested instances are disposed in reverse order.
    /// </summary>
    internal sealed class DmSetting : IDisposable
    {
        private readonly string m_file;
        /// <summary>
        /// Null when the file did not exist before, which tells Dispose to delete it rather than
        /// rewrite it.
        /// </summary>
        private readonly string m_original;

        internal DmSetting(string fileName, string content, bool append = false)
        {
            m_file = Path.Combine(BareServer.Home, "config", fileName);
            m_original = File.Exists(m_file) ? File.ReadAllText(m_file) : null;
            // With append and an existing file the new content follows the old text and a line
            // break; otherwise the content replaces the file or creates it.
            File.WriteAllText(m_file, (append && m_original != null ? m_original + "\n" : "") + content);
        }

        /// <summary>Registers a stand-in assembly beside the server under an alias.</summary>
        internal static DmSetting Assembly(string alias, string fileName)
        {
            // Appends one line, alias.filepath=%OZ_HOME%/fileName, to assembly.properties, so the
            // entries already there stay for the life of the object.
            return new DmSetting("assembly.properties", alias + ".filepath=%OZ_HOME%/" + fileName + "\n", true);
        }

        /// <summary>
        /// Deletes a file that did not exist before; otherwise writes back its earlier text, which
        /// also removes any appended lines.
        /// </summary>
        public void Dispose()
        {
            if (m_original == null)
            {
                File.Delete(m_file);
            }
            else
            {
                File.WriteAllText(m_file, m_original);
            }
        }
    }

    /// <summary>
    /// A user-defined logger (oz.udl): writes each traced query into dm_udl_log through a
    /// connection of the server's pool oztest_pg.
    /// </summary>
    public class DmUdlLogger : oz.udl.IUserDefinedLogger
    {
        /// <summary>
        /// The pool alias is oztest_pg, the same pool the test definitions name, and the log table
        /// lives in that database.
        /// </summary>
        public string DbAlias
        {
            get { return "oztest_pg"; }
        }

        /// <summary>
        /// Nothing to prepare: each Trace call uses the connection it is given.
        /// </summary>
        public void Init(oz.framework.db.OZConnection con, oz.framework.log.OZLog log)
        {
        }

        public void Trace(oz.udl.IUserDefinedLogTarget target, oz.framework.db.OZConnection con, oz.framework.log.OZLog log)
        {
            // Only relational targets carry ODI name, set name and query; every other target is
            // skipped.
            oz.udl.IRDBLogTarget rdb = target as oz.udl.IRDBLogTarget;
            if (rdb == null)
            {
                return;
            }
            using (IDbCommand cmd = con.Connection.CreateCommand())
            {
                // Named parameters keep the values out of the SQL text; their order matches
                // dm_udl_log's columns odi, setname and query.
                cmd.CommandText = "insert into dm_udl_log values (@o, @s, @q)";
                // Each pair is a parameter name without "@" and the value from the target.
                foreach (string[] p in new[] { new[] { "o", rdb.ODIName }, new[] { "s", rdb.DataSetName }, new[] { "q", rdb.Query } })
                {
                    IDbDataParameter parameter = cmd.CreateParameter();
                    parameter.ParameterName = p[0];
                    parameter.Value = p[1];
                    cmd.Parameters.Add(parameter);
                }
                // One row per traced query; the test polls for it because tracing is asynchronous.
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// A user data store (oz.uds) as a user assembly would define it: the set's text is its
    /// command ("rows=N"), the report parameters come through IParameterRef.
    /// </summary>
    public class DmUserStore : oz.uds.IDataTableStore, oz.uds.IParameterRef
    {
        /// <summary>
        /// Set through Parameters and read by GetDataTable for "prefix"; if it was never set, the
        /// lookup throws NullReferenceException.
        /// </summary>
        private System.Collections.IDictionary m_parameters;

        public System.Collections.IDictionary Parameters
        {
            set { m_parameters = value; }
        }

        public void Init()
        {
        }

        public void Close()
        {
        }

        /// <summary>
        /// Builds a two-column table with the count taken from the command text; the column names
        /// match the set's DATAFIELDs n and label.
        /// </summary>
        public DataTable GetDataTable(string command)
        {
            DataTable table = new DataTable("made");
            table.Columns.Add("n", typeof(int));
            table.Columns.Add("label", typeof(string));
            // Parses the text after the first "=", so "rows=3" gives 3. Without "=", IndexOf
            // returns -1 and the whole command is parsed, and any text that is not an integer
            // throws FormatException.
            int rows = int.Parse(command.Substring(command.IndexOf('=') + 1));
            // A count of 0 or less gives an empty table.
            for (int i = 1; i <= rows; i++)
            {
                // The label is the prefix parameter followed by the row number, as in x1, x2, x3.
                table.Rows.Add(i, m_parameters["prefix"] + i.ToString());
            }
            return table;
        }

        public void Release(DataTable table)
        {
        }
    }

    /// <summary>
    /// A loopback HTTP endpoint standing in for a remote web or SOAP service: every request gets
    /// the text the reply function makes from the request body.
    /// </summary>
    internal sealed class DmHttp : IDisposable
    {
        /// <summary>
        /// One listener per instance, on a free loopback port, closed by Dispose.
        /// </summary>
        private readonly HttpListener m_listener = new HttpListener();
        private readonly Func<string, string> m_reply;
        internal readonly string Url;
        /// <summary>
        /// Written on the listener's callback thread and read by the test thread, hence volatile;
        /// each request overwrites both fields.
        /// </summary>
        internal volatile string LastPath;
        internal volatile string LastBody;

        internal DmHttp(Func<string, string> reply)
        {
            m_reply = reply;
            int port = BareServer.FreePort();
            // HttpListener prefixes must end with "/", and tests append paths such as "items.csv"
            // straight after Url.
            Url = "http://127.0.0.1:" + port + "/";
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            // Starts the first asynchronous accept; serve starts each following one.
            m_listener.BeginGetContext(serve, null);
        }

        /// <summary>
        /// Handles one request at a time in the order accepted. The next accept is started right
        /// after EndGetContext, so a second request can be taken while this one is answered.
        /// </summary>
        private void serve(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = m_listener.EndGetContext(ar);
                m_listener.BeginGetContext(serve, null);
            }
            catch (Exception)
            {
                // After Close, EndGetContext or BeginGetContext throws, and returning here ends
                // the accept loop.
                return;
            }
            using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
            {
                // The body is read as UTF-8 before the reply function is called, since the
                // function receives it.
                LastBody = reader.ReadToEnd();
            }
            // RawUrl keeps the path and the query string.
            LastPath = ctx.Request.RawUrl;
            byte[] bytes = Encoding.UTF8.GetBytes(m_reply(LastBody));
            // Every reply is labelled text/xml with UTF-8, including the CSV replies, and its
            // length is set from the encoded bytes.
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            // Closing the response sends it and frees the context.
            ctx.Response.Close();
        }

        public void Dispose()
        {
            // Closing the listener makes the pending accept fail, which ends serve.
            m_listener.Close();
        }
    }

    /// <summary>Test tables on the local PostgreSQL and MariaDB (see .ci/databases).</summary>
    internal static class Db
    {
        internal static void Pg(string sql)
        {
            // Runs the SQL against the local oztest database as user oz; a string may hold several
            // statements separated by semicolons.
            Run(new Npgsql.NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=oztest;Username=oz;Password=oz"), sql);
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query returns no rows.
        /// </summary>
        internal static object PgScalar(string sql)
        {
            using (IDbConnection conn = new Npgsql.NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=oztest;Username=oz;Password=oz"))
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    return cmd.ExecuteScalar();
                }
            }
        }

        internal static void Maria(string sql)
        {
            // AllowUserVariables is a MySqlConnector option that allows @ variables in command
            // text; each call opens a new connection.
            Run(new MySqlConnector.MySqlConnection("Server=127.0.0.1;Port=3306;Database=oztest;User ID=oz;Password=oz;AllowUserVariables=true"), sql);
        }

        /// <summary>
        /// Takes ownership of the connection: it is opened here and disposed when the script
        /// finishes or throws.
        /// </summary>
        private static void Run(IDbConnection conn, string sql)
        {
            using (conn)
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    // The whole script goes through one ExecuteNonQuery, so its statements run in
                    // order and the first failing one throws.
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
