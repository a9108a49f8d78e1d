/*
 * Shows a modal, borderless countdown screen: a large header above a 40-pixel strip that shows the
 * remaining seconds, which closes itself when the count reaches zero. ShowScreenClean builds the
 * controls, converts the timeout to 100 ms ticks and starts SceneTimer; each tick decrements the
 * count and updates the strip. OnResize sizes the form to the working area, capped at 1280x1024
 * and centred, and writes that geometry into the shared MyGlobal.Cfg that ShowScreenClean then
 * reads for placement.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Web;
namespace WELDEREN
{
    public class FScreenClean : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer SceneTimer;
        // ************************ P R O P E R T I E S ****************************
        private int s;
        /// <summary>
        /// MyTimeout and RunTimeout count tenths of a second; RunTimeout is the live countdown that
        /// SceneTimer_Tick decrements.
        /// </summary>
        private int MyTimeout;
        private int RunTimeout;
        private String MyHeader;
        public Boolean ItsOpen = false;
        private Global MyGlobal;
        //
        // ************************* M E T H O D S ********************************
        //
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
            this.SceneTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // SceneTimer
            // 
            this.SceneTimer.Tick += new System.EventHandler(this.SceneTimer_Tick);
            // 
            // FScreenClean
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FScreenClean";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "FScreenClean";
            this.ResumeLayout(false);
        }
        public FScreenClean(Global AGlobal)
        {
            MyGlobal = AGlobal;
            InitializeComponent();
        }
        ImageButton ibTitle;
        ImageButton ibTime;
        /// <summary>
        /// Blocks in ShowDialog until the countdown closes the form. A timeout of 0 or less never
        /// makes RunTimeout positive, so the form does not close itself.
        /// </summary>
        public void ShowScreenClean(String AHeader, int ATimeout)
        {
            ItsOpen = true;
            MyHeader = AHeader;
            // Seconds become 100 ms ticks; for example, ATimeout 5 gives 50 ticks.
            MyTimeout = ATimeout * 10;
            RunTimeout = ATimeout * 10;
            Color FColor = Color.White;
            Color BColor = Color.Black;
            Color ALColor = Color.White;
            Color ADColor = Color.Black;
            this.ForeColor = FColor;
            this.BackColor = BColor;
            Controls.Clear();
            ibTitle = new ImageButton(true, false, null, MyGlobal);
            ibTitle.Size = new Size(MyGlobal.Cfg.X - 8, MyGlobal.Cfg.Y - 48);
            ibTitle.Location = new Point(4, 4);
            ibTitle.Text = AHeader;
            this.Text = AHeader;
            ibTitle.SetFont(MyGlobal.Cfg.DialogHeaderFontName, MyGlobal.Cfg.DialogHeaderFontSize,
                MyGlobal.Cfg.DialogHeaderFontStyle);
            ibTitle.Border = false;
            ibTitle.ImageAlign = "center";
            ibTitle.SetColors(FColor, BColor, ALColor, ADColor);

            Controls.Add(ibTitle);
            ibTime = new ImageButton(true, false, null, MyGlobal);
            ibTime.Size = new Size(MyGlobal.Cfg.X - 8, 40);
            ibTime.Location = new Point(4, MyGlobal.Cfg.Y - 40);
            // Placeholder text, replaced by the seconds count on the first timer tick.
            ibTime.Text = "XX";
            ibTime.SetFont(MyGlobal.Cfg.DialogHeaderFontName, MyGlobal.Cfg.DialogHeaderFontSize,
                MyGlobal.Cfg.DialogHeaderFontStyle);
            ibTime.Border = false;
            ibTime.ImageAlign = "center";
            ibTime.SetColors(FColor, BColor, ALColor, ADColor);
            Controls.Add(ibTime);


            Location = new Point(MyGlobal.Cfg.L + MyGlobal.Cfg.OX, MyGlobal.Cfg.T + MyGlobal.Cfg.OY);
            this.Size = new Size(MyGlobal.Cfg.X, MyGlobal.Cfg.Y);

            this.Refresh();
            SceneTimer.Interval = 100;
            this.Refresh();
            SceneTimer.Enabled = true;
            ShowDialog();
            SceneTimer.Enabled = false;
        }
        /// <summary>
        /// Runs every 100 ms. It closes the form on the tick that brings RunTimeout to 0 and, on
        /// every tick, shows the whole seconds left.
        /// </summary>
        private void SceneTimer_Tick(object sender, EventArgs e)
        {
            if (RunTimeout > 0)
            {
                RunTimeout--;
                if (RunTimeout == 0)
                {
                    Close();
                }
            }
            SceneTimer.Interval = 100;
            // Integer division truncates: with 5 s, the first tick leaves 49 and shows "4s", and
            // the display reaches "0s" on the closing tick.
            int zl = RunTimeout / 10;
            ibTime.SetText(zl.ToString() + "s");
        }
        /// <summary>
        /// Limits the form to 1280x1024 and centres it inside a larger working area by storing the
        /// half-excess as OX/OY. For example, a 1920x1080 area gives OX=320, OY=28 and a size of
        /// 1280x1024.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            int w, h, L, T, OX, OY;
            L = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Left;
            T = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Top;
            w = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
            h = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
            OX = 0; OY = 0;
            if (w >= 1280)
            {
                OX = (w - 1280) / 2;
                w = 1280;
            }
            if (h >= 1024)
            {
                OY = (h - 1024) / 2;
                h = 1024;
            }

            // These are the same Cfg fields that EditYesNo reads, so a resize here changes where
            // later dialogs are placed.
            if ((w != MyGlobal.Cfg.X) || (h != MyGlobal.Cfg.Y) || (L != MyGlobal.Cfg.L) || (T != MyGlobal.Cfg.T))
            {
                MyGlobal.Cfg.X = w;
                MyGlobal.Cfg.Y = h;
                MyGlobal.Cfg.L = L;
                MyGlobal.Cfg.T = T;
                MyGlobal.Cfg.OX = OX;
                MyGlobal.Cfg.OY = OY;
            }
        }
    }
}
