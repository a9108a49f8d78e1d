using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace WELDEREN
{
	public class Scene:System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timer1;

		public bool DoClose;
		public bool DoEdit;			// toggle editor mode
		public string MySceneName;	// copy for editor name
		public string NextLink = "__UNDEF__";

		NewSceneStruct MyScene;
		DateTime AktTime = System.DateTime.Now;
 		DateTime PageTimeout;
		DateTime WhileTimeout;
 		bool FirstRun;
		public Global MyGlobal;
		DateTime GlobalCheck;
		DateTime GeneralCheck;
		Expression ex;		// expression evaluation object
		int AktControl;		// actual control (entry) for sensor check (incremented)
		ImageButton MyBtn;	// actual button in the update loop

// Editor ----------------------------------------------------------------------------
		public ImageButton xypos;	// position status textbox
		public bool ToggleSelect;	// toggle off buttons for selection in editor mode
		public ImageButton actbtn;	// actual (selected) button
// Cycletime control -----------------------------------------------------------------
		DateTime CycleTime;
// Editor ----------------------------------------------------------------------------

		// *****************************************************************************************************
		// Dispose
		// *****************************************************************************************************
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// constructor
		// *****************************************************************************************************
		public Scene(Global AGlobal)
		{
			MyGlobal=AGlobal;
			InitializeComponent();
		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// InitializeComponent (from designer)
		// *****************************************************************************************************
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Scene));
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Interval = 50;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// Scene
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Scene";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Scene";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Scene_FormClosed);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Scene_KeyDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Scene_MouseMove);
			this.Resize += new System.EventHandler(this.Scene_Resize);
			this.ResumeLayout(false);

		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// execute scene
		// *****************************************************************************************************
		public bool ExecuteScene(string ASceneName)
		{
			bool found=false;
			double v=0;
			string s="";

			MySceneName=ASceneName;
			GlobalCheck=System.DateTime.Now.AddSeconds(10);
			GeneralCheck=System.DateTime.Now;
			AktControl=0;
			
			// TopMost is only set here, never cleared by this form.
			if(MainFrm.NewOnTop) TopMost=true;
			// allow window resize :
			if(MyGlobal.Cfg.DoWindow) this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

			foreach(NewSceneStruct n in MyGlobal.MyScenes)
			{
				if(n.Name==ASceneName) { MyScene=n; found=true; break; }
			}
			if(!found) return(false);

			ex=new Expression(MyGlobal, MyScene);

			MyScene.PageOffsetX = Screen.PrimaryScreen.WorkingArea.Left;
			MyScene.PageOffsetY = Screen.PrimaryScreen.WorkingArea.Top;
			MyScene.PageWidth   = Screen.PrimaryScreen.WorkingArea.Width;
			MyScene.PageHeight  = Screen.PrimaryScreen.WorkingArea.Height;

			this.AutoScaleMode = AutoScaleMode.None;

			if(MainFrm.NewLeft!=-1) MyGlobal.Cfg.L=MainFrm.NewLeft;
			if(MainFrm.NewTop!=-1)  MyGlobal.Cfg.T=MainFrm.NewTop;

			this.ForeColor = MyScene.ForeColor;
			this.BackColor = MyScene.BackColor;

			this.Location = new System.Drawing.Point(MyGlobal.Cfg.L, MyGlobal.Cfg.T);
			this.Size = new System.Drawing.Size(MyGlobal.Cfg.X, MyGlobal.Cfg.Y);

			this.BringToFront();
			this.Refresh();

			Templates mytemplates = new Templates(MyGlobal);
			// The template can change MyScene's entries and creates the controls of this form, so
			// it must run after the sizing above.
			mytemplates.CalcTemplate(ref MyScene, this);
			PageTimeout  = System.DateTime.Now.AddSeconds(MyScene.PageTimeout);
			WhileTimeout = System.DateTime.Now;
			FirstRun=true;
			ScreenSaverReset();

			// on initialisation clear Server lists for:

			// visualisation : modbus tcp server
			foreach(MODBUS m in MyGlobal.MyMBTCPServers) m.ClearList();
			// visualisation : modbus rtu server
			foreach(MODBUSMaster m in MyGlobal.MyMBRTUServers) m.ClearList();
			// visualisation : serial text server
			foreach(TextSocket t in MyGlobal.MyTXTServers) t.ClearAllTokens();
			// visualisation : serial zigbee server
			foreach(ZIGBEE z in MyGlobal.MyZIGBEEServers) z.ClearAllTokens();

			// evaluate scene initialisation
			if(MyScene.CalcEnter!="")
			{
				ex.EvalExpression(0, MyScene.CalcEnter, ref v, ref s);
			}

			timer1.Enabled = true;
			MyScene.NextUpdate = System.DateTime.Now.AddMilliseconds(MyScene.UpdateIntervall);
			MyGlobal.Cfg.DoRepaint=true;

			// main window was activated after grid editor:
			if(MyGlobal.MyEditor!=null) DoEdit=true;

			// The scene is modal: ShowDialog blocks until Close. CalcExit runs after that, and the
			// caller then reads NextLink.
			ShowDialog();

			timer1.Enabled = false;

			// evaluate scene leave
			if(MyScene.CalcExit!="")
			{
				ex.EvalExpression(0, MyScene.CalcExit, ref v, ref s);
			}

			return(true);
		}
		// *****************************************************************************************************



		// *****************************************************************************************************
		// advance screen-saver timeout
		// *****************************************************************************************************
		public void ScreenSaverReset()
		{
			MyGlobal.Cfg.ScreenSaverTime = System.DateTime.Now.AddSeconds(MyGlobal.Cfg.ScreenSaverTimeout);
		}



		// *****************************************************************************************************
		// timeout :
		// *****************************************************************************************************
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			double v=0;						// expression evaluation value
			string s="";					// expression evaluation string

			AktTime = System.DateTime.Now;

			// EDITOR OPENED :
			if(DoEdit)
			{
				DoEdit=false;
				if(MyGlobal.MyEditor!=null)
				{
					MyGlobal.MyEditor.Close();
					MyGlobal.MyEditor = null; // editor entfernen
					MyGlobal.MyEditor = new VIS_EDITOR(MyGlobal, MySceneName);
					MyGlobal.MyEditor.Location = MainFrm.EditorLocation;
					MyGlobal.MyEditor.TopMost = true;
					MyGlobal.MyEditor.Show(Form.ActiveForm);
					ToggleSelect=true;
					this.Focus();
				}
			}

			// close command:
			if(DoClose) { this.Close(); return; }
		
			// user logged out ?
			if(MyGlobal.MyUserClient!=null && MyGlobal.MyUserClient.GetUserName()=="")
			{
				if(MainFrm.DoLogoffClose==1)
				{
					NextLink="RESIEXITAPP";
					this.Close();
				}
				else
				if(MySceneName!="MAIN")
				{
					NextLink="MAIN";
					this.Close();
				}
			}

			// save global variables for restart
			MyGlobal.DoDEFSave();

			// while signal :
			if(MyGlobal.IsNotEmpty(MyScene.CalcWhile))
			{
				if(WhileTimeout < System.DateTime.Now)
				{
					WhileTimeout = System.DateTime.Now.AddMilliseconds(1000);
					ex.EvalExpression(0, MyScene.CalcWhile, ref v, ref s);
				}
			}

			// System Commands :
			if(MyGlobal.IsNotEmpty(MyGlobal.Cfg.SystemCommand))
			{
				if(MyGlobal.Cfg.SystemCommand=="ALMERIA:BRINGTOFRONT")
				{
					NextLink=MyScene.Name;
					this.Activate();
				}
				else
				if(MyGlobal.Cfg.SystemCommand.StartsWith("ALMERIA:GOTOPAGE:"))
				{
					// 17 is the length of "ALMERIA:GOTOPAGE:"; the remainder is the target page name.
					string ps=MyGlobal.Cfg.SystemCommand.Substring(17, MyGlobal.Cfg.SystemCommand.Length-17);
					// Page change sound:
					if(MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
					foreach (NewSceneStruct n in MyGlobal.MyScenes)
					{
						if(n.Name==ps) { NextLink=ps; this.Close(); break; }
					}
				}
				else
				if(MyGlobal.Cfg.SystemCommand.StartsWith("ALMERIA:PLAY:"))
				{
					// 13 is the length of "ALMERIA:PLAY:", and also of "ALMERIA:CALC:".
					string pf=MyGlobal.Cfg.SystemCommand.Substring(13, MyGlobal.Cfg.SystemCommand.Length-13);
					MyGlobal.WAVPlay(pf);
				}
				else
				if(MyGlobal.Cfg.SystemCommand.StartsWith("ALMERIA:CALC:"))
				{
					string pe=MyGlobal.Cfg.SystemCommand.Substring(13, MyGlobal.Cfg.SystemCommand.Length-13);
					ex.EvalExpression(0, pe, ref v, ref s);
				}
				MyGlobal.Cfg.SystemCommand="";
			}

			// screen saver evaluation
			if(MyGlobal.Cfg.IsScreenSaver && AktTime>=MyGlobal.Cfg.ScreenSaverTime)
			{
				timer1.Enabled = false;
				WELDEREN.FImageViewer v2 = new WELDEREN.FImageViewer(0,MyGlobal);
				v2.Add(MyGlobal.Cfg.ScreenSaverPath, MyGlobal.Cfg.ScreenSaverStyleTimeout, MyGlobal.Cfg.ScreenSaverStyle);
				v2.ShowImageViewer();
				v2.Dispose();
				v2=null;
				ScreenSaverReset();
				timer1.Enabled = true;
			}

			// check for save globals
			if(AktTime>GlobalCheck)
			{
				if(MyGlobal.GlobalDirty)
				{
					MyGlobal.SaveGlobals();
					MyGlobal.GlobalDirty=false;
				}
				GlobalCheck = System.DateTime.Now.AddSeconds(10);
			}

			// if the RESI_SCENES.DEF configuration has altered, reload also the visualisation
			if(MyGlobal.CheckConfig())
			{
				timer1.Enabled = false;
				if(xypos==null)
				{
					xypos = new ImageButton(true,false,this,MyGlobal);
					xypos.Size = new System.Drawing.Size(200,30);
					xypos.Location=new System.Drawing.Point(0,0);
					xypos.SetText("Reloading RESI_SCENES...");
					xypos.SetFont("Arial", 8, FontStyle.Regular);
					xypos.Border = true;
					xypos.SetColors(Color.White, Color.Black, Color.White, Color.Black);
					this.Controls.Add(xypos);
					xypos.BringToFront();
					this.Refresh();
				}
				else
				{
					xypos.Size = new System.Drawing.Size(200,30);
					xypos.SetText("Reloading RESI_SCENES...");
					xypos.BringToFront();
					this.Refresh();
				}

				// conditions changed, save global variables for restart init
				MyGlobal.SaveGlobals();
				MyGlobal.LoadConfig();

				if(NextLink!="MAIN") NextLink="MAIN";
				this.Close();
			}

			// back link
			if(MyScene.PageTimeout!=0)
			{
				if(AktTime>=PageTimeout)
				{
					double v3;						// expression evaluation value
					string s3="";					// expression evaluation string
					Expression exLocal3 = new Expression(MyGlobal, MyScene);
					v3=0;

					// Page back sound:
					if(MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);

					// A link that starts with "__" is used literally. Any other link is an
					// expression whose string result is the page name.
					if(!MyScene.LinkBack.StartsWith("__"))
					{
						exLocal3.EvalExpression(0, MyScene.LinkBack, ref v3, ref s3);
						NextLink=s3;
					}
					else
					{
						NextLink=MyScene.LinkBack;
					}
					this.Close();
				}
			}

			// check general list-ss 
			if(MyGlobal.MyGENERALs.Count>0 && AktTime>GeneralCheck)
			{
				for(int iii=0; iii<MyGlobal.MyGENERALs.Count; iii++)
				{
					ex.EvalExpression(0, (string)MyGlobal.MyGENERALs[iii], ref v, ref s);
				}
				GeneralCheck = System.DateTime.Now.AddMilliseconds(1000);
			}

			// update only every x milliseconds :
			if(MyScene.UpdateIntervall!=0)
			{
				if(AktTime < MyScene.NextUpdate)
				{
					this.ResumeLayout();
					return;
				}
				MyScene.NextUpdate = System.DateTime.Now.AddMilliseconds(MyScene.UpdateIntervall);
			}

			this.SuspendLayout();

			// screen needs forced repaint (i.e. during template sort of scene objects)
			if(MyGlobal.Cfg.DoRepaint)
			{
				MyGlobal.Cfg.DoRepaint=false;
				timer1.Enabled = false;

				// on DoRepaint wieder alle Objekte anfassen :
				if(this.Controls!=null)
				{
					for(int i=0; i<this.Controls.Count; i++)
					{
						if(this.Controls[i].GetType()==typeof(WELDEREN.ImageButton))
						{
							MyBtn = (WELDEREN.ImageButton)this.Controls[i];

							// execute onstart :
							ex.EvalExpression(0, MyBtn.entry.OnStart, ref v, ref s);
							
							// visible events :
							if(ex.EvalExpression(0, MyBtn.entry.OnRepaintVisible, ref v, ref s))
							{
								// OnRepaintVisible only acts on a numeric result: non-zero shows
								// the button and zero hides it.
								if(s=="<NAT>")
								{
									if(v!=0) MyBtn.Visible = true; else MyBtn.Visible = false;
								}
							}

							// caption events :
							if(((MyBtn.entry.OnRepaintCaption!=null) && (MyBtn.entry.OnRepaintCaption!="")))
							{
								ex.SetValue(MyBtn.entry.ActualValue, MyBtn.entry.ActualText);
								if(ex.EvalExpression(0, MyBtn.entry.OnRepaintCaption, ref v, ref s))
								{
									if(s=="<NAT>")
									{
										if(MyBtn.entry.ActualValue!=v)
										{
											MyBtn.SetText(v.ToString(MyBtn.entry.DigitFormat));
											MyBtn.entry.ActualValue=v;
											MyBtn.entry.ActualText=v.ToString(MyBtn.entry.DigitFormat);
										}
									}
									else
									{
										if(MyBtn.entry.ActualText!=s)
										{
											MyBtn.entry.ActualText=s;
										}
										MyBtn.SetText(s);
									}
								}
								else
								{
									MyBtn.SetText("ERR");
								}
							}

							// image events :
							if(MyBtn.entry.OnRepaintImage!=null)
							{
								if(MyBtn.entry.OnRepaintImage.StartsWith("L_IMG"))
								{
									bool ok=true;
									int ilist=0;
									int ientr=0;
									// parse list and entry
									WELDEREN.Scanner s2;
									s2=new WELDEREN.Scanner();
									s2.Load(MyBtn.entry.OnRepaintImage.Substring(6, MyBtn.entry.OnRepaintImage.Length-7));
									s2.ScanDelimiter();
									if(!s2.ScanInteger(ref ilist)) ok=false;
									if(!s2.ScanToken(";")) ok=false;
									if(!s2.ScanInteger(ref ientr)) ok=false;
									
									if(ok && ilist>=0 && ilist<MyGlobal.MyLISTs.Count)
									{
										System.Drawing.Image image=null;
										WELDEREN.List list=(List)MyGlobal.MyLISTs[ilist];
										WELDEREN.ImageButton btn =(WELDEREN.ImageButton)this.Controls[i];
										list.getImage(ientr, ref image);
										if(btn.Image!=image) // set only on change
										{
											if(image==null)
											{
												btn.Image = null;
											}
											else
											{
												btn.Image = new Bitmap(image);
											}
										}
									}
								}
								else
								if(MyBtn.entry.OnRepaintImage.StartsWith("L_FAVOURITEIMG"))
								{
									bool ok=true;
									int ilist=0;
									int ientr=0;
									// parse list and entry
									WELDEREN.Scanner s2;
									s2=new WELDEREN.Scanner();
									s2.Load(MyBtn.entry.OnRepaintImage.Substring(15, MyBtn.entry.OnRepaintImage.Length-16));
									s2.ScanDelimiter();
									if(!s2.ScanInteger(ref ilist)) ok=false;
									if(!s2.ScanToken(";")) ok=false;
									if(!s2.ScanInteger(ref ientr)) ok=false;
									
									if(ok && ilist>=0 && ilist<MyGlobal.MyLISTs.Count)
									{
										System.Drawing.Image image=null;
										WELDEREN.List list=(List)MyGlobal.MyLISTs[ilist];
										WELDEREN.ImageButton btn =(WELDEREN.ImageButton)this.Controls[i];

										list.getFavImage(ientr, ref image);
										if(btn.Image!=image) // set only on change
										{
											if(image==null)
											{
												btn.Image = null;
											}
											else
											{
												btn.Image = new Bitmap(image);
											}
										}
									}
								}
								else
								if(ex.EvalExpression(0, MyBtn.entry.OnRepaintImage, ref v, ref s))
								{
									if(s!="<NAT>" && MyBtn.ImageName!=s)
									{
										string file="";
										MyBtn.ImageName=s;
										if(MyBtn.ImageName!="")
										{
                                            file = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + MyBtn.ImageName);
											if(System.IO.File.Exists(file))
											{
												MyBtn.Image = new Bitmap(file);
											}
											else
											{
                                                file = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyBtn.ImageName);
												if(System.IO.File.Exists(file))
												{
													MyBtn.Image = new Bitmap(file);
												}
												else
												{
                                                    file = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyBtn.ImageName);
													if(System.IO.File.Exists(file))
													{
														MyBtn.Image = new Bitmap(file);
													}
													else
													{
														try {
															MyBtn.Image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + MyBtn.ImageName));
														} catch {}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
	            timer1.Enabled = true;
			}
			else
			{
				// current screen draw loop					 
				timer1.Enabled = false;

				if(this.Controls!=null)
				{
					// cycletime control :
					if(FirstRun) CycleTime = System.DateTime.Now.AddMilliseconds(10000);
						else CycleTime = System.DateTime.Now.AddMilliseconds(MyGlobal.Cfg.SceneProcessorTime);

					// The controls are walked in time slices. AktControl persists between ticks,
					// so one pass over a large page can span several ticks. The slice is bounded
					// by CycleTime, which is 10 s on the first run and SceneProcessorTime ms
					// afterwards.
					while(true)
					{
						if(System.DateTime.Now>CycleTime) { timer1.Enabled = true; break; }
						// Reaching the end wraps the index back to 0, so the next slice starts a
						// fresh pass from the first control.
						if(AktControl>= this.Controls.Count) { AktControl=0; timer1.Enabled = true; break; }

						if(this.Controls[AktControl].GetType()==typeof(WELDEREN.ImageButton))
						{
							MyBtn = (WELDEREN.ImageButton)this.Controls[AktControl];

							// On the first pass the cached ActualText and ActualValue are reset.
							// NaN never compares equal to anything, so every numeric expression
							// and caption is treated as changed and written once.
							if(FirstRun)
							{
								MyBtn.entry.ActualText = "";
								MyBtn.entry.ActualValue = Double.NaN;
							}

							bool didit=false;
							// execute onstart :
							if(MyGlobal.IsNotEmpty(MyBtn.entry.OnStart))
							{
								ex.EvalExpression(0, MyBtn.entry.OnStart, ref v, ref s);
							}

							// is graph ? evaluate :
							if(MyGlobal.IsNotEmpty(MyBtn.entry.Graph))
							{
								didit=true;
							}

							// is expression ? evaluate :
							if(MyGlobal.IsNotEmpty(MyBtn.entry.Expression))
							{
								ex.SetValue(MyBtn.entry.ActualValue, MyBtn.entry.ActualText);
								if(ex.EvalExpression(0, MyBtn.entry.Expression, ref v, ref s))
								{
									// The evaluator reports a numeric result by setting s to
									// "<NAT>". Any other s is a text result.
									if(s=="<NAT>") // value is double
									{
										// SetValue is only called when the value changes, so the
										// button is not redrawn for an unchanged reading.
										if(MyBtn.entry.ActualValue != v)
										{
											MyBtn.entry.ActualValue = v;
											MyBtn.SetValue(v);
										}
									}
									else
									{
										if(MyBtn.entry.ActualText != s)
										{
											MyBtn.entry.ActualText = s;
										}
									}
								}
							}

							// is caption ? evaluate :
							if(MyGlobal.IsNotEmpty(MyBtn.entry.Caption))
							{
								ex.SetValue(MyBtn.entry.ActualValue, MyBtn.entry.ActualText);
								if(ex.EvalExpression(0, MyBtn.entry.Caption, ref v, ref s))
								{
									if(s=="<NAT>") // value is double
									{
										// A numeric caption is only formatted and written on
										// change. A text caption below is always written, even
										// when ActualText already matches.
										if(MyBtn.entry.ActualValue!=v)
										{
											MyBtn.SetText(v.ToString(MyBtn.entry.DigitFormat));
											MyBtn.entry.ActualValue=v;
											MyBtn.entry.ActualText=v.ToString(MyBtn.entry.DigitFormat);
										}
									}
									else
									{
										if(MyBtn.entry.ActualText!=s)
										{
											MyBtn.entry.ActualText=s;
										}
										
										MyBtn.SetText(s);
									}
								}
								else
								{
									MyBtn.SetText("ERR");
								}
							}

							// is top caption ? evaluate :
							if(MyGlobal.IsNotEmpty(MyBtn.entry.CaptionTop))
							{
								ex.SetValue(MyBtn.entry.ActualValue, MyBtn.entry.ActualText);
								if(ex.EvalExpression(0, MyBtn.entry.CaptionTop, ref v, ref s))
								{
									if(s=="<NAT>") // value is double
										MyBtn.SetTextTop(v.ToString(MyBtn.entry.DigitFormat));
									else
										MyBtn.SetTextTop(s);
								}
								else
								{
									// A failed CaptionTop or Header evaluation writes "ERR" into
									// the main text, not into the top caption or the header.
									MyBtn.SetText("ERR");
								}
							}

							// is header ? evaluate :
							if(MyGlobal.IsNotEmpty(MyBtn.entry.Header))
							{
								ex.SetValue(MyBtn.entry.ActualValue, MyBtn.entry.ActualText);
								if(ex.EvalExpression(0, MyBtn.entry.Header, ref v, ref s))
								{
									if(s=="<NAT>") // value is double
										MyBtn.SetHeader(v.ToString(MyBtn.entry.DigitFormat));
									else
										MyBtn.SetHeader(s);
								}
								else
								{
									MyBtn.SetText("ERR");
								}
							}

							// is imagechange ? evaluate :
							if(MyGlobal.IsNotEmpty(MyBtn.entry.ImageChange))
							{
								if(MyBtn.entry.ImageChange.StartsWith("L_IMG"))
								{
									bool ok=true;
									int ilist=0;
									int ientr=0;
									// parse list and entry
									WELDEREN.Scanner s2;
									s2=new WELDEREN.Scanner();
									// "L_IMG(list;entry)" is parsed by skipping 6 characters and
									// dropping the last one. For example, "L_IMG(2;5)" yields
									// "2;5", which gives list 2 and entry 5. An index outside
									// MyLISTs is ignored.
									s2.Load(MyBtn.entry.ImageChange.Substring(6, MyBtn.entry.ImageChange.Length-7));
									s2.ScanDelimiter();
									if(!s2.ScanInteger(ref ilist)) ok=false;
									if(!s2.ScanToken(";")) ok=false;
									if(!s2.ScanInteger(ref ientr)) ok=false;
										
									if(ok && ilist>=0 && ilist<MyGlobal.MyLISTs.Count)
									{
										System.Drawing.Image image=null;
										WELDEREN.List list=(List)MyGlobal.MyLISTs[ilist];
										WELDEREN.ImageButton btn =(WELDEREN.ImageButton)this.Controls[AktControl];
										list.getImage(ientr, ref image);
										// The button holds a copy, so the list's image it was
										// copied from is kept in Tag to see a change.
										if(btn.Image!=image && (btn.Tag!=image || image==null)) // set only on change
										{
											btn.Tag=image;
											// The image is copied into a new Bitmap, so the button
											// never shares the list's Image object.
											if(image==null)
											{
												btn.Image = null;
											}
											else
											{
												btn.Image = new Bitmap(image);
											}
											didit=true;
										}
									}
								}
								else
								if(MyBtn.entry.ImageChange.StartsWith("L_FAVOURITEIMG"))
								{
									bool ok=true;
									int ilist=0;
									int ientr=0;
									// parse list and entry
									WELDEREN.Scanner s2;
									s2=new WELDEREN.Scanner();
									// "L_FAVOURITEIMG(list;entry)" is parsed by skipping 15
									// characters, which covers the prefix and the opening
									// parenthesis, and dropping the closing parenthesis.
									s2.Load(MyBtn.entry.ImageChange.Substring(15, MyBtn.entry.ImageChange.Length-16));
									s2.ScanDelimiter();
									if(!s2.ScanInteger(ref ilist)) ok=false;
									if(!s2.ScanToken(";")) ok=false;
									if(!s2.ScanInteger(ref ientr)) ok=false;
										
									if(ok && ilist>=0 && ilist<MyGlobal.MyLISTs.Count)
									{
										System.Drawing.Image image=null;
										WELDEREN.List list=(List)MyGlobal.MyLISTs[ilist];
										WELDEREN.ImageButton btn =(WELDEREN.ImageButton)this.Controls[AktControl];

										list.getFavImage(ientr, ref image);
										if(btn.Image!=image && (btn.Tag!=image || image==null)) // set only on change
										{
											btn.Tag=image;
											if(image==null)
											{
												btn.Image = null;
											}
											else
											{
												btn.Image = new Bitmap(image);
											}
											didit=true;
										}
									}
								}
								else
								if(ex.EvalExpression(0, MyBtn.entry.ImageChange, ref v, ref s))
								{
									// ImageName is stored before the lookup. A name that cannot be
									// found is therefore not searched again until the expression
									// returns a different name.
									if(s!="<NAT>" && MyBtn.ImageName!=s)
									{
										string file="";
										MyBtn.ImageName=s;
										if(MyBtn.ImageName!="")
										{
                                            // The lookup order is SYMBOLS\TV, then SYMBOLS, then
                                            // the STDPATH root, and last an embedded
                                            // "<AssemblyName>.icons.<name>" resource. If no
                                            // resource exists, the image is left unchanged.
                                            file = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + MyBtn.ImageName);
											if(System.IO.File.Exists(file))
											{
												MyBtn.Image = new Bitmap(file);
											}
											else
											{
                                                file = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyBtn.ImageName);
												if(System.IO.File.Exists(file))
												{
													MyBtn.Image = new Bitmap(file);
												}
												else
												{
                                                    file = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyBtn.ImageName);
													if(System.IO.File.Exists(file))
													{
														MyBtn.Image = new Bitmap(file);
													}
													else
													{
														try {
															MyBtn.Image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + MyBtn.ImageName));
														} catch {}
													}
												}
											}
										}
										didit=true;
									}
								}
							}

							// is visible ? evaluate :
							if(MyGlobal.IsNotEmpty(MyBtn.entry.Visible)) 
							{
								// Without RightsView the button is hidden, as in the branch below.
								bool haright=true;
								if(MyGlobal.IsNotEmpty(MyBtn.entry.RightsView))
								{
									haright = MyGlobal.HasRights(MyBtn.entry.RightsView);
								}

								if(haright)
								{
									if(ex.EvalExpression(0, MyBtn.entry.Visible, ref v, ref s))
									{
										if(s=="<NAT>")
										{
											if(v!=0) MyBtn.Visible = true; else MyBtn.Visible = false;
										}
									}
								}
								else
									MyBtn.Visible = false;
							}


							// rights check :
							else if(MyGlobal.IsNotEmpty(MyBtn.entry.RightsView))
							{
								bool haright = MyGlobal.HasRights(MyBtn.entry.RightsView);
								MyBtn.Visible = haright;
							}
							else
								MyBtn.Visible = true;

							// is selected ? evaluate :
							if(MyGlobal.IsNotEmpty(MyBtn.entry.Selected)) 
							{
								if(ex.EvalExpression(0, MyBtn.entry.Selected, ref v, ref s))
								{
									if(s=="<NAT>")
									{
										if(v!=0) MyBtn.SetSelected(true); else MyBtn.SetSelected(false);
									}
								}
							}

							// is select color change ? evaluate :
							if(MyGlobal.IsNotEmpty(MyBtn.entry.SelectedColorChange)) 
							{
								if(ex.EvalExpression(0, MyBtn.entry.SelectedColorChange, ref v, ref s))
								{
									if(s!="<NAT>") // value is string
									{
										System.Drawing.Color c = new System.Drawing.Color();
										c = MyGlobal.ParseColorName(s);
										if(MyBtn.SelectedColor!=c) {MyBtn.SelectedColor=c; didit=true;}
									}
								}
							}
							// is back color change ? evaluate :
							if(MyGlobal.IsNotEmpty(MyBtn.entry.BackColorChange)) 
							{
								if(ex.EvalExpression(0, MyBtn.entry.BackColorChange, ref v, ref s))
								{
									if(s!="<NAT>") // value is string
									{
										System.Drawing.Color c = new System.Drawing.Color();
										c = MyGlobal.ParseColorName(s);
										// A back or fore colour change also overwrites the on and
										// off colours, so the selected and unselected states look
										// the same afterwards.
										if(MyBtn.BackColor!=c)
										{
											MyBtn.BackColor=c;
											MyBtn.OnBackColor=c;
											MyBtn.OffBackColor=c;
											didit=true;
										}
									}
								}
							}
							// is fore color change ? evaluate :
							if(MyGlobal.IsNotEmpty(MyBtn.entry.ForeColorChange)) 
							{
								if(ex.EvalExpression(0, MyBtn.entry.ForeColorChange, ref v, ref s))
								{
									if(s!="<NAT>") // value is string
									{
										System.Drawing.Color c = new System.Drawing.Color();
										c = MyGlobal.ParseColorName(s);
										if(MyBtn.ForeColor!=c)
										{
											MyBtn.ForeColor=c;
											MyBtn.OnForeColor=c;
											MyBtn.OffForeColor=c;
											didit=true;
										}
									}
								}
							}
							// is header color change ? evaluate :
							if(MyGlobal.IsNotEmpty(MyBtn.entry.HeaderColorChange)) 
							{
								if(ex.EvalExpression(0, MyBtn.entry.HeaderColorChange, ref v, ref s))
								{
									if(s!="<NAT>") // value is string
									{
										System.Drawing.Color c = new System.Drawing.Color();
										c = MyGlobal.ParseColorName(s);
										if(MyBtn.HeaderColor!=c) {MyBtn.HeaderColor=c; didit=true;}
									}
								}
							}

							// nur neuzeichnen bei aenderungen :
							if(didit)
							{
								MyBtn.RefreshNow();
							}
						}
						AktControl++;
					}
				}
				else
				{
					// no controls, wait for next tick
					timer1.Enabled = true;
				}
				if(FirstRun==true) FirstRun=false;
			}

			this.ResumeLayout();
		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// HOME Button event
		// *****************************************************************************************************
		public void btnHome_Click(Object sender, System.EventArgs e)
		{
			double v=0;						// expression evaluation value
			string s="";					// expression evaluation string

			if(MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
			MyGlobal.UserTouch();

			if(!MyScene.LinkHome.StartsWith("__"))
			{
				ex.EvalExpression(0, MyScene.LinkHome, ref v, ref s);
				NextLink=s;
			}
			else
			{
				NextLink=MyScene.LinkHome;
			}

			this.Close();
		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// BACK Button event
		// *****************************************************************************************************
		public void btnBack_Click(Object sender, System.EventArgs e)
		{
			double v=0;						// expression evaluation value
			string s="";					// expression evaluation string
			Expression exLocal = new Expression(MyGlobal, MyScene);

			// Page back sound:
			if(MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
			MyGlobal.UserTouch();

			if(!MyScene.LinkBack.StartsWith("__"))
			{
				exLocal.EvalExpression(0, MyScene.LinkBack, ref v, ref s);
				NextLink=s;
			}
			else
			{
				NextLink=MyScene.LinkBack;
			}

			this.Close();
		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// PUSHBUTTON Button event
		// *****************************************************************************************************
		public void btnPushButton_Click(Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			double v=0; string s="";
			bool haright;
			Expression exLocal = new Expression(MyGlobal, MyScene);
			WELDEREN.ImageButton btn = (WELDEREN.ImageButton)sender;
			WELDEREN.NewEntryStruct entry = btn.entry;

			if(MyGlobal.IsNotEmpty(entry.RightsClick))
			{
				haright = MyGlobal.HasRights(entry.RightsClick);
				if(!haright) return;
			}
			if(MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);
			MyGlobal.UserTouch();

			// While the editor selection mode is on, clicks select buttons and no actions run. The
			// sound and UserTouch still happen first.
			if(ToggleSelect) return;

			// For LIST buttons the entry value is set to the clicked row index, cast to int, so
			// the expressions can address that row.
			if(entry.Alignment=="LIST") entry.ActualValue=(int)btn.DblValue; // set array entry-value, for 
																			 // $VALUE=ARRAYVALUE("LIST2", "__GR:#")
																			 // if you click on the array button
			exLocal.SetValue(entry.ActualValue,entry.ActualText); 
			exLocal.EvalExpression(0, entry.OnStart, ref v, ref s);

			if(e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				if(exLocal.EvalExpression(0, entry.OnRightClick, ref v, ref s))
				{
					ScreenSaverReset();
					// A link result closes the scene; IsMinimize only minimises the window.
					if(exLocal.IsLink())
					{
						NextLink=exLocal.GetLinkGoal();
						timer1.Enabled=false;
						this.Close();
					}
					if(exLocal.IsMinimize())
					{
						this.WindowState = FormWindowState.Minimized;
					}
				}
			}

			if(e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				// set expression handling:
				if(exLocal.EvalExpression(0, entry.SetValue, ref v, ref s))
				{
					ScreenSaverReset();
					if(exLocal.IsLink())
					{
						NextLink=exLocal.GetLinkGoal();
						timer1.Enabled=false;
						this.Close();
					}
					if(exLocal.IsMinimize())
					{
						this.WindowState = FormWindowState.Minimized;
					}
				}
			}
		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// RADIOBUTTON Button timer event
		// *****************************************************************************************************
		public void btnRadioButton_Timer(Object sender, System.EventArgs e)
		{
			double v=0; string s="";
			Expression exLocal = new Expression(MyGlobal, MyScene);

			// Set Command sound:
			if(MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);

			if(ToggleSelect) return;

			WELDEREN.ImageButton btn = ((ImageTimer)sender).MyButton;
			WELDEREN.NewEntryStruct entry = btn.entry;
			((ImageTimer)sender).Interval = 500;

			// fast signal processing
			timer1.Enabled=false;

			if(btn.Dn && exLocal.EvalExpression(0, entry.IncDec, ref v, ref s))
			{
				// The step from IncDec is applied to ActualValue and clamped to 0..100. The result
				// is handed to the expressions through SetValue, and ActualValue itself is left
				// unchanged here.
				v=entry.ActualValue-v;
				if(v<0) v=0;
				exLocal.SetValue(v,"");
			}
			if(btn.Up && exLocal.EvalExpression(0, entry.IncDec, ref v, ref s))
			{
				v=entry.ActualValue+v;
				if(v>100) v=100;
				exLocal.SetValue(v,"");
			}
			exLocal.EvalExpression(0, entry.OnStart, ref v, ref s);
			exLocal.EvalExpression(0, entry.SetValue, ref v, ref s);
			timer1.Enabled=true;

			ScreenSaverReset();
		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// SLIDERBUTTON Button timer event
		// *****************************************************************************************************
		public void btnSliderButton_Timer(Object sender, System.EventArgs e)
		{
			double v=0,was; string s="";
			Expression exLocal = new Expression(MyGlobal, MyScene);

			// Set Command sound:
			if(MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);

			if(ToggleSelect) return;

			WELDEREN.ImageButton btn = ((ImageTimer)sender).MyButton;
			((ImageTimer)sender).Interval = 500;

			// fast signal processing
			timer1.Enabled=false;

			if(btn.Up)
			{
				WELDEREN.NewEntryStruct entry = btn.entry;
				if(exLocal.EvalExpression(0, entry.IncDec, ref v, ref s))
				{
					was=entry.ActualValue;
					v=entry.ActualValue+v;
					if(v>100) v=100;
					// SetValue only runs when the clamped value actually moved, so holding at a
					// limit sends nothing.
					if(v!=was)
					{
						// ActualValue nachfuehren :
						WELDEREN.NewEntryStruct btn3 = ((ImageTimer)sender).MyButton.entry;
						exLocal.SetValue(v,"");
						btn3.ActualValue=v;
						((ImageTimer)sender).MyButton.entry=btn3;

						// set handling
						exLocal.EvalExpression(0, entry.OnStart, ref v, ref s);
						exLocal.EvalExpression(0, entry.SetValue, ref v, ref s);
					}
				}
			}
			else if(btn.Dn)
			{
				WELDEREN.NewEntryStruct entry = btn.entry;
				if(exLocal.EvalExpression(0, entry.IncDec, ref v, ref s))
				{
					was=entry.ActualValue;
					v=entry.ActualValue-v;
					if(v<0) v=0;
					if(v!=was)
					{
						// ActualValue nachfuehren :
						WELDEREN.NewEntryStruct btn3 = ((ImageTimer)sender).MyButton.entry;
						exLocal.SetValue(v,"");
						btn3.ActualValue=v;
						((ImageTimer)sender).MyButton.entry=btn3;

						// set handling
						exLocal.EvalExpression(0, entry.OnStart, ref v, ref s);
						exLocal.EvalExpression(0, entry.SetValue, ref v, ref s);
					}
				}
			}
			else
			{
				WELDEREN.NewEntryStruct entry = btn.entry;

				// With neither Up nor Dn held, the dragged slider position is taken over and the
				// action repeats every 100 ms.
				v=btn.DblValue;

				// ActualValue nachfuehren :
				WELDEREN.NewEntryStruct btn3 = ((ImageTimer)sender).MyButton.entry;
				exLocal.SetValue(v,"");
				btn3.ActualValue=v;
				((ImageTimer)sender).MyButton.entry=btn3;

				// set handling
				exLocal.EvalExpression(0, entry.OnStart, ref v, ref s);
				exLocal.EvalExpression(0, entry.SetValue, ref v, ref s);
				((ImageTimer)sender).Interval = 100;
			}
			timer1.Enabled=true;

			ScreenSaverReset();
		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// SLIDER1BUTTON Button timer event
		// *****************************************************************************************************
		public void btnSlider1Button_Timer(Object sender, System.EventArgs e)
		{
			double v=0,was; string s="";
			Expression exLocal = new Expression(MyGlobal, MyScene);

			// Set Command sound:
			if(MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);

			if(ToggleSelect) return;

			WELDEREN.ImageButton btn = ((ImageTimer)sender).MyButton;
			((ImageTimer)sender).Interval = 500;

			// fast signal processing
			timer1.Enabled=false;

			if(btn.Up)
			{
				WELDEREN.NewEntryStruct entry = btn.entry;
				if(exLocal.EvalExpression(0, entry.IncDec, ref v, ref s))
				{
					was=entry.ActualValue;
					v=entry.ActualValue+v;
					if(v>100) v=100;
					if(v!=was)
					{
						// ActualValue nachfuehren :
						WELDEREN.NewEntryStruct btn3 = ((ImageTimer)sender).MyButton.entry;
						exLocal.SetValue(v,"");
						btn3.ActualValue=v;
						((ImageTimer)sender).MyButton.entry=btn3;

						// set handling
						exLocal.EvalExpression(0, entry.OnStart, ref v, ref s);
						exLocal.EvalExpression(0, entry.SetValue, ref v, ref s);
					}
				}
			}
			else if(btn.Dn)
			{
				WELDEREN.NewEntryStruct entry = btn.entry;
				if(exLocal.EvalExpression(0, entry.IncDec, ref v, ref s))
				{
					was=entry.ActualValue;
					v=entry.ActualValue-v;
					if(v<0) v=0;
					if(v!=was)
					{
						// ActualValue nachfuehren :
						WELDEREN.NewEntryStruct btn3 = ((ImageTimer)sender).MyButton.entry;
						exLocal.SetValue(v,"");
						btn3.ActualValue=v;
						((ImageTimer)sender).MyButton.entry=btn3;

						// set handling
						exLocal.EvalExpression(0, entry.OnStart, ref v, ref s);
						exLocal.EvalExpression(0, entry.SetValue, ref v, ref s);
					}
				}
			}
			else
			{
				WELDEREN.NewEntryStruct entry = btn.entry;
				v=btn.DblValue;

				// ActualValue nachfuehren :
				WELDEREN.NewEntryStruct btn3 = ((ImageTimer)sender).MyButton.entry;
				exLocal.SetValue(v,"");
				btn3.ActualValue=v;
				((ImageTimer)sender).MyButton.entry=btn3;

				// set handling
				exLocal.EvalExpression(0, entry.OnStart, ref v, ref s);
				exLocal.EvalExpression(0, entry.SetValue, ref v, ref s);
				((ImageTimer)sender).Interval = 100;
			}
			timer1.Enabled=true;

			ScreenSaverReset();
		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// UPDOWNButton Button timer event
		// *****************************************************************************************************
		public void btnUpDownButton_Timer(Object sender, System.EventArgs e)
		{
			double v=0; string s="";
			Expression exLocal = new Expression(MyGlobal, MyScene);

			// Set Command sound:
			if(MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);

			if(ToggleSelect) return;

			WELDEREN.ImageButton btn = ((ImageTimer)sender).MyButton;
			((ImageTimer)sender).Interval = 500;

			// fast signal processing
			timer1.Enabled=false;

			if(btn.Up)
			{
				WELDEREN.NewEntryStruct entry = btn.entry;

				exLocal.EvalExpression(0, entry.OnStart, ref v, ref s);
				if(exLocal.EvalExpression(0, entry.SetValueUp, ref v, ref s))
				{
					WELDEREN.NewEntryStruct btn3 = ((ImageTimer)sender).MyButton.entry;
					btn3.ActualValue=v;
					((ImageTimer)sender).MyButton.entry=btn3;
				}
			}
			if(btn.Dn)
			{
				WELDEREN.NewEntryStruct entry = btn.entry;

				exLocal.EvalExpression(0, entry.OnStart, ref v, ref s);
				if(exLocal.EvalExpression(0, entry.SetValueDown, ref v, ref s))
				{
					WELDEREN.NewEntryStruct btn3 = ((ImageTimer)sender).MyButton.entry;
					btn3.ActualValue=v;
					((ImageTimer)sender).MyButton.entry=btn3;
				}
			}

			timer1.Enabled=true;

			ScreenSaverReset();
		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// UPDOWNButton Button up event
		// *****************************************************************************************************
		public void btnUpDownButton_End(Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			double v=0;string s="";
			Expression exLocal = new Expression(MyGlobal, MyScene);

			// Set Command sound:
			if(MyGlobal.Cfg.DoClick) MyGlobal.WAVPlay(MyGlobal.Cfg.ClickSound);

			if(ToggleSelect) return;

			WELDEREN.ImageButton btn = (WELDEREN.ImageButton)sender;
			WELDEREN.NewEntryStruct entry = btn.entry;

			// fast signal processing
			timer1.Enabled=false;

			exLocal.EvalExpression(0, entry.OnStart, ref v, ref s);
			if(exLocal.EvalExpression(0, entry.SetValue, ref v, ref s))
			{
				entry.ActualValue=v;
				((WELDEREN.ImageButton)sender).entry=entry;
			}

			// NextUpdate is moved to now so the next tick refreshes the page without waiting for
			// UpdateIntervall.
			MyScene.NextUpdate = System.DateTime.Now;

			timer1.Enabled=true;

		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// SCREEN RESIZE Events :
		// *****************************************************************************************************
		private void Scene_Resize(object sender, System.EventArgs e)
		{
			int w,h,l,t,ox,oy;

			l = Screen.PrimaryScreen.WorkingArea.Left;
			t = Screen.PrimaryScreen.WorkingArea.Top;
			w = Screen.PrimaryScreen.WorkingArea.Width;
			h = Screen.PrimaryScreen.WorkingArea.Height;

			ox=0;
			oy=0;

			// The layout is limited to 1280x1024. Extra space is split evenly as an offset; for
			// example, a width of 1920 gives OX = 320.
			if(w>=1280) { ox = (w-1280)/2; w=1280; }
			if(h>=1024) { oy = (h-1024)/2; h=1024; }

			if(w!=MyGlobal.Cfg.X || h!=MyGlobal.Cfg.Y || l!=MyGlobal.Cfg.L || t!=MyGlobal.Cfg.T)
			{
				MyGlobal.Cfg.X=w;
				MyGlobal.Cfg.Y=h;
				MyGlobal.Cfg.L=l;
				MyGlobal.Cfg.T=t;
				MyGlobal.Cfg.OX=ox;
				MyGlobal.Cfg.OY=oy;
			}
			this.Refresh();
		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// KeyboardHandler
		// *****************************************************************************************************
		public void Scene_KeyDown(object sender,System.Windows.Forms.KeyEventArgs e)
		{
			MyGlobal.UserTouch();

			// F1: bring editor to front
			if(e.KeyCode==System.Windows.Forms.Keys.F1)
			{
				if(MyGlobal.MyEditor!=null)
				{
					MyGlobal.MyEditor.BringToFront();
				}
				return; // editor will close on screen change
			}

			// F12: toggle editor
			if(e.KeyCode==System.Windows.Forms.Keys.F12 && MainFrm.DoEdit==1)
			{
				if(MyGlobal.MyEditor==null)
				{
					MyGlobal.MyEditor = new VIS_EDITOR(MyGlobal, MySceneName);
					MyGlobal.MyEditor.TopMost = true;
					MyGlobal.MyEditor.Show(Form.ActiveForm);
					if(actbtn!=null) actbtn.SetSelected(false);
					ToggleSelect=true;
					actbtn=null;
					this.Focus();
				}
				else
				{
					// set link at highest priority :
					NextLink = MainFrm.ActualScene.MySceneName;
					MyGlobal.MyEditor.Close();
					MyGlobal.MyEditor = null; // editor entfernen
					ToggleSelect=false;
					if(actbtn!=null) actbtn.SetSelected(false);
					actbtn=null;
					this.Focus();
				}
				return;
			}
			// F11: reload scene from file:
			if(e.KeyCode==System.Windows.Forms.Keys.F11)
			{
				// MyLink is read before LoadConfig so the same page is reopened after the reload.
				string s = MyGlobal.MyLink;
				MyGlobal.LoadConfig();
				NextLink = s;
				this.Close();
				return;
			}

			// F2: restore button position from its entry :
			if(e.KeyCode==System.Windows.Forms.Keys.F2)
			{
				if(actbtn!=null)
				{
					WELDEREN.NewEntryStruct btn = actbtn.entry;
					// The stored geometry is only restored when all four values are non-zero.
					if(btn.l!=0 && btn.t!=0 && btn.w!=0 && btn.h!=0)
					{
						actbtn.Left=btn.l;
						actbtn.Top=btn.t;
						actbtn.Width=btn.w;
						actbtn.Height=btn.h;
						SceneUpdateAll(actbtn);
					}
				}
			}

			//
			// GRID-Button-positioning:
			//	J/K : left
			//	I/M : top
			//	D/S : width
			//	E/X : height
			//	Shift : x10
			//
			if(e.KeyCode==System.Windows.Forms.Keys.J)
			{
				if(actbtn!=null)
				{
					actbtn.Left-= e.Shift ? 10 : 1;
					actbtn.RefreshNow();
					SceneUpdateAll(actbtn);
				}
			}
			if(e.KeyCode==System.Windows.Forms.Keys.K)
			{
				if(actbtn!=null)
				{
					actbtn.Left+= e.Shift ? 10 : 1;
					actbtn.RefreshNow();
					SceneUpdateAll(actbtn);
				}
			}
			if(e.KeyCode==System.Windows.Forms.Keys.I)
			{
				if(actbtn!=null)
				{
					actbtn.Top-= e.Shift ? 10 : 1;
					actbtn.RefreshNow();
					SceneUpdateAll(actbtn);
				}
			}
			if(e.KeyCode==System.Windows.Forms.Keys.M)
			{
				if(actbtn!=null)
				{
					actbtn.Top+= e.Shift ? 10 : 1;
					actbtn.RefreshNow();
					SceneUpdateAll(actbtn);
				}
			}
			if(e.KeyCode==System.Windows.Forms.Keys.D)
			{
				if(actbtn!=null)
				{
					actbtn.Width+= e.Shift ? 10 : 1;
					actbtn.RefreshNow();
					SceneUpdateAll(actbtn);
				}
			}
			if(e.KeyCode==System.Windows.Forms.Keys.S)
			{
				if(actbtn!=null)
				{
					actbtn.Width-= e.Shift ? 10 : 1;
					actbtn.RefreshNow();
					SceneUpdateAll(actbtn);
				}
			}
			if(e.KeyCode==System.Windows.Forms.Keys.E)
			{
				if(actbtn!=null)
				{
					actbtn.Height-= e.Shift ? 10 : 1;
					actbtn.RefreshNow();
					SceneUpdateAll(actbtn);
				}
			}
			if(e.KeyCode==System.Windows.Forms.Keys.X)
			{
				if(actbtn!=null)
				{
					actbtn.Height+= e.Shift ? 10 : 1;
					actbtn.RefreshNow();
					SceneUpdateAll(actbtn);
				}
			}

			// ESCAPE = aktionback :
			if(e.KeyCode==System.Windows.Forms.Keys.Escape)
			{
				double v=0;
				string s="";

				// An empty LinkBack, or a literal "\"\"", disables Escape.
				if(MyScene.LinkBack!="" && MyScene.LinkBack!="\"\"")
				{
					if(!MyScene.LinkBack.StartsWith("__"))
					{
						ex.EvalExpression(0, MyScene.LinkBack, ref v, ref s);
						NextLink=s;
					}
					else
					{
						NextLink=MyScene.LinkBack;
					}
					this.ResumeLayout();
					this.Close();
					return;
				}
			}

			// Return / Backspace = btnhome :
			if(e.KeyCode==System.Windows.Forms.Keys.Return || e.KeyCode==System.Windows.Forms.Keys.Back)
			{
				double v=0; string s="";

				if(MyScene.LinkHome!="" && MyScene.LinkHome!="\"\"")
				{
					if(!MyScene.LinkHome.StartsWith("__"))
					{
						ex.EvalExpression(0, MyScene.LinkHome, ref v, ref s);
						NextLink=s;
					}
					else
					{
						NextLink=MyScene.LinkHome;
					}
					this.ResumeLayout();
					this.Close();
					return;
				}
			}

			// Exit Application :
			if(e.KeyCode==System.Windows.Forms.Keys.Q)
			{
				NextLink = "RESIENDAPP";
				this.ResumeLayout();
				this.Close();
				return;
			}

			// Menu : Select Entry
			if(e.KeyCode>=Keys.D1 && e.KeyCode<=Keys.D5)
			{
				string entry="";
				if(MyScene.Template=="UBIQ230.MENU.1COL")
				{
					switch(e.KeyCode)
					{
						case System.Windows.Forms.Keys.D1: entry = "AA"; break;
						case System.Windows.Forms.Keys.D2: entry = "AB"; break;
						case System.Windows.Forms.Keys.D3: entry = "AC"; break;
						case System.Windows.Forms.Keys.D4: entry = "AD"; break;
						case System.Windows.Forms.Keys.D5: entry = "AE"; break;
					}
				}
				else
				{
					switch(e.KeyCode)
					{
						case System.Windows.Forms.Keys.D1: entry = "AD"; break;
						case System.Windows.Forms.Keys.D2: entry = "AH"; break;
						case System.Windows.Forms.Keys.D3: entry = "AL"; break;
						case System.Windows.Forms.Keys.D4: entry = "AP"; break;
						case System.Windows.Forms.Keys.D5: entry = "AT"; break;
					}
				}
				// try to find the entry:
				foreach(System.Windows.Forms.Control c in Controls)
				{
					if(c.GetType()==typeof(WELDEREN.ImageButton))
					{
						WELDEREN.ImageButton btn = (WELDEREN.ImageButton)c;
						WELDEREN.NewEntryStruct entrystruct = btn.entry;
						if(entrystruct.Name==entry)
						{
							if(entrystruct.Typ == NewEntryTypes.ET_PUSHBUTTON1 || entrystruct.Typ == NewEntryTypes.ET_PUSHBUTTON
							 || entrystruct.Typ == NewEntryTypes.ET_SLIDERBUTTON || entrystruct.Typ == NewEntryTypes.ET_LIST 
							 || entrystruct.Typ == NewEntryTypes.ET_INVISIBLE || entrystruct.Typ == NewEntryTypes.ET_FRAME)
							{
								double v=0;						// expression evaluation value
								string s="";					// expression evaluation string
								Expression exLocal = new Expression(MyGlobal, MyScene);
								exLocal.SetValue(entrystruct.ActualValue,entrystruct.ActualText);
								exLocal.EvalExpression(0, entrystruct.OnStart, ref v, ref s);

								if(exLocal.EvalExpression(0, entrystruct.SetValue, ref v, ref s))
								{
									ScreenSaverReset();
									if(exLocal.IsLink())
									{
										NextLink=exLocal.GetLinkGoal();
										this.ResumeLayout();
										this.Close();
									}
								}
							}
						}
					}
				}
			}
		}
		// *****************************************************************************************************

		// *****************************************************************************************************
		// update editor position in status textbox :
		// *****************************************************************************************************
		public void SceneUpdatePosition(int x, int y)
		{
			if(ToggleSelect) { return; }
			if(MyGlobal.MyEditor!=null)
			{
				MyGlobal.MyEditor.SetStatus("X:"+x.ToString()+",Y:"+y.ToString());
			}
		}
		// *****************************************************************************************************
		// update complete editor info in status textbox :
		// *****************************************************************************************************
		public void SceneUpdateAll(WELDEREN.ImageButton ib)
		{
			WELDEREN.NewEntryStruct entry = ib.entry;
			if(MyGlobal.MyEditor!=null)
			{
				MyGlobal.MyEditor.SetStatus("X:"+ib.Left.ToString()+
										  ",Y:"+ib.Top.ToString()+
										  ",W:"+ib.Width.ToString()+
										  ",H:"+ib.Height.ToString()+
										  ",NAME:"+entry.OriginalName);
				MyGlobal.MyEditor.SetNewPosition(ib.Left, ib.Top, ib.Width, ib.Height);
			}
		}
		// *****************************************************************************************************
		public void Scene_MouseMove(object sender,System.Windows.Forms.MouseEventArgs e)
		{
			SceneUpdatePosition(e.X,e.Y); 
		}
		// *****************************************************************************************************

		private void Scene_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// A close without a target, for example by the window's own close, ends the
			// application.
			if(NextLink=="__UNDEF__")
			{
				NextLink="RESIEXITAPP";
			}
			MyGlobal.DoShowCursor(false);
			timer1.Enabled = false;
		}

	}
}
