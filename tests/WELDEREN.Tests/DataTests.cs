/*
 * These tests run the whole program through AppRun, each against a new temp scene directory
 * holding an ALMERIA_SCENES.VIS script. The script's INIT_START block sets globals through CALC
 * lines, and a MAIN scene follows. Once a scene is shown, a probe reads its global values and
 * strings, or button captions, then presses Escape. The tests then check those values, database
 * rows, files the program wrote, or a message box text. They need a local PostgreSQL reachable
 * over ODBC, python3 for the wiki stub, and cmd for the mail batch file.
 */
using System;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace WELDEREN.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Each script adds its own entries and SCENE_END after this text.
        /// </summary>
        const string Main = "SCENE_START(\"MAIN\")\n    TEMPLATE(\"BLANK.SCREEN\")\n    LINKBACK(\"RESIEXITAPP\")\n";

        /// <summary>
        /// The probe returns until a scene is shown. It then calls look and sends Escape. If the
        /// scene is still shown at a later tick, look runs again and its values replace the earlier
        /// ones.
        /// </summary>
        static AppRun RunUntilShown(string dir, Action<Scene> look)
        {
            return AppRun.Start(new[] { "PATH:" + dir }, (a, step) =>
            {
                Scene sc = MainFrm.ActualScene;
                if (sc == null) return;
                look(sc);
                AppRun.Key(sc, Keys.Escape);
            });
        }

        /// <summary>
        /// This needs a PostgreSQL server on the default port with this database and user, and an
        /// ODBC driver installed under exactly this name.
        /// </summary>
        const string Pg = "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=welderen;Uid=welderen;Pwd=welderen;";

        /// <summary>
        /// Init("S(G!A!V1)=7") gives "INIT_START\n    CALC(S(G!A!V1)=7)\nINIT_END\n", and further
        /// arguments become one CALC line each, in order.
        /// </summary>
        static string Init(params string[] calcs)
        {
            return "INIT_START\n" + string.Concat(calcs.Select(c => "    CALC(" + c + ")\n")) + "INIT_END\n";
        }

        [Fact]
        public void Odbc_SceneShowsTheRows_UpdateChangesOne()
        {
            using (OdbcConnection c = new OdbcConnection(Pg))
            {
                c.Open();
                // The table is dropped and refilled with L1 and L2, both OFF, so every run starts
                // from the same two rows.
                new OdbcCommand("DROP TABLE IF EXISTS lamps; CREATE TABLE lamps (id int, name text, state text)", c).ExecuteNonQuery();
                for (int i = 1; i <= 2; i++)
                {
                    OdbcCommand ins = new OdbcCommand("INSERT INTO lamps VALUES (?, ?, ?)", c);
                    ins.Parameters.AddWithValue("id", i);
                    ins.Parameters.AddWithValue("name", "L" + i);
                    ins.Parameters.AddWithValue("state", "OFF");
                    ins.ExecuteNonQuery();
                }
            }
            // T!V1 and T!V2 get "name state" of the first and second rows, and the two TEXT
            // entries show them as captions. V3 tries a third row, V5 and V6 are statements that
            // fail, and V7 records that init reached its last line.
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", "ODBC(\"" + Pg + "\")\n" + Init(
                "S(G!A!V1)=ODBC(\"EXEC\";\"SELECT name, state FROM lamps ORDER BY id\")",
                "S(G!T!V1)=ODBC(\"READ\";0)+\" \"+ODBC(\"READ\";1)", "S(G!A!V2)=ODBC(\"NEXT\")",
                "S(G!T!V2)=ODBC(\"READ\";0)+\" \"+ODBC(\"READ\";1)", "S(G!A!V3)=ODBC(\"NEXT\")",
                "S(G!A!V4)=ODBC(\"UPDATE\";\"UPDATE lamps SET state='ON' WHERE name='L2'\")",
                "S(G!A!V5)=ODBC(\"EXEC\";\"SELECT nosuch FROM lamps\")", "S(G!A!V6)=ODBC(\"UPDATE\";\"UPDATE nosuch SET a=1\")", "S(G!A!V7)=1") + Main +
                "    ENTRY_START(\"+\")\n        TYP(TEXT)\n        POS(10,60,200,40)\n        CAPTION(G!T!V1)\n    ENTRY_END\n" +
                "    ENTRY_START(\"+\")\n        TYP(TEXT)\n        POS(10,110,200,40)\n        CAPTION(G!T!V2)\n    ENTRY_END\nSCENE_END\n");
            string[] shown = null;
            double[] v = null;
            // G!A!Vn is read back at GlobalValues[n], and index 0 is left unset. Expected
            // {0,1,1,0,1,0,0,1}: EXEC ok, NEXT found L2, no third row, UPDATE ok, both bad
            // statements give 0, V7 is 1.
            AppRun r = RunUntilShown(dir, sc => { shown = sc.Controls.OfType<ImageButton>().Select(b => b.Text).ToArray(); v = sc.MyGlobal.GlobalValues.Take(8).ToArray(); });
            Assert.Null(r.Error);
            Assert.Contains("L1 OFF", shown);
            Assert.Contains("L2 OFF", shown);
            Assert.Equal(new double[] { 0, 1, 1, 0, 1, 0, 0, 1 }, v);
            using (OdbcConnection c = new OdbcConnection(Pg))
            {
                c.Open();
                OdbcCommand q = new OdbcCommand("SELECT state FROM lamps WHERE name = ?", c);
                q.Parameters.AddWithValue("name", "L2");
                // The UPDATE from V4 reached the database.
                Assert.Equal("ON", q.ExecuteScalar());
            }
        }

        [Fact]
        public void Sql_NoServer_ShowsItsMessage_AnswersZero_SceneRuns()
        {
            // FreePort gives a port with no listener, and the two-second connect timeout keeps the
            // failed connection short.
            string cs = "Server=127.0.0.1," + AppRun.FreePort() + ";Database=welderen;User Id=welderen;Password=welderen;Connect Timeout=2";
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", "SQL(\"" + cs + "\")\n" +
                Init("S(G!A!V1)=7", "S(G!A!V1)=SQL(\"READ\";0)", "S(G!A!V2)=1") + Main + "SCENE_END\n");
            string message = null;
            double[] v = null;
            AppRun r = AppRun.Start(new[] { "PATH:" + dir }, (a, step) =>
            {
                // The message box is found by its type name, and its text is read from the private
                // field msgbox_text. If that field is missing, GetValue throws and AppRun records
                // the error.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    message = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                    box.Close();
                }
                Scene sc = MainFrm.ActualScene;
                if (sc == null) return;
                v = sc.MyGlobal.GlobalValues.Take(3).ToArray();
                AppRun.Key(sc, Keys.Escape);
            });
            Assert.Null(r.Error);
            Assert.StartsWith("SQL:", message);
            Assert.EndsWith(":" + cs, message);
            // V1 is set to 7 first, so the expected 0 shows the failed READ wrote 0. V2 being 1
            // shows init went on after the failure.
            Assert.Equal(new double[] { 0, 0, 1 }, v);
        }

        [Fact]
        public void Wiki_WriteThenRead_MissingPageNotFound_RssItem()
        {
            // The wiki stub lives in stubs beside the example directory and gets user op and
            // password secret. The test reads its port from the first line the stub prints.
            Process wiki = Process.Start(new ProcessStartInfo("python3", Path.Combine(AppRun.Example, "..", "stubs", "mediawiki.py") + " op secret")
                { UseShellExecute = false, RedirectStandardOutput = true });
            string dir = AppRun.Dir(), url = "\"http://127.0.0.1:" + wiki.StandardOutput.ReadLine() + "\"", login = ";\"op\";\"secret\"";
            // The RSS call writes news.xml into this folder, which has to exist beforehand.
            Directory.CreateDirectory(dir + "feed");
            File.WriteAllText(dir + "ALMERIA_SCENES.VIS", Init(
                "S(G!A!V1)=WIKIWRITE(" + url + ";\"Lamp_Log\";\"Lamp 7 is out\"" + login + ";1)",
                "S(G!T!V1)=WIKIREAD(" + url + ";\"Lamp_Log\"" + login + ")", "S(G!T!V2)=WIKIREAD(" + url + ";\"No_Page\"" + login + ")",
                "S(G!A!V2)=RSS(\"" + dir + "feed\";\"news.xml\";\"Lights\";\"Lamp 7\";\"Street\";\"out\")") + Main + "SCENE_END\n");
            string[] t = null;
            double[] v = null;
            AppRun r;
            try { r = RunUntilShown(dir, sc => { t = sc.MyGlobal.GlobalStrings.Take(3).ToArray(); v = sc.MyGlobal.GlobalValues.Take(3).ToArray(); }); }
            finally { wiki.Kill(); }
            Assert.Null(r.Error);
            // Expected {0,1,1}: WIKIWRITE answered 1 and RSS answered 1.
            Assert.Equal(new double[] { 0, 1, 1 }, v);
            Assert.Contains("<p>Lamp 7 is out</p>", t[1]);
            // Reading a page that does not exist gives this text rather than an empty string.
            Assert.Equal("RESIERR:PAGE_NOT_FOUND", t[2]);
            XElement item = XElement.Load(dir + "feed/news.xml").Element("channel").Element("item");
            Assert.Equal("Lamp 7", item.Element("title").Value);
            // The last two RSS arguments are joined with <BR> in the item description.
            Assert.Equal("Street<BR>out", item.Element("description").Value);
        }

        [Fact]
        public void VmAndSetTime_WindowsLibraries_AnswerZero_SceneRunsOn()
        {
            // Each value is set to 7 before the VM or SETTIME call, so a 0 afterwards shows the
            // call stored its answer. V4 shows init ran past them.
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", Init("S(G!A!V1)=7", "S(G!A!V2)=7", "S(G!A!V3)=7",
                "S(G!A!V1)=VM(\"INIT\";0;\"127.0.0.1\")", "S(G!A!V2)=VM(\"GETINT\";0;\"LAMP\")", "S(G!T!V1)=VM(\"CHECKCALENDAR\";0;\"12:00\")",
                "S(G!A!V3)=SETTIME(2024;1;2;3;4;5)", "S(G!A!V4)=1") + Main + "SCENE_END\n");
            double[] v = null;
            string t = null;
            AppRun r = RunUntilShown(dir, sc => { v = sc.MyGlobal.GlobalValues.Take(5).ToArray(); t = sc.MyGlobal.GlobalStrings[1]; });
            Assert.Null(r.Error);
            Assert.Equal(new double[] { 0, 0, 0, 0, 1 }, v);
            // GlobalStrings[1] is T!V1, the CHECKCALENDAR answer.
            Assert.Equal("N/A", t);
        }

        [Fact]
        public void SendMail_ZigbeeStart_RunsBatchWithSubjectAndText_AndLogsIt()
        {
            // The listener only gives the ZIGBEE_SERVER line a loopback port that is open. The
            // test never reads from it.
            TcpListener gw = new TcpListener(IPAddress.Loopback, 0);
            gw.Start();
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", "ZIGBEE_SERVER(\"\";9600;127.0.0.1;" + ((IPEndPoint)gw.LocalEndpoint).Port + ")\n" + Main + "SCENE_END\n");
            string bat = Path.Combine(Path.GetDirectoryName(typeof(MainFrm).Assembly.Location), "ALMERIASendMail.bat");
            // The batch file sits next to the program's assembly and appends its two arguments,
            // without quotes, joined by "/", to MAIL.TXT in the scene directory.
            File.WriteAllText(bat, "@echo off\r\necho %~1/%~2>> " + dir + "MAIL.TXT\r\n");
            try
            {
                AppRun r = RunUntilShown(dir, sc => { });
                Assert.Null(r.Error);
                // Ended shows Main returned after Escape instead of being stopped by the timeout.
                Assert.True(r.Ended);
            }
            finally { File.Delete(bat); gw.Stop(); }
            // The text before the "/" is the mail subject and the text after it is the body,
            // exactly as the program passed them.
            Assert.StartsWith("STREETLIGHT:INFO:Starting ZIGBEE communication with lamps/INFO:Starting ZIGBEE communcation with lamps", File.ReadAllText(dir + "MAIL.TXT"));
            // The log file name carries today's date in dd_MM_yyyy form.
            string log = File.ReadAllText(dir + "ALMERIA_LOG_" + DateTime.Today.ToString("dd_MM_yyyy") + ".LOG");
            Assert.Contains("Running EMAIL client:cmd,/C ALMERIASendMail.bat \"STREETLIGHT:INFO:Starting", log);
            Assert.Contains("EMAIL Exit code:0", log);
        }
    }
}
