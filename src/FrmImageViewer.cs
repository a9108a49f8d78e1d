/*
 * Shows a borderless, black, modal slideshow of the .jpg, .png and .bmp files in one folder, sized
 * and placed from the shared Global configuration, and closes itself after a set time or on a
 * click. Callers construct it with the overall timeout, call Add with folder, per-image time and
 * effect, then call ShowImageViewer, which builds the picture box, lists the files and blocks in
 * ShowDialog. A 100 ms timer counts down both the close timeout and the per-image counter, picking
 * images in order (NEXT) or at random (RANDOM) and flagging each shown one until every image has
 * had its turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

namespace WELDEREN
{
	public class FImageViewer : System.Windows.Forms.Form
	{

		private System.Windows.Forms.Timer SceneTimer;

		int s;

		int MyTimeout;
		int RunTimeout;
		public string MyImagePath;
		public string MyImageDetailPath;
		public int MyImageTimeout;
		public int MyImageTimeoutCnt;
		public string MyImageEffect;
		private System.Windows.Forms.PictureBox ibBMP;

		string[] Bilder;
		ArrayList Pics;

		public bool ItsOpen;

		System.Random r;

		Global MyGlobal;

		/// <summary>
		/// Timeouts are given in seconds and kept as 100 ms ticks, so ATimeout 30 becomes 300
		/// ticks. MyGlobal is assigned before InitializeComponent because setting ClientSize there
		/// runs OnResize, which reads MyGlobal.Cfg.
		/// </summary>
		public FImageViewer(int ATimeout, Global AGlobal)
		{		

			MyGlobal = AGlobal;

            r = new Random(DateTime.Now.Millisecond);

			ItsOpen = true;

			MyTimeout = ATimeout * 10;
			RunTimeout = ATimeout * 10;

			MyImageTimeoutCnt = 0;

			InitializeComponent();

			this.Left = 0;
			this.Height = 0;

		}

		/// <summary>
		/// Recomputes the slideshow area as the working area clamped to Cfg.ScreenX/ScreenY and
		/// centred by half the leftover space; for example, a width of 1920 clamped to 1280 gives
		/// an OX of 320. Here h holds the working area's left edge and l its top, matching Cfg.L
		/// and Cfg.T.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			
			base.OnResize(e);
			
			int x, y, l, t, ok;
			int w, h;

			h = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Left;
			l = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Top;

			x = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
			y = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;

			if (x > MyGlobal.Cfg.ScreenX)
			{
				x = MyGlobal.Cfg.ScreenX;
			}

			if (y > MyGlobal.Cfg.ScreenY)
			{
				y = MyGlobal.Cfg.ScreenY;
			}

			t = (Screen.PrimaryScreen.WorkingArea.Width - x) / 2;
			w = (Screen.PrimaryScreen.WorkingArea.Height - y) / 2;

			// Cfg is rewritten only when the size or the working-area corner differs from what it
			// already holds.
			ok = 0;
			if (x != MyGlobal.Cfg.X) ok = 1;
			if (y != MyGlobal.Cfg.Y) ok = 1;
			if (h != MyGlobal.Cfg.L) ok = 1;
			if (l != MyGlobal.Cfg.T) ok = 1;

			if (ok == 1)
			{
				MyGlobal.Cfg.X = x;
				MyGlobal.Cfg.Y = y;
				MyGlobal.Cfg.L = h;
				MyGlobal.Cfg.T = l;
				MyGlobal.Cfg.OX = t;
				MyGlobal.Cfg.OY = w;
			}

			// A NewLeft or NewTop other than -1 replaces the centring offset, and L or T is zeroed
			// so that the value acts as an absolute position.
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
		/// Only stores the settings; nothing is loaded until ShowImageViewer runs.
		/// </summary>
		public void Add(string AImagePath, int ATimeout, string AEffect)
		{
			MyImagePath = AImagePath;
			MyImageTimeout = ATimeout;
			MyImageEffect = AEffect;
		}

		public void ShowImageViewer()
		{

			Location = new Point(MyGlobal.Cfg.L + MyGlobal.Cfg.OX, MyGlobal.Cfg.T + MyGlobal.Cfg.OY);
			this.Size = new Size(MyGlobal.Cfg.X, MyGlobal.Cfg.Y);

			ibBMP = new System.Windows.Forms.PictureBox();

			ibBMP.Parent = this;
			ibBMP.Size = new Size(MyGlobal.Cfg.X, MyGlobal.Cfg.Y);
			ibBMP.Location = new Point(0, 0);
			ibBMP.SizeMode = PictureBoxSizeMode.StretchImage;
			ibBMP.Click += new System.EventHandler(this.FImageViewer_Click);
			this.Controls.Add(ibBMP);

            // The folder is first looked up under STDPATH. If that throws, the path is tried as
            // given, and a failure there reaches the caller.
            try
            {

                if (MyImagePath.EndsWith("\\"))
                {

                    MyImageDetailPath = MyGlobal.STDPATH + MyImagePath;

                }
                else
                {

                    MyImageDetailPath = MyGlobal.STDPATH + MyImagePath + "\\";

                }

                Bilder = Directory.GetFileSystemEntries(MyGlobal.LINUXFilePath(MyImageDetailPath));

            }
            catch
            {

                if (MyImagePath.EndsWith("\\"))
                {

                    MyImageDetailPath = MyImagePath;

                }
                else
                {

                    MyImageDetailPath = MyImagePath + "\\";

                }

                Bilder = Directory.GetFileSystemEntries(MyGlobal.LINUXFilePath(MyImageDetailPath));

            }

			Pics = new ArrayList();

			for (int x = 0; x < Bilder.Length; x++)
			{

				bool lOk = false;
				// Suffixes are matched case-sensitively, so a file ending in .JPG is skipped.
				if (Bilder[x].EndsWith(".jpg")) lOk = true;				
				if (Bilder[x].EndsWith(".png")) lOk = true;
				if (Bilder[x].EndsWith(".bmp")) lOk = true;

				if (lOk)
				{

					ImageItemStruct ims;

					ims.File = Bilder[x];
					// Flag 0 means the image has not yet been shown in the current round.
					ims.Flag = 0;

					Pics.Add(ims);

				}
			}

			Bilder = null;

			SceneTimer.Interval = 100;
			this.Refresh();
			SceneTimer.Enabled = true;
			// ShowDialog blocks until the form closes, so the timer is switched off only
			// afterwards.
			ShowDialog();
			SceneTimer.Enabled = false;

		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{

			this.SceneTimer = new System.Windows.Forms.Timer();
			this.SceneTimer.Enabled = true;
			this.SceneTimer.Tick += new System.EventHandler(this.SceneTimer_Tick);

			this.FormBorderStyle = FormBorderStyle.None;
			this.BackColor = Color.Black;
			this.ClientSize = new Size(320, 320);
			this.ControlBox = false;
			this.Click += new System.EventHandler(this.FImageViewer_Click);
			this.Closed += new System.EventHandler(this.FImageViewer_Closed);

		}

		private void FImageViewer_Closed(Object sender, System.EventArgs e)
		{

			SceneTimer.Enabled = false;
			ItsOpen = false;

		}

		private void SceneTimer_Tick(Object sender, System.EventArgs e)
		{

			// A start value of 0 never closes the form by time.
			if (RunTimeout > 0)
			{

				RunTimeout--;

				if (RunTimeout == 0)
				{
					Close();
				}

			}

			if (MyImageEffect == "NEXT")
			{		
				// The counter starts at 0, so the first image appears on the first tick. With
				// MyImageTimeout 5 it is reset to 50, and the next image follows 51 ticks later.
				if (MyImageTimeoutCnt == 0)
				{
					int x;
					int y;
					ImageItemStruct ims;
					ims.File = "";
					MyImageTimeoutCnt = MyImageTimeout * 10;

					if (Pics.Count >= 1)
					{

						x = 0;
						y = -1;
						for (; x < Pics.Count; x++)
						{

							ims = (ImageItemStruct)(Pics[x]);

							if (ims.Flag == 0)
							{
								y = x;
								break;
							}
						}

						// Once every image has been shown, all flags are cleared and the round
						// restarts at the first image.
						if (y == -1)
						{

							x = 0;
							y = -1;
							for (; x < Pics.Count; x++)
							{

								ims = (ImageItemStruct)(Pics[x]);
								ims.Flag = 0;

								// ImageItemStruct is a value type, so each changed copy must be
								// written back into Pics.
								Pics[x] = ims;

							}

							y = 0;

						}
																	
						ims = (ImageItemStruct)(Pics[y]);
						ims.Flag = 1;
						Pics[y] = ims;
						ibBMP.Image = new Bitmap(ims.File);
					}
				}
				else
				{
					MyImageTimeoutCnt--;
				}
			}

			if (MyImageEffect == "RANDOM")
			{		
				if (MyImageTimeoutCnt == 0)
				{
					int x;
					int y;
					ImageItemStruct ims;
					ims.File = "";
					MyImageTimeoutCnt = MyImageTimeout * 10;

					if (Pics.Count >= 1)
					{

						x = 0;
						y = -1;
						for (; x < Pics.Count; x++)
						{

							ims = (ImageItemStruct)(Pics[x]);

							if (ims.Flag == 0)
							{
								y = x;
								break;
							}
						}

						if (y == -1)
						{

							x = 0;
							y = -1;
							for (; x < Pics.Count; x++)
							{

								ims = (ImageItemStruct)(Pics[x]);
								ims.Flag = 0;
								Pics[x] = ims;

							}
						}
	
						// Draws random indexes until an unshown image comes up. The reset above
						// guarantees at least one exists, so the loop ends.
						while (true)
						{
						
							y = r.Next(Pics.Count);
							ims = (ImageItemStruct)(Pics[y]);
							if (ims.Flag == 1) continue;
							break;
						}

						ims.Flag = 1;
						Pics[y] = ims;
						ibBMP.Image = new Bitmap(ims.File);

					}
				}
				else
				{
					MyImageTimeoutCnt--;
				}
			}

			SceneTimer.Interval = 100;

		}

		private void FImageViewer_Click(Object sender, System.EventArgs e)
		{
			Close();
		}

	}

	/// <summary>
	/// Orders Tokens by Name using string.CompareTo.
	/// </summary>
	public class TOKENComparer : IComparer<Tokens>
   {
      	public int Compare(Tokens a, Tokens b)
		{
			return a.Name.CompareTo(b.Name);
		}
   }

}
