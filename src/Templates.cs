using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace WELDEREN
{
	/// <summary>
	/// Zusammenfassung für Templates.
	/// </summary>
	public class Templates
	{
		private Expression	ex;
		int		sx, sy, ox, oy;			// Absolute Screen-Position
		int		capt, lx, fy;			// Absolute Caption-Position
		int		Columns;
		ImageButton			ib;
		System.Windows.Forms.PictureBox ibBMP;
		Global				MyGlobal;
		int            EntryAnzahl;


		int	[]		pos_x = new int[512];
		int	[]		pos_y = new int[512];
		int	[]		width_x = new int[512];
		int	[]		width_y = new int[512];


		public Templates(Global AGlobal)
		{
			MyGlobal = AGlobal;
		}

		/*!
		 * Methode CalcTemplates
		 *
		 * CalcTemplates(ref NewSceneStruct MyScene, Scene MyForm)
		 * regelt das Errechnen des Templates das direkt nach den Einschaltung
		 * ausgeführt wird. Die eingeladene Scene wird dabei übergeben an diese
		 * Funktion
		 */
		public Boolean CalcTemplate(ref NewSceneStruct MyScene, Scene MyForm)
		{
			// ResetScene must run before any builder, because FindEntry and NextEntry skip entries
			// already marked processed. Without the reset, a second build of the same scene would
			// place nothing through the layout.
			EntryAnzahl = ResetScene(MyScene);		// Zahl der Fupadr-Einträge holen
			// One evaluator per build, bound to this scene. All Gen* field builders use this
			// field, so it has to be set before any of them run.
			ex = new Expression(MyGlobal, MyScene);
			if (MyScene.Template == "BLANK.SCREEN")
			{
				return CreateBlankScreen(ref MyScene, MyForm);
			}
			else if (MyScene.Template == "EMPTY.SCREEN")
			{
				return CreateEmptyScreen(ref MyScene, MyForm);
			}
			else if (MyScene.Template == "UBIQ230.MENU.1COL")
			{
				return CreateUBIQ230Menu1Col(ref MyScene, MyForm);
			}
			else if (MyScene.Template == "UBIQ230.MENU.3COL")
			{
				// Builds a grid of 5 rows by 4 columns with HideLast. The cell width is worked out
				// for 3 columns, but names still wrap every 4, so the fourth name of each row
				// falls at the right edge of the page.
				return CreateUBIQ230Grid(ref MyScene, MyForm, 5, 4, true);
			}
			else if (MyScene.Template == "UBIQ231.MENU.1COL")
			{
				return CreateUBIQ231Menu1Col(ref MyScene, MyForm);
			}
			else if (MyScene.Template == "UBIQ231.MENU.3COL")
			{
				return CreateUBIQ231Grid(ref MyScene, MyForm, 5, 4, true);
			}
			else if (MyScene.Template.StartsWith("GRID."))
			{
				Boolean	ok = true;
				int		sp = 0;
				int		zn = 0;
				Scanner	s = new Scanner();
				// The template reads "GRID.<a>x<b>". The first number goes in as ZeilenAnzahl
				// (rows) and the second as SpaltenAnzahl (columns). Example: "GRID.3x2" gives 3
				// rows of 2 columns. CheckName reads the second number as its column count, so the
				// two agree.
				s.Load(MyScene.Template);
				s.ScanToken("GRID.");
				if (!s.ScanInteger(ref sp)) ok = false;
				if (!s.ScanToken("x"))  ok = false;
				if (!s.ScanInteger(ref zn)) ok = false;
				if (ok)
				{
					return CreateGrid(ref MyScene, MyForm, sp, zn);
				}
			}
			else if (MyScene.Template.StartsWith("UBIQ230.GRID."))
			{
				Boolean	ok = true;
				int		sp = 0;
				int		zn = 0;
				Scanner	s = new Scanner();
				// Same "<a>x<b>" form as GRID.: first the row count, then the column count, with
				// HideLast off.
				s.Load(MyScene.Template);
				s.ScanToken("UBIQ230.GRID.");
				if (!s.ScanInteger(ref sp)) ok = false;
				if (!s.ScanToken("x"))  ok = false;
				if (!s.ScanInteger(ref zn)) ok = false;
				if (ok)
				{
					return CreateUBIQ230Grid(ref MyScene, MyForm, sp, zn, false);
				}
			}
			else if (MyScene.Template.StartsWith("UBIQ231.GRID."))
			{
				Boolean	ok = true;
				int		sp = 0;
				int		zn = 0;
				Scanner	s = new Scanner();
				s.Load(MyScene.Template);
				s.ScanToken("UBIQ231.GRID.");
				if (!s.ScanInteger(ref sp)) ok = false;
				if (!s.ScanToken("x"))  ok = false;
				if (!s.ScanInteger(ref zn)) ok = false;
				if (ok)
				{
					return CreateUBIQ230Grid(ref MyScene, MyForm, sp, zn, false);
				}
			}
			else if (MyScene.Template.StartsWith("MENU."))
			{
				Boolean	ok = true;
				int		cn = 0;
				Scanner	s = new Scanner();
				// "MENU.<n>" gives n columns. The row count comes from the page height and the
				// text font.
				s.Load(MyScene.Template);
				s.ScanToken("MENU.");
				if (!s.ScanInteger(ref cn)) ok = false;
				if (ok)
				{
					return CreateMenuxxCol(ref MyScene, MyForm, cn);
				}
			}
			else if (MyScene.Template.StartsWith("QUADRAT."))
			{
				Boolean ok = true;
				int		cn = 0;
				Scanner	s = new Scanner();
				// "QUADRAT.<n>" and "SQUARE.<n>" build the same square-cell layout with n columns.
				s.Load(MyScene.Template);
				s.ScanToken("QUADRAT.");
				if (!s.ScanInteger(ref cn)) ok = false;
				if (ok)
				{
					return CreateQuadratxxCol(ref MyScene, MyForm, cn);
				}
			}
			else if (MyScene.Template.StartsWith("SQUARE."))
			{
				Boolean ok = true;
				int		cn = 0;
				Scanner	s = new Scanner();
				s.Load(MyScene.Template);
				s.ScanToken("SQUARE.");
				if (!s.ScanInteger(ref cn)) ok = false;
				if (ok)
				{
					return CreateQuadratxxCol(ref MyScene, MyForm, cn);
				}
			}
			else if (MyScene.Template == "NONE")
			{
				return CreateNone(ref MyScene, MyForm);
			}

			// Reached for an unknown template and for any prefix template whose numbers failed to
			// parse.
			return CreateEmptyTemplate(ref MyScene, MyForm);
		}

		/// <summary>
		/// Fallback screen: a single bordered button reading "EMPTY" covering the page, so a bad
		/// template still shows something.
		/// </summary>
		public Boolean CreateEmptyTemplate(ref NewSceneStruct MyScene, Scene MyForm)
		{
			MyForm.Text = MyScene.CaptionText.Trim();
			ox = MyGlobal.Cfg.ScreenBorderX;
			oy = MyGlobal.Cfg.ScreenBorderY;
			sx = MyScene.PageWidth;			// Maximal zulässige Breite einschließlich ScreenBorder
			sy = MyScene.PageHeight;		// Maximal zulässige Höhe  einschließlich Caption
			// If the page is at least as wide as MaxSizeX, the content is clamped to MaxSizeX and
			// centred. Example: page 800, max 640 gives ox 80 and sx 640. Otherwise the screen
			// border from the configuration is used as the offset.
			if (MyScene.PageWidth >= MyScene.MaxSizeX) 
			{
				ox = (MyScene.PageWidth - MyScene.MaxSizeX) / 2;
				sx = MyScene.MaxSizeX;
			}
			if (MyScene.PageHeight >= MyScene.MaxSizeY) 
			{
				oy = (MyScene.PageHeight - MyScene.MaxSizeY) / 2;
				sy = MyScene.MaxSizeY;
			}
			MyForm.Width = sx;
			MyForm.Height = sy;		// Alter Rahmen muss verschwinden (MaxSize)
			MyForm.Left = 0;
			MyForm.Top = 0;
			// Capt-Label (auch unsichtbar)
			#region Capt
			ImageButton ib = new ImageButton(true, false, MyForm, MyGlobal);
			ib.SetColors(MyScene.ForeColor, MyScene.BackColor, MyScene.ForeColor, MyScene.BackColor);
			ib.SetFont(MyScene.CaptionFontName, MyScene.CaptionFontSize, MyScene.CaptionFontStyle); 
			ib.Location = new System.Drawing.Point(ox, oy);
			// Inset by 10 px so the border stays inside the form.
			ib.Size = new System.Drawing.Size(sx - 10, sy - 10);
			ib.Border = true;
			ib.Text = "EMPTY";
			ib.ImageAlign = "center";
			ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
			ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
			MyForm.Controls.Add(ib);
			#endregion
			return true;
		}

		/*!
		 * Methode CreateScreenHeader
		 *
		 * CreateScreenHeader(ref NewSceneStruct MyScene, Scene MyForm, Boolean WithCaption, Boolean WithBackHome)
		 * erzeugt den oberen Teil des Screens für Caption und zur Zurück-Taste
		 */
		public void CreateScreenHeader(ref NewSceneStruct MyScene, Scene MyForm, Boolean WithCaption, Boolean WithBackHome)
		{
			Expression		ex;
			String			temp, fileName;
			Double			dummy;
			NewEntryStruct	ent;

			ex = new Expression(MyGlobal, MyScene);
			// Clears the last-created button and the background, so that stale references from an
			// earlier build are not reused.
			ib = null;
			ibBMP = null;
			for (int i = 0; i < MyScene.Entries.Count; i++)
			{
				ent = (NewEntryStruct)MyScene.Entries[i];
				ent.processed = false;
			}
			// Header
			dummy = 0;
			temp = "";
			// The caption is an expression. Its text result is kept in temp and used again for the
			// caption label further down.
			ex.EvalExpression(0, MyScene.CaptionText, ref dummy, ref temp);
			MyForm.Text = temp.Trim();
			ox = 0; oy = 0;   							// Absolute Screen-Position
			sx = MyScene.PageWidth;			// Maximal zulässige Breite einschließlich ScreenBorder
			sy = MyScene.PageHeight;		// Maximal zulässige Höhe  einschließlich Caption
			// Same clamping and centring as in CreateEmptyTemplate. Example: page height 600,
			// MaxSizeY 480 gives oy 60 and sy 480.
			if (MyScene.PageWidth >= MyScene.MaxSizeX) 
			{
				ox = (MyScene.PageWidth - MyScene.MaxSizeX) / 2;
				sx = MyScene.MaxSizeX;
			}
			if (MyScene.PageHeight >= MyScene.MaxSizeY) 
			{
				oy = (MyScene.PageHeight - MyScene.MaxSizeY) / 2;
				sy = MyScene.MaxSizeY;
			}
			// A main-window position set elsewhere overrides the centred offset. A value of -1
			// means not set.
			if (MainFrm.NewLeft != -1) ox = MainFrm.NewLeft;
			if (MainFrm.NewTop != -1) oy = MainFrm.NewTop;
			MyForm.Width = sx;
			MyForm.Height = sy;		// Alter Rahmen muss verschwinden (MaxSize)
			// In window mode the form gets 20 px more width and 50 px more height. sx and sy stay
			// the content size that all later layout uses.
			if (MyGlobal.Cfg.DoWindow)
			{
				MyForm.Width = sx + 20;
				MyForm.Height = sy + 50;
			}
			MyForm.Left = ox;
			MyForm.Top = oy;
			// The offset now lives in the form's own Left/Top, so child controls are placed
			// relative to the form from here on.
			ox = 0; oy = 0;   							// Absolute Screen-Position

			// With no buttons and no caption, content starts at y 0 and takes the full width.
			capt = 0;									// Absolute Caption-Position
			lx = 0;
			// Background-Image
			if (MyScene.BackgroundImage != "")
			{
				ibBMP = new System.Windows.Forms.PictureBox();
				ibBMP.Size = new System.Drawing.Size(sx, sy);
				ibBMP.Location = new System.Drawing.Point(ox, oy);
				String bname;
				// An optional prefix picks the PictureBox size mode. The prefix is cut off to get
				// the file name, e.g. "CENTER:x.bmp" becomes "x.bmp" with 7 characters removed.
				// Without a prefix, the picture is stretched.
				if (MyScene.BackgroundImage.StartsWith("ORIG:"))
				{
					ibBMP.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
					bname = MyScene.BackgroundImage.Substring(5, MyScene.BackgroundImage.Length - 5);
				}
				else if (MyScene.BackgroundImage.StartsWith("ZOOM:"))
				{
					ibBMP.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
					
					bname = MyScene.BackgroundImage.Substring(5, MyScene.BackgroundImage.Length - 5);
				}
				else if (MyScene.BackgroundImage.StartsWith("CENTER:"))
				{
					ibBMP.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
					bname = MyScene.BackgroundImage.Substring(7, MyScene.BackgroundImage.Length - 7);
				}
				else if (MyScene.BackgroundImage.StartsWith("STRETCH:"))
				{
					ibBMP.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
					bname = MyScene.BackgroundImage.Substring(8, MyScene.BackgroundImage.Length - 8);
				}
				else if (MyScene.BackgroundImage.StartsWith("AUTO:"))
				{
					ibBMP.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
					bname = MyScene.BackgroundImage.Substring(5, MyScene.BackgroundImage.Length - 5);
				}
				else
				{
					ibBMP.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
					
					bname = MyScene.BackgroundImage;
				}
				// Search order: SYMBOLS\BACKGROUNDS, then SYMBOLS, then the root of STDPATH, then
				// an embedded resource under "<AssemblyName>.icons.". If none is found, the
				// picture box stays empty and no error is raised.
				fileName = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\BACKGROUNDS\\" + bname);
				if (System.IO.File.Exists(fileName))
				{
					ibBMP.Image = new System.Drawing.Bitmap(fileName);
				}
				else
				{
					fileName = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + bname);
					if (System.IO.File.Exists(fileName))
					{
						ibBMP.Image = new System.Drawing.Bitmap(fileName);
					}
					else
					{
						fileName = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + bname);
						if (System.IO.File.Exists(fileName))
						{
							ibBMP.Image = new System.Drawing.Bitmap(fileName);
						}
						else
						{
							try
							{
								ibBMP.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + bname));
							}
							catch
							{
							}
						}
					}
				}
				
				ibBMP.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
				ibBMP.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
				// A transparent back colour lets the form colour show where the picture does not
				// cover.
				ibBMP.BackColor = System.Drawing.Color.Transparent;
				MyForm.Controls.Add(ibBMP);
				// Sent to the back so every field added later draws over it. ShowRestOfEntries
				// sends it back again once all controls exist.
				ibBMP.SendToBack();
				ibBMP.Refresh();
			}

			// A home link that is empty or is a literal pair of quotes counts as no link, so no
			// buttons are built.
			if (WithBackHome && MyScene.LinkHome != "" && MyScene.LinkHome != "\"\"")			// Home-Knopf und Back-Knopf
			{
				// The RESIENDAPP link, with or without quotes, turns the home button into a single
				// exit button in the top-right corner. It is still wired to btnHome_Click.
				if (MyScene.LinkHome == "RESIENDAPP" || MyScene.LinkHome == "\"RESIENDAPP\"")
				{
					AssemblyName	an = new AssemblyName();
					ib = new ImageButton(true, false, MyForm, MyGlobal);
					ib.SetColors(MyScene.ForeColor, MyScene.BackColor, MyScene.ForeColor, MyScene.BackColor);
					ib.SetFont(MyScene.CaptionFontName, MyScene.CaptionFontSize, MyScene.CaptionFontStyle); 
					// The 32×32 button sits inside the frame, flush right, below the configured
					// top border.
					ib.Location = new System.Drawing.Point(ox + sx - MyScene.Frame - 32, oy + MyGlobal.Cfg.ScreenBorderY + MyScene.Frame);
					ib.Size = new System.Drawing.Size(32, 32);
					ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons.btExit.bmp"));
					ib.Border = false;
					ib.Text = "";
					ib.Click +=new EventHandler(MyForm.btnHome_Click);				// Wenn Parameter im Click-Event angegeben werden muss hier die statische Klasse aufgerufen werden
																					// ansonsten wird aufgrund der Referenz zu ImageButton die falsche Scene2 instanziert
					ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
					ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
					MyForm.Controls.Add(ib);					
					// Reserves room for two buttons and their gaps even when only one is shown, so
					// the caption width is the same in both cases. Example: GapX 4, Frame 2 gives
					// 4+32+4+32+2 = 74.
					lx = MyScene.GapX + 32 + MyScene.GapX + 32 + MyScene.Frame;	// Breite der Buttons incl. Abstände
					// Content starts below the button row. Example: ScreenBorderY 0, Frame 2, GapY
					// 4 gives 0+2+32+4 = 38.
					capt = MyGlobal.Cfg.ScreenBorderY + MyScene.Frame + 32 + MyScene.GapY;
				}
				else
				{
					// Back-Knopf
					if (MyScene.LinkBack != "" && MyScene.LinkBack != "\"\"")
					{
						ib = new ImageButton(true, false, MyForm, MyGlobal);
						ib.SetColors(MyScene.ForeColor, MyScene.BackColor, MyScene.ForeColor, MyScene.BackColor);
						ib.SetFont(MyScene.CaptionFontName, MyScene.CaptionFontSize, MyScene.CaptionFontStyle); 
						ib.Location = new System.Drawing.Point(ox + sx - MyScene.Frame - 32, oy + MyGlobal.Cfg.ScreenBorderY + MyScene.Frame);
						ib.Size = new System.Drawing.Size(32, 32);
						ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons.btBack.bmp"));
						ib.Border = true;
						ib.Text = "";
						ib.Click +=new EventHandler(MyForm.btnBack_Click);				// Wenn Parameter im Click-Event angegeben werden muss hier die statische Klasse aufgerufen werden
																						// ansonsten wird aufgrund der Referenz zu ImageButton die falsche Scene2 instanziert
						ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
						ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
						MyForm.Controls.Add(ib);
					}

					// Home-Knopf
					ib = new ImageButton(true, false, MyForm, MyGlobal);
					ib.SetColors(MyScene.ForeColor, MyScene.BackColor, MyScene.ForeColor, MyScene.BackColor);
					ib.SetFont(MyScene.CaptionFontName, MyScene.CaptionFontSize, MyScene.CaptionFontStyle); 
					// Home sits one button and one gap to the left of the back slot, so the back
					// slot stays in place even when there is no back button.
					ib.Location = new System.Drawing.Point(ox + sx - MyScene.Frame - 32 - MyScene.GapX - 32, oy + MyGlobal.Cfg.ScreenBorderY + MyScene.Frame);
					ib.Size = new System.Drawing.Size(32, 32);
					ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons.btHome.bmp"));
					ib.Border = true;
					ib.Text = "";
					ib.Click +=new EventHandler(MyForm.btnHome_Click);				// Wenn Parameter im Click-Event angegeben werden muss hier die statische Klasse aufgerufen werden
																					// ansonsten wird aufgrund der Referenz zu ImageButton die falsche Scene2 instanziert
					ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
					ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
					MyForm.Controls.Add(ib);
					
					lx = MyScene.GapX + 32 + MyScene.GapX + 32 + MyScene.Frame;	// Breite der Buttons incl. Abstände
					capt = MyGlobal.Cfg.ScreenBorderY + MyScene.Frame + 32 + MyScene.GapY;
				}
			}

			if (WithCaption)
			{
				// Capt-Label (auch unsichtbar)
				fy = (int)CalcFontHeight(MyScene.CaptionFontName, MyScene.CaptionFontStyle, MyScene.CaptionFontSize);
				ib = new ImageButton(false, false, MyForm, MyGlobal);
				// The width leaves out the area reserved for the buttons on the right (lx).
				ib.Size = new System.Drawing.Size(sx - MyScene.Frame - lx, fy + MyScene.BorderY + MyScene.BorderY);
				ib.Location = new System.Drawing.Point(ox + MyScene.Frame, oy + MyGlobal.Cfg.ScreenBorderY + MyScene.Frame);
				ib.SetText(temp);	// aus caption;
				ib.SetFont(MyScene.CaptionFontName, MyScene.CaptionFontSize, MyScene.CaptionFontStyle);
				ib.Border = false;
				ib.ImageAlign = "left";
				ib.SetColors(MyScene.CaptionFontColor, MyScene.BackColor, MyScene.CaptionFontColor, MyScene.BackColor);
				ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
				ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
				// An empty caption is still added as a hidden control, so the header always has
				// the same controls.
				if(temp == "")	// wenn nichts im Captiontext übergeben wird soll ein leerer Label angezeigt werden
				{
					ib.Visible = false;	// oder leer bleiben
				}
				else
				{
					ib.Visible = true;
				}
				MyForm.Controls.Add(ib);
				// capt becomes the lower of the button row and the caption row. Example: fy 20,
				// BorderY 3, Frame 2, GapY 4, ScreenBorderY 0 gives 32 against 38 from the
				// buttons, so capt stays 38.
				if (MyGlobal.Cfg.ScreenBorderY + MyScene.Frame + fy + MyScene.BorderY + MyScene.BorderY + MyScene.GapY > capt)
				{
					capt = MyGlobal.Cfg.ScreenBorderY + MyScene.Frame + fy + MyScene.BorderY + MyScene.BorderY + MyScene.GapY;
				}
			}
		} // CreateScreenHeader

		/*!
		 * Methode CreateUBIQ230Menu1Col
		 *
		 * CreateUBIQ230Menu1Col(ref NewSceneStruct MyScene, Scene MyForm)
		 * ist eine eigene Comfort-Funktion für ein einspaltiges Menü
		 */
		public Boolean CreateUBIQ230Menu1Col(ref NewSceneStruct MyScene, Scene MyForm)
		{
			CreateScreenHeader(ref MyScene, MyForm, false, false);
			int y_pos = 0, zn, i, y0, x0, cx;
			NewEntryStruct	entry = new NewEntryStruct(), top = new NewEntryStruct();

			y0 = 64;
			zn = 5;

			top.l = 0;
			top.t = 0;
			for (i = 0; i < zn; i++)
			{
				ib = null;
				if (FindEntry(MyGlobal.names[i], MyScene, ref entry))
				{
					// Uses the configured border instead of ox, because the header has already
					// reset ox to 0.
					x0 = MyGlobal.Cfg.ScreenBorderX + MyScene.Frame;
					y_pos = y0 * i;
					// Full content width less the frame on both sides.
					cx = sx - 2 * MyScene.Frame;
					switch (entry.Typ)
					{
					default					: ib = null;
											  break;
					case NewEntryTypes.ET_TEXT:
						// Each field is one row high less BorderY, which leaves a gap of BorderY
						// between rows.
						ib = GenTextField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_PUSHBUTTON:
						ib = GenPushButtonField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_PUSHBUTTON1:
						ib = GenPushButton1Field(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_RADIOBUTTON:
						ib = GenRadioButtonField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_SLIDERBUTTON:
						ib = GenSliderButtonField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_SLIDER1BUTTON:
						ib = GenSlider1ButtonField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_UPDOWNBUTTON:
						ib = GenUpDownButtonField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_NOTE:
						ib = GenNoteField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_GRAPH:
						ib = GenGraphField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_LIST:
						ib = GenListField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_INVISIBLE:
						ib = GenInvisibleField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_FRAME:
						ib = GenFrameField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					}
				}
				if (ib != null)
				{
					ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
					ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
					MyForm.Controls.Add(ib);
				}
				y_pos += y0;
				// The previous entry and its final position become the anchor for a following
				// entry that is placed relative to it (rl/rt/rw/rh).
				top = entry;
				if (ib != null)
				{
					top.l = ib.Left;
					top.t = ib.Top;
				}
			}
			// Places every entry the layout did not take, using its own absolute or relative
			// geometry.
			ShowRestOfEntries(ref MyScene, MyForm);
			return true;
		} // CreateUBIQ230Menu1Col

		/*!
		 * Methode CreateUBIQ230Menu3Col
		 *
		 * CreateUBIQ230Menu3Col(ref NewSceneStruct MyScene, Scene MyForm)
		 * ist eine eigene Comfort-Funktion für ein 3-spaltiges Menü
		 */
		public Boolean CreateUBIQ230Menu3Col(ref NewSceneStruct MyScene, Scene MyForm)
		{
			CreateScreenHeader(ref MyScene, MyForm, false /* No Caption */, false /* No BackHome */);
			int y_pos, cn, rn, i, n, y0, x, x0, c, cx, cy;
			NewEntryStruct	entry = new NewEntryStruct();
			NewEntryStruct	top = new NewEntryStruct();

			y0 = 64;
			rn = 5;
			top.l = 0;
			top.t = 0;

			x0 = MyGlobal.Cfg.ScreenBorderX + MyScene.Frame;
			// The cell width comes from a fixed 240 px content width, not from sx. Example: Frame
			// 2, GapX 4 gives (240-4-8)/3 = 76, so cells are 80 px apart.
			cx = (240 - 2 * MyScene.Frame - 2 * MyScene.GapX) / 3;
			c = cx + MyScene.GapX;

			n = 0;
			for (i = 0; i < rn; i++)
			{
				x = x0;
				y_pos = y0 * i;
				for (cn = 0; cn < 3; cn++)
				{
					// Names are taken in row order: n runs 0..14 across 5 rows of 3.
					if (FindEntry(MyGlobal.names[n], MyScene, ref entry))
					{
						cy = y0 - MyScene.BorderY;
						switch (entry.Typ)
						{
						case NewEntryTypes.ET_TEXT:
							ib = GenTextField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_PUSHBUTTON:
							ib = GenPushButtonField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_PUSHBUTTON1:
							ib = GenPushButton1Field(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_RADIOBUTTON:
							ib = GenRadioButtonField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_SLIDERBUTTON:
							ib = GenSliderButtonField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_SLIDER1BUTTON:
							ib = GenSlider1ButtonField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_UPDOWNBUTTON:
							ib = GenUpDownButtonField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_NOTE:
							ib = GenNoteField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_GRAPH:
							ib = GenGraphField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_LIST:
							ib = GenListField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_INVISIBLE:
							ib = GenInvisibleField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_FRAME:
							ib = GenFrameField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						}
					}
					ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
					ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
					MyForm.Controls.Add(ib);
					x += c;
					n++;
				}
				y_pos += y0;
				top = entry;
				top.l = ib.Left;
				top.t = ib.Top;
			}
			ShowRestOfEntries(ref MyScene, MyForm);
			return true;
		} // CreateUBIQ230Menu3Col

		/*!
		 * Methode CreateUBIQ231Menu1Col
		 *
		 * CreateUBIQ231Menu1Col(ref NewSceneStruct MyScene, Scene MyForm)
		 * ist eine eigene Comfort-Funktion für ein einspaltiges Menü
		 */
		public Boolean CreateUBIQ231Menu1Col(ref NewSceneStruct MyScene, Scene MyForm)
		{
			CreateScreenHeader(ref MyScene, MyForm, false, false);
			int y_pos = 0, zn, i, y0, x0, cx;
			NewEntryStruct	entry = new NewEntryStruct(), top = new NewEntryStruct();

			// Like the UBIQ230 one-column menu, but with 8 rows 60 px apart.
			y0 = 60;
			zn = 8;

			top.l = 0;
			top.t = 0;

			for (i = 0; i < zn; i++)
			{
				ib = null;
				if (FindEntry(MyGlobal.names[i], MyScene, ref entry))
				{
					x0 = MyGlobal.Cfg.ScreenBorderX + MyScene.Frame;
					y_pos = y0 * i;
					cx = sx - 2 * MyScene.Frame;
					switch (entry.Typ)
					{
					default:
						ib = null;
						break;
					case NewEntryTypes.ET_TEXT:
						ib = GenTextField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_PUSHBUTTON:
						ib = GenPushButtonField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_PUSHBUTTON1:
						ib = GenPushButton1Field(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_RADIOBUTTON:
						ib = GenRadioButtonField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_SLIDERBUTTON:
						ib = GenSliderButtonField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_SLIDER1BUTTON:
						ib = GenSlider1ButtonField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_UPDOWNBUTTON:
						ib = GenUpDownButtonField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_NOTE:
						ib = GenNoteField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_GRAPH:
						ib = GenGraphField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_LIST:
						ib = GenListField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_INVISIBLE:
						ib = GenInvisibleField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					case NewEntryTypes.ET_FRAME:
						ib = GenFrameField(MyForm, MyScene, entry, x0, y_pos, cx, y0 - MyScene.BorderY, top);
						break;
					}
				}
				if (ib != null)
				{
					ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
					ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
					MyForm.Controls.Add(ib);
				}
				y_pos += y0;
				top = entry;
				if (ib != null)
				{
					top.l = ib.Left;
					top.t = ib.Top;
				}
			}
			ShowRestOfEntries(ref MyScene, MyForm);
			return true;
		} // CreateUBIQ231Menu1Col

		/*!
		 * Methode CreateUBIQ231Menu3Col
		 *
		 * CreateUBIQ231Menu3Col(ref NewSceneStruct MyScene, Scene MyForm)
		 * ist eine eigene Comfort-Funktion für ein 3-spaltiges Menü
		 */
		public Boolean CreateUBIQ231Menu3Col(ref NewSceneStruct MyScene, Scene MyForm)
		{
			CreateScreenHeader(ref MyScene, MyForm, false /* No Caption */, false /* No BackHome */);
			int y_pos, cn, rn, i, n, y0, x, x0, c, cx, cy;
			NewEntryStruct	entry = new NewEntryStruct();
			NewEntryStruct	top = new NewEntryStruct();

			y0 = 64;
			rn = 5;
			top.l = 0;
			top.t = 0;

			x0 = MyGlobal.Cfg.ScreenBorderX + MyScene.Frame;
			// Same as the 230 variant, but from a fixed 272 px width. Example: Frame 2, GapX 4
			// gives (272-4-8)/3 = 84.
			cx = (272 - 2 * MyScene.Frame - 2 * MyScene.GapX) / 3;
			c = cx + MyScene.GapX;

			n = 0;
			for (i = 0; i < rn; i++)
			{
				x = x0;
				y_pos = y0 * i;
				for (cn = 0; cn < 3; cn++)
				{
					if (FindEntry(MyGlobal.names[n], MyScene, ref entry))
					{
						cy = y0 - MyScene.BorderY;
						switch (entry.Typ)
						{
						case NewEntryTypes.ET_TEXT:
							ib = GenTextField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_PUSHBUTTON:
							ib = GenPushButtonField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_PUSHBUTTON1:
							ib = GenPushButton1Field(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_RADIOBUTTON:
							ib = GenRadioButtonField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_SLIDERBUTTON:
							ib = GenSliderButtonField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_SLIDER1BUTTON:
							ib = GenSlider1ButtonField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_UPDOWNBUTTON:
							ib = GenUpDownButtonField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_NOTE:
							ib = GenNoteField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_GRAPH:
							ib = GenGraphField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_LIST:
							ib = GenListField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_INVISIBLE:
							ib = GenInvisibleField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						case NewEntryTypes.ET_FRAME:
							ib = GenFrameField(MyForm, MyScene, entry, x, y_pos, cx, cy, top);
							break;
						}
					}
					ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
					ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
					MyForm.Controls.Add(ib);
					x += c;
					n++;
				}
				y_pos += y0;
				top = entry;
				top.l = ib.Left;
				top.t = ib.Top;
			}
			ShowRestOfEntries(ref MyScene, MyForm);
			return true;
		} // CreateUBIQ231Menu3Col

		/*!
		 * Methode CreateMenuxxCol
		 *
		 * CreateMenuxxCol(ref NewSceneStruct MyScene, Scene MyForm, Int32 Spalten)
		 * erzeugt einen Screen im Menü Template für ein- bis dreispaltiges Menü
		 */
		public Boolean CreateMenuxxCol(ref NewSceneStruct MyScene, Scene MyForm, Int32 Spalten)
		{
			CreateScreenHeader(ref MyScene, MyForm, true /* Caption */, true /* BackHome */);
			int i, n, y0, x, x0, cx, cy, cCnt;
			NewEntryStruct	e = new NewEntryStruct(), top = new NewEntryStruct();
			top.l = 0;
			top.t = 0;

			// Row height follows the scene text font, so larger fonts give fewer rows.
			fy = (int)CalcFontHeight(MyScene.TextFontName, MyScene.TextFontStyle, MyScene.TextFontSize); // Höhe der Font
			// Example: fy 16, BorderY 3, GapY 4 gives 16+6+4 = 26 px per row.
			y0 = fy + 2 * MyScene.BorderY + MyScene.GapY;   // Zeilenhöhe
			// The number of rows that fit times the column count. Example: sy 480, capt 38, y0 26
			// gives 442/26 = 17 rows, or 34 cells for 2 columns.
			cCnt = ((sy - capt) / y0) * Spalten; // Menüzeilenanzahl
			n = 0;                                 // Erster Eintrag
			cy = capt;                         // Erste Zeile
			for (i = 0; i < cCnt; i++)
			{
				x = i % Spalten;	// Index in Zeile
				// The columns share the width less the outer frame and one frame between each
				// pair. Example: sx 480, Frame 2, 2 columns gives (476-2)/2 = 237.
				cx = ((sx - 2 * MyScene.Frame) - ((Spalten - 1) * MyScene.Frame)) / Spalten;
				// The column offset adds one frame per column already passed.
				x0 = ox + MyGlobal.Cfg.ScreenBorderX + MyScene.Frame + x * cx + x * MyScene.Frame;
				if (FindEntry(MyGlobal.names[i], MyScene, ref e))
				{
					switch (e.Typ)
					{
					case NewEntryTypes.ET_TEXT:
						ib = GenTextField(MyForm, MyScene, e, x0, oy + cy, cx, fy + 2 * MyScene.BorderY, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_PUSHBUTTON:
						ib = GenPushButtonField(MyForm, MyScene, e, x0, oy + cy, cx, fy + 2 * MyScene.BorderY, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_PUSHBUTTON1:
						ib = GenPushButton1Field(MyForm, MyScene, e, x0, oy + cy, cx, fy + 2 * MyScene.BorderY, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_RADIOBUTTON:
						ib = GenRadioButtonField(MyForm, MyScene, e, x0, oy + cy, cx, fy + 2 * MyScene.BorderY, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_SLIDERBUTTON:
						ib = GenSliderButtonField(MyForm, MyScene, e, x0, oy + cy, cx, fy + 2 * MyScene.BorderY, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_SLIDER1BUTTON:
						ib = GenSlider1ButtonField(MyForm, MyScene, e, x0, oy + cy, cx, fy + 2 * MyScene.BorderY, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_UPDOWNBUTTON:
						ib = GenUpDownButtonField(MyForm, MyScene, e, x0, oy + cy, cx, fy + 2 * MyScene.BorderY, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_NOTE:
						ib = GenNoteField(MyForm, MyScene, e, x0, oy + cy, cx, fy + 2 * MyScene.BorderY, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_GRAPH:
						ib = GenGraphField(MyForm, MyScene, e, x0, oy + cy, cx, fy + 2 * MyScene.BorderY, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_LIST:
						ib = GenListField(MyForm, MyScene, e, x0, oy + cy, cx, fy + 2 * MyScene.BorderY, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_INVISIBLE:
						ib = GenInvisibleField(MyForm, MyScene, e, x0, oy + cy, cx, fy + 2 * MyScene.BorderY, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_FRAME:
						ib = GenFrameField(MyForm, MyScene, e, x0, oy + cy, cx, fy + 2 * MyScene.BorderY, top);
						MyForm.Controls.Add(ib);
						break;
					}
					ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
					ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
				}
				// A control already on the form whose Connect names this cell is stretched to this
				// cell's right and bottom edges, so one field can span several cells.
				n = FindConnectEntry(MyGlobal.names[i], MyForm);
				if (n != -1)
				{
					ImageButton ibl;
					ibl = (ImageButton)MyForm.Controls[n];
					ibl.Width = x0 + cx - ibl.Left;
					ibl.Height = oy + cy + fy + 2 * MyScene.BorderY - ibl.Top;
				}
				// cy moves down only after the last column of a row is filled.
				if (x == Spalten - 1) // Zeilenende => neue Zeile
				{
					cy += y0;
				}
				// The anchor for relative placement is the last control built, even when this cell
				// had no entry.
				top = e;
				top.l = ib.Left;
				top.t = ib.Top;
			}
			ShowRestOfEntries(ref MyScene, MyForm);
			return true;
		} // CreateMenuxxCol

		/*!
		 * Methode CreateQuadratxxCol
		 *
		 * CreateQuadratxxCol(ref NewSceneStruct MyScene, Scene MyForm, Int32 SpaltenAnzahl)
		 * erzeugt einen Screen im Quadrat Template für eine selbst bestimmbare Zeilenzahl
		 */
		public Boolean CreateQuadratxxCol(ref NewSceneStruct MyScene, Scene MyForm, Int32 SpaltenAnzahl)
		{
			// Layout is suspended while many controls are added and resumed at the end.
			MyForm.SuspendLayout();
			CreateScreenHeader(ref MyScene, MyForm, true /* Caption */, true /* BackHome */);
			int i, n, y0, x0, cx, cy;
			string realname = "";
			string connectname = "";

			NewEntryStruct	e = new NewEntryStruct(), top = new NewEntryStruct();
			top.l = 0; top.t = 0;

			// Example: sx 480, Frame 2, GapX 4, 3 columns gives (480-4-4-8)/3 = 154.
			cx = (sx - (2 * MyScene.Frame) - ((SpaltenAnzahl - 1) * MyScene.Frame) - ((SpaltenAnzahl - 1) * MyScene.GapX)) / SpaltenAnzahl;
			// The row pitch is the cell width plus GapY, which keeps the cells square.
			y0 = cx + MyScene.GapY;
			while (NextEntry(MyScene, ref e, ref realname, ref connectname) != -1)
			{
				// FindIndex uses a binary search, so MyGlobal.names has to be sorted for a name to
				// be found.
				i = FindIndex(realname);

				// Column = i % SpaltenAnzahl and row = i / SpaltenAnzahl. Example: i 4 with 3
				// columns gives column 1, row 1.
				x0 = ox + MyScene.Frame + (i % SpaltenAnzahl) * cx + (i % SpaltenAnzahl) * MyScene.Frame + (i % SpaltenAnzahl) * MyScene.GapX;
				cy = capt + (i / SpaltenAnzahl) * y0;

				ib = null;
				switch (e.Typ)
				{
				case NewEntryTypes.ET_TEXT:
					ib = GenTextField(MyForm, MyScene, e, x0, oy + cy, cx, cx, top);
					break;
				case NewEntryTypes.ET_PUSHBUTTON:
					ib = GenPushButtonField(MyForm, MyScene, e, x0, oy + cy, cx, cx, top);
					break;
				case NewEntryTypes.ET_PUSHBUTTON1:
					ib = GenPushButton1Field(MyForm, MyScene, e, x0, oy + cy, cx, cx, top);
					break;
				case NewEntryTypes.ET_RADIOBUTTON:
					ib = GenRadioButtonField(MyForm, MyScene, e, x0, oy + cy, cx, cx, top);
					break;
				case NewEntryTypes.ET_SLIDERBUTTON:
					ib = GenSliderButtonField(MyForm, MyScene, e, x0, oy + cy, cx, cx, top);
					break;
				case NewEntryTypes.ET_SLIDER1BUTTON:
					ib = GenSlider1ButtonField(MyForm, MyScene, e, x0, oy + cy, cx, cx, top);
					break;
				case NewEntryTypes.ET_UPDOWNBUTTON:
					ib = GenUpDownButtonField(MyForm, MyScene, e, x0, oy + cy, cx, cx, top);
					break;
				case NewEntryTypes.ET_NOTE:
					ib = GenNoteField(MyForm, MyScene, e, x0, oy + cy, cx, cx, top);
					break;
				case NewEntryTypes.ET_GRAPH:
					ib = GenGraphField(MyForm, MyScene, e, x0, oy + cy, cx, cx, top);
					break;
				case NewEntryTypes.ET_LIST:
					ib = GenListField(MyForm, MyScene, e, x0, oy + cy, cx, cx, top);
					break;
				case NewEntryTypes.ET_INVISIBLE:
					ib = GenInvisibleField(MyForm, MyScene, e, x0, oy + cy, cx, cx, top);
					break;
				case NewEntryTypes.ET_FRAME:
					ib = GenFrameField(MyForm, MyScene, e, x0, oy + cy, cx, cx, top);
					break;
				}
				// With Connect set, the field is stretched from its own slot to the far corner of
				// the connected slot. Example: slot 0 connected to slot 4 with 3 columns covers a
				// 2×2 block.
				n = FindIndex(connectname);
				if (n != -1)
				{
					// Grid Template graph smearing Workaround
					int sx1 = ox + MyScene.Frame + (n % SpaltenAnzahl) * cx + (n % SpaltenAnzahl) * MyScene.Frame + (n % SpaltenAnzahl) * MyScene.GapX;
					int sy1 = capt + (n / SpaltenAnzahl) * y0;
					ib.Width = sx1 + cx - ib.Left;
					ib.Height = oy + sy1 + cx - ib.Top;
				}
				ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
				ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
				MyForm.Controls.Add(ib);
				// Later entries are brought to the front, so in overlapping cells the one listed
				// later in the scene wins.
				ib.BringToFront();
				top = e;
				top.l = ib.Left;
				top.t = ib.Top;
			}
			ShowRestOfEntries(ref MyScene, MyForm);
			MyForm.ResumeLayout();
			return true;
		} // CreateQuadratxxCol

		/*!
		 * Methode CreateGrid
		 *
		 * CreateGrid(ref NewSceneStruct MyScene, Scene MyForm, Int32 ZeilenAnzahl, Int32 SpaltenAnzahl)
		 * erzeugt einen Screen im Grid Template für eine selbst bestimmbare Zeilen- und Spaltenanzahl
		 */
		public Boolean CreateGrid(ref NewSceneStruct MyScene, Scene MyForm, Int32 ZeilenAnzahl, Int32 SpaltenAnzahl)
		{
			MyForm.SuspendLayout();
			CreateScreenHeader(ref MyScene, MyForm, true /* Caption */, true /* BackHome */);
			int i, y0, x0, y, cx, cy;
			string realname = "";
			string connectname = "";

			NewEntryStruct	e = new NewEntryStruct();
			NewEntryStruct	top = new NewEntryStruct();
			top.l = 0; 
			top.t = 0;

			cx = (sx - (2 * MyScene.Frame) - ((SpaltenAnzahl - 1) * MyScene.Frame) - ((SpaltenAnzahl - 1) * MyScene.GapX)) / SpaltenAnzahl;
			// Example: sy 480, capt 38, Frame 2, GapY 4, 4 rows gives (480-38-4-18)/4 = 105.
			cy = (sy - capt - (2 * MyScene.Frame) - ((ZeilenAnzahl - 1) * (MyScene.Frame + MyScene.GapY))) / ZeilenAnzahl;
			// The row pitch includes Frame and GapY, matching the gaps taken off in cy.
			y0 = cy + MyScene.Frame + MyScene.GapY;

			while (NextEntry(MyScene, ref e, ref realname, ref connectname) != -1)
			{
				i = FindIndex(realname);
				x0 = ox + MyScene.Frame + (i % SpaltenAnzahl) * cx + (i % SpaltenAnzahl) * MyScene.Frame + (i % SpaltenAnzahl) * MyScene.GapX;
				y = capt + (i / SpaltenAnzahl) * y0;
				ib = null;
				switch (e.Typ)
				{
				case NewEntryTypes.ET_TEXT:
					ib = GenTextField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_PUSHBUTTON:
					ib = GenPushButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_PUSHBUTTON1:
					ib = GenPushButton1Field(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_RADIOBUTTON:
					ib = GenRadioButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_SLIDERBUTTON:
					ib = GenSliderButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_SLIDER1BUTTON:
					ib = GenSlider1ButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_UPDOWNBUTTON:
					ib = GenUpDownButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_NOTE:
					ib = GenNoteField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_GRAPH:
					ib = GenGraphField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_LIST:
					ib = GenListField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_INVISIBLE:
					ib = GenInvisibleField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_FRAME:
					ib = GenFrameField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				}
				int n = FindIndex(connectname);
				if (n != -1)
				{
					// Grid Template graph smearing Workaround
					int sx1 = ox + MyScene.Frame + (n % SpaltenAnzahl) * cx + (n % SpaltenAnzahl) * MyScene.Frame + (n % SpaltenAnzahl) * MyScene.GapX;
					int sy1 = capt + (n / SpaltenAnzahl) * y0;
					ib.Width = sx1 + cx - ib.Left;
					ib.Height = oy + sy1 + cy - ib.Top;
				}
				ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
				ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
				// An entry with a Visible or RightsView expression starts hidden, whatever its
				// Gen* builder set.
				if(MyGlobal.IsNotEmpty(e.Visible) || MyGlobal.IsNotEmpty(e.RightsView))
				{
					ib.Visible = false;
				}
				MyForm.Controls.Add(ib);
				ib.BringToFront();
				top = e;
				top.l = ib.Left;
				top.t = ib.Top;
			}
			ShowRestOfEntries(ref MyScene, MyForm);
			MyForm.ResumeLayout();
			return true;
		} // CreateGrid

		/*!
		 * Methode CreateUBIQ230Grid
		 *
		 * CreateUBIQ230Grid(ref NewSceneStruct MyScene, Scene MyForm, Int32 ZeilenAnzahl, Int32 SpaltenAnzahl, Boolean HideLast)
		 */
		public Boolean CreateUBIQ230Grid(ref NewSceneStruct MyScene, Scene MyForm, Int32 ZeilenAnzahl, Int32 SpaltenAnzahl, Boolean HideLast)
		{
			MyForm.SuspendLayout();
			CreateScreenHeader(ref MyScene, MyForm, false, false);
			int i, y0, x0, y, cx, cy;
			String realname = "";
			String connectname = "";
			NewEntryStruct	e = new NewEntryStruct(), top = new NewEntryStruct();
			top.l = 0; top.t = 0;

			if (HideLast == true)
			{
				// The column count is lowered only for the size calculation and restored before
				// placement.
				SpaltenAnzahl = SpaltenAnzahl - 1;
			}
			cx = (sx - (2 * MyScene.Frame) - ((SpaltenAnzahl - 1) * MyScene.Frame)) / SpaltenAnzahl;
			cy = (sy - capt - (2 * MyScene.Frame) - ((ZeilenAnzahl - 1) * (MyScene.Frame + MyScene.GapY))) / ZeilenAnzahl;
			y0 = cy + MyScene.Frame + MyScene.GapY;
			if (HideLast == true)
			{
				SpaltenAnzahl = SpaltenAnzahl + 1;
			}

			while (NextEntry(MyScene, ref e, ref realname, ref connectname) != -1)
			{
				i = FindIndex(realname);
				x0 = ox + MyScene.Frame + (i % SpaltenAnzahl) * cx + (i % SpaltenAnzahl) * MyScene.Frame;
				y = capt + (i / SpaltenAnzahl) * y0;
				ib = null;
				switch (e.Typ)
				{
				case NewEntryTypes.ET_TEXT:
					ib = GenTextField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_PUSHBUTTON:
					ib = GenPushButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_PUSHBUTTON1:
					ib = GenPushButton1Field(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_RADIOBUTTON:
					ib = GenRadioButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_SLIDERBUTTON:
					ib = GenSliderButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_SLIDER1BUTTON:
					ib = GenSlider1ButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_UPDOWNBUTTON:
					ib = GenUpDownButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_NOTE:
					ib = GenNoteField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_GRAPH:
					ib = GenGraphField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_LIST:
					ib = GenListField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_INVISIBLE:
					ib = GenInvisibleField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_FRAME:
					ib = GenFrameField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				}
				// i is reused here for the connected slot. The field's own slot is not needed
				// after placement.
				i = FindIndex(connectname);
				if (i != -1)
				{
					// Grid Template graph smearing Workaround
					int sx1 = ox + MyScene.Frame + (i % SpaltenAnzahl) * cx + (i % SpaltenAnzahl) * MyScene.Frame;
					int sy1 = capt + (i / SpaltenAnzahl) * y0;
					ib.Width = sx1 + cx - ib.Left;
					ib.Height = oy + sy1 + cy - ib.Top;
				}
				ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
				ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
				MyForm.Controls.Add(ib);
				ib.BringToFront();
			}
			ShowRestOfEntries(ref MyScene, MyForm);
			MyForm.ResumeLayout();
			return true;
		} // CreateUBIQ230Grid

		/*!
		 * Methode CreateUBIQ231Grid
		 *
		 * CreateUBIQ231Grid(ref NewSceneStruct MyScene, Scene MyForm, Int32 ZeilenAnzahl, Int32 SpaltenAnzahl, Boolean HideLast)
		 */
		public Boolean CreateUBIQ231Grid(ref NewSceneStruct MyScene, Scene MyForm, Int32 ZeilenAnzahl, Int32 SpaltenAnzahl, Boolean HideLast)
		{
			MyForm.SuspendLayout();
			CreateScreenHeader(ref MyScene, MyForm, false, false);
			int i, y0, x0, y, cx, cy;
			String realname = "";
			String connectname = "";
			NewEntryStruct	e = new NewEntryStruct(), top = new NewEntryStruct();
			top.l = 0; top.t = 0;

			if (HideLast == true)
			{
				SpaltenAnzahl = SpaltenAnzahl - 1;
			}
			cx = (sx - (2 * MyScene.Frame) - ((SpaltenAnzahl - 1) * MyScene.Frame)) / SpaltenAnzahl;
			cy = (sy - capt - (2 * MyScene.Frame) - ((ZeilenAnzahl - 1) * (MyScene.Frame + MyScene.GapY))) / ZeilenAnzahl;
			y0 = cy + MyScene.Frame + MyScene.GapY;
			if (HideLast == true)
			{
				SpaltenAnzahl = SpaltenAnzahl + 1;
			}

			while (NextEntry(MyScene, ref e, ref realname, ref connectname) != -1)
			{
				i = FindIndex(realname);
				x0 = ox + MyScene.Frame + (i % SpaltenAnzahl) * cx + (i % SpaltenAnzahl) * MyScene.Frame;
				y = capt + (i / SpaltenAnzahl) * y0;
				ib = null;
				switch (e.Typ)
				{
				case NewEntryTypes.ET_TEXT:
					ib = GenTextField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_PUSHBUTTON:
					ib = GenPushButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_PUSHBUTTON1:
					ib = GenPushButton1Field(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_RADIOBUTTON:
					ib = GenRadioButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_SLIDERBUTTON:
					ib = GenSliderButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_SLIDER1BUTTON:
					ib = GenSlider1ButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_UPDOWNBUTTON:
					ib = GenUpDownButtonField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_NOTE:
					ib = GenNoteField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_GRAPH:
					ib = GenGraphField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_LIST:
					ib = GenListField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_INVISIBLE:
					ib = GenInvisibleField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				case NewEntryTypes.ET_FRAME:
					ib = GenFrameField(MyForm, MyScene, e, x0, oy + y, cx, cy, top);
					break;
				}
				i = FindIndex(connectname);
				if (i != -1)
				{
					int sx1 = ox + MyScene.Frame + (i % SpaltenAnzahl) * cx + (i % SpaltenAnzahl) * MyScene.Frame;
					int sy1 = capt + (i / SpaltenAnzahl) * y0;
					ib.Width = sx1 + cx - ib.Left;
					ib.Height = oy + sy1 + cy - ib.Top;
				}
				ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
				ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
				MyForm.Controls.Add(ib);
				ib.BringToFront();
			}
			ShowRestOfEntries(ref MyScene, MyForm);
			MyForm.ResumeLayout();
			return true;
		} // CreateUBIQ231Grid

		/*!
		 * Methode CreateNone
		 *
		 * CreateNone(ref NewSceneStruct MyScene, Scene MyForm)
		 * erzeugt einen Screen ohne Vorgabe des Layouts
		 */
		public Boolean CreateNone(ref NewSceneStruct MyScene, Scene MyForm)
		{
			CreateScreenHeader(ref MyScene, MyForm, true /* Caption */, true /* BackHome */);
			ShowRestOfEntries(ref MyScene, MyForm);
			return true;
		} // CreateNone

		/*!
		 * Methode CreateBlankScreen
		 *
		 * CreateBlankScreen(ref NewSceneStruct MyScene, Scene MyForm)
		 * erzeugt einen leeren Screen ohne Caption, BackHome usw.
		 */
		public Boolean CreateBlankScreen(ref NewSceneStruct MyScene, Scene MyForm)
		{
			CreateScreenHeader(ref MyScene, MyForm, false /* No Caption */, false /* No BackHome */);
			ShowRestOfEntries(ref MyScene, MyForm);
			return true;
		} // CreateBlankScreen

		/*!
		 * Methode CreateEmptyScreen
		 *
		 * CreateEmptyScreen(ref NewSceneStruct MyScene, Scene MyForm)
		 * erzeugt einen leeren Screen ohne Caption, BackHome usw.
		 */
		public Boolean CreateEmptyScreen(ref NewSceneStruct MyScene, Scene MyForm)
		{
			CreateScreenHeader(ref MyScene, MyForm, false /* No Caption */, false /* No BackHome */);
			ShowRestOfEntries(ref MyScene, MyForm);
			return true;
		} // CreateEmptyScreen

		/*!
		 * Methode ShowRestOfEntries
		 * 
		 * ShowRestOfEntries(ref NewSceneStruct MyScene, Scene MyForm)
		 * fügt alle noch nicht bearbeiteten Adressen an die angefangene Oberfläche an
		 */
		public void ShowRestOfEntries(ref NewSceneStruct MyScene, Scene MyForm)
		{
			Int32			i;
			ImageButton		ib = null;
			NewEntryStruct	e;
			NewEntryStruct	top = new NewEntryStruct();
			top.l = 0;
			top.t = 0;
			for (i = 0; i < MyScene.Entries.Count; i++)
			{
				e = (NewEntryStruct)MyScene.Entries[i];
				// EntryIndex records the entry's position in the scene list and is written back at
				// the end of the loop.
				e.EntryIndex = i;
				if (!e.processed && ((e.w != 0) && (e.h != 0)))
				{
					ib = null;
					switch (e.Typ)
					{
					case NewEntryTypes.ET_TEXT:
						ib = GenTextField(MyForm, MyScene, e, 0, 0, 0, 0, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_PUSHBUTTON:
						ib = GenPushButtonField(MyForm, MyScene, e, 0, 0, 0, 0, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_PUSHBUTTON1:
						ib = GenPushButton1Field(MyForm, MyScene, e, 0, 0, 0, 0, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_RADIOBUTTON:
						ib = GenRadioButtonField(MyForm, MyScene, e, 0, 0, 0, 0, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_SLIDERBUTTON:
						ib = GenSliderButtonField(MyForm, MyScene, e, 0, 0, 0, 0, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_SLIDER1BUTTON:
						ib = GenSlider1ButtonField(MyForm, MyScene, e, 0, 0, 0, 0, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_UPDOWNBUTTON:
						ib = GenUpDownButtonField(MyForm, MyScene, e, 0, 0, 0, 0, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_NOTE:
						ib = GenNoteField(MyForm, MyScene, e, 0, 0, 0, 0, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_GRAPH:
						ib = GenGraphField(MyForm, MyScene, e, 0, 0, 0, 0, top);
						MyForm.Controls.Add(ib);
						break;
					case NewEntryTypes.ET_LIST:
						ib = GenListField(MyForm, MyScene, e, 0, 0, 0, 0, top);
						break;
					case NewEntryTypes.ET_INVISIBLE:
						ib = GenInvisibleField(MyForm, MyScene, e, 0, 0, 0, 0, top);
						break;
					case NewEntryTypes.ET_FRAME:
						ib = GenFrameField(MyForm, MyScene, e, 0, 0, 0, 0, top);
						break;
					}
					ib.MouseMove +=new MouseEventHandler(MyForm.Scene_MouseMove);
					ib.KeyDown +=new KeyEventHandler(MyForm.Scene_KeyDown);
					MyForm.Controls.Add(ib);
					ib.BringToFront();
				}
				// Entries are value copies, so the updated copy has to be stored back into the
				// list.
				MyScene.Entries[i] = (NewEntryStruct)e;
				top = e;
				if (ib != null)
				{
					top.l = ib.Left;
					top.t = ib.Top;
				}
			}

			// Keeps the background behind all controls added since the header was built.
			if (ibBMP != null)
			{
				ibBMP.SendToBack();
			}
		} // ShowRestOfEntries

		/*!
		 * Funktion GenTextField
		 * 
		 * GenTextField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		 * erzeugt einen nicht markierbaren Schalter.
		 */
		public ImageButton GenTextField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		{
			Expression captionEx;
			ImageButton ib;
			Double Dummy = 0;
			String Text = "";
			String filename;

			captionEx = new Expression(MyGlobal, MyScene);
			ib = new ImageButton(false, false, MyForm, MyGlobal);
			// Placement rules. An entry with w and h and no rw/rh goes to an absolute position
			// offset by ox/oy. An entry with rw and rh is placed relative to the previous entry,
			// e.g. a previous l of 100 with rl 10 gives x = ox+110. Anything else uses the layout
			// cell passed in.
			if ((MyEntry.w != 0) && (MyEntry.h != 0) && (MyEntry.rw == 0) && (MyEntry.rh == 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.w, MyEntry.h);
				ib.Location = new System.Drawing.Point(ox + MyEntry.l, oy + MyEntry.t);
			}
			else if ((MyEntry.rw != 0) && (MyEntry.rh != 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.rw, MyEntry.rh);
				ib.Location = new System.Drawing.Point(ox + LastEntry.l + MyEntry.rl, oy + LastEntry.t + MyEntry.rt);
			}
			else
			{
				ib.Size = new System.Drawing.Size(width, height);
				ib.Location = new System.Drawing.Point(left, top);
			}
			if (captionEx.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				// "<NAT>" marks a numeric result. The number is in Dummy and is formatted with
				// DigitFormat.
				if (Text == "<NAT>")
				{
					ib.Text = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Text = Text;
				}
			}
			else
			{
				ib.Text = "";
			}
			ib.ImageName = "";
			// The image name may be an expression. Search order: SYMBOLS\TV, then SYMBOLS, then
			// the STDPATH root, then an embedded icon. A name that is not found leaves no image.
			if (MyEntry.Image != "" && ex.EvalExpression(0, MyEntry.Image, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					ib.ImageName = Text;
					if (ib.ImageName != "")
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + ib.ImageName);
						if (System.IO.File.Exists(filename))
						{
							ib.Image = new System.Drawing.Bitmap(filename);
						}
						else
						{
							filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + ib.ImageName);
							if (System.IO.File.Exists(filename))
							{
								ib.Image = new System.Drawing.Bitmap(filename);
							}
							else
							{
								filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + ib.ImageName);
								if (System.IO.File.Exists(filename))
								{
									ib.Image = new System.Drawing.Bitmap(filename);
								}
								else
								{
									try
									{
										ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + ib.ImageName));
									}
									catch
									{
									}
								}
							}
						}
					}
				}
			}

			ib.SetFont(MyEntry.TextFontName, MyEntry.TextFontSize, MyEntry.TextFontStyle);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			ib.Border = false;
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);
			ib.ImageAlign = MyEntry.Alignment;
			ib.SetColors(MyEntry.TextFontColor, MyEntry.BackColor, MyEntry.TextFontColor, MyEntry.BackColor);

			// The OnRepaintCaption text goes first and Caption goes after it, so a Caption that
			// evaluates wins.
			if (MyEntry.OnRepaintCaption != null && MyEntry.OnRepaintCaption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.OnRepaintCaption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						// Text is set only when the value differs from the cached
						// ActualValue/ActualText. The cache lives on this local copy of the entry,
						// which is stored in ib.entry at the end.
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					// A failed evaluation shows "ERR", not empty text, so broken expressions can
					// be seen on screen.
					ib.SetText("ERR");
				}
			}

			if (MyEntry.Caption != null && MyEntry.Caption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			// Setting the On and Off colours as well stops a later state change from going back to
			// the scene colour.
			if (MyEntry.BackColorChange != null && MyEntry.BackColorChange != "" && ex.EvalExpression(0, MyEntry.BackColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.BackColor != Color)
					{
						ib.BackColor = Color;
						ib.OnBackColor = Color;
						ib.OffBackColor = Color;
					}
				}
			}

			if (MyEntry.ForeColorChange != null && MyEntry.ForeColorChange != "" && ex.EvalExpression(0, MyEntry.ForeColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.ForeColor != Color)
					{
						ib.ForeColor = Color;
						ib.OnForeColor = Color;
						ib.OffForeColor = Color;
					}
				}
			}

			if (MyEntry.HeaderColorChange != null && MyEntry.HeaderColorChange != "" && ex.EvalExpression(0, MyEntry.HeaderColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.HeaderColor != Color)
					{
						ib.HeaderColor = Color;
					}
				}
			}

			// Evaluated even when empty. Only a text result changes the colour.
			if (ex.EvalExpression(0, MyEntry.SelectedColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.SelectedColor != Color)
					{
						ib.SelectedColor = Color;
					}
				}
			}

			// Only a numeric result counts: non-zero shows the field, zero hides it. A text result
			// leaves visibility as it is.
			if (MyEntry.Visible != null && MyEntry.Visible != "" && ex.EvalExpression(0, MyEntry.Visible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}
			// Evaluated after Visible, so OnRepaintVisible wins when both give a number.
			if (MyEntry.OnRepaintVisible != null && MyEntry.OnRepaintVisible != "" && ex.EvalExpression(0, MyEntry.OnRepaintVisible, ref Dummy, ref Text))
			{
				// onrepaint Visible
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			ib.MouseClick +=new MouseEventHandler(MyForm.btnPushButton_Click);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			// A Header is looked at only when a StaticHeader exists, and then it replaces the
			// static text.
			if (MyEntry.StaticHeader != null && MyEntry.StaticHeader != "")
			{
				if (ex.EvalExpression(0, MyEntry.StaticHeader, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						ib.Header = Dummy.ToString(MyEntry.DigitFormat);
					}
					else
					{
						ib.Header = Text;
					}
				}
				else
				{
					ib.Header = "";
				}
				if (MyEntry.Header != "")
				{
					if (ex.EvalExpression(0, MyEntry.Header, ref Dummy, ref Text))
					{
						if (Text == "<NAT>")
						{
							ib.Header = Dummy.ToString(MyEntry.DigitFormat);
						}
						else
						{
							ib.Header = Text;
						}
					}
					else
					{
						ib.Header = "";
					}
				}
			}

			// Must come after every step that updates ActualValue/ActualText, so the control
			// carries the final cache.
			ib.entry = MyEntry;
			ib.Parent = MyForm;

			return ib;
		} // GenTextField

		/*!
		 * Funktion GenPushButtonField
		 *
		 * private ImageButton GenPushButtonField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		 * erzeugt einen markierbaren Schalter
		 */
		public ImageButton GenPushButtonField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		{
			ImageButton ib;
			Double Dummy = 0;
			String Text = "";
			String filename;

			ib = new ImageButton(true, false, MyForm, MyGlobal);
			if ((MyEntry.w != 0) && (MyEntry.h != 0) && (MyEntry.rw == 0) && (MyEntry.rh == 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.w, MyEntry.h);
				ib.Location = new System.Drawing.Point(ox + MyEntry.l, oy + MyEntry.t);
			}
			else if ((MyEntry.rw != 0) && (MyEntry.rh != 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.rw, MyEntry.rh);
				ib.Location = new System.Drawing.Point(ox + LastEntry.l + MyEntry.rl, oy + LastEntry.t + MyEntry.rt);
			}
			else
			{
				ib.Size = new System.Drawing.Size(width, height);
				ib.Location = new System.Drawing.Point(left, top);
			}
			if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Text = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Text = Text;
				}
			}
			else
			{
				ib.Text = "";
			}
			ib.SetFont(MyEntry.TextFontName, MyEntry.TextFontSize, MyEntry.TextFontStyle);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			ib.Border = true;
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);
			ib.ImageAlign = MyEntry.Alignment;
			ib.SetColors(MyEntry.TextFontColor, MyEntry.BackColor, MyEntry.TextFontColor, MyEntry.BackColor);
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);

			if (MyEntry.Image != "")
			{
				// "L_IMG(<list>;<index>)" takes an image from a loaded list, and L_FAVOURITEIMG
				// takes it from that list's favourites. A list number outside MyLISTs is ignored.
				// The image is copied into a new Bitmap before use.
				if (MyEntry.Image.StartsWith("L_IMG"))
				{
					Boolean ok = true;
					int Found = 0, Index = 0;
					Scanner s = new Scanner();
					s.Load(MyEntry.Image);
					s.ScanDelimiter();
					if (!s.ScanToken("L_IMG("))  ok = false;
					if (!s.ScanInteger(ref Found)) ok = false;
					if (!s.ScanToken(";"))  ok = false;
					if (!s.ScanInteger(ref Index)) ok = false;
					if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
					{
						List		myList;
						System.Drawing.Image myImage = null;

						myList = (List)MyGlobal.MyLISTs[Found];
						myList.getImage(Index, ref myImage);
						if (ib.Image != myImage)
						{
							if (myImage == null)
							{
								ib.Image = null;
							}
							else
							{
								ib.Image = new System.Drawing.Bitmap(myImage);
							}
						}
					}
				}
				else if (MyEntry.Image.StartsWith("L_FAVOURITEIMG"))
				{
					Boolean ok = true;
					int Found = 0, Index = 0;
					Scanner s = new Scanner();
					s.Load(MyEntry.Image);
					s.ScanDelimiter();
					if (!s.ScanToken("L_FAVOURITEIMG("))  ok = false;
					if (!s.ScanInteger(ref Found)) ok = false;
					if (!s.ScanToken(";"))  ok = false;
					if (!s.ScanInteger(ref Index)) ok = false;
					if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
					{
						List		myList;
						System.Drawing.Image myImage = null;

						myList = (List)MyGlobal.MyLISTs[Found];
						myList.getFavImage(Index, ref myImage);
						if (ib.Image != myImage)
						{
							if (myImage == null)
							{
								ib.Image = null;
							}
							else
							{
								ib.Image = new System.Drawing.Bitmap(myImage);
							}
						}
					}
				}
				else if (ex.EvalExpression(0, MyEntry.Image, ref Dummy, ref Text) && Text != "<NAT>" && Text != "")
				{
					string	bmpfile;
					bmpfile = "";
					filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + Text);
					if (System.IO.File.Exists(filename))
					{
						bmpfile = filename;
					}
					else
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + Text);
						if (System.IO.File.Exists(filename))
						{
							bmpfile = filename;
						}
						else
						{
							filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + Text);
							if (System.IO.File.Exists(filename))
							{
								bmpfile = filename;
							}
							else
							{
								try
								{
									bmpfile = "";
									ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + Text));
								}
								catch
								{
								}
							}
						}
					}
					// A file that exists but cannot be loaded leaves the button without an image.
					if (bmpfile != "")
					{
						try
						{
							ib.Image = new System.Drawing.Bitmap(bmpfile);
						}
						catch
						{
							ib.Image = null;
						}
					}
				}
			}
			// Image, then ImageChange, then OnRepaintImage are applied in turn, so the last one
			// that resolves sets the picture.
			if (MyEntry.ImageChange.StartsWith("L_IMG"))
			{
				Boolean ok = true;
				int Found = 0, Index = 0;
				Scanner s = new Scanner();
				s.Load(MyEntry.ImageChange);
				s.ScanDelimiter();
				if (!s.ScanToken("L_IMG("))  ok = false;
				if (!s.ScanInteger(ref Found)) ok = false;
				if (!s.ScanToken(";"))  ok = false;
				if (!s.ScanInteger(ref Index)) ok = false;
				if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
				{
					List		myList;
					System.Drawing.Image myImage = null;

					myList = (List)MyGlobal.MyLISTs[Found];
					myList.getImage(Index, ref myImage);
					if (ib.Image != myImage)
					{
						if (myImage == null)
						{
							ib.Image = null;
						}
						else
						{
							ib.Image = new System.Drawing.Bitmap(myImage);
						}
					}
				}
			}
			else if (MyEntry.ImageChange.StartsWith("L_FAVOURITEIMG"))
			{
				Boolean ok = true;
				int Found = 0, Index = 0;
				Scanner s = new Scanner();
				s.Load(MyEntry.ImageChange);
				s.ScanDelimiter();
				if (!s.ScanToken("L_FAVOURITEIMG("))  ok = false;
				if (!s.ScanInteger(ref Found)) ok = false;
				if (!s.ScanToken(";"))  ok = false;
				if (!s.ScanInteger(ref Index)) ok = false;
				if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
				{
					List		myList;
					System.Drawing.Image myImage = null;

					myList = (List)MyGlobal.MyLISTs[Found];
					myList.getFavImage(Index, ref myImage);
					if (ib.Image != myImage)
					{
						if (myImage == null)
						{
							ib.Image = null;
						}
						else
						{
							ib.Image = new System.Drawing.Bitmap(myImage);
						}
					}
				}
			}
			else if (ex.EvalExpression(0, MyEntry.ImageChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					// The file is reloaded only when the evaluated name differs from the one
					// already shown.
					if (ib.ImageName != Text)
					{
						ib.ImageName = Text;
						if (ib.ImageName != "")
						{
							filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + ib.ImageName);
							if (System.IO.File.Exists(filename))
							{
								ib.Image = new System.Drawing.Bitmap(filename);
							}
							else
							{
								filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + ib.ImageName);
								if (System.IO.File.Exists(filename))
								{
									ib.Image = new System.Drawing.Bitmap(filename);
								}
								else
								{
									filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + ib.ImageName);
									if (System.IO.File.Exists(filename))
									{
										ib.Image = new System.Drawing.Bitmap(filename);
									}
									else
									{
										try
										{
											ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + ib.ImageName));
										}
										catch
										{
											ib.Image = null;
										}
									}
								}
							}
						}
					}
				}
			}
			if (MyEntry.OnRepaintImage.StartsWith("L_IMG"))
			{
				Boolean ok = true;
				int Found = 0, Index = 0;
				Scanner s = new Scanner();
				s.Load(MyEntry.OnRepaintImage);
				s.ScanDelimiter();
				if (!s.ScanToken("L_IMG("))  ok = false;
				if (!s.ScanInteger(ref Found)) ok = false;
				if (!s.ScanToken(";"))  ok = false;
				if (!s.ScanInteger(ref Index)) ok = false;
				if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
				{
					List		myList;
					System.Drawing.Image myImage = null;

					myList = (List)MyGlobal.MyLISTs[Found];
					myList.getImage(Index, ref myImage);
					if (ib.Image != myImage)
					{
						if (myImage == null)
						{
							ib.Image = null;
						}
						else
						{
							ib.Image = new System.Drawing.Bitmap(myImage);
						}
					}
				}
			}
			else if (MyEntry.OnRepaintImage.StartsWith("L_FAVOURITEIMG"))
			{
				Boolean ok = true;
				int Found = 0, Index = 0;
				Scanner s = new Scanner();
				s.Load(MyEntry.OnRepaintImage);
				s.ScanDelimiter();
				if (!s.ScanToken("L_FAVOURITEIMG("))  ok = false;
				if (!s.ScanInteger(ref Found)) ok = false;
				if (!s.ScanToken(";"))  ok = false;
				if (!s.ScanInteger(ref Index)) ok = false;
				if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
				{
					List		myList;
					System.Drawing.Image myImage = null;

					myList = (List)MyGlobal.MyLISTs[Found];
					myList.getFavImage(Index, ref myImage);
					if (ib.Image != myImage)
					{
						if (myImage == null)
						{
							ib.Image = null;
						}
						else
						{
							ib.Image = new System.Drawing.Bitmap(myImage);
						}
					}
				}
			}
			else if (ex.EvalExpression(0, MyEntry.OnRepaintImage, ref Dummy, ref Text) && Text != "<NAT>" && ib.ImageName != Text)
			{
				ib.ImageName = Text;
				if (ib.ImageName != "")
				{
					filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + ib.ImageName);
					if (System.IO.File.Exists(filename))
					{
						try
						{
							ib.Image = new System.Drawing.Bitmap(filename);
						}
						catch
						{
							ib.Image = null;
						}
					}
					else
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + ib.ImageName);
						if (System.IO.File.Exists(filename))
						{
							try
							{
								ib.Image = new System.Drawing.Bitmap(filename);
							}
							catch
							{
								ib.Image = null;
							}
						}
						else
						{
							filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + ib.ImageName);
							if (System.IO.File.Exists(filename))
							{
								try
								{
									ib.Image = new System.Drawing.Bitmap(filename);
								}
								catch
								{
									ib.Image = null;
								}
							}
							else
							{
								try
								{
									ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + ib.ImageName));
								}
								catch
								{
									ib.Image = null;
								}
							}
						}
					}
				}
			}


			// Caption text is evaluated at this point, after all image handling.
			if (MyEntry.OnRepaintCaption != null && MyEntry.OnRepaintCaption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.OnRepaintCaption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.Caption != null && MyEntry.Caption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.BackColorChange != null && MyEntry.BackColorChange != "" && ex.EvalExpression(0, MyEntry.BackColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.BackColor != Color)
					{
						ib.BackColor = Color;
						ib.OnBackColor = Color;
						ib.OffBackColor = Color;
					}
				}
			}

			if (MyEntry.ForeColorChange != null && MyEntry.ForeColorChange != "" && ex.EvalExpression(0, MyEntry.ForeColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.ForeColor != Color)
					{
						ib.ForeColor = Color;
						ib.OnForeColor = Color;
						ib.OffForeColor = Color;
					}
				}
			}
			if (MyEntry.HeaderColorChange != null && MyEntry.HeaderColorChange != "" && ex.EvalExpression(0, MyEntry.HeaderColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.HeaderColor != Color)
					{
						ib.HeaderColor = Color;
					}
				}
			}

			if (ex.EvalExpression(0, MyEntry.SelectedColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.SelectedColor != Color)
					{
						ib.SelectedColor = Color;
					}
				}
			}

			if (MyEntry.Visible != null && MyEntry.Visible != "" && ex.EvalExpression(0, MyEntry.Visible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			if (MyEntry.OnRepaintVisible != null && MyEntry.OnRepaintVisible != "" && ex.EvalExpression(0, MyEntry.OnRepaintVisible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			ib.MouseClick +=new MouseEventHandler(MyForm.btnPushButton_Click);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			if (MyEntry.StaticHeader != null && MyEntry.StaticHeader != "")
			{
				if (ex.EvalExpression(0, MyEntry.StaticHeader, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						ib.Header = Dummy.ToString(MyEntry.DigitFormat);
					}
					else
					{
						ib.Header = Text;
					}
				}
				else
				{
					ib.Header = "";
				}
				if (MyEntry.Header != "")
				{
					if (ex.EvalExpression(0, MyEntry.Header, ref Dummy, ref Text))
					{
						if (Text == "<NAT>")
						{
							ib.Header = Dummy.ToString(MyEntry.DigitFormat);
						}
						else
						{
							ib.Header = Text;
						}
					}
					else
					{
						ib.Header = "";
					}
				}
			}
			ib.Parent = MyForm;
			ib.entry = MyEntry;

			return ib;
		} // GenPushButtonField

		/*!
		 * Funktion GenPushButton1Field
		 *
		 * GenPushButton1Field(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		 * erzeugt einen markierbaren Schalter
		 */
		public ImageButton GenPushButton1Field(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		{
			ImageButton		ib;
			Double			Dummy = 0;
			String			Text = "";
			String			filename;

			ib = new ImageButton(true, false, MyForm, MyGlobal);
			if ((MyEntry.w != 0) && (MyEntry.h != 0) && (MyEntry.rw == 0) && (MyEntry.rh == 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.w, MyEntry.h);
				ib.Location = new System.Drawing.Point(ox + MyEntry.l, oy + MyEntry.t);
			}
			else if ((MyEntry.rw != 0) && (MyEntry.rh != 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.rw, MyEntry.rh);
				ib.Location = new System.Drawing.Point(ox + LastEntry.l + MyEntry.rl, oy + LastEntry.t + MyEntry.rt);
			}
			else
			{
				ib.Size = new System.Drawing.Size(width, height);
				ib.Location = new System.Drawing.Point(left, top);
			}
			if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Text = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Text = Text;
				}
			}
			else
			{
				ib.Text = "";
			}
			ib.SetFont(MyEntry.TextFontName, MyEntry.TextFontSize, MyEntry.TextFontStyle);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			ib.Border = false;
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);
			ib.ImageAlign = MyEntry.Alignment;
			ib.SetColors(MyEntry.TextFontColor, MyEntry.BackColor, MyEntry.TextFontColor, MyEntry.BackColor);
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);
			if (MyEntry.ButtonImage != "")
			{
				string	genImage;
				string bmpfile;
				genImage = "";
				bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.ButtonImage);
				if (System.IO.File.Exists(bmpfile))
				{
					genImage = bmpfile;
				}
				else
				{
					bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.ButtonImage);
					if (System.IO.File.Exists(bmpfile))
					{
						genImage = bmpfile;
					}
				}
				if (genImage != "")
				{
					try
					{
						ib.MyButtonImage = new System.Drawing.Bitmap(genImage);
						ib.Border = false;
					}
					catch
					{
						ib.MyButtonImage = null;
					}
				}
			}
			if (MyEntry.Image != "" && MyEntry.Image != null)
			{
				if (MyEntry.Image.StartsWith("L_IMG"))
				{
					Boolean ok = true;
					int Found = 0, Index = 0;
					Scanner s = new Scanner();
					s.Load(MyEntry.Image);
					s.ScanDelimiter();
					if (!s.ScanToken("L_IMG("))  ok = false;
					if (!s.ScanInteger(ref Found)) ok = false;
					if (!s.ScanToken(";"))  ok = false;
					if (!s.ScanInteger(ref Index)) ok = false;
					if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
					{
						List		myList;
						System.Drawing.Image myImage = null;

						myList = (List)MyGlobal.MyLISTs[Found];
						myList.getImage(Index, ref myImage);
						if (ib.Image != myImage)
						{
							if (myImage == null)
							{
								ib.Image = null;
							}
							else
							{
								ib.Image = new System.Drawing.Bitmap(myImage);
							}
						}
					}
				}
				else if (MyEntry.Image.StartsWith("L_FAVOURITEIMG"))
				{
					Boolean ok = true;
					int Found = 0, Index = 0;
					Scanner s = new Scanner();
					s.Load(MyEntry.Image);
					s.ScanDelimiter();
					if (!s.ScanToken("L_FAVOURITEIMG("))  ok = false;
					if (!s.ScanInteger(ref Found)) ok = false;
					if (!s.ScanToken(";"))  ok = false;
					if (!s.ScanInteger(ref Index)) ok = false;
					if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
					{
						List		myList;
						System.Drawing.Image myImage = null;

						myList = (List)MyGlobal.MyLISTs[Found];
						myList.getFavImage(Index, ref myImage);
						if (ib.Image != myImage)
						{
							if (myImage == null)
							{
								ib.Image = null;
							}
							else
							{
								ib.Image = new System.Drawing.Bitmap(myImage);
							}
						}
					}
				}
				else if (ex.EvalExpression(0, MyEntry.Image, ref Dummy, ref Text) && Text != "<NAT>" && Text != "")
				{
					string	bmpfile;
					bmpfile = "";
					filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + Text);
					if (System.IO.File.Exists(filename))
					{
						bmpfile = filename;
					}
					else
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + Text);
						if (System.IO.File.Exists(filename))
						{
							bmpfile = filename;
						}
						else
						{
							filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + Text);
							if (System.IO.File.Exists(filename))
							{
								bmpfile = filename;
							}
							else
							{
								try
								{
									bmpfile = "";
									ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + Text));
								}
								catch
								{
								}
							}
						}
					}
					if (bmpfile != "")
					{
						try
						{
							ib.Image = new System.Drawing.Bitmap(bmpfile);
						}
						catch
						{
							ib.Image = null;
						}
					}
				}
			}
			if (MyEntry.ImageChange != "" && MyEntry.ImageChange != null)
			{
				if (MyEntry.ImageChange.StartsWith("L_IMG"))
				{
					Boolean ok = true;
					int Found = 0, Index = 0;
					Scanner s = new Scanner();
					s.Load(MyEntry.ImageChange);
					s.ScanDelimiter();
					if (!s.ScanToken("L_IMG("))  ok = false;
					if (!s.ScanInteger(ref Found)) ok = false;
					if (!s.ScanToken(";"))  ok = false;
					if (!s.ScanInteger(ref Index)) ok = false;
					if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
					{
						List		myList;
						System.Drawing.Image myImage = null;

						myList = (List)MyGlobal.MyLISTs[Found];
						myList.getImage(Index, ref myImage);
						if (ib.Image != myImage)
						{
							if (myImage == null)
							{
								ib.Image = null;
							}
							else
							{
								ib.Image = new System.Drawing.Bitmap(myImage);
							}
						}
					}
				}
				else if (MyEntry.ImageChange.StartsWith("L_FAVOURITEIMG"))
				{
					Boolean ok = true;
					int Found = 0, Index = 0;
					Scanner s = new Scanner();
					s.Load(MyEntry.ImageChange);
					s.ScanDelimiter();
					if (!s.ScanToken("L_FAVOURITEIMG("))  ok = false;
					if (!s.ScanInteger(ref Found)) ok = false;
					if (!s.ScanToken(";"))  ok = false;
					if (!s.ScanInteger(ref Index)) ok = false;
					if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
					{
						List		myList;
						System.Drawing.Image myImage = null;

						myList = (List)MyGlobal.MyLISTs[Found];
						myList.getFavImage(Index, ref myImage);
						if (ib.Image != myImage)
						{
							if (myImage == null)
							{
								ib.Image = null;
							}
							else
							{
								ib.Image = new System.Drawing.Bitmap(myImage);
							}
						}
					}
				}
				else if (ex.EvalExpression(0, MyEntry.ImageChange, ref Dummy, ref Text))
				{
					if (Text != "<NAT>")
					{
						if (ib.ImageName != Text)
						{
							ib.ImageName = Text;
							if (ib.ImageName != "")
							{
								filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + ib.ImageName);
								if (System.IO.File.Exists(filename))
								{
									ib.Image = new System.Drawing.Bitmap(filename);
								}
								else
								{
									filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + ib.ImageName);
									if (System.IO.File.Exists(filename))
									{
										ib.Image = new System.Drawing.Bitmap(filename);
									}
									else
									{
										filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + ib.ImageName);
										if (System.IO.File.Exists(filename))
										{
											ib.Image = new System.Drawing.Bitmap(filename);
										}
										else
										{
											try
											{
												ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + ib.ImageName));
											}
											catch
											{
												ib.Image = null;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			if (MyEntry.OnRepaintImage != "" && MyEntry.OnRepaintImage != null)
			{
				if (MyEntry.OnRepaintImage.StartsWith("L_IMG"))
				{
					Boolean ok = true;
					int Found = 0, Index = 0;
					Scanner s = new Scanner();
					s.Load(MyEntry.OnRepaintImage);
					s.ScanDelimiter();
					if (!s.ScanToken("L_IMG("))  ok = false;
					if (!s.ScanInteger(ref Found)) ok = false;
					if (!s.ScanToken(";"))  ok = false;
					if (!s.ScanInteger(ref Index)) ok = false;
					if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
					{
						List		myList;
						System.Drawing.Image myImage = null;

						myList = (List)MyGlobal.MyLISTs[Found];
						myList.getImage(Index, ref myImage);
						if (ib.Image != myImage)
						{
							if (myImage == null)
							{
								ib.Image = null;
							}
							else
							{
								ib.Image = new System.Drawing.Bitmap(myImage);
							}
						}
					}
				}
				else if (MyEntry.OnRepaintImage.StartsWith("L_FAVOURITEIMG"))
				{
					Boolean ok = true;
					int Found = 0, Index = 0;
					Scanner s = new Scanner();
					s.Load(MyEntry.OnRepaintImage);
					s.ScanDelimiter();
					if (!s.ScanToken("L_FAVOURITEIMG("))  ok = false;
					if (!s.ScanInteger(ref Found)) ok = false;
					if (!s.ScanToken(";"))  ok = false;
					if (!s.ScanInteger(ref Index)) ok = false;
					if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
					{
						List		myList;
						System.Drawing.Image myImage = null;

						myList = (List)MyGlobal.MyLISTs[Found];
						myList.getFavImage(Index, ref myImage);
						if (ib.Image != myImage)
						{
							if (myImage == null)
							{
								ib.Image = null;
							}
							else
							{
								ib.Image = new System.Drawing.Bitmap(myImage);
							}
						}
					}
				}
				else if (ex.EvalExpression(0, MyEntry.OnRepaintImage, ref Dummy, ref Text) && Text != "<NAT>" && ib.ImageName != Text)
				{
					ib.ImageName = Text;
					if (ib.ImageName != "")
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + ib.ImageName);
						if (System.IO.File.Exists(filename))
						{
							try
							{
								ib.Image = new System.Drawing.Bitmap(filename);
							}
							catch
							{
								ib.Image = null;
							}
						}
						else
						{
							filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + ib.ImageName);
							if (System.IO.File.Exists(filename))
							{
								try
								{
									ib.Image = new System.Drawing.Bitmap(filename);
								}
								catch
								{
									ib.Image = null;
								}
							}
							else
							{
								filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + ib.ImageName);
								if (System.IO.File.Exists(filename))
								{
									try
									{
										ib.Image = new System.Drawing.Bitmap(filename);
									}
									catch
									{
										ib.Image = null;
									}
								}
								else
								{
									try
									{
										ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + ib.ImageName));
									}
									catch
									{
										ib.Image = null;
									}
								}
							}
						}
					}
				}
			}
			if (MyEntry.OnRepaintCaption != null && MyEntry.OnRepaintCaption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.OnRepaintCaption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.Caption != null && MyEntry.Caption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.BackColorChange != null && MyEntry.BackColorChange != "" && ex.EvalExpression(0, MyEntry.BackColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.BackColor != Color)
					{
						ib.BackColor = Color;
						ib.OnBackColor = Color;
						ib.OffBackColor = Color;
					}
				}
			}

			if (MyEntry.ForeColorChange != null && MyEntry.ForeColorChange != "" && ex.EvalExpression(0, MyEntry.ForeColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.ForeColor != Color)
					{
						ib.ForeColor = Color;
						ib.OnForeColor = Color;
						ib.OffForeColor = Color;
					}
				}
			}

			if (MyEntry.HeaderColorChange != null && MyEntry.HeaderColorChange != "" && ex.EvalExpression(0, MyEntry.HeaderColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.HeaderColor != Color)
					{
						ib.HeaderColor = Color;
					}
				}
			}

			if (ex.EvalExpression(0, MyEntry.SelectedColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.SelectedColor != Color)
					{
						ib.SelectedColor = Color;
					}
				}
			}

			if (MyEntry.Visible != null && MyEntry.Visible != "" && ex.EvalExpression(0, MyEntry.Visible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			if (MyEntry.OnRepaintVisible != null && MyEntry.OnRepaintVisible != "" && ex.EvalExpression(0, MyEntry.OnRepaintVisible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			ib.MouseClick +=new MouseEventHandler(MyForm.btnPushButton_Click);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			// Here the static header is evaluated without a check for empty. A failed evaluation
			// clears the header.
			if (ex.EvalExpression(0, MyEntry.StaticHeader, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Header = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Header = Text;
				}
			}
			else
			{
				ib.Header = "";
			}
			if (MyEntry.Header != "")
			{
				if (ex.EvalExpression(0, MyEntry.Header, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						ib.Header = Dummy.ToString(MyEntry.DigitFormat);
					}
					else
					{
						ib.Header = Text;
					}
				}
				else
				{
					ib.Header = "";
				}
			}
			// The caption and colour rules run a second time after the header, with the same order
			// and the same precedence.
			if (MyEntry.OnRepaintCaption != null && MyEntry.OnRepaintCaption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.OnRepaintCaption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.Caption != null && MyEntry.Caption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.BackColorChange != null && MyEntry.BackColorChange != "" && ex.EvalExpression(0, MyEntry.BackColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.BackColor != Color)
					{
						ib.BackColor = Color;
						ib.OnBackColor = Color;
						ib.OffBackColor = Color;
					}
				}
			}

			if (MyEntry.ForeColorChange != null && MyEntry.ForeColorChange != "" && ex.EvalExpression(0, MyEntry.ForeColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.ForeColor != Color)
					{
						ib.ForeColor = Color;
						ib.OnForeColor = Color;
						ib.OffForeColor = Color;
					}
				}
			}
			if (MyEntry.HeaderColorChange != null && MyEntry.HeaderColorChange != "" && ex.EvalExpression(0, MyEntry.HeaderColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.HeaderColor != Color)
					{
						ib.HeaderColor = Color;
					}
				}
			}

			if (ex.EvalExpression(0, MyEntry.SelectedColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.SelectedColor != Color)
					{
						ib.SelectedColor = Color;
					}
				}
			}

			if (MyEntry.Visible != null && MyEntry.Visible != "" && ex.EvalExpression(0, MyEntry.Visible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			if (MyEntry.OnRepaintVisible != null && MyEntry.OnRepaintVisible != "" && ex.EvalExpression(0, MyEntry.OnRepaintVisible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			ib.Parent = MyForm;
			ib.entry = MyEntry;

			return ib;
		} // GenPushButton1Field

		/*!
		 * Funktion GenRadioButtonField
		 * 
		 * GenRadioButtonField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		 * erzeugt einen nicht markierbaren Schalter mit Verriegelung
		 */
		public ImageButton GenRadioButtonField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		{
			ImageButton ib;
			Double Dummy = 0;
			String Text = "";

			ib = new ImageButton(true, true, MyForm, MyGlobal);
			if ((MyEntry.w != 0) && (MyEntry.h != 0) && (MyEntry.rw == 0) && (MyEntry.rh == 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.w, MyEntry.h);
				ib.Location = new System.Drawing.Point(ox + MyEntry.l, oy + MyEntry.t);
			}
			else if ((MyEntry.rw != 0) && (MyEntry.rh != 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.rw, MyEntry.rh);
				ib.Location = new System.Drawing.Point(ox + LastEntry.l + MyEntry.rl, oy + LastEntry.t + MyEntry.rt);
			}
			else
			{
				ib.Size = new System.Drawing.Size(width, height);
				ib.Location = new System.Drawing.Point(left, top);
			}
			if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Text = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Text = Text;
				}
			}
			else
			{
				ib.Text = "";
			}

			ib.SetFont(MyEntry.TextFontName, MyEntry.TextFontSize, MyEntry.TextFontStyle);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			ib.Border = true;
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);
			ib.ImageAlign = "RADIOBUTTON";
			ib.SetColors(MyEntry.TextFontColor, MyEntry.BackColor, MyEntry.TextFontColor, MyEntry.BackColor);
			ib.MyTimer.Tick +=new System.EventHandler(MyForm.btnRadioButton_Timer);
			ib.Parent = MyForm;
			ib.entry = MyEntry;

			if (MyEntry.ButtonImage != "")
			{
				string	genImage;
				genImage = "";
				string bmpfile;
				bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.ButtonImage);
				if (System.IO.File.Exists(bmpfile))
				{
					genImage = bmpfile;
				}
				else
				{
					bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.ButtonImage);
					if (System.IO.File.Exists(bmpfile))
					{
						genImage = bmpfile;
					}
				}
				if (genImage != "")
				{
					try
					{
						ib.MyButtonImage = new System.Drawing.Bitmap(genImage);
						ib.Border = false;
					}
					catch
					{
						ib.MyButtonImage = null;
					}
				}
			}

			return ib;
		} // GenRadioButtonField

		/*!
		 * Funktion GenSliderButtonField
		 *
		 * GenSliderButtonField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		 * Erzeugt einen Button, der zum Hoch- bzw. Runterschieben von Werten benutzt wird
		 */
		public ImageButton GenSliderButtonField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		{
			ImageButton ib;
			Double Dummy = 0;
			String Text = "";

			ib = new ImageButton(true, true, MyForm, MyGlobal);
			if ((MyEntry.w != 0) && (MyEntry.h != 0) && (MyEntry.rw == 0) && (MyEntry.rh == 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.w, MyEntry.h);
				ib.Location = new System.Drawing.Point(ox + MyEntry.l, oy + MyEntry.t);
			}
			else if ((MyEntry.rw != 0) && (MyEntry.rh != 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.rw, MyEntry.rh);
				ib.Location = new System.Drawing.Point(ox + LastEntry.l + MyEntry.rl, oy + LastEntry.t + MyEntry.rt);
			}
			else
			{
				ib.Size = new System.Drawing.Size(width, height);
				ib.Location = new System.Drawing.Point(left, top);
			}
			if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Text = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Text = Text;
				}
			}
			else
			{
				ib.Text = "";
			}
			
			ib.SetFont(MyEntry.TextFontName, MyEntry.TextFontSize, MyEntry.TextFontStyle);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			ib.Border = true;
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);
			ib.ImageAlign = "SLIDERBUTTON";
			ib.SetColors(MyEntry.TextFontColor, MyEntry.BackColor, MyEntry.BackColor, MyEntry.TextFontColor);
			ib.BackColor = MyEntry.BackColor;
			ib.ForeColor = MyEntry.ForeColor;
			ib.MyTimer.Tick +=new System.EventHandler(MyForm.btnSliderButton_Timer);
			ib.Parent = MyForm;
			ib.entry = MyEntry;

			if (MyEntry.ButtonImage != "")
			{
				string	genImage;
				genImage = "";
				string bmpfile;
				bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.ButtonImage);
				if (System.IO.File.Exists(bmpfile))
				{
					genImage = bmpfile;
				}
				else
				{
					bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.ButtonImage);
					if (System.IO.File.Exists(bmpfile))
					{
						genImage = bmpfile;
					}
				}
				if (genImage != "")
				{
					try
					{
						ib.MyButtonImage = new System.Drawing.Bitmap(genImage);
						ib.Border = false;
					}
					catch
					{
						ib.MyButtonImage = null;
					}
				}
			}

			return ib;
		} // GenSliderButtonField

		/*!
		 * Funktion GenSlider1ButtonField
		 *
		 * GenSlider1ButtonField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		 * 
		 */
		public ImageButton GenSlider1ButtonField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		{
			ImageButton ib;
			Double Dummy = 0;
			String Text = "";

			ib = new ImageButton(true, true, MyForm, MyGlobal);
			if ((MyEntry.w != 0) && (MyEntry.h != 0) && (MyEntry.rw == 0) && (MyEntry.rh == 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.w, MyEntry.h);
				ib.Location = new System.Drawing.Point(ox + MyEntry.l, oy + MyEntry.t);
			}
			else if ((MyEntry.rw != 0) && (MyEntry.rh != 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.rw, MyEntry.rh);
				ib.Location = new System.Drawing.Point(ox + LastEntry.l + MyEntry.rl, oy + LastEntry.t + MyEntry.rt);
			}
			else
			{
				ib.Size = new System.Drawing.Size(width, height);
				ib.Location = new System.Drawing.Point(left, top);
			}
			if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Text = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Text = Text;
				}
			}
			else
			{
				ib.Text = "";
			}
			// CaptionTop goes through the same "<NAT>" handling as the caption.
			if (ex.EvalExpression(0, MyEntry.CaptionTop, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.TextTop = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.TextTop = Text;
				}
			}
			else
			{
				ib.TextTop = "";
			}
			ib.SetFont(MyEntry.TextFontName, MyEntry.TextFontSize, MyEntry.TextFontStyle);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			ib.Border = true;
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);
			ib.ImageAlign = "SLIDER1BUTTON";
			ib.SetColors(MyEntry.TextFontColor, MyEntry.BackColor, MyEntry.BackColor, MyEntry.TextFontColor);
			ib.BackColor = MyEntry.BackColor;
			ib.ForeColor = MyEntry.ForeColor;
			ib.MyTimer.Tick +=new System.EventHandler(MyForm.btnSlider1Button_Timer);
			ib.Parent = MyForm;
			ib.entry = MyEntry;

			if (MyEntry.ButtonImage != "")
			{
				string	genImage;
				genImage = "";
				string bmpfile;
				bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.ButtonImage);
				if (System.IO.File.Exists(bmpfile))
				{
					genImage = bmpfile;
				}
				else
				{
					bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.ButtonImage);
					if (System.IO.File.Exists(bmpfile))
					{
						genImage = bmpfile;
					}
				}
				if (genImage != "")
				{
					try
					{
						ib.MyButtonImage = new System.Drawing.Bitmap(genImage);
						ib.Border = false;
					}
					catch
					{
						ib.MyButtonImage = null;
					}
				}
			}

			return ib;
		} // GenSlider1ButtonField

		/*!
		 * Function GenUpDownButtonField
		 *
		 * GenUpDownButtonField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		 * erzeugt einen markierbaren Auf-/Ab-Schalter mit je einem Bild für beide Zustände
		 */
		public ImageButton GenUpDownButtonField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		{
			ImageButton ib;
			Double Dummy = 0;
			String Text = "";
			String filename;

			ib = new ImageButton(true, true, MyForm, MyGlobal);
			if ((MyEntry.w != 0) && (MyEntry.h != 0) && (MyEntry.rw == 0) && (MyEntry.rh == 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.w, MyEntry.h);
				ib.Location = new System.Drawing.Point(ox + MyEntry.l, oy + MyEntry.t);
			}
			else if ((MyEntry.rw != 0) && (MyEntry.rh != 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.rw, MyEntry.rh);
				ib.Location = new System.Drawing.Point(ox + LastEntry.l + MyEntry.rl, oy + LastEntry.t + MyEntry.rt);
			}
			else
			{
				ib.Size = new System.Drawing.Size(width, height);
				ib.Location = new System.Drawing.Point(left, top);
			}
			if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Text = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Text = Text;
				}
			}
			else
			{
				ib.Text = "";
			}

			// Same four-step search as for other images. A name that is not found leaves that
			// state without an image.
			if (MyEntry.ImageUp != "")
			{
				filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + MyEntry.ImageUp);
				if (System.IO.File.Exists(filename))
				{
					ib.State0Image = new System.Drawing.Bitmap(filename);
				}
				else
				{
					filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.ImageUp);
					if (System.IO.File.Exists(filename))
					{
						ib.State0Image = new System.Drawing.Bitmap(filename);
					}
					else
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.ImageUp);
						if (System.IO.File.Exists(filename))
						{
							ib.State0Image = new System.Drawing.Bitmap(filename);
						}
						else
						{
							try
							{
								ib.State0Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + MyEntry.ImageUp));
							}
							catch
							{
							}
						}
					}
				}
			}
			if (MyEntry.ImageDown != "")
			{
				filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + MyEntry.ImageDown);
				if (System.IO.File.Exists(filename))
				{
					ib.State1Image = new System.Drawing.Bitmap(filename);
				}
				else
				{
					filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.ImageDown);
					if (System.IO.File.Exists(filename))
					{
						ib.State1Image = new System.Drawing.Bitmap(filename);
					}
					else
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.ImageDown);
						if (System.IO.File.Exists(filename))
						{
							ib.State1Image = new System.Drawing.Bitmap(filename);
						}
						else
						{
							try
							{
								ib.State1Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + MyEntry.ImageDown));
							}
							catch
							{
							}
						}
					}
				}
			}
			ib.SetFont(MyEntry.TextFontName, MyEntry.TextFontSize, MyEntry.TextFontStyle);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			ib.Border = true;
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);
			ib.ImageAlign = "UPDOWNBUTTON";
			ib.SetColors(MyEntry.TextFontColor, MyEntry.BackColor, MyEntry.TextFontColor, MyEntry.BackColor);
			ib.BackColor = MyEntry.BackColor;
			ib.ForeColor = MyEntry.ForeColor;
			ib.MyTimer.Tick +=new System.EventHandler(MyForm.btnUpDownButton_Timer);
			ib.MouseUp +=new MouseEventHandler(MyForm.btnUpDownButton_End);
			ib.Parent = MyForm;
			ib.entry = MyEntry;

			if (MyEntry.ButtonImage != "")
			{
				string	genImage;
				genImage = "";
				string bmpfile;
				bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.ButtonImage);
				if (System.IO.File.Exists(bmpfile))
				{
					genImage = bmpfile;
				}
				else
				{
					bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.ButtonImage);
					if (System.IO.File.Exists(bmpfile))
					{
						genImage = bmpfile;
					}
				}
				if (genImage != "")
				{
					try
					{
						ib.MyButtonImage = new System.Drawing.Bitmap(genImage);
						ib.Border = false;
					}
					catch
					{
						ib.MyButtonImage = null;
					}
				}
			}

			return ib;
		} // GenUpDownButtonField

		/*!
		 * Funktion GenNoteField
		 * 
		 * GenNoteField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		 * erzeugt einen markierbaren Schalter
		 */
		public ImageButton GenNoteField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		{
			ImageButton ib;
			Double Dummy = 0;
			String Text = "";
			String filename;

			ib = new ImageButton(false, false, MyForm, MyGlobal);
			if ((MyEntry.w != 0) && (MyEntry.h != 0) && (MyEntry.rw == 0) && (MyEntry.rh == 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.w, MyEntry.h);
				ib.Location = new System.Drawing.Point(ox + MyEntry.l, oy + MyEntry.t);
			}
			else if ((MyEntry.rw != 0) && (MyEntry.rh != 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.rw, MyEntry.rh);
				ib.Location = new System.Drawing.Point(ox + LastEntry.l + MyEntry.rl, oy + LastEntry.t + MyEntry.rt);
			}
			else
			{
				ib.Size = new System.Drawing.Size(width, height);
				ib.Location = new System.Drawing.Point(left, top);
			}
			if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Text = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Text = Text;
				}
			}
			else
			{
				ib.Text = "";
			}
			ib.SetFont(MyEntry.TextFontName, MyEntry.TextFontSize, MyEntry.TextFontStyle);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			ib.Border = false;
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);
			ib.ImageAlign = MyEntry.Alignment;
			ib.SetColors(MyEntry.TextFontColor, MyEntry.BackColor, MyEntry.TextFontColor, MyEntry.BackColor);

			if (MyEntry.Image != "")
			{
				filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + MyEntry.Image);
				if (System.IO.File.Exists(filename))
				{
					ib.Image = new System.Drawing.Bitmap(filename);
				}
				else
				{
					filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.Image);
					if (System.IO.File.Exists(filename))
					{
						ib.Image = new System.Drawing.Bitmap(filename);
					}
					else
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.Image);
						if (System.IO.File.Exists(filename))
						{
							ib.Image = new System.Drawing.Bitmap(filename);
						}
						else
						{
							try
							{
								ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + MyEntry.Image));
							}
							catch
							{
							}
						}
					}
				}
			}

			if (MyEntry.OnRepaintCaption != null && MyEntry.OnRepaintCaption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.OnRepaintCaption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.Caption != null && MyEntry.Caption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.BackColorChange != null && MyEntry.BackColorChange != "" && ex.EvalExpression(0, MyEntry.BackColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.BackColor != Color)
					{
						ib.BackColor = Color;
						ib.OnBackColor = Color;
						ib.OffBackColor = Color;
					}
				}
			}

			if (MyEntry.ForeColorChange != null && MyEntry.ForeColorChange != "" && ex.EvalExpression(0, MyEntry.ForeColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.ForeColor != Color)
					{
						ib.ForeColor = Color;
						ib.OnForeColor = Color;
						ib.OffForeColor = Color;
					}
				}
			}

			if (MyEntry.HeaderColorChange != null && MyEntry.HeaderColorChange != "" && ex.EvalExpression(0, MyEntry.HeaderColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.HeaderColor != Color)
					{
						ib.HeaderColor = Color;
					}
				}
			}

			if (ex.EvalExpression(0, MyEntry.SelectedColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.SelectedColor != Color)
					{
						ib.SelectedColor = Color;
					}
				}
			}

			if (MyEntry.Visible != null && MyEntry.Visible != "" && ex.EvalExpression(0, MyEntry.Visible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			if (MyEntry.OnRepaintVisible != null && MyEntry.OnRepaintVisible != "" && ex.EvalExpression(0, MyEntry.OnRepaintVisible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			ib.MouseClick +=new MouseEventHandler(MyForm.btnPushButton_Click);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			if (MyEntry.StaticHeader != null && MyEntry.StaticHeader != "")
			{
				if (ex.EvalExpression(0, MyEntry.StaticHeader, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						ib.Header = Dummy.ToString(MyEntry.DigitFormat);
					}
					else
					{
						ib.Header = Text;
					}
				}
				else
				{
					ib.Header = "";
				}
				if (MyEntry.Header != "")
				{
					if (ex.EvalExpression(0, MyEntry.Header, ref Dummy, ref Text))
					{
						if (Text == "<NAT>")
						{
							ib.Header = Dummy.ToString(MyEntry.DigitFormat);
						}
						else
						{
							ib.Header = Text;
						}
					}
					else
					{
						ib.Header = "";
					}
				}
			}

			ib.Parent = MyForm;
			ib.entry = MyEntry;

			if (MyEntry.ButtonImage != "")
			{
				string	genImage;
				genImage = "";
				string bmpfile;
				bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.ButtonImage);
				if (System.IO.File.Exists(bmpfile))
				{
					genImage = bmpfile;
				}
				else
				{
					bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.ButtonImage);
					if (System.IO.File.Exists(bmpfile))
					{
						genImage = bmpfile;
					}
				}
				if (genImage != "")
				{
					try
					{
						ib.MyButtonImage = new System.Drawing.Bitmap(genImage);
						ib.Border = false;
					}
					catch
					{
						ib.MyButtonImage = null;
					}
				}
			}

			return ib;
		} // GenNoteField

		/*!
		 * Funktion GenGraphField
		 * 
		 * GenGraphField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		 * erzeugt einen nicht markierbaren Schalter
		 */
		public ImageButton GenGraphField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		{
			ImageButton ib;
			Double Dummy = 0;
			String Text = "";
			String filename;

			ib = new ImageButton(false, false, MyForm, MyGlobal);
			if ((MyEntry.w != 0) && (MyEntry.h != 0) && (MyEntry.rw == 0) && (MyEntry.rh == 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.w, MyEntry.h);
				ib.Location = new System.Drawing.Point(ox + MyEntry.l, oy + MyEntry.t);
			}
			else if ((MyEntry.rw != 0) && (MyEntry.rh != 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.rw, MyEntry.rh);
				ib.Location = new System.Drawing.Point(ox + LastEntry.l + MyEntry.rl, oy + LastEntry.t + MyEntry.rt);
			}
			else
			{
				ib.Size = new System.Drawing.Size(width, height);
				ib.Location = new System.Drawing.Point(left, top);
			}
			if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Text = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Text = Text;
				}
			}
			else
			{
				ib.Text = "";
			}
			ib.SetFont(MyEntry.TextFontName, MyEntry.TextFontSize, MyEntry.TextFontStyle);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			ib.Border = false;
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);
			ib.ImageAlign = MyEntry.Alignment;
			ib.SetColors(MyEntry.TextFontColor, MyEntry.BackColor, MyEntry.TextFontColor, MyEntry.BackColor);

			if (MyEntry.Image != "")
			{
				filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + MyEntry.Image);
				if (System.IO.File.Exists(filename))
				{
					ib.Image = new System.Drawing.Bitmap(filename);
				}
				else
				{
					filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.Image);
					if (System.IO.File.Exists(filename))
					{
						ib.Image = new System.Drawing.Bitmap(filename);
					}
					else
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.Image);
						if (System.IO.File.Exists(filename))
						{
							ib.Image = new System.Drawing.Bitmap(filename);
						}
						else
						{
							try
							{
								ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + MyEntry.Image));
							}
							catch
							{
							}
						}
					}
				}
			}

			if (MyEntry.OnRepaintCaption != null && MyEntry.OnRepaintCaption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.OnRepaintCaption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.Caption != null && MyEntry.Caption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.BackColorChange != null && MyEntry.BackColorChange != "" && ex.EvalExpression(0, MyEntry.BackColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.BackColor != Color)
					{
						ib.BackColor = Color;
						ib.OnBackColor = Color;
						ib.OffBackColor = Color;
					}
				}
			}

			if (MyEntry.ForeColorChange != null && MyEntry.ForeColorChange != "" && ex.EvalExpression(0, MyEntry.ForeColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.ForeColor != Color)
					{
						ib.ForeColor = Color;
						ib.OnForeColor = Color;
						ib.OffForeColor = Color;
					}
				}
			}

			if (MyEntry.HeaderColorChange != null && MyEntry.HeaderColorChange != "" && ex.EvalExpression(0, MyEntry.HeaderColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.HeaderColor != Color)
					{
						ib.HeaderColor = Color;
					}
				}
			}

			if (ex.EvalExpression(0, MyEntry.SelectedColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.SelectedColor != Color)
					{
						ib.SelectedColor = Color;
					}
				}
			}

			if (MyEntry.Visible != null && MyEntry.Visible != "" && ex.EvalExpression(0, MyEntry.Visible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			if (MyEntry.OnRepaintVisible != null && MyEntry.OnRepaintVisible != "" && ex.EvalExpression(0, MyEntry.OnRepaintVisible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			ib.MouseClick +=new MouseEventHandler(MyForm.btnPushButton_Click);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			if (MyEntry.StaticHeader != null && MyEntry.StaticHeader != "")
			{
				if (ex.EvalExpression(0, MyEntry.StaticHeader, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						ib.Header = Dummy.ToString(MyEntry.DigitFormat);
					}
					else
					{
						ib.Header = Text;
					}
				}
				else
				{
					ib.Header = "";
				}
				if (MyEntry.Header != "")
				{
					if (ex.EvalExpression(0, MyEntry.Header, ref Dummy, ref Text))
					{
						if (Text == "<NAT>")
						{
							ib.Header = Dummy.ToString(MyEntry.DigitFormat);
						}
						else
						{
							ib.Header = Text;
						}
					}
					else
					{
						ib.Header = "";
					}
				}
			}

			ib.Parent = MyForm;
			ib.entry = MyEntry;

			if (MyEntry.ButtonImage != "")
			{
				string	genImage;
				genImage = "";
				string bmpfile;
				bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.ButtonImage);
				if (System.IO.File.Exists(bmpfile))
				{
					genImage = bmpfile;
				}
				else
				{
					bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.ButtonImage);
					if (System.IO.File.Exists(bmpfile))
					{
						genImage = bmpfile;
					}
				}
				if (genImage != "")
				{
					try
					{
						ib.MyButtonImage = new System.Drawing.Bitmap(genImage);
						ib.Border = false;
					}
					catch
					{
						ib.MyButtonImage = null;
					}
				}
			}
			return ib;
		} // GenGraphField

		/*!
		 * Funktion GenListField
		 *
		 * GenListField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		 * erzeugt eine Liste zum scrollen
		 */
		public ImageButton GenListField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		{
			ImageButton ib;
			Double Dummy = 0;
			String Text = "";
			String filename;

			ib = new ImageButton(true, false, MyForm, MyGlobal);
			if ((MyEntry.w != 0) && (MyEntry.h != 0) && (MyEntry.rw == 0) && (MyEntry.rh == 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.w, MyEntry.h);
				ib.Location = new System.Drawing.Point(ox + MyEntry.l, oy + MyEntry.t);
			}
			else if ((MyEntry.rw != 0) && (MyEntry.rh != 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.rw, MyEntry.rh);
				ib.Location = new System.Drawing.Point(ox + LastEntry.l + MyEntry.rl, oy + LastEntry.t + MyEntry.rt);
			}
			else
			{
				ib.Size = new System.Drawing.Size(width, height);
				ib.Location = new System.Drawing.Point(left, top);
			}
			if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Text = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Text = Text;
				}
			}
			else
			{
				ib.Text = "";
			}
			ib.SetFont(MyEntry.TextFontName, MyEntry.TextFontSize, MyEntry.TextFontStyle);
			ib.Border = false;
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);
			ib.ImageAlign = "LIST";
			ib.SetColors(MyEntry.TextFontColor, MyEntry.BackColor, MyEntry.TextFontColor, MyEntry.BackColor);

			if (MyEntry.Image != "")
			{
				filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + MyEntry.Image);
				if (System.IO.File.Exists(filename))
				{
					ib.Image = new System.Drawing.Bitmap(filename);
				}
				else
				{
					filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.Image);
					if (System.IO.File.Exists(filename))
					{
						ib.Image = new System.Drawing.Bitmap(filename);
					}
					else
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.Image);
						if (System.IO.File.Exists(filename))
						{
							ib.Image = new System.Drawing.Bitmap(filename);
						}
						else
						{
							try
							{
								ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + MyEntry.Image));
							}
							catch
							{
							}
						}
					}
				}
			}

			if (MyEntry.OnRepaintCaption != null && MyEntry.OnRepaintCaption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.OnRepaintCaption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.Caption != null && MyEntry.Caption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.BackColorChange != null && MyEntry.BackColorChange != "" && ex.EvalExpression(0, MyEntry.BackColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.BackColor != Color)
					{
						ib.BackColor = Color;
						ib.OnBackColor = Color;
						ib.OffBackColor = Color;
					}
				}
			}

			if (MyEntry.ForeColorChange != null && MyEntry.ForeColorChange != "" && ex.EvalExpression(0, MyEntry.ForeColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.ForeColor != Color)
					{
						ib.ForeColor = Color;
						ib.OnForeColor = Color;
						ib.OffForeColor = Color;
					}
				}
			}

			if (MyEntry.HeaderColorChange != null && MyEntry.HeaderColorChange != "" && ex.EvalExpression(0, MyEntry.HeaderColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.HeaderColor != Color)
					{
						ib.HeaderColor = Color;
					}
				}
			}

			if (ex.EvalExpression(0, MyEntry.SelectedColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.SelectedColor != Color)
					{
						ib.SelectedColor = Color;
					}
				}
			}

			if (MyEntry.Visible != null && MyEntry.Visible != "" && ex.EvalExpression(0, MyEntry.Visible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			if (MyEntry.OnRepaintVisible != null && MyEntry.OnRepaintVisible != "" && ex.EvalExpression(0, MyEntry.OnRepaintVisible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			ib.MouseClick +=new MouseEventHandler(MyForm.btnPushButton_Click);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			if (MyEntry.StaticHeader != null && MyEntry.StaticHeader != "")
			{
				if (ex.EvalExpression(0, MyEntry.StaticHeader, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						ib.Header = Dummy.ToString(MyEntry.DigitFormat);
					}
					else
					{
						ib.Header = Text;
					}
				}
				else
				{
					ib.Header = "";
				}
				if (MyEntry.Header != "")
				{
					if (ex.EvalExpression(0, MyEntry.Header, ref Dummy, ref Text))
					{
						if (Text == "<NAT>")
						{
							ib.Header = Dummy.ToString(MyEntry.DigitFormat);
						}
						else
						{
							ib.Header = Text;
						}
					}
					else
					{
						ib.Header = "";
					}
				}
			}

			ib.Parent = MyForm;
			ib.entry = MyEntry;

			if (MyEntry.ButtonImage != "")
			{
				string	genImage;
				genImage = "";
				string bmpfile;
				bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.ButtonImage);
				if (System.IO.File.Exists(bmpfile))
				{
					genImage = bmpfile;
				}
				else
				{
					bmpfile = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.ButtonImage);
					if (System.IO.File.Exists(bmpfile))
					{
						genImage = bmpfile;
					}
				}
				if (genImage != "")
				{
					try
					{
						ib.MyButtonImage = new System.Drawing.Bitmap(genImage);
						ib.Border = false;
					}
					catch
					{
						ib.MyButtonImage = null;
					}
				}
			}

			return ib;
		} // GenListField

		/*!
		 * Funktion GenInvisibleField
		 *
		 * GenInvisibleField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		 * erzeugt eine nicht sichtbare Liste
		 */
		public ImageButton GenInvisibleField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		{
			ImageButton ib;
			Double Dummy = 0;
			String Text = "";
			String filename;

			ib = new ImageButton(true, false, MyForm, MyGlobal);
			if ((MyEntry.w != 0) && (MyEntry.h != 0) && (MyEntry.rw == 0) && (MyEntry.rh == 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.w, MyEntry.h);
				ib.Location = new System.Drawing.Point(ox + MyEntry.l, oy + MyEntry.t);
			}
			else if ((MyEntry.rw != 0) && (MyEntry.rh != 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.rw, MyEntry.rh);
				ib.Location = new System.Drawing.Point(ox + LastEntry.l + MyEntry.rl, oy + LastEntry.t + MyEntry.rt);
			}
			else
			{
				ib.Size = new System.Drawing.Size(width, height);
				ib.Location = new System.Drawing.Point(left, top);
			}
			if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Text = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Text = Text;
				}
			}
			else
			{
				ib.Text = "";
			}
			ib.Border = false;
			ib.ImageAlign = MyEntry.Alignment;
			ib.SetColors(MyEntry.ForeColor, MyEntry.BackColor, MyEntry.ForeColor, MyEntry.BackColor);

			if (MyEntry.Image != "")
			{
				if (MyEntry.Image.StartsWith("L_IMG"))
				{
					Boolean ok = true;
					int Found = 0, Index = 0;
					Scanner s = new Scanner();
					s.Load(MyEntry.Image);
					s.ScanDelimiter();
					if (!s.ScanToken("L_IMG("))  ok = false;
					if (!s.ScanInteger(ref Found)) ok = false;
					if (!s.ScanToken(";"))  ok = false;
					if (!s.ScanInteger(ref Index)) ok = false;
					if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
					{
						List		myList;
						System.Drawing.Image myImage = null;

						myList = (List)MyGlobal.MyLISTs[Found];
						myList.getImage(Index, ref myImage);
						if (ib.Image != myImage)
						{
							if (myImage == null)
							{
								ib.Image = null;
							}
							else
							{
								ib.Image = new System.Drawing.Bitmap(myImage);
							}
						}
					}
				}
				else if (MyEntry.Image.StartsWith("L_FAVOURITEIMG"))
				{
					Boolean ok = true;
					int Found = 0, Index = 0;
					Scanner s = new Scanner();
					s.Load(MyEntry.Image);
					s.ScanDelimiter();
					if (!s.ScanToken("L_FAVOURITEIMG("))  ok = false;
					if (!s.ScanInteger(ref Found)) ok = false;
					if (!s.ScanToken(";"))  ok = false;
					if (!s.ScanInteger(ref Index)) ok = false;
					if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
					{
						List		myList;
						System.Drawing.Image myImage = null;

						myList = (List)MyGlobal.MyLISTs[Found];
						myList.getFavImage(Index, ref myImage);
						if (ib.Image != myImage)
						{
							if (myImage == null)
							{
								ib.Image = null;
							}
							else
							{
								ib.Image = new System.Drawing.Bitmap(myImage);
							}
						}
					}
				}
				else if (ex.EvalExpression(0, MyEntry.Image, ref Dummy, ref Text) && Text != "<NAT>" && Text != "")
				{
					string	bmpfile;
					bmpfile = "";
					filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + Text);
					if (System.IO.File.Exists(filename))
					{
						bmpfile = filename;
					}
					else
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + Text);
						if (System.IO.File.Exists(filename))
						{
							bmpfile = filename;
						}
						else
						{
							filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + Text);
							if (System.IO.File.Exists(filename))
							{
								bmpfile = filename;
							}
							else
							{
								try
								{
									bmpfile = "";
									ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + Text));
								}
								catch
								{
								}
							}
						}
					}
					if (bmpfile != "")
					{
						try
						{
							ib.Image = new System.Drawing.Bitmap(bmpfile);
						}
						catch
						{
							ib.Image = null;
						}
					}
				}
			}
			if (MyEntry.ImageChange.StartsWith("L_IMG"))
			{
				Boolean ok = true;
				int Found = 0, Index = 0;
				Scanner s = new Scanner();
				s.Load(MyEntry.ImageChange);
				s.ScanDelimiter();
				if (!s.ScanToken("L_IMG("))  ok = false;
				if (!s.ScanInteger(ref Found)) ok = false;
				if (!s.ScanToken(";"))  ok = false;
				if (!s.ScanInteger(ref Index)) ok = false;
				if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
				{
					List		myList;
					System.Drawing.Image myImage = null;

					myList = (List)MyGlobal.MyLISTs[Found];
					myList.getImage(Index, ref myImage);
					if (ib.Image != myImage)
					{
						if (myImage == null)
						{
							ib.Image = null;
						}
						else
						{
							ib.Image = new System.Drawing.Bitmap(myImage);
						}
					}
				}
			}
			else if (MyEntry.ImageChange.StartsWith("L_FAVOURITEIMG"))
			{
				Boolean ok = true;
				int Found = 0, Index = 0;
				Scanner s = new Scanner();
				s.Load(MyEntry.ImageChange);
				s.ScanDelimiter();
				if (!s.ScanToken("L_FAVOURITEIMG("))  ok = false;
				if (!s.ScanInteger(ref Found)) ok = false;
				if (!s.ScanToken(";"))  ok = false;
				if (!s.ScanInteger(ref Index)) ok = false;
				if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
				{
					List		myList;
					System.Drawing.Image myImage = null;

					myList = (List)MyGlobal.MyLISTs[Found];
					myList.getFavImage(Index, ref myImage);
					if (ib.Image != myImage)
					{
						if (myImage == null)
						{
							ib.Image = null;
						}
						else
						{
							ib.Image = new System.Drawing.Bitmap(myImage);
						}
					}
				}
			}
			else if (ex.EvalExpression(0, MyEntry.ImageChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					if (ib.ImageName != Text)
					{
						ib.ImageName = Text;
						if (ib.ImageName != "")
						{
							filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + ib.ImageName);
							if (System.IO.File.Exists(filename))
							{
								ib.Image = new System.Drawing.Bitmap(filename);
							}
							else
							{
								filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + ib.ImageName);
								if (System.IO.File.Exists(filename))
								{
									ib.Image = new System.Drawing.Bitmap(filename);
								}
								else
								{
									filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + ib.ImageName);
									if (System.IO.File.Exists(filename))
									{
										ib.Image = new System.Drawing.Bitmap(filename);
									}
									else
									{
										try
										{
											ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + ib.ImageName));
										}
										catch
										{
											ib.Image = null;
										}
									}
								}
							}
						}
					}
				}
			}
			if (MyEntry.OnRepaintImage.StartsWith("L_IMG"))
			{
				Boolean ok = true;
				int Found = 0, Index = 0;
				Scanner s = new Scanner();
				s.Load(MyEntry.OnRepaintImage);
				s.ScanDelimiter();
				if (!s.ScanToken("L_IMG("))  ok = false;
				if (!s.ScanInteger(ref Found)) ok = false;
				if (!s.ScanToken(";"))  ok = false;
				if (!s.ScanInteger(ref Index)) ok = false;
				if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
				{
					List		myList;
					System.Drawing.Image myImage = null;

					myList = (List)MyGlobal.MyLISTs[Found];
					myList.getImage(Index, ref myImage);
					if (ib.Image != myImage)
					{
						if (myImage == null)
						{
							ib.Image = null;
						}
						else
						{
							ib.Image = new System.Drawing.Bitmap(myImage);
						}
					}
				}
			}
			else if (MyEntry.OnRepaintImage.StartsWith("L_FAVOURITEIMG"))
			{
				Boolean ok = true;
				int Found = 0, Index = 0;
				Scanner s = new Scanner();
				s.Load(MyEntry.OnRepaintImage);
				s.ScanDelimiter();
				if (!s.ScanToken("L_FAVOURITEIMG("))  ok = false;
				if (!s.ScanInteger(ref Found)) ok = false;
				if (!s.ScanToken(";"))  ok = false;
				if (!s.ScanInteger(ref Index)) ok = false;
				if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
				{
					List		myList;
					System.Drawing.Image myImage = null;

					myList = (List)MyGlobal.MyLISTs[Found];
					myList.getFavImage(Index, ref myImage);
					if (ib.Image != myImage)
					{
						if (myImage == null)
						{
							ib.Image = null;
						}
						else
						{
							ib.Image = new System.Drawing.Bitmap(myImage);
						}
					}
				}
			}
			else if (ex.EvalExpression(0, MyEntry.OnRepaintImage, ref Dummy, ref Text) && Text != "<NAT>" && ib.ImageName != Text)
			{
				ib.ImageName = Text;
				if (ib.ImageName != "")
				{
					filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + ib.ImageName);
					if (System.IO.File.Exists(filename))
					{
						try
						{
							ib.Image = new System.Drawing.Bitmap(filename);
						}
						catch
						{
							ib.Image = null;
						}
					}
					else
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + ib.ImageName);
						if (System.IO.File.Exists(filename))
						{
							try
							{
								ib.Image = new System.Drawing.Bitmap(filename);
							}
							catch
							{
								ib.Image = null;
							}
						}
						else
						{
							filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + ib.ImageName);
							if (System.IO.File.Exists(filename))
							{
								try
								{
									ib.Image = new System.Drawing.Bitmap(filename);
								}
								catch
								{
									ib.Image = null;
								}
							}
							else
							{
								try
								{
									ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + ib.ImageName));
								}
								catch
								{
									ib.Image = null;
								}
							}
						}
					}
				}
			}

			// Evaluated even when OnRepaintCaption is empty. A failed evaluation shows "ERR" until
			// the guarded Caption pass below overwrites it.
			ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
			if (ex.EvalExpression(0, MyEntry.OnRepaintCaption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (MyEntry.ActualValue != Dummy)
					{
						ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
						MyEntry.ActualValue = Dummy;
						MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
					}
				}
				else
				{
					if (MyEntry.ActualText != Text)
					{
						ib.SetText(Text);
						MyEntry.ActualText = Text;
					}
				}
			}
			else
			{
				ib.SetText("ERR");
			}

			ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
			if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (MyEntry.ActualValue != Dummy)
					{
						ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
						MyEntry.ActualValue = Dummy;
						MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
					}
				}
				else
				{
					if (MyEntry.ActualText != Text)
					{
						ib.SetText(Text);
						MyEntry.ActualText = Text;
					}
				}
			}
			else
			{
				ib.SetText("ERR");
			}

			if (ex.EvalExpression(0, MyEntry.BackColorChange, ref Dummy, ref Text) && Text != "<NAT>")
			{
				System.Drawing.Color		Color;
				Color = new System.Drawing.Color();
				Color = MyGlobal.ParseColorName(Text);
				if (ib.BackColor != Color)
				{
					ib.BackColor = Color;
					ib.OnBackColor = Color;
					ib.OffBackColor = Color;
				}
			}

			if (ex.EvalExpression(0, MyEntry.ForeColorChange, ref Dummy, ref Text) && Text != "<NAT>")
			{
				System.Drawing.Color		Color;
				Color = new System.Drawing.Color();
				Color = MyGlobal.ParseColorName(Text);
				if (ib.ForeColor != Color)
				{
					ib.ForeColor = Color;
					ib.OnForeColor = Color;
					ib.OffForeColor = Color;
				}
			}

			if (MyEntry.HeaderColorChange != null && MyEntry.HeaderColorChange != "" && ex.EvalExpression(0, MyEntry.HeaderColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.HeaderColor != Color)
					{
						ib.HeaderColor = Color;
					}
				}
			}

			if (ex.EvalExpression(0, MyEntry.SelectedColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.SelectedColor != Color)
					{
						ib.SelectedColor = Color;
					}
				}
			}

			if (ex.EvalExpression(0, MyEntry.Visible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			if (ex.EvalExpression(0, MyEntry.OnRepaintVisible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			if (ex.EvalExpression(0, MyEntry.StaticHeader, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Header = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Header = Text;
				}
			}
			else
			{
				ib.Header = "";
			}
			if (MyEntry.Header != "")
			{
				if (ex.EvalExpression(0, MyEntry.Header, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						ib.Header = Dummy.ToString(MyEntry.DigitFormat);
					}
					else
					{
						ib.Header = Text;
					}
				}
				else
				{
					ib.Header = "";
				}
			}

			if (MyEntry.OnRepaintCaption != null && MyEntry.OnRepaintCaption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.OnRepaintCaption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.Caption != null && MyEntry.Caption != "")
			{
				ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
				if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						if (MyEntry.ActualValue != Dummy)
						{
							ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
							MyEntry.ActualValue = Dummy;
							MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
						}
					}
					else
					{
						if (MyEntry.ActualText != Text)
						{
							ib.SetText(Text);
							MyEntry.ActualText = Text;
						}
					}
				}
				else
				{
					ib.SetText("ERR");
				}
			}

			if (MyEntry.BackColorChange != null && MyEntry.BackColorChange != "" && ex.EvalExpression(0, MyEntry.BackColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.BackColor != Color)
					{
						ib.BackColor = Color;
						ib.OnBackColor = Color;
						ib.OffBackColor = Color;
					}
				}
			}

			if (MyEntry.ForeColorChange != null && MyEntry.ForeColorChange != "" && ex.EvalExpression(0, MyEntry.ForeColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.ForeColor != Color)
					{
						ib.ForeColor = Color;
						ib.OnForeColor = Color;
						ib.OffForeColor = Color;
					}
				}
			}

			if (MyEntry.HeaderColorChange != null && MyEntry.HeaderColorChange != "" && ex.EvalExpression(0, MyEntry.HeaderColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.HeaderColor != Color)
					{
						ib.HeaderColor = Color;
					}
				}
			}

			if (ex.EvalExpression(0, MyEntry.SelectedColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.SelectedColor != Color)
					{
						ib.SelectedColor = Color;
					}
				}
			}

			if (MyEntry.Visible != null && MyEntry.Visible != "" && ex.EvalExpression(0, MyEntry.Visible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			if (MyEntry.OnRepaintVisible != null && MyEntry.OnRepaintVisible != "" && ex.EvalExpression(0, MyEntry.OnRepaintVisible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			ib.MouseClick +=new MouseEventHandler(MyForm.btnPushButton_Click);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			if (MyEntry.StaticHeader != null && MyEntry.StaticHeader != "")
			{
				if (ex.EvalExpression(0, MyEntry.StaticHeader, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						ib.Header = Dummy.ToString(MyEntry.DigitFormat);
					}
					else
					{
						ib.Header = Text;
					}
				}
				else
				{
					ib.Header = "";
				}
				if (MyEntry.Header != "")
				{
					if (ex.EvalExpression(0, MyEntry.Header, ref Dummy, ref Text))
					{
						if (Text == "<NAT>")
						{
							ib.Header = Dummy.ToString(MyEntry.DigitFormat);
						}
						else
						{
							ib.Header = Text;
						}
					}
					else
					{
						ib.Header = "";
					}
				}
			}

			ib.Parent = MyForm;
			ib.entry = MyEntry;

			return ib;
		} // GenInvisibleField

		/*!
		 * Funktion GenFrameField
		 *
		 * GenFrameField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		 * erzeugt einen nicht markierbaren Schalter
		 */
		public ImageButton GenFrameField(Scene MyForm, NewSceneStruct MyScene, NewEntryStruct MyEntry, int left, int top, int width, int height, NewEntryStruct LastEntry)
		{
			ImageButton ib;
			Double Dummy = 0;
			String Text = "";
			String filename;

			ib = new ImageButton(true, false, MyForm, MyGlobal);
			if ((MyEntry.w != 0) && (MyEntry.h != 0) && (MyEntry.rw == 0) && (MyEntry.rh == 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.w, MyEntry.h);
				ib.Location = new System.Drawing.Point(ox + MyEntry.l, oy + MyEntry.t);
			}
			else if ((MyEntry.rw != 0) && (MyEntry.rh != 0))
			{
				ib.Size = new System.Drawing.Size(MyEntry.rw, MyEntry.rh);
				ib.Location = new System.Drawing.Point(ox + LastEntry.l + MyEntry.rl, oy + LastEntry.t + MyEntry.rt);
			}
			else
			{
				ib.Size = new System.Drawing.Size(width, height);
				ib.Location = new System.Drawing.Point(left, top);
			}
			if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Text = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Text = Text;
				}
			}
			else
			{
				ib.Text = "";
			}
			ib.SetFont(MyEntry.TextFontName, MyEntry.TextFontSize, MyEntry.TextFontStyle);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			ib.Border = true;
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);
			ib.ImageAlign = MyEntry.Alignment;
			ib.SetColors(MyEntry.ForeColor, MyEntry.BackColor, MyEntry.ForeColor, MyEntry.BackColor);
			ib.SetBorder(MyEntry.BorderX, MyEntry.BorderY);

			if (MyEntry.Image != "")
			{
				if (MyEntry.Image.StartsWith("L_IMG"))
				{
					Boolean ok = true;
					int Found = 0, Index = 0;
					Scanner s = new Scanner();
					s.Load(MyEntry.Image);
					s.ScanDelimiter();
					if (!s.ScanToken("L_IMG("))  ok = false;
					if (!s.ScanInteger(ref Found)) ok = false;
					if (!s.ScanToken(";"))  ok = false;
					if (!s.ScanInteger(ref Index)) ok = false;
					if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
					{
						List		myList;
						System.Drawing.Image myImage = null;

						myList = (List)MyGlobal.MyLISTs[Found];
						myList.getImage(Index, ref myImage);
						if (ib.Image != myImage)
						{
							if (myImage == null)
							{
								ib.Image = null;
							}
							else
							{
								ib.Image = new System.Drawing.Bitmap(myImage);
							}
						}
					}
				}
				else if (MyEntry.Image.StartsWith("L_FAVOURITEIMG"))
				{
					Boolean ok = true;
					int Found = 0, Index = 0;
					Scanner s = new Scanner();
					s.Load(MyEntry.Image);
					s.ScanDelimiter();
					if (!s.ScanToken("L_FAVOURITEIMG("))  ok = false;
					if (!s.ScanInteger(ref Found)) ok = false;
					if (!s.ScanToken(";"))  ok = false;
					if (!s.ScanInteger(ref Index)) ok = false;
					if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
					{
						List		myList;
						System.Drawing.Image myImage = null;

						myList = (List)MyGlobal.MyLISTs[Found];
						myList.getFavImage(Index, ref myImage);
						if (ib.Image != myImage)
						{
							if (myImage == null)
							{
								ib.Image = null;
							}
							else
							{
								ib.Image = new System.Drawing.Bitmap(myImage);
							}
						}
					}
				}
				else if (ex.EvalExpression(0, MyEntry.Image, ref Dummy, ref Text) && Text != "<NAT>" && Text != "")
				{
					string	bmpfile;
					bmpfile = "";
					filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + Text);
					if (System.IO.File.Exists(filename))
					{
						bmpfile = filename;
					}
					else
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + Text);
						if (System.IO.File.Exists(filename))
						{
							bmpfile = filename;
						}
						else
						{
							filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + Text);
							if (System.IO.File.Exists(filename))
							{
								bmpfile = filename;
							}
							else
							{
								try
								{
									bmpfile = "";
									ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + Text));
								}
								catch
								{
								}
							}
						}
					}
					if (bmpfile != "")
					{
						try
						{
							ib.Image = new System.Drawing.Bitmap(bmpfile);
						}
						catch
						{
							ib.Image = null;
						}
					}
				}
			}
			if (MyEntry.ImageChange.StartsWith("L_IMG"))
			{
				Boolean ok = true;
				int Found = 0, Index = 0;
				Scanner s = new Scanner();
				s.Load(MyEntry.ImageChange);
				s.ScanDelimiter();
				if (!s.ScanToken("L_IMG("))  ok = false;
				if (!s.ScanInteger(ref Found)) ok = false;
				if (!s.ScanToken(";"))  ok = false;
				if (!s.ScanInteger(ref Index)) ok = false;
				if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
				{
					List		myList;
					System.Drawing.Image myImage = null;

					myList = (List)MyGlobal.MyLISTs[Found];
					myList.getImage(Index, ref myImage);
					if (ib.Image != myImage)
					{
						if (myImage == null)
						{
							ib.Image = null;
						}
						else
						{
							ib.Image = new System.Drawing.Bitmap(myImage);
						}
					}
				}
			}
			else if (MyEntry.ImageChange.StartsWith("L_FAVOURITEIMG"))
			{
				Boolean ok = true;
				int Found = 0, Index = 0;
				Scanner s = new Scanner();
				s.Load(MyEntry.ImageChange);
				s.ScanDelimiter();
				if (!s.ScanToken("L_FAVOURITEIMG("))  ok = false;
				if (!s.ScanInteger(ref Found)) ok = false;
				if (!s.ScanToken(";"))  ok = false;
				if (!s.ScanInteger(ref Index)) ok = false;
				if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
				{
					List		myList;
					System.Drawing.Image myImage = null;

					myList = (List)MyGlobal.MyLISTs[Found];
					myList.getFavImage(Index, ref myImage);
					if (ib.Image != myImage)
					{
						if (myImage == null)
						{
							ib.Image = null;
						}
						else
						{
							ib.Image = new System.Drawing.Bitmap(myImage);
						}
					}
				}
			}
			else if (ex.EvalExpression(0, MyEntry.ImageChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					if (ib.ImageName != Text)
					{
						ib.ImageName = Text;
						if (ib.ImageName != "")
						{
							filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + ib.ImageName);
							if (System.IO.File.Exists(filename))
							{
								ib.Image = new System.Drawing.Bitmap(filename);
							}
							else
							{
								filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + ib.ImageName);
								if (System.IO.File.Exists(filename))
								{
									ib.Image = new System.Drawing.Bitmap(filename);
								}
								else
								{
									filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + ib.ImageName);
									if (System.IO.File.Exists(filename))
									{
										ib.Image = new System.Drawing.Bitmap(filename);
									}
									else
									{
										try
										{
											ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + ib.ImageName));
										}
										catch
										{
											ib.Image = null;
										}
									}
								}
							}
						}
					}
				}
			}
			if (MyEntry.OnRepaintImage.StartsWith("L_IMG"))
			{
				Boolean ok = true;
				int Found = 0, Index = 0;
				Scanner s = new Scanner();
				s.Load(MyEntry.OnRepaintImage);
				s.ScanDelimiter();
				if (!s.ScanToken("L_IMG("))  ok = false;
				if (!s.ScanInteger(ref Found)) ok = false;
				if (!s.ScanToken(";"))  ok = false;
				if (!s.ScanInteger(ref Index)) ok = false;
				if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
				{
					List		myList;
					System.Drawing.Image myImage = null;

					myList = (List)MyGlobal.MyLISTs[Found];
					myList.getImage(Index, ref myImage);
					if (ib.Image != myImage)
					{
						if (myImage == null)
						{
							ib.Image = null;
						}
						else
						{
							ib.Image = new System.Drawing.Bitmap(myImage);
						}
					}
				}
			}
			else if (MyEntry.OnRepaintImage.StartsWith("L_FAVOURITEIMG"))
			{
				Boolean ok = true;
				int Found = 0, Index = 0;
				Scanner s = new Scanner();
				s.Load(MyEntry.OnRepaintImage);
				s.ScanDelimiter();
				if (!s.ScanToken("L_FAVOURITEIMG("))  ok = false;
				if (!s.ScanInteger(ref Found)) ok = false;
				if (!s.ScanToken(";"))  ok = false;
				if (!s.ScanInteger(ref Index)) ok = false;
				if (ok && Found >= 0 && Found < MyGlobal.MyLISTs.Count)
				{
					List		myList;
					System.Drawing.Image myImage = null;

					myList = (List)MyGlobal.MyLISTs[Found];
					myList.getFavImage(Index, ref myImage);
					if (ib.Image != myImage)
					{
						if (myImage == null)
						{
							ib.Image = null;
						}
						else
						{
							ib.Image = new System.Drawing.Bitmap(myImage);
						}
					}
				}
			}
			else if (ex.EvalExpression(0, MyEntry.OnRepaintImage, ref Dummy, ref Text) && Text != "<NAT>" && ib.ImageName != Text)
			{
				ib.ImageName = Text;
				if (ib.ImageName != "")
				{
					filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + ib.ImageName);
					if (System.IO.File.Exists(filename))
					{
						try
						{
							ib.Image = new System.Drawing.Bitmap(filename);
						}
						catch
						{
							ib.Image = null;
						}
					}
					else
					{
						filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + ib.ImageName);
						if (System.IO.File.Exists(filename))
						{
							try
							{
								ib.Image = new System.Drawing.Bitmap(filename);
							}
							catch
							{
								ib.Image = null;
							}
						}
						else
						{
							filename = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + ib.ImageName);
							if (System.IO.File.Exists(filename))
							{
								try
								{
									ib.Image = new System.Drawing.Bitmap(filename);
								}
								catch
								{
									ib.Image = null;
								}
							}
							else
							{
								try
								{
									ib.Image = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + ib.ImageName));
								}
								catch
								{
									ib.Image = null;
								}
							}
						}
					}
				}
			}

			ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
			if (ex.EvalExpression(0, MyEntry.OnRepaintCaption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (MyEntry.ActualValue != Dummy)
					{
						ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
						MyEntry.ActualValue = Dummy;
						MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
					}
				}
				else
				{
					if (MyEntry.ActualText != Text)
					{
						ib.SetText(Text);
						MyEntry.ActualText = Text;
					}
				}
			}
			else
			{
				ib.SetText("ERR");
			}

			ex.SetValue(MyEntry.ActualValue, MyEntry.ActualText);
			if (ex.EvalExpression(0, MyEntry.Caption, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (MyEntry.ActualValue != Dummy)
					{
						ib.SetText(Dummy.ToString(MyEntry.DigitFormat));
						MyEntry.ActualValue = Dummy;
						MyEntry.ActualText = Dummy.ToString(MyEntry.DigitFormat);
					}
				}
				else
				{
					if (MyEntry.ActualText != Text)
					{
						ib.SetText(Text);
						MyEntry.ActualText = Text;
					}
				}
			}
			else
			{
				ib.SetText("ERR");
			}

			if (ex.EvalExpression(0, MyEntry.BackColorChange, ref Dummy, ref Text) && Text != "<NAT>")
			{
				System.Drawing.Color		Color;
				Color = new System.Drawing.Color();
				Color = MyGlobal.ParseColorName(Text);
				if (ib.BackColor != Color)
				{
					ib.BackColor = Color;
					ib.OnBackColor = Color;
					ib.OffBackColor = Color;
				}
			}

			if (ex.EvalExpression(0, MyEntry.ForeColorChange, ref Dummy, ref Text) && Text != "<NAT>")
			{
				System.Drawing.Color		Color;
				Color = new System.Drawing.Color();
				Color = MyGlobal.ParseColorName(Text);
				if (ib.ForeColor != Color)
				{
					ib.ForeColor = Color;
					ib.OnForeColor = Color;
					ib.OffForeColor = Color;
				}
			}
			if (MyEntry.HeaderColorChange != null && MyEntry.HeaderColorChange != "" && ex.EvalExpression(0, MyEntry.HeaderColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.HeaderColor != Color)
					{
						ib.HeaderColor = Color;
					}
				}
			}

			if (ex.EvalExpression(0, MyEntry.SelectedColorChange, ref Dummy, ref Text))
			{
				if (Text != "<NAT>")
				{
					System.Drawing.Color		Color;
					Color = new System.Drawing.Color();
					Color = MyGlobal.ParseColorName(Text);
					if (ib.SelectedColor != Color)
					{
						ib.SelectedColor = Color;
					}
				}
			}

			if (ex.EvalExpression(0, MyEntry.Visible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			if (ex.EvalExpression(0, MyEntry.OnRepaintVisible, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					if (Dummy != 0)
					{
						ib.Visible = true;
					}
					else
					{
						ib.Visible = false;
					}
				}
			}

			ib.MouseClick +=new MouseEventHandler(MyForm.btnPushButton_Click);
			ib.SetHeaderFont(MyEntry.HeaderFontName, MyEntry.HeaderFontSize, MyEntry.HeaderFontStyle);
			ib.HeaderColor = MyEntry.HeaderFontColor;
			if (ex.EvalExpression(0, MyEntry.StaticHeader, ref Dummy, ref Text))
			{
				if (Text == "<NAT>")
				{
					ib.Header = Dummy.ToString(MyEntry.DigitFormat);
				}
				else
				{
					ib.Header = Text;
				}
			}
			else
			{
				ib.Header = "";
			}
			if (MyEntry.Header != "")
			{
				if (ex.EvalExpression(0, MyEntry.Header, ref Dummy, ref Text))
				{
					if (Text == "<NAT>")
					{
						ib.Header = Dummy.ToString(MyEntry.DigitFormat);
					}
					else
					{
						ib.Header = Text;
					}
				}
				else
				{
					ib.Header = "";
				}
			}
			ib.Parent = MyForm;
			ib.entry = MyEntry;
			
			return ib;
		} // GenFrameField

		/*!
		 * Funktion CalcFontHeight
		 * 
		 * CalcFontHeight(String AName, System.Drawing.FontStyle AStyle, float ASize)
		 * errechnet die Bildpunkthöhe für die gewünschte Schrift
		 */
		public float CalcFontHeight(String AName, System.Drawing.FontStyle AStyle, float ASize)
		{
			System.Drawing.Bitmap				myBitmap = null;
			System.Drawing.Graphics				myGraphics = null;
			myBitmap = new System.Drawing.Bitmap(100, 200);
			myGraphics = System.Drawing.Graphics.FromImage(myBitmap);
			System.Drawing.Font font = new System.Drawing.Font(AName, ASize, AStyle);
			System.Drawing.SizeF textSize = myGraphics.MeasureString("WWGWWg", font);
			myGraphics = null;
			font = null;
			return textSize.Height;
		} // CalcFontHeight
			
		/*!
		 * Funktion ResetScene
		 *
		 * int ResetScene(NewSceneStruct MyScene)
		 * setzt die Markierungen auf Anfang und gibt die Anzahl der Führungseinträge zurück
		 */
		public int ResetScene(NewSceneStruct MyScene)
		{
			Int32			Anz = 0;
			NewEntryStruct	NewEntry;
			for (int i = 0; i < MyScene.Entries.Count; i++)
			{
				NewEntry = (NewEntryStruct)MyScene.Entries[i];
				NewEntry.processed = false;
				if (NewEntry.Name != "")
				{
					Anz++;
				}
				MyScene.Entries[i] = (NewEntryStruct)NewEntry;
			}
			return Anz;
		} // ResetScene

		/*!
		 * Funktion FindEntry
		 *
		 */
		public Boolean FindEntry(String AName, NewSceneStruct MyScene, ref NewEntryStruct MyEntry)
		{
			Int32	Anz = MyScene.Entries.Count;
			NewEntryStruct	NewEntry;
			if (Anz == 0)
			{
				return false;
			}
			for (int i = 0; i < Anz; i++)
			{
				NewEntry = (NewEntryStruct)MyScene.Entries[i];
				if ((!NewEntry.processed) && (NewEntry.Name == AName))
				{
					NewEntry.processed = true;
					NewEntry.EntryIndex = i;
					MyScene.Entries[i] = (NewEntryStruct)NewEntry;
					MyEntry = NewEntry;
					return true;
				}
			}
			return false;
		} // FindEntry

		/*!
		 * Funktion NextEntry
		 *
		 * NextEntry(NewSceneStruct MyScene, ref NewEntryStruct MyEntry, ref String ARealName, ref String AConnectName)
		 * die Funktion liefert den nächsten Eintrag [Name:Index] und gibt den Index als Funktions-
		 * ergebnis zurück (Index >= 0). Wenn keine Einträge mehr da sind liefert sie -1
		 */
		public int NextEntry(NewSceneStruct MyScene, ref NewEntryStruct MyEntry, ref String ARealName, ref String AConnectName)
		{
			Int32	Anz = MyScene.Entries.Count;
			NewEntryStruct	NewEntry;
			ARealName = "";
			if (Anz == 0)
			{
				return -1;
			}
			for (int i = 0; i < Anz; i++)
			{
				NewEntry = (NewEntryStruct)MyScene.Entries[i];
				if ((!NewEntry.processed) && (NewEntry.Name != ""))
				{
					NewEntry.processed = true;
					NewEntry.EntryIndex = i;
					MyScene.Entries[i] = (NewEntryStruct)NewEntry;
					ARealName = NewEntry.Name;
					AConnectName = NewEntry.Connect;
					MyEntry = NewEntry;
					return i;
				}
			}
			return -1;
		} // NextEntry

		/*!
		 * Funktion FindConnectEntry
		 *
		 * private int FindConnectEntry(String AName, Scene MyForm)
		 *
		 */
		public int FindConnectEntry(String AName, Scene MyForm)
		{
			for (int i = 0; i < MyForm.Controls.Count; i++)
			{
				if (MyForm.Controls[i].GetType() == typeof(ImageButton))
				{
					ImageButton ib = (ImageButton)MyForm.Controls[i];
					NewEntryStruct e = ib.entry;
					if (e.Connect == AName) 
					{
						return i;
					}
				}
			}
			return -1;
		} // FindConnectEntry

		/*!
		 * Funktion FindIndex
		 *
		 * FindIndex(string AName)
		 *
		 */
		public int FindIndex(string AName)
		{
			// Array.BinarySearch needs MyGlobal.names sorted by the default string comparer. On an
			// unsorted array a name can be missed. A negative result is turned into -1.
			int		Index = Array.BinarySearch(MyGlobal.names, AName);
			if (Index >= 0)
			{
				return Index;
			}
			return -1;
		} // FindIndex

		/*!
		 * Funktion CheckName
		 *
		 * CheckName(String AName, ref String AReal, String ATemplate)
		 *
		 */
		public Boolean CheckName(String AName, ref String AReal, String ATemplate)
		{
			Scanner			s = new Scanner();
			Int32			i = 0, j = 0, m;
			Boolean			ok = true;
			AReal = "";
			s.Load(AName);
			if (!s.ScanInteger(ref i)) ok = false;
			if (!s.ScanToken(":"))  ok = false;
			if (!s.ScanInteger(ref j)) ok = false;
			if (!s.ScanEOL())  ok = false;
			if (!ok)
			{
				return false;
			}
			s = null;
			m = 1;
			Columns = 1;
			if (ATemplate.StartsWith("GRID."))
			{
				int sp = 0, zn = 0;
				s = new Scanner();
				s.Load(ATemplate);
				s.ScanToken("GRID.");
				if (!s.ScanInteger(ref sp)) ok = false;
				if (!s.ScanToken("x"))  ok = false;
				if (!s.ScanInteger(ref zn)) ok = false;
				m = zn;
			}
			else if (ATemplate.StartsWith("UBIQ230.GRID."))
			{
				int sp = 0, zn = 0;
				s = new Scanner();
				s.Load(ATemplate);
				s.ScanToken("UBIQ230.GRID.");
				if (!s.ScanInteger(ref sp)) ok = false;
				if (!s.ScanToken("x"))  ok = false;
				if (!s.ScanInteger(ref zn)) ok = false;
				m = zn;
			}
			else if (ATemplate.StartsWith("UBIQ231.GRID."))
			{
				int sp = 0, zn = 0;
				s = new Scanner();
				s.Load(ATemplate);
				s.ScanToken("UBIQ231.GRID.");
				if (!s.ScanInteger(ref sp)) ok = false;
				if (!s.ScanToken("x"))  ok = false;
				if (!s.ScanInteger(ref zn)) ok = false;
				m = zn;
			}
			else if (ATemplate == "EMPTY.SCREEN")
			{
				m = 1;
			}
			else if (ATemplate == "UBIQ231.MENU.1COL")
			{
				m = 1;
			}
			else if (ATemplate == "UBIQ231.MENU.3COL")
			{
				m = 4;
			}
			else if (ATemplate == "UBIQ230.MENU.1COL")
			{
				m = 1;
			}
			else if (ATemplate == "UBIQ230.MENU.3COL")
			{
				m = 4;
			}
			else if (ATemplate.StartsWith("QUADRAT."))
			{
				int sp = 0;
				s = new Scanner();
				s.Load(ATemplate);
				s.ScanToken("QUADRAT.");
				if (!s.ScanInteger(ref sp)) ok = false;
				m = sp;
			}
			else if (ATemplate.StartsWith("SQUARE."))
			{
				int sp = 0;
				s = new Scanner();
				s.Load(ATemplate);
				s.ScanToken("SQUARE.");
				if (!s.ScanInteger(ref sp)) ok = false;
				m = sp;
			}
			else if (ATemplate.StartsWith("MENU."))
			{
				int sp = 0;
				s = new Scanner();
				s.Load(ATemplate);
				s.ScanToken("MENU.");
				if (!s.ScanInteger(ref sp)) ok = false;
				m = sp;
			}
			Columns = m;
			j--;
			i--;
			// Row and column are clamped before indexing. The row is capped at 100.
			if (i < 0) i = 0;
			if (i > m) i = m;
			if (j < 0) j = 0;
			if (j > 100) j = 100;
			AReal = MyGlobal.names[j * m + i];
			return true;
		} // CheckName

		/*!
		 * Funktion CheckSizeName
		 *
		 * CheckSizeName(String AStart, String AName, ref String AReal, String ATemplate)
		 *
		 */
		public Boolean CheckSizeName(String AStart, String AName, ref String AReal, String ATemplate)
		{
			Scanner			s = new Scanner();
			Int32			i = 0, j = 0, m;
			Boolean			ok = true;
			AReal = "";
			s.Load(AName);
			if (!s.ScanInteger(ref i)) ok = false;
			if (!s.ScanToken(":"))  ok = false;
			if (!s.ScanInteger(ref j)) ok = false;
			if (!s.ScanEOL())  ok = false;
			if (!ok)
			{
				return false;
			}
			s = null;
			if (i < 0) i = 0;
			if (i > 100) i = 100;
			if (j < 0) j = 0;
			if (j > 100) j = 100;
			m = FindIndex(AStart);
			if (m == -1)
			{
				return false;
			}
			AReal = MyGlobal.names[m + j * Columns + i];
			return true;
		} // CheckSizeName

	} // class Templates
}
