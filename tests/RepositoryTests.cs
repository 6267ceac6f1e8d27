/*
 * RepositoryServer writes home/config/repository.properties for one repository kind and then
 * starts a BareServer that runs on that repository; on dispose it stops the server and removes
 * that file and a temporary root folder. For the database kinds, DropTables first brings the
 * PostgreSQL or MariaDB tables back to a known state. RepositoryTests run each kind through
 * RepositoryEx, and through the deprecated Repository, over the socket. The settings file sits at
 * one fixed path, so two RepositoryServer instances alive at once would overwrite each other's
 * settings. TestExternalLogin is named by class in the settings and records every user name it is
 * asked to create.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using oz.framework.api;
using oz.framework.errorcode;
using oz.framework.repository;
using oz.framework.repositoryex;
using oz.framework.repositoryex.info;
using Xunit;

namespace tests
{
    /// <summary>
    /// A bare server whose repository is made for the test: the local folder repository (NONE,
    /// with its own password file and history on), or the RDB repository on the PostgreSQL or
    /// MariaDB test database through the pools oztest_pg / oztest_maria of home/config/db.properties.
    /// The RDB tables (oz_*) are dropped first, so the server creates them with their seed rows
    /// and its first administrator admin/admin.
    /// </summary>
    internal sealed class RepositoryServer : IDisposable
    {
        /// <summary>
        /// Local is the kind value for the folder repository. It is also the REPOSITORY_TYPE
        /// written for it and the value that IsRdb and the configuration test compare against.
        /// </summary>
        internal const string Local = "NONE";
        /// <summary>
        /// Pg and Maria each serve as both the kind and the database alias. The constructor writes
        /// the alias as REPOSITORY_DB_ALIAS and passes it to DropTables. Connect picks PostgreSQL
        /// only for Pg; any other alias gets MariaDB.
        /// </summary>
        internal const string Pg = "oztest_pg";
        internal const string Maria = "oztest_maria";
        /// <summary>
        /// Hybrid keeps its tables in the Pg database and its item files under Root/hybrid. Its
        /// constructor branch therefore resets the Pg tables.
        /// </summary>
        internal const string Hybrid = "HYBRID";
        /// <summary>
        /// User names the repository class in the settings, which here is the local adapter, and it
        /// uses a password file just as Local does.
        /// </summary>
        internal const string User = "USER";
        /// <summary>
        /// Builtin writes only the type line. The server makes the embedded database under
        /// REPOSITORY_FILE_PATH.
        /// </summary>
        internal const string Builtin = "BUILTIN";

        /// <summary>
        /// These are the twelve tables dropped on the first reset of an alias in a run. The
        /// statements use DROP TABLE IF EXISTS, so a table that is not there does not stop the
        /// reset.
        /// </summary>
        private static readonly string[] Tables = { "oz_system", "oz_item", "oz_item_history", "oz_item_history_ex", "oz_category", "oz_user", "oz_group", "oz_perm_item", "oz_perm_category", "oz_perm_user", "oz_perm_group", "oz_user_history" };

        /// <summary>
        /// Kind is the value the constructor branched on. IsRdb reads it, and tests read it to
        /// choose expectations.
        /// </summary>
        internal readonly string Kind;
        /// <summary>
        /// Root is a fresh folder per instance, named from a GUID. It holds files, tmp, user.cif
        /// and hybrid, and Dispose deletes it recursively.
        /// </summary>
        internal readonly string Root;
        /// <summary>
        /// Password is the administrator password that Admin and OldAdmin use. For the file-based
        /// kinds it is BareServer.AdminPassword, written by the constructor into user.cif. For the
        /// database kinds it is "admin", the seed password the server or the reset gives the
        /// administrator.
        /// </summary>
        internal readonly string Password;
        /// <summary>
        /// server is started once in the constructor. Port and every login read it, and Dispose
        /// stops it.
        /// </summary>
        private readonly BareServer server;

        /// <summary>
        /// The constructor builds the settings text from the shared path lines and the lines for
        /// the kind, then appends extra verbatim, for example the external-login keys. It writes
        /// the file before the server is started.
        /// </summary>
        internal RepositoryServer(string kind, string extra = "")
        {
            Kind = kind;
            // The "N" format gives 32 hex digits without hyphens, so the folder name needs no
            // escaping.
            Root = Path.Combine(Path.GetTempPath(), "oz-repository-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            // The paths are written with forward slashes and a trailing slash, for example Root +
            // "/files/". The configuration test expects the same form back for
            // REPOSITORY_DISTRIBUTE_PATH.
            string settings = "REPOSITORY_FILE_PATH=" + Root + "/files/\nREPOSITORY_TEMP_DIRECTORY=" + Root + "/tmp/\n";
            if (kind == Local)
            {
                Password = BareServer.AdminPassword;
                // The password file holds one line, admin=<Hash(password)>. Hash gives 28 Base64
                // characters for SHA-1's 20 bytes.
                File.WriteAllText(Path.Combine(Root, "user.cif"), BareServer.Admin + "=" + Hash(Password) + "\n");
                // The files folder is created here for the local kinds. The database kinds get no
                // such folder from the test.
                Directory.CreateDirectory(Path.Combine(Root, "files"));
                // History is switched on so that the history and check-in tests also find versions
                // in the local repository.
                settings += "REPOSITORY_TYPE=NONE\nREPOSITORY_BACKUP_HISTORY=true\nREPOSITORY_LOCAL_PASSWORD_FILE=" + Root + "/user.cif\n";
            }
            else if (kind == User)
            {
                // A repository class named in the settings: here the local one under its type name.
                Password = BareServer.AdminPassword;
                // This is the same password file as for Local, so the class named below accepts
                // the same administrator login.
                File.WriteAllText(Path.Combine(Root, "user.cif"), BareServer.Admin + "=" + Hash(Password) + "\n");
                Directory.CreateDirectory(Path.Combine(Root, "files"));
                // REPOSITORY_CLASS is the full type name of the adapter, which the server is given
                // by name rather than by type.
                settings += "REPOSITORY_TYPE=USER\nREPOSITORY_CLASS=oz.framework.repositoryex.adapter.local.OZLocalRepositoryAdapter\nREPOSITORY_LOCAL_PASSWORD_FILE=" + Root + "/user.cif\n";
            }
            else if (kind == Builtin)
            {
                // The embedded database under REPOSITORY_FILE_PATH/db_file, made on first start.
                Password = "admin";
                // No password file is written. The administrator is expected to come from the
                // embedded database's own seed, admin/admin.
                settings += "REPOSITORY_TYPE=BUILTIN\n";
            }
            else if (kind == Hybrid)
            {
                Password = "admin";
                // Hybrid's tables live in the Pg database, so that alias is reset here.
                DropTables(Pg);
                // REPOSITORY_HYBRID_FILE_PATH is the folder that OtherRepositoryTypesKeepItems
                // checks for stored files.
                settings += "REPOSITORY_TYPE=HYBRID\nREPOSITORY_DB_ALIAS=" + Pg + "\nREPOSITORY_HYBRID_FILE_PATH=" + Root + "/hybrid/\n";
            }
            else
            {
                Password = "admin";
                // In this branch the kind itself is the database alias: Pg or Maria.
                DropTables(kind);
                settings += "REPOSITORY_TYPE=RDB\nREPOSITORY_DB_ALIAS=" + kind + "\n";
            }
            // extra goes after all generated lines. Whatever it adds reaches the server along with
            // them.
            File.WriteAllText(SettingsFile, settings + extra);
            try
            {
                // If the server fails to start, the catch removes the settings file so the next
                // test does not start from it.
                server = new BareServer();
            }
            catch
            {
                File.Delete(SettingsFile);
                // A bare throw rethrows the original exception with its stack trace.
                throw;
            }
        }

        /// <summary>
        /// SettingsFile is recomputed on every read. Reading it also creates the config folder, so
        /// writing or deleting the file never fails on a missing directory.
        /// </summary>
        internal static string SettingsFile
        {
            get
            {
                string config = Path.Combine(BareServer.Home, "config");
                Directory.CreateDirectory(config);
                return Path.Combine(config, "repository.properties");
            }
        }

        /// <summary>
        /// IsRdb is true for every kind except Local and User, so Hybrid and Builtin count as
        /// database kinds too.
        /// </summary>
        internal bool IsRdb
        {
            get { return Kind != Local && Kind != User; }
        }

        internal int Port
        {
            get { return server.Port; }
        }

        /// <summary>
        /// Admin logs in as the administrator with the password chosen for this kind.
        /// </summary>
        internal RepositoryEx Admin()
        {
            return Login(BareServer.Admin, Password);
        }

        /// <summary>
        /// Login opens a new RepositoryEx to the loopback address. Tests that expect a refused
        /// login put both this call and a first request inside Assert.ThrowsAny. That catches the
        /// refusal whether it comes at connect or at the first request.
        /// </summary>
        internal RepositoryEx Login(string user, string password)
        {
            return new RepositoryEx("127.0.0.1", server.Port, user, password, false);
        }

#pragma warning disable 618
        internal Repository OldAdmin()
        {
            return new Repository("127.0.0.1", server.Port, BareServer.Admin, Password, true, false);
        }
#pragma warning restore 618

        /// <summary>
        /// Hash returns the SHA-1 of the UTF-8 bytes as Base64. Password files and the reset SQL
        /// use this same form. For example, any input gives a 28-character string ending in one
        /// "=".
        /// </summary>
        internal static string Hash(string password)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(password)));
            }
        }

        /// <summary>
        /// Connect returns an unopened connection. Callers open it and dispose it.
        /// </summary>
        internal static IDbConnection Connect(string alias)
        {
            if (alias == Pg)
                return new Npgsql.NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=oztest;Username=oz;Password=oz");
            return new MySqlConnector.MySqlConnection("Server=127.0.0.1;Port=3306;Database=oztest;User ID=oz;Password=oz");
        }

        /// <summary>
        /// created holds the aliases already dropped in this process. It is static, so it is shared
        /// by every test in the run, and HashSet.Add returns false from the second reset of an
        /// alias on.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<string> created = new System.Collections.Generic.HashSet<string>();

        /// <summary>
        /// The first time in a run the tables are dropped, so the server creates them; later only
        /// their rows go back to the seed rows the server wrote (DDL is slow on MariaDB).
        /// </summary>
        private static void DropTables(string alias)
        {
            // DropTables runs either the drops or the row resets on one connection. Each statement
            // is its own command, with no transaction.
            using (IDbConnection connection = Connect(alias))
            {
                connection.Open();
                string[] sql;
                // On the first reset of an alias in the run, all twelve tables are dropped. On
                // later resets, rows are deleted and the remaining rows are set back.
                if (created.Add(alias))
                {
                    sql = Tables.Select(t => "DROP TABLE IF EXISTS " + t).ToArray();
                }
                else
                {
                    // These tables are emptied completely. Then oz_category and oz_group keep only
                    // their id 0 rows, with lft and rgt set to the values given. oz_user keeps ids
                    // -1 and 1048576. The administrator row 1048576 is then given the name admin,
                    // the hash of "admin", login enabled and itself as admin_id, so Password
                    // "admin" works again.
                    sql = new[] { "oz_item", "oz_item_history_ex", "oz_perm_item", "oz_perm_category", "oz_perm_user", "oz_perm_group", "oz_user_history" }.Select(t => "DELETE FROM " + t)
                        .Concat(new[]
                        {
                            "DELETE FROM oz_category WHERE id <> 0", "UPDATE oz_category SET lft = 1, rgt = 2 WHERE id = 0",
                            "DELETE FROM oz_group WHERE id <> 0", "UPDATE oz_group SET lft = 1, rgt = 4 WHERE id = 0",
                            "DELETE FROM oz_user WHERE id <> -1 AND id <> 1048576",
                            "UPDATE oz_user SET name = 'admin', p_id = 0, passwd = '" + Hash("admin") + "', login_enabled = 1, admin_id = 1048576 WHERE id = 1048576",
                        }).ToArray();
                }
                // Statements run in array order. A failing one throws and leaves the statements
                // after it unrun.
                foreach (string statement in sql)
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = statement;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Dispose stops the server first. The finally removes the settings file even if stopping
        /// throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                server.Dispose();
            }
            finally
            {
                File.Delete(SettingsFile);
                try
                {
                    // Deleting Root can raise IOException, for example while a file is still in
                    // use. That exception is swallowed so that cleanup alone never fails a test.
                    Directory.Delete(Root, true);
                }
                catch (IOException)
                {
                }
            }
        }
    }

    /// <summary>
    /// Each test starts its own RepositoryServer, so tests see only the rows and files they make
    /// themselves, on top of the seed state.
    /// </summary>
    public class RepositoryTests
    {
        /// <summary>
        /// AllKinds is the local folder repository plus both databases. Hybrid, User and Builtin
        /// run only in OtherRepositoryTypesKeepItems.
        /// </summary>
        public static readonly TheoryData<string> AllKinds = new TheoryData<string> { RepositoryServer.Local, RepositoryServer.Pg, RepositoryServer.Maria };
        /// <summary>
        /// RdbKinds feeds the tests for groups, permissions and allow lists. The local repository
        /// refuses groups and has fixed permissions, as LocalPermissionsAreFixed shows.
        /// </summary>
        public static readonly TheoryData<string> RdbKinds = new TheoryData<string> { RepositoryServer.Pg, RepositoryServer.Maria };

        /// <summary>
        /// Bytes returns the UTF-8 bytes of text in a MemoryStream positioned at 0, ready to
        /// upload.
        /// </summary>
        private static Stream Bytes(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Text asserts the stream is non-null first, so a missing item fails at this assertion
        /// rather than with a NullReferenceException. Disposing the reader also closes the stream.
        /// </summary>
        private static string Text(Stream stream)
        {
            Assert.NotNull(stream);
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>Categories /sales, /sales/2024 and /hr with three items of real bytes.</summary>
        private static void Fill(RepositoryEx rx)
        {
            // The parents are category paths, and the third parent, "/sales", is made by the first
            // entry of the same call. The returned ids follow input order, not sorted order.
            Assert.Equal(new[] { "/sales", "/hr", "/sales/2024" }, rx.CreateCategories(new[] { "sales", "hr", "2024" }, new[] { "/", "/", "/sales" }, "setup"));
            // The third flag marks staff.ozr as already GZip-compressed.
            // ItemsComeBackWithTheirBytes still reads it back as plain "staff-bytes" when asking
            // for no compression. Each id is the category path + "/" + name.
            string[] ids = rx.CreateItems(new[] { "monthly.ozr", "orders.odi", "staff.ozr" }, new[] { "monthly report", "orders data", "staff list" },
                new[] { "/sales", "/sales/2024", "/hr" }, new[] { false, false, true },
                new Stream[] { Bytes("monthly-bytes"), Bytes("<odi/>"), global::IOUtil.CompressGZip(Bytes("staff-bytes")) }, "first");
            Assert.Equal(new[] { "/sales/monthly.ozr", "/sales/2024/orders.odi", "/hr/staff.ozr" }, ids);
        }

        /// <summary>
        /// copy reads the whole stream into memory and rewinds it to 0, because ZipFile needs a
        /// seekable stream.
        /// </summary>
        private static MemoryStream copy(Stream stream)
        {
            MemoryStream memory = new MemoryStream();
            stream.CopyTo(memory);
            memory.Position = 0;
            return memory;
        }

        private static string[] Ids(ICategoryInfo[] infos)
        {
            // The ids are sorted so that assertions do not depend on the order the server returns.
            // For example, "/hr" comes before "/sales".
            return infos.Select(i => i.ID).OrderBy(i => i).ToArray();
        }

        private static string[] Ids(IItemInfo[] infos)
        {
            return infos.Select(i => i.ID).OrderBy(i => i).ToArray();
        }

        private static string[] Names(IUserInfo[] infos)
        {
            // User names are sorted for the same reason.
            return infos.Select(i => i.Name).OrderBy(i => i).ToArray();
        }

        [Theory]
        [MemberData(nameof(AllKinds))]
        public void LoginChecksThePasswordAndLogsOut(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            {
                // Only database repositories can create users, so the non-administrator login is
                // tried there alone.
                if (server.IsRdb)
                {
                    using (RepositoryEx admin = server.Admin())
                    {
                        Assert.Equal("clerk", admin.CreateUser("clerk", "clerk-pw", "a clerk"));
                    }
                    using (RepositoryEx clerk = server.Login("clerk", "clerk-pw"))
                    {
                        Assert.Empty(clerk.GetItemInfos("/"));
                    }
                    // A wrong password for an existing user is refused with an OZAPIException.
                    Assert.ThrowsAny<OZAPIException>(() => { using (RepositoryEx clerk = server.Login("clerk", "wrong")) clerk.GetItemInfos("/"); });
                }
                // A wrong administrator password is refused on every kind.
                Assert.ThrowsAny<OZAPIException>(() => { using (RepositoryEx admin = server.Login(BareServer.Admin, "wrong")) admin.GetItemInfos("/"); });
                using (RepositoryEx admin = server.Admin())
                {
                    Assert.True(admin.IsAdministrator(BareServer.Admin));
                }
            }
        }

        [Theory]
        [MemberData(nameof(RdbKinds))]
        public void AllowListOfAUserLimitsItsAddresses(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            {
                using (RepositoryEx admin = server.Admin())
                {
                    admin.CreateUser("ann", "ann-pw", "remote worker");
                }
                // The bare server skips the address check on login; a standalone server makes it
                // before each login, with the list kept in oz_user.allow_ip.
                oz.framework.repositoryex.IRepository repository = zWjZ.Repository2.Repository;
                oz.framework.cp.io.ClientType designer = oz.framework.cp.io.ClientType.ReportDesigner;
                // Before any list is set, even an outside address passes.
                repository.CheckRepositoryAllowip("ann", "10.9.9.9", designer);
                // The list format shown here is an address range "a-b" and a trailing "*"
                // wildcard, separated by ";".
                setAllowList(kind, "ann", "10.1.1.1-10.1.1.20;127.0.0.*");
                Assert.ThrowsAny<Exception>(() => repository.CheckRepositoryAllowip("ann", "10.9.9.9", designer));
                repository.CheckRepositoryAllowip("ann", "10.1.1.7", designer);
                repository.CheckRepositoryAllowip("ann", "127.0.0.1", designer);
                // The same outside address passes for a ReportViewer, so the list is checked per
                // client type.
                repository.CheckRepositoryAllowip("ann", "10.9.9.9", oz.framework.cp.io.ClientType.ReportViewer);
            }
        }

        /// <summary>
        /// setAllowList writes allow_ip straight into the database, without the API. The assertion
        /// requires exactly one updated row, so a wrong user name fails the test here.
        /// </summary>
        private static void setAllowList(string kind, string user, string list)
        {
            using (IDbConnection connection = RepositoryServer.Connect(kind))
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "UPDATE oz_user SET allow_ip = '" + list + "' WHERE name = '" + user + "'";
                    Assert.Equal(1, command.ExecuteNonQuery());
                }
            }
        }

        [Theory]
        [MemberData(nameof(AllKinds))]
        public void CategoriesAreBrowsedRenamedMovedAndDeleted(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            using (RepositoryEx rx = server.Admin())
            {
                Fill(rx);
                // Without the recursive flag, only the two top-level categories are listed.
                Assert.Equal(new[] { "/hr", "/sales" }, Ids(rx.GetCategoryInfos("/")));
                // With the flag, the subcategory /sales/2024 is listed as well.
                Assert.Equal(new[] { "/hr", "/sales", "/sales/2024" }, Ids(rx.GetCategoryInfos("/", true)));
                Assert.Equal("2024", rx.GetCategoryInfo("/sales/2024").Name);
                Assert.Equal("/sales/2024", rx.GetCategoryID("/sales/2024/orders.odi"));
                // The count is 1 because only monthly.ozr sits directly in /sales; orders.odi is
                // in /sales/2024.
                Assert.Equal(1, rx.GetItemCount("/sales"));

                // A rename returns the new id: the old parent path with the new name.
                Assert.Equal("/sales/y2024", rx.ModifyCategoryName("/sales/2024", "y2024", "rename"));
                // The move carries the category's items with it, so orders.odi ends up at
                // /hr/y2024/orders.odi.
                Assert.True(rx.TransferCategory("/sales/y2024", "/hr"));
                Assert.Equal(new[] { "/hr/staff.ozr", "/hr/y2024/orders.odi" }, Ids(rx.GetItemInfoListInCategory("/hr", true)));
                Assert.Equal("<odi/>", Text(rx.GetItems(new[] { "/hr/y2024/orders.odi" }, new[] { false }, new[] { false })[0]));

                // Deleting /hr also takes its subcategory and its items, including staff.ozr.
                Assert.Equal(new[] { true }, rx.DeleteCategories(new[] { "/hr" }, new[] { true }, "remove"));
                Assert.Equal(new[] { "/sales" }, Ids(rx.GetCategoryInfos("/", true)));
                Assert.False(rx.HasItem("/hr/staff.ozr"));
            }
        }

        [Theory]
        [MemberData(nameof(AllKinds))]
        public void ItemsComeBackWithTheirBytes(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            using (RepositoryEx rx = server.Admin())
            {
                Fill(rx);
                IItemInfo info = rx.GetItemInfo("/sales/monthly.ozr");
                Assert.Equal("monthly.ozr", info.Name);
                Assert.Equal("/sales", info.CategoryID);
                Assert.Equal("monthly report", info.Description);
                Assert.Equal(new[] { "/sales/monthly.ozr" }, Ids(rx.GetItemInfos("/sales")));
                Assert.True(rx.HasItem("/hr/staff.ozr"));

                Stream[] items = rx.GetItems(new[] { "/sales/monthly.ozr", "/hr/staff.ozr" }, new[] { false, false }, new[] { false, false });
                Assert.Equal("monthly-bytes", Text(items[0]));
                Assert.Equal("staff-bytes", Text(items[1]));
                // With the compression flag true, the item comes back GZip-compressed.
                // Decompressing it gives the stored bytes.
                Assert.Equal("monthly-bytes", Text(global::IOUtil.DecompressGZip(rx.GetItems(new[] { "/sales/monthly.ozr" }, new[] { true }, new[] { false })[0])));

                // A missing item comes back empty with the server's error for its index.
                Stream[] missing = rx.GetItems(new[] { "/sales/none.ozr", "/sales/monthly.ozr" }, new[] { false, false }, new[] { false, false });
                // An item that does not exist gives null at its own index, and the rest of the
                // batch is still returned.
                Assert.Null(missing[0]);
                // GetLastErrorCode is read by the same index as the failed item.
                Assert.Equal(OZErrorCode.MNGR_REPOSITORY_GENERAL, rx.GetLastErrorCode(0));
                Assert.Equal("monthly-bytes", Text(missing[1]));
                Assert.False(rx.HasItem("/sales/none.ozr"));
                Assert.ThrowsAny<OZAPIException>(() => rx.GetItemInfo("/sales/none.ozr"));

                // An item is created only in an existing category and only once.
                Assert.Null(rx.CreateItems(new[] { "x.ozr" }, null, new[] { "/nowhere" }, new[] { false }, new Stream[] { Bytes("x") }, "c")[0]);
                // An existing name in the same category also gives null, and an error code is set
                // for index 0.
                Assert.Null(rx.CreateItems(new[] { "monthly.ozr" }, null, new[] { "/sales" }, new[] { false }, new Stream[] { Bytes("x") }, "c")[0]);
                Assert.NotEqual(OZErrorCode.UNDEFINED, rx.GetLastErrorCode(0));
            }
        }

        [Theory]
        [MemberData(nameof(AllKinds))]
        public void ItemsAreRenamedDescribedMovedDeleted(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            using (RepositoryEx rx = server.Admin())
            {
                Fill(rx);
                // Renaming an item returns its new id, and the old id no longer exists.
                Assert.Equal("/sales/month.ozr", rx.ModifyItemName("/sales/monthly.ozr", "month.ozr", "rename"));
                Assert.True(rx.ModifyItemDescription("/sales/month.ozr", "by month"));
                Assert.Equal("by month", rx.GetItemInfo("/sales/month.ozr").Description);
                Assert.False(rx.HasItem("/sales/monthly.ozr"));

                // Moving the item keeps its bytes. Only its id changes, to /hr/month.ozr.
                Assert.True(rx.TransferItems(new[] { "/sales/month.ozr" }, "/hr"));
                Assert.Equal("monthly-bytes", Text(rx.GetItems(new[] { "/hr/month.ozr" }, new[] { false }, new[] { false })[0]));
                Assert.Equal(new[] { "/hr/month.ozr", "/hr/staff.ozr" }, Ids(rx.GetItemInfos("/hr")));

                // DeleteItems answers with one bool per id.
                Assert.Equal(new[] { true }, rx.DeleteItems(new[] { "/hr/month.ozr" }, new[] { true }, "delete"));
                Assert.False(rx.HasItem("/hr/month.ozr"));
                // Neither back end keeps deleted items: undelete is refused as not available.
                Assert.ThrowsAny<OZAPIException>(() => rx.UndeleteItems(new[] { "/hr/month.ozr" }, "undo"));
                Assert.Equal(new[] { "/hr/staff.ozr" }, Ids(rx.GetItemInfos("/hr")));
            }
        }

        [Theory]
        [MemberData(nameof(AllKinds))]
        public void CheckOutCheckInAndUndo(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            using (RepositoryEx rx = server.Admin())
            {
                Fill(rx);
                string id = "/sales/monthly.ozr";
                // new long[1] gives one slot per item. CheckOut returns the item's current bytes.
                Assert.Equal("monthly-bytes", Text(rx.CheckOut(new[] { id }, new[] { "c:/work" }, new long[1], new[] { false }, new[] { "editing" })[0]));
                Assert.Equal(new[] { true }, rx.IsCheckOutUser(new[] { id }));
                // Checking in stores the new bytes and releases the check-out, as the next
                // assertion shows.
                Assert.Equal(new[] { true }, rx.CheckIn(new[] { id }, new[] { false }, new Stream[] { Bytes("monthly-v2") }, "second", new[] { false }));
                Assert.Equal(new[] { false }, rx.IsCheckOutUser(new[] { id }));
                Assert.Equal("monthly-v2", Text(rx.GetItems(new[] { id }, new[] { false }, new[] { false })[0]));

                rx.CheckOut(new[] { id }, new[] { "c:/work" }, new long[1], new[] { false }, new[] { "again" });
                // Undoing the check-out returns the stored bytes and leaves the item unchanged.
                Assert.Equal("monthly-v2", Text(rx.UndoCheckOut(new[] { id }, new[] { true }, new[] { false })[0]));
                Assert.Equal(new[] { false }, rx.IsCheckOutUser(new[] { id }));
                Assert.Equal("monthly-v2", Text(rx.GetItems(new[] { id }, new[] { false }, new[] { false })[0]));
            }
        }

        [Theory]
        [MemberData(nameof(AllKinds))]
        public void HistoryIsListedFetchedRolledBackAndRemoved(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            using (RepositoryEx rx = server.Admin())
            {
                Fill(rx);
                string id = "/sales/monthly.ozr";
                rx.CheckOut(new[] { id }, new[] { "c:/work" }, new long[1], new[] { false }, new[] { "edit" });
                rx.CheckIn(new[] { id }, new[] { false }, new Stream[] { Bytes("monthly-v2") }, "second", new[] { false });

                IHistoryInfo[] history = rx.GetHistoryInfos(id);
                Assert.Contains(history, h => h.CheckInComment == "first");
                // Single requires exactly one version with comment "first"; zero or two would
                // throw.
                int first = history.Single(h => h.CheckInComment == "first").Version;
                Assert.Equal("monthly-bytes", Text(rx.GetItem(id, first, false)));

                // Rolling back makes the old bytes current again.
                Assert.True(rx.RollBack(id, first, "back"));
                Assert.Equal("monthly-bytes", Text(rx.GetItems(new[] { id }, new[] { false }, new[] { false })[0]));

                Assert.True(rx.RemoveHistory(id, first));
                Assert.DoesNotContain(rx.GetHistoryInfos(id), h => h.Version == first);
                // Once its history entry is removed, that version cannot be fetched.
                Assert.ThrowsAny<OZAPIException>(() => rx.GetItem(id, first, false));
            }
        }

        [Theory]
        [MemberData(nameof(AllKinds))]
        public void ItemTimesAreKeptAndHistoryIsFoundByTime(string kind)
        {
            // Times are milliseconds since 1970 (local), whole seconds here as the DB keeps them.
            long created = oz.util.OZSystem.CalculateTimeInMillis(new DateTime(2024, 3, 1, 9, 30, 0));
            long changed = oz.util.OZSystem.CalculateTimeInMillis(new DateTime(2024, 6, 1, 17, 0, 0));
            using (RepositoryServer server = new RepositoryServer(kind))
            using (RepositoryEx rx = server.Admin())
            {
                rx.CreateCategories(new[] { "timed" }, new[] { "/" }, "setup");
                // The last array gives each item's time. UpdateTime then equals created exactly,
                // to the millisecond.
                string id = rx.CreateItem(new[] { "plan.ozr" }, new[] { "plan" }, new[] { "/timed" }, new[] { false }, new Stream[] { Bytes("march") }, "first", new[] { created })[0];
                Assert.Equal(created, rx.GetItemInfo(id).UpdateTime);

                rx.CheckOut(new[] { id }, new[] { "c:/work" }, new long[1], new[] { false }, new[] { "edit" });
                Assert.Equal(new[] { true }, rx.CheckIn(new[] { id }, new[] { false }, new Stream[] { Bytes("june") }, "second", new[] { false }, new[] { changed }));
                Assert.Equal(changed, rx.GetItemInfo(id).UpdateTime);

                // One second before the check-in time, the history lookup finds the version
                // created in March.
                Assert.Equal("march", Text(rx.GetHistoryItemByDatetime(id, changed - 1000, false, false)));
                // One second after the check-in time, it finds the June version.
                Assert.Equal("june", Text(rx.GetHistoryItemByDatetime(id, changed + 1000, false, false)));

                // ModifyItemDatetime sets UpdateTime back to the given value.
                Assert.True(rx.ModifyItemDatetime(id, created));
                Assert.Equal(created, rx.GetItemInfo(id).UpdateTime);
            }
        }

        [Theory]
        [MemberData(nameof(AllKinds))]
        public void UsersAreAdministered(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            using (RepositoryEx rx = server.Admin())
            {
                Assert.Equal("ann", rx.CreateUser("ann", "ann-pw", "first user"));
                Assert.Equal("bob", rx.CreateUser("bob", "bob-pw", "second user"));
                Assert.Contains("ann", Names(rx.GetUserInfos()));
                Assert.True(rx.CheckPassword("ann", "ann-pw"));
                Assert.False(rx.CheckPassword("ann", "wrong"));

                // Renaming a user returns the new name.
                Assert.Equal("anna", rx.ModifyUserName("ann", "anna"));
                // The call takes the old password and then the new one.
                Assert.True(rx.ModifyUserPassword("anna", "ann-pw", "anna-pw"));
                Assert.True(rx.CheckPassword("anna", "anna-pw"));
                using (RepositoryEx anna = server.Login("anna", "anna-pw"))
                {
                    Assert.NotNull(anna.GetCategoryInfos("/"));
                }

                // Descriptions, login switches and administrator rights are tested only on the
                // database kinds.
                if (server.IsRdb)
                {
                    Assert.True(rx.ModifyUserDescription("bob", "the second"));
                    Assert.Equal("the second", rx.GetUserInfo("bob").Description);
                    rx.DisableLogin("bob");
                    Assert.False(rx.IsLoginEnabled("bob"));
                    // A user with login disabled is refused, even with the right password.
                    Assert.ThrowsAny<OZAPIException>(() => { using (RepositoryEx bob = server.Login("bob", "bob-pw")) bob.GetCategoryInfos("/"); });
                    rx.EnableLogin("bob");
                    Assert.True(rx.IsLoginEnabled("bob"));

                    Assert.False(rx.IsAdministrator("bob"));
                    Assert.True(rx.AddAdministrator("bob"));
                    Assert.True(rx.IsAdministrator("bob"));
                    Assert.True(rx.RemoveAdministrator("bob"));
                    Assert.False(rx.IsAdministrator("bob"));
                }
                else
                {
                    // The local password file lists administrators only.
                    Assert.True(rx.IsAdministrator("bob"));
                }

                // After deletion the name is no longer among the users.
                Assert.True(rx.DeleteUser("bob"));
                Assert.DoesNotContain("bob", Names(rx.GetUserInfos()));
                // In a database, a deleted user can no longer log in. In the local repository, the
                // user's name simply stops counting as an administrator.
                if (server.IsRdb)
                    Assert.ThrowsAny<OZAPIException>(() => { using (RepositoryEx bob = server.Login("bob", "bob-pw")) bob.IsAdministrator("bob"); });
                else
                    Assert.False(rx.IsAdministrator("bob"));
            }
        }

        [Theory]
        [MemberData(nameof(RdbKinds))]
        public void GroupsAreAdministered(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            using (RepositoryEx rx = server.Admin())
            {
                // CreateGroup returns the new group's path under its parent.
                Assert.Equal("/staff", rx.CreateGroup("staff", "/", "all staff"));
                Assert.Equal("/staff/sales", rx.CreateGroup("sales", "/staff", "sales team"));
                // With four arguments, the third is the group path and the fourth is the
                // description.
                Assert.Equal("ann", rx.CreateUser("ann", "ann-pw", "/staff/sales", "seller"));
                rx.CreateUser("bob", "bob-pw", "bob");

                Assert.Equal("/staff/sales", rx.GetGroupID("ann"));
                Assert.True(rx.TransferUser("bob", "/staff"));
                // Without the recursive flag, only direct members are listed, so ann in
                // /staff/sales is left out.
                Assert.Equal(new[] { "bob" }, Names(rx.GetUserInfos("/staff")));
                // With the flag, ann in the subgroup is listed as well.
                Assert.Equal(new[] { "ann", "bob" }, Names(rx.GetUserInfoListInGroup("/staff", true)));
                Assert.Equal(new[] { "/staff/sales" }, rx.GetSubGroupInfos("/staff").Select(g => g.ID).ToArray());
                Assert.Equal("/staff", rx.GetParentGroupInfo("/staff/sales").ID);

                // Renaming the group changes the group id of its members, as the check on ann
                // shows.
                Assert.Equal("/staff/team", rx.ModifyGroupName("/staff/sales", "team"));
                Assert.True(rx.ModifyGroupDescription("/staff/team", "the team"));
                Assert.Equal("the team", rx.GetGroupInfo("/staff/team").Description);
                Assert.Equal("/staff/team", rx.GetGroupID("ann"));

                Assert.True(rx.AddGroupAdministrator("bob", "/staff/team"));
                Assert.True(rx.IsGroupAdministrator("bob", "/staff/team"));
                Assert.Equal(new[] { "bob" }, Names(rx.GetGroupAdministrators("/staff/team")));
                Assert.True(rx.RemoveGroupAdministrator("bob", "/staff/team"));
                Assert.False(rx.IsGroupAdministrator("bob", "/staff/team"));

                Assert.Equal("/team", rx.CreateGroup("team", "/", "top"));
                // The moved group keeps its name under the new parent: /team/team.
                Assert.True(rx.TransferGroup("/staff/team", "/team"));
                Assert.Equal("/team/team", rx.GetGroupID("ann"));

                // A group with users is kept.
                Assert.ThrowsAny<OZAPIException>(() => rx.DeleteGroup("/staff"));
                // Once bob has moved to the root, /staff holds no users, because ann is now in
                // /team/team.
                Assert.True(rx.TransferUser("bob", "/"));
                Assert.True(rx.DeleteGroup("/staff"));
                Assert.Equal(new[] { "/team" }, rx.GetSubGroupInfos("/").Select(g => g.ID).ToArray());
            }
        }

        [Theory]
        [MemberData(nameof(RdbKinds))]
        public void PermissionsOfUsersAndGroupsDecideAccess(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            {
                using (RepositoryEx rx = server.Admin())
                {
                    Fill(rx);
                    rx.CreateGroup("readers", "/", "readers");
                    rx.CreateUser("ann", "ann-pw", "/readers", "reader");
                    rx.CreateUser("bob", "bob-pw", "writer");

                    Assert.True(rx.ModifyUserAuthorityToItem("bob", "/sales/monthly.ozr", Authority.ReadWrite));
                    Assert.True(rx.ModifyGroupAuthorityToCategory("/readers", "/hr", Authority.Read));
                    Assert.True(rx.ModifyUserAuthorityToCategory("ann", "/sales", Authority.View));
                    Assert.True(rx.ModifyGroupAuthorityToItem("/readers", "/sales/2024/orders.odi", Authority.Read));

                    Assert.Equal(Authority.ReadWrite, rx.GetUserAuthorityToItem("bob", "/sales/monthly.ozr"));
                    Assert.Equal(Authority.Read, rx.GetGroupAuthorityToCategory("/readers", "/hr"));
                    Assert.Equal(Authority.View, rx.GetUserAuthorityToCategory("ann", "/sales"));
                    Assert.Equal(Authority.Read, rx.GetGroupAuthorityToItem("/readers", "/sales/2024/orders.odi"));

                    // Asking for Read lists bob, whose authority is ReadWrite.
                    Assert.Equal(new[] { "bob" }, Names(rx.GetUserInfosOfItem("/sales/monthly.ozr", Authority.Read)));
                    Assert.Equal(new[] { "/readers" }, rx.GetGroupInfosOfCategory("/hr", Authority.Read).Select(g => g.ID).ToArray());
                    Assert.Equal(new[] { "/sales/monthly.ozr" }, Ids(rx.GetItemInfosOfUser("bob", "/sales", Authority.Read)));
                    // The group's Read on one item in /sales/2024 does not make /sales appear.
                    // Only /hr, where the group holds Read on the category, is listed.
                    Assert.Equal(new[] { "/hr" }, Ids(rx.GetCategoryInfosOfGroup("/readers", "/", Authority.Read)));
                }

                // The bare server does not enforce permissions (ZOZPermissionCheckor lets every
                // call pass), but a check-out still belongs to its user.
                using (RepositoryEx bob = server.Login("bob", "bob-pw"))
                {
                    // bob takes the item out, so the check-out belongs to him.
                    Assert.Equal("monthly-bytes", Text(bob.CheckOut(new[] { "/sales/monthly.ozr" }, new[] { "c:/bob" }, new long[1], new[] { false }, new[] { "bob edits" })[0]));
                    using (RepositoryEx admin = server.Admin())
                    {
                        // For the administrator, IsCheckOutUser is false, because the check-out is
                        // bob's.
                        Assert.Equal(new[] { false }, admin.IsCheckOutUser(new[] { "/sales/monthly.ozr" }));
                        // The administrator's check-in is refused with false for that item, not
                        // with an exception.
                        Assert.Equal(new[] { false }, admin.CheckIn(new[] { "/sales/monthly.ozr" }, new[] { false }, new Stream[] { Bytes("admin's") }, "x", new[] { false }));
                    }
                    // bob's own check-in succeeds, and his bytes become current.
                    Assert.Equal(new[] { true }, bob.CheckIn(new[] { "/sales/monthly.ozr" }, new[] { false }, new Stream[] { Bytes("bob's") }, "bob", new[] { false }));
                    Assert.Equal("bob's", Text(bob.GetItems(new[] { "/sales/monthly.ozr" }, new[] { false }, new[] { false })[0]));
                }
            }
        }

        [Fact]
        public void LocalPermissionsAreFixed()
        {
            using (RepositoryServer server = new RepositoryServer(RepositoryServer.Local))
            using (RepositoryEx rx = server.Admin())
            {
                Fill(rx);
                Assert.Equal(Authority.ReadWrite, rx.GetUserAuthorityToItem(BareServer.Admin, "/sales/monthly.ozr"));
                // The local repository gives View on a category even to a user name that was never
                // created.
                Assert.Equal(Authority.View, rx.GetUserAuthorityToCategory("visitor", "/sales"));
                Assert.Equal(Authority.View, rx.GetGroupAuthorityToCategory("/", "/sales"));
                // The local repository refuses changes to its fixed permissions with an
                // OZAPIException.
                Assert.ThrowsAny<OZAPIException>(() => rx.ModifyUserAuthorityToItem("visitor", "/sales/monthly.ozr", Authority.Read));
                Assert.ThrowsAny<OZAPIException>(() => rx.CreateGroup("staff", "/", "no groups here"));
            }
        }

        [Theory]
        [MemberData(nameof(AllKinds))]
        public void SearchFindsItemsByName(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            using (RepositoryEx rx = server.Admin())
            {
                Fill(rx);
                // The search matches "orders" in item names through all subcategories below the
                // root. Results may hold more than items, so only the item entries are kept.
                ISearchResult[] found = rx.SearchItem("/", null, null, null, SearchOptions.IncludeSubCategory | SearchOptions.CheckItemName, "*", "orders");
                Assert.Equal(new[] { "/sales/2024/orders.odi" }, found.Where(r => r.IsItemInfo).Select(r => r.ItemInfo.ID).ToArray());
                // The /hr subtree holds no item with that name, so the result is empty.
                Assert.Empty(rx.SearchItem("/hr", null, null, null, SearchOptions.IncludeSubCategory | SearchOptions.CheckItemName, "*", "orders"));
            }
        }

        [Theory]
        [MemberData(nameof(AllKinds))]
        public void CategoriesAreDistributedAndUploaded(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            using (RepositoryEx rx = server.Admin())
            {
                Fill(rx);
                MemoryStream archive = new MemoryStream();
                // The recursive flag brings in /sales/2024 as well, so the archive holds
                // monthly.ozr and orders.odi.
                rx.Distribute("/sales", true).CopyTo(archive);

                archive.Position = 0;
                // The zip is read from a separate copy, so archive stays open for the upload
                // below.
                using (ZipFile zip = new ZipFile(new MemoryStream(archive.ToArray())))
                {
                    string[] names = zip.Cast<ZipEntry>().Where(e => e.IsFile).Select(e => e.Name).OrderBy(n => n).ToArray();
                    Assert.Equal(2, names.Length);
                    Assert.Contains(names, n => n.EndsWith("monthly.ozr"));
                    Assert.Contains(names, n => n.EndsWith("orders.odi"));
                }

                // DistributeRepository packs the listed item ids, and copy makes the result
                // seekable for ZipFile.
                using (ZipFile zip = new ZipFile(copy(rx.DistributeRepository(new[] { "/hr/staff.ozr" }))))
                {
                    ZipEntry entry = zip.Cast<ZipEntry>().Single(e => e.IsFile);
                    Assert.EndsWith("staff.ozr", entry.Name);
                    // staff.ozr was uploaded compressed but comes out of the archive as its plain
                    // bytes.
                    Assert.Equal("staff-bytes", Text(zip.GetInputStream(entry)));
                }

                rx.CreateCategories(new[] { "copy" }, new[] { "/" }, "target");
                archive.Position = 0;
                // The archive made from /sales is uploaded into the new category /copy.
                Assert.True(rx.Upload("/copy", archive));
                // The item is looked up by name through all of /copy's subcategories. The
                // assertion only needs it to be found once.
                Assert.Equal("monthly-bytes", Text(rx.GetItems(rx.GetItemInfoListInCategory("/copy", true).Where(i => i.Name == "monthly.ozr").Select(i => i.ID).ToArray(), new[] { false }, new[] { false })[0]));
            }
        }

        [Theory]
        [MemberData(nameof(AllKinds))]
        public void ConfigurationIsReadWrittenAndReloaded(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            using (RepositoryEx rx = server.Admin())
            {
                NameValueCollection conf = rx.GetConfiguration();
                // Both database kinds report the type RDB.
                Assert.Equal(kind == RepositoryServer.Local ? "NONE" : "RDB", conf["REPOSITORY_TYPE"]);
                Fill(rx);

                conf["REPOSITORY_DISTRIBUTE_PATH"] = server.Root + "/out/";
                // SetConfiguration writes the settings file, as the next assertion reads from
                // disk.
                rx.SetConfiguration(conf);
                Assert.Contains("REPOSITORY_DISTRIBUTE_PATH=" + server.Root + "/out/", File.ReadAllText(RepositoryServer.SettingsFile));
                rx.Reload();
                // After Reload, the server reports the value it read back from the file.
                Assert.Equal(server.Root + "/out/", rx.GetConfiguration()["REPOSITORY_DISTRIBUTE_PATH"]);
                // Items stored before the reload are still there after it.
                Assert.Equal("monthly-bytes", Text(rx.GetItems(new[] { "/sales/monthly.ozr" }, new[] { false }, new[] { false })[0]));
            }
        }

        [Theory]
        [InlineData(RepositoryServer.Hybrid)]
        [InlineData(RepositoryServer.User)]
        [InlineData(RepositoryServer.Builtin)]
        public void OtherRepositoryTypesKeepItems(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            using (RepositoryEx rx = server.Admin())
            {
                Fill(rx);
                Assert.Equal(new[] { "/hr", "/sales", "/sales/2024" }, Ids(rx.GetCategoryInfos("/", true)));
                Stream[] items = rx.GetItems(new[] { "/sales/monthly.ozr", "/hr/staff.ozr" }, new[] { false, false }, new[] { false, false });
                Assert.Equal("monthly-bytes", Text(items[0]));
                Assert.Equal("staff-bytes", Text(items[1]));
                if (kind == RepositoryServer.Hybrid)
                    Assert.NotEmpty(Directory.GetFiles(Path.Combine(server.Root, "hybrid"), "*", SearchOption.AllDirectories));
                rx.CheckOut(new[] { "/hr/staff.ozr" }, new[] { "c:/work" }, new long[1], new[] { false }, new[] { "edit" });
                Assert.Equal(new[] { true }, rx.CheckIn(new[] { "/hr/staff.ozr" }, new[] { false }, new Stream[] { Bytes("staff-v2") }, "second", new[] { false }));
                Assert.Equal("staff-v2", Text(rx.GetItems(new[] { "/hr/staff.ozr" }, new[] { false }, new[] { false })[0]));
                Assert.Equal(new[] { true }, rx.DeleteItems(new[] { "/hr/staff.ozr" }, new[] { true }, "delete"));
                Assert.False(rx.HasItem("/hr/staff.ozr"));
                // A wrong administrator password is refused by these repository types as well.
                Assert.ThrowsAny<OZAPIException>(() => { using (RepositoryEx wrong = server.Login(BareServer.Admin, "wrong")) wrong.GetCategoryInfos("/"); });
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ScriptObjectReachesTheRepository(bool remote)
        {
            using (RepositoryServer server = new RepositoryServer(RepositoryServer.Pg))
            {
                using (RepositoryEx rx = server.Admin())
                {
                    Fill(rx);
                    // ann is created before the script logs in, so the script can grant her
                    // authority.
                    rx.CreateUser("ann", "ann-pw", "reader");
                }
                // The script builtin "OZRepository": over the socket, or inside the server process.
                // A script that leaves the optional USL flag out hands in Missing.
                oz.script.js.builtin.repository.OZRepositoryAPI script = new oz.script.js.builtin.repository.OZRepositoryAPI();
                // With remote set, the script logs in over the socket and passes Missing for the
                // optional flag. Otherwise it logs in inside the server process.
                Assert.True(remote ? script.LoginToServer("127.0.0.1", server.Port, BareServer.Admin, server.Password, System.Reflection.Missing.Value) : script.Login(BareServer.Admin, server.Password));
                try
                {
                    Assert.True(script.IsFileExist("/sales/monthly.ozr"));
                    Assert.False(script.IsFileExist("/sales/none.ozr"));
                    Assert.True(script.AddCategory("/hr", "archive", "new"));
                    Assert.True(script.RenameItem("/hr/staff.ozr", "people.ozr", "rename"));
                    Assert.True(script.IsFileExist("/hr/people.ozr"));

                    // The script names an authority by its text, here "Read", and returns it the
                    // same way.
                    Assert.True(script.UpdateCategoryUserAuth("ann", "/sales", "Read"));
                    Assert.Equal("Read", script.GetUserAuthToCategory("/sales", "ann"));
                    Assert.True(script.UpdateItemUserAuth("ann", "/hr/people.ozr", "ReadWrite"));
                    Assert.Equal("ReadWrite", script.GetUserAuthToItem("/hr/people.ozr", "ann"));
                    Assert.True(script.CheckUserPassword("ann", "ann-pw"));
                    Assert.True(script.DeleteItem("/hr/people.ozr", "delete"));
                    Assert.False(script.IsFileExist("/hr/people.ozr"));
                }
                finally
                {
                    // The finally logs the script out and releases it, even when an assertion has
                    // failed.
                    script.Logout();
                    script.Release();
                }
            }
        }

        [Fact]
        public void ExternalLoginClassChecksPasswords()
        {
            // The two extra lines turn the external login on and name TestExternalLogin by its
            // full type name.
            using (RepositoryServer server = new RepositoryServer(RepositoryServer.Pg, "OZ_EXTERNAL_LOGIN.Active=true\nOZ_EXTERNAL_LOGIN.Class=" + typeof(TestExternalLogin).FullName + "\n"))
            {
                using (RepositoryEx rx = server.Admin())
                {
                    // The plug-in creates the user in its own store, then the repository does.
                    Assert.Equal("carol", rx.CreateUser("carol", "ignored", "/", "outside user"));
                }
                // carol logs in with the password from the plug-in's rule, "outside-" + name, not
                // with the one given at creation.
                using (RepositoryEx carol = server.Login("carol", "outside-carol"))
                {
                    Assert.NotNull(carol.GetCategoryInfos("/"));
                }
                // The password given at creation is never used for the login.
                Assert.ThrowsAny<OZAPIException>(() => { using (RepositoryEx carol = server.Login("carol", "carol")) carol.GetCategoryInfos("/"); });
                using (RepositoryEx rx = server.Admin())
                {
                    // The plug-in returns null for mallory, so the creation is refused.
                    Assert.ThrowsAny<OZAPIException>(() => rx.CreateUser("mallory", "x", "/", "refused outside"));
                    // A name that is already taken is refused as well.
                    Assert.ThrowsAny<OZAPIException>(() => rx.CreateUser("carol", "x", "/", "taken"));
                }
                // The plug-in is asked only once the repository's own checks have passed, so not
                // for the name that is taken.
                Assert.Equal(new[] { "carol", "mallory" }, TestExternalLogin.Created.ToArray());
            }
        }

#pragma warning disable 618
        [Theory]
        [MemberData(nameof(AllKinds))]
        public void OldApiWorksWithNumberIds(string kind)
        {
            using (RepositoryServer server = new RepositoryServer(kind))
            {
                Repository r = server.OldAdmin();
                // In the old API, ids are numbers and 0 is the root category.
                int category = r.CreateCategory("old", 0);
                Assert.Equal(category, r.GetCategoryID("/old"));
                Assert.Contains(r.GetCategoryInfos(0), c => c.Name == "old");
                // The item is made with a type and a numeric category, and its number is returned.
                int item = r.CreateItem("report.ozr", OZItemType.OZR, "old api", category, Bytes("old-bytes"));
                Assert.Equal(new[] { "report.ozr" }, r.GetItemInfos(category).Select(i => i.Name).ToArray());
                Assert.Equal("old-bytes", Text(r.GetItem(item, category)));
                // GetItemDirectly finds the item by its name without the extension, its type and
                // the category path.
                Assert.Equal("old-bytes", Text(r.GetItemDirectly("report", OZItemType.OZR, "/old")));
                Assert.ThrowsAny<OZAPIException>(() => r.GetItemDirectly("none", OZItemType.OZR, "/old"));

                // UpdateItem replaces the bytes and adds a version.
                r.UpdateItem(item, Bytes("new-bytes"));
                Assert.Equal("new-bytes", Text(r.GetItem(item, category)));
                // The old API addresses users by number, so the administrator's number is looked
                // up first.
                int admin = r.GetUserID(BareServer.Admin);
                r.CheckOut(item, admin, "c:/old");
                Assert.True(r.IsCheckOutUser(item, admin));
                // The answer tells whether the item stays checked out.
                Assert.False(r.CheckIn(false, item, admin, Bytes("checked-in")));
                Assert.False(r.IsCheckOutUser(item, admin));
                Assert.Equal("checked-in", Text(r.GetItem(item, category)));
                OZRepositoryHistory[] history = r.GetHistoryInfos(item);
                // At least two versions exist: the first one and the checked-in one.
                Assert.True(history.Length >= 2);
                // The lowest version number is the first upload, which still holds "old-bytes".
                Assert.Equal("old-bytes", Text(r.GetItemByVersion(item, history.Min(h => h.ItemVersion))));

                // The name is given without its extension. The item is then found as "renamed" of
                // type OZR.
                r.UpdateItemName(item, "renamed");
                Assert.Equal("checked-in", Text(r.GetItemDirectly("renamed", OZItemType.OZR, "/old")));

                if (server.IsRdb)
                {
                    // The group is created under the root group 0, and the user is put into it.
                    int group = r.CreateGroup("oldgroup", 0);
                    int user = r.CreateUser("olduser", "pw", group, "old user");
                    Assert.Equal("olduser", r.GetUserName(user));
                    Assert.True(r.CheckPassword(user, "pw"));
                    r.UpdatePassword(user, "pw2");
                    Assert.True(r.CheckPassword(user, "pw2"));
                    Assert.Equal(new[] { "olduser" }, r.GetUserInfos(group).Select(u => u.Name).ToArray());
                    r.DeleteUser(user);
                    r.DeleteGroup(group);
                }

                // The item is deleted before its category.
                r.DeleteItem(item);
                Assert.Empty(r.GetItemInfos(category));
                r.DeleteCategory(category);
                Assert.DoesNotContain(r.GetCategoryInfos(0), c => c.Name == "old");
            }
        }
#pragma warning restore 618
    }

    /// <summary>
    /// An external login plug-in (OZ_EXTERNAL_LOGIN.Class): the outside password of a user is
    /// "outside-" + name (the administrator keeps admin/admin); it creates anyone but mallory, and
    /// keeps the names it was asked to create.
    /// </summary>
    public class TestExternalLogin : oz.external.login.OZRepositoryExternalLogin
    {
        /// <summary>
        /// Created is static and never cleared, so everything added in a run stays in it.
        /// ExternalLoginClassChecksPasswords asserts its exact contents.
        /// </summary>
        internal static readonly System.Collections.Generic.List<string> Created = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Login returns the id to accept and null to refuse. For example, ("carol",
        /// "outside-carol") gives "carol", ("carol", "carol") gives null, and ("admin", "admin")
        /// gives "admin", so the administrator still logs in while the plug-in is active.
        /// </summary>
        public string Login(oz.framework.log.OZLog log, string id, string pwd)
        {
            return pwd == "outside-" + id || (id == BareServer.Admin && pwd == "admin") ? id : null;
        }

        /// <summary>
        /// CreateUser records each name before deciding, so mallory is in Created even though she
        /// is refused with null.
        /// </summary>
        public string CreateUser(oz.framework.log.OZLog log, string id, string pwd)
        {
            Created.Add(id);
            return id == "mallory" ? null : id;
        }
    }
}
