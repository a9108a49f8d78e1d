using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WELDEREN.Tests
{
    /// <summary>The scene runtime jobs, each driven through the program as a user meets it.</summary>
    public class SceneTests
    {
        static string Scene(string name, string body, string template = "BLANK.SCREEN")
        {
            return "SCENE_START(\"" + name + "\")\nTEMPLATE(\"" + template + "\")\n" + body + "\nSCENE_END\n";
        }

        /// <summary>Moves a timer field of the program into the past, as if its wait were over.</summary>
        static void Past(object o, string field)
        {
            o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, DateTime.Now.AddSeconds(-1));
        }

        static string Entry(string typ, string pos, string lines)
        {
            return "ENTRY_START(\"+\")\nTYP(" + typ + ")\nPOS(" + pos + ")\n" + lines + "\nENTRY_END\n";
        }

        static double G(Scene s, string expr)
        {
            double v = 0; string t = "";
            new Expression(s.MyGlobal, null).EvalExpression(0, expr, ref v, ref t);
            return v;
        }

        static ImageButton Btn(Scene s, string text)
        {
            return s.Controls.OfType<ImageButton>().First(b => b.Text == text);
        }

        static void Mouse(Control c, string what, int x, int y)
        {
            typeof(Control).GetMethod("On" + what, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        /// <summary>A left click as the mouse gives it: down, up, click.</summary>
        static void Click(Control c, int x = 5, int y = 5)
        {
            Mouse(c, "MouseDown", x, y);
            Mouse(c, "MouseUp", x, y);
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
            Mouse(c, "MouseClick", x, y);
        }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>Presses a button of a dialog that the program shows modally.</summary>
        static bool Answer(string formType, DialogResult res)
        {
            Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == formType);
            Button b = f == null ? null : f.Controls.OfType<Button>().FirstOrDefault(x => x.DialogResult == res || x.Text.Replace("&", "") == res.ToString());
            if (b != null) b.PerformClick();
            return b != null;
        }

        static void Picture(string dir, string name, int w, int h)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(dir + name));
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(w, h)) b.Save(dir + name, System.Drawing.Imaging.ImageFormat.Bmp);
        }

        [Fact]
        public void Job5_EmbeddedSceneShowsTitleAndEndsWithIt()
        {
            string d = AppRun.Dir("ALMERIA_SCENES.VIS",
                Scene("MAIN", "CAPTION(\"main\")") + Scene("TWO", "CAPTION(ME!T!TITLE)\nLINKBACK(\"MAIN\")"));
            string seen = null;
            AppRun r = AppRun.Start(new[] { "PATH:" + d, "SCENE:TWO", "EXITSCENE", "TITLE:Hello", "NOSTARTSCREEN" }, (a, step) =>
            {
                Scene s = MainFrm.ActualScene;
                if (step < 2 || s == null) return;
                if (seen == null) seen = s.MySceneName + "/" + s.Text + "/" + Application.OpenForms.OfType<MainFrm>().First().Controls.Count;
                AppRun.Key(s, Keys.Escape);
            }, 15000);
            Assert.Null(r.Error);
            Assert.Equal("TWO/Hello/0", seen);
            Assert.True(r.Ended);
        }

        [Fact]
        public void Job8_ClickDragStepsAndEscape_KeysReachAMenuSceneAfterAClick()
        {
            string d = AppRun.Dir("ALMERIA_SCENES.VIS",
                Scene("MAIN", "LINKBACK(\"TWO\")\n" +
                    Entry("PUSHBUTTON", "10,60,100,40", "CAPTION(\"push\")\nSETVALUE(S(G!A!V1)=G!A!V1+5)") +
                    Entry("SLIDERBUTTON", "10,120,200,40", "CAPTION(\"slide\")\nSETVALUE(S(G!A!V2)=ME!A!VALUE)") +
                    Entry("RADIOBUTTON", "10,180,100,40", "CAPTION(\"step\")\nINCDEC(3)\nEXPRESSION(G!A!V3)\nSETVALUE(S(G!A!V3)=ME!A!VALUE)") +
                    Entry("INVISIBLE", "10,240,100,40", "CAPTION(\"inv\")\nSETVALUE(S(G!A!V4)=G!A!V4+1)")) +
                Scene("TWO", "LINKBACK(\"MAIN\")\n" + Entry("PUSHBUTTON", "0,0,0,0", "CAPTION(\"menu\")"), "MENU.2"));
            string log = "";
            AppRun r = AppRun.Start(new[] { "PATH:" + d }, (a, step) =>
            {
                Scene s = MainFrm.ActualScene;
                if (s == null) return;
                if (step == 3)
                {
                    Click(Btn(s, "push"));
                    ImageButton sl = Btn(s, "slide");
                    Mouse(sl, "MouseDown", 100, 20);
                    Mouse(sl, "MouseMove", 151, 20);
                    Mouse(sl, "MouseUp", 151, 20);
                    Click(Btn(s, "step"), 90, 20);
                    Click(Btn(s, "inv"));
                }
                if (step == 5) Click(Btn(s, "step"), 90, 20);
                if (step == 7)
                {
                    Click(Btn(s, "step"), 10, 20);
                    log = G(s, "G!A!V1") + " " + Math.Round(G(s, "G!A!V2")) + " " + G(s, "G!A!V3") + " " + G(s, "G!A!V4");
                    AppRun.Key(s, Keys.Escape);
                }
                if (step > 7 && s.MySceneName == "TWO" && !log.EndsWith("TWO"))
                {
                    log += " TWO";
                    Click(Btn(s, "menu"));
                    AppRun.Key(Btn(s, "menu"), Keys.Escape);
                }
                if (log.EndsWith("TWO") && s.MySceneName == "MAIN") { log += " MAIN"; s.Close(); }
            }, 20000);
            Assert.Null(r.Error);
            Assert.Equal("5 76 3 1 TWO MAIN", log);
        }

        [Fact]
        public void Job7_RelativeEntriesFollowThePrevious_MenuFrameIsAFrame_MenuGapKeepsOneKeyHandler()
        {
            string d = AppRun.Dir("ALMERIA_SCENES.VIS",
                Scene("MAIN", "LINKBACK(\"TWO\")\n" + Entry("TEXT", "10,10,100,40", "CAPTION(\"a\")") +
                    Entry("LIST", "0,0,0,0", "RELATIVE(0,50,200,40)\nCAPTION(\"l\")") + Entry("INVISIBLE", "0,0,0,0", "RELATIVE(0,50,80,30)\nCAPTION(\"i\")") +
                    Entry("FRAME", "0,0,0,0", "RELATIVE(0,40,60,20)\nCAPTION(\"f\")")) +
                Scene("TWO", "LINKBACK(\"THREE\")\n" + Entry("FRAME", "0,0,0,0", "CAPTION(\"mf\")"), "MENU.1") +
                Scene("THREE", "LINKBACK(\"MAIN\")\n" + Entry("PUSHBUTTON", "0,0,0,0", "CAPTION(\"u1\")") +
                    Entry("PUSHBUTTON", "0,0,0,0", "CAPTION(\"u3\")").Replace("\"+\"", "\"++\""), "UBIQ230.MENU.1COL"));
            string log = "";
            AppRun r = AppRun.Start(new[] { "PATH:" + d }, (a, step) =>
            {
                Scene s = MainFrm.ActualScene;
                if (s == null || step < 3) return;
                if (s.MySceneName == "MAIN" && log == "")
                {
                    Point at = Btn(s, "a").Location;
                    log = string.Join(" ", new[] { "l", "i", "f" }.Select(t => { Rectangle b = Btn(s, t).Bounds; return (b.X - at.X) + "," + (b.Y - at.Y) + "," + b.Width + "," + b.Height; }));
                    AppRun.Key(s, Keys.Escape);
                }
                if (s.MySceneName == "TWO" && !log.Contains("TWO"))
                {
                    log += " TWO " + Btn(s, "mf").Border + " " + (Btn(s, "mf").ImageAlign == "LIST");
                    AppRun.Key(s, Keys.Escape);
                }
                if (s.MySceneName == "THREE" && !log.Contains("THREE"))
                {
                    object keyDown = typeof(Control).GetField("KeyDownEvent", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                    log += " THREE " + ((System.ComponentModel.EventHandlerList)typeof(System.ComponentModel.Component).GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Btn(s, "u1"), null))[keyDown].GetInvocationList().Length;
                    AppRun.Key(Btn(s, "u1"), Keys.Escape);
                }
                if (log.Contains("THREE") && s.MySceneName == "MAIN") { log += " MAIN"; s.Close(); }
            }, 20000);
            Assert.Null(r.Error);
            Assert.Equal("0,50,200,40 0,100,80,30 0,140,60,20 TWO True False THREE 1 MAIN", log);
        }

        [Fact]
        public void Job7_SceneWithUpdateTimeShownAgain_ShowsTheValueAgain()
        {
            string d = AppRun.Dir("ALMERIA_SCENES.VIS", Scene("MAIN", "UPDATE(300)\nLINKBACK(\"TWO\")\nONENTER(S(G!A!V2)=40)\n" +
                Entry("SLIDERBUTTON", "10,60,200,40", "CAPTION(\"s\")\nEXPRESSION(G!A!V2)")) + Scene("TWO", "LINKBACK(\"MAIN\")"));
            string log = "";
            Scene last = null;
            int from = 0;
            AppRun r = AppRun.Start(new[] { "PATH:" + d }, (a, step) =>
            {
                Scene s = MainFrm.ActualScene;
                if (s == null) return;
                if (s != last) { last = s; from = step; }
                if (step - from != 4) return;
                if (s.MySceneName == "MAIN") log += Btn(s, "s").DblValue + " ";
                if (log.Length > 3) s.Close(); else AppRun.Key(s, Keys.Escape);
            }, 15000);
            Assert.Null(r.Error);
            Assert.Equal("40 40 ", log);
        }

        [Fact]
        public void Job9_BackHomeIconsAndPageTimeout()
        {
            string d = AppRun.Dir("ALMERIA_SCENES.VIS",
                Scene("MAIN", "LINKBACK(\"B\")\nLINKHOME(\"H\")", "NONE") + Scene("B", "PAGETIMEOUT(1)\nLINKBACK(\"MAIN\")") + Scene("H", ""));
            string log = "";
            Scene last = null;
            AppRun r = AppRun.Start(new[] { "PATH:" + d }, (a, step) =>
            {
                Scene s = MainFrm.ActualScene;
                if (s == null || s == last) return;
                last = s;
                log += s.MySceneName + " ";
                ImageButton[] icons = s.Controls.OfType<ImageButton>().Where(b => b.Width == 32 && b.Image != null).OrderBy(b => b.Left).ToArray();
                if (s.MySceneName == "MAIN") Click(log.Length < 6 ? icons[1] : icons[0]);
                if (s.MySceneName == "H") s.Close();
            }, 15000);
            Assert.Null(r.Error);
            Assert.Equal("MAIN B MAIN H ", log);
        }

        [Fact]
        public void Job10_SceneLogicChangesGlobals()
        {
            string d = AppRun.Dir("ALMERIA_SCENES.VIS",
                "INIT_START\nCALC(S(G!A!V1)=7)\nINIT_END\nGENERAL_START\nCALC(S(G!A!V2)=G!A!V2+1)\nCALC(EVERY(2),S(G!A!V3)=G!A!V3+1)\nCALC(EVERY(0),S(G!A!V7)=1)\nGENERAL_END\n" +
                Scene("MAIN", "LINKBACK(\"TWO\")\nONENTER(S(G!A!V4)=G!A!V4+1)\nONWHILE(S(G!A!V5)=G!A!V5+1)\nONEXIT(S(G!A!V6)=10)") + Scene("TWO", ""));
            double[] g = null;
            AppRun r = AppRun.Start(new[] { "PATH:" + d }, (a, step) =>
            {
                Scene s = MainFrm.ActualScene;
                if (s == null) return;
                if (step == 22) { g = Enumerable.Range(1, 7).Select(i => G(s, "G!A!V" + i)).ToArray(); AppRun.Key(s, Keys.Escape); }
                if (step > 22 && s.MySceneName == "TWO") { g[5] = G(s, "G!A!V6"); s.Close(); }
            }, 15000);
            Assert.Null(r.Error);
            Assert.Equal(7, g[0]);
            Assert.InRange(g[1], 2, 6);
            Assert.InRange(g[2], 1, g[1] - 1);
            Assert.Equal(1, g[3]);
            Assert.InRange(g[4], 2, 6);
            Assert.Equal(10, g[5]);
            Assert.Equal(0, g[6]);
        }

        [Fact]
        public void Job12_GlobalsAndDefinitionsKeptForNextStart()
        {
            string d = AppRun.Dir("ALMERIA_SCENES.VIS", Scene("MAIN", "ONENTER(S(G!A!V1)=G!A!V1+42,S(DEF!T!MODE)=\"auto\")"),
                "ALMERIA_DEFS.CFG", "EMPTY=\nNOTE=\"one\ntwo\nthree\"\n");
            string seen = "";
            for (int run = 0; run < 2; run++)
            {
                AppRun r = AppRun.Start(new[] { "PATH:" + d }, (a, step) =>
                {
                    Scene s = MainFrm.ActualScene;
                    if (s == null) return;
                    if (step == 2) { seen += G(s, "G!A!V1") + " "; Past(s, "GlobalCheck"); Past(s.MyGlobal, "DEFSaveTime"); }
                    if (step == 4) { double v = 0; string t = ""; new Expression(s.MyGlobal, null).EvalExpression(0, "DEF!T!MODE", ref v, ref t); seen += t + " "; new Expression(s.MyGlobal, null).EvalExpression(0, "DEF!T!NOTE", ref v, ref t); seen += t + " "; s.Close(); }
                }, 15000);
                Assert.Null(r.Error);
            }
            Assert.Equal("42 auto one\ntwo\nthree 84 auto one\ntwo\nthree ", seen);
            Assert.True(File.Exists(d + "ALMERIA_DEFS.CFG") && File.Exists(d + "ALMERIA_GLOBALS.CFG"));
        }

        [Fact]
        public void Job13_ChangedSceneFileReloadsAndF11ReloadsAtOnce()
        {
            string d = AppRun.Dir("ALMERIA_SCENES.VIS", Scene("MAIN", "CAPTION(\"one\")"));
            string log = "";
            Scene last = null;
            AppRun r = AppRun.Start(new[] { "PATH:" + d }, (a, step) =>
            {
                Scene s = MainFrm.ActualScene;
                if (s == null || s == last || step < 2) return;
                last = s;
                log += s.Text + " ";
                if (s.Text == "three") { s.Close(); return; }
                File.WriteAllText(d + "ALMERIA_SCENES.VIS", Scene("MAIN", "CAPTION(\"" + (s.Text == "one" ? "two" : "three") + "\")"));
                File.SetLastWriteTime(d + "ALMERIA_SCENES.VIS", DateTime.Now.AddMinutes(log.Length));
                if (s.Text == "one") Past(s.MyGlobal, "LastConfigCheck"); else AppRun.Key(s, Keys.F11);
            }, 15000);
            Assert.Null(r.Error);
            Assert.Equal("one two three ", log);
        }

        [Fact]
        public void Job16_EditorMovesEditsAndSavesTheSceneFile()
        {
            string d = AppRun.Dir("SITE.VIS", Scene("MAIN", "LINKBACK(\"RESIEXITAPP\")\n" + Entry("PUSHBUTTON", "10,60,100,40",
                "CAPTION(\"old\")\nHEADERCOLOR(RED)\nIMAGEUP(\"up.bmp\")\nRIGHTS_CLICK(\"ADMIN\")")));
            string file = null;
            int phase = 0;
            Scene last = null;
            AppRun r = AppRun.Start(new[] { "PATH:" + d, "CFG:SITE.VIS", "EDIT" }, (a, step) =>
            {
                Scene s = MainFrm.ActualScene;
                VIS_EDITOR ed = s == null ? null : s.MyGlobal.MyEditor;
                if (s == null || step < 2) return;
                if (phase == 0) { AppRun.Key(s, Keys.F12); phase++; return; }
                if (ed == null || (s == last && phase % 2 == 0)) return;
                ImageButton b = s.Controls.OfType<ImageButton>().FirstOrDefault(x => x.entry.Caption != "");
                switch (phase++)
                {
                    case 1:                      // select, move 10 right and 1 down, Update
                        Mouse(b, "MouseDown", 5, 5); Mouse(b, "MouseUp", 5, 5);
                        AppRun.Key(s, Keys.K | Keys.Shift); AppRun.Key(s, Keys.M);
                        last = s;
                        Field<Button>(ed, "button1").PerformClick();
                        break;
                    case 2:                      // the scene is shown again: edit the caption in ExprEditor
                        Mouse(b, "MouseDown", 5, 5);
                        Field<TabControl>(ed, "VIS").SelectedTab = Field<TabPage>(ed, "tabObject1");
                        TextBox cap = Field<TextBox>(ed, "oCaption");
                        s.BeginInvoke((Action)(() => typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cap, new object[] { EventArgs.Empty })));
                        break;
                    case 3:
                        ExprEditor ee = Application.OpenForms.OfType<ExprEditor>().FirstOrDefault();
                        if (ee == null || ee.ExprEdit.Text != "\"old\"") { phase--; return; }
                        ee.ExprEdit.Text = "\"new\"";
                        Answer("ExprEditor", DialogResult.OK);
                        break;
                    case 4:
                        last = s;
                        Field<Button>(ed, "button1").PerformClick();
                        break;
                    case 5:                      // the scene is shown again: Save, and Yes
                        file = b.Text;
                        Button save = Field<Button>(ed, "button13");
                        s.BeginInvoke((Action)(() => save.PerformClick()));
                        break;
                    case 6:
                        if (!Answer("MessageBoxForm", DialogResult.Yes)) phase--;
                        break;
                    case 7:                      // saved and loaded again; move 1 right once more and store the position (Pos)
                        NewEntryStruct e = (NewEntryStruct)((NewSceneStruct)s.MyGlobal.MyScenes[0]).Entries[0];
                        file += " " + e.HeaderFontColor.Name + " " + e.ImageUp + " " + e.RightsClick + "\n" + File.ReadAllText(d + "SITE.VIS");
                        Mouse(b, "MouseDown", 5, 5); Mouse(b, "MouseUp", 5, 5);
                        AppRun.Key(s, Keys.K);
                        last = s;
                        Field<Button>(ed, "button14").PerformClick();
                        break;
                    default:
                        file += "\n" + File.ReadAllText(d + "SITE.VIS");
                        s.Close();
                        break;
                }
            }, 20000);
            Assert.Null(r.Error);
            Assert.NotNull(file);
            Assert.StartsWith("new Red up.bmp ADMIN\n", file);
            Assert.Contains("POS(20,61,100,40)", file);
            Assert.Contains("CAPTION(\"new\")", file);
            Assert.Contains("POS(21,61,100,40)", file);
            AppRun c = AppRun.Start(new[] { "COMPILE", "PATH:" + d, "CFG:SITE.VIS" });
            Assert.Contains("Successfully finished without errors!", c.Output);
        }

        [Fact]
        public void Job14_ListElementShowsEntriesRowClickSelectsAndRunsCommand_LImgShowsImage_ParamAIsTheEntrysAndSaved()
        {
            string d = AppRun.Dir("ALMERIA_SCENES.VIS", "LIST(\"NAMES.LST\",1)\n" + Scene("MAIN", "LINKBACK(\"RESIEXITAPP\")\n" +
                Entry("LIST", "10,60,200,100", "ALIGN(LIST)\nCAPTION(LIST(0;\"NAME\";0)+\";\"+LIST(0;\"NAME\";1))\n" +
                    "SETVALUE(S(G!A!V1)=ME!A!VALUE,LISTDO(0;\"COMMAND\";ME!A!VALUE;5))") +
                Entry("TEXT", "10,200,50,50", "CAPTION(\"pic\")\nIMAGECHANGE(L_IMG(0;1))") +
                Entry("TEXT", "70,200,50,50", "CAPTION(\"fav\")\nIMAGECHANGE(L_FAVOURITEIMG(0;0))")),
                "NAMES.LST", "NAME=Al\\npha\nPARAMA=@G!A!V1*3\nPRIORITY=1\nNAME=Bravo\nVISIBLE=NO\nPRIORITY=2\nNAME=Charlie\nIMAGE=c.bmp\n" +
                "CMD=@S(G!A!V2)=ME!A!VALUE*2\nPARAMA=7\nFAVOURITE=YES\nPRIORITY=3\n");
            Picture(d, "c.bmp", 7, 5);
            string log = null;
            System.Drawing.Image shown = null;
            AppRun r = AppRun.Start(new[] { "PATH:" + d }, (a, step) =>
            {
                Scene s = MainFrm.ActualScene;
                if (s == null || step < 3) return;
                if (shown != null)
                {
                    log += Btn(s, "pic").Image == shown ? " kept" : " new";
                    G(s, "LISTDO(0;\"SAVE\")");
                    AppRun.Key(s, Keys.Escape);
                    return;
                }
                ImageButton l = s.Controls.OfType<ImageButton>().First(b => b.entry.Typ == NewEntryTypes.ET_LIST);
                int y = l.BorderY + (int)(l.ListHeigth * 1.5);
                Click(l, 10, y);
                log = l.Text + " " + l.DblValue + " " + G(s, "G!A!V1") + " " + G(s, "G!A!V2") + " " + G(s, "LIST(0;\"PARAMA\";1)");
                foreach (ImageButton p in new[] { Btn(s, "pic"), Btn(s, "fav") }) log += " " + (p.Image == null ? "none" : p.Image.Width + "x" + p.Image.Height);
                shown = Btn(s, "pic").Image;
            }, 15000);
            Assert.Null(r.Error);
            Assert.Equal("Al\npha;Charlie 1 1 10 7 7x5 7x5 kept", log);
            Assert.Contains("NAME=Al\\npha\nSORTNAME=Al\\npha\n", File.ReadAllText(d + "NAMES.LST").Replace("\r", ""));
            Assert.Contains("PARAMA=@G!A!V1*3\n", File.ReadAllText(d + "NAMES.LST").Replace("\r", ""));
        }

        [Fact]
        public void Job15_ScreenSaverShowsTheFolderPicturesAfterIdleTime_ClickEndsIt()
        {
            string d = AppRun.Dir("ALMERIA_SCENES.VIS", "SCREEN_SAVER(\"PICS\",\"NEXT\",1,1)\n" + Scene("MAIN", "LINKBACK(\"RESIEXITAPP\")"));
            Picture(d, "PICS/a.bmp", 9, 4);
            string log = "";
            AppRun r = AppRun.Start(new[] { "PATH:" + d }, (a, step) =>
            {
                FImageViewer v = Application.OpenForms.OfType<FImageViewer>().FirstOrDefault();
                PictureBox pb = v == null ? null : v.Controls.OfType<PictureBox>().FirstOrDefault();
                if (pb != null && pb.Image != null)
                {
                    log += "saver " + pb.Image.Width + "x" + pb.Image.Height + " ";
                    typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pb, new object[] { EventArgs.Empty });
                }
                else if (v == null && log != "" && MainFrm.ActualScene != null) { log += "scene"; AppRun.Key(MainFrm.ActualScene, Keys.Escape); }
            }, 15000);
            Assert.Null(r.Error);
            Assert.Equal("saver 9x4 scene", log);
        }

        /// <summary>PlaySound is Windows' winmm: Mono's DllImport log shows each call; the page timeout after them ends the program.</summary>
        [Fact]
        public void Job17_ClickSoundAndWavPlayLookInMusicAudioAndFolder_FailQuietly()
        {
            string d = AppRun.Dir("ALMERIA_SCENES.VIS", "CLICKSOUND(\"click.wav\")\n" +
                Scene("MAIN", "ONENTER(WAVPLAY(\"bell.wav\"))\nPAGETIMEOUT(1)\nLINKBACK(\"RESIEXITAPP\")"), "bell.wav", "x", "click.wav", "x");
            foreach (string f in new[] { "MUSIC", "AUDIO" }) { Directory.CreateDirectory(d + f); File.WriteAllText(d + f + "/bell.wav", "x"); }
            System.Diagnostics.ProcessStartInfo p = new System.Diagnostics.ProcessStartInfo("mono", "WELDEREN.exe PATH:" + d);
            p.WorkingDirectory = Path.GetDirectoryName(typeof(MainFrm).Assembly.Location);
            p.UseShellExecute = false;
            p.RedirectStandardOutput = true;
            p.EnvironmentVariables["MONO_LOG_LEVEL"] = "info";
            p.EnvironmentVariables["MONO_LOG_MASK"] = "dll";
            System.Diagnostics.Process pr = System.Diagnostics.Process.Start(p);
            string o = pr.StandardOutput.ReadToEnd();
            Assert.True(pr.WaitForExit(30000));
            Assert.Equal(0, pr.ExitCode);
            Assert.Equal(4, o.Split('\n').Count(l => l.Contains("attempting to load: 'WINMM'")));
        }
    }
}
