/*
 * Drives the running program through AppRun and checks what its scenes paint by copying a form's
 * area from the screen and probing its pixels. Both tests use one scene script with a text
 * element, a slider bound to a global value and a list-aligned push button. The first test changes
 * the slider's global value between probe ticks and answers the quit prompt. The second feeds
 * mouse events straight into the list button and reads back the row it selected.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WELDEREN.Tests
{
    public class PaintTests
    {
        const string Scenes =
            "SCENE_START(\"MAIN\")\n    TEMPLATE(\"NONE\")\n    CAPTION(\"Hello\")\n    LINKBACK(\"RESIENDAPP\")\n" +
            "    ENTRY_START(\"+\")\n        TYP(TEXT)\n        POS(20,80,300,50)\n        FONT(\"Arial\",20,BOLD)\n" +
            "        FONTCOLOR(YELLOW)\n        BACKCOLOR(BLUE)\n        CAPTION(\"Text\")\n    ENTRY_END\n" +
            "    ENTRY_START(\"+\")\n        TYP(SLIDERBUTTON)\n        POS(20,150,300,40)\n        BORDERX(10)\n" +
            "        FORECOLOR(GREEN)\n        EXPRESSION(G!A!V1)\n    ENTRY_END\n" +
            "    ENTRY_START(\"+\")\n        TYP(PUSHBUTTON)\n        ALIGN(LIST)\n        POS(340,80,200,120)\n" +
            "        CAPTION(\"one\\ntwo\\nthree\")\n    ENTRY_END\n" +
            "SCENE_END\n";

        static Bitmap Screen(Form f)
        {
            // The copy starts at the client origin but is sized by the form's full Width and
            // Height, so probe coordinates are client coordinates. The form must be shown and
            // uncovered for the pixels to be its own.
            Bitmap b = new Bitmap(f.Width, f.Height);
            using (Graphics g = Graphics.FromImage(b)) g.CopyFromScreen(f.PointToScreen(Point.Empty), Point.Empty, b.Size);
            return b;
        }

        /// <summary>
        /// Compares by ToArgb, so a named colour and a read pixel of the same value match. It
        /// returns on the first hit, and false for an empty rectangle.
        /// </summary>
        static bool Has(Bitmap b, Rectangle r, Color c)
        {
            for (int x = r.Left; x < r.Right; x++)
                for (int y = r.Top; y < r.Bottom; y++)
                    if (b.GetPixel(x, y).ToArgb() == c.ToArgb()) return true;
            return false;
        }

        static void Mouse(Control c, string on, int x, int y)
        {
            // Invokes the protected Control handler by reflection, for example "OnMouseDown", so
            // the control's overrides and handlers run without real input. A misspelt name makes
            // GetMethod return null and Invoke throw.
            typeof(Control).GetMethod(on, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        // Job 7: the caption, a text element in its colours at its POS, a slider bar following the value;
        // then Esc asks through EditYesNo, whose texts and buttons are drawn.
        [Fact]
        public void Scene_DrawsCaptionElementsAndSliderBar_QuitPromptDrawn()
        {
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", Scenes);
            bool caption = false, text = false, bar30 = false, bar80 = false, prompt = false;
            AppRun r = AppRun.Start(new[] { "PATH:" + dir }, (a, step) =>
            {
                EditYesNo yn = Application.OpenForms.OfType<EditYesNo>().FirstOrDefault();
                if (yn != null)
                {
                    Bitmap p = Screen(yn);
                    // Each of the four buttons must show both white and black pixels within its
                    // Bounds, which are client coordinates as Screen needs.
                    prompt = yn.Controls.OfType<ImageButton>().Count() == 4 &&
                        yn.Controls.OfType<ImageButton>().All(b => Has(p, b.Bounds, Color.White) && Has(p, b.Bounds, Color.Black));
                    yn.DialogResult = DialogResult.OK;
                    return;
                }
                Scene sc = MainFrm.ActualScene;
                if (sc == null) return;
                Bitmap s = Screen(sc);
                caption = Has(s, new Rectangle(0, 0, 100, 30), Color.White);
                // The pixel at (22,82) lies just inside POS(20,80,…) and must be the blue
                // background. FromArgb is used because GetPixel gives unnamed colours, and Color
                // equality against Color.Blue would fail.
                text = s.GetPixel(22, 82) == Color.FromArgb(0, 0, 255) && Has(s, new Rectangle(20, 80, 300, 50), Color.FromArgb(255, 255, 0));
                // The slider's bar runs from x 30 to 310 (BORDERX 10): green up to its value.
                Func<int, Color> at = pc => s.GetPixel(30 + 280 * pc / 100, 170);
                // On the first tick bar30 is false and the value is only set to 30 afterwards, so
                // this check passes on a later tick: at(20) is x 86 and must be green, at(50) is x
                // 170 and still black. Then the value becomes 80, and at(70), x 226, must turn
                // green.
                if (!bar30) bar30 = at(20) == Color.FromArgb(0, 128, 0) && at(50) == Color.FromArgb(0, 0, 0);
                else bar80 = at(70) == Color.FromArgb(0, 128, 0);
                sc.MyGlobal.GlobalValues[1] = bar30 ? 80 : 30;
                if (bar80 || step > 50) AppRun.Key(sc, Keys.Escape);
            }, 60000);
            Assert.Null(r.Error);
            Assert.True(r.Ended);
            Assert.True(caption, "caption");
            Assert.True(text, "text element");
            Assert.True(bar30, "slider at 30");
            Assert.True(bar80, "slider at 80");
            Assert.True(prompt, "quit prompt");
        }

        [Fact]
        public void ListElement_ClickOnSecondRow_SetsValueToThatRow()
        {
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", Scenes.Replace("RESIENDAPP", "RESIEXITAPP"));
            double value = -1, dbl = -1;
            AppRun r = AppRun.Start(new[] { "PATH:" + dir }, (a, step) =>
            {
                Scene sc = MainFrm.ActualScene;
                if (sc == null || step < 3) return;
                ImageButton l = sc.Controls.OfType<ImageButton>().First(b => b.Text.StartsWith("one"));
                // Half a row past the top border is the middle of the second row, index 1: with
                // ListHeigth 20 and BorderY 0, y is 30.
                int y = l.BorderY + (int)(l.ListHeigth * 1.5);
                Mouse(l, "OnMouseDown", 10, y);
                Mouse(l, "OnMouseUp", 10, y);
                Mouse(l, "OnMouseClick", 10, y);
                dbl = l.DblValue;
                value = l.entry.ActualValue;
                AppRun.Key(sc, Keys.Escape);
            });
            Assert.Null(r.Error);
            Assert.Equal(1, dbl);
            Assert.Equal(1, value);
        }
    }
}
