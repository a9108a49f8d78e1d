/*
 * Shows a modal, borderless message dialog with a title, a text body and one or two buttons (OK,
 * or Yes/No, or OK/Cancel), and returns which button closed it. OnResize works out the dialog's
 * size and screen offset from the primary screen's working area, a size preset and limits in
 * MyGlobal.Cfg, and stores them back into that shared Cfg. ShowEditYesNo then reads the stored X,
 * Y, L, T, OX and OY to place the form and lay out its controls, and blocks in ShowDialog until a
 * button handler sets DialogResult and closes the form.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
namespace WELDEREN
{
    public class EditYesNo : System.Windows.Forms.Form
    {
        ImageButton ibAbort;
        ImageButton ibOK;
        ImageButton ibTitle;
        ImageButton ibDetails;
        private Global MyGlobal;
        /// <summary>
        /// Size preset: 0, 1 and 2 cap the dialog at 320x240, 800x500 and 1000x550 (swapped in
        /// portrait); any other value leaves only the clamp to the working area and the configured
        /// screen size.
        /// </summary>
        private int MySize;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// MyGlobal and MySize are assigned before InitializeComponent because OnResize reads both,
        /// and a resize raised while the designer code sets the form's size would otherwise meet a
        /// null MyGlobal.
        /// </summary>
        public EditYesNo(Global AGlobal, int ASize)
        {
            MyGlobal = AGlobal;
            MySize = ASize;
            InitializeComponent();
        }
        /// <summary>
        /// Computes the dialog size and centred offset and stores them in the shared Cfg, which
        /// ShowEditYesNo uses for Location and Size; the form's own current size plays no part in
        /// the result.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int w, h, L, T;
            L = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Left;
            T = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Top;
            w = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
            h = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
            // The working area is first limited to the configured ScreenX/ScreenY, so the preset
            // caps below only ever shrink the result further.
            if (w > MyGlobal.Cfg.ScreenX)
                w = MyGlobal.Cfg.ScreenX;
            if (h > MyGlobal.Cfg.ScreenY)
                h = MyGlobal.Cfg.ScreenY;

            // Orientation picks which side gets the larger cap. For example, a 1920x1040 landscape
            // area with MySize 1 gives w=800 and h=500, while a 1080x1920 portrait area gives
            // w=500 and h=800.
            if (MySize == 0)
            {
                if (w > h)
                {
                    if (w >= 320) w = 320;
                    if (h >= 240) h = 240;
                }
                else
                {
                    if (w >= 240) w = 240;
                    if (h >= 320) h = 320;
                }
            }
            if (MySize == 1)
            {
                if (w > h)
                {
                    if (w >= 800) w = 800;
                    if (h >= 500) h = 500;
                }
                else
                {
                    if (w >= 500) w = 500;
                    if (h >= 800) h = 800;
                }
            }
            if (MySize == 2)
            {
                if (w > h)
                {
                    if (w >= 1000) w = 1000;
                    if (h >= 550) h = 550;
                }
                else
                {
                    if (w >= 550) w = 550;
                    if (h >= 1000) h = 1000;
                }
            }
            int PLeft, PTop;
            // Centring uses the full working-area width and height, not the
            // ScreenX/ScreenY-clamped values. Continuing the 1920x1040 example with 800x500,
            // PLeft=(1920-800)/2=560 and PTop=(1040-500)/2=270.
            PLeft = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - w) / 2;
            PTop = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - h) / 2;
            // Cfg is rewritten only when size or work-area origin changed, so an unchanged
            // geometry keeps whatever OX/OY were stored earlier.
            if ((w != MyGlobal.Cfg.X) || (h != MyGlobal.Cfg.Y) || (L != MyGlobal.Cfg.L) || (T != MyGlobal.Cfg.T))
            {
                MyGlobal.Cfg.X = w;
                MyGlobal.Cfg.Y = h;
                MyGlobal.Cfg.L = L;
                MyGlobal.Cfg.T = T;
                // default center on screen
                MyGlobal.Cfg.OX = PLeft;
                MyGlobal.Cfg.OY = PTop;
            }
            // position set by the main form
            if (MainFrm.NewLeft != -1)
            {
                MyGlobal.Cfg.OX = MainFrm.NewLeft;
                // L is zeroed so that the Location sum L+OX in ShowEditYesNo equals NewLeft as an
                // absolute screen coordinate; T is zeroed below for the same reason. A value of -1
                // means no override.
                MyGlobal.Cfg.L = 0;
            }
            if (MainFrm.NewTop != -1)
            {
                MyGlobal.Cfg.OY = MainFrm.NewTop;
                MyGlobal.Cfg.T = 0;
            }
        }
        /// <summary>
        /// Rebuilds every control from the current Cfg geometry, shows the form modally and returns
        /// OK for the right-hand button or Abort for the left-hand one. OnlyOK omits the left
        /// button; YesNo switches the labels from OK/Cancel to Yes/No.
        /// </summary>
        public DialogResult ShowEditYesNo(String ATitle, String AComment, Boolean OnlyOK, Boolean YesNo)
        {
            Color FColor = Color.White;
            Color BColor = Color.Black;
            Color ALColor = Color.White;
            Color ADColor = Color.Black;
            this.ForeColor = FColor;
            this.BackColor = BColor;
            // Position is the work-area origin plus the offset OnResize stored, or the MainFrm
            // override with L/T set to 0.
            Location = new Point(MyGlobal.Cfg.L + MyGlobal.Cfg.OX, MyGlobal.Cfg.T + MyGlobal.Cfg.OY);
            this.Size = new Size(MyGlobal.Cfg.X, MyGlobal.Cfg.Y);
            // Clearing first lets the same instance be shown again without stacking a second set
            // of controls.
            Controls.Clear();
            if (MainFrm.NewOnTop) TopMost = true;
            // Four 2-pixel panels in the foreground colour draw a frame along each edge, since the
            // form itself has no border.
            Panel pnlLeft = new Panel();
            pnlLeft.Location = new Point(0, 0);
            pnlLeft.Size = new Size(2, MyGlobal.Cfg.Y);
            pnlLeft.BackColor = FColor;
            Controls.Add(pnlLeft);
            Panel pnlTop = new Panel();
            pnlTop.Location = new Point(0, 0);
            pnlTop.Size = new Size(MyGlobal.Cfg.X, 2);
            pnlTop.BackColor = FColor;
            Controls.Add(pnlTop);
            Panel pnlBottom = new Panel();
            pnlBottom.Location = new Point(0, MyGlobal.Cfg.Y - 2);
            pnlBottom.Size = new Size(MyGlobal.Cfg.X, 2);
            pnlBottom.BackColor = FColor;
            Controls.Add(pnlBottom);
            Panel pnlRight = new Panel();
            pnlRight.Location = new Point(MyGlobal.Cfg.X - 2, 0);
            pnlRight.Size = new Size(2, MyGlobal.Cfg.Y);
            pnlRight.BackColor = FColor;
            Controls.Add(pnlRight);
            ibTitle = new ImageButton(true, false, null, MyGlobal);
            ibTitle.Size = new Size(MyGlobal.Cfg.X - 8, 20);
            ibTitle.Location = new Point(4, 4);
            ibTitle.Text = ATitle;
            this.Text = ATitle;
            ibTitle.SetFont(MyGlobal.Cfg.DialogHeaderFontName, MyGlobal.Cfg.DialogHeaderFontSize,
                MyGlobal.Cfg.DialogHeaderFontStyle);
            ibTitle.Border = false;
            ibTitle.ImageAlign = "center";
            ibTitle.SetColors(FColor, BColor, ALColor, ADColor);
            Controls.Add(ibTitle);
            ibDetails = new ImageButton(false, false, null, MyGlobal);
            // The body fills the space between the 20-pixel title (ending at 24) and the button
            // row. With a 320x240 dialog it is 312 wide and 240-44-28=168 high.
            ibDetails.Size = new Size(MyGlobal.Cfg.X - 8, MyGlobal.Cfg.Y - 44 - 28);
            ibDetails.Location = new Point(4, 28);
            ibDetails.Text = AComment;
            ibDetails.SetFont(MyGlobal.Cfg.DialogFontName, MyGlobal.Cfg.DialogFontSize,
                MyGlobal.Cfg.DialogFontStyle);
            ibDetails.Border = false;
            ibDetails.ImageAlign = "note";
            ibDetails.SetColors(FColor, BColor, ALColor, ADColor);
            Controls.Add(ibDetails);
            ibOK = new ImageButton(true, false, null, MyGlobal);
            ibOK.Size = new Size(60, 40);
            // Both buttons are 60x40 and sit 44 pixels above the bottom edge; OK is right-aligned
            // at X-64, and the second button is left-aligned at 4.
            ibOK.Location = new Point(MyGlobal.Cfg.X - 64, MyGlobal.Cfg.Y - 44);
            if (YesNo)
            {
                ibOK.Text = "Yes";
                if (MyGlobal.Cfg.Language == "GERMAN") ibOK.Text = "Ja";
            }
            else
                ibOK.Text = "OK";
            ibOK.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize,
                MyGlobal.Cfg.DialogButtonFontStyle);
            ibOK.Border = true;
            ibOK.SetColors(FColor, BColor, ALColor, ADColor);
            ibOK.Click += new System.EventHandler(this.ibOK_Click);
            // A configured button image is looked up first in the SYMBOLS folder under STDPATH,
            // then directly in STDPATH; if neither file exists the plain bordered text button is
            // kept.
            if (MyGlobal.Cfg.ButtonImage != "")
            {
                String tFilename = "";
                String SimFilename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                if (System.IO.File.Exists(SimFilename))
                    tFilename = SimFilename;
                else
                {
                    SimFilename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                    if (System.IO.File.Exists(SimFilename))
                        tFilename = SimFilename;
                }
                if (tFilename != "")
                {
                    try
                    {
                        ibOK.MyButtonImage = new Bitmap(tFilename);
                        ibOK.Border = false;
                    }
                    catch
                    {
                        // If loading the bitmap throws, the button keeps Border=true and no image,
                        // so it still appears as a bordered text button.
                        ibOK.MyButtonImage = null;
                    }
                }
            }
            Controls.Add(ibOK);
            if (!OnlyOK)
            {
                ibAbort = new ImageButton(true, false, null, MyGlobal);
                ibAbort.Size = new Size(60, 40);
                ibAbort.Location = new Point(4, MyGlobal.Cfg.Y - 44);
                if (YesNo)
                {
                    ibAbort.Text = "No";
                    if (MyGlobal.Cfg.Language == "GERMAN") ibAbort.Text = "Nein";
                }
                else
                {
                    ibAbort.Text = "Cancel";
                    if (MyGlobal.Cfg.Language == "GERMAN") ibAbort.Text = "Abbr";
                }
                ibAbort.SetFont(MyGlobal.Cfg.DialogButtonFontName, MyGlobal.Cfg.DialogButtonFontSize,
                    MyGlobal.Cfg.DialogButtonFontStyle);
                ibAbort.Border = true;
                ibAbort.SetColors(FColor, BColor, ALColor, ADColor);
                ibAbort.Click += new System.EventHandler(this.ibAbort_Click);
                if (MyGlobal.Cfg.ButtonImage != "")
                {
                    String tFilename = "";
                    String SimFilename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyGlobal.Cfg.ButtonImage);
                    if (System.IO.File.Exists(SimFilename))
                        tFilename = SimFilename;
                    else
                    {
                        SimFilename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyGlobal.Cfg.ButtonImage);
                        if (System.IO.File.Exists(SimFilename))
                            tFilename = SimFilename;
                    }
                    if (tFilename != "")
                    {
                        try
                        {
                            ibAbort.MyButtonImage = new Bitmap(tFilename);
                            ibAbort.Border = false;
                        }
                        catch
                        {
                            ibAbort.MyButtonImage = null;
                        }
                    }
                }
                Controls.Add(ibAbort);
            }

            // The timer is enabled only while ShowDialog blocks and is turned off again once the
            // dialog closes.
            timer1.Enabled = true;
            ShowDialog();
            timer1.Enabled = false;
            // Callers must test for Abort, not Cancel, to detect the No/Cancel button.
            return DialogResult;
        }
        private void ibOK_Click(object sender, EventArgs e)
        {
            if (MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
        private void ibAbort_Click(object sender, EventArgs e)
        {
            if (MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
            // Abort, not Cancel, marks the left-hand button; ShowEditYesNo returns this value
            // unchanged.
            DialogResult = System.Windows.Forms.DialogResult.Abort;
            Close();
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Stops the timer if the form is closed by any path.
        /// </summary>
        private void EditYesNo_Closed(object sender, EventArgs e)
        {
            timer1.Enabled = false;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditYesNo));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // EditYesNo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EditYesNo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "EditYesNo";
            this.ResumeLayout(false);

        }
    }
}
