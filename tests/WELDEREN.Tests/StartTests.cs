/*
 * Runs the WELDEREN program through AppRun with command-line arguments (PATH:, COMPILE,
 * CMD:CONSTS, CALC:) and checks what it shows or prints. The window tests pass a callback that
 * reads MainFrm.ActualScene or the open forms and records values. The callback then presses Escape
 * or cancels the dialog so the run can end, and the asserts check the recorded values afterwards.
 * One compile test starts the built executable under mono directly instead of going through
 * AppRun.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WELDEREN.Tests
{
    public class StartTests
    {
        /// <summary>
        /// HELLO is defined only in PARTS.VIS, so both captions depend on the INCLUDE; the entry's
        /// caption joins the constant with "!", giving "Hello!", while template LOOK supplies the
        /// plain "Hello" to MAIN.
        /// </summary>
        const string Scenes =
            "INCLUDE(\"PARTS.VIS\")\n" +
            "TEMPLATE_START(\"LOOK\")\n    CAPTION(C!T!HELLO)\nTEMPLATE_END\n" +
            "SCENE_START(\"MAIN\")\n    TEMPLATE(\"NONE\")\n    USE_TEMPLATE(\"LOOK\")\n    LINKBACK(\"RESIEXITAPP\")\n" +
            "    ENTRY_START(\"+\")\n        TYP(TEXT)\n        POS(10,60,200,40)\n        CAPTION(C!T!HELLO+\"!\")\n    ENTRY_END\n" +
            "SCENE_END\n";

        [Fact]
        public void Visualisation_OpensMainFromIncludedConstsAndTemplate_EscEnds()
        {
            // AppRun.Dir takes pairs of file name and content, here the scene file plus the
            // included constants file.
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", Scenes, "PARTS.VIS", "CONST HELLO=\"Hello\"\n");
            string caption = null, text = null;
            AppRun r = AppRun.Start(new[] { "PATH:" + dir }, (a, step) =>
            {
                Scene sc = MainFrm.ActualScene;
                // Once the caption has been found, later calls do nothing; until then every call
                // with a scene reads again and sends Escape again.
                if (sc == null || caption != null) return;
                caption = sc.Controls.OfType<ImageButton>().Select(b => b.Text).FirstOrDefault(t => t == "Hello");
                text = sc.Controls.OfType<ImageButton>().Select(b => b.Text).FirstOrDefault(t => t == "Hello!");
                AppRun.Key(sc, Keys.Escape);
            });
            Assert.Null(r.Error);
            Assert.True(r.Ended);
            Assert.Equal("Hello", caption);
            Assert.Equal("Hello!", text);
        }

        [Fact]
        public void Visualisation_NoSceneFile_OpensPicker()
        {
            // Neither file is named ALMERIA_SCENES.VIS and both are empty, so the test expects the
            // EditList picker instead of a scene.
            string dir = AppRun.Dir("A.VIS", "", "B.VIS", "");
            string title = null;
            AppRun r = AppRun.Start(new[] { "PATH:" + dir }, (a, step) =>
            {
                EditList l = Application.OpenForms.OfType<EditList>().FirstOrDefault();
                if (l == null) return;
                title = l.Controls.OfType<ImageButton>().Select(b => b.Text).FirstOrDefault(t => t.Contains("KONFIGURATION"));
                // Cancelling the picker is what lets the run finish; this test does not check
                // Ended.
                l.DialogResult = DialogResult.Cancel;
            });
            Assert.Null(r.Error);
            Assert.NotNull(title);
        }

        [Fact]
        public void Compile_GoodFile_EchoesAndExitsZero()
        {
            ProcessStartInfo p = new ProcessStartInfo("mono", "WELDEREN.exe COMPILE PATH:" + AppRun.Example);
            // Working from the test assembly's folder lets the relative name WELDEREN.exe resolve.
            p.WorkingDirectory = Path.GetDirectoryName(typeof(MainFrm).Assembly.Location);
            p.UseShellExecute = false;
            p.RedirectStandardOutput = true;
            Process pr = Process.Start(p);
            // Reading all output before WaitForExit keeps the child from blocking on a full
            // redirected pipe.
            string o = pr.StandardOutput.ReadToEnd();
            Assert.True(pr.WaitForExit(60000));
            Assert.Equal(0, pr.ExitCode);
            Assert.Contains("SCENE     MAIN", o);
            Assert.Contains("Successfully finished without errors!", o);
        }

        [Fact]
        public void Compile_BadLine_ReportsFileLineAndErrors()
        {
            // NOSUCHWORD sits on the third line, so the error must be reported as
            // ALMERIA_SCENES.VIS(3).
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", "SCENE_START(\"MAIN\")\n    ENTRY_START(\"+\")\n        NOSUCHWORD(1)\n    ENTRY_END\nSCENE_END\n");
            AppRun r = AppRun.Start(new[] { "COMPILE", "PATH:" + dir });
            Assert.True(r.Ended);
            Assert.Contains("ALMERIA_SCENES.VIS(3):", r.Output);
            Assert.Contains("ERRORS in compiling", r.Output);
        }

        [Fact]
        public void CmdConsts_ListsTheHits_PastALineThatEndsInAName()
        {
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", "// the title is C!T!TITLE\nSCENE_START(\"MAIN\")\nCAPTION(C!T!NEXT)\nSCENE_END\n");
            AppRun r = AppRun.Start(new[] { "CMD:CONSTS", "PATH:" + dir });
            Assert.True(r.Ended);
            Assert.Contains("ALMERIA_SCENES.VIS(1)# C!T!TITLE", r.Output);
            Assert.Contains("ALMERIA_SCENES.VIS(3)# C!T!NEXT", r.Output);
        }

        [Fact]
        public void Calc_EvaluatesOnceAfterLoad()
        {
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", Scenes, "PARTS.VIS", "CONST HELLO=\"Hello\"\n");
            double v = -1;
            // The CALC argument stores 6*7 = 42 into G!A!V7, which is read back from
            // GlobalValues[7]; every call overwrites v.
            AppRun r = AppRun.Start(new[] { "PATH:" + dir, "CALC:S(G!A!V7)=6*7" }, (a, step) =>
            {
                Scene sc = MainFrm.ActualScene;
                if (sc == null) return;
                v = sc.MyGlobal.GlobalValues[7];
                AppRun.Key(sc, Keys.Escape);
            });
            Assert.Null(r.Error);
            Assert.Equal(42, v);
        }
    }
}
