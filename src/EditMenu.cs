/*
 * Shows a borderless modal menu built from a ';'- or newline-separated string, one button per
 * entry, plus a title, a comment line and a back button. ShowEditMenu stores the entry count and
 * row height, then calls OnResize, which works out the form's size and offsets and writes them
 * into the shared MyGlobal.Cfg. The layout is then read back from those Cfg fields. ShowDialog
 * blocks until a click handler sets DialogResult and closes the form. After OK, the caller reads
 * the chosen row with GetListIndex.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace WELDEREN
{
    public class EditMenu : System.Windows.Forms.Form
    {
        ImageButton ibAbort                 = null;
        ImageButton ibTitle                 = null;
        ImageButton ibDetails               = null;
        /// <summary>
        /// Fixed 100 slots; MaxList is capped at 100 so every row index used in the build loop
        /// stays inside this array.
        /// </summary>
        ImageButton[] ibMenu                = new ImageButton[100];
        /// <summary>
        /// Reset to 0 on each ShowEditMenu call and changed only by a menu-button click.
        /// </summary>
        int MyListIndex                     = 0;
        public bool ResizeIt                = false;
        Global MyGlobal                     = null;
        string[] Zeilen                     = null;
        int MaxList                         = 0;
        /// <summary>
        /// Row height in pixels, clamped to 5..100 by ShowEditMenu before OnResize uses it.
        /// </summary>
        int MySize                          = 0;
    
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer1;

        public EditMenu(Global AGlobal)
        {
            MyGlobal = AGlobal;
            MaxList = 0;
            InitializeComponent();
        }
    
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The width is the working-area width, capped by Cfg.ScreenX and then at 480. The
            // height comes only from the row count: MaxList * MySize + 90, which covers 50 pixels
            // above the rows and 40 for the back button.
            int x, y, left, top, offsetx, offsety, sliderY;
            Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            left = rect.Left;
            rect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            top = rect.Top;
            rect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            x = rect.Width;
            rect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            y = rect.Height;
            if ((x > MyGlobal.Cfg.ScreenX)) x = MyGlobal.Cfg.ScreenX;
            if ((y > MyGlobal.Cfg.ScreenY)) y = MyGlobal.Cfg.ScreenY;
            if (x >= 480) x = 480;
            // Example: 3 rows of 40 give 3*40+90 = 210, so this height replaces the screen-clamped
            // y from the line above.
            sliderY = (MaxList * MySize) + 90;
            y = sliderY;
            rect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            // Centres the form in the working area; an 800-wide area with x = 480 gives offsetx =
            // 160.
            offsetx = (rect.Width - x) / 2;
            offsety = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - y) / 2;
            // Cfg is only rewritten when the size or the working-area origin differs from the
            // stored values; otherwise the previously stored offsets are kept.
            if ((x != MyGlobal.Cfg.X) || (y != MyGlobal.Cfg.Y) || (left != MyGlobal.Cfg.L) || (top != MyGlobal.Cfg.T))
            {
                    MyGlobal.Cfg.X = x;
                    MyGlobal.Cfg.Y = y;
                    MyGlobal.Cfg.L = left;
                    MyGlobal.Cfg.T = top;
                    MyGlobal.Cfg.OX = offsetx;
                    MyGlobal.Cfg.OY = offsety;
            }
            // A MainFrm position other than -1 overrides the centred offset, and L/T are zeroed so
            // that Location (L+OX, T+OY) equals that position exactly.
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

        public DialogResult ShowEditMenu(string ATitle, string AComment, string AMenu, int ASize)
        {
            // "a;b\nc" gives three rows; an empty string still gives one empty row. A "\r\n" line
            // ending leaves '\r' on the row text because only '\n' is split on.
            Zeilen = AMenu.Split(new char[] { ';', '\n' });
            MaxList = Zeilen.Length;
            if (MaxList > 100)
            {
                MaxList = 100;
            }
            if (ASize < 5) ASize = 5;
            if (ASize > 100) ASize = 100;
            MySize = ASize;
            // Must run after MaxList and MySize are set, because the form height and the Cfg
            // fields read below are derived from them.
            OnResize(null);
            Color myForeColor   = MyGlobal.Cfg.DialogForeColor;
            Color myBackColor   = MyGlobal.Cfg.DialogBackColor;
            Color fc            = MyGlobal.Cfg.DialogForeColor;
            Color bc            = MyGlobal.Cfg.DialogBackColor;
            this.ForeColor      = myForeColor;
            this.BackColor      = myBackColor;
            Location            = new Point(MyGlobal.Cfg.L + MyGlobal.Cfg.OX, MyGlobal.Cfg.T + MyGlobal.Cfg.OY);
            this.Size           = new Size(MyGlobal.Cfg.X, MyGlobal.Cfg.Y);
            // Removes the controls from any earlier call, so the same form can be shown again with
            // a different menu.
            this.Controls.Clear();
            // Four 2-pixel panels in the fore colour draw the frame, because the form itself has
            // no border style.
            Panel linkerRand    = new Panel();
            linkerRand.Location = new Point(0, 0);
            linkerRand.Size     = new Size(2, MyGlobal.Cfg.Y);
            linkerRand.BackColor = myForeColor;
            this.Controls.Add(linkerRand);
            Panel obererRand    = new Panel();
            obererRand.Location = new Point(0, 0);
            obererRand.Size     = new Size(MyGlobal.Cfg.X, 2);
            obererRand.BackColor = myForeColor;
            this.Controls.Add(obererRand);
            Panel unntererRand  = new Panel();
            unntererRand.Location = new Point(0, MyGlobal.Cfg.Y - 2);
            unntererRand.Size   = new Size(MyGlobal.Cfg.X, 2);
            unntererRand.BackColor = myForeColor;
            this.Controls.Add(unntererRand);
            Panel rechterRand   = new Panel();
            rechterRand.Location = new Point(MyGlobal.Cfg.X - 2, 0);
            rechterRand.Size    = new Size(2, MyGlobal.Cfg.Y);
            rechterRand.BackColor = myForeColor;
            this.Controls.Add(rechterRand);
            // Without a click on a menu row, GetListIndex returns 0.
            MyListIndex         = 0;
            // Title sits at y 4 and the comment at y 28, each 20 high. This leaves the area from y
            // 50 for the rows.
            ibTitle             = new ImageButton(true, false, null, MyGlobal);
            ibTitle.Size        = new Size(MyGlobal.Cfg.X - 8, 20);
            ibTitle.Location    = new Point(4, 4);
            ibTitle.Text        = ATitle;
            this.Text           = ATitle;
            ibTitle.SetFont(MyGlobal.Cfg.DialogHeaderFontName, MyGlobal.Cfg.DialogHeaderFontSize, MyGlobal.Cfg.DialogHeaderFontStyle);
            ibTitle.Border      = false;
            ibTitle.ImageAlign  = "center";
            ibTitle.SetColors(myForeColor, myBackColor, fc, bc);
            this.Controls.Add(ibTitle);
            ibDetails               = new ImageButton(false, false, null, MyGlobal);
            ibDetails.Size          = new Size(MyGlobal.Cfg.X - 8, 20);
            ibDetails.Location      = new Point(4,28);
            ibDetails.Text          = AComment;
            ibDetails.SetFont(MyGlobal.Cfg.DialogFontName, MyGlobal.Cfg.DialogFontSize, MyGlobal.Cfg.DialogFontStyle);
            ibDetails.Border        = false;
            ibDetails.ImageAlign    = "note";
            ibDetails.SetColors(myForeColor, myBackColor, fc, bc);
            this.Controls.Add(ibDetails);
            ibAbort                 = new ImageButton(true, false, null, MyGlobal);
            ibAbort.Size            = new Size(MyGlobal.Cfg.X - 8, 30);
            // Placed 34 pixels above the bottom, so the 30-high button ends 4 pixels above the
            // lower frame.
            ibAbort.Location        = new Point(4, MyGlobal.Cfg.Y - 34);
            // For any other language value the back button keeps no text.
            if (MyGlobal.Cfg.Language == "GERMAN")
                ibAbort.Text = "Zurück";
            else if (MyGlobal.Cfg.Language == "ENGLISH")
                ibAbort.Text = "Back";
            ibAbort.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
            ibAbort.Border          = true;
            ibAbort.ImageAlign      = "CENTER";
            ibAbort.SetColors(myForeColor, myBackColor, fc, bc);
            ibAbort.Click += new EventHandler(this.ibAbort_Click);
            // Looks for the button image in the SYMBOLS subfolder first, then directly under
            // STDPATH. The border is only dropped if the bitmap actually loads; on a load failure
            // the image is null and the border set above stays.
            if (MyGlobal.Cfg.ButtonImage != "")
            {
                string img = "";
                string testimg = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                if (System.IO.File.Exists(testimg))
                {
                    img = testimg;
                }
                else
                {
                    testimg = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                    if (System.IO.File.Exists(testimg))
                    {
                        img = testimg;
                    }
                }
                if (img != "")
                {
                    try
                    {
                        ibAbort.MyButtonImage = new Bitmap(img);
                        ibAbort.Border = false;
                    }
                    catch
                    {
                        ibAbort.MyButtonImage = null;
                    }
                }
            }
            this.Controls.Add(ibAbort);
            for (int i = 0; (i < MaxList) && (i < 100); i++)
            {

                ibMenu[i]               = new ImageButton(true, false, null, MyGlobal);
                // Each row is MySize - 2 high at y = 50 + i*MySize. With MySize 40, row 2 spans
                // 130..168, leaving a 2-pixel gap before the next row.
                ibMenu[i].Size          = new Size(MyGlobal.Cfg.X -8, MySize - 2);
                ibMenu[i].Location      = new Point(4, 50 + i * MySize);
                ibMenu[i].BorderX       = 2;
                ibMenu[i].BorderY       = 2;
                ibMenu[i].Text          = Zeilen[i];
                ibMenu[i].SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize, MyGlobal.Cfg.DialogButtonFontStyle);
                ibMenu[i].ImageAlign      = "CENTER";
                ibMenu[i].Border          = true;
                ibMenu[i].SetColors(myForeColor, myBackColor, fc, bc);
                // The row index is stored on the button, and ibMenu_Click reads the selection back
                // from the button's DblValue.
                ibMenu[i].SetValue(i);
                ibMenu[i].Click += new EventHandler(this.ibMenu_Click);
                // The same file lookup and a new Bitmap load are repeated for every row.
                if (MyGlobal.Cfg.ButtonImage != "")
                {
                    string img = "";
                    string testimg = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                    if (System.IO.File.Exists(testimg))
                    {
                        img = testimg;
                    }
                    else
                    {
                        testimg = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                        if (System.IO.File.Exists(testimg))
                        {
                            img = testimg;
                        }
                    }
                    if (img != "")
                    {
                        try
                        {
                            ibMenu[i].MyButtonImage = new Bitmap(img);
                            ibMenu[i].Border = false;
                        }
                        catch
                        {
                            ibMenu[i].MyButtonImage = null;
                        }
                    }
                }
                this.Controls.Add(ibMenu[i]);
            }
            // The timer runs only while the dialog is open. The result is OK from a menu row or
            // Abort from the back button.
            timer1.Enabled = true;
            this.ShowDialog();
            timer1.Enabled = false;
            return this.DialogResult;
        }

        /// <summary>
        /// Only meaningful after ShowEditMenu returned OK; after Abort it still holds the 0 set at
        /// the start of the call.
        /// </summary>
        public int GetListIndex()
        {
            return MyListIndex;
        }

        private void ibMenu_Click(object sender, EventArgs e)
        {
            ImageButton ib = (ImageButton)sender;
            if (MyGlobal.Cfg.DoClick)
            {
                MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
            }
            // DblValue is cast to int, so any fractional part is truncated.
            MyListIndex = (int)ib.DblValue;
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Leaves MyListIndex unchanged, so a caller must check the returned DialogResult before
        /// using the index.
        /// </summary>
        private void ibAbort_Click(object sender, EventArgs e)
        {
            if (MyGlobal.Cfg.DoClick)
            {
                MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
            }
            DialogResult = System.Windows.Forms.DialogResult.Abort;
            Close();
        }


        private void timer1_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Stops the timer on close, as ShowEditMenu also does after ShowDialog returns.
        /// </summary>
        private void EditMenu_Closed(object sender, EventArgs e)
        {
            timer1.Enabled = false;
        }
        /// <summary>
        /// Disposing the components container also disposes timer1, which was created inside it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The manual start position lets the Location set in ShowEditMenu take effect. The
        /// designer client size is replaced by the size set in ShowEditMenu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditMenu));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // EditMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditMenu";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "EditMenu";
            this.ResumeLayout(false);

        }
    }
}
