/*
 * Drives scripting end to end against a BareServer started for each test, and judges it by what
 * comes back: script-check answers, or the rows of fetched data modules. The check tests send a
 * FrameworkRequestScript through ServerConnector via Check. The data-module tests build ODI text
 * with the DataModuleTests helpers, store it with Put and read it back with Fetch and Rows. Any
 * PostgreSQL tables these modules read are prepared through Db before the server runs. Most
 * data-module tests go through Run, which makes the server return full error messages so their
 * text can be asserted, and removes that setting afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using oz.framework.api;
using oz.framework.cp.message;
using Xunit;

namespace tests
{
    /// <summary>
    /// Scripting: the OZ script of data modules and report components (parser ScriptParser) and the
    /// server-side JavaScript of data modules (on the Jint stand-in for JScript), run by the bare
    /// server and asked for by the repo's own client classes.
    /// </summary>
    public class ScriptTests
    {
        #region script check request (FrameworkRequestScript)

        /// <summary>
        /// Sends one script check over a new admin connection and returns the server's answer; code
        /// picks the kind of check, such as calculated field or report component. loaded is read as
        /// flat name/script pairs for other components checked in the same request. It splits into
        /// ComponentNames and ScriptCodes, and no field names are sent.
        /// </summary>
        private static FrameworkResponseScript Check(BareServer server, OZFrameworkConst code, string component, string script, params string[] loaded)
        {
            ServerConnector client = new ServerConnector("127.0.0.1", server.Port, BareServer.Admin, BareServer.AdminPassword, false, false);
            FrameworkRequestScript request = new FrameworkRequestScript();
            client.fillEssentialInformation(request, code);
            request.ComponentName = component;
            request.ScriptCode = script;
            request.FieldNames = new string[0];
            // Halving the pair list: ("Init Script", "global int total;") gives one name and one
            // code, and an odd trailing element falls away in the integer division.
            string[] names = new string[loaded.Length / 2];
            string[] codes = new string[loaded.Length / 2];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = loaded[2 * i];
                codes[i] = loaded[2 * i + 1];
            }
            request.ComponentNames = names;
            request.ScriptCodes = codes;
            // The answer is cast straight to FrameworkResponseScript, so any other response type
            // would fail here with an InvalidCastException.
            return (FrameworkResponseScript)client.Process(request, true);
        }

        [Fact]
        public void ScriptCheckAnswersTheParserErrorWithItsLine()
        {
            using (BareServer server = new BareServer())
            {
                FrameworkResponseScript good = Check(server, OZFrameworkConst.SCRIPT_CHECK_CALFIELD, "Total",
                    "!int i;\nwhile (i < 3) { i = i + 1; }\nsetFieldData(i * 2);");
                // The loop leaves i at 3 and the script passes, so Success is true and no error
                // position is asserted.
                Assert.True(good.Success);

                FrameworkResponseScript bad = Check(server, OZFrameworkConst.SCRIPT_CHECK_CALFIELD, "Total",
                    "!int i;\ni = 2;\nsetFieldData(i +* 3);");
                Assert.False(bad.Success);
                Assert.Equal("Total", bad.ComponentName);
                Assert.Equal(3, bad.BeginLine);
                Assert.Equal(17, bad.BeginColumn);
                Assert.StartsWith("Encountered \"*\" at line 3, column 17.", bad.Message);
            }
        }

        [Fact]
        public void ScriptCheckAppliesThePlacementAndGlobalRules()
        {
            using (BareServer server = new BareServer())
            {
                // setFieldData belongs to calculated fields, not to report components.
                FrameworkResponseScript placed = Check(server, OZFrameworkConst.SCRIPT_CHECK_RCOMP, "Label1", "setFieldData(1);");
                Assert.False(placed.Success);
                Assert.Contains("setFieldData() can be called only in CALCULATED FIELD", placed.Message);

                // A global is shared by the components checked together: declared once it may be
                // used elsewhere, declared again by another component it is refused.
                FrameworkResponseScript shared = Check(server, OZFrameworkConst.SCRIPT_CHECK_RCOMP, "Label1", "::total = ::total + 1;",
                    "Init Script", "global int total;");
                // Passes only because the Init Script sent alongside declares total, which makes
                // ::total a known global for Label1.
                Assert.True(shared.Success);
                FrameworkResponseScript undeclared = Check(server, OZFrameworkConst.SCRIPT_CHECK_RCOMP, "Label1", "::total = 1;");
                // The same kind of use without any component declaring total is refused.
                Assert.False(undeclared.Success);
                Assert.Contains("undefined global symbol : 'total'", undeclared.Message);
                FrameworkResponseScript twice = Check(server, OZFrameworkConst.SCRIPT_CHECK_RCOMP, "Label1", "global int total;",
                    "Init Script", "global int total;");
                Assert.False(twice.Success);
                Assert.Contains("global symbol 'total' redefined", twice.Message);
                // The redefinition message names the other component that already declared the
                // global.
                Assert.Contains("'Init Script'", twice.Message);

                // An unclosed string is a lexical error at its start.
                FrameworkResponseScript lexical = Check(server, OZFrameworkConst.SCRIPT_CHECK_CALFIELD, "Total", "!string s;\ns = \"abc;");
                Assert.False(lexical.Success);
                Assert.Equal(2, lexical.BeginLine);
                Assert.StartsWith("Lexical error at line 2, column 5.", lexical.Message);
            }
        }

        #endregion

        #region OZ script in data modules

        [Fact]
        public void DataModuleConditionAndPreQueryScriptsShapeTheirQueries()
        {
            // Three orders whose sums are 10, 20 and 30, so the condition built below decides
            // which ones are returned.
            string xml = DataModuleTests.TempFile("sc_orders.xml", "<?xml version=\"1.0\"?><orders><order no=\"1\"><sum>10</sum></order><order no=\"2\"><sum>20</sum></order><order no=\"3\"><sum>30</sum></order></orders>");
            // Inside the XML attribute the script's > and quotes are escaped as entities. It
            // computes m = 15, and since 15 > 12 it passes "sum >= 15" as the XPath condition,
            // which keeps the orders with sums 20 and 30.
            string odi = DataModuleTests.Odi(DataModuleTests.Params("k", "4")
                // The XPath condition is the text the script passes to setQueryString.
                + "<OZXMLEXSTORE NAME=\"x\" XMLURL=\"" + xml + "\">"
                + "<OZXMLEXSET NAME=\"orders\" BASEXPATH=\"/orders/order\" USESCRIPT=\"true\" CONDITION=\"int m; m = 3 * 5; if (m &gt; 12) { setQueryString(&quot;sum &gt;= &quot; + (string)m); }\">"
                + "<OZXMLEXFIELD NAME=\"no\" TYPE=\"4\" XPATH=\"@no\"/></OZXMLEXSET></OZXMLEXSTORE>"
                // The pre-query script builds the statement run on the store's connection first.
                + "<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                + "<PREQUERY SCRIPT=\"true\"><![CDATA[string t; t = strupper(\"tag\"); setQueryString(\"set sc.tag = '\" + t + \"-\" + (string)(6 * 7) + \"'\");]]></PREQUERY>"
                + "<OZQUERY NAME=\"tag\"><![CDATA[select current_setting('sc.tag') as tag]]><DATAFIELD NAME=\"tag\" TYPE=\"12\"/></OZQUERY></OZDBSTORE>");
            Run(server =>
            {
                DataModuleTests.Put("sc_cond.odi", odi);
                ClientDataModule dm = DataModuleTests.Fetch(server, "sc_cond.odi", "k", "1");
                // Orders 2 and 3 are the ones whose sums reach 15; order 1 (10) is filtered out by
                // the script's condition.
                Assert.Equal(new[] { "2", "3" }, DataModuleTests.Rows(dm, "orders", "no").ConvertAll(r => r[0].ToString()).ToArray());
                // The pre-query set sc.tag to strupper("tag") + "-" + 42, and the tag query reads
                // it back with current_setting, so both statements must run on one connection.
                Assert.Equal("TAG-42", DataModuleTests.Rows(dm, "tag", "tag")[0][0]);
            });
        }

        #endregion

        #region JavaScript event scripts of data modules

        /// <summary>
        /// Wraps a JavaScript body as the OnSetPreBind event script (EVENTID 9) of a query emp on
        /// the PostgreSQL pool, with fields empno, ename and info. The query's own single row of
        /// 0/'none'/'' is what a returned result set is asserted to replace.
        /// </summary>
        private static string EventOdi(string script)
        {
            return DataModuleTests.Odi("<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                + "<OZQUERY NAME=\"emp\"><![CDATA[select 0 as empno, 'none' as ename, '' as info]]>"
                + "<DATAFIELD NAME=\"empno\" TYPE=\"4\"/><DATAFIELD NAME=\"ename\" TYPE=\"12\"/><DATAFIELD NAME=\"info\" TYPE=\"12\"/>"
                + "<SCRIPT NAME=\"emp_OnSetPreBind\" EVENTID=\"9\"><![CDATA[" + script + "]]></SCRIPT>"
                + "</OZQUERY></OZDBSTORE>");
        }

        [Fact]
        public void EventScriptReadsRowsBuildsJsonAndListsCategories()
        {
            // Four employees; with the ADAMS row the script inserts, only KING (5000) and SCOTT
            // (3100) have sal above 3000, since FORD's 3000 is not greater.
            Db.Pg("drop table if exists sc_js; create table sc_js(empno int, ename varchar(20), sal int);"
                + "insert into sc_js values (1,'KING',5000),(2,'CLARK',2450),(3,'FORD',3000),(4,'SCOTT',3100);");
            // OnSetPreBind: the rows of the data set are the result set the script returns.
            string odi = EventOdi(
                "var json = OZCreator.GetBuiltInObject(OZBuiltInObject.OZJSON);\n"
                + "var repo = OZCreator.GetBuiltInObject(OZBuiltInObject.REPOSITORY);\n"
                + "var names = [], ids = [];\n"
                + "if (!repo.Login('admin', 'admin-secret') || !repo.GetCategoryListInCategory('/', names, ids)) throw repo.GetLastDetailErrorMessage();\n"
                + "var info = json.GetJSONToString(json.GetJSON('set', { name: This.GetName(), count: names.length, more: { tags: [1, 'a', { b: 2 }] } }, 'owner', 'admin', 'categories', { list: names.join(',') }));\n"
                + "var con = This.DataStore.GetConnection();\n"
                + "con.SetAutoCommit(false);\n"
                + "con.CreateStatement().ExecuteUpdate('insert into sc_js values (5, \\'ADAMS\\', 1100)');\n"
                + "con.SetAutoCommit(true);\n"
                + "var st = con.PrepareStatement('select empno, ename, @info as info from sc_js where sal > @min order by empno');\n"
                + "st.SetParameter('info', info);\n"
                + "st.SetParameter('min', 3000, DataFieldTypeConst.INTEGER);\n"
                + "return st.ExecuteQuery();");
            // The script logs in to the repository with a user and password, lists the root's
            // categories, and builds a JSON string. It then writes through the store's connection
            // with auto-commit off and returns a parameterised query, binding @info as text and
            // @min as an integer.
            Run(server =>
            {
                DataModuleTests.Put("sc_js.odi", odi);
                List<object[]> rows = DataModuleTests.Rows(DataModuleTests.Fetch(server, "sc_js.odi"), "emp", "empno", "ename", "info");
                // Rows come back in empno order, matching the order by in the script's query.
                Assert.Equal(new[] { "1:KING", "4:SCOTT" }, rows.ConvertAll(r => r[0] + ":" + r[1]).ToArray());
                // OZJSON writes every value as a string; the local repository's root lists the
                // category of the data modules (and whatever else other tests put there).
                string info = (string)rows[0][2];
                // info is one bound parameter, so every returned row carries the same string.
                Assert.Equal(info, rows[1][2]);
                // count is matched as any positive number because the root's categories depend on
                // what other tests stored there; only the shape and the string quoting of every
                // value are fixed.
                Assert.Matches("^\\{\"set\":\\{\"name\":\"emp\",\"count\":\"[1-9][0-9]*\",\"more\":\\{\"tags\":\\[\"1\",\"a\",\\{\"b\":\"2\"\\}\\]\\}\\},\"owner\":\"admin\",\"categories\":\\{\"list\":\"[^\"]*\"\\}\\}$", info);
                Assert.Contains(DataModuleTests.Category, info);
                // Turning auto-commit back on commits what the script wrote without it.
                Assert.Equal(1L, Convert.ToInt64(Db.PgScalar("select count(*) from sc_js where empno = 5")));
            });
        }

        [Fact]
        public void EventScriptTheValidatorBlocksIsRefusedWithItsMessage()
        {
            // Creating a WScript.Shell ActiveX object is rejected by the server's script
            // validator. Fetch then surfaces the refusal as an OZAPIException carrying the
            // validator's reason.
            string odi = EventOdi("var shell = new ActiveXObject('WScript.Shell');\nshell.Run('calc');\nreturn null;");
            Run(server =>
            {
                DataModuleTests.Put("sc_blocked.odi", odi);
                OZAPIException refused = Assert.Throws<OZAPIException>(() => DataModuleTests.Fetch(server, "sc_blocked.odi"));
                Assert.Contains("ODI script security violation blocked: Blocked WScript shell command execution", refused.Message);
            });
        }

        [Fact]
        public void EventScriptErrorsComeBackWithTheirPosition()
        {
            Run(server =>
            {
                // The syntax error is on the body's second line, var x = ;, which the message
                // reports as L3.
                DataModuleTests.Put("sc_syntax.odi", EventOdi("var n = 1;\nvar x = ;\nreturn null;"));
                // A script that does not compile fails the event it was written for. Lines count
                // from 0 in the text the module compiles, where the event body starts on line 2.
                OZAPIException syntax = Assert.Throws<OZAPIException>(() => DataModuleTests.Fetch(server, "sc_syntax.odi"));
                Assert.StartsWith("[L3,", syntax.Message);
                Assert.Contains("Unexpected token", syntax.Message);
                // The failing query call is on the body's second line, so its error is also
                // expected at L3, and the database's complaint about the missing table is kept in
                // the message.
                DataModuleTests.Put("sc_runtime.odi", EventOdi("var n = 1;\nvar rs = This.DataStore.GetConnection().PrepareStatement('select nosuchcolumn from nosuchtable_sc').ExecuteQuery();\nreturn rs;"));
                // A .NET error inside a builtin is a script error at the line that called it.
                OZAPIException runtime = Assert.Throws<OZAPIException>(() => DataModuleTests.Fetch(server, "sc_runtime.odi"));
                Assert.StartsWith("[L3,", runtime.Message);
                Assert.Contains("nosuchtable_sc", runtime.Message);
            });
        }

        /// <summary>
        /// Builds a calculated-field element whose script gets a leading "!", the same form the
        /// calculated-field scripts in the check tests use, wrapped in CDATA so quotes and &lt;
        /// need no escaping.
        /// </summary>
        private static string Calc(string name, string script)
        {
            return "<CALCULATEFIELD NAME=\"" + name + "\" TYPE=\"12\"><![CDATA[!" + script + "]]></CALCULATEFIELD>";
        }

        /// <summary>
        /// Runs the body against a bare server that sends its clients the full error messages
        /// (client_message_secure_level=LOW); the setting is removed afterwards.
        /// </summary>
        private static void Run(Action<BareServer> body)
        {
            // The policy file sits in the server's config folder and is written before the server
            // is constructed, so it is already in place when the server starts.
            string policy = Path.Combine(BareServer.Home, "config", "spmgr.properties");
            File.WriteAllText(policy, "client_message_secure_level=LOW\n");
            try
            {
                using (BareServer server = new BareServer())
                {
                    body(server);
                }
            }
            finally
            {
                // Deleted even when the body throws, so later servers start without the LOW level.
                File.Delete(policy);
            }
        }

        [Fact]
        public void DataModuleCalculatedFieldsComputeWithOzScript()
        {
            // Two employees hired in 2001 and 2002; every calculated field below is traced from
            // these values.
            Db.Pg("drop table if exists sc_emp; create table sc_emp(empno int, ename varchar(20), sal numeric(8,2), hired date);"
                + "insert into sc_emp values (1,'king',5000,'2001-02-03'),(2,'clark',2450.5,'2002-03-04');");
            string odi = DataModuleTests.Odi(DataModuleTests.Params("bonus", "4")
                + "<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                + "<OZQUERY NAME=\"emp\"><![CDATA[select empno, ename, sal, hired from sc_emp order by empno]]>"
                + "<DATAFIELD NAME=\"empno\" TYPE=\"4\"/><DATAFIELD NAME=\"ename\" TYPE=\"12\"/><DATAFIELD NAME=\"sal\" TYPE=\"8\"/><DATAFIELD NAME=\"hired\" TYPE=\"91\"/>"
                + Calc("label", "string s; s = strupper(#emp.ename#); setFieldData(s + \"-\" + (string)strlen(s));")
                + Calc("grade", "if (#emp.sal# > 3000) { setFieldData(\"high\"); } else { setFieldData(\"low\"); }")
                + Calc("sum", "int i; int t; i = 0; t = 0; while (i < #emp.empno# + 2) { i = i + 1; t = t + i; } setFieldData(t * 10 % 7);")
                + Calc("year", "setFieldData(getDate(#emp.hired#, \"year\") + dateInterval(parseDate(\"2000-01-01\", \"yyyy-MM-dd\"), #emp.hired#));")
                + Calc("seen", "global int n; ::n = ::n + 1; setglobal(\"who\", strupper(#emp.ename#)); setFieldData(getglobal(\"who\") + (string)::n);")
                + Calc("moved", "setFieldData((string)getDate(setDate(#emp.hired#, \"year\", 2010), \"year\") + \" \" + strdouble(0.00001 * #emp.empno#, 1));")
                + "</OZQUERY></OZDBSTORE>");
            Run(server =>
            {
                DataModuleTests.Put("sc_calc.odi", odi);
                List<object[]> rows = DataModuleTests.Rows(DataModuleTests.Fetch(server, "sc_calc.odi", "bonus", "10"), "emp", "label", "grade", "sum", "year", "seen", "moved");
                Assert.Equal(2, rows.Count);
                // String functions and DataSet.Field reads; if/else; while and arithmetic;
                // date functions; a declared global kept from row to row and setglobal/getglobal;
                // setDate takes a full year, and strdouble writes small numbers without an exponent.
                Assert.Equal("KING-4|high|4|2400|KING1|2010 0.00001", string.Join("|", rows[0]));
                // For CLARK, the loop runs to i = 4, giving t = 10 and 100 % 7 = 2. From
                // 2000-01-01 to 2002-03-04 is 731+31+28+3 = 793 days, so 2002 + 793 = 2795. The
                // global n has kept counting from the previous row, giving 2.
                Assert.Equal("CLARK-5|low|2|2795|CLARK2|2010 0.00002", string.Join("|", rows[1]));
            });
        }

        [Fact]
        public void OzScriptReadsDecimalLiteralsWithADotInEveryCulture()
        {
            string odi = DataModuleTests.Odi("<OZDBSTORE NAME=\"pg\" VENDOR=\"POSTGRESQL\" USEALIAS=\"true\" POOLALIAS=\"oztest_pg\">"
                + "<OZQUERY NAME=\"one\"><![CDATA[select 1 as n]]><DATAFIELD NAME=\"n\" TYPE=\"4\"/>"
                + Calc("half", "setFieldData((string)(0.5 * 4));") + "</OZQUERY></OZDBSTORE>");
            // The previous default culture is saved here so the finally block can restore it for
            // the tests that follow.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            // On a machine whose decimal mark is a comma, 0.5 is still a half.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Run(server =>
                {
                    DataModuleTests.Put("sc_half.odi", odi);
                    // The literal 0.5 is parsed with a dot whatever the culture, so 0.5 * 4 is 2,
                    // which converts to the string "2".
                    Assert.Equal("2", DataModuleTests.Rows(DataModuleTests.Fetch(server, "sc_half.odi"), "one", "half")[0][0]);
                });
            }
            finally
            {
                // Restored even if the run fails, since DefaultThreadCurrentCulture is
                // process-wide and would otherwise affect other tests.
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
            }
        }

        #endregion
    }
}
