using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WELDEREN.Tests
{
    /// <summary>The expression functions, as the scenes of a running program call them.</summary>
    public class FunctionTests
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static string Scene(string name, string lines, params string[] buttons)
        {
            string s = "SCENE_START(\"" + name + "\")\n    TEMPLATE(\"BLANK.SCREEN\")\n    LINKBACK(\"RESIEXITAPP\")\n" + lines;
            for (int i = 0; i + 1 < buttons.Length; i += 2)
                s += "    ENTRY_START(\"+\")\n        TYP(PUSHBUTTON)\n        POS(20," + (60 + 50 * i) + ",200,40)\n" +
                     "        CAPTION(\"" + buttons[i] + "\")\n        SETVALUE(" + buttons[i + 1] + ")\n    ENTRY_END\n";
            return s + "SCENE_END\n";
        }

        static Control Find(Control f, string text)
        {
            return f.Controls.OfType<ImageButton>().First(b => b.Text == text);
        }

        static void Invoke(object o, string method, params object[] args)
        {
            typeof(Control).GetMethod(method, Any).Invoke(o, args);
        }

        static void Click(Scene sc, string caption)
        {
            Invoke(Find(sc, caption), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
        }

        /// <summary>A click on a scene button, posted so that the probe returns before a dialog opens.</summary>
        static void ClickLater(Scene sc, string caption)
        {
            sc.BeginInvoke((Action)(() => Click(sc, caption)));
        }

        static void Press(Form f, string field)
        {
            Invoke(f.GetType().GetField(field, Any).GetValue(f), "OnClick", EventArgs.Empty);
        }

        static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().FirstOrDefault();
        }

        /// <summary>Starts the program on scene MAIN and hands the first view of it to the check; Esc ends.</summary>
        static AppRun OnMain(string dir, Action<Scene> check)
        {
            bool done = false;
            return AppRun.Start(new[] { "PATH:" + dir }, (a, step) =>
            {
                Scene sc = MainFrm.ActualScene;
                if (sc == null || !sc.Visible) return;
                if (!done) { done = true; check(sc); }
                AppRun.Key(sc, Keys.Escape);
            });
        }

        [Fact]
        public void LinkTo_ExampleOpensSceneTwo_BackReturns()
        {
            List<string> seen = new List<string>();
            AppRun r = AppRun.Start(new[] { "PATH:" + AppRun.Example }, (a, step) =>
            {
                Scene sc = MainFrm.ActualScene;
                if (Open<EditYesNo>() != null) Press(Open<EditYesNo>(), "ibOK");
                if (sc == null || !sc.Visible) return;
                seen.Add(sc.MySceneName);
                if (seen.Count == 1) ClickLater(sc, "Scene TWO");
                else if (seen.Count == 2) ClickLater(sc, "Back");
                else AppRun.Key(sc, Keys.Escape);
            });
            Assert.Null(r.Error);
            Assert.True(r.Ended);
            Assert.Equal(new[] { "MAIN", "TWO", "MAIN" }, seen);
        }

        [Fact]
        public void Macro_RunsTheScenesMacroLine()
        {
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", Scene("MAIN", "    MACRO1(S(G!A!V2)=21)\n", "Go", "S(G!A!V3)=MACRO(1)+1"));
            double v2 = 0, v3 = 0;
            AppRun r = OnMain(dir, sc => { Click(sc, "Go"); v2 = sc.MyGlobal.GlobalValues[2]; v3 = sc.MyGlobal.GlobalValues[3]; });
            Assert.Null(r.Error);
            Assert.Equal(21, v2);
            Assert.Equal(22, v3);
        }

        [Fact]
        public void EditFloat_StoresTheKeypadNumber_CancelLeavesIt()
        {
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", Scene("MAIN", "", "Set", "S(G!A!V1)=EDITFLOAT(\"Set\";\"V1\";G!A!V1;0;100;1;\"0\";0;0;0)"));
            List<double> v = new List<double>();
            int phase = 0;
            AppRun r = AppRun.Start(new[] { "PATH:" + dir }, (a, step) =>
            {
                EditFloat f = Open<EditFloat>();
                Scene sc = MainFrm.ActualScene;
                if (f != null && phase == 1) { Invoke(Find(f, "4"), "OnClick", EventArgs.Empty); Invoke(Find(f, "2"), "OnClick", EventArgs.Empty); Press(f, "ibOK"); }
                else if (f != null) { f.GetType().GetMethod("ibNumP_Ticks", Any).Invoke(f, new object[] { null, EventArgs.Empty }); AppRun.Key(f, Keys.Escape); }
                else if (sc != null && sc.Visible)
                {
                    v.Add(sc.MyGlobal.GlobalValues[1]);
                    if (phase++ < 2) ClickLater(sc, "Set"); else AppRun.Key(sc, Keys.Escape);
                }
            });
            Assert.Null(r.Error);
            Assert.Equal(new double[] { 0, 42, 42 }, v);
        }

        [Fact]
        public void Dialogs_EditTextMenuListYesNo_GiveTheirAnswers()
        {
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", Scene("MAIN", "", "Ask",
                "S(G!T!V1)=EDITTEXT(\"T\";\"C\";\"abc\";0;0), S(G!A!V2)=EDITMENU(\"T\";\"C\";\"a;b;c\";0), " +
                "S(G!A!V3)=EDITLIST(\"T\";\"C\";\"x;y;z\";2), S(G!A!V4)=YESNO(\"T\";\"C\";0;1)"));
            string text = null;
            double[] n = null;
            int phase = 0;
            AppRun r = AppRun.Start(new[] { "PATH:" + dir }, (a, step) =>
            {
                Scene sc = MainFrm.ActualScene;
                if (Open<EditText>() != null) { Invoke(Open<EditText>(), "OnKeyPress", new KeyPressEventArgs('d')); AppRun.Key(Open<EditText>(), Keys.Return); }
                else if (Open<EditMenu>() != null) Invoke(Find(Open<EditMenu>(), "b"), "OnClick", EventArgs.Empty);
                else if (Open<EditList>() != null) Press(Open<EditList>(), "ibOK");
                else if (Open<EditYesNo>() != null) Press(Open<EditYesNo>(), "ibOK");
                else if (sc != null && sc.Visible && phase++ == 0) ClickLater(sc, "Ask");
                else if (sc != null && sc.Visible)
                {
                    text = sc.MyGlobal.GlobalStrings[1];
                    n = new[] { sc.MyGlobal.GlobalValues[2], sc.MyGlobal.GlobalValues[3], sc.MyGlobal.GlobalValues[4] };
                    AppRun.Key(sc, Keys.Escape);
                }
            });
            Assert.Null(r.Error);
            Assert.Equal("abcd", text);
            Assert.Equal(new double[] { 1, 2, 1 }, n);
        }

        [Fact]
        public void List_ReadsAField_ListDoNextMovesOn()
        {
            string entry = "NAME={0}\nPARAMB={1}\nPRIORITY=0\n";
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", "LIST(\"NAMES.LST\",0)\n" + Scene("MAIN",
                "    ONENTER(S(G!T!V1)=LIST(0;\"NAME\";0), S(G!A!V1)=LIST(0,\"PARAMB\",0), LISTDO(0;\"NEXT\";1), S(G!T!V2)=LIST(0;\"NAME\";0), LISTDO(0;\"PREV\";2), S(G!T!V3)=LIST(0;\"NAME\";0))\n"),
                "NAMES.LST", string.Format(entry, "Beta", 2) + string.Format(entry, "Alpha", 1));
            string[] got = null;
            double b = 0;
            AppRun r = OnMain(dir, sc => { got = new[] { sc.MyGlobal.GlobalStrings[1], sc.MyGlobal.GlobalStrings[2], sc.MyGlobal.GlobalStrings[3] }; b = sc.MyGlobal.GlobalValues[1]; });
            Assert.Null(r.Error);
            Assert.Equal(new[] { "Alpha", "Beta", "Alpha" }, got);
            Assert.Equal(1, b);
        }

        [Fact]
        public void Rise_IsOneOnlyOnTheChangeFromZeroToOne()
        {
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", Scene("MAIN", "    ONENTER(S(G!A!V1)=0, S(G!A!V2)=RISE(0;G!A!V1), S(G!A!V1)=1, " +
                "S(G!A!V3)=RISE(0;G!A!V1), S(G!A!V4)=RISE(0;G!A!V1), S(G!A!V1)=0, S(G!A!V5)=RISE(0;G!A!V1))\n"));
            double[] v = null;
            AppRun r = OnMain(dir, sc => v = sc.MyGlobal.GlobalValues.Skip(2).Take(4).ToArray());
            Assert.Null(r.Error);
            Assert.Equal(new double[] { 0, 1, 0, 0 }, v);
        }

        [Fact]
        public void Errors_UnknownNameMissingParenLinkOutOfRange_FailRestoreScannerAndGoOn()
        {
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", Scene("MAIN", "    ONENTER(S(G!A!V1)=7)\n", "Bad", "S(G!A!V1)=MODBUS(3;\"u16\";1)"));
            List<string> rest = new List<string>();
            bool any = false, link = false;
            double v1 = 0;
            AppRun r = OnMain(dir, sc =>
            {
                Click(sc, "Bad");
                foreach (string f in new[] { "NOSUCH(1)", "LINKTO(\"TWO\"", "MODBUS(3;\"u16\";1)", "LIST(0,\"NAME\",0)" })
                {
                    double v = 0; string t = "";
                    Expression e = new Expression(sc.MyGlobal, null);
                    any |= e.EvalExpression(0, "S(G!A!V1)=" + f, ref v, ref t);
                    link |= e.IsLink();
                    rest.Add(((Scanner)typeof(Expression).GetField("s", Any).GetValue(e)).GetText());
                }
                v1 = sc.MyGlobal.GlobalValues[1];
            });
            Assert.Null(r.Error);
            Assert.True(r.Ended);
            Assert.False(any);
            Assert.False(link);
            Assert.Equal(new[] { "NOSUCH(1)", "LINKTO(\"TWO\"", "MODBUS(3;\"u16\";1)", "LIST(0,\"NAME\",0)" }, rest);
            Assert.Equal(7, v1);
        }
    }
}
