/*
 * Shows a modal dialog for editing one number within a range, and hands the caller a DialogResult
 * plus the value through GetFloat. The number can be typed on the physical keyboard, entered on a
 * sixteen-key on-screen keypad, or stepped with two auto-repeating up and down buttons. OnResize
 * works out the dialog size and position and stores them in the shared MyGlobal.Cfg, which
 * ShowEditFloat reads when it builds all controls from scratch. Entered text is kept in ibNumber
 * while MyMode is 1, and is parsed back into MyNumber only when OK, Return or a step button needs
 * the value. With code number 1 the digits are masked, and one X is shown per key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Windows;
using System.Reflection;
using System.Media;
using System.Resources;
using System.Timers;
using System.Management;

namespace WELDEREN
{
    /// <summary>
    /// Borderless dialog for editing a number. The value lives in MyNumber, typed text lives in
    /// ibNumber.Text, and MyMode records which of the two is current.
    /// </summary>
    public class EditFloat : System.Windows.Forms.Form
    {
        /// <summary>
        /// Buttons are created anew on every ShowEditFloat call after Controls.Clear, so these
        /// fields always point at the controls of the latest call.
        /// </summary>
        private ImageButton ibAbort;
        private ImageButton ibOK;
        private ImageButton ibTitle;
        private ImageButton ibDetails;
        private ImageButton ibNumber;
        private ImageButton ibCodeNumber;
        /// <summary>
        /// Holds the increase button, created only when the code number is 0. Its timer ticks, not
        /// Click, drive stepping.
        /// </summary>
        private ImageButton ibNumP;
        /// <summary>
        /// Holds the decrease button. It mirrors ibNumP and is also created only when the code
        /// number is 0.
        /// </summary>
        private ImageButton ibNumM;

        /// <summary>
        /// Current value, kept inside MyMin..MyMax by ShowNumber. Typed text reaches it only
        /// through ConvertString2Float.
        /// </summary>
        Double MyNumber;
        /// <summary>
        /// Value passed to ShowEditFloat. OnResize writes it back into ibNumber, unformatted,
        /// whenever the stored geometry changes.
        /// </summary>
        Double MyOldNumber;
        Double MyMin;
        Double MyMax;
        /// <summary>
        /// Step per timer tick. From the twentieth tick onward the step handlers add ten times this
        /// amount.
        /// </summary>
        Double MyIncDec;
        /// <summary>
        /// 0 means ibNumber shows the formatted MyNumber, and the next keypad key clears it first.
        /// 1 means ibNumber holds typed text that must be parsed before it is used.
        /// </summary>
        int MyMode;
        /// <summary>
        /// Code number given to ShowEditFloat. 1 masks entry and hides ibNumber. 0 adds the step
        /// buttons. Any other value gives neither the step buttons nor the mask.
        /// </summary>
        int MyCode;
        public bool ResizeIt;
        /// <summary>
        /// Keypad buttons in a 4 by 4 grid. Index i sits in column i % 4 and row i / 4, and its
        /// MyValue is set after the layout branch.
        /// </summary>
        ImageButton[] ibN = new ImageButton[16];
        /// <summary>
        /// Format string used by ShowNumber when it turns MyNumber into display text.
        /// </summary>
        string MyFormat;
        /// <summary>
        /// Shared settings object. Layout, fonts, colours, sounds and language are all read from
        /// MyGlobal.Cfg, and OnResize writes geometry back into it.
        /// </summary>
        private Global MyGlobal;
        private System.ComponentModel.IContainer components;


        /// <summary>
        /// Only stores the settings object and builds the bare form. ShowEditFloat must be called
        /// to create the controls and show the dialog.
        /// </summary>
        public EditFloat(Global AGlobal)
        {
            MyGlobal = AGlobal;
            InitializeComponent();
        }

        /// <summary>
        /// Chooses the dialog size from the primary screen's working area. The area is first capped
        /// by Cfg.ScreenX and ScreenY, then clamped by orientation. The size is centred and the
        /// result stored in Cfg. For example, a 1024x768 area with ScreenX 800 and ScreenY 600
        /// becomes 800x600. That is landscape and wider than 320, so it is clamped to 400x350,
        /// giving OX (1024-400)/2 = 312 and OY (768-350)/2 = 209.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            int MyWidth;
            int MyHeight;
            int MyLeft;
            int MyTop;
            int MyLeftM;
            int MyTopM;

            base.OnResize(e);
            MyLeft = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Left;
            MyTop = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Top;
            MyWidth = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
            MyHeight = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
            // The configured screen size caps the working area before any orientation rule
            // applies.
            if (MyWidth > MyGlobal.Cfg.ScreenX)
            {
                MyWidth = MyGlobal.Cfg.ScreenX;
            }
            if (MyHeight > MyGlobal.Cfg.ScreenY)
            {
                MyHeight = MyGlobal.Cfg.ScreenY;
            }

            // Landscape areas wider than 320 get at most 400x350. A width of up to 320 stays as it
            // is, with the height capped at 240. Portrait areas use the same limits with width and
            // height swapped.
            if (MyWidth > MyHeight)
            {
                if (MyWidth <= 320)
                {
                    if (MyWidth >= 320) MyWidth = 320;
                    if (MyHeight >= 240) MyHeight = 240;
                }
                else
                {
                    if (MyWidth >= 400) MyWidth = 400;
                    if (MyHeight >= 350) MyHeight = 350;
                }
            }
            else
            {
                if (MyWidth <= 240)
                {
                    if (MyWidth >= 240) MyWidth = 240;
                    if (MyHeight >= 320) MyHeight = 320;
                }
                else
                {
                    if (MyWidth >= 350) MyWidth = 350;
                    if (MyHeight >= 400) MyHeight = 400;
                }
            }

            // Centring offsets use the full working area, not the capped width, so the dialog is
            // centred on the real screen.
            MyLeftM = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - MyWidth) / 2;
            MyTopM = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - MyHeight) / 2;

            // Geometry is written to Cfg only when something differs from what is stored.
            // ShowEditFloat later places the form at L+OX, T+OY with size X by Y.
            if (MyWidth != MyGlobal.Cfg.X || MyHeight != MyGlobal.Cfg.Y || MyLeft != MyGlobal.Cfg.L || MyTop != MyGlobal.Cfg.T)
            {
                MyGlobal.Cfg.X = MyWidth;
                MyGlobal.Cfg.Y = MyHeight;
                MyGlobal.Cfg.L = MyLeft;
                MyGlobal.Cfg.T = MyTop;
                MyGlobal.Cfg.OX = MyLeftM;
                MyGlobal.Cfg.OY = MyTopM;

                // ibNumber is null until ShowEditFloat creates it, and a resize can happen
                // earlier, for instance when InitializeComponent sets the client size.
                if (this.ibNumber != null)
                {
                    try
                    {
                        // Resets the display to the original value in plain ToString form, not in
                        // MyFormat.
                        this.ibNumber.Text = this.MyOldNumber.ToString();
                    }
                    catch
                    {
                        this.ibNumber.Text = "";
                    }
                }
            }

            // A NewLeft other than -1 overrides centring. OX takes that position and L becomes 0,
            // so the form's X becomes exactly NewLeft. This runs on every resize, even when
            // nothing else changed.
            if (MainFrm.NewLeft != -1)
            {
                MyGlobal.Cfg.OX = MainFrm.NewLeft;
                MyGlobal.Cfg.L = 0;
            }

            // The same override applies to the vertical position through NewTop and T.
            if (MainFrm.NewTop != -1)
            {
                MyGlobal.Cfg.OY = MainFrm.NewTop;
                MyGlobal.Cfg.T = 0;
            }

            this.Refresh();
        }

        /// <summary>
        /// Builds the whole dialog, shows it modally and returns how it was closed. The caller then
        /// reads GetFloat. ASize selects the compact layout (0) or the larger one (1). The keypad
        /// labels set after both branches need ibN to have been filled by one of them, so ASize is
        /// expected to be 0 or 1. itsafloat decides whether the decimal key is shown. ACode sets
        /// the code number.
        /// </summary>
        public DialogResult ShowEditFloat(string ATitle, string AComment, Double ANumber, Double AMinimum, Double AMaximum, Double AIncDec, string AFormat, bool itsafloat, int ASize, int ACode)
        {
            Color MyPenColor = System.Drawing.Color.White;
            Color MyFillColor = System.Drawing.Color.Black;
            Color MyLabelPenColor = System.Drawing.Color.White;
            Color MyLabelFillColor = System.Drawing.Color.Black;
 
            MyGlobal.DoShowCursor(false);
            this.ForeColor = MyPenColor;
            this.BackColor = MyFillColor;
            // Format and code number are stored before the layout code, which checks MyCode to
            // decide which controls exist.
            MyFormat = AFormat;
            MyCode = ACode;
            // Position and size come from the values OnResize stored in Cfg. With L 0 and OX 312,
            // the form's left edge is at 312.
            this.Location = new Point(MyGlobal.Cfg.L + MyGlobal.Cfg.OX, MyGlobal.Cfg.T + MyGlobal.Cfg.OY);
            this.Size = new Size(MyGlobal.Cfg.X, MyGlobal.Cfg.Y);
            // Clearing first means a reused form instance does not stack controls from an earlier
            // call.
            this.Controls.Clear();
            // TopMost is only ever switched on here. A form instance reused after NewOnTop turns
            // false keeps its earlier setting.
            if (MainFrm.NewOnTop == true)
            {
                this.TopMost = true;
            }

            // The form has no border (see InitializeComponent), so four 2-pixel panels draw the
            // left, top, bottom and right frame lines.
            Panel p0 = new Panel();
            p0.Location = new Point(0, 0);
            p0.Size = new Size(2, MyGlobal.Cfg.Y);
            p0.BackColor = MyPenColor;
            this.Controls.Add(p0);

            Panel p1 = new Panel();
            p1.Location = new Point(0, 0);
            p1.Size = new Size(MyGlobal.Cfg.X, 2);
            p1.BackColor = MyPenColor;
            this.Controls.Add(p1);

            Panel p2 = new Panel();
            p2.Location = new Point(0, MyGlobal.Cfg.Y - 2);
            p2.Size = new Size(MyGlobal.Cfg.X, 2);
            p2.BackColor = MyPenColor;
            this.Controls.Add(p2);

            Panel p3 = new Panel();
            p3.Location = new Point(MyGlobal.Cfg.X - 2, 0);
            p3.Size = new Size(2, MyGlobal.Cfg.Y);
            p3.BackColor = MyPenColor;
            this.Controls.Add(p3);

            // Entry starts in display mode, so the first keypad key replaces the shown value
            // instead of appending to it.
            MyMode = 0;
            MyMin = AMinimum;
            MyMax = AMaximum;
            MyNumber = ANumber;
            MyOldNumber = ANumber;
            MyIncDec = AIncDec;

            // The compact layout uses 20-pixel text rows, 60x40 OK and Cancel buttons in the
            // bottom corners, and a keypad of 40x20 keys.
            if (ASize == 0)
            {
                ibTitle = new ImageButton(true, false, null, MyGlobal);
                ibTitle.Size = new Size(MyGlobal.Cfg.X - 8, 20);
                ibTitle.Location = new Point(4, 4);
                ibTitle.Text = ATitle;
                this.Text = ATitle;
                ibTitle.SetFont(MyGlobal.Cfg.DialogHeaderFontName, MyGlobal.Cfg.DialogHeaderFontSize, MyGlobal.Cfg.DialogHeaderFontStyle);
                ibTitle.Border = false;
                ibTitle.ImageAlign = "center";
                ibTitle.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                this.Controls.Add(ibTitle);

                ibDetails = new ImageButton(false, false, null, MyGlobal);
                ibDetails.Size = new Size(MyGlobal.Cfg.X - 8, 20);
                ibDetails.Location = new Point(4, 28);
                ibDetails.Text = AComment;
                ibTitle.SetFont(MyGlobal.Cfg.DialogFontName, MyGlobal.Cfg.DialogFontSize, MyGlobal.Cfg.DialogFontStyle);
                ibDetails.Border = false;
                ibDetails.ImageAlign = "note";
                ibDetails.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                this.Controls.Add(ibDetails);

                ibOK = new ImageButton(true, false, null, MyGlobal);
                ibOK.Size = new Size(60, 40);
                ibOK.Location = new Point(MyGlobal.Cfg.X - 64, MyGlobal.Cfg.Y - 44);
                ibOK.Text = "OK";
                ibTitle.SetFont(MyGlobal.Cfg.DialogFontName, MyGlobal.Cfg.DialogFontSize, MyGlobal.Cfg.DialogFontStyle);
                ibOK.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
                ibOK.Border = true;
                ibOK.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                ibOK.Click += new EventHandler(this.ibOK_Click);
                // The optional button image is looked up first in the SYMBOLS folder under
                // STDPATH, then in STDPATH itself. The border is removed only when the bitmap
                // actually loads. On a load error the image is cleared and the border stays.
                if (MyGlobal.Cfg.ButtonImage != "")
                {
                    string BitmapPath = "";
                    string fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                    if (File.Exists(fpath) == true)
                    {
                        BitmapPath = fpath;
                    }
                    else
                    {
                        fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                        if (File.Exists(fpath) == true)
                        {
                            BitmapPath = fpath;
                        }
                    }

                    if (BitmapPath != "")
                    {
                        try
                        {
                            ibOK.MyButtonImage = new System.Drawing.Bitmap(BitmapPath);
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
                ibAbort.Size = new Size(60, 40);
                ibAbort.Location = new Point(4, MyGlobal.Cfg.Y - 44);
                ibAbort.Text = "Cancel";
                // Only the exact value GERMAN changes the label. Every other language keeps the
                // English text.
                if (MyGlobal.Cfg.Language == "GERMAN")
                {
                    ibAbort.Text = "Abbr";
                }
                ibAbort.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
                ibAbort.Border = true;
                ibAbort.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                ibAbort.Click += new EventHandler(this.ibAbort_Click);
                if (MyGlobal.Cfg.ButtonImage != "")
                {
                    string BitmapPath = "";
                    string fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                    if (File.Exists(fpath) == true)
                    {
                        BitmapPath = fpath;
                    }
                    else
                    {
                        fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                        if (File.Exists(fpath) == true)
                        {
                            BitmapPath = fpath;
                        }
                    }

                    if (BitmapPath != "")
                    {
                        try
                        {
                            ibAbort.MyButtonImage = new System.Drawing.Bitmap(BitmapPath);
                            ibAbort.Border = false;
                        }
                        catch
                        {
                            ibAbort.MyButtonImage = null;
                        }
                    }
                }
                this.Controls.Add(ibAbort);

                // t is the width of the number row: a 100-pixel field plus 2+32+2+32 for the two
                // step buttons, 168 in total. The row therefore starts at X/2 - 84. With X 400 the
                // field spans 116 to 216, up sits at 218 and down at 252, and the row ends at 284.
                int t = 168;
                ibNumber = new ImageButton(false, false, null, MyGlobal);
                ibNumber.Size = new Size(100, 32);
                ibNumber.Location = new Point(MyGlobal.Cfg.X / 2 - t / 2, 56);
                // In code mode the starting value is not shown, and the typed digits collect from
                // an empty field.
                if (MyCode == 1)
                {
                    ibNumber.Text = "";
                }
                else
                {
                    ibNumber.Text = MyNumber.ToString();
                }
                ibNumber.SetFont("Arial", 14, FontStyle.Bold);
                ibNumber.ImageAlign = "center";
                ibNumber.Border = false;
                ibNumber.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                this.Controls.Add(ibNumber);

                // The masked field lies exactly on top of ibNumber. Near the end of this method
                // one of the two is hidden, so only one shows.
                ibCodeNumber = new ImageButton(false, false, null, MyGlobal);
                ibCodeNumber.Size = new Size(100, 32);
                ibCodeNumber.Location = new Point(MyGlobal.Cfg.X / 2 - t / 2, 56);
                ibCodeNumber.Text = "";
                ibCodeNumber.SetFont("Arial", 14, FontStyle.Bold);
                ibCodeNumber.ImageAlign = "center";
                ibCodeNumber.Border = false;
                ibCodeNumber.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                this.Controls.Add(ibCodeNumber);


                // Step buttons exist only with code number 0. With any other code number, ibNumP
                // and ibNumM are not rebuilt and their tick handlers are not attached.
                if (MyCode == 0)
                {
                    ibNumP = new ImageButton(true, true, null, MyGlobal);
                    ibNumP.Size = new Size(32, 32);
                    ibNumP.Location = new Point(MyGlobal.Cfg.X / 2 - t / 2 + 100 + 2, 56);
                    ibNumP.Text = "";
                    ibNumP.ImageAlign = "center";
                    ibNumP.SetFont("Arial", 8, FontStyle.Regular);
                    ibNumP.Border = true;
                    ibNumP.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                    // The arrow bitmap is read from an embedded resource whose name starts with
                    // Cfg.AssemblyName, so that setting must match the resource names in the
                    // executing assembly.
                    ibNumP.Image = new System.Drawing.Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons.btSmallUp.bmp"));
                    // Stepping is driven by the button's own timer rather than by Click, which is
                    // what makes holding the button repeat.
                    ibNumP.MyTimer.Tick += new EventHandler(this.ibNumP_Ticks);
                    if (MyGlobal.Cfg.ButtonImage != "")
                    {
                        string BitmapPath = "";
                        string fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                        if (File.Exists(fpath) == true)
                        {
                            BitmapPath = fpath;
                        }
                        else
                        {
                            fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                            if (File.Exists(fpath) == true)
                            {
                                BitmapPath = fpath;
                            }
                        }

                        if (BitmapPath != "")
                        {
                            try
                            {
                                ibNumP.MyButtonImage = new System.Drawing.Bitmap(BitmapPath);
                                ibNumP.Border = false;
                            }
                            catch
                            {
                                ibNumP.MyButtonImage = null;
                            }
                        }
                    }
                    this.Controls.Add(ibNumP);

                    ibNumM = new ImageButton(true, true, null, MyGlobal);
                    ibNumM.Size = new Size(32, 32);
                    ibNumM.Location = new Point(MyGlobal.Cfg.X / 2 - t / 2 + 100 + 2 + 32 + 2, 56);
                    ibNumM.Text = "";
                    ibNumM.ImageAlign = "center";
                    ibNumM.SetFont("Arial", 8, FontStyle.Regular);
                    ibNumM.Border = true;
                    ibNumM.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                    ibNumM.Image = new System.Drawing.Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons.btSmallDn.bmp"));
                    ibNumM.MyTimer.Tick += new EventHandler(this.ibNumM_Ticks);
                    if (MyGlobal.Cfg.ButtonImage != "")
                    {
                        string BitmapPath = "";
                        string fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                        if (File.Exists(fpath) == true)
                        {
                            BitmapPath = fpath;
                        }
                        else
                        {
                            fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                            if (File.Exists(fpath) == true)
                            {
                                BitmapPath = fpath;
                            }
                        }

                        if (BitmapPath != "")
                        {
                            try
                            {
                                ibNumM.MyButtonImage = new System.Drawing.Bitmap(BitmapPath);
                                ibNumM.Border = false;
                            }
                            catch
                            {
                                ibNumM.MyButtonImage = null;
                            }
                        }
                    }
                    this.Controls.Add(ibNumM);
                }

                // The keypad is 4 columns on a 44-pixel pitch with 40-pixel keys, 172 pixels wide
                // in total, so starting at X/2 - 86 centres it. Rows are 24 pixels apart from y
                // 94. Key 6, for example, lands at column 2, row 1: (l+88, 118).
                int l = this.MyGlobal.Cfg.X / 2 - 86;
                int ty = 94;
                for (int i = 0; i < 16; i++)
                {
                    ibN[i] = new ImageButton(true, false, null, MyGlobal);
                    ibN[i].Size = new Size(40, 20);
                    ibN[i].Location = new Point(l + 44 * (i % 4), ty + 24 * (i / 4));
                    ibN[i].Text = "";
                    ibN[i].ImageAlign = "center";
                    ibN[i].SetFont("Arial", 12, FontStyle.Regular);
                    ibN[i].Border = true;
                    ibN[i].SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                    ibN[i].Click += new EventHandler(this.ibN_Click);
                    if (MyGlobal.Cfg.ButtonImage != "")
                    {
                        string BitmapPath = "";
                        string fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                        if (File.Exists(fpath) == true)
                        {
                            BitmapPath = fpath;
                        }
                        else
                        {
                            fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                            if (File.Exists(fpath) == true)
                            {
                                BitmapPath = fpath;
                            }
                        }

                        if (BitmapPath != "")
                        {
                            try
                            {
                                ibN[i].MyButtonImage = new System.Drawing.Bitmap(BitmapPath);
                                ibN[i].Border = false;
                            }
                            catch
                            {
                                ibN[i].MyButtonImage = null;
                            }
                        }
                    }
                    this.Controls.Add(ibN[i]);
                }

            }

            // The larger layout uses 30-pixel rows, a 40-pixel comment area, 70x30 OK and Cancel
            // buttons, and 60x30 keys.
            if (ASize == 1)
            {
                ibTitle = new ImageButton(true, false, null, MyGlobal);
                ibTitle.Size = new Size(MyGlobal.Cfg.X - 8, 20);
                ibTitle.Location = new Point(4, 4);
                ibTitle.Text = ATitle;
                this.Text = ATitle;
                ibTitle.SetFont(MyGlobal.Cfg.DialogHeaderFontName, MyGlobal.Cfg.DialogHeaderFontSize, MyGlobal.Cfg.DialogHeaderFontStyle);
                ibTitle.Border = false;
                ibTitle.ImageAlign = "center";
                ibTitle.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                this.Controls.Add(ibTitle);

                ibDetails = new ImageButton(false, false, null, MyGlobal);
                ibDetails.Size = new Size(MyGlobal.Cfg.X - 8, 40);
                ibDetails.Location = new Point(4, 28);
                ibDetails.Text = AComment;
                ibDetails.SetFont(MyGlobal.Cfg.DialogFontName, MyGlobal.Cfg.DialogFontSize, MyGlobal.Cfg.DialogFontStyle);
                ibDetails.Border = false;
                ibDetails.ImageAlign = "note";
                ibDetails.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                this.Controls.Add(ibDetails);

                ibOK = new ImageButton(true, false, null, MyGlobal);
                ibOK.Size = new Size(70, 30);
                ibOK.Location = new Point(MyGlobal.Cfg.X - 74, MyGlobal.Cfg.Y - 34);
                ibOK.Text = "OK";
                ibOK.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
                ibOK.Border = true;
                ibOK.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                ibOK.Click += new EventHandler(this.ibOK_Click);
                if (MyGlobal.Cfg.ButtonImage != "")
                {
                    string BitmapPath = "";
                    string fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                    if (File.Exists(fpath) == true)
                    {
                        BitmapPath = fpath;
                    }
                    else
                    {
                        fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                        if (File.Exists(fpath) == true)
                        {
                            BitmapPath = fpath;
                        }
                    }

                    if (BitmapPath != "")
                    {
                        try
                        {
                            ibOK.MyButtonImage = new System.Drawing.Bitmap(BitmapPath);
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
                ibAbort.Size = new Size(70, 30);
                ibAbort.Location = new Point(4, MyGlobal.Cfg.Y - 34);
                ibAbort.Text = "Cancel";
                if (MyGlobal.Cfg.Language == "GERMAN")
                {
                    ibAbort.Text = "Abbr";
                }
                ibAbort.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
                ibAbort.Border = true;
                ibAbort.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                ibAbort.Click += new EventHandler(this.ibAbort_Click);
                if (MyGlobal.Cfg.ButtonImage != "")
                {
                    string BitmapPath = "";
                    string fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                    if (File.Exists(fpath) == true)
                    {
                        BitmapPath = fpath;
                    }
                    else
                    {
                        fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                        if (File.Exists(fpath) == true)
                        {
                            BitmapPath = fpath;
                        }
                    }

                    if (BitmapPath != "")
                    {
                        try
                        {
                            ibAbort.MyButtonImage = new System.Drawing.Bitmap(BitmapPath);
                            ibAbort.Border = false;
                        }
                        catch
                        {
                            ibAbort.MyButtonImage = null;
                        }
                    }
                }
                this.Controls.Add(ibAbort);

                // The number row runs from X/2 - 126: a 124-wide field, then up at +128 and down
                // at +192, each 60 wide, so it ends at X/2 + 126 and is centred.
                int t = 126;
                int l = MyGlobal.Cfg.X / 2 - t;
                int ty = 74;
                ibNumber = new ImageButton(false, false, null, MyGlobal);
                ibNumber.Size = new Size(124, 30);
                ibNumber.Location = new Point(l, ty);
                if (MyCode == 1)
                {
                    ibNumber.Text = "";
                }
                else
                {
                    ibNumber.Text = MyNumber.ToString();
                }
                ibNumber.SetFont("Arial", 14, FontStyle.Bold);
                ibNumber.ImageAlign = "center";
                ibNumber.Border = false;
                ibNumber.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                this.Controls.Add(ibNumber);

                ibCodeNumber = new ImageButton(false, false, null, MyGlobal);
                ibCodeNumber.Size = new Size(124, 30);
                ibCodeNumber.Location = new Point(l, ty);
                ibCodeNumber.Text = "";
                ibCodeNumber.SetFont("Arial", 14, FontStyle.Bold);
                ibCodeNumber.ImageAlign = "center";
                ibCodeNumber.Border = false;
                ibCodeNumber.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                this.Controls.Add(ibCodeNumber);


                if (MyCode == 0)
                {
                    ibNumP = new ImageButton(true, true, null, MyGlobal);
                    ibNumP.Size = new Size(60, 30);
                    ibNumP.Location = new Point(l + 128, ty);
                    ibNumP.Text = "";
                    ibNumP.ImageAlign = "center";
                    ibNumP.SetFont("Arial", 8, FontStyle.Regular);
                    ibNumP.Border = true;
                    ibNumP.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                    ibNumP.Image = new System.Drawing.Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons.btSmallUp.bmp"));
                    ibNumP.MyTimer.Tick += new EventHandler(this.ibNumP_Ticks);
                    if (MyGlobal.Cfg.ButtonImage != "")
                    {
                        string BitmapPath = "";
                        string fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                        if (File.Exists(fpath) == true)
                        {
                            BitmapPath = fpath;
                        }
                        else
                        {
                            fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                            if (File.Exists(fpath) == true)
                            {
                                BitmapPath = fpath;
                            }
                        }

                        if (BitmapPath != "")
                        {
                            try
                            {
                                ibNumP.MyButtonImage = new System.Drawing.Bitmap(BitmapPath);
                                ibNumP.Border = false;
                            }
                            catch
                            {
                                ibNumP.MyButtonImage = null;
                            }
                        }
                    }
                    this.Controls.Add(ibNumP);

                    ibNumM = new ImageButton(true, true, null, MyGlobal);
                    ibNumM.Size = new Size(60, 30);
                    ibNumM.Location = new Point(l + 192, ty);
                    ibNumM.Text = "";
                    ibNumM.ImageAlign = "center";
                    ibNumM.SetFont("Arial", 8, FontStyle.Regular);
                    ibNumM.Border = true;
                    ibNumM.SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                    ibNumM.Image = new System.Drawing.Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons.btSmallDn.bmp"));
                    ibNumM.MyTimer.Tick += new EventHandler(this.ibNumM_Ticks);
                    if (MyGlobal.Cfg.ButtonImage != "")
                    {
                        string BitmapPath = "";
                        string fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                        if (File.Exists(fpath) == true)
                        {
                            BitmapPath = fpath;
                        }
                        else
                        {
                            fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                            if (File.Exists(fpath) == true)
                            {
                                BitmapPath = fpath;
                            }
                        }

                        if (BitmapPath != "")
                        {
                            try
                            {
                                ibNumM.MyButtonImage = new System.Drawing.Bitmap(BitmapPath);
                                ibNumM.Border = false;
                            }
                            catch
                            {
                                ibNumM.MyButtonImage = null;
                            }
                        }
                    }
                    this.Controls.Add(ibNumM);
                }

                // The keypad uses a 64-pixel column pitch and 60-pixel keys, 252 pixels wide, so
                // X/2 - 126 centres it under the number row. Rows are 34 pixels apart from y 114.
                t = 126;
                l = MyGlobal.Cfg.X / 2 - t;
                ty = 114;
                for (int i = 0; i < 16; i++)
                {
                    ibN[i] = new ImageButton(true, false, null, MyGlobal);
                    ibN[i].Size = new Size(60, 30);
                    ibN[i].Location = new Point(l + 64 * (i % 4), ty + 34 * (i / 4));
                    ibN[i].Text = "";
                    ibN[i].ImageAlign = "center";
                    ibN[i].SetFont("Arial", 12, FontStyle.Regular);
                    ibN[i].Border = true;
                    ibN[i].SetColors(MyPenColor, MyFillColor, MyLabelPenColor, MyLabelFillColor);
                    ibN[i].Click += new EventHandler(this.ibN_Click);
                    if (MyGlobal.Cfg.ButtonImage != "")
                    {
                        string BitmapPath = "";
                        string fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                        if (File.Exists(fpath) == true)
                        {
                            BitmapPath = fpath;
                        }
                        else
                        {
                            fpath = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                            if (File.Exists(fpath) == true)
                            {
                                BitmapPath = fpath;
                            }
                        }

                        if (BitmapPath != "")
                        {
                            try
                            {
                                ibN[i].MyButtonImage = new System.Drawing.Bitmap(BitmapPath);
                                ibN[i].Border = false;
                            }
                            catch
                            {
                                ibN[i].MyButtonImage = null;
                            }
                        }
                    }
                    this.Controls.Add(ibN[i]);
                }
            }

            // Keys 0 to 9 carry their digit as MyValue. The action keys carry negative codes that
            // ibN_Click switches on: -1 backspace, -2 minimum, -3 maximum, -4 minus sign, -5
            // clear, -6 decimal separator.
            ibN[0].SetText("1"); ibN[0].MyValue = 1;
            ibN[1].SetText("2"); ibN[1].MyValue = 2;
            ibN[2].SetText("3"); ibN[2].MyValue = 3;
            ibN[3].SetText("<--"); ibN[3].MyValue = -1;
            ibN[4].SetText("4"); ibN[4].MyValue = 4;
            ibN[5].SetText("5"); ibN[5].MyValue = 5;
            ibN[6].SetText("6"); ibN[6].MyValue = 6;
            ibN[7].SetText("Min"); ibN[7].MyValue = -2;
            ibN[8].SetText("7"); ibN[8].MyValue = 7;
            ibN[9].SetText("8"); ibN[9].MyValue = 8;
            ibN[10].SetText("9"); ibN[10].MyValue = 9;
            ibN[11].SetText("Max"); ibN[11].MyValue = -3;
            ibN[12].SetText("-"); ibN[12].MyValue = -4;
            ibN[13].SetText("0"); ibN[13].MyValue = 0;
            ibN[14].SetText("."); ibN[14].MyValue = -6;
            ibN[15].SetText("Clr"); ibN[15].MyValue = -5;

            // Whole-number editing hides only the on-screen decimal key.
            if (itsafloat == false)
            {
                ibN[14].Visible = false;
            }

            // Masked entry keeps the digits and Clr and hides the other action keys and the real
            // value. Digits still collect in the hidden ibNumber, while ibCodeNumber shows one X
            // for each.
            if (MyCode == 1)
            {
                ibN[3].Visible = false;
                ibN[7].Visible = false;
                ibN[11].Visible = false;
                ibN[12].Visible = false;
                ibN[14].Visible = false;
                ibNumber.Visible = false;
            }
            else
            {
                ibCodeNumber.Visible = false;
            }

            // ShowNumber first pulls the starting value into MyMin..MyMax and formats it.
            // ShowDialog then blocks until a handler sets DialogResult and closes the form.
            ShowNumber();
            ShowDialog();
            return (this.DialogResult);
        }

        /// <summary>
        /// Accepts the value only if it lies within range. Pending typed text is parsed first. A
        /// value out of range leaves the dialog open with the typed text still shown, and resets
        /// MyMode to 0, so the next keypad key starts a fresh entry. With range 0..10 and "12"
        /// typed, MyNumber becomes 12, the warning appears and nothing closes.
        /// </summary>
        void ibOK_Click(System.Object sender, System.EventArgs e)
        {
            if (MyGlobal.Cfg.DoClick == true)
            {
                MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
            }
            if (MyMode == 1)
            {
                ConvertString2Float();
            }
            MyMode = 0;
            if ((MyNumber < MyMin) || (MyNumber > MyMax))
            {
                // The warning is shown only for GERMAN or ENGLISH. With any other language an
                // out-of-range value just keeps the dialog open without a message.
                if (this.MyGlobal.Cfg.Language == "GERMAN")
                {
                    MessageBox.Show("Nummer ist ausserhalb der zulässigen Grenzwerte (" + MyMin.ToString() + "..." + MyMax.ToString() + ")", "FEHLER", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
                else if (this.MyGlobal.Cfg.Language == "ENGLISH")
                {
                    MessageBox.Show("Number is out of range (" + MyMin.ToString() + "..." + MyMax.ToString() + ")", "FEHLER", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
            }
            else
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Cancels without range checks. MyNumber keeps whatever it last held, so callers should
        /// look at GetFloat only after an OK result.
        /// </summary>
        void ibAbort_Click(System.Object sender, System.EventArgs e)
        {
            if (MyGlobal.Cfg.DoClick == true)
            {
                MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
            }
            this.DialogResult = DialogResult.Abort;
            this.Close();
        }

        /// <summary>
        /// Parses the typed text, which is read from ibNumber even in code mode, where that field
        /// is hidden. MyNumber is set to MyMin beforehand, so it holds MyMin if the scan leaves it
        /// unchanged. The keypad and keyboard both enter the decimal separator as a comma, and that
        /// is the form this scan is given.
        /// </summary>
        void ConvertString2Float()
        {
            Scanner sc = new Scanner();
            sc.Load(ibNumber.Text);
            MyNumber = MyMin;
            sc.ScanFloatWithCommas(ref MyNumber);
            sc = null;
        }

        /// <summary>
        /// Clamps MyNumber into range and shows it in MyFormat. With range 0..10 and step 0.5,
        /// stepping up from 9.8 gives 10.3, which is clamped back to 10.
        /// </summary>
        void ShowNumber()
        {
            if (MyNumber < MyMin)
            {
                MyNumber = MyMin;
            }
            if (MyNumber > MyMax)
            {
                MyNumber = MyMax;
            }
            // In code mode nothing is written back, so the entered value stays hidden behind the X
            // mask.
            if (MyCode == 1)
            {
                return;
            }
            ibNumber.SetText(MyNumber.ToString(MyFormat));
        }

        /// <summary>
        /// Runs on each tick of the increase button's timer. Typed text is parsed first, so
        /// stepping continues from what was typed. The first tick adds one step and sets a 1000 ms
        /// pause before repeating. Ticks 2 to 19 add one step every 100 ms, and from tick 20 each
        /// tick adds ten steps. With step 0.1, holding the button gives +0.1, then after one second
        /// +0.1 ten times per second, later +1.0 per tick.
        /// </summary>
        void ibNumP_Ticks(System.Object sender, System.EventArgs e)
        {
            ImageButton MyButton = ibNumP;
            if (MyGlobal.Cfg.DoClick == true)
            {
                MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
            }
            if (MyMode == 1)
            {
                ConvertString2Float();
            }
            MyMode = 0;
            // The tick count is kept on the button itself (MyTimerCount), and it is what selects
            // the pause and the step size below.
            MyButton.MyTimerCount = MyButton.MyTimerCount + 1;
            if (MyButton.MyTimerCount == 1)
            {
                MyNumber = MyNumber + MyIncDec;
                MyButton.MyTimer.Interval = 1000;
            }
            else
            {
                if (MyButton.MyTimerCount < 20)
                {
                    MyNumber = MyNumber + MyIncDec;
                    MyButton.MyTimer.Interval = 100;
                }
                else
                {
                    MyNumber = MyNumber + (10 * MyIncDec);
                    MyButton.MyTimer.Interval = 100;
                }
            }
            ShowNumber();
        }

        /// <summary>
        /// Mirror of ibNumP_Ticks that subtracts. It uses the same 1000 ms first pause, 100 ms
        /// repeat and tenfold step from the twentieth tick, and ShowNumber clamps the result at
        /// MyMin.
        /// </summary>
        void ibNumM_Ticks(System.Object sender, System.EventArgs e)
        {
            ImageButton MyButton = ibNumM;
            if (MyGlobal.Cfg.DoClick == true)
            {
                MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
            }
            if (MyMode == 1)
            {
                ConvertString2Float();
            }
            MyMode = 0;
            MyButton.MyTimerCount = MyButton.MyTimerCount + 1;
            if (MyButton.MyTimerCount == 1)
            {
                MyNumber = MyNumber - MyIncDec;
                MyButton.MyTimer.Interval = 1000;
            }
            else
            {
                if (MyButton.MyTimerCount < 20)
                {
                    MyNumber = MyNumber - MyIncDec;
                    MyButton.MyTimer.Interval = 100;
                }
                else
                {
                    MyNumber = MyNumber - (10 * MyIncDec);
                    MyButton.MyTimer.Interval = 100;
                }
            }
            ShowNumber();
        }

        /// <summary>
        /// Handles every keypad key, using the pressed button's MyValue. In display mode the shown
        /// value is cleared first, so with 5 shown, pressing 3 then 2 gives "32". Every key
        /// switches to typing mode, so OK parses the text again.
        /// </summary>
        void ibN_Click(System.Object sender, System.EventArgs e)
        {
            ImageButton MyButton = (ImageButton)sender;
            if (MyGlobal.Cfg.DoClick == true)
            {
                MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
            }
            if (MyMode == 0)
            {
                ibNumber.Text = "";
            }

            switch (MyButton.MyValue)
            {
                case 0:
                    MyMode = 1;
                    // ibNumber and the mask are each capped at 12 characters, checked separately.
                    // A thirteenth digit is dropped and adds no X.
                    if (ibNumber.Text.Length < 12) ibNumber.Text = ibNumber.Text + "0";
                    if (ibCodeNumber.Text.Length < 12) ibCodeNumber.Text = ibCodeNumber.Text + "X";
                    break;
                case 1:
                    MyMode = 1;
                    if (ibNumber.Text.Length < 12) ibNumber.Text = ibNumber.Text + "1";
                    if (ibCodeNumber.Text.Length < 12) ibCodeNumber.Text = ibCodeNumber.Text + "X";
                    break;
                case 2:
                    MyMode = 1;
                    if (ibNumber.Text.Length < 12) ibNumber.Text = ibNumber.Text + "2";
                    if (ibCodeNumber.Text.Length < 12) ibCodeNumber.Text = ibCodeNumber.Text + "X";
                    break;
                case 3:
                    MyMode = 1;
                    if (ibNumber.Text.Length < 12) ibNumber.Text = ibNumber.Text + "3";
                    if (ibCodeNumber.Text.Length < 12) ibCodeNumber.Text = ibCodeNumber.Text + "X";
                    break;
                case 4:
                    MyMode = 1;
                    if (ibNumber.Text.Length < 12) ibNumber.Text = ibNumber.Text + "4";
                    if (ibCodeNumber.Text.Length < 12) ibCodeNumber.Text = ibCodeNumber.Text + "X";
                    break;
                case 5:
                    MyMode = 1;
                    if (ibNumber.Text.Length < 12) ibNumber.Text = ibNumber.Text + "5";
                    if (ibCodeNumber.Text.Length < 12) ibCodeNumber.Text = ibCodeNumber.Text + "X";
                    break;
                case 6:
                    MyMode = 1;
                    if (ibNumber.Text.Length < 12) ibNumber.Text = ibNumber.Text + "6";
                    if (ibCodeNumber.Text.Length < 12) ibCodeNumber.Text = ibCodeNumber.Text + "X";
                    break;
                case 7:
                    MyMode = 1;
                    if (ibNumber.Text.Length < 12) ibNumber.Text = ibNumber.Text + "7";
                    if (ibCodeNumber.Text.Length < 12) ibCodeNumber.Text = ibCodeNumber.Text + "X";
                    break;
                case 8:
                    MyMode = 1;
                    if (ibNumber.Text.Length < 12) ibNumber.Text = ibNumber.Text + "8";
                    if (ibCodeNumber.Text.Length < 12) ibCodeNumber.Text = ibCodeNumber.Text + "X";
                    break;
                case 9:
                    MyMode = 1;
                    if (ibNumber.Text.Length < 12) ibNumber.Text = ibNumber.Text + "9";
                    if (ibCodeNumber.Text.Length < 12) ibCodeNumber.Text = ibCodeNumber.Text + "X";
                    break;
                // Backspace removes the last character from both fields. Text of length 0 or 1
                // simply becomes empty, so Substring is never called on an empty string.
                case -1:
                    MyMode = 1;
                    if (ibNumber.Text.Length > 1)
                    {
                        ibNumber.Text = ibNumber.Text.Substring(0, ibNumber.Text.Length - 1);
                    }
                    else
                    {
                        ibNumber.Text = "";
                    }
                    if (ibCodeNumber.Text.Length > 1)
                    {
                        ibCodeNumber.Text = ibCodeNumber.Text.Substring(0, ibCodeNumber.Text.Length - 1);
                    }
                    else
                    {
                        ibCodeNumber.Text = "";
                    }
                    break;
                // Min and Max put the bound's plain ToString text into the field. It is parsed and
                // range-checked like typed input when OK or Return is pressed.
                case -2:
                    MyMode = 1;
                    ibNumber.Text = MyMin.ToString();
                    break;
                case -3:
                    MyMode = 1;
                    ibNumber.Text = MyMax.ToString();
                    break;
                // The minus sign is accepted only into an empty field, so it can only lead the
                // number.
                case -4:
                    MyMode = 1;
                    if (ibNumber.Text.Length == 0)
                    {
                        ibNumber.Text = ibNumber.Text + "-";
                    }
                    break;
                case -5:
                    MyMode = 1;
                    ibNumber.Text = "";
                    ibCodeNumber.Text = "";
                    break;
                // The decimal key appends a comma, the separator that ConvertString2Float is
                // given.
                case -6:
                    MyMode = 1;
                    ibNumber.Text = ibNumber.Text + ",";
                    break;
            }

            // The display buttons are redrawn at once so each key shows immediately.
            ibNumber.RefreshNow();
            ibCodeNumber.RefreshNow();
            this.Refresh();
        }

        /// <summary>
        /// After an OK result this is within MyMin..MyMax, because ibOK_Click and Return both close
        /// only after the range check.
        /// </summary>
        public Double GetFloat()
        {
            return MyNumber;
        }

        private void EditFloat_Closed(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Receives keys before the child buttons because KeyPreview is set in InitializeComponent.
        /// Escape cancels like Cancel. Return repeats the OK logic. Backspace acts like the
        /// keypad's back key. Delete empties only ibNumber. SuppressKeyPress stops the handled keys
        /// from also reaching EditFloat_KeyPress.
        /// </summary>
        private void EditFloat_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (MyGlobal.Cfg.DoClick == true)
                {
                    MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
                }

                this.DialogResult = DialogResult.Abort;
                this.Close();
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Return)
            {
                if (MyGlobal.Cfg.DoClick == true)
                {
                    MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
                }
                if (MyMode == 1)
                {
                    ConvertString2Float();
                }
                MyMode = 0;
                // Same range check as ibOK_Click. An out-of-range value keeps the dialog open, and
                // the key is still suppressed.
                if ((MyNumber < MyMin) || (MyNumber > MyMax))
                {
                    if (this.MyGlobal.Cfg.Language == "GERMAN")
                    {
                        MessageBox.Show("Nummer ist ausserhalb der zulässigen Grenzwerte (" + MyMin.ToString() + "..." + MyMax.ToString() + ")", "FEHLER", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    }
                    else if (this.MyGlobal.Cfg.Language == "ENGLISH")
                    {
                        MessageBox.Show("Number is out of range (" + MyMin.ToString() + "..." + MyMax.ToString() + ")", "FEHLER", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    }
                }
                else
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }

                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Back)
            {
                if (MyGlobal.Cfg.DoClick == true)
                {
                    MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
                }
                // Backspace switches to typing mode, so the shortened text is what gets parsed on
                // OK.
                MyMode = 1;
                if (ibNumber.Text.Length > 1)
                {
                    ibNumber.Text = ibNumber.Text.Substring(0, ibNumber.Text.Length - 1);
                }
                else
                {
                    ibNumber.Text = "";
                }
                if (ibCodeNumber.Text.Length > 1)
                {
                    ibCodeNumber.Text = ibCodeNumber.Text.Substring(0, ibCodeNumber.Text.Length - 1);
                }
                else
                {
                    ibCodeNumber.Text = "";
                }
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Delete)
            {
                if (MyGlobal.Cfg.DoClick == true)
                {
                    MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
                }
                ibNumber.Text = "";
            }
            ibNumber.RefreshNow();
            ibCodeNumber.RefreshNow();
            this.Refresh();
        }

        /// <summary>
        /// Takes typed characters: digits, '-' and '.', where '.' is entered as ','. It does not
        /// clear a shown value in display mode the way ibN_Click does, so a first digit is appended
        /// to it. It also accepts '-' at any position, unlike the keypad minus key. The click sound
        /// plays for every character, including ignored ones.
        /// </summary>
        private void EditFloat_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (((e.KeyChar >= '0') && (e.KeyChar <= '9')))
            {
                MyMode = 1;
                if (ibNumber.Text.Length < 12) ibNumber.Text = ibNumber.Text + e.KeyChar;
                if (ibCodeNumber.Text.Length < 12) ibCodeNumber.Text = ibCodeNumber.Text + "X";
            }
            else if (e.KeyChar == '-')
            {
                MyMode = 1;
                if (ibNumber.Text.Length < 12) ibNumber.Text = ibNumber.Text + '-';
                if (ibCodeNumber.Text.Length < 12) ibCodeNumber.Text = ibCodeNumber.Text + "X";
            }
            else if (e.KeyChar == '.')
            {
                MyMode = 1;
                if (ibNumber.Text.Length < 12) ibNumber.Text = ibNumber.Text + ',';
                if (ibCodeNumber.Text.Length < 12) ibCodeNumber.Text = ibCodeNumber.Text + "X";
            }
            if (MyGlobal.Cfg.DoClick == true)
            {
                MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
            }
            ibNumber.RefreshNow();
            ibCodeNumber.RefreshNow();
            this.Refresh();
        }


        /// <summary>
        /// components can stay null because InitializeComponent creates no components, hence the
        /// null check before disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up the borderless form. KeyPreview routes keys to the form's handlers, and the
        /// manual start position lets the Location set in ShowEditFloat take effect. The controls
        /// themselves are added later by ShowEditFloat.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditFloat));
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "EditFloat";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "EditFloat";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.EditFloat_KeyPress);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EditFloat_KeyDown);
            this.ResumeLayout(false);
        }
    }

    // END EditFloat
}
