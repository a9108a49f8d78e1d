/*
 * Builds a scene file whose USERTCP_SERVER and USERTCP_CLIENT use the same free local port, plus
 * ALMERIA_USERS.CFG with user op holding VIEW and CLICK and a configurable value in its last
 * field. MAIN and TWO each show SECRET buttons guarded by RIGHTS_VIEW("VIEW"), and pushbuttons for
 * LOGIN, LINKTO and LOGOFF. The tests step through phases in the AppRun callback, clicking buttons
 * by invoking the protected Control.OnMouseClick through reflection. After each click they check
 * the scene name, GetUserName and how many SECRET buttons are visible.
 */
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WELDEREN.Tests
{
    /// <summary>Job 29: USERTCP_SERVER and USERTCP_CLIENT in one scene file, LOGIN/LOGOFF, RIGHTS_VIEW.</summary>
    public class UserTests
    {
        /// <summary>
        /// Entry fills {0} with the vertical position, {1} with the caption and {2} with the extra
        /// lines of one pushbutton.
        /// </summary>
        const string Secret = "SECRET", Entry = "    ENTRY_START(\"+\")\n        TYP(PUSHBUTTON)\n        POS(10,{0},200,40)\n        CAPTION(\"{1}\")\n        {2}\n    ENTRY_END\n";

        /// <summary>
        /// logoff becomes the last field of op's line in the users file; init is placed before the
        /// scenes, so an INIT block can log in at start.
        /// </summary>
        static string Dir(int logoff, string init)
        {
            int port = AppRun.FreePort();
            // MAIN shows the element twice, once also with VISIBLE(1): both hide without the right.
            string view = string.Format(Entry, 10, Secret, "RIGHTS_VIEW(\"VIEW\")");
            return AppRun.Dir("ALMERIA_SCENES.VIS", "USERTCP_SERVER(" + port + ")\nUSERTCP_CLIENT(127.0.0.1;" + port + ")\n" + init +
                "SCENE_START(\"MAIN\")\n    TEMPLATE(\"BLANK.SCREEN\")\n    LINKBACK(\"RESIEXITAPP\")\n" + view +
                string.Format(Entry, 210, Secret, "RIGHTS_VIEW(\"VIEW\")\n        VISIBLE(1)") +
                string.Format(Entry, 60, "BAD", "SETVALUE(LOGIN(\"op\";\"wrong\"))") + string.Format(Entry, 110, "GOOD", "SETVALUE(LOGIN(\"op\";\"secret\"))") +
                string.Format(Entry, 160, "TWO", "SETVALUE(LINKTO(\"TWO\"))") + "SCENE_END\n" +
                "SCENE_START(\"TWO\")\n    TEMPLATE(\"BLANK.SCREEN\")\n" + view + string.Format(Entry, 60, "OFF", "SETVALUE(LOGOFF())") + "SCENE_END\n",
                "ALMERIA_USERS.CFG", "op;VIEW,CLICK;5EBE2294ECD0E0F08EAB7690D2A6EE69;" + logoff + "\n");
        }

        static int Shown(Scene sc)
        {
            // MAIN holds two SECRET buttons and TWO holds one, so the result is 0 to 2 depending
            // on scene and rights.
            return sc.Controls.OfType<ImageButton>().Count(b => b.Text == Secret && b.Visible);
        }

        static void Click(Scene sc, string text)
        {
            // First throws if no button has that text; the click is a left click at (5,5).
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sc.Controls.OfType<ImageButton>().First(b => b.Text == text), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        }

        [Fact]
        public void Login_ShowsRightsElementAndKeepsScene_WrongPasswordNoUser_LogoffReturnsToMain()
        {
            string dir = Dir(0, "");
            // phase is the step of the scenario; at remembers the step number so a phase can wait
            // more than 8 further steps.
            int phase = 0, at = 0;
            string[] seen = new string[4];
            AppRun r = AppRun.Start(new[] { "PATH:" + dir }, (a, step) =>
            {
                Scene sc = MainFrm.ActualScene;
                if (sc == null) return;
                string user = sc.MyGlobal.MyUserClient.GetUserName();
                int view = Shown(sc);
                if (phase == 0 && user == "") { Click(sc, "BAD"); phase = 1; at = step; }
                else if (phase == 1 && step > at + 8) { seen[0] = user + view; Click(sc, "GOOD"); phase = 2; }
                else if (phase == 2 && view == 2) { Click(sc, "TWO"); phase = 3; at = step; }
                else if (phase == 3 && step > at + 8) { seen[1] = sc.MySceneName + user + view; Click(sc, "OFF"); phase = 4; }
                else if (phase == 4 && sc.MySceneName == "MAIN" && view == 0) { seen[2] = user; AppRun.Key(sc, Keys.Escape); }
            });
            Assert.Null(r.Error);
            Assert.True(r.Ended);
            // seen[3] is never assigned and stays null.
            Assert.Equal(new[] { "0", "TWOop1", "", null }, seen);
        }

        [Fact]
        public void LogoffTimeWithoutTouch_HidesElementAndReturnsToMain()
        {
            // Passing 2 as the logoff field, with an INIT login and a start on TWO, leaves the
            // program to log the user off by itself since nothing is clicked.
            string dir = Dir(2, "INIT_START\n    CALC(LOGIN(\"op\";\"secret\"))\nINIT_END\n");
            string seen = "";
            AppRun r = AppRun.Start(new[] { "PATH:" + dir, "SCENE:TWO" }, (a, step) =>
            {
                Scene sc = MainFrm.ActualScene;
                if (sc == null) return;
                string s = sc.MySceneName + sc.MyGlobal.MyUserClient.GetUserName() + Shown(sc);
                // A state is appended only when it differs from the last one, so seen reads as a
                // history such as "TWOop1;...;MAIN0;".
                if (!seen.EndsWith(s + ";")) seen += s + ";";
                if (s == "MAIN0") AppRun.Key(sc, Keys.Escape);
            });
            Assert.Null(r.Error);
            Assert.True(r.Ended);
            Assert.Contains("TWOop1;", seen);
            Assert.EndsWith("MAIN0;", seen);
        }

        [Fact]
        public void CloseOnLogoff_EndsTheProgram()
        {
            string dir = Dir(0, "INIT_START\n    CALC(LOGIN(\"op\";\"secret\"))\nINIT_END\n");
            bool loggedIn = false;
            Stopwatch w = Stopwatch.StartNew();
            // The third argument 15000 is passed to AppRun.Start, and the same bound is checked
            // against the stopwatch below.
            AppRun r = AppRun.Start(new[] { "PATH:" + dir, "SCENE:TWO", "CLOSEONLOGOFF" }, (a, step) =>
            {
                Scene sc = MainFrm.ActualScene;
                // Waits until the INIT login is visible; loggedIn makes OFF get clicked only once.
                if (sc == null || loggedIn || sc.MyGlobal.MyUserClient.GetUserName() != "op" || Shown(sc) == 0) return;
                loggedIn = true;
                Click(sc, "OFF");
            }, 15000);
            Assert.Null(r.Error);
            Assert.True(loggedIn);
            // Ending in under 15 seconds ties the end of the run to the logoff under
            // CLOSEONLOGOFF.
            Assert.True(r.Ended && w.ElapsedMilliseconds < 15000);
        }
    }
}
