/*
 * Integration tests that start a bare server on a fresh repository folder, write ODI files into
 * its /dac category and drive it through DataServerClient, then read the tables back over direct
 * Npgsql or MySqlConnector connections to check what the server wrote. Db creates and inspects the
 * per-run tables and builds the OZDBSTORE element. Site owns one server start together with its
 * config files and repository root. Static helpers build the data action items and the framework
 * requests. Most tests create their table first, run the server inside a using block so it has
 * stopped before the final table check, and drop the table in finally. The two classes at the end
 * are loaded by the server from tests.dll: a delegate that works on the store's connection, and a
 * user data store that opens a connection of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using com.jaltalin.bareserver.dotnet;
using MySqlConnector;
using Npgsql;
using oz.client.api;
using oz.framework.api;
using oz.framework.cp.message;
using oz.framework.dac;
using oz.framework.db;
using oz.udd;
using oz.uds;
using oz.util;
using Xunit;

namespace tests
{
    /// <summary>
    /// Write-back through data sets (DAC), ODI transactions and scheduled data modules, run
    /// against the bare server with the repo's client classes, on tables made for the run.
    /// </summary>
    public class DacTests
    {
        // Tables get a suffix of their own per run, so that runs sharing the databases do not meet.
        internal static readonly string Tag = Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Each name is a prefix plus Tag, which is the first eight of the 32 hex digits that the
        /// GUID "N" format gives. The tests of one group reuse the same table one after another, so
        /// each test recreates it.
        /// </summary>
        internal static readonly string DacTable = "d5_dac_" + Tag;
        internal static readonly string TxTable = "d5_tx_" + Tag;
        internal static readonly string SdmTable = "d5_sdm_" + Tag;

        /// <summary>
        /// Each row feeds one run of a MemberData theory, so those tests run once against
        /// PostgreSQL and once against MariaDB. Tests that rely on Npgsql-only pieces are plain
        /// facts on PostgreSQL.
        /// </summary>
        public static IEnumerable<object[]> Vendors()
        {
            yield return new object[] { "POSTGRESQL" };
            yield return new object[] { "MARIADB" };
        }

        /// <summary>One test database: direct access for setup and checks, and its ODI store.</summary>
        internal sealed class Db
        {
            /// <summary>
            /// Only "POSTGRESQL" selects the Npgsql path in open and Store; any other value takes
            /// the MariaDB path.
            /// </summary>
            internal readonly string Vendor;

            internal Db(string vendor)
            {
                Vendor = vendor;
            }

            /// <summary>
            /// Each call opens a new connection that the caller disposes, so no two Exec or Rows
            /// calls share a connection.
            /// </summary>
            private DbConnection open()
            {
                DbConnection connection = Vendor == "POSTGRESQL"
                    ? (DbConnection)new NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=oztest;Username=oz;Password=oz")
                    : new MySqlConnection("Server=127.0.0.1;Port=3306;Database=oztest;User ID=oz;Password=oz");
                connection.Open();
                return connection;
            }

            /// <summary>
            /// Used for DDL and for the direct inserts and updates that the tests make without
            /// going through the server.
            /// </summary>
            internal void Exec(string sql)
            {
                using (DbConnection connection = open())
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }

            /// <summary>A table (id int key, name) with the given rows "id:name".</summary>
            internal void Table(string table, params string[] rows)
            {
                // The table is dropped first so that a table left by an earlier test of the same
                // group does not stop the CREATE.
                Exec("DROP TABLE IF EXISTS " + table);
                Exec("CREATE TABLE " + table + " (id int primary key, name varchar(40))");
                foreach (string row in rows)
                {
                    // Only parts 0 and 1 are used, so the row "1:one" gives id 1 and name 'one'.
                    string[] parts = row.Split(':');
                    Exec("INSERT INTO " + table + " (id, name) VALUES (" + parts[0] + ", '" + parts[1] + "')");
                }
            }

            /// <summary>
            /// Rows are ordered by id and joined as "id:name" with commas, for example
            /// "1:uno,3:three". An empty table gives "".
            /// </summary>
            internal string Rows(string table)
            {
                List<string> rows = new List<string>();
                using (DbConnection connection = open())
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT id, name FROM " + table + " ORDER BY id";
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            rows.Add(reader.GetValue(0) + ":" + reader.GetValue(1));
                        }
                    }
                }
                return string.Join(",", rows);
            }

            /// <summary>The ODI store element that reaches this database.</summary>
            internal string Store(string inner)
            {
                // The port follows the vendor and must match the port in open.
                string port = Vendor == "POSTGRESQL" ? "5432" : "3306";
                return "<OZDBSTORE NAME=\"db\" VENDOR=\"" + Vendor + "\" serverAddress=\"127.0.0.1\" portNo=\"" + port
                    + "\" dbName=\"oztest\" USERNAME=\"oz\" PASSWORD=\"oz\">" + inner + "</OZDBSTORE>";
            }
        }

        /// <summary>
        /// A bare server whose repository root is a fresh folder; ODIs go in its category /dac.
        /// Settings written into OZ_HOME/config before the start are removed on Dispose.
        /// </summary>
        internal sealed class Site : IDisposable
        {
            /// <summary>
            /// This is a fresh folder per Site, so ODI and sdm files from one test never reach
            /// another.
            /// </summary>
            internal readonly string Root = Path.Combine(Path.GetTempPath(), "oz-d5-" + Guid.NewGuid().ToString("N"));
            private readonly BareServer server;
            private readonly string before;
            /// <summary>
            /// Both config files sit under BareServer.Home, which every Site shares. The assembly
            /// attribute that disables test parallelization keeps two Sites from writing them at
            /// once.
            /// </summary>
            private readonly string schedulerConfig = Path.Combine(BareServer.Home, "config", "srmngr.properties");
            private readonly string policyConfig = Path.Combine(BareServer.Home, "config", "spmgr.properties");

            internal Site(bool useScheduledData = false)
            {
                // The category folder must exist before Odi writes files into it.
                Directory.CreateDirectory(Path.Combine(Root, "dac"));
                Directory.CreateDirectory(Path.GetDirectoryName(schedulerConfig));
                // Server errors carry their message (the default level sends the code only).
                File.WriteAllText(policyConfig, "client_message_secure_level=MIDDLE\n");
                // bool.ToString gives "True" or "False", hence the ToLower. datamodule_path points
                // at Root/sdm with forward slashes, so stored modules land in this Site's folder,
                // such as Root/sdm/dac/stored.sdm.
                File.WriteAllText(schedulerConfig, "use_scheduled_data=" + useScheduledData.ToString().ToLower()
                    + "\ndatamodule_path=" + Path.Combine(Root, "sdm").Replace('\\', '/') + "\n");
                // Both config files are written before this line, while the server is started
                // here. The repository root, by contrast, is switched after the start through the
                // loader.
                server = new BareServer();
                IManipulateRepository repository = (IManipulateRepository)server.Loader;
                // The previous root is kept so that Dispose can restore it.
                before = repository.GetBareRepositoryRoot();
                repository.SetBareRepositoryRoot(Root);
            }

            internal void Odi(string name, string body)
            {
                // The module NAME is the file name without its extension, so "rows.odi" gives
                // NAME="rows".
                File.WriteAllText(Path.Combine(Root, "dac", name),
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<OZDATAMODULE NAME=\"" + Path.GetFileNameWithoutExtension(name) + "\">" + body + "</OZDATAMODULE>");
            }

            internal DataServerClient Client()
            {
                // A new client is made on each call. It logs in over loopback to this Site's port
                // as the administrator that BareServer writes into bin/user.cif.
                return new DataServerClient("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
            }

            public void Dispose()
            {
                // The root is restored before the server stops. The finally block removes both
                // config files and the temp folder even if the restore or the stop throws. An
                // IOException while deleting the folder is swallowed.
                try
                {
                    ((IManipulateRepository)server.Loader).SetBareRepositoryRoot(before);
                    server.Dispose();
                }
                finally
                {
                    File.Delete(schedulerConfig);
                    File.Delete(policyConfig);
                    try { Directory.Delete(Root, true); } catch (IOException) { }
                }
            }
        }

        /// <summary>A data set over table with prepared insert, update and delete commands.</summary>
        static string RowsSet(string table)
        {
            // The ? placeholders take id and name for an insert, name then id for an update, and
            // id for a delete. This lines up with Update's Source (name) and Destination (id).
            return "<OZQUERY NAME=\"rows\" INSERT_ROW_QUERY=\"INSERT INTO " + table + " (id, name) VALUES (?, ?)\""
                + " UPDATE_ROW_QUERY=\"UPDATE " + table + " SET name = ? WHERE id = ?\""
                + " DELETE_ROW_QUERY=\"DELETE FROM " + table + " WHERE id = ?\">"
                + "<![CDATA[SELECT id, name FROM " + table + "]]>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZQUERY>";
        }

        static OZDACData Value(string name, object value)
        {
            OZDACData data = new OZDACData();
            data.FieldName = name;
            // An int maps to INTEGER. Every other value, strings included, maps to VARCHAR.
            data.FieldType = value is int ? DataType.INTEGER : DataType.VARCHAR;
            data.FieldData = value;
            return data;
        }

        /// <summary>
        /// Only Source is filled, id first and then name, on the set "rows".
        /// </summary>
        static OZDACItem Insert(int id, string name)
        {
            OZDACItem item = new OZDACItem();
            item.Type = zDeZ.xwAQ;
            item.DataSetName = "rows";
            item.Source = new[] { Value("id", id), Value("name", name) };
            return item;
        }

        /// <summary>
        /// The new name goes in Source and the key goes in Destination.
        /// </summary>
        static OZDACItem Update(int id, string name)
        {
            OZDACItem item = new OZDACItem();
            item.Type = zDeZ.xzAQ;
            item.DataSetName = "rows";
            item.Source = new[] { Value("name", name) };
            item.Destination = new[] { Value("id", id) };
            return item;
        }

        /// <summary>
        /// A delete carries only the key, in Destination.
        /// </summary>
        static OZDACItem Delete(int id)
        {
            OZDACItem item = new OZDACItem();
            item.Type = zDeZ.xxAQ;
            item.DataSetName = "rows";
            item.Destination = new[] { Value("id", id) };
            return item;
        }

        /// <summary>Sends one DATAMOUDLE_DAC request for /dac/odi; returns the result per action.</summary>
        static string Dac(DataServerClient client, string odi, params OZDACItem[] items)
        {
            FrameworkRequestDAC request = new FrameworkRequestDAC();
            client.fillEssentialInformation(request, OZFrameworkConst.DATAMOUDLE_DAC);
            DACCategoryRequest transaction = new DACCategoryRequest();
            // "/dac" is the folder that Site.Odi writes into, and odi is the file name inside it.
            transaction.CategoryName = "/dac";
            transaction.ODIName = odi;
            transaction.Requests = items;
            request.Transaction = transaction;
            // A failed request throws OZAPIException, as the failure tests expect. Otherwise each
            // Result entry is cast to string and the entries are joined, so three actions that
            // each report 1 give "1,1,1".
            FrameworkResponseDAC response = (FrameworkResponseDAC)client.Process(request);
            List<string> results = new List<string>();
            foreach (object result in response.Result)
            {
                results.Add((string)result);
            }
            return string.Join(",", results);
        }

        [Theory]
        [MemberData(nameof(Vendors))]
        public void DataActionsInsertUpdateAndDeleteRows(string vendor)
        {
            Db db = new Db(vendor);
            // Starting from 1:one and 2:two, the request inserts 3, renames 1 and deletes 2, which
            // leaves "1:uno,3:three" after the server stops.
            db.Table(DacTable, "1:one", "2:two");
            try
            {
                using (Site site = new Site())
                {
                    site.Odi("rows.odi", db.Store(RowsSet(DacTable)));
                    string results = Dac(site.Client(), "rows.odi", Insert(3, "three"), Update(1, "uno"), Delete(2));
                    Assert.Equal("1,1,1", results);
                }
                Assert.Equal("1:uno,3:three", db.Rows(DacTable));
            }
            finally
            {
                // A plain DROP is enough here because the table was created before the try.
                db.Exec("DROP TABLE " + DacTable);
            }
        }

        [Fact]
        public void TextDataActionsTakeTheRowThroughFieldReferences()
        {
            Db db = new Db("POSTGRESQL");
            db.Table(DacTable, "1:one", "2:two");
            try
            {
                using (Site site = new Site())
                {
                    // With PREPAREDDATAACTION false, the row queries carry #rows.id# and
                    // #rows.name# in their text instead of ?, and the name is quoted in the SQL.
                    // The actions and the outcome are the same as in the prepared case.
                    site.Odi("text.odi", db.Store("<OZQUERY NAME=\"rows\" PREPAREDDATAACTION=\"false\""
                        + " INSERT_ROW_QUERY=\"INSERT INTO " + DacTable + " (id, name) VALUES (#rows.id#, '#rows.name#')\""
                        + " UPDATE_ROW_QUERY=\"UPDATE " + DacTable + " SET name = '#rows.name#' WHERE id = #rows.id#\""
                        + " DELETE_ROW_QUERY=\"DELETE FROM " + DacTable + " WHERE id = #rows.id#\">"
                        + "<![CDATA[SELECT id, name FROM " + DacTable + "]]><DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZQUERY>"));
                    Assert.Equal("1,1,1", Dac(site.Client(), "text.odi", Insert(3, "three"), Update(1, "uno"), Delete(2)));
                }
                Assert.Equal("1:uno,3:three", db.Rows(DacTable));
            }
            finally
            {
                db.Exec("DROP TABLE " + DacTable);
            }
        }

        [Theory]
        [MemberData(nameof(Vendors))]
        public void FailingDataActionRollsBackTheWholeRequestAndReportsTheError(string vendor)
        {
            Db db = new Db(vendor);
            // The third action inserts id 1 again while the table holds 1:one. The message carries
            // each vendor's own duplicate text. Because the final check finds only "1:one", the
            // earlier insert of 3 and the update of 1 were undone as well.
            db.Table(DacTable, "1:one");
            try
            {
                using (Site site = new Site())
                {
                    site.Odi("rows.odi", db.Store(RowsSet(DacTable)));
                    OZAPIException error = Assert.Throws<OZAPIException>(() =>
                        Dac(site.Client(), "rows.odi", Insert(3, "three"), Update(1, "uno"), Insert(1, "again")));
                    Assert.Contains("Failed to execute data action", error.Message);
                    Assert.Contains(vendor == "POSTGRESQL" ? "duplicate key" : "Duplicate entry", error.Message);

                    // A set the ODI lacks is refused before any action runs.
                    OZDACItem unknown = Insert(4, "four");
                    // Insert 5 is valid, but the set "none" is absent from the ODI. The final
                    // check shows that no row 5 was written.
                    unknown.DataSetName = "none";
                    error = Assert.Throws<OZAPIException>(() => Dac(site.Client(), "rows.odi", Insert(5, "five"), unknown));
                    Assert.Contains("none", error.Message);
                }
                Assert.Equal("1:one", db.Rows(DacTable));
            }
            finally
            {
                db.Exec("DROP TABLE " + DacTable);
            }
        }

        [Fact]
        public void UserDelegateTakesTheDataActionsInItsOwnTransaction()
        {
            Db db = new Db("POSTGRESQL");
            // The table starts empty. The OZQUERY below has no row queries, because the delegate
            // named by DAC_DELEGATE writes the rows and gets the table name from
            // DAC_DELEGATE_INIT_PARAM.
            db.Table(DacTable);
            try
            {
                using (Site site = new Site())
                {
                    string store = "<OZDBSTORE NAME=\"db\" VENDOR=\"POSTGRESQL\" serverAddress=\"127.0.0.1\" portNo=\"5432\" dbName=\"oztest\" USERNAME=\"oz\" PASSWORD=\"oz\""
                        + " DAC_DELEGATE=\"tests.DacRowDelegate\" DAC_DELEGATE_LIB=\"%OZ_HOME%/tests.dll\" DAC_DELEGATE_INIT_PARAM=\"" + DacTable + "\">"
                        + "<OZQUERY NAME=\"rows\"><![CDATA[SELECT id, name FROM " + DacTable + "]]><DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZQUERY></OZDBSTORE>";
                    site.Odi("delegate.odi", store);
                    DataServerClient client = site.Client();

                    OZDACItem second = Insert(2, "two");
                    // The delegate's Insert appends ExtraArgument to the name, so row 2 is stored
                    // as "two!". The results are the delegate's own return strings.
                    second.ExtraArgument = "!";
                    Assert.Equal("inserted 1,inserted 2", Dac(client, "delegate.odi", Insert(1, "one"), second));

                    // The delegate refuses to delete a missing row; its insert before is rolled back.
                    OZAPIException error = Assert.Throws<OZAPIException>(() => Dac(client, "delegate.odi", Insert(3, "three"), Delete(9)));
                    Assert.Contains("no row 9", error.Message);
                }
                // "1:one,2:two!" shows that the first request was committed and that row 3 from
                // the failed request was not kept.
                Assert.Equal("1:one,2:two!", db.Rows(DacTable));
            }
            finally
            {
                db.Exec("DROP TABLE " + DacTable);
            }
        }

        [Fact]
        public void UserDataStoreTakesTheDataActions()
        {
            Db db = new Db("POSTGRESQL");
            db.Table(DacTable, "1:one", "2:two");
            try
            {
                using (Site site = new Site())
                {
                    // The set declares fields only. The results "1,1,1" are the affected-row
                    // counts that DacUserStore.run returns as strings.
                    site.Odi("uds.odi", "<OZUDSTORE NAME=\"uds\" CLASSNAME=\"tests.DacUserStore\" LIBRARY=\"%OZ_HOME%/tests.dll\">"
                        + "<OZUDSET NAME=\"rows\"><DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZUDSET></OZUDSTORE>");
                    Assert.Equal("1,1,1", Dac(site.Client(), "uds.odi", Insert(3, "three"), Update(1, "uno"), Delete(2)));
                }
                Assert.Equal("1:uno,3:three", db.Rows(DacTable));
            }
            finally
            {
                db.Exec("DROP TABLE " + DacTable);
            }
        }

        /// <summary>An ODI transaction that inserts each row of its input into table.</summary>
        static string TransactionOdi(Db db, string table)
        {
            // The set "ins" inserts one row. Its name parameter carries VALUE "unnamed", which is
            // used when the input lacks a name. The script reads the input, runs "ins" for first
            // and for second, adds the two row counts, commits, and returns "rows " followed by
            // the sum.
            return db.Store("<OZTRANSACTIONSET NAME=\"ins\"><![CDATA[INSERT INTO " + table + " (id, name) VALUES (?, ?)]]>"
                    + "<OZTRANSACTIONPARAMETER NAME=\"id\" TYPE=\"4\"/><OZTRANSACTIONPARAMETER NAME=\"name\" TYPE=\"12\" VALUE=\"unnamed\"/></OZTRANSACTIONSET>")
                + "<OZTRANSACTION NAME=\"tx\"><SCRIPT NAME=\"tx_OnExecute\" EVENTID=\"17\"><![CDATA[var d = This.GetInputData();\n"
                + "var n = This.ExecuteTransaction(\"ins\", {first:d.first});\n"
                + "n = n + This.ExecuteTransaction(\"ins\", {second:d.second});\n"
                + "This.CommitTransaction();\nreturn \"rows \" + n;]]></SCRIPT></OZTRANSACTION>";
        }

        /// <summary>
        /// Unlike Dac, this request names the ODI by its full path, such as "/dac/tx.odi", and
        /// sends an empty parameter list.
        /// </summary>
        static FrameworkResponseTransaction Transaction(DataServerClient client, string odi, string input)
        {
            FrameworkRequestTransaction request = new FrameworkRequestTransaction();
            client.fillEssentialInformation(request, OZFrameworkConst.GET_TRANSACTION);
            request.m_odiName = odi;
            request.m_inputdata = input;
            request.m_params = new OZAttributeList();
            return (FrameworkResponseTransaction)client.Process(request);
        }

        [Theory]
        [MemberData(nameof(Vendors))]
        public void OdiTransactionRunsItsStatementsAndCommits(string vendor)
        {
            Db db = new Db(vendor);
            db.Table(TxTable);
            try
            {
                using (Site site = new Site())
                {
                    site.Odi("tx.odi", TransactionOdi(db, TxTable));
                    // first gives the row 1:one. second gives only id 2, so name falls back to
                    // "unnamed". Each insert counts 1, so n = 1 + 1 = 2.
                    FrameworkResponseTransaction response = Transaction(site.Client(), "/dac/tx.odi",
                        "{\"first\":{\"id\":1,\"name\":\"one\"},\"second\":{\"id\":2}}");
                    // On success the test expects ExcuteError to be true and ErrMsg to carry the
                    // script's return value. ErrMsg is also passed as the assertion message.
                    Assert.True(response.ExcuteError, response.ErrMsg);
                    Assert.Equal("rows 2", response.ErrMsg);
                }
                Assert.Equal("1:one,2:unnamed", db.Rows(TxTable));
            }
            finally
            {
                db.Exec("DROP TABLE " + TxTable);
            }
        }

        [Theory]
        [MemberData(nameof(Vendors))]
        public void FailingTransactionStatementRollsBackAndReportsTheError(string vendor)
        {
            Db db = new Db(vendor);
            db.Table(TxTable, "1:one");
            try
            {
                using (Site site = new Site())
                {
                    site.Odi("tx.odi", TransactionOdi(db, TxTable));
                    // The first insert (2:two) succeeds, but the second repeats id 1. The error
                    // comes back in ErrMsg rather than as an exception. The final "1:one" shows
                    // that row 2 was rolled back.
                    FrameworkResponseTransaction response = Transaction(site.Client(), "/dac/tx.odi",
                        "{\"first\":{\"id\":2,\"name\":\"two\"},\"second\":{\"id\":1}}");
                    Assert.False(response.ExcuteError);
                    Assert.Contains(vendor == "POSTGRESQL" ? "duplicate key" : "Duplicate entry", response.ErrMsg);

                    // An ODI without a transaction is refused as such.
                    site.Odi("rows.odi", db.Store(RowsSet(TxTable)));
                    // rows.odi has only a query set and no OZTRANSACTION, so the server refuses
                    // it.
                    response = Transaction(site.Client(), "/dac/rows.odi", "{}");
                    Assert.False(response.ExcuteError);
                    Assert.Contains("not an odi for transactions", response.ErrMsg);
                }
                Assert.Equal("1:one", db.Rows(TxTable));
            }
            finally
            {
                db.Exec("DROP TABLE " + TxTable);
            }
        }

        /// <summary>The rows of the set, "id:name", of a data module the client received.</summary>
        static string Rows(ClientDataModule module, string set)
        {
            // Every set list and every set in it is scanned, and only sets named set are read. If
            // no set matches, the result is "".
            List<string> rows = new List<string>();
            foreach (DataSetList list in module.SetLists)
            {
                for (int i = 0; i < list.DataSetCount; i++)
                {
                    // The cast to oz.dm.mid.ClientDataSet gives access to Name and GetDataReader.
                    oz.dm.mid.ClientDataSet data = (oz.dm.mid.ClientDataSet)list[i];
                    if (data.Name != set)
                    {
                        continue;
                    }
                    IDataReader reader = data.GetDataReader();
                    while (reader.Read())
                    {
                        rows.Add(reader["id"] + ":" + reader["name"]);
                    }
                }
            }
            return string.Join(",", rows);
        }

        static void Schedule(DataServerClient client, string odi, OZAttributeList parameters, string resultFile)
        {
            FrameworkRequestScheduler request = new FrameworkRequestScheduler();
            // This stores the module that the ODI produces under the given result file name, or
            // under a name the server picks when it is empty. The reply is ignored, and a refusal
            // surfaces as OZAPIException from Process.
            client.fillEssentialInformation(request, OZFrameworkConst.SET_USDM);
            request.SaveAtLocalhost = true;
            request.GroupName = string.Empty;
            request.CategoryName = "/dac";
            request.ItemName = odi;
            request.Parameters = parameters;
            request.UserResultFileName = resultFile;
            client.Process(request);
        }

        static string ParamOdi(Db db, string table)
        {
            // min defaults to "0", which selects every row. With min "2" the query becomes WHERE
            // id >= 2, which gives "2:two".
            return "<OZPARAMETERSTORE NAME=\"paramstore\"><OZPARAMETERSET NAME=\"OZParam\"><PARAMFIELD NAME=\"min\" TYPE=\"12\" VALUE=\"0\"/></OZPARAMETERSET></OZPARAMETERSTORE>"
                + db.Store("<OZQUERY NAME=\"rows\"><![CDATA[SELECT id, name FROM " + table + " WHERE id >= #OZParam.min# ORDER BY id]]>"
                + "<DATAFIELD NAME=\"id\" TYPE=\"4\"/><DATAFIELD NAME=\"name\" TYPE=\"12\"/></OZQUERY>");
        }

        [Fact]
        public void ScheduledDataModuleIsStoredAndReadBack()
        {
            Db db = new Db("POSTGRESQL");
            db.Table(SdmTable, "1:one", "2:two");
            try
            {
                using (Site site = new Site())
                {
                    site.Odi("param.odi", ParamOdi(db, SdmTable));
                    DataServerClient client = site.Client();
                    OZAttributeList parameters = new OZAttributeList();
                    parameters["min"] = "2";
                    Schedule(client, "param.odi", parameters, "stored.sdm");
                    // The module lands under the category folder inside datamodule_path.
                    Assert.True(File.Exists(Path.Combine(site.Root, "sdm", "dac", "stored.sdm")));

                    db.Exec("UPDATE " + SdmTable + " SET name = 'changed'");
                    // The names were changed after scheduling, yet GetSDM still returns "2:two",
                    // so the module is read back from the stored file and not from the database.
                    Assert.Equal("2:two", Rows(client.GetSDM("stored.sdm", "/dac"), "rows"));

                    // A result file name may not leave the storage.
                    Assert.Throws<OZAPIException>(() => Schedule(client, "param.odi", parameters, "../outside.sdm"));
                    // The request is refused, and no file is written at the Site root.
                    Assert.False(File.Exists(Path.Combine(site.Root, "outside.sdm")));
                }
            }
            finally
            {
                db.Exec("DROP TABLE " + SdmTable);
            }
        }

        [Fact]
        public void ScheduledDataModuleKeyedByParametersServesTheDataModuleRequest()
        {
            Db db = new Db("POSTGRESQL");
            db.Table(SdmTable, "1:one", "2:two");
            try
            {
                // The same parameter list is used in both Sites below.
                OZAttributeList two = new OZAttributeList();
                two["min"] = "2";
                using (Site site = new Site())
                {
                    site.Odi("param.odi", ParamOdi(db, SdmTable));
                    // Without the scheduled data option only an explicit result file is stored.
                    OZAPIException error = Assert.Throws<OZAPIException>(() => Schedule(site.Client(), "param.odi", two, string.Empty));
                    Assert.Contains("option", error.Message);
                }
                using (Site site = new Site(useScheduledData: true))
                {
                    site.Odi("param.odi", ParamOdi(db, SdmTable));
                    DataServerClient client = site.Client();
                    // With the option on, an empty file name lets the server key the stored module
                    // by its parameters.
                    Schedule(client, "param.odi", two, string.Empty);
                    db.Exec("UPDATE " + SdmTable + " SET name = 'changed'");

                    oz.util.OZParameter[] same = { new oz.util.OZParameter("min", "2") };
                    // The same min "2" is served from the stored module ("2:two"), even though the
                    // database now says "changed".
                    Assert.Equal("2:two", Rows(client.GetDataModule("param.odi", "/dac", same, false, false, oz.dm.DataModuleType.Normal), "rows"));
                    // Other parameters, or a forced refresh, bind the ODI anew.
                    oz.util.OZParameter[] other = { new oz.util.OZParameter("min", "1") };
                    Assert.Equal("1:changed,2:changed", Rows(client.GetDataModule("param.odi", "/dac", other, false, false, oz.dm.DataModuleType.Normal), "rows"));
                    // Setting the fifth argument to true bypasses the stored module and returns
                    // the current "2:changed".
                    Assert.Equal("2:changed", Rows(client.GetDataModule("param.odi", "/dac", same, false, true, oz.dm.DataModuleType.Normal), "rows"));

                    // Scheduling the same parameters again replaces the stored module.
                    Schedule(client, "param.odi", two, string.Empty);
                    Assert.Single(Directory.GetFiles(Path.Combine(site.Root, "sdm"), "*.sdm", SearchOption.AllDirectories));
                    db.Exec("UPDATE " + SdmTable + " SET name = 'again'");
                    Assert.Equal("2:changed", Rows(client.GetDataModule("param.odi", "/dac", same, false, false, oz.dm.DataModuleType.Normal), "rows"));
                }
            }
            finally
            {
                db.Exec("DROP TABLE " + SdmTable);
            }
        }
    }

    /// <summary>
    /// A user delegate (DAC_DELEGATE) as a customer writes one: it takes the store's connection and
    /// runs the actions in a transaction of its own. DAC_DELEGATE_INIT_PARAM names the table.
    /// </summary>
    public sealed class DacRowDelegate : IRDBDelegate
    {
        /// <summary>
        /// The connection is set by the server. The delegate only adds a transaction on it and
        /// never closes it.
        /// </summary>
        private IDbConnection connection;
        private IDbTransaction transaction;
        private string table;

        /// <summary>
        /// Init uses this connection, so it must be set before Init is called.
        /// </summary>
        public IDbConnection Connection
        {
            set { connection = value; }
        }

        /// <summary>
        /// Every later run executes in the transaction that is begun here, and it ends in Commit or
        /// Rollback.
        /// </summary>
        public void Init(string param)
        {
            table = param;
            transaction = connection.BeginTransaction();
        }

        public void Close()
        {
        }

        private int run(string sql, params object[] values)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    IDbDataParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "p" + i;
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }
                return command.ExecuteNonQuery();
            }
        }

        public string Insert(OZDACItem dac, IDictionary parameters)
        {
            // The stored name is the item's name with ExtraArgument appended, and the reply is
            // "inserted " followed by the id.
            run("INSERT INTO " + table + " (id, name) VALUES (@p0, @p1)", dac.Source[0].FieldData, (string)dac.Source[1].FieldData + dac.ExtraArgument);
            return "inserted " + dac.Source[0].FieldData;
        }

        public string Update(OZDACItem dac, IDictionary parameters)
        {
            // The reply carries the affected-row count, for example "updated 1".
            return "updated " + run("UPDATE " + table + " SET name = @p0 WHERE id = @p1", dac.Source[0].FieldData, dac.Destination[0].FieldData);
        }

        public string Delete(OZDACItem dac, IDictionary parameters)
        {
            // A delete that removes no rows throws, so Delete(9) fails with "no row 9", which
            // reaches the client in the error message.
            if (run("DELETE FROM " + table + " WHERE id = @p0", dac.Destination[0].FieldData) == 0)
            {
                throw new InvalidOperationException("no row " + dac.Destination[0].FieldData);
            }
            return "deleted";
        }

        public string Commit()
        {
            transaction.Commit();
            return "committed";
        }

        public void Rollback()
        {
            transaction.Rollback();
        }
    }

    /// <summary>
    /// A user data store (OZUDSTORE) whose data actions (IDataAction) write to d5_dac on a
    /// connection of its own, committed when the server commits the request.
    /// </summary>
    public sealed class DacUserStore : IDataReaderStore, IDataAction
    {
        /// <summary>
        /// Both fields stay null until the first data action opens them in run.
        /// </summary>
        private NpgsqlConnection connection;
        private NpgsqlTransaction transaction;

        public void Init()
        {
        }

        public void Close()
        {
            // Dispose is called only if an action ever opened a connection.
            if (connection != null)
            {
                connection.Dispose();
            }
        }

        public IDataReader GetDataReader(string command)
        {
            // The set returns no rows; these tests use the store only for data actions.
            return new DataTable().CreateDataReader();
        }

        public void Release(IDataReader reader)
        {
        }

        private string run(string sql, params object[] values)
        {
            // The connection and its transaction are opened on the first action and then reused by
            // the later actions of the request.
            if (connection == null)
            {
                connection = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=oztest;Username=oz;Password=oz");
                connection.Open();
                transaction = connection.BeginTransaction();
            }
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection, transaction))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Parameters p0 and p1 fill @p0 and @p1 in the SQL.
                    command.Parameters.AddWithValue("p" + i, values[i]);
                }
                // The affected-row count is returned as a string, so each single-row action
                // reports "1".
                return command.ExecuteNonQuery().ToString();
            }
        }

        public string InsertRow(string command, OZDACData[] source, string extra, Hashtable parameters)
        {
            // The table name comes from the static DacTests.DacTable, which is the same per-run
            // name that the test created in this process.
            return run("INSERT INTO " + DacTests.DacTable + " (id, name) VALUES (@p0, @p1)", source[0].FieldData, source[1].FieldData);
        }

        public string DeleteRow(string command, OZDACData[] condition, string extra, Hashtable parameters)
        {
            return run("DELETE FROM " + DacTests.DacTable + " WHERE id = @p0", condition[0].FieldData);
        }

        public string UpdateRow(string command, OZDACData[] condition, OZDACData[] source, string extra, Hashtable parameters)
        {
            return run("UPDATE " + DacTests.DacTable + " SET name = @p0 WHERE id = @p1", source[0].FieldData, condition[0].FieldData);
        }

        public string Commit()
        {
            // transaction is set only in run, so Commit and Rollback expect at least one action to
            // have run first.
            transaction.Commit();
            return "committed";
        }

        public void Rollback()
        {
            transaction.Rollback();
        }
    }
}
