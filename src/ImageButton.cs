/*
 * One owner-drawn WinForms control renders many kinds of scene element: buttons, sliders, lists,
 * dials, pictures, embedded video and web pages. The upper-cased ImageAlign string chooses which.
 * Setters store state and invalidate. OnPaint draws into an offscreen bitmap that OnResize sizes,
 * then copies it to the screen in one step. Mouse handlers turn presses and drags into Up/Dn
 * flags, DblValue changes and calls into the owning Scene; an ImageTimer, made only for timed
 * buttons, runs from press to release. Dispose releases the bitmap, timer, browser, video and all
 * held images.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.IO.Ports;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace WELDEREN
{
	/// <summary>
	/// Beschreibung für ImageButton.
	/// </summary>
	public class ImageButton : Control
	{

	        public String ImageName= "";

        //To Send the MCI Strings we will use the following Method.      
        
	        [DllImport("winmm.dll", EntryPoint = "mciSendString", CharSet = CharSet.Auto)]
            private static extern int mciSendString(string command, StringBuilder buffer, int bufferSize, IntPtr hwndCallback);
            [DllImport("winmm.dll", EntryPoint = "mciGetErrorString", CharSet = CharSet.Auto)]
            private static extern int mciGetErrorString(int errorCode, StringBuilder errorText, int errorTextSize);

		/// <summary>
		/// Created on the first WEB paint and added as a docked child control; disposed and set to
		/// null in Dispose.
		/// </summary>
		System.Windows.Forms.WebBrowser MyBrowser;

        Image image;    //Normales Image
        Image onimage;  //Image on_state
        Image offimage; //Image off_state

        Image s0image;
        Image s1image;
        Image s2image;
        
        Image ButtonImage; //Image hinter Text

        /// <summary>
        /// True from a button's mouse-down to its mouse-up; while it or OnOffValue is set, OnPaint
        /// uses the on colours and on image.
        /// </summary>
        Boolean bPushed;

        /// <summary>
        /// Offscreen bitmap and its Graphics, both rebuilt to the client size by OnResize; while
        /// either is null (zero size), OnPaint draws nothing.
        /// </summary>
        Bitmap m_bmpOffscreen;
        Graphics gxOff;	

		bool border;

			public Color OffForeColor;
			public Color OffBackColor;
			public Color OnForeColor;
			public Color OnBackColor;
			public Color HeaderColor;
			public Color SelectedColor;

			/// <summary>
			/// Display mode, stored upper-case through ImageAlign; OnPaint, Dispose, SetHeader and
			/// the mouse handlers all branch on it.
			/// </summary>
			String imagealign;

			/// <summary>
			/// Body font. The header font equals it unless SetHeaderFont runs after SetFont; until
			/// either runs, HeaderFontName is null and OnPaint reuses the body font.
			/// </summary>
			String FontName;
			float FontSize;
			FontStyle FontSt;
			String HeaderFontName;
			float HeaderFontSize;
			FontStyle HeaderFontSt;

			bool IsButton;
			bool WithTimer;
			bool OnOffValue;
			int  ThreeStateValue;

			/// <summary>
			/// Main value. It is the 0..100 position of bars and sliders and the selected row index
			/// in LIST mode. In GRAPH mode it is the dial value when no expression supplies one.
			/// </summary>
			public double DblValue;

			public ImageTimer MyTimer;
			/// <summary>
			/// Reset to 0 on press and release; drags on SLIDERBUTTON and SLIDER1BUTTON set it to
			/// 100 before calling the scene handler.
			/// </summary>
			public int MyTimerCount;
            public int MyValue;

			/// <summary>
			/// Inner margins in pixels; they size the text area and bars and also define the edge
			/// strips that act as down and up areas for sliders and lists.
			/// </summary>
			public int BorderX;
			public int BorderY;

			public NewEntryStruct entry;

			String GraphType = "NONE";
			float  GraphXMax = 100;
			float  GraphYMax = 100;
			float[] GraphX = new float[30];
			float[] GraphY = new float[30];
			String[] GraphXText = new String[30];
			String[] GraphYText = new String[30];
			String[] GraphName = new String[30];
			Color[] GraphColor = new Color[30];
			String GraphXName = "";
			String GraphYName = "";

			float[] GraphRangeStart = new float[10];
			float[] GraphRangeEnd = new float[10];
			float[] GraphRangeValue = new float[10];
			Color[] GraphRangeColor = new Color[10];

			/// <summary>
			/// Direction flags set by OnMouseDown from where the press lands and cleared by
			/// OnMouseUp.
			/// </summary>
			public bool Up;
			public bool Dn;
			public int DistanceY;
			public int LengthY;
			public String Header;
			public String TextTop;
            public bool IsSelected;
			/// <summary>
			/// List state written by the LIST branch of OnPaint. MaxList and ListMax hold the row
			/// count, ListZeilen the visible rows, ListHeigth the row height, and StartList the
			/// first visible row. NextList and mouse clicks read them, so they hold the values of
			/// the last paint.
			/// </summary>
			public int MaxList;
			public int StartList;
			public float ListHeigth;
			public int ListZeilen;
            public int ListMax;

            /// <summary>
            /// True from mouse-down to mouse-up; drags change slider values only while it is set.
            /// </summary>
            public bool ItsDown;

	        private int dx, dy;

            /// <summary>
            /// Last URL handed to the browser, so a repaint navigates only when Text changes.
            /// </summary>
            private String MyOldUrl;

            private Scene MyScene;
            private Global MyGlobal;

            /// <summary>
            /// MCI alias that every video command addresses; each instance uses the same name.
            /// LastVideoFile restarts playback only when Text changes.
            /// </summary>
            String VideoAlias="ALMERIA_VIDEO";
            String LastVideoFile = "";

			/// <summary>
			/// Dial scale: values from GraphXMin to GraphXMax map to angles starting at GraphXNull
			/// and spanning GraphXLength degrees; the Y fields map onto a vertical pixel axis.
			/// </summary>
			float GraphXMin=0;
			float GraphYMin=0;
			float GraphXNull=0;
			float GraphYNull=0;
			float GraphXLength;
			float GraphYLength;

			float GraphFactorA;
			float GraphFactorB;
			float GraphFactorC;
			float GraphFactorD;

			float GraphPolyXMin=0;
			float GraphPolyXMax;
			float GraphPolyYMin=0;
			float GraphPolyYMax;
			float GraphPolyX0=0;

			float GraphX1Actual=0;
			float GraphX2Actual=0;
			float GraphX3Actual=0;
			float GraphX4Actual=0;
			float GraphY1Actual=0;
			float GraphY2Actual=0;
			float GraphY3Actual=0;
			float GraphY4Actual=0;

			bool GraphUseActualX1=false;
			bool GraphUseActualX2=false;
			bool GraphUseActualX3=false;
			bool GraphUseActualX4=false;
			bool GraphUseActualY1=false;
			bool GraphUseActualY2=false;
			bool GraphUseActualY3=false;
			bool GraphUseActualY4=false;

			/// <summary>
			/// Clamps x into GraphXMin..GraphXMax and maps it linearly onto
			/// GraphXNull..GraphXNull+GraphXLength. With the dial's 0..100, 45 and 270, x=50 gives
			/// 50/100*270+45 = 180, while x=150 is clamped to 100 and gives 315.
			/// </summary>
			float GraphScaleX(float x)
			{
			    try
			    {
			        if (x > GraphXMax) x = GraphXMax;
			        if (x < GraphXMin) x = GraphXMin;

			        float xxx = ((x - GraphXMin) / (GraphXMax - GraphXMin)*GraphXLength);
			        return (xxx + GraphXNull);
			    }
			    catch
			    {
			        // Any exception yields the start of the scale.
			        return GraphXNull;
			    }
			}

			/// <summary>
			/// Same clamping and mapping for y, but subtracted from GraphYNull because screen y
			/// grows downwards. With GraphYMin 0, GraphYMax 100, GraphYLength 200 and GraphYNull
			/// 250, y=25 gives 250-50 = 200.
			/// </summary>
			float GraphScaleY(float y)
			{
			    try
			    {
			        if (y > GraphYMax) y = GraphYMax;
			        if (y < GraphYMin) y = GraphYMin;

			        float yyy = ((y - GraphYMin) / (GraphYMax - GraphYMin) * GraphYLength);
			        return (GraphYNull - yyy);
			    }
			    catch
			    {
			        return GraphYNull;
			    }
			}


            /// <summary>
            /// Plays VideoPath inside the window Handle, stretched to width by heigth. Closing the
            /// alias first lets it be reopened with a new file. Open, window and put use wait so
            /// each step finishes before play, which returns at once. Return texts are not checked.
            /// </summary>
            private void MCIPlay(String VideoPath, IntPtr Handle, int width, int heigth, bool Repeat)
            {
                String s;

                s = String.Format("close \"{0}\" ", VideoAlias);
                SendMCIString(s, System.IntPtr.Zero);

                s = String.Format("open \"{0}\" alias {1} wait", VideoPath, VideoAlias);
                SendMCIString(s, System.IntPtr.Zero);

                s = String.Format("window {0} handle {1} wait", VideoAlias, Handle);
                SendMCIString(s, System.IntPtr.Zero);

                s = String.Format("put {0} destination at {1} {2} {3} {4} wait", VideoAlias, 0, 0, width, heigth);
                SendMCIString(s, System.IntPtr.Zero);

                if (!Repeat)
                {
                    s = String.Format("play {0}", VideoAlias);
                }
                else
                {
                    s = String.Format("play {0} repeat", VideoAlias);
                }

                SendMCIString(s, System.IntPtr.Zero);
            }

            private void MCIPause()
            {
                String s;

                s = String.Format("status {0} mode", VideoAlias);
                // If the device is not already paused, the pause command replaces the query;
                // otherwise the status query is simply sent again and nothing changes.
                if(SendMCIString(s, System.IntPtr.Zero).ToLower() != "paused") s = String.Format("pause {0}", VideoAlias);
                SendMCIString(s, System.IntPtr.Zero);
            }

            private void MCIResume()
            {
                String s;

                s = String.Format("status {0} mode",VideoAlias);
                // Only a paused video gets play; in any other mode the status query is resent.
                if (SendMCIString(s, System.IntPtr.Zero).ToLower() == "paused") s = String.Format("play {0}", VideoAlias);
                SendMCIString(s, System.IntPtr.Zero);
            }

            private void MCIStop()
            {
                String s;

                // Closing the alias stops playback and frees the device; MCIPlay opens it again.
                s = String.Format("close {0}",VideoAlias);
                SendMCIString(s, System.IntPtr.Zero);
            }

        /// <summary>
        /// Send strings to the media control interface for immediate execution
        /// </summary>
        /// <param name="mciString">String to send to the mci</param>
        /// <param name="hWndCallback">A handle to the window for notification</param>
        /// <returns></returns>
        private string SendMCIString(string mciString, IntPtr hWndCallback)
        {
            // Buffer for the command's text reply, such as the mode returned by a status query.
            StringBuilder sb = new StringBuilder(512);
            // Send the string and get the returned calue in case we need it.
            int returnValue = mciSendString(mciString, sb, sb.Capacity, hWndCallback);
            // On a non-zero code the reply is replaced by the error text for that code, so callers
            // receive either the answer or an error message, not the code itself.
            if (returnValue != 0)
            {
                // If zero, then no error otherwise we want to see the error
                sb = new StringBuilder(256);
                mciGetErrorString(returnValue, sb, sb.Capacity);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Draws a radial line from radius lstart to lende around (cx, cy) at winkel degrees, using
        /// sin and cos of the angle within its quadrant. 0 points down, 90 left, 180 up and 270
        /// right, so angles grow clockwise on screen; angles outside 0 to under 360 draw nothing.
        /// Example: winkel 135, lende 100 gives x=45, offsets 70 and 70, end point (cx-70, cy-70).
        /// </summary>
        protected void DrawCircleLine(ref Graphics gx, int lstart, int lende, double winkel, Color PenColor, int cx, int cy)
        {
            int x1, y1, x2, y2;
            double x;

            Pen MyPen = new Pen(PenColor);

            if ((winkel >= 0) && (winkel < 90))
            {
                x = winkel;
                x1 = (int)(((double)lstart) * Math.Sin(x / 180 * Math.PI));
                y1 = (int)(((double)lstart) * Math.Cos(x / 180 * Math.PI));
                x2 = (int)(((double)lende) * Math.Sin(x / 180 * Math.PI));
                y2 = (int)(((double)lende) * Math.Cos(x / 180 * Math.PI));
                gx.DrawLine(MyPen, cx - x1, cy + y1, cx - x2, cy + y2);
                return;
            }

            if ((winkel >= 90) && (winkel < 180))
            {
                x = winkel - 90;
                y1 = (int)(((double)lstart) * Math.Sin(x / 180 * Math.PI));
                x1 = (int)(((double)lstart) * Math.Cos(x / 180 * Math.PI));
                y2 = (int)(((double)lende) * Math.Sin(x / 180 * Math.PI));
                x2 = (int)(((double)lende) * Math.Cos(x / 180 * Math.PI));
                gx.DrawLine(MyPen, cx - x1, cy - y1, cx - x2, cy - y2);
                return;
            }


            if ((winkel >= 180) && (winkel < 270))
            {
                x = winkel - 180;
                x1 = (int)(((double)lstart) * Math.Sin(x / 180 * Math.PI));
                y1 = (int)(((double)lstart) * Math.Cos(x / 180 * Math.PI));
                x2 = (int)(((double)lende) * Math.Sin(x / 180 * Math.PI));
                y2 = (int)(((double)lende) * Math.Cos(x / 180 * Math.PI));
                gx.DrawLine(MyPen, cx + x1, cy - y1, cx + x2, cy - y2);
                return;
            }

            if ((winkel >= 270) && (winkel < 360))
            {
                x = winkel - 270;
                y1 = (int)(((double)lstart) * Math.Sin(x / 180 * Math.PI));
                x1 = (int)(((double)lstart) * Math.Cos(x / 180 * Math.PI));
                y2 = (int)(((double)lende) * Math.Sin(x / 180 * Math.PI));
                x2 = (int)(((double)lende) * Math.Cos(x / 180 * Math.PI));
                gx.DrawLine(MyPen, cx + x1, cy + y1, cx + x2, cy + y2);
                return;
            }
        }

        /// <summary>
        /// Same angle convention as DrawCircleLine, returning the one point at distance diameter.
        /// Both outputs are zeroed first, so an angle outside 0..360 leaves (0, 0). Example: winkel
        /// 270, diameter 50 gives (cx+50, cy).
        /// </summary>
        protected void CalcCirclePoint(int diameter, double winkel, int cx, int cy, ref int sx, ref int sy)
        {
            sx=0;
            sy=0;

            double x;

            int x1, y1;

            if ((winkel >= 0) && (winkel < 90))
            {
                x = winkel;
                x1 = (int)(((double)diameter) * Math.Sin(x / 180 * Math.PI));
                y1 = (int)(((double)diameter) * Math.Cos(x / 180 * Math.PI));
                sx = cx - x1;
                sy = cy + y1;
                return;
            }

            if ((winkel >= 90) && (winkel < 180))
            {
                x = winkel - 90;
                y1 = (int)(((double)diameter) * Math.Sin(x / 180 * Math.PI));
                x1 = (int)(((double)diameter) * Math.Cos(x / 180 * Math.PI));
                sx = cx - x1;
                sy = cy - y1;
                return;
            }


            if ((winkel >= 180) && (winkel < 270))
            {
                x = winkel - 180;
                x1 = (int)(((double)diameter) * Math.Sin(x / 180 * Math.PI));
                y1 = (int)(((double)diameter) * Math.Cos(x / 180 * Math.PI));
                sx = cx + x1;
                sy = cy - y1;
                return;
            }

            if ((winkel >= 270) && (winkel < 360))
            {
                x = winkel - 270;
                y1 = (int)(((double)diameter) * Math.Sin(x / 180 * Math.PI));
                x1 = (int)(((double)diameter) * Math.Cos(x / 180 * Math.PI));
                sx = cx + x1;
                sy = cy + y1;
                return;
            }
        }

     	/// <summary>
     	/// Only a button created with a timer gets an ImageTimer; otherwise MyTimer stays null and
     	/// the mouse handlers never touch it, because they test IsButton and WithTimer first.
     	/// </summary>
     	public ImageButton(bool ItsAButton,bool AWithTimer, Scene AScene, Global AGlobal)
		{
            entry = new NewEntryStruct();
            entry.ActualText = "";
            entry.ActualValue = 0;
            ItsDown = false;

            MyScene = AScene;
            MyGlobal = AGlobal;

			IsButton=ItsAButton;
			bPushed=false;
			border=false;

			MaxList=0;
			StartList=0;
			ListHeigth=0;
			ListZeilen=0;
            ListMax = 0;

			Size = new System.Drawing.Size(10, 10);
			imagealign="CENTER";
			FontName="Arial";
			FontSize=8;

			OffForeColor=Color.White;
			OffBackColor=Color.Blue;
			OnForeColor=Color.Black;
			OnBackColor=Color.Blue;
			HeaderColor=Color.White;
			SelectedColor=Color.White;

			OnOffValue=false;
			ThreeStateValue=0;

			WithTimer=AWithTimer;
            ImageName = "";
			IsSelected=false;

			if((IsButton==true)&&(WithTimer==true))
			{
				MyTimer=new ImageTimer(this);
				// Idle interval; OnMouseDown drops it to 1 so the first tick follows the press
				// almost at once.
				MyTimer.Interval=1000;
			}

			BorderX = 2;
			BorderY = 2;
			entry.Name="";
			Header="";
			TextTop="";
			DistanceY=0;
			LengthY=0;
			DblValue=0;

			m_bmpOffscreen=null;
			gxOff=null;

			MyBrowser=null;
			MyOldUrl="";

			Text="";
			Header="";

			// Clears these styles; the next call sets all of them again except Opaque and
			// AllPaintingInWmPaint, leaving those two off.
			SetStyle( ControlStyles.UserPaint |
				ControlStyles.Opaque |
				ControlStyles.ResizeRedraw |
				ControlStyles.SupportsTransparentBackColor |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.EnableNotifyMessage |
				ControlStyles.OptimizedDoubleBuffer, false );

			SetStyle( ControlStyles.UserPaint |
				ControlStyles.ResizeRedraw |
				ControlStyles.SupportsTransparentBackColor |
				ControlStyles.EnableNotifyMessage |
				ControlStyles.OptimizedDoubleBuffer, true);

			// WinForms accepts a transparent back colour only because SupportsTransparentBackColor
			// was set just before; without it the assignment throws.
			BackColor = Color.Transparent;
		}

		//Border
		public void SetBorder(int x,int y)
		{
			BorderX=x;
			BorderY=y;
		}

		//Dispose
		protected override void Dispose( bool disposing )
		{
			//Media (no winmm outside Windows: closing the scene goes on)
			if(imagealign=="MEDIA") try { MCIStop(); } catch {}

			if (MyBrowser!=null)
			{
				// Cleanup
				MyBrowser.Dispose();
				MyBrowser=null;
			}

			if (m_bmpOffscreen!=null)
			{
				// Dispose of the bitmap
				m_bmpOffscreen.Dispose();
				m_bmpOffscreen=null;
			}

			if (gxOff!=null)
			{
				gxOff.Dispose();
				gxOff=null;
			}

			// TImer wahrscheinlich disablen
          	if(MyTimer!=null)
			{
				// The timer is disabled before disposal so it raises no further ticks.
				MyTimer.Enabled=false;
				MyTimer.Dispose();
				MyTimer=null;
			}

			// Images handed to the control are disposed here, so callers must not keep using them
			// after the control is disposed.
			if(ButtonImage!=null)
			{
				ButtonImage.Dispose();
				ButtonImage=null;
			}

			if(image!=null)
			{
				image.Dispose();
				image=null;
			}
			if(onimage!=null)
			{
				onimage.Dispose();
				onimage=null;
			}
			if(offimage!=null)
			{
				offimage.Dispose();
				offimage=null;
			}

			if(s0image!=null)
			{
				s0image.Dispose();
				s0image=null;
			}

			if(s1image!=null)
			{
				s1image.Dispose();
				s1image=null;
			}

			if(s2image!=null)
			{
				s2image.Dispose();
				s2image=null;
			}

			if(m_bmpOffscreen!=null)
			{
				m_bmpOffscreen.Dispose();
				m_bmpOffscreen=null;
			}
			
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Repaints only on a real change of the value.
		/// </summary>
		public void SetValue(double ADblValue)
		{   
		    if(DblValue!=ADblValue)
		    {
				DblValue=ADblValue;
				Invalidate(new Rectangle(0, 0, Width, Height));
			}
		}

		public void RefreshNow()
		{
            Invalidate(new Rectangle(0, 0, Width, Height));
		}

		public void SetOnOffValue(bool AValue)
		{
			OnOffValue=AValue;
			Invalidate(new Rectangle(0, 0, Width, Height));
		}

		public void SetThreeStateValue(int AValue)
		{
			ThreeStateValue=AValue;
			Invalidate(new Rectangle(0, 0, Width, Height));
		}

		public void SetText(String AText)
		{
			// Equal non-empty text is skipped; setting empty text always repaints.
			if((Text==AText)&&(Text!="")) return;
			
			Text=AText;
			
			Invalidate(new Rectangle(0, 0, Width, Height));
		}

		public void SetTextTop(String AText)
		{
			if((TextTop==AText)&&(TextTop!="")) return;
			
			TextTop=AText;
			
			Invalidate(new Rectangle(0, 0, Width, Height));
		}

		public void SetHeader(String AText)
		{
			// In WEB mode the header acts as a command channel to the browser: the listed words
			// trigger navigation, dialogs, refresh or stop, and any other text is neither stored
			// nor drawn.
			if((imagealign=="WEB")&&(MyBrowser!=null))
			{
				if(AText=="BACK") MyBrowser.GoBack();
				if(AText=="HOME") MyBrowser.GoHome();
				if(AText=="FORWARD") MyBrowser.GoForward();

				if(AText=="NAVIGATION_ON") MyBrowser.AllowNavigation=true;
				if(AText=="NAVIGATION_OFF") MyBrowser.AllowNavigation=false;

				if(AText=="PRINT_PREVIEW") MyBrowser.ShowPrintPreviewDialog();
				if(AText=="SAVE_AS") MyBrowser.ShowSaveAsDialog();
				if(AText=="PRINT") MyBrowser.ShowPrintDialog();

				if(AText=="REFRESH") MyBrowser.Refresh();
				if(AText=="STOP") MyBrowser.Stop();
			}
			else
			{
			   if((Header==AText)&&(Header!="")) return;

			   Header=AText;

			   Invalidate(new Rectangle(0, 0, Width, Height));
			}
		}

		public void SetSelected(bool ASelected)
		{
		   if(ASelected!=IsSelected)
		   {
			   IsSelected=ASelected;

			   Invalidate(new Rectangle(0, 0, Width, Height));
		   }
		}

		public String GetText()
		{
			return Text;
		}

		public String GetTextTop()
		{
			return TextTop;
		}

		public bool GetOnOffValue()
		{
			return OnOffValue;
		}

		public int GetThreeStateValue()
		{
			return ThreeStateValue;
		}

		public void SetColors(Color AOffFore,Color AOffBack,Color AOnFore,Color AOnBack)
		{
			// Changes only when one of the four colours differs. The control's ForeColor and
			// BackColor take the off colours, and OnPaint uses this ForeColor for value bars and
			// the dial needle.
			if((OffForeColor!=AOffFore)||(OffBackColor!=AOffBack)||(OnForeColor!=AOnFore)||(OnBackColor!=AOnBack))
			{
				OffForeColor=AOffFore;
				OffBackColor=AOffBack;
				OnForeColor=AOnFore;
				OnBackColor=AOnBack;

				ForeColor=OffForeColor;
				BackColor=OffBackColor;

			}
		}

		/// <summary>
		/// Also sets the header font, so SetHeaderFont must come afterwards to give the header a
		/// font of its own.
		/// </summary>
		public void SetFont(String AName,float ASize,FontStyle AStyle)
		{
			FontName=AName;
			FontSize=ASize;
			FontSt=AStyle;

			HeaderFontName=AName;
			HeaderFontSize=ASize;
			HeaderFontSt=AStyle;

		}

		public void SetHeaderFont(String AName,float ASize,FontStyle AStyle)
		{
			HeaderFontName=AName;
			HeaderFontSize=ASize;
			HeaderFontSt=AStyle;
		}

		//Image
		public Image Image 
		{
			get 
			{
				return image;
			}
			set 
			{
				// The control owns the image: the previous one is disposed, so it must not still
				// be in use elsewhere.
				if(image!=null) image.Dispose();
					    
				image = value;
	
				if (image != null) 
					Invalidate(new Rectangle(0, 0, ClientSize.Width, ClientSize.Height));
			}
		}

         //Image
		public Image MyButtonImage 
		{
			get 
			{
				return ButtonImage;
			}
			set 
			{
				// Same ownership as Image: the previous background image is disposed.
				if(ButtonImage!=null) ButtonImage.Dispose();
					    
				ButtonImage = value;
	
				if (ButtonImage != null) 
					Invalidate(new Rectangle(0, 0, ClientSize.Width, ClientSize.Height));
			}
		}


		//OnImage
		 public Image OnImage 
		 {
			 get {return onimage;}
			 set 
			 {
				 onimage=value;
				 // The value must not be null, because its size gives the invalidated area. Unlike
				 // Image, the previous image is not disposed here.
				 Invalidate(new Rectangle(2, 2, onimage.Width,onimage.Height));
			 }
		 }

		//OffImage
		 public Image OffImage 
		 {
			 get {return offimage;}
			 set 
			 {
				 offimage=value;
				 Invalidate(new Rectangle(2, 2, offimage.Width,offimage.Height));
			 }
		 }

		 /// <summary>
		 /// State images replace the normal image while ThreeStateValue is 0, 1 or 2; in
		 /// UPDOWNBUTTON mode s0 and s1 are drawn instead as the up and down images.
		 /// </summary>
		 public Image State0Image 
		 {
			 get {return s0image;}
			 set 
			 {
				 s0image=value;
				 Invalidate(new Rectangle(2, 2, s0image.Width,s0image.Height));
			 }
		 }

		 public Image State1Image 
		 {
			 get {return s1image;}
			 set 
			 {
				 s1image=value;
				 Invalidate(new Rectangle(2, 2, s1image.Width,s1image.Height));
			 }
		 }

		 public Image State2Image 
		 {
			 get {return s2image;}
			 set 
			 {
				 s2image=value;
				 Invalidate(new Rectangle(2, 2, s2image.Width,s2image.Height));
			 }
		 }

		 public bool Border 
		 {
			 get { return border; }
			 set { border = value; }
		 }

		 public String ImageAlign 
		 {
			 get {return imagealign;}
			 set 
			 {
				 // Stored upper-case so every comparison can use upper-case names; a null value
				 // throws on ToUpper.
				 imagealign=value;
				 imagealign=imagealign.ToUpper();
			 }
		 }

         protected override CreateParams CreateParams
         {
             get
             {
                 CreateParams cp = base.CreateParams;
                 // Makes Windows paint this window after the sibling windows beneath it, so they
                 // show through transparent parts.
                 cp.ExStyle |= 0x00000020; // WS_EX_TRANSPARENT
                 // return the modified cp
                 return cp;
             }
         }

   		 //OnSizeChanged
		 protected override void OnResize(EventArgs e) 
		 {
			 // Delete out old bitmap
			 if (m_bmpOffscreen!=null) m_bmpOffscreen.Dispose(); m_bmpOffscreen=null;

			 // If we don't have a bitmap, then create one
			 if (m_bmpOffscreen==null)
			 {
				 // Make sure the control has a size
				 if (ClientSize.Width!=0 && ClientSize.Height!=0)
					 m_bmpOffscreen = new Bitmap(ClientSize.Width, ClientSize.Height);
			 }

			 // Delete old graphics
			 if (gxOff!=null) gxOff.Dispose();	gxOff=null;

			 // If we don't have a graphics, then create one
			 if (gxOff==null && m_bmpOffscreen!=null)
				 gxOff = Graphics.FromImage(m_bmpOffscreen);
		 }

		//OnPaintBackground
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			 // Do nothing so we don't flicker, do all painting in OnPaint
		}

		//OnPaint
		protected override void OnPaint(PaintEventArgs e)
		{
			// INVISIBLE draws nothing. MEDIA and WEB hand the window to the video or the browser;
			// where those Windows parts fail (no winmm, no browser engine) the element is drawn
			// like a text field instead, so the scene goes on.
			if((gxOff==null)||(imagealign=="INVISIBLE")) return;
			// The video fills the control's window through MCI; playback restarts only when Text
			// names a different file, and the offscreen drawing is skipped.
			if(imagealign=="MEDIA")
			{
				try
				{
					if(LastVideoFile!=Text) MCIPlay(Text, Handle, Width, Height, true);
					LastVideoFile=Text;
					return;
				}
				catch {}
			}
			if(imagealign=="WEB")
			{
				try
				{
					// The browser is created once, docked over the whole control, and navigates
					// only when Text changes.
					if(MyBrowser==null)
					{
						MyBrowser=new System.Windows.Forms.WebBrowser();
						MyBrowser.Dock=DockStyle.Fill;
						Controls.Add(MyBrowser);
					}
					if(MyOldUrl!=Text) MyBrowser.Navigate(Text);
					MyOldUrl=Text;
					return;
				}
				catch {}
			}

			Graphics gx=gxOff;
			int w=ClientSize.Width, h=ClientSize.Height;
			// Inner area inside the borders; for example, 100 by 50 with borders of 2 gives (2, 2,
			// 96, 46).
			Rectangle inner=new Rectangle(BorderX, BorderY, w-2*BorderX, h-2*BorderY);
			// Pressed or on: the on colours; a selected element is drawn inverted in SelectedColor.
			bool on=bPushed||OnOffValue;
			Color fore=on?OnForeColor:OffForeColor;
			Color back=on?OnBackColor:OffBackColor;
			if(IsSelected) { fore=OffBackColor; back=SelectedColor; }

			gx.Clear(back);
			if(ButtonImage!=null) DrawImageKeyed(ButtonImage, new Rectangle(0, 0, w, h));

			// The on or off image replaces the normal one according to state. A state image for
			// ThreeStateValue 0, 1 or 2 overrides both, except in UPDOWNBUTTON mode, where s0 and
			// s1 are drawn separately.
			Image img=image;
			if((onimage!=null)&&on) img=onimage;
			if((offimage!=null)&&!on) img=offimage;
			Image st=(ThreeStateValue==0)?s0image:(ThreeStateValue==1)?s1image:(ThreeStateValue==2)?s2image:null;
			if((st!=null)&&(imagealign!="UPDOWNBUTTON")) img=st;

			// Fonts, brushes and format are disposed at the end of each paint; the header font
			// falls back to the body font while no header font has been set.
			using(Font f=new Font(FontName, FontSize, FontSt))
			using(Font hf=(HeaderFontName==null)?new Font(FontName, FontSize, FontSt):new Font(HeaderFontName, HeaderFontSize, HeaderFontSt))
			using(SolidBrush fb=new SolidBrush(fore))
			using(SolidBrush bb=new SolidBrush(back))
			using(StringFormat sf=new StringFormat(StringFormatFlags.NoWrap))
			{
				sf.Alignment=StringAlignment.Center;
				sf.LineAlignment=StringAlignment.Center;
				Rectangle tr=inner;				// Textbereich
				Rectangle bar=Rectangle.Empty;	// Wertebalken
				// Bars use this copy clamped to 0..100; DblValue itself is unchanged.
				double v=Math.Max(0, Math.Min(100, DblValue));
				int iw=(img==null)?0:img.Width, ih=(img==null)?0:img.Height;
				bool text=true;

				switch(imagealign)
				{
					case "LEFT":
					case "LEFTCENTER":
					case "LEFTRIGHT":
						// Image on the left, text beside it: left, centred or right.
						if(img!=null) DrawImageKeyed(img, new Rectangle(BorderX, (h-ih)/2, iw, ih));
						// Text area begins after the image: w 100, BorderX 2 and a 20-wide image
						// give x 24 and width 74.
						if(img!=null) tr=new Rectangle(2*BorderX+iw, BorderY, w-3*BorderX-iw, h-2*BorderY);
						sf.Alignment=(imagealign=="LEFT")?StringAlignment.Near:(imagealign=="LEFTRIGHT")?StringAlignment.Far:StringAlignment.Center;
						break;
					case "RIGHT":
					case "RIGHTCENTER":
						if(img!=null) DrawImageKeyed(img, new Rectangle(w-BorderX-iw, (h-ih)/2, iw, ih));
						// Text area ends before the image on the right, with the same width as in
						// the LEFT modes.
						if(img!=null) tr=new Rectangle(BorderX, BorderY, w-3*BorderX-iw, h-2*BorderY);
						sf.Alignment=(imagealign=="RIGHT")?StringAlignment.Far:StringAlignment.Center;
						break;
					case "SCALE":
						if(img!=null) DrawImageKeyed(img, new Rectangle(0, 0, w, h));
						break;
					case "PICTURE":
					case "ICONBUTTON":
						// The image as large as the inner area allows, keeping its proportions;
						// the icon button puts its text below.
						if(img!=null)
						{
							// z fits the image inside the inner area keeping proportions: 48x48 in
							// 96x46 gives z = min(2, 0.958) = 0.958, drawn 46x46 at x 27.
							float z=Math.Min((float)inner.Width/iw, (float)inner.Height/ih);
							DrawImageKeyed(img, new Rectangle((int)(w-iw*z)/2, (imagealign=="ICONBUTTON")?BorderY:(int)(h-ih*z)/2, (int)(iw*z), (int)(ih*z)));
						}
						if(imagealign=="ICONBUTTON") sf.LineAlignment=StringAlignment.Far;
						break;
					case "CENTER3":
						// Image at the top, text at the bottom.
						if(img!=null) DrawImageKeyed(img, new Rectangle((w-iw)/2, BorderY, iw, ih));
						sf.LineAlignment=StringAlignment.Far;
						break;
					case "NOTE":
					case "NOTETOP":
						// Wrapped text from the left, in the middle or from the top.
						if(img!=null) DrawImageKeyed(img, new Rectangle((w-iw)/2, (h-ih)/2, iw, ih));
						// Clearing NoWrap lets the note text wrap inside the text area.
						sf.FormatFlags=0;
						sf.Alignment=StringAlignment.Near;
						if(imagealign=="NOTETOP") sf.LineAlignment=StringAlignment.Near;
						break;
					case "FRAME":
						// A frame with its text in the upper left corner.
						sf.Alignment=StringAlignment.Near;
						sf.LineAlignment=StringAlignment.Near;
						break;
					case "EMPTY":
						text=false;
						break;
					// Example: inner width 96 and value 25 give a bar 24 pixels wide from the left
					// border.
					case "RADIOBUTTON":
					case "SLIDERBUTTON":
						// Horizontal bar for the value 0..100 between the borders (the ends are the
						// down and up areas of OnMouseDown).
						bar=new Rectangle(BorderX, BorderY, (int)(inner.Width*v/100), inner.Height);
						break;
					// Example: inner height 46 and value 50 give a bar 23 pixels high whose top is
					// h-BorderY-23.
					case "SLIDER1BUTTON":
					case "UPDOWNBUTTON":
						// Vertical bar from the bottom; the up/down button shows its up image at the
						// top and its down image at the bottom.
						bar=new Rectangle(BorderX, h-BorderY-(int)(inner.Height*v/100), inner.Width, (int)(inner.Height*v/100));
						break;
					case "LIST":
						// Rows of the text, separated by ';' or newline as in EditMenu, ListHeigth
						// high between the up and down areas; StartList keeps the selected row
						// DblValue in sight.
						String[] rows=Text.Replace("\r", "").Split(new char[] { ';', '\n' });
						// Empty text means no rows, since splitting an empty string still yields
						// one empty element.
						ListMax=MaxList=(Text=="")?0:rows.Length;
						// Row height is measured from a sample string in the body font.
						ListHeigth=gx.MeasureString("WWGWWg", f).Height;
						// At least one visible row, even when the control is lower than a row.
						ListZeilen=Math.Max(1, (int)((h-2*BorderY)/ListHeigth));
						// The selected row is clamped to the list; with no rows it ends at 0.
						if(DblValue>ListMax-1) DblValue=ListMax-1;
						if(DblValue<0) DblValue=0;
						// Scrolls so the selected row stays visible: 5 visible rows, StartList 0
						// and DblValue 7 give StartList 3, showing rows 3 to 7.
						if(DblValue<StartList) StartList=(int)DblValue;
						if(DblValue>=StartList+ListZeilen) StartList=(int)DblValue-ListZeilen+1;
						sf.Alignment=StringAlignment.Near;
						for(int i=0; (i<ListZeilen)&&(StartList+i<ListMax); i++)
						{
							RectangleF rr=new RectangleF(BorderX, BorderY+i*ListHeigth, w-2*BorderX, ListHeigth);
							bool sel=(StartList+i==(int)DblValue);
							// The selected row gets a SelectedColor fill and is written in the
							// back colour.
							if(sel) using(SolidBrush sb=new SolidBrush(SelectedColor)) gx.FillRectangle(sb, rr);
							gx.DrawString(rows[StartList+i], f, sel?bb:fb, rr, sf);
						}
						// Rows are drawn here, so the general text pass is skipped.
						text=false;
						break;
					case "GRAPH":
						// A dial: the GRAPH expression, evaluated at each repaint (the scene repaints
						// graphs every cycle), gives the value, else DblValue. GraphScaleX turns a
						// value of GraphXMin..GraphXMax into the angle: from GraphXNull over
						// GraphXLength degrees, 0 pointing down. Ticks and labels every tenth,
						// GraphRange* as coloured bands, the text below the centre.
						double gv=DblValue;
						if(MyGlobal.IsNotEmpty(entry.Graph))
						{
							double d=0; String s="";
							Expression ex=new Expression(MyGlobal, null);
							ex.SetValue(DblValue, Text);
							// The expression's number is used only when evaluation succeeds and
							// the returned string is exactly <NAT>; otherwise DblValue is shown.
							if(ex.EvalExpression(0, entry.Graph, ref d, ref s)&&(s=="<NAT>")) gv=d;
						}
						// Fixed on every paint: the scale starts at 45 degrees and spans 270,
						// leaving a 90-degree gap at the bottom between 315 and 45.
						GraphXNull=45;
						GraphXLength=270;
						int r=Math.Min(inner.Width, inner.Height)/2, cx=w/2, cy=h/2, x=0, y=0;
						// Each range band steps one degree at a time from its start to its end
						// angle, drawing radial lines across the outer quarter of the radius; a
						// band whose end is not above its start is skipped.
						for(int i=0; i<10; i++)
							for(float a=GraphScaleX(GraphRangeStart[i]); (GraphRangeEnd[i]>GraphRangeStart[i])&&(a<=GraphScaleX(GraphRangeEnd[i])); a++)
								DrawCircleLine(ref gx, r*3/4, r, a, GraphRangeColor[i], cx, cy);
						// Eleven ticks and labels: for 0..100 the labels 0, 10 … 100 sit at 45, 72
						// … 315 degrees, placed at five eighths of the radius.
						for(int i=0; i<=10; i++)
						{
							DrawCircleLine(ref gx, r*7/8, r, GraphXNull+i*GraphXLength/10, fore, cx, cy);
							CalcCirclePoint(r*5/8, GraphXNull+i*GraphXLength/10, cx, cy, ref x, ref y);
							gx.DrawString((GraphXMin+i*(GraphXMax-GraphXMin)/10).ToString(), hf, fb, x, y, sf);
						}
						// Needle from the centre to seven eighths of the radius, in the control's
						// ForeColor.
						DrawCircleLine(ref gx, 0, r*7/8, GraphScaleX((float)gv), ForeColor, cx, cy);
						// The text area is the lower half, below the dial centre.
						tr=new Rectangle(BorderX, cy, inner.Width, inner.Bottom-cy);
						break;
					default:	// CENTER, CENTER1 (text at the top), CENTER2 (text at the bottom)
						if(img!=null) DrawImageKeyed(img, new Rectangle((w-iw)/2, (h-ih)/2, iw, ih));
						if(imagealign=="CENTER1") sf.LineAlignment=StringAlignment.Near;
						if(imagealign=="CENTER2") sf.LineAlignment=StringAlignment.Far;
						break;
				}

				// Up and down images at the top and bottom, where OnMouseDown tests the top and
				// bottom thirds.
				if(imagealign=="UPDOWNBUTTON")
				{
					if(s0image!=null) DrawImageKeyed(s0image, new Rectangle((w-s0image.Width)/2, BorderY, s0image.Width, s0image.Height));
					if(s1image!=null) DrawImageKeyed(s1image, new Rectangle((w-s1image.Width)/2, h-BorderY-s1image.Height, s1image.Width, s1image.Height));
				}
				// The bar is drawn before the text so the text lies on top of it.
				if(!bar.IsEmpty) using(SolidBrush sb=new SolidBrush(ForeColor)) gx.FillRectangle(sb, bar);
				if(text)
				{
					gx.DrawString(Text, f, fb, tr, sf);
					// The text over the bar in the back colour, so it stays readable.
					if(!bar.IsEmpty)
					{
						gx.SetClip(bar);
						gx.DrawString(Text, f, bb, tr, sf);
						gx.ResetClip();
					}
					// TextTop and Header both start at the top of the inner area; the header,
					// left-aligned in HeaderColor, is drawn last and so lies over TextTop.
					sf.LineAlignment=StringAlignment.Near;
					if(TextTop!="") { sf.Alignment=StringAlignment.Center; gx.DrawString(TextTop, f, fb, inner, sf); }
					if(Header!="") using(SolidBrush hb=new SolidBrush(HeaderColor)) { sf.Alignment=StringAlignment.Near; gx.DrawString(Header, hf, hb, inner, sf); }
				}
				if(border) using(Pen p=new Pen(fore)) gx.DrawRectangle(p, 0, 0, w-1, h-1);
			}

			// The finished frame is copied to the screen in one step; base.OnPaint then raises the
			// Paint event.
			e.Graphics.DrawImage(m_bmpOffscreen, 0, 0);
			base.OnPaint(e);
		}

		private void DrawImageKeyed(Image AImage, Rectangle ARect)
		{
			// The colour of the image's top-left pixel is drawn transparent.
			using(Bitmap bit=new Bitmap(AImage))
			{
				// Keying works on a copy, so the stored image keeps its pixels.
				bit.MakeTransparent(BackgroundImageColor(AImage));
				gxOff.DrawImage(bit, ARect);
			}
		}

		/// <summary>
		/// Reads the top-left pixel from a copy of the image.
		/// </summary>
		private Color BackgroundImageColor(Image image)
		{
			 Bitmap bit=new Bitmap(image);
			 return(bit.GetPixel(0,0));
		}

		/// <summary>
		/// Steps the selection within 0..MaxList-1, where MaxList is the row count of the last LIST
		/// paint; it repaints even at the ends.
		/// </summary>
		public void NextList()
		{
			if(DblValue<MaxList-1) DblValue++;
			Invalidate(new Rectangle(0, 0, Width, Height));
		}

		public void PrevList()
		{
			if(DblValue>0) DblValue--;
			Invalidate(new Rectangle(0, 0, Width, Height));
		}

		//OnMouseDown
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) 
		{
            // In select mode a press only makes this element the scene's active one, deselecting
            // the previous one and updating the scene and the editor; no button behaviour runs.
            if ((MyScene!=null)&&(MyScene.ToggleSelect))
            {
                if (MyScene.actbtn != null) MyScene.actbtn.SetSelected(false);
                MyScene.actbtn = this;
                SetSelected(true);

                dx = (e.X - Left);
                dy = (e.Y - Top);

                MyScene.SceneUpdateAll(MyScene.actbtn);

                if (MyGlobal.MyEditor != null) MyGlobal.MyEditor.UpdateObject(this);

                return;
            }

			ItsDown=true;

			if(IsButton==true)
			{
	 			if(WithTimer==true)
				{
					// The count is reset and the interval set to 1 ms so ticks start right after
					// the press; OnMouseUp disables the timer again.
					MyTimerCount=0;
					MyTimer.Interval=1;
					MyTimer.Enabled=true;
				}

				if(ImageAlign=="RADIOBUTTON")
				{
					if(e.X<=(Width/2)) Dn=true;
					else Up=true;
					if((WithTimer==true)&&(MyScene!=null))
					{
					   // The scene's handler is called once directly, with the timer as sender.
					   MyScene.btnRadioButton_Timer(MyTimer,new EventArgs());
					}
				}
				else if(ImageAlign=="SLIDERBUTTON")
				{
                    // Only the border strips step the value; a press inside sets it through the
                    // OnMouseMove call at the end.
                    if((e.X<=BorderX)) Dn=true;
                    else if((e.X>=(Width-BorderX))) Up=true;
					if((WithTimer==true)&&(MyScene!=null))
					{
					   MyScene.btnSliderButton_Timer(MyTimer,new EventArgs());
					}
				}
				else if(ImageAlign=="SLIDER1BUTTON")
				{
                    // Top strip is up and bottom strip down; inside, the value follows the press
                    // through OnMouseMove.
                    if ((e.Y <= BorderY)) Up = true;
                    if ((e.Y >= (Height-BorderY))) Dn = true;
       				if((WithTimer==true)&&(MyScene!=null))
					{
					   MyScene.btnSlider1Button_Timer(MyTimer,new EventArgs());
					}
				}
				else if(ImageAlign=="UPDOWNBUTTON")
				{
					// Top third is up and bottom third down; the middle third sets neither flag.
					if(e.Y<=(Height/3)) Up=true;
					if(e.Y>=(Height*2/3)) Dn=true;
       				if((WithTimer==true)&&(MyScene!=null))
					{
					   MyScene.btnUpDownButton_Timer(MyTimer,new EventArgs());
					}
				}
			    else if(ImageAlign=="LIST")
			    {
					if(e.Y<=BorderY)
					{
						Up=true;
						PrevList();
					}
					else if(e.Y>=(Height-BorderY))
					{
						Dn=true;
						NextList();
					}
					else
					{
						// Row under the press: BorderY 2, ListHeigth 14 and Y 40 give iy 2,
						// selecting StartList+2. Below the visible rows it falls back to row
						// ListZeilen-2, and past the end to the last row; OnPaint clamps the value
						// again.
						int iy=(int)((e.Y-BorderY)/ListHeigth);
						if(iy>=ListZeilen) iy=(ListZeilen-2);
						if((StartList+iy)>=ListMax) iy=(ListMax-StartList-1);
						DblValue=StartList+iy;
			        }
			    }

				bPushed=true;
				// Refresh paints immediately instead of waiting for a later paint message.
				Refresh();
			}

			base.OnMouseDown (e);

            // Passes the press on as a move, so a slider jumps to the pressed position at once.
            if (ItsDown) OnMouseMove(e);
		}

		//OnMouse Move
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) 
		{
		    if(IsButton==true)
			{
	  			if(ItsDown==true)
				{
			         if(ImageAlign=="SLIDER1BUTTON")
			         {
                         // Only positions inside the track count, and the value is measured from
                         // the bottom. Height 104 and BorderY 2 give len 100; Y 27 gives len1 75
                         // and a value of 75.
                         if ((e.Y > BorderY) && (e.Y < (Height-BorderY)))
						 {
                             double len = Height - 2 * BorderY;
                             double len1 = len - (e.Y - BorderY);
                             double val = (len1 / len) * 100;
							 DblValue=val;

							 MyTimerCount=100;

							 Refresh();

						     if(MyScene!=null)
						     {
							    MyScene.btnSlider1Button_Timer(MyTimer,new EventArgs());
						     }
						 }
			         }
			         else if(ImageAlign=="SLIDERBUTTON")
			         {
                         // Measured from the left: Width 104, BorderX 2 and X 52 give 50/100*100 =
                         // 50.
                         if ((e.X > BorderX) && (e.X < (Width-BorderX)))
						 {
                             double len = Width - 2 * BorderX;
                             double len1 = e.X - BorderX;
                             double val = (len1 / len) * 100;
                             DblValue=val;

							 MyTimerCount=100;

							 Refresh();

						     if(MyScene!=null)
						     {
							    MyScene.btnSliderButton_Timer(MyTimer,new EventArgs());
						     }
						 }
					 }
				}
			}
			base.OnMouseMove (e);		
		}

		//OnMouseUp
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e) 
		{
			if(IsButton==true)
			{
	 			if(WithTimer==true)
				{
					MyTimerCount=0;
					MyTimer.Enabled=false;
				}
				bPushed=false;
			    Refresh();
			}

			// Cleared for every control, button or not, so no direction outlasts the release.
			Up=false;
			Dn=false;
			ItsDown=false;

			base.OnMouseUp (e);		
		}
	}
}
