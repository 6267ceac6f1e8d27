/*
 * Exercises the server's query-designer services end to end over TCP against real PostgreSQL and
 * MariaDB schemas. Each test builds a data-module document with Odi and sends one request through
 * Send. Send writes the protocol version, the request header, the document and the message's own
 * fields, then either throws the server's error or returns the stream positioned at the reply
 * body. The helpers then read that body field by field in the exact order the server writes it,
 * because the stream carries no other framing. The Schema fixture creates the tables once for the
 * class and drops them afterwards, and tests that rewrite config files restore them before
 * returning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Sockets;
using System.Text;
using com.jaltalin.db;
using oz.dm;
using oz.framework.cp.io;
using oz.framework.cp.message;
using oz.framework.cp.message.qd;
using oz.framework.db;
using oz.framework.errorcode;
using oz.util;
using Xunit;

namespace tests
{
    /// <summary>
    /// The query designer's requests (OZQDRequest) sent to the bare server as the designer sends
    /// them, against a PostgreSQL and a MariaDB schema made for the run; the vendor handlers of
    /// comjaltalindb loaded by class name, as config/dbconfig.xml names them per vendor.
    /// </summary>
    public class QueryDesignerTests : IClassFixture<QueryDesignerTests.Schema>
    {
        [Theory]
        [InlineData("pg")]
        [InlineData("maria")]
        public void ConnectionCheckPassesAndAFailedOneReportsTheServerError(string db)
        {
            // The fields CHECK_CONNECTION takes after the document: the store name "db" as Odi
            // declares it, then an int 0; the same lambda serves every send in this test.
            Action<OZDataStream> store = s => { s.WriteString("db"); s.WriteInt(0); };
            using (BareServer server = new BareServer())
            {
                // The reply body begins with a boolean, true when the store could connect with the
                // document's credentials.
                Assert.True(Send(server, OZQDMessage.CHECK_CONNECTION, Odi(db), store).ReadBoolean());

                // The error code always goes out; the text only as the security policy allows.
                DesignerError failed = Assert.Throws<DesignerError>(() => Send(server, OZQDMessage.CHECK_CONNECTION, Odi(db, "wrong"), store));
                // Under the default policy only the code is checked, since the message text may be
                // withheld.
                Assert.Equal(OZErrorCode.MDUL_DM_RDB_CONNECTION_ETC, failed.Code);
            }

            // With the client message level of the security policy at MIDDLE, the database's own
            // message reaches the designer.
            string policy = Path.Combine(BareServer.Home, "config", "spmgr.properties");
            // The existing policy text is kept, or null if there is none, so the finally block can
            // restore or delete it; otherwise later tests would run under the MIDDLE level.
            string shipped = File.Exists(policy) ? File.ReadAllText(policy) : null;
            // The file is overwritten whole, so the two other settings are written along with the
            // message level.
            File.WriteAllText(policy, "user.multilogin=true\nuser.sessionTimeout=10000\nclient_message_secure_level=MIDDLE\n");
            try
            {
                // A fresh server is started after the rewrite; the first one was already disposed
                // when its using block ended.
                using (BareServer server = new BareServer())
                {
                    DesignerError failed = Assert.Throws<DesignerError>(() => Send(server, OZQDMessage.CHECK_CONNECTION, Odi(db, "wrong"), store));
                    Assert.Equal(OZErrorCode.MDUL_DM_RDB_CONNECTION_ETC, failed.Code);
                    // Each vendor words the rejection differently, so the expected fragment is
                    // chosen by db.
                    Assert.Contains(db == "pg" ? "password authentication failed for user \"oz\"" : "Access denied for user 'oz'", failed.Message);
                }
            }
            finally
            {
                // A file that did not exist before the test is deleted rather than left behind
                // empty.
                if (shipped == null)
                    File.Delete(policy);
                else
                    File.WriteAllText(policy, shipped);
            }
        }

        [Theory]
        [InlineData("pg")]
        [InlineData("maria")]
        public void TablesAndViewsAreListedBySchemaAndByType(string db)
        {
            // The shipped handler of both vendors lists no tables; a user who wants the list names
            // the SQL Server handler, whose INFORMATION_SCHEMA listing runs on both servers.
            string config = File.ReadAllText(Path.Combine(BareServer.Home, "config", "dbconfig.xml"));
            // DmSetting swaps in the edited dbconfig.xml for this scope; Replace changes every
            // occurrence of the general handler's class name. The nested usings dispose in
            // reverse, so the server stops before the setting is undone.
            using (new DmSetting("dbconfig.xml", config.Replace("com.jaltalin.db.OZGeneralHandler", "com.jaltalin.db.OZMssqlHandler")))
            using (BareServer server = new BareServer())
            {
                // GET_ALL_TABLE_INFO takes the store name and an int 0; ReadListing skips the
                // reply's leading fields and keeps the vendor and the per-schema tables.
                Listing all = ReadListing(Send(server, OZQDMessage.GET_ALL_TABLE_INFO, Odi(db), s => { s.WriteString("db"); s.WriteInt(0); }));
                Assert.Equal(db == "pg" ? "POSTGRESQL" : "MARIADB", all.Vendor);
                // The listing is keyed by schema, which is "public" on PostgreSQL and the database
                // name "oztest" on MariaDB.
                IDictionary<string, TableType> tables = all.Schemas[SchemaOf(db)];
                Assert.Equal(TableType.TABLE, tables["qd7_customer"]);
                Assert.Equal(TableType.TABLE, tables["qd7_order"]);
                // The view comes from the Schema fixture; its type tells a view from a table in
                // the same listing.
                Assert.Equal(TableType.VIEW, tables["qd7_order_view"]);

                // Only the kinds asked for.
                Listing views = ReadListing(Send(server, OZQDMessage.GET_PARTIAL_TABLE_INFO, Odi(db), s =>
                {
                    // The partial request repeats the store name and the int 0, then adds a
                    // boolean false and a string array of the wanted kinds.
                    s.WriteString("db");
                    s.WriteInt(0);
                    s.WriteBoolean(false);
                    IOUtil.Write(new string[] { "VIEW" }, s);
                }));
                tables = views.Schemas[SchemaOf(db)];
                Assert.Contains("qd7_order_view", tables.Keys);
                Assert.DoesNotContain("qd7_customer", tables.Keys);
                // Beyond our own view, every returned entry must be a view, so no table slipped
                // through the filter.
                Assert.All(tables.Values, t => Assert.Equal(TableType.VIEW, t));
            }
        }

        [Theory]
        [InlineData("pg")]
        [InlineData("maria")]
        public void TheColumnsOfATableAreRead(string db)
        {
            using (BareServer server = new BareServer())
            {
                // TableInfo sends GET_TABLE_INFO for one table of the vendor's schema and reads
                // back a single OZTableInfo.
                OZTableInfo customer = TableInfo(server, db, "qd7_customer");
                Assert.True(customer.Validity);
                // ColumnNames is a non-generic IList; ToArray copies it so Assert.Equal compares
                // element by element.
                Assert.Equal(new object[] { "id", "name" }, ToArray(customer.ColumnNames));
            }
        }

        [Theory]
        [InlineData("pg")]
        [InlineData("maria")]
        public void AQueryPreviewReturnsItsFirstRows(string db)
        {
            using (BareServer server = new BareServer())
            {
                // GET_PREVIEW_DATA takes the set name, a row count and an int 0. qd7_customer
                // holds three rows, but with 2 only 1:Ann and 2:Bob come back.
                OZDataStream reply = Send(server, OZQDMessage.GET_PREVIEW_DATA, Odi(db), s =>
                {
                    s.WriteString("customers");
                    s.WriteInt(2);
                    s.WriteInt(0);
                });
                // The raw module is read from the reply, passed with a client module to
                // znbZ.TranseBatch, and the client module is then initialised from the raw one;
                // ReadRows repeats these steps.
                oz.dm.mid.DataModule raw = DataModuleFactory.GetInstance(DataModuleType.Normal);
                raw.Read(reply);
                ClientDataModule module = DataModuleFrameFactory.GetInstance(DataModuleType.Normal);
                new znbZ(raw, module).TranseBatch();
                module.InitBatchReportStream(raw);

                // The client's data set reader reads fields by name.
                List<string> names = new List<string>();
                // GetSetList returns a list for the name; only its first entry is read.
                using (IDataReader reader = module.GetSetList("customers")[0].GetDataReader())
                {
                    while (reader.Read())
                    {
                        names.Add(reader["id"] + ":" + reader["name"]);
                    }
                }
                // Each row becomes "id:name", and the order follows the query's order by id.
                Assert.Equal(new string[] { "1:Ann", "2:Bob" }, names);
            }
        }

        [Fact]
        public void OnlyAnAdministratorMayUseTheDesignerServices()
        {
            using (BareServer server = new BareServer())
            {
                // The guest credentials replace Send's administrator defaults; the request is
                // otherwise the same one that passes in the connection test.
                DesignerError refused = Assert.Throws<DesignerError>(() => Send(server, OZQDMessage.CHECK_CONNECTION, Odi("pg"), s => { s.WriteString("db"); s.WriteInt(0); }, "guest", "guest"));
                Assert.Equal(OZServiceExceptions.NotPermissionException.ErrorCode, refused.Code);
            }
        }

        [Fact]
        public void EveryVendorHandlerLoadsByClassName()
        {
            using (BareServer server = new BareServer())
            {
                // The servers of most of these can't be had here: each is loaded and joined.
                foreach (string name in new string[] { "OZGeneralHandler", "OZMssqlHandler", "OZOracleHandler", "OZDb2Handler", "OZInformixHandler", "OZSybaseHandler", "OZTiberoHandler", "OZOLEDBHandler", "HsqlHandler" })
                {
                    // Each handler is loaded by its full class name and only its type is checked,
                    // so no database server is needed.
                    object handler = zWjZ.AssemblyManager.Load("com.jaltalin.db." + name);
                    Assert.IsAssignableFrom<IVendorHandler>(handler);
                }
                // The vendor entries for MSSQL and ORACLE must yield handlers that implement the
                // extended interfaces beyond IVendorHandler.
                Assert.IsAssignableFrom<IResolveProcedures>(zWjZ.VendorManager.GetVendorInfo("MSSQL").LoadHandler());
                Assert.IsAssignableFrom<IVendorHandlerEx>(zWjZ.VendorManager.GetVendorInfo("ORACLE").LoadHandler());
            }
        }

        [Theory]
        [InlineData("pg")]
        [InlineData("maria")]
        public void FieldInfoReadsASetsFieldsFromTheDatabase(string db)
        {
            using (BareServer server = new BareServer())
            {
                // The set "orders" declares no fields: they come from its reader.
                OZDataStream reply = Send(server, OZQDMessage.GET_FIELD_INFO, Odi(db), s => s.WriteString("orders"));
                // With no DATAFIELD declared, the names come from the query's select list, in
                // select order.
                Assert.Equal(new string[] { "id", "customer_id", "amount" }, ReadFieldNames(reply));
            }
        }

        [Theory]
        [InlineData("pg")]
        [InlineData("maria")]
        public void AMultiSetGroupIsReadAndPreviewedSetBySet(string db)
        {
            using (BareServer server = new BareServer())
            {
                // GET_MULTISET_META takes an int 0 and the group name that both members share as
                // MULTISETNAME; the reply gives a count and then one field collection per member.
                OZDataStream meta = Send(server, OZQDMessage.GET_MULTISET_META, Odi(db), s => { s.WriteInt(0); s.WriteString("both"); });
                Assert.Equal(2, meta.ReadInt());
                // Collections are named after the group plus a 1-based position: member index 0
                // becomes both_1 and index 1 becomes both_2.
                Assert.Equal(new string[] { "id", "name" }, ReadFieldCollection(meta, "both_1"));
                Assert.Equal(new string[] { "id", "amount" }, ReadFieldCollection(meta, "both_2"));

                // The trailing 2 is the row count; the customers member returns only its first two
                // of three rows.
                OZDataStream reply = Send(server, OZQDMessage.GET_PREVIEW_MULTIDATA, Odi(db), s => { s.WriteInt(0); s.WriteString("both"); s.WriteInt(2); });
                // The count of modules that follow, one per member, read in member order.
                Assert.Equal(2, reply.ReadInt());
                // One module per member, each read to its own body size.
                Assert.Equal(new string[] { "1:Ann", "2:Bob" }, ReadRows(reply, "both_customers", "id", "name"));
                Assert.Equal(new string[] { "1:10", "2:20" }, ReadRows(reply, "both_orders", "id", "amount"));
            }
        }

        [Theory]
        [InlineData("pg")]
        [InlineData("maria")]
        public void TheDataModulePreviewBindsEverySet(string db)
        {
            using (BareServer server = new BareServer())
            {
                // GET_DATAMODULE takes only an empty attribute dictionary and has no row count, so
                // all three customers come back.
                OZDataStream reply = Send(server, OZQDMessage.GET_DATAMODULE, Odi(db), s => OZDictionary.Write(new OZAttributeList(), s));
                Assert.Equal(new string[] { "1:Ann", "2:Bob", "3:Cid" }, ReadRows(reply, "customers", "id", "name"));
            }
        }

        [Theory]
        [InlineData("pg")]
        [InlineData("maria")]
        public void ADamoMetaPreviewReturnsItsFirstRows(string db)
        {
            using (BareServer server = new BareServer())
            {
                // With a row count of 1, only the first customer is returned.
                OZDataStream reply = Send(server, OZQDMessage.GET_DAMO_META_INFO, Odi(db), s => { s.WriteString("customers"); s.WriteInt(1); s.WriteInt(0); });
                Assert.Equal(new string[] { "1:Ann" }, ReadRows(reply, "customers", "id", "name"));
            }
        }

        [Theory]
        [InlineData("pg")]
        [InlineData("maria")]
        public void ATransactionQueryRunsWithTheArgumentsGiven(string db)
        {
            using (BareServer server = new BareServer())
            {
                // GET_TRANSACTION_QUERY takes the set name and three ints; the last, 1, precedes
                // the single name/value pair that follows.
                OZDataStream reply = Send(server, OZQDMessage.GET_TRANSACTION_QUERY, Odi(db), s =>
                {
                    s.WriteString("pick");
                    s.WriteInt(5);
                    s.WriteInt(0);
                    s.WriteInt(1);
                    s.WriteString("cid");
                    // Odi gives cid the default value 1, but the reply holds 3:Cid, so the value
                    // passed here overrides it in #OZParam.cid#.
                    s.WriteString("3");
                });
                Assert.Equal(new string[] { "3:Cid" }, ReadRows(reply, "pick", "id", "name"));
            }
        }

        [Fact]
        public void AnalyzeLibraryFindsTheDelegateClassesOfAnAssembly()
        {
            using (BareServer server = new BareServer())
            {
                // This test assembly's own file, which holds the two delegate classes declared
                // below.
                string path = typeof(QueryDesignerTests).Assembly.Location;
                OZDataStream reply = Send(server, OZQDMessage.ANALYZE_LIBRARY, Odi("pg"), s => { s.WriteInt((int)LibraryType.RDBDelegate); s.WriteString(path); });
                string[] classes;
                IOUtil.Read(out classes, reply);
                // One class is found through its attribute and the other through the interface it
                // implements, while the test class, which has neither, is left out.
                Assert.Contains(typeof(QD7AttributedDelegate).FullName, classes);
                Assert.Contains(typeof(QD7Delegate).FullName, classes);
                Assert.DoesNotContain(typeof(QueryDesignerTests).FullName, classes);

                // A SAP library search doesn't take RDB delegates; an unknown type is refused.
                reply = Send(server, OZQDMessage.ANALYZE_LIBRARY, Odi("pg"), s => { s.WriteInt((int)LibraryType.SAPDelegate); s.WriteString(path); });
                IOUtil.Read(out classes, reply);
                Assert.DoesNotContain(typeof(QD7Delegate).FullName, classes);
                // LibraryType.Undefined makes the server reply with an error, which Send throws as
                // DesignerError.
                Assert.Throws<DesignerError>(() => Send(server, OZQDMessage.ANALYZE_LIBRARY, Odi("pg"), s => { s.WriteInt((int)LibraryType.Undefined); s.WriteString(path); }));
            }
        }

        [Fact]
        public void SapMetadataComesFromTheStandInConnector()
        {
            // The separator joins several names, and the matching values, inside one attribute; by
            // position, PLANT pairs with 12 and LANG with EN.
            const string sep = "#%$oz*&amp;^";
            string odi = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><OZDATAMODULE NAME=\"qd\">"
                + "<OZSAPSTORE NAME=\"sap\" HOSTNAME=\"127.0.0.1\" CLIENT=\"100\" USERNAME=\"u\" PASSWORD=\"p\">"
                + "<OZSAPSET NAME=\"materials\" FUNCTIONNAME=\"Z_MATERIALS\" FTYPENAME=\"RFC\" INPUTPARAMETERNAME=\"PLANT" + sep + "LANG\" INPUTPARAMETERVALUE=\"12" + sep + "EN\" INPUTTABLENAME=\"ITEMS\" INPUTTABLEVALUE=\"A1\"/>"
                + "<OZSAPSET NAME=\"plants\" FUNCTIONNAME=\"Z_PLANTS\" FTYPENAME=\"RFC\"/>"
                + "</OZSAPSTORE></OZDATAMODULE>";
            // DmSetting.Assembly registers the connector assembly under the given name for this
            // scope.
            using (DmSetting.Assembly("OZSAPConnector", "OZSAPConnector.dll"))
            using (BareServer server = new BareServer())
            {
                // The functions the store's sets call, filtered by the keyword.
                OZAttributeList functions = new OZAttributeList();
                // The reply maps each matching function name to its FTYPENAME. The lower-case
                // keyword "mat" still selects Z_MATERIALS, while Z_PLANTS does not match and is
                // absent.
                OZDictionary.Read(functions, Send(server, OZQDMessage.GET_SAP_FUNCTIONS, odi, s => { s.WriteString("sap"); s.WriteString("mat"); }));
                Assert.Equal("RFC", functions["Z_MATERIALS"]);
                Assert.Null(functions["Z_PLANTS"]);

                // Input parameters, the output fields and (EX) one collection per input table.
                OZDataStream reply = Send(server, OZQDMessage.GET_SAP_PARAMS_EX, odi, s => { s.WriteString("sap"); s.WriteString("Z_MATERIALS"); });
                OZAttributeList parameters = new OZAttributeList();
                OZDictionary.Read(parameters, reply);
                Assert.Equal("12", parameters["PLANT"]);
                Assert.Equal("EN", parameters["LANG"]);
                // After the parameter dictionary, the EX reply gives a count of field collections,
                // here two: the function's own collection and one for its input table ITEMS.
                Assert.Equal(2, reply.ReadInt());
                Assert.Equal(new string[] { "FUNCTION", "PARAMETER", "VALUE" }, ReadFieldCollection(reply, "Z_MATERIALS"));
                Assert.Equal(new string[] { "FUNCTION", "PARAMETER", "VALUE" }, ReadFieldCollection(reply, "ITEMS"));
                reply = Send(server, OZQDMessage.GET_SAP_PARAMS, odi, s => { s.WriteString("sap"); s.WriteString("Z_MATERIALS"); });
                OZDictionary.Read(new OZAttributeList(), reply);
                // The plain variant reports a single collection; the rest of this reply is not
                // read, since the stream is then dropped.
                Assert.Equal(1, reply.ReadInt());

                OZAttributeList table = new OZAttributeList();
                // The table request adds the table name; the reply maps ITEMS to the set's
                // INPUTTABLEVALUE.
                OZDictionary.Read(table, Send(server, OZQDMessage.GET_SAP_TABLE_PARAMS, odi, s => { s.WriteString("sap"); s.WriteString("Z_MATERIALS"); s.WriteString("ITEMS"); }));
                Assert.Equal("A1", table["ITEMS"]);

                // A function no set calls is refused.
                Assert.Throws<DesignerError>(() => Send(server, OZQDMessage.GET_SAP_PARAMS, odi, s => { s.WriteString("sap"); s.WriteString("Z_NONE"); }));
            }
        }

        [Fact]
        public void AnAdoDataSetOverSoapIsReadAndPreviewed()
        {
            DataSet ds = new DataSet("Result");
            DataTable table = ds.Tables.Add("Fruit");
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("name", typeof(string));
            table.Rows.Add(1, "apple");
            table.Rows.Add(2, "pear");
            table.Rows.Add(3, "plum");
            StringWriter sw = new StringWriter();
            // WriteSchema embeds the table schema in the XML, so the reader of the response can
            // rebuild the typed columns.
            ds.WriteXml(sw, XmlWriteMode.WriteSchema);
            // The regex strips the leading XML declaration, because a declaration may only start a
            // document and could not sit inside the SOAP body.
            string answer = "<?xml version=\"1.0\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><GetFruitResponse><GetFruitResult>"
                + System.Text.RegularExpressions.Regex.Replace(sw.ToString(), "^<\\?xml[^>]*>", "") + "</GetFruitResult></GetFruitResponse></soap:Body></soap:Envelope>";
            // DmHttp answers every request with the same envelope, whatever body it receives.
            using (DmHttp http = new DmHttp(body => answer))
            using (BareServer server = new BareServer())
            {
                // The request envelope is stored base64-encoded in the set's REQUEST attribute.
                string request = Convert.ToBase64String(Encoding.UTF8.GetBytes("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><GetFruit/></soap:Body></soap:Envelope>"));
                string odi = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><OZDATAMODULE NAME=\"qd\"><OZADODATASETSTORE NAME=\"ado\">"
                    + "<OZADODATASET NAME=\"fruit\" ENDPOINT=\"" + http.Url + "fruit\" SOAPACTION=\"urn:GetFruit\" REQUEST=\"" + request + "\" MULTISETNAME=\"g\" MULTIINDEX=\"0\">"
                    + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZADODATASET></OZADODATASETSTORE></OZDATAMODULE>";

                // The fields come from the table the service returns.
                OZDataStream meta = Send(server, OZQDMessage.GET_ADODATASET_META, odi, s => { s.WriteInt(0); s.WriteString("g"); });
                Assert.Equal(1, meta.ReadInt());
                // A group with one member yields one collection, named g_1 by the same
                // group-plus-position rule as the RDB multi-sets.
                Assert.Equal(new string[] { "id", "name" }, ReadFieldCollection(meta, "g_1"));

                // The row count of 2 cuts the three fruit rows down to the first two.
                OZDataStream reply = Send(server, OZQDMessage.GET_ADODATASET, odi, s => { s.WriteInt(0); s.WriteString("g"); s.WriteInt(2); });
                Assert.Equal(1, reply.ReadInt());
                Assert.Equal(new string[] { "1:apple", "2:pear" }, ReadRows(reply, "fruit", "id", "name"));
            }
        }

        [Theory]
        [InlineData("pg")]
        [InlineData("maria")]
        public void AMultiSetGroupsFieldsAndRowsComeInOneReply(string db)
        {
            using (BareServer server = new BareServer())
            {
                // GET_MULTIDATA_EX sends every member's field collection first and then every
                // member's module, each block preceded by its count.
                OZDataStream reply = Send(server, OZQDMessage.GET_MULTIDATA_EX, Odi(db), s => { s.WriteInt(0); s.WriteString("both"); s.WriteInt(2); });
                Assert.Equal(2, reply.ReadInt());
                Assert.Equal(new string[] { "id", "name" }, ReadFieldCollection(reply, "both_customers"));
                Assert.Equal(new string[] { "id", "amount" }, ReadFieldCollection(reply, "both_orders"));
                // maxRow limits only the sets the server adds for extra results; the group's own
                // members come whole, one module each, read one after the other.
                Assert.Equal(2, reply.ReadInt());
                Assert.Equal(new string[] { "1:Ann", "2:Bob", "3:Cid" }, ReadRows(reply, "both_customers", "id", "name"));
                Assert.Equal(new string[] { "1:10", "2:20" }, ReadRows(reply, "both_orders", "id", "amount"));

                // The output variant takes the same group (its naming flag touches procedure results only).
                reply = Send(server, OZQDMessage.GET_MULTIDATA_OUTPUT, Odi(db), s => { s.WriteInt(0); s.WriteString("both"); s.WriteInt(2); s.WriteBoolean(true); });
                Assert.Equal(2, reply.ReadInt());
                Assert.Equal(new string[] { "id", "name" }, ReadFieldCollection(reply, "both_customers"));
                Assert.Equal(new string[] { "id", "amount" }, ReadFieldCollection(reply, "both_orders"));
                Assert.Equal(2, reply.ReadInt());
                // The first module's rows are not checked, but it must still be read to reach the
                // second module.
                ReadRows(reply, "both_customers", "id", "name");
                Assert.Equal(new string[] { "1:10", "2:20" }, ReadRows(reply, "both_orders", "id", "amount"));
            }
        }

        #region fixture

        /// <summary>
        /// The reply gives a field count and then, for each field, its class ID, which is
        /// discarded, and a dictionary whose NAME entry is kept.
        /// </summary>
        private static string[] ReadFieldNames(OZDataStream reply)
        {
            // Each field goes out as its class ID and a NAME/TYPE dictionary.
            string[] names = new string[reply.ReadInt()];
            for (int i = 0; i < names.Length; i++)
            {
                reply.ReadInt();
                OZAttributeList field = new OZAttributeList();
                OZDictionary.Read(field, reply);
                names[i] = field["NAME"];
            }
            return names;
        }

        /// <summary>One named field collection of a multi-set reply (mark, NAME/MULTIINDEX, fields).</summary>
        private static string[] ReadFieldCollection(OZDataStream reply, string name)
        {
            // The leading mark is discarded; then comes a count of string key/value pairs. For
            // example, 2 pairs might be NAME=both_1 and MULTIINDEX=0.
            reply.ReadInt();
            int properties = reply.ReadInt();
            Dictionary<string, string> values = new Dictionary<string, string>();
            for (int i = 0; i < properties; i++)
            {
                values[reply.ReadString()] = reply.ReadString();
            }
            // A NAME mismatch shows the reader fell out of step with the reply order.
            Assert.Equal(name, values["NAME"]);
            // The collection's field list follows its properties directly in the stream.
            return ReadFieldNames(reply);
        }

        /// <summary>Reads one preview data module and the rows of one of its sets as "a:b".</summary>
        private static string[] ReadRows(OZDataStream reply, string set, string first, string second)
        {
            // Consumes exactly one module from the stream, so successive calls read successive
            // modules.
            oz.dm.mid.DataModule raw = DataModuleFactory.GetInstance(DataModuleType.Normal);
            raw.Read(reply);
            ClientDataModule module = DataModuleFrameFactory.GetInstance(DataModuleType.Normal);
            new znbZ(raw, module).TranseBatch();
            module.InitBatchReportStream(raw);
            List<string> rows = new List<string>();
            using (IDataReader reader = module.GetSetList(set)[0].GetDataReader())
            {
                while (reader.Read())
                {
                    // The indexer takes field names, and each value is turned into text by string
                    // concatenation, so 10 becomes "10".
                    rows.Add(reader[first] + ":" + reader[second]);
                }
            }
            return rows.ToArray();
        }

        /// <summary>Delegate classes ANALYZE_LIBRARY finds in this assembly.</summary>
        [oz.udd.RDBDelegate]
        public sealed class QD7AttributedDelegate
        {
        }

        /// <summary>
        /// Every member does nothing; only the type and the interface it implements matter to
        /// ANALYZE_LIBRARY.
        /// </summary>
        public sealed class QD7Delegate : oz.udd.IRDBDelegate
        {
            public IDbConnection Connection { set { } }
            public void Init(string param) { }
            public void Close() { }
            public string Insert(oz.framework.dac.OZDACItem dac, IDictionary parameters) { return null; }
            public string Update(oz.framework.dac.OZDACItem dac, IDictionary parameters) { return null; }
            public string Delete(oz.framework.dac.OZDACItem dac, IDictionary parameters) { return null; }
            public string Commit() { return null; }
            public void Rollback() { }
        }


        /// <summary>
        /// The schema name under which each vendor lists the fixture's tables.
        /// </summary>
        private static string SchemaOf(string db)
        {
            return db == "pg" ? "public" : "oztest";
        }

        /// <summary>
        /// A data module with one RDB store "db" (the vendor's own items, no pool alias) and one
        /// query "customers".
        /// </summary>
        private static string Odi(string db, string password = "oz")
        {
            // The vendor string carries its own closing quote and a portNo attribute, so the pg
            // case yields VENDOR="POSTGRESQL" portNo="5432".
            string vendor = db == "pg" ? "POSTGRESQL\" portNo=\"5432" : "MARIADB\" portNo=\"3306";
            // The parameter store sets cid to 1. both_customers carries both statements of the
            // group separated by a semicolon, while both_orders has no SQL, only its index and
            // fields. orders declares no fields.
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><OZDATAMODULE NAME=\"qd\">"
                + "<OZPARAMETERSTORE NAME=\"paramstore\"><OZPARAMETERSET NAME=\"OZParam\"><PARAMFIELD NAME=\"cid\" TYPE=\"12\" VALUE=\"1\"/></OZPARAMETERSET></OZPARAMETERSTORE>"
                + "<OZDBSTORE NAME=\"db\" VENDOR=\"" + vendor + "\" serverAddress=\"127.0.0.1\" dbName=\"oztest\" USERNAME=\"oz\" PASSWORD=\"" + password + "\">"
                + "<OZQUERY NAME=\"customers\"><![CDATA[select id, name from qd7_customer order by id]]>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZQUERY>"
                + "<OZQUERY NAME=\"orders\"><![CDATA[select id, customer_id, amount from qd7_order order by id]]></OZQUERY>"
                + "<OZRDBMULTISET NAME=\"both_customers\" MULTISETNAME=\"both\" MULTIINDEX=\"0\"><![CDATA[select id, name from qd7_customer order by id; select id, amount from qd7_order order by id]]>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZRDBMULTISET>"
                + "<OZRDBMULTISET NAME=\"both_orders\" MULTISETNAME=\"both\" MULTIINDEX=\"1\">"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"amount\" TYPE=\"4\"/></OZRDBMULTISET>"
                + "<OZTRANSACTIONSET NAME=\"pick\"><![CDATA[select id, name from qd7_customer where id = #OZParam.cid#]]>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZTRANSACTIONSET>"
                + "</OZDBSTORE></OZDATAMODULE>";
        }

        /// <summary>
        /// One designer exchange: protocol version, the request header, the ODI content and the
        /// message's own fields; the reply is read up to its body. A server error is thrown as
        /// DesignerError.
        /// </summary>
        private static OZDataStream Send(BareServer server, OZQDMessage code, string odi, Action<OZDataStream> fields, string user = BareServer.Admin, string password = BareServer.AdminPassword)
        {
            // The header carries the credentials, a fixed CPYourVersion value and the message code
            // the reply must echo.
            OZQDRequest request = new OZQDRequest();
            request.Environment.UserName = user;
            request.Environment.Password = password;
            request.Environment.CPYourVersion = 20201209;
            request.MessageCode = (int)code;

            // Each call opens a new connection; on success it stays open so the caller can read
            // the body from the returned stream.
            TcpClient client = new TcpClient("127.0.0.1", server.Port);
            OZDataStream stream = new OZDataStream(new BufferedStream(client.GetStream()));
            // The protocol version goes first, then the request header, then the document, then
            // the message's fields, in the order the server reads them.
            stream.WriteInt((int)OZFrameworkConst.OZOLAP_CP_VERSION);
            request.Write(stream);
            // The document goes as UTF-8 bytes through IOUtil.Write's stream form.
            IOUtil.Write(new MemoryStream(Encoding.UTF8.GetBytes(odi)), stream);
            fields(stream);
            // The BufferedStream holds everything until Flush, so without it the server would wait
            // for a request that never arrives.
            stream.Flush();

            // The reply opens with the same protocol version and then the full class name of the
            // message type it carries.
            Assert.Equal((int)OZFrameworkConst.OZOLAP_CP_VERSION, stream.ReadInt());
            string type = stream.ReadString();
            // An error reply carries its code and text; the connection is closed before they are
            // thrown.
            if (type == typeof(OZCPExceptionMessage).FullName)
            {
                OZCPExceptionMessage error = new OZCPExceptionMessage();
                error.Read(stream);
                client.Close();
                throw new DesignerError(error.Code, error.Message);
            }
            Assert.Equal(typeof(OZQDResponse).FullName, type);
            // The response environment is read and discarded; then comes the echoed message code,
            // and the stream is left at the body.
            new OZEnvironment().Read(stream);
            Assert.Equal((int)code, stream.ReadInt());
            return stream;
        }

        /// <summary>The server's error reply: its code and message.</summary>
        private sealed class DesignerError : Exception
        {
            /// <summary>
            /// The server's error code, checked against OZErrorCode values and service exception
            /// codes.
            /// </summary>
            internal readonly OZErrorCode Code;

            internal DesignerError(OZErrorCode code, string message) : base(message)
            {
                Code = code;
            }
        }

        private sealed class Listing
        {
            internal string Vendor;
            /// <summary>
            /// Schema name to table name to type, as ReadListing fills it.
            /// </summary>
            internal Dictionary<string, Dictionary<string, TableType>> Schemas = new Dictionary<string, Dictionary<string, TableType>>();
        }

        private static Listing ReadListing(OZDataStream reply)
        {
            Listing listing = new Listing();
            // The reply opens with a boolean and four strings that are skipped, then the vendor
            // name and one more skipped string, then the schemas.
            reply.ReadBoolean();
            for (int i = 0; i < 4; i++)
            {
                reply.ReadString();
            }
            listing.Vendor = reply.ReadString();
            reply.ReadString();
            int schemas = reply.ReadInt();
            for (int i = 0; i < schemas; i++)
            {
                Dictionary<string, TableType> tables = new Dictionary<string, TableType>();
                // Each schema gives its name, a table count and that many OZTableInfo records.
                listing.Schemas[reply.ReadString()] = tables;
                int count = reply.ReadInt();
                for (int j = 0; j < count; j++)
                {
                    OZTableInfo table = new OZTableInfo();
                    table.Read(reply);
                    // A repeated table name in the same schema overwrites the earlier entry.
                    tables[table.Name] = TypeOf(table);
                }
            }
            return listing;
        }

        private static TableType TypeOf(OZTableInfo table)
        {
            // The type is read through reflection from the private m_type field, so renaming that
            // field breaks this helper.
            return (TableType)typeof(OZTableInfo).GetField("m_type", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(table);
        }

        private static object[] ToArray(IList list)
        {
            object[] items = new object[list.Count];
            list.CopyTo(items, 0);
            return items;
        }

        private static OZTableInfo TableInfo(BareServer server, string db, string table)
        {
            // GET_TABLE_INFO takes the store name, an empty dictionary, the schema, the table as
            // an OZTableInfo of type TABLE and a false flag.
            OZDataStream reply = Send(server, OZQDMessage.GET_TABLE_INFO, Odi(db), s =>
            {
                s.WriteString("db");
                OZDictionary.Write(new OZAttributeList(), s);
                s.WriteString(SchemaOf(db));
                new OZTableInfo(table, TableType.TABLE).Write(s);
                s.WriteBoolean(false);
            });
            OZTableInfo info = new OZTableInfo();
            info.Read(reply);
            return info;
        }

        /// <summary>
        /// The tables and view the designer tests read, made in PostgreSQL (schema public) and
        /// MariaDB (database oztest) for the run and dropped after it.
        /// </summary>
        public sealed class Schema : IDisposable
        {
            /// <summary>
            /// The view depends on both tables and orders references customers by foreign key, so
            /// they are dropped view first, then orders, then customers.
            /// </summary>
            private const string PgDrop = "drop view if exists qd7_order_view; drop table if exists qd7_order; drop table if exists qd7_customer;";
            private const string MariaDrop = "drop view if exists qd7_order_view; drop table if exists qd7_order; drop table if exists qd7_customer;";
            /// <summary>
            /// Three customers and two orders; the view joins each order to its customer's name.
            /// </summary>
            private const string Tables = "create table qd7_customer(id int primary key, name varchar(30));"
                + "create table qd7_order(id int primary key, customer_id int, amount int, foreign key (customer_id) references qd7_customer(id));"
                + "insert into qd7_customer values (1, 'Ann'), (2, 'Bob'), (3, 'Cid');"
                + "insert into qd7_order values (1, 1, 10), (2, 3, 20);"
                + "create view qd7_order_view as select o.id, c.name from qd7_order o join qd7_customer c on c.id = o.customer_id;";

            public Schema()
            {
                // Dropping first clears tables left by an earlier run, which would otherwise make
                // create table fail.
                Run("pg", PgDrop + Tables);
                Run("maria", MariaDrop + Tables);
            }

            internal static IDbConnection Connect(string db)
            {
                // The same host, database and credentials that Odi gives the server.
                IDbConnection conn = db == "pg"
                    ? (IDbConnection)new Npgsql.NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=oztest;Username=oz;Password=oz")
                    : new MySqlConnector.MySqlConnection("Server=127.0.0.1;Port=3306;Database=oztest;User ID=oz;Password=oz");
                conn.Open();
                return conn;
            }

            private static void Run(string db, string sql)
            {
                using (IDbConnection conn = Connect(db))
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // The whole script runs as a single command text.
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }

            public void Dispose()
            {
                // Only the drop script runs, leaving both databases without the fixture's tables.
                Run("pg", PgDrop);
                Run("maria", MariaDrop);
            }
        }

        #endregion
    }
}
