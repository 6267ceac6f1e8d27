/*
 * Seeds a BUILTIN repository through a running server, copies it into a PostgreSQL schema of its
 * own with BuiltinToRDBConvert, then restarts the server as RDB on a pool aimed at that schema and
 * reads the item back. Execute runs raw SQL for the schema setup, and Start writes the settings
 * file before each server is built. The settings file, db.properties and the schema are shared
 * state: the finally block restores or removes each of them.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using oz.framework.api;
using oz.framework.repositoryex.adapter;
using Xunit;

namespace tests
{
    /// <summary>
    /// Library calls that callers make directly, outside the server's request handling.
    /// </summary>
    public class LibraryTests
    {
        /// <summary>
        /// The conversion's Search Path and the pool's dbName both name this schema, so the RDB
        /// server reads the tables the conversion filled.
        /// </summary>
        private const string Schema = "oz_convert";
        /// <summary>
        /// Alias of the pool appended to db.properties; REPOSITORY_DB_ALIAS selects it for the
        /// second server.
        /// </summary>
        private const string Pool = "oztest_convert";

        /// <summary>
        /// Opens a fresh connection for each statement and discards any result; used only for
        /// schema DDL.
        /// </summary>
        private static void Execute(string sql)
        {
            using (IDbConnection connection = RepositoryServer.Connect(RepositoryServer.Pg))
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The settings are written before the server is constructed, so each start runs with the
        /// settings just given.
        /// </summary>
        private static BareServer Start(string settings)
        {
            File.WriteAllText(RepositoryServer.SettingsFile, settings);
            return new BareServer();
        }

        /// <summary>
        /// A BUILTIN repository holding an item is copied into PostgreSQL (a schema of its own),
        /// and an RDB repository on that schema, with the same file folder, hands the item back.
        /// </summary>
        [Fact]
        public void BuiltinRepositoryIsCopiedIntoAnRdb()
        {
            // A GUID in "N" format gives a fresh folder per run.
            string root = Path.Combine(Path.GetTempPath(), "oz-convert-" + Guid.NewGuid().ToString("N"));
            string files = "REPOSITORY_FILE_PATH=" + root + "/files/\nREPOSITORY_TEMP_DIRECTORY=" + root + "/tmp/\n";
            string dbProperties = Path.Combine(BareServer.Home, "config", "db.properties");
            // Kept so that the pool lines appended below are undone in finally.
            string savedPools = File.ReadAllText(dbProperties);
            // Dropped first so that tables left by an earlier run cannot remain.
            Execute("DROP SCHEMA IF EXISTS " + Schema + " CASCADE");
            Execute("CREATE SCHEMA " + Schema);
            try
            {
                using (BareServer server = Start(files + "REPOSITORY_TYPE=BUILTIN\n"))
                using (RepositoryEx rx = new RepositoryEx("127.0.0.1", server.Port, BareServer.Admin, "admin", false))
                {
                    rx.CreateCategories(new[] { "sales" }, new[] { "/" }, "setup");
                    rx.CreateItems(new[] { "monthly.ozr" }, new[] { "monthly report" }, new[] { "/sales" }, new[] { false },
                        new Stream[] { new MemoryStream(Encoding.UTF8.GetBytes("monthly-bytes")) }, "first");
                }

                BuiltinToRDBConvert convert = new BuiltinToRDBConvert();
                // The same folder the BUILTIN server stored its files under.
                convert.BuiltinPath = root + "/files";
                convert.AssemblyPath = BareServer.Home;
                convert.Driver = "Npgsql.NpgsqlConnection";
                convert.URL = "Host=127.0.0.1;Port=5432;Database=oztest;Username=oz;Password=oz;Search Path=" + Schema;
                convert.DateFormat = "TIMESTAMP";
                string trace = convert.Convert();
                Assert.Contains("table=oz_item data transer ok.", trace);

                // The dbName value carries ";Search Path=" so that pool connections land in the
                // converted schema.
                File.AppendAllText(dbProperties, "\n" + Pool + ".vendor=POSTGRESQL\n" + Pool + ".serverAddress=127.0.0.1\n" + Pool + ".portNo=5432\n"
                    + Pool + ".dbName=oztest;Search Path=" + Schema + "\n" + Pool + ".user=oz\n" + Pool + ".password=oz\n" + Pool + ".initconns=0\n" + Pool + ".maxconns=10\n");
                // The same file folder is reused, because the RDB repository hands back items from
                // it.
                using (BareServer server = Start(files + "REPOSITORY_TYPE=RDB\nREPOSITORY_DB_ALIAS=" + Pool + "\n"))
                using (RepositoryEx rx = new RepositoryEx("127.0.0.1", server.Port, BareServer.Admin, "admin", false))
                {
                    // One stream comes back per requested path, so index 0 is the only item.
                    Stream item = rx.GetItems(new[] { "/sales/monthly.ozr" }, new[] { false }, new[] { false })[0];
                    using (StreamReader reader = new StreamReader(item))
                    {
                        Assert.Equal("monthly-bytes", reader.ReadToEnd());
                    }
                }
            }
            finally
            {
                File.WriteAllText(dbProperties, savedPools);
                File.Delete(RepositoryServer.SettingsFile);
                Execute("DROP SCHEMA IF EXISTS " + Schema + " CASCADE");
                try
                {
                    // An IOException here is swallowed so that cleanup failure never fails the
                    // test.
                    Directory.Delete(root, true);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
