/*
 * Shows a borderless modal on-screen keyboard that edits one string, either with a 6×6 grid of
 * keys (mode 0) or with a 60-key QWERTZ-style layout that shows the typed text (modes 1 and 3) or
 * masks it (modes 2 and 4). OnResize stores the dialog size and offset in the shared MyGlobal.Cfg.
 * ShowEditText reads them, rebuilds every control, labels the keys through SetKeyMapping and
 * blocks in ShowDialog. Key clicks and physical keystrokes both edit MyString. The caller checks
 * the returned DialogResult and then calls GetText.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELDEREN
{
    public partial class EditText : Form
    {
        /// <summary>
        /// Key buttons, indexed by the value each one stores through SetValue. ibN_Click dispatches
        /// on that index, so a key's slot in this array decides its action. Mode 0 fills slots 0 to
        /// 35 and modes 1 to 4 fill slots 0 to 59, which leaves the remaining slots of the 120
        /// empty.
        /// </summary>
        private ImageButton[] ibN = new ImageButton[120];
        /// <summary>
        /// Shared application state passed in by the caller. Its Cfg supplies screen limits, fonts,
        /// language, the button image and the click-sound settings, and OnResize writes the
        /// computed dialog geometry back into it for ShowEditText.
        /// </summary>
        private Global MyGlobal;
        /// <summary>
        /// The text being edited. Every key click and keystroke works on this value, and GetText
        /// returns it after the dialog closes.
        /// </summary>
        private string MyString = "";
        /// <summary>
        /// The value passed to ShowEditText. The cancel button and Escape copy it back into
        /// MyString, so a cancelled edit leaves GetText returning the original text.
        /// </summary>
        private string MyOldString = "";
        /// <summary>
        /// Selects which label set SetKeyMapping writes onto the keys; the shown code uses 0, 1 and
        /// 2. It starts as the caller's AKeyMode and then changes with the Caps, Shift and Mode
        /// keys.
        /// </summary>
        private int KeyMode;
        /// <summary>
        /// Dialog style given to ShowEditText. 0 builds the 36-key grid; 1 and 3 build the 60-key
        /// keyboard with visible text; 2 and 4 build the same keyboard with masked text. 3 and 4
        /// differ from 1 and 2 only in key size and spacing.
        /// </summary>
        private int MyMode;

        /// <summary>
        /// Keeps the shared state and builds the designer components. The visible content of the
        /// dialog is built later, on each ShowEditText call.
        /// </summary>
        public EditText(Global AGlobal)
        {    
            // Assigned before InitializeComponent, because setting ClientSize there can raise
            // OnResize, which reads MyGlobal.Cfg.
            MyGlobal = AGlobal;
            InitializeComponent();

        }

        /// <summary>
        /// Computes the dialog size from the primary screen's working area, capped by the
        /// configured screen size and by fixed limits for each orientation. It also computes the
        /// offsets that centre the dialog. The results go into MyGlobal.Cfg, from which
        /// ShowEditText later positions and sizes the form.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            int SX, SY, L, T, SL, ST;

            // L and T hold the working-area origin. They are kept apart from the centring offsets,
            // so ShowEditText can place the form at origin plus offset.
            L = Screen.PrimaryScreen.WorkingArea.Left;
            T = Screen.PrimaryScreen.WorkingArea.Top;
            SX = Screen.PrimaryScreen.WorkingArea.Width;
            SY = Screen.PrimaryScreen.WorkingArea.Height;
            // The configured ScreenX and ScreenY act as upper bounds, so a smaller configured
            // screen shrinks the dialog even on a larger display.
            if (SX > MyGlobal.Cfg.ScreenX) SX = MyGlobal.Cfg.ScreenX;
            if (SY > MyGlobal.Cfg.ScreenY) SY = MyGlobal.Cfg.ScreenY;
            // A landscape area gets at most 600×360, or 320×240 when it is no wider than 320; a
            // portrait area gets at most 480×450. Example: an 800×600 working area, with larger
            // configured limits, takes the landscape branch and ends at 600×360.
            if (SX > SY)
            {
                // In this branch SX is at most 320, so the first test only matches a width of
                // exactly 320. The height is still capped at 240; for example, 320×300 becomes
                // 320×240.
                if (SX <= 320)
                {
                    if (SX >= 320) SX = 320; // 320*240
                    if (SY >= 240) SY = 240;
                }
                else
                {
                    if (SX >= 600) SX = 600; // 640*480
                    if (SY >= 360) SY = 360;
                }
            }
            else
            {
                // Reached when the area is not wider than it is tall, which includes a square
                // area. For example, 480×640 is capped to 480×450.
                if (SX >= 480) SX = 480; // 240*320
                if (SY >= 450) SY = 450;
            }

            // Centring offsets inside the working area, taken from its full width and height minus
            // the capped size. Example: an 800×600 area with a 600×360 dialog gives SL = 100 and
            // ST = 120.
            SL = (Screen.PrimaryScreen.WorkingArea.Width - SX) / 2;
            ST = (Screen.PrimaryScreen.WorkingArea.Height - SY) / 2;
            // Cfg is rewritten only when the size or the origin differs from the stored values;
            // otherwise the stored offsets OX and OY stay as they are.
            if (SX != MyGlobal.Cfg.X || SY != MyGlobal.Cfg.Y || L != MyGlobal.Cfg.L || T != MyGlobal.Cfg.T)
            {
                MyGlobal.Cfg.X = SX;
                MyGlobal.Cfg.Y = SY;
                MyGlobal.Cfg.L = L;
                MyGlobal.Cfg.T = T;
                MyGlobal.Cfg.OX = SL;
                MyGlobal.Cfg.OY = ST;
            }

            // A value in MainFrm.NewLeft other than −1 replaces the centred horizontal offset, and
            // L is zeroed so that ShowEditText's L + OX equals NewLeft exactly; NewTop does the
            // same vertically. Both overrides apply on every resize, even when the geometry did
            // not change.
            if (MainFrm.NewLeft != -1)
            {
                MyGlobal.Cfg.OX = MainFrm.NewLeft;
                MyGlobal.Cfg.L = 0;
            }
            if (MainFrm.NewTop != -1)
            {
                MyGlobal.Cfg.OY = MainFrm.NewTop;
                MyGlobal.Cfg.T = 0;
            }
        }



        /// <summary>
        /// Rebuilds the dialog for one edit and shows it modally. ATitle and AComment fill the
        /// header lines, AValue is the starting text, Mode picks the layout and AKeyMode the first
        /// label set. The result is OK from the OK button or Return, and Abort from the cancel
        /// button or Escape; the caller then reads the text with GetText.
        /// </summary>
        public DialogResult ShowEditText(string ATitle, string AComment, string AValue, int Mode, int AKeyMode)
        {
            int I, J, L, T, I2, W;

            // White on black. The same pair is passed to every button as both its normal and its
            // selected colours.
            Color cl = Color.White;
            Color cd = Color.Black;
            Color cls = Color.White;
            Color cds = Color.Black;

            // Autoscaling is switched off so that the pixel sizes computed below are used exactly
            // as given.
            AutoScaleMode = AutoScaleMode.None;
            ForeColor = cl;
            BackColor = cd;

            // Uses the geometry stored by OnResize: the working-area origin plus the centring
            // offset, or the MainFrm.NewLeft and NewTop position when those were set.
            Location = new Point(MyGlobal.Cfg.L + MyGlobal.Cfg.OX, MyGlobal.Cfg.T + MyGlobal.Cfg.OY);
            Size = new Size(MyGlobal.Cfg.X, MyGlobal.Cfg.Y);
            // Removes the controls left by any earlier call, so the same form can be shown again
            // in another mode. Every button below is created anew on each call.
            Controls.Clear();
            // Must be set before SetKeyMapping runs at the end of this method, because it chooses
            // the first label set.
            KeyMode = AKeyMode;

            // rahmen
            Panel pb1 = new Panel();
            // The designer code gives the form no border, so four 2-pixel white panels along the
            // left, top, bottom and right edges draw a frame.
            pb1.Location = new Point(0, 0);
            pb1.Size = new Size(2, MyGlobal.Cfg.Y);
            pb1.BackColor = cl;
            Controls.Add(pb1);

            Panel pb2 = new Panel();
            pb2.Location = new Point(0, 0);
            pb2.Size = new Size(MyGlobal.Cfg.X, 2);
            pb2.BackColor = cl;
            Controls.Add(pb2);

            Panel pb3 = new Panel();
            // The bottom strip sits 2 pixels above the lower edge, so it lies fully inside a form
            // of height Cfg.Y.
            pb3.Location = new Point(0, MyGlobal.Cfg.Y - 2);
            pb3.Size = new Size(MyGlobal.Cfg.X, 2);
            pb3.BackColor = cl;
            Controls.Add(pb3);

            Panel pb4 = new Panel();
            pb4.Location = new Point(MyGlobal.Cfg.X - 2, 0);
            pb4.Size = new Size(2, MyGlobal.Cfg.Y);
            pb4.BackColor = cl;
            Controls.Add(pb4);

            // Both copies start as AValue. MyString is edited, and MyOldString is kept for
            // restoring on cancel.
            MyString = AValue;
            MyOldString = AValue;
            // Kept for SetKeyMapping and ibN_Click, which both branch on the mode after this
            // method has built the controls.
            MyMode = Mode;

            // Mode 0 layout: title, comment line, OK at the bottom right, cancel at the bottom
            // left, the text line at y 48, then a 6×6 grid of keys starting at y 70.
            if (MyMode == 0)
            {
                ibTitle = new ImageButton(true, false, null, MyGlobal);
                // The header is 28 pixels narrower than the form: 4 pixels of margin on the left
                // and 24 on the right.
                ibTitle.Size = new Size(MyGlobal.Cfg.X - 20 - 8, 20);
                ibTitle.Location = new Point(4, 4);
                ibTitle.Text = ATitle;
                Text = ATitle;
                ibTitle.SetFont(MyGlobal.Cfg.DialogHeaderFontName, MyGlobal.Cfg.DialogHeaderFontSize, MyGlobal.Cfg.DialogHeaderFontStyle);
                ibTitle.Border = false;
                ibTitle.ImageAlign = "center";
                ibTitle.SetColors(cl, cd, cls, cds);
                Controls.Add(ibTitle);

                ibDetails = new ImageButton(false, false, null, MyGlobal);
                ibDetails.Size = new Size(MyGlobal.Cfg.X - 20 - 8, 20);
                ibDetails.Location = new Point(4, 26);
                ibDetails.Text = AComment;
                ibDetails.SetFont(MyGlobal.Cfg.DialogFontName, MyGlobal.Cfg.DialogFontSize, MyGlobal.Cfg.DialogFontStyle);
                ibDetails.Border = false;
                ibDetails.ImageAlign = "note";
                ibDetails.SetColors(cl, cd, cls, cds);
                Controls.Add(ibDetails);

                ibOK = new ImageButton(true, false, null, MyGlobal);
                ibOK.Size = new Size(40, 20);
                // Placed 4 pixels in from the right and bottom edges. With a 600×360 dialog, the
                // 40×20 button sits at x 556, y 336.
                ibOK.Location = new Point(MyGlobal.Cfg.X - 44, MyGlobal.Cfg.Y - 24);
                ibOK.Text = "OK";
                ibOK.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
                ibOK.Border = true;
                ibOK.SetColors(cl, cd, cls, cds);
                ibOK.Click += new EventHandler(this.ibOK_Click);
                // When Cfg.ButtonImage names a file, the bitmap is looked for first in the SYMBOLS
                // folder under STDPATH and then directly under STDPATH, with each path passed
                // through LINUXFilePath. Every button below repeats this same lookup.
                if (MyGlobal.Cfg.ButtonImage != "")
                {
                    string PictureFile = "";
                    string a = MyGlobal.LINUXFilePath(
                                    MyGlobal.STDPATH + "SYMBOLS\\"
                                    + MyGlobal.Cfg.ButtonImage);
                    if (System.IO.File.Exists(a)) PictureFile = a;
                    else
                    {
                        a = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                        if (System.IO.File.Exists(a)) PictureFile = a;
                    }
                    if (PictureFile != "")
                    {
                        // If the bitmap fails to load, the button keeps no image and keeps its
                        // border, so it still shows as a framed text button. A successful load
                        // removes the border.
                        try
                        {
                            ibOK.MyButtonImage = new Bitmap(PictureFile);
                            ibOK.Border = false;
                        }
                        catch
                        {
                            ibOK.MyButtonImage = null;
                        }
                    }
                }
                this.Controls.Add(ibOK);

                ibAbort = new ImageButton(true, false, null, MyGlobal);
                ibAbort.Size = new Size(40, 20);
                // Mirrors the OK button at the left edge, 4 pixels from the bottom.
                ibAbort.Location = new Point(4, MyGlobal.Cfg.Y - 24);
                ibAbort.Text = "Cancel";
                // Cancel label, replaced by a German short form when Cfg.Language is "GERMAN".
                if (MyGlobal.Cfg.Language == "GERMAN") ibAbort.Text = "Abbr";
                ibAbort.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
                ibAbort.Border = true;
                ibAbort.SetColors(cl, cd, cls, cds);
                ibAbort.Click += new EventHandler(this.ibAbort_Click);
                if (MyGlobal.Cfg.ButtonImage != "")
                {
                    string PictureFile = "";
                    string a = MyGlobal.LINUXFilePath(
                                    MyGlobal.STDPATH + "SYMBOLS\\"
                                    + MyGlobal.Cfg.ButtonImage);
                    if (System.IO.File.Exists(a)) { PictureFile = a; }
                    else
                    {
                        a = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                        if (System.IO.File.Exists(a)) { PictureFile = a; }
                    }
                    if (PictureFile != "")
                    {
                        try
                        {
                            ibAbort.MyButtonImage = new Bitmap(PictureFile);
                            ibAbort.Border = false;
                        }
                        catch
                        {
                            ibAbort.MyButtonImage = null;
                        }
                    }
                }
                this.Controls.Add(ibAbort);

                // Text line that shows the current value. ibN_Click and the keyboard handlers
                // refresh it with SetText after each edit.
                ibString = new ImageButton(false, false, null, MyGlobal);
                ibString.Size = new Size(MyGlobal.Cfg.X - 8, 20);
                ibString.Location = new Point(4, 48);
                ibString.Text = MyString;
                ibString.SetFont(MyGlobal.Cfg.DialogHeaderFontName, MyGlobal.Cfg.DialogHeaderFontSize, MyGlobal.Cfg.DialogHeaderFontStyle);
                ibString.ImageAlign = "center";
                ibString.Border = false;
                ibString.SetColors(cl, cd, cls, cds);
                Controls.Add(ibString);

                // 228 is six keys of 38 pixels, so this offset centres the grid horizontally. The
                // same value is recomputed inside the loop.
                L = (MyGlobal.Cfg.X - 228) / 2;
                W = 70; // start y
                I = 0;
                // Builds 36 keys row by row, with J as the row and I2 as the column, so the key
                // index is I = J*6 + I2. Example with Cfg.X = 600: the offset is (600 − 228)/2 =
                // 186, so key 7 (row 1, column 1) sits at x 224, y 90.
                for (J = 0; J < 6; J++)
                {
                    for (I2 = 0; I2 < 6; I2++)
                    {
                        L = I2 * 38 + (MyGlobal.Cfg.X - 228) / 2;
                        // Rows are 20 pixels apart and the keys are 18 tall, which leaves a
                        // 2-pixel gap between rows.
                        T = J * 20 + 70; // start y
                        ibN[I] = new ImageButton(true, false, null, MyGlobal);
                        ibN[I].Size = new Size(38, 18);
                        ibN[I].Location = new Point(L, T);
                        // Placeholder label. SetKeyMapping replaces it for KeyMode 0, 1 or 2
                        // before the dialog is shown.
                        ibN[I].Text = "XX";
                        ibN[I].ImageAlign = "center";
                        ibN[I].SetFont("Arial", (float)10.0, FontStyle.Regular);
                        ibN[I].Border = true;
                        ibN[I].SetColors(cl, cd, cls, cds);
                        ibN[I].Click += new EventHandler(this.ibN_Click);
                        ibN[I].SetValue(I);
                        if (MyGlobal.Cfg.ButtonImage != "")
                        {
                            string PictureFile = "";
                            string a = MyGlobal.LINUXFilePath(
                                            MyGlobal.STDPATH + "SYMBOLS\\" 
                                            + MyGlobal.Cfg.ButtonImage);
                            if (System.IO.File.Exists(a)) { PictureFile = a; }
                            else
                            {
                                a = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                                if (System.IO.File.Exists(a)) { PictureFile = a; }
                            }
                            if (PictureFile != "")
                            {
                                try
                                {
                                    ibN[I].MyButtonImage = new Bitmap(PictureFile);
                                    ibN[I].Border = false;
                                }
                                catch
                                {
                                    ibN[I].MyButtonImage = null;
                                }
                            }
                        }
                        this.Controls.Add(ibN[I]);
                        I = I + 1;
                    }
                }
            } // mode 0

            // Modes 1 and 2 use the same header parts as mode 0, but with a 40-pixel comment box
            // and larger 60×30 OK and cancel buttons. The text line sits at y 70, with four rows
            // of 15 keys below it.
            if (MyMode == 1 || MyMode == 2)
            {
                ibTitle = new ImageButton(true, false, null, MyGlobal);
                ibTitle.Size = new Size(MyGlobal.Cfg.X - 8, 20);
                ibTitle.Location = new Point(4, 4);
                ibTitle.Text = ATitle;
                Text = ATitle;
                ibTitle.SetFont(MyGlobal.Cfg.DialogHeaderFontName, MyGlobal.Cfg.DialogHeaderFontSize, MyGlobal.Cfg.DialogHeaderFontStyle);
                ibTitle.Border = false;
                ibTitle.ImageAlign = "center";
                ibTitle.SetColors(cl, cd, cls, cds);
                Controls.Add(ibTitle);

                ibDetails = new ImageButton(false, false, null, MyGlobal);
                // Twice the height of the comment line in mode 0, which is why the text line moves
                // down to y 70.
                ibDetails.Size = new Size(MyGlobal.Cfg.X - 8, 40);
                ibDetails.Location = new Point(4, 26);
                ibDetails.Text = AComment;
                ibDetails.SetFont(MyGlobal.Cfg.DialogFontName, MyGlobal.Cfg.DialogFontSize, MyGlobal.Cfg.DialogFontStyle);
                ibDetails.Border = false;
                ibDetails.ImageAlign = "note";
                ibDetails.SetColors(cl, cd, cls, cds);
                Controls.Add(ibDetails);

                ibOK = new ImageButton(true, false, null, MyGlobal);
                ibOK.Size = new Size(60, 30);
                // Placed 4 pixels in from the right and bottom edges. With a 600×360 dialog, the
                // 60×30 button sits at x 536, y 326.
                ibOK.Location = new Point(MyGlobal.Cfg.X - 64, MyGlobal.Cfg.Y - 34);
                ibOK.Text = "OK";
                ibOK.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
                ibOK.Border = true;
                ibOK.SetColors(cl, cd, cls, cds);
                ibOK.Click += new EventHandler(this.ibOK_Click);
                if (MyGlobal.Cfg.ButtonImage != "")
                {
                    string PictureFile = "";
                    string a = MyGlobal.LINUXFilePath(
                                    MyGlobal.STDPATH + "SYMBOLS\\"
                                    + MyGlobal.Cfg.ButtonImage);
                    if (System.IO.File.Exists(a)) { PictureFile = a; }
                    else
                    {
                        a = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                        if (System.IO.File.Exists(a)) { PictureFile = a; }
                    }
                    if (PictureFile != "")
                    {
                        try
                        {
                            ibOK.MyButtonImage = new Bitmap(PictureFile);
                            ibOK.Border = false;
                        }
                        catch
                        {
                            ibOK.MyButtonImage = null;
                        }
                    }
                }
                this.Controls.Add(ibOK);

                ibAbort = new ImageButton(true, false, null, MyGlobal);
                ibAbort.Size = new Size(60, 30);
                ibAbort.Location = new Point(4, MyGlobal.Cfg.Y - 34);
                ibAbort.Text = "Cancel"; if (MyGlobal.Cfg.Language == "GERMAN") ibAbort.Text = "Abbr";
                ibAbort.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
                ibAbort.Border = true;
                ibAbort.SetColors(cl, cd, cls, cds);
                ibAbort.Click += new EventHandler(this.ibAbort_Click);
                if (MyGlobal.Cfg.ButtonImage != "")
                {
                    string PictureFile = "";
                    string a = MyGlobal.LINUXFilePath(
                                    MyGlobal.STDPATH + "SYMBOLS\\"
                                    + MyGlobal.Cfg.ButtonImage);
                    if (System.IO.File.Exists(a)) { PictureFile = a; }
                    else
                    {
                        a = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                        if (System.IO.File.Exists(a)) { PictureFile = a; }
                    }
                    if (PictureFile != "")
                    {
                        try
                        {
                            ibAbort.MyButtonImage = new Bitmap(PictureFile);
                            ibAbort.Border = false;
                        }
                        catch
                        {
                            ibAbort.MyButtonImage = null;
                        }
                    }
                }
                this.Controls.Add(ibAbort);

                ibString = new ImageButton(false, false, null, MyGlobal);
                ibString.Size = new Size(MyGlobal.Cfg.X - 8, 20);
                ibString.Location = new Point(4, 70);
                ibString.Text = MyString;
                ibString.SetFont(MyGlobal.Cfg.DialogHeaderFontName, MyGlobal.Cfg.DialogHeaderFontSize, MyGlobal.Cfg.DialogHeaderFontStyle);
                // Left-aligned here, unlike the centred text line of mode 0.
                ibString.ImageAlign = "left";
                ibString.Border = false;
                ibString.SetColors(cl, cd, cls, cds);
                Controls.Add(ibString);

                I = 0;
                L = 4;
                W = 100; // start y
                for (J = 0; J < 15; J++)
                {
                    L = J * 45 + 4;
                    T = W;
                    ibN[I] = new ImageButton(true, false, null, MyGlobal);
                    ibN[I].Size = new Size(42, 40);
                    ibN[I].Location = new Point(L, T);
                    // Marker label. Keys that SetKeyMapping leaves with this text are hidden.
                    ibN[I].Text = "<XX>";
                    ibN[I].ImageAlign = "center";
                    ibN[I].SetFont("Arial", (float)10.0, FontStyle.Regular);
                    ibN[I].Border = true;
                    ibN[I].SetColors(cl, cd, cls, cds);
                    ibN[I].Click += new EventHandler(this.ibN_Click);
                    ibN[I].SetValue(I);
                    if (MyGlobal.Cfg.ButtonImage != "")
                    {
                        string PictureFile = "";
                        string a = MyGlobal.LINUXFilePath(
                                        MyGlobal.STDPATH + "SYMBOLS\\"
                                        + MyGlobal.Cfg.ButtonImage);
                        if (System.IO.File.Exists(a)) { PictureFile = a; }
                        else
                        {
                            a = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                            if (System.IO.File.Exists(a)) { PictureFile = a; }
                        }
                        if (PictureFile != "")
                        {
                            try
                            {
                                ibN[I].MyButtonImage = new Bitmap(PictureFile);
                                ibN[I].Border = false;
                            }
                            catch
                            {
                                ibN[I].MyButtonImage = null;
                            }
                        }
                    }
                    this.Controls.Add(ibN[I]);
                    I = I + 1;
                }

                // Second row, indices 15 to 29.
                L = 4;
                W = 144; // start y
                for (J = 0; J < 15; J++)
                {
                    L = J * 45 + 4;
                    T = W;
                    ibN[I] = new ImageButton(true, false, null, MyGlobal);
                    ibN[I].Size = new Size(42, 40);
                    ibN[I].Location = new Point(L, T);
                    ibN[I].Text = "<XX>";
                    ibN[I].ImageAlign = "center";
                    ibN[I].SetFont("Arial", (float)10.0, FontStyle.Regular);
                    ibN[I].Border = true;
                    ibN[I].SetColors(cl, cd, cls, cds);
                    ibN[I].Click += new EventHandler(this.ibN_Click);
                    ibN[I].SetValue(I);
                    if (MyGlobal.Cfg.ButtonImage != "")
                    {
                        string PictureFile = "";
                        string a = MyGlobal.LINUXFilePath(
                                        MyGlobal.STDPATH + "SYMBOLS\\"
                                        + MyGlobal.Cfg.ButtonImage);
                        if (System.IO.File.Exists(a)) { PictureFile = a; }
                        else
                        {
                            a = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                            if (System.IO.File.Exists(a)) { PictureFile = a; }
                        }
                        if (PictureFile != "")
                        {
                            try
                            {
                                ibN[I].MyButtonImage = new Bitmap(PictureFile);
                                ibN[I].Border = false;
                            }
                            catch
                            {
                                ibN[I].MyButtonImage = null;
                            }
                        }
                    }
                    this.Controls.Add(ibN[I]);
                    I = I + 1;
                }

                // Third row, indices 30 to 44.
                L = 4;
                W = 188; // start y
                for (J = 0; J < 15; J++)
                {
                    L = J * 45 + 4;
                    T = W;
                    ibN[I] = new ImageButton(true, false, null, MyGlobal);
                    ibN[I].Size = new Size(42, 40);
                    ibN[I].Location = new Point(L, T);
                    ibN[I].Text = "<XX>";
                    ibN[I].ImageAlign = "center";
                    ibN[I].SetFont("Arial", (float)10.0, FontStyle.Regular);
                    ibN[I].Border = true;
                    ibN[I].SetColors(cl, cd, cls, cds);
                    ibN[I].Click += new EventHandler(this.ibN_Click);
                    ibN[I].SetValue(I);
                    if (MyGlobal.Cfg.ButtonImage != "")
                    {
                        string PictureFile = "";
                        string a = MyGlobal.LINUXFilePath(
                                        MyGlobal.STDPATH + "SYMBOLS\\"
                                        + MyGlobal.Cfg.ButtonImage);
                        if (System.IO.File.Exists(a)) { PictureFile = a; }
                        else
                        {
                            a = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                            if (System.IO.File.Exists(a)) { PictureFile = a; }
                        }
                        if (PictureFile != "")
                        {
                            try
                            {
                                ibN[I].MyButtonImage = new Bitmap(PictureFile);
                                ibN[I].Border = false;
                            }
                            catch
                            {
                                ibN[I].MyButtonImage = null;
                            }
                        }
                    }
                    this.Controls.Add(ibN[I]);
                    I = I + 1;
                }

                // Fourth row, indices 45 to 59.
                L = 4;
                W = 232; // start y
                for (J = 0; J < 15; J++)
                {
                    L = J * 45 + 4;
                    T = W;
                    ibN[I] = new ImageButton(true, false, null, MyGlobal);
                    ibN[I].Size = new Size(42, 40);
                    ibN[I].Location = new Point(L, T);
                    ibN[I].Text = "<XX>";
                    ibN[I].ImageAlign = "center";
                    ibN[I].SetFont("Arial", (float)10.0, FontStyle.Regular);
                    ibN[I].Border = true;
                    ibN[I].SetColors(cl, cd, cls, cds);
                    ibN[I].Click += new EventHandler(this.ibN_Click);
                    ibN[I].SetValue(I);
                    if (MyGlobal.Cfg.ButtonImage != "")
                    {
                        string PictureFile = "";
                        string a = MyGlobal.LINUXFilePath(
                                        MyGlobal.STDPATH + "SYMBOLS\\"
                                        + MyGlobal.Cfg.ButtonImage);
                        if (System.IO.File.Exists(a)) { PictureFile = a; }
                        else
                        {
                            a = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                            if (System.IO.File.Exists(a)) { PictureFile = a; }
                        }
                        if (PictureFile != "")
                        {
                            try
                            {
                                ibN[I].MyButtonImage = new Bitmap(PictureFile);
                                ibN[I].Border = false;
                            }
                            catch
                            {
                                ibN[I].MyButtonImage = null;
                            }
                        }
                    }
                    this.Controls.Add(ibN[I]);
                    I = I + 1;
                }
            } // Mode 1 || MOde 2

            // Modes 3 and 4 use the same header parts, buttons and text line as modes 1 and 2;
            // only the key grid differs.
            if (MyMode == 3 || MyMode == 4)
            {
                ibTitle = new ImageButton(true, false, null, MyGlobal);
                ibTitle.Size = new Size(MyGlobal.Cfg.X - 8, 20);
                ibTitle.Location = new Point(4, 4);
                ibTitle.Text = ATitle;
                Text = ATitle;
                ibTitle.SetFont(MyGlobal.Cfg.DialogHeaderFontName, MyGlobal.Cfg.DialogHeaderFontSize, MyGlobal.Cfg.DialogHeaderFontStyle);
                ibTitle.Border = false;
                ibTitle.ImageAlign = "center";
                ibTitle.SetColors(cl, cd, cls, cds);
                Controls.Add(ibTitle);

                ibDetails = new ImageButton(false, false, null, MyGlobal);
                ibDetails.Size = new Size(MyGlobal.Cfg.X - 8, 40);
                ibDetails.Location = new Point(4, 26);
                ibDetails.Text = AComment;
                ibDetails.SetFont(MyGlobal.Cfg.DialogFontName, MyGlobal.Cfg.DialogFontSize, MyGlobal.Cfg.DialogFontStyle);
                ibDetails.Border = false;
                ibDetails.ImageAlign = "note";
                ibDetails.SetColors(cl, cd, cls, cds);
                Controls.Add(ibDetails);

                ibOK = new ImageButton(true, false, null, MyGlobal);
                ibOK.Size = new Size(60, 30);
                ibOK.Location = new Point(MyGlobal.Cfg.X - 64, MyGlobal.Cfg.Y - 34);
                ibOK.Text = "OK";
                ibOK.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
                ibOK.Border = true;
                ibOK.SetColors(cl, cd, cls, cds);
                ibOK.Click += new EventHandler(this.ibOK_Click);
                if (MyGlobal.Cfg.ButtonImage != "")
                {
                    string PictureFile = "";
                    string a = MyGlobal.LINUXFilePath(
                                    MyGlobal.STDPATH + "SYMBOLS\\"
                                    + MyGlobal.Cfg.ButtonImage);
                    if (System.IO.File.Exists(a)) { PictureFile = a; }
                    else
                    {
                        a = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                        if (System.IO.File.Exists(a)) { PictureFile = a; }
                    }
                    if (PictureFile != "")
                    {
                        try
                        {
                            ibOK.MyButtonImage = new Bitmap(PictureFile);
                            ibOK.Border = false;
                        }
                        catch
                        {
                            ibOK.MyButtonImage = null;
                        }
                    }
                }
                this.Controls.Add(ibOK);

                ibAbort = new ImageButton(true, false, null, MyGlobal);
                ibAbort.Size = new Size(60, 30);
                ibAbort.Location = new Point(4, MyGlobal.Cfg.Y - 34);
                ibAbort.Text = "Cancel"; if (MyGlobal.Cfg.Language == "GERMAN") ibAbort.Text = "Abbr";
                ibAbort.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
                ibAbort.Border = true;
                ibAbort.SetColors(cl, cd, cls, cds);
                ibAbort.Click += new EventHandler(this.ibAbort_Click);
                if (MyGlobal.Cfg.ButtonImage != "")
                {
                    string PictureFile = "";
                    string a = MyGlobal.LINUXFilePath(
                                    MyGlobal.STDPATH + "SYMBOLS\\"
                                    + MyGlobal.Cfg.ButtonImage);
                    if (System.IO.File.Exists(a)) { PictureFile = a; }
                    else
                    {
                        a = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                        if (System.IO.File.Exists(a)) { PictureFile = a; }
                    }
                    if (PictureFile != "")
                    {
                        try
                        {
                            ibAbort.MyButtonImage = new Bitmap(PictureFile);
                            ibAbort.Border = false;
                        }
                        catch
                        {
                            ibAbort.MyButtonImage = null;
                        }
                    }
                }
                this.Controls.Add(ibAbort);

                ibString = new ImageButton(false, false, null, MyGlobal);
                ibString.Size = new Size(MyGlobal.Cfg.X - 8, 20);
                ibString.Location = new Point(4, 70);
                ibString.Text = MyString;
                ibString.SetFont(MyGlobal.Cfg.DialogHeaderFontName, MyGlobal.Cfg.DialogHeaderFontSize, MyGlobal.Cfg.DialogHeaderFontStyle);
                ibString.ImageAlign = "left";
                ibString.Border = false;
                ibString.SetColors(cl, cd, cls, cds);
                this.Controls.Add(ibString);

                I = 0;
                L = 4;
                W = 100; // start y

                for (int k = 0; k < 4; k++)
                {
                    for (J = 0; J < 15; J++)
                    {
                        L = J * 35 + 4;
                        T = W;
                        ibN[I] = new ImageButton(true, false, null, MyGlobal);
                        ibN[I].Size = new Size(32, 50);
                        ibN[I].Location = new Point(L, T);
                        ibN[I].Text = "<XX>";
                        ibN[I].ImageAlign = "center";
                        ibN[I].SetFont("Arial", (float)10.0, FontStyle.Regular);
                        ibN[I].Border = true;
                        ibN[I].SetColors(cl, cd, cls, cds);
                        ibN[I].Click += new EventHandler(this.ibN_Click);
                        ibN[I].SetValue(I);
                        if (MyGlobal.Cfg.ButtonImage != "")
                        {
                            string PictureFile = "";
                            string a = MyGlobal.LINUXFilePath(
                                            MyGlobal.STDPATH + "SYMBOLS\\"
                                            + MyGlobal.Cfg.ButtonImage);
                            if (System.IO.File.Exists(a)) { PictureFile = a; }
                            else
                            {
                                a = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                                if (System.IO.File.Exists(a)) { PictureFile = a; }
                            }
                            if (PictureFile != "")
                            {
                                try
                                {
                                    ibN[I].MyButtonImage = new Bitmap(PictureFile);
                                    ibN[I].Border = false;
                                }
                                catch
                                {
                                    ibN[I].MyButtonImage = null;
                                }
                            }
                        }
                        this.Controls.Add(ibN[I]);
                        I = I + 1;
                    } // J
                    // Moves down to the next row: 50 pixels of key height plus a 5-pixel gap.
                    W = W + 55;
                    L = 4;
                } // k
            } // Mode 3 || Mode 4

            // Labels are applied only after every key exists, because SetKeyMapping indexes ibN
            // directly.
            SetKeyMapping();

            // ShowDialog blocks until one of the handlers below closes the form, and timer1 runs
            // only during that time. The DialogResult those handlers set is what this method
            // returns.
            timer1.Enabled = true;
            ShowDialog();
            timer1.Enabled = false;
            return (DialogResult);

        }

        /// <summary>
        /// Writes the labels of the current KeyMode onto the keys of the current MyMode. A key's
        /// label is the text it appends to MyString, while control keys are recognised by index in
        /// ibN_Click, so their labels must stay at the same indices here. This runs at build time
        /// and again whenever Caps, Shift or Mode changes KeyMode.
        /// </summary>
        private void SetKeyMapping()
        {
            // In mode 0, keys 32 to 35 are Caps, CLR, BSP and Mode in every label set, matching
            // the index cases in ibN_Click; only keys 0 to 31 change. A KeyMode other than 0, 1 or
            // 2 leaves the labels unchanged.
            if (MyMode == 0)
            {
                // Upper-case letters, followed by a space and punctuation on keys 26 to 31.
                if (KeyMode == 0) // ABC
                {
                    ibN[0].SetText("A");
                    ibN[1].SetText("B");
                    ibN[2].SetText("C");
                    ibN[3].SetText("D");
                    ibN[4].SetText("E");
                    ibN[5].SetText("F");

                    ibN[6].SetText("G");
                    ibN[7].SetText("H");
                    ibN[8].SetText("I");
                    ibN[9].SetText("J");
                    ibN[10].SetText("K");
                    ibN[11].SetText("L");

                    ibN[12].SetText("M");
                    ibN[13].SetText("N");
                    ibN[14].SetText("O");
                    ibN[15].SetText("P");
                    ibN[16].SetText("Q");
                    ibN[17].SetText("R");

                    ibN[18].SetText("S");
                    ibN[19].SetText("T");
                    ibN[20].SetText("U");
                    ibN[21].SetText("V");
                    ibN[22].SetText("W");
                    ibN[23].SetText("X");

                    ibN[24].SetText("Y");
                    ibN[25].SetText("Z");
                    ibN[26].SetText(" ");
                    ibN[27].SetText("-");
                    ibN[28].SetText(":");
                    ibN[29].SetText(".");

                    ibN[30].SetText(",");
                    ibN[31].SetText("_");
                    ibN[32].SetText("Caps");
                    ibN[33].SetText("CLR");
                    ibN[34].SetText("BSP");
                    ibN[35].SetText("Mode");
                } // A B C
                // Lower-case letters, with the last six character keys switched to symbols.
                if (KeyMode == 1) // abc
                {
                    ibN[0].SetText("a");
                    ibN[1].SetText("b");
                    ibN[2].SetText("c");
                    ibN[3].SetText("d");
                    ibN[4].SetText("e");
                    ibN[5].SetText("f");

                    ibN[6].SetText("g");
                    ibN[7].SetText("h");
                    ibN[8].SetText("i");
                    ibN[9].SetText("j");
                    ibN[10].SetText("k");
                    ibN[11].SetText("l");

                    ibN[12].SetText("m");
                    ibN[13].SetText("n");
                    ibN[14].SetText("o");
                    ibN[15].SetText("p");
                    ibN[16].SetText("q");
                    ibN[17].SetText("r");

                    ibN[18].SetText("s");
                    ibN[19].SetText("t");
                    ibN[20].SetText("u");
                    ibN[21].SetText("v");
                    ibN[22].SetText("w");
                    ibN[23].SetText("x");

                    ibN[24].SetText("y");
                    ibN[25].SetText("z");
                    ibN[26].SetText("!");
                    ibN[27].SetText("$");
                    ibN[28].SetText("%");
                    ibN[29].SetText("&");

                    ibN[30].SetText("(");
                    ibN[31].SetText(")");
                    ibN[32].SetText("Caps");
                    ibN[33].SetText("CLR");
                    ibN[34].SetText("BSP");
                    ibN[35].SetText("Mode");
                } // a b c
                // Digits, brackets and operators, followed by German umlauts, ß and two accent
                // marks.
                if (KeyMode == 2) // 0-9
                {
                    ibN[0].SetText("0");
                    ibN[1].SetText("1");
                    ibN[2].SetText("2");
                    ibN[3].SetText("3");
                    ibN[4].SetText("4");
                    ibN[5].SetText("5");

                    ibN[6].SetText("6");
                    ibN[7].SetText("7");
                    ibN[8].SetText("8");
                    ibN[9].SetText("9");
                    ibN[10].SetText(":");
                    ibN[11].SetText(".");

                    ibN[12].SetText("[");
                    ibN[13].SetText("]");
                    ibN[14].SetText("/");
                    ibN[15].SetText(",");
                    ibN[16].SetText("*");
                    ibN[17].SetText("+");

                    ibN[18].SetText("#");
                    ibN[19].SetText("<");
                    ibN[20].SetText(">");
                    ibN[21].SetText("|");
                    ibN[22].SetText("=");
                    ibN[23].SetText("ä");

                    ibN[24].SetText("ö");
                    ibN[25].SetText("ü");
                    ibN[26].SetText("ß");
                    ibN[27].SetText("Ä");
                    ibN[28].SetText("Ö");
                    ibN[29].SetText("Ü");

                    ibN[30].SetText("`");
                    ibN[31].SetText("´");
                    ibN[32].SetText("Caps");
                    ibN[33].SetText("CLR");
                    ibN[34].SetText("BSP");
                    ibN[35].SetText("Mode");
                } // 0-9
            }

            // The 60-key sets follow a German keyboard arrangement: a top row of digits or
            // symbols, then QWERTZ letter rows. Keys 12 (BSP), 27 (Clr), 42 (Mode), 56 (Shift) and
            // 57 (Caps) are control keys in every set, and the last two keys of each row are
            // hidden placeholders.
            if (MyMode == 1 || MyMode == 2 || MyMode == 3 || MyMode == 4)
            {
                // Upper-case and shifted-symbol set, chosen by Shift or Caps.
                if (KeyMode == 0) // ^1234567890?:
                {
                    ibN[0].SetText("!");
                    ibN[1].SetText("^");
                    ibN[2].SetText("§");
                    ibN[3].SetText("$");
                    ibN[4].SetText("%");
                    ibN[5].SetText("&");
                    ibN[6].SetText("/");
                    ibN[7].SetText("(");
                    ibN[8].SetText(")");
                    ibN[9].SetText("=");
                    ibN[10].SetText("?");
                    ibN[11].SetText(":");
                    ibN[12].SetText("BSP");
                    ibN[13].SetText("<XX>");
                    ibN[14].SetText("<XX>");

                    // The letter rows start at index 15 in German order, so Z is key 20 and Y is
                    // key 45.
                    ibN[15].SetText("Q");
                    ibN[16].SetText("W");
                    ibN[17].SetText("E");
                    ibN[18].SetText("R");
                    ibN[19].SetText("T");
                    ibN[20].SetText("Z");
                    ibN[21].SetText("U");
                    ibN[22].SetText("I");
                    ibN[23].SetText("O");
                    ibN[24].SetText("P");
                    ibN[25].SetText("Ü");
                    ibN[26].SetText("+");
                    ibN[27].SetText("Clr");
                    ibN[28].SetText("<XX>");
                    ibN[29].SetText("<XX>");


                    ibN[30].SetText("A");
                    ibN[31].SetText("S");
                    ibN[32].SetText("D");
                    ibN[33].SetText("F");
                    ibN[34].SetText("G");
                    ibN[35].SetText("H");
                    ibN[36].SetText("J");
                    ibN[37].SetText("K");
                    ibN[38].SetText("L");
                    ibN[39].SetText("Ö");
                    ibN[40].SetText("Ä");
                    ibN[41].SetText("#");
                    ibN[42].SetText("Mode");
                    ibN[43].SetText("<XX>");
                    ibN[44].SetText("<XX>");

                    ibN[45].SetText("Y");
                    ibN[46].SetText("X");
                    ibN[47].SetText("C");
                    ibN[48].SetText("V");
                    ibN[49].SetText("B");
                    ibN[50].SetText("N");
                    ibN[51].SetText("M");
                    ibN[52].SetText(",");
                    ibN[53].SetText(".");
                    ibN[54].SetText("-");
                    ibN[55].SetText(" ");
                    ibN[56].SetText("Shift");
                    ibN[57].SetText("Caps");
                    ibN[58].SetText("<XX>");
                    ibN[59].SetText("<XX>");

                    // Hides each key still labelled "<XX>" and shows all others, so keys hidden by
                    // one set reappear in the next. Labels longer than one character (BSP, Clr,
                    // Mode, Shift, Caps) get an 8-point font and single characters get 10-point.
                    // The same loop follows each set.
                    for (int i = 0; i < 60; i++)
                    {
                        if (ibN[i].Text == "<XX>") ibN[i].Visible = false;
                        else ibN[i].Visible = true;
                        if (ibN[i].Text.Length > 1) ibN[i].SetFont("Arial", (float)8.0, FontStyle.Regular);
                        else ibN[i].SetFont("Arial", (float)10.0, FontStyle.Regular);
                    }
                } // ^1234567890?:
                // Lower-case set with digits on the top row. Shift, Caps and Mode return to this
                // set when they are released.
                if (KeyMode == 1) // 1234567890/:
                {
                    ibN[0].SetText("1");
                    ibN[1].SetText("2");
                    ibN[2].SetText("3");
                    ibN[3].SetText("4");
                    ibN[4].SetText("5");
                    ibN[5].SetText("6");
                    ibN[6].SetText("7");
                    ibN[7].SetText("8");
                    ibN[8].SetText("9");
                    ibN[9].SetText("0");
                    ibN[10].SetText("/");
                    ibN[11].SetText(":");
                    ibN[12].SetText("BSP");
                    ibN[13].SetText("<XX>");
                    ibN[14].SetText("<XX>");

                    ibN[15].SetText("q");
                    ibN[16].SetText("w");
                    ibN[17].SetText("e");
                    ibN[18].SetText("r");
                    ibN[19].SetText("t");
                    ibN[20].SetText("z");
                    ibN[21].SetText("u");
                    ibN[22].SetText("i");
                    ibN[23].SetText("o");
                    ibN[24].SetText("p");
                    ibN[25].SetText("ü");
                    ibN[26].SetText("+");
                    ibN[27].SetText("Clr");
                    ibN[28].SetText("<XX>");
                    ibN[29].SetText("<XX>");


                    ibN[30].SetText("a");
                    ibN[31].SetText("s");
                    ibN[32].SetText("d");
                    ibN[33].SetText("f");
                    ibN[34].SetText("g");
                    ibN[35].SetText("h");
                    ibN[36].SetText("j");
                    ibN[37].SetText("k");
                    ibN[38].SetText("l");
                    ibN[39].SetText("ö");
                    ibN[40].SetText("ä");
                    ibN[41].SetText("#");
                    ibN[42].SetText("Mode");
                    ibN[43].SetText("<XX>");
                    ibN[44].SetText("<XX>");

                    ibN[45].SetText("y");
                    ibN[46].SetText("x");
                    ibN[47].SetText("c");
                    ibN[48].SetText("v");
                    ibN[49].SetText("b");
                    ibN[50].SetText("n");
                    ibN[51].SetText("m");
                    ibN[52].SetText(",");
                    ibN[53].SetText(".");
                    ibN[54].SetText("-");
                    ibN[55].SetText(" ");
                    ibN[56].SetText("Shift");
                    ibN[57].SetText("Caps");
                    ibN[58].SetText("<XX>");
                    ibN[59].SetText("<XX>");

                    for (int i = 0; i < 60; i++)
                    {
                        if (ibN[i].Text == "<XX>") ibN[i].Visible = false;
                        else ibN[i].Visible = true;
                        if (ibN[i].Text.Length > 1) ibN[i].SetFont("Arial", (float)8.0, FontStyle.Regular);
                        else ibN[i].SetFont("Arial", (float)10.0, FontStyle.Regular);
                    }
                } // 1234567890/:

                // Symbol set reached with the Mode key. Only the top row and the control keys
                // remain; all other keys are hidden.
                if (KeyMode == 2) // @²³€{[]}\|:
                {
                    ibN[0].SetText("@");
                    ibN[1].SetText("²");
                    ibN[2].SetText("³");
                    ibN[3].SetText("€");
                    ibN[4].SetText("{");
                    ibN[5].SetText("[");
                    ibN[6].SetText("]");
                    ibN[7].SetText("}");
                    // An escaped backslash, so this key shows and appends a single backslash.
                    ibN[8].SetText("\\");
                    ibN[9].SetText("|");
                    ibN[10].SetText(":");
                    ibN[11].SetText("<XX>");
                    ibN[12].SetText("BSP");
                    ibN[13].SetText("<XX>");
                    ibN[14].SetText("<XX>");

                    // The whole second row except Clr is hidden in this set.
                    ibN[15].SetText("<XX>");
                    ibN[16].SetText("<XX>");
                    ibN[17].SetText("<XX>");
                    ibN[18].SetText("<XX>");
                    ibN[19].SetText("<XX>");
                    ibN[20].SetText("<XX>");
                    ibN[21].SetText("<XX>");
                    ibN[22].SetText("<XX>");
                    ibN[23].SetText("<XX>");
                    ibN[24].SetText("<XX>");
                    ibN[25].SetText("<XX>");
                    ibN[26].SetText("<XX>");
                    ibN[27].SetText("Clr");
                    ibN[28].SetText("<XX>");
                    ibN[29].SetText("<XX>");


                    ibN[30].SetText("<XX>");
                    ibN[31].SetText("<XX>");
                    ibN[32].SetText("<XX>");
                    ibN[33].SetText("<XX>");
                    ibN[34].SetText("<XX>");
                    ibN[35].SetText("<XX>");
                    ibN[36].SetText("<XX>");
                    ibN[37].SetText("<XX>");
                    ibN[38].SetText("<XX>");
                    ibN[39].SetText("<XX>");
                    ibN[40].SetText("<XX>");
                    ibN[41].SetText("<XX>");
                    ibN[42].SetText("Mode");
                    ibN[43].SetText("<XX>");
                    ibN[44].SetText("<XX>");

                    ibN[45].SetText("<XX>");
                    ibN[46].SetText("<XX>");
                    ibN[47].SetText("<XX>");
                    ibN[48].SetText("<XX>");
                    ibN[49].SetText("<XX>");
                    ibN[50].SetText("<XX>");
                    ibN[51].SetText("<XX>");
                    ibN[52].SetText("<XX>");
                    ibN[53].SetText("<XX>");
                    ibN[54].SetText("<XX>");
                    ibN[55].SetText("<XX>");
                    ibN[56].SetText("Shift");
                    ibN[57].SetText("Caps");
                    ibN[58].SetText("<XX>");
                    ibN[59].SetText("<XX>");

                    for (int i = 0; i < 60; i++)
                    {
                        if (ibN[i].Text == "<XX>") ibN[i].Visible = false;
                        else ibN[i].Visible = true;
                        if (ibN[i].Text.Length > 1) ibN[i].SetFont("Arial", (float)8.0, FontStyle.Regular);
                        else ibN[i].SetFont("Arial", (float)10.0, FontStyle.Regular);
                    }
                } // @²³€{[]}\|:
            }
        }


        /// <summary>
        /// Closes with OK and leaves MyString as edited; ShowDialog in ShowEditText then returns
        /// this result.
        /// </summary>
        private void ibOK_Click(object sender, EventArgs e)
        {
            // The click sound plays only when Cfg.DoClick is set. Every handler below starts the
            // same way.
            if (MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);

            // Setting DialogResult on a modal form already ends ShowDialog; Close follows it.
            DialogResult = DialogResult.OK;
            Close();
        }
        /// <summary>
        /// Restores the value the dialog opened with, then closes with Abort, so GetText returns
        /// the original text.
        /// </summary>
        private void ibAbort_Click(object sender, EventArgs e)
        {
            if (MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);

            // This undoes every edit made since ShowEditText, including clears and backspaces.
            MyString = MyOldString;
            DialogResult = DialogResult.Abort;
            Close();
        }

        /// <summary>
        /// Handles a click on any key. The key's stored index, not its label, selects the action,
        /// and character keys append their current label, so the same key adds different text
        /// depending on the label set. The branch taken depends on MyMode.
        /// </summary>
        private void ibN_Click(object sender, EventArgs e)
        {
            int I;
            // Only the keys created in ShowEditText attach this handler, so the sender is always
            // one of ibN.
            ImageButton IBSender = (ImageButton)sender;

            if (MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);

            if (MyMode == 0)
            {
                // DblValue gives back the index that SetValue stored when the key was created.
                I = (int)IBSender.DblValue;
                switch (I)
                {
                    // Cases 0 to 31 append the label. For example, key 0 appends "A" in KeyMode 0,
                    // "a" in KeyMode 1 and "0" in KeyMode 2.
                    case 0:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 1:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 2:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 3:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 4:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 5:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 6:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 7:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 8:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 9:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 10:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 11:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 12:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 13:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 14:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 15:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 16:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 17:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 18:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 19:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 20:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 21:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 22:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 23:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 24:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 25:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 26:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 27:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 28:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 29:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 30:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 31:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    // Switches between upper case (0) and lower case (1); from the digit set (2)
                    // it returns to upper case. The labels are rewritten at once.
                    case 32: // Caps
                        {
                            if (KeyMode == 0)
                            {
                                KeyMode = 1;
                            }
                            else if (KeyMode == 1)
                            {
                                KeyMode = 0;
                            }
                            else if (KeyMode == 2)
                            {
                                KeyMode = 0;
                            }
                            SetKeyMapping();
                            break;
                        }
                    // Empties the text.
                    case 33: // CLR
                        {
                            MyString = "";
                            break;
                        }
                    case 34: // BSP
                        {
                            // Removes the last character. A string of one or no characters becomes
                            // empty, which also keeps Substring from receiving a negative length.
                            // Example: "AB" becomes "A", and "A" becomes "".
                            if (MyString.Length > 1) MyString = MyString.Substring(0, MyString.Length - 1);
                            else MyString = "";
                            break;
                        }
                    case 35: // Mode
                        {
                            // Cycles through the three label sets: 0 → 1 → 2 → 0.
                            KeyMode = (KeyMode + 1) % 3;
                            SetKeyMapping();
                            break;
                        }
                }
                // In mode 0 the text line shows the full edited value.
                ibString.SetText(MyString);
            }

            // Modes 1 and 3 show the text in clear. Keys 12, 27, 42, 56 and 57 are control keys;
            // every other key appends its label.
            if (MyMode == 1 || MyMode == 3)
            {
                I = (int)IBSender.DblValue;
                switch (I)
                {
                    // Appends the label. For key 0 that is "!" in KeyMode 0, "1" in KeyMode 1 and
                    // "@" in KeyMode 2.
                    case 0:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 1:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 2:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 3:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 4:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 5:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 6:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 7:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 8:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 9:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 10:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 11:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 12:
                        {
                            // Backspace, with the same handling of one-character and empty text as
                            // in mode 0.
                            if (MyString.Length > 1) MyString = MyString.Substring(0, MyString.Length - 1);
                            else MyString = "";
                            break;
                        }
                    case 13:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 14:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 15:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 16:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 17:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 18:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 19:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 20:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 21:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 22:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 23:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 24:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 25:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 26:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 27:
                        {
                            // Clr empties the text.
                            MyString = "";
                            break;
                        }
                    case 28:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 29:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }

                    case 30:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 31:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 32:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 33:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 34:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 35:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 36:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 37:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 38:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 39:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 40:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 41:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 42:
                        {
                            // Toggles the symbol set. When Mode is already selected it returns to
                            // lower case (1); otherwise it selects itself and switches to set 2.
                            // Shift and Caps are deselected in both cases, so at most one of the
                            // three modifier keys stays highlighted.
                            if (ibN[42].IsSelected)
                            {
                                ibN[56].SetSelected(false);
                                ibN[57].SetSelected(false);
                                ibN[42].SetSelected(false);
                                KeyMode = 1;
                            }
                            else
                            {
                                ibN[56].SetSelected(false);
                                ibN[57].SetSelected(false);
                                ibN[42].SetSelected(true);
                                KeyMode = 2;
                            }
                            SetKeyMapping();
                            break;
                        }
                    case 43:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 44:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }

                    case 45:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 46:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 47:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 48:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 49:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 50:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 51:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 52:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 53:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 54:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 55:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 56: // shift
                        {
                            // Shift toggles its own selection and clears Mode and Caps. Selected
                            // means upper case (0); otherwise lower case (1). The release after
                            // the next key happens below the switch.
                            IBSender.SetSelected(!IBSender.IsSelected);
                            ibN[42].SetSelected(false);
                            ibN[57].SetSelected(false);
                            if (IBSender.IsSelected)
                                KeyMode = 0;
                            else
                                KeyMode = 1;
                            SetKeyMapping();
                            break;
                        }
                    case 57: // caps
                        {
                            // Caps clears Mode and Shift and toggles itself. Unlike Shift it is
                            // not released after a keystroke, so upper case stays until Caps is
                            // pressed again.
                            ibN[42].SetSelected(false);
                            ibN[56].SetSelected(false);
                            IBSender.SetSelected(!IBSender.IsSelected);
                            if (IBSender.IsSelected)
                                KeyMode = 0;
                            else
                                KeyMode = 1;
                            SetKeyMapping();
                            break;
                        }
                    case 58:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 59:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                }
                // The display is refreshed after every key, including modifier keys that leave the
                // text unchanged.
                ibString.SetText(MyString);
                // Makes Shift one-shot: after any other key, a selected Shift is released and
                // lower case comes back. Example: Shift, then key 30, appends "A" and switches the
                // keys back to "a"; with Caps instead, the next letter is also upper case.
                if (IBSender.DblValue != 56 && ibN[56].IsSelected)
                {
                    ibN[56].SetSelected(false);
                    KeyMode = 1;
                    SetKeyMapping();
                }
            }
            // Modes 2 and 4 work exactly like modes 1 and 3, except that the text line never shows
            // the typed characters.
            if (MyMode == 2 || MyMode == 4)
            {
                I = (int)IBSender.DblValue;
                switch (I)
                {
                    // Appends the label, as in modes 1 and 3.
                    case 0:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 1:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 2:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 3:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 4:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 5:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 6:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 7:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 8:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 9:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 10:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 11:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 12:
                        {
                            // Backspace, handled as in the other modes.
                            if (MyString.Length > 1) MyString = MyString.Substring(0, MyString.Length - 1);
                            else MyString = "";
                            break;
                        }
                    case 13:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 14:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 15:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 16:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 17:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 18:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 19:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 20:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 21:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 22:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 23:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 24:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 25:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 26:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 27:
                        {
                            // Clr empties the text.
                            MyString = "";
                            break;
                        }
                    case 28:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 29:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }

                    case 30:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 31:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 32:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 33:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 34:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 35:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 36:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 37:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 38:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 39:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 40:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 41:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 42:
                        {
                            // Mode key, handled as in modes 1 and 3.
                            if (ibN[42].IsSelected)
                            {
                                ibN[56].SetSelected(false);
                                ibN[57].SetSelected(false);
                                ibN[42].SetSelected(false);
                                KeyMode = 1;
                            }
                            else
                            {
                                ibN[56].SetSelected(false);
                                ibN[57].SetSelected(false);
                                ibN[42].SetSelected(true);
                                KeyMode = 2;
                            }
                            SetKeyMapping();
                            break;
                        }
                    case 43:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 44:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }

                    case 45:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 46:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 47:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 48:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 49:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 50:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 51:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 52:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 53:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 54:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 55:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 56: // shift
                        {
                            // Shift, handled as in modes 1 and 3.
                            IBSender.SetSelected(!IBSender.IsSelected);
                            ibN[42].SetSelected(false);
                            ibN[57].SetSelected(false);
                            if (IBSender.IsSelected)
                                KeyMode = 0;
                            else
                                KeyMode = 1;
                            SetKeyMapping();
                            break;
                        }
                    case 57: // caps
                        {
                            // Caps, handled as in modes 1 and 3.
                            ibN[42].SetSelected(false);
                            ibN[56].SetSelected(false);
                            IBSender.SetSelected(!IBSender.IsSelected);
                            if (IBSender.IsSelected)
                                KeyMode = 0;
                            else
                                KeyMode = 1;
                            SetKeyMapping();
                            break;
                        }
                    case 58:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                    case 59:
                        {
                            MyString = MyString + IBSender.Text;
                            break;
                        }
                }
                // A fixed mask replaces the text, so neither the content nor its length is shown;
                // MyString still holds the full value.
                ibString.SetText("****");
                // One-shot release of Shift, as in modes 1 and 3.
                if (IBSender.DblValue != 56 && ibN[56].IsSelected)
                {
                    ibN[56].SetSelected(false);
                    KeyMode = 1;
                    SetKeyMapping();
                }
            }
        }



        /// <summary>
        /// Returns the current text: the edited value after OK, or the original AValue after the
        /// cancel button or Escape.
        /// </summary>
        public string GetText()
        {
            return (MyString);
        }
        private void timer1_Tick(object sender, EventArgs e)
        {

        }

        private void EditText_Closed(object sender, EventArgs e)
        {
            timer1.Enabled = false;
        }

        /// <summary>
        /// Appends each character typed on a physical keyboard. KeyPreview, set in the designer
        /// code, lets the form receive keys before its child controls. Keys handled in
        /// EditText_KeyDown set SuppressKeyPress, so Return, Escape, Backspace and Delete never
        /// arrive here as characters.
        /// </summary>
        private void EditText_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);

            MyString = MyString + e.KeyChar;
            // Modes 2 and 4 mask the display, here with three asterisks; other modes show the full
            // text.
            if (MyMode == 2 || MyMode == 4) ibString.SetText("***");
            else ibString.SetText(MyString);
        }

        /// <summary>
        /// Gives the physical Escape, Return, Backspace and Delete keys the same effect as cancel,
        /// OK, BSP and Clr. Each one sets SuppressKeyPress so that the key does not also raise
        /// KeyPress, which would append its control character to MyString.
        /// </summary>
        private void EditText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
                // Same as the cancel button: the original text is restored and Abort is returned.
                MyString = MyOldString;
                DialogResult = DialogResult.Abort;
                Close();
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Return)
            {
                if (MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
                // Same as the OK button: the edited text is kept.
                DialogResult = DialogResult.OK;
                Close();
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Back)
            {
                if (MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
                // Same backspace rule as the on-screen key: "AB" becomes "A", and a single
                // character or empty text becomes "".
                if (MyString.Length > 1) MyString = MyString.Substring(0, MyString.Length - 1);
                else MyString = "";
                if (MyMode == 2 || MyMode == 4) ibString.SetText("***");
                else ibString.SetText(MyString);
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Delete)
            {
                if (MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
                // Delete clears the whole text, like Clr and CLR.
                MyString = "";
                if (MyMode == 2 || MyMode == 4) ibString.SetText("***");
                else ibString.SetText(MyString);
                e.SuppressKeyPress = true;
            }
        }
    }
}
