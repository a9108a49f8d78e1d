using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WELDEREN
    {
    public class MainFrm : System.Windows.Forms.Form
        {

        #region Members
        private IContainer components;
        #endregion

        #region Windows Code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
            {
            // Releases the component container only on an explicit Dispose, not on the finalizer
            // path, then lets the base form release its own handles.
            if (disposing && (components != null))
                {
                components.Dispose();
                }
            base.Dispose(disposing);
            }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
            {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrm));
            this.SuspendLayout();
            // 
            // MainFrm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(120, 110);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MainFrm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closed += new System.EventHandler(this.MainFrm_Closed);
            this.Load += new System.EventHandler(this.MainFrm_Load);
            this.Resize += new System.EventHandler(this.MainFrm_Resize);
            this.ResumeLayout(false);

            }
        #endregion

        /// <summary>
        /// Screen position taken from the LEFT: and TOP: arguments; each stays -1 unless that
        /// argument is given.
        /// </summary>
        public static int NewLeft = -1; // New Position when starting up scene as server has been chosen
        public static int NewTop = -1; // New Position when starting up scene as server has been chosen
        /// <summary>
        /// Set from the CFG: and PATH: arguments with their original case; NewPath also becomes
        /// Global.STDPATH in the constructor.
        /// </summary>
        public static string NewConfig = ""; // New Config when starting up scene as server has been chosen
        public static string NewPath = ""; // New Path when starting up scene as server has been chosen
        /// <summary>
        /// Set from the TITLE:, HEADER:, TEXT1: and TEXT2: arguments; "none" remains when the
        /// argument is absent.
        /// </summary>
        public static string NewTitle = "none"; // New Title when starting up scene as server has been chosen
        public static string NewHeader = "none"; // New Header when starting up scene as server has been chosen
        public static string NewText1 = "none"; // New Text when starting up scene as server has been chosen
        public static string NewText2 = "none"; // New Text when starting up scene as server has been chosen
        public static bool NewOnTop = false; // make main form top most
        /// <summary>
        /// 0 for a normal run, 1 after COMPILE, 2 after COMPILESTRICT; when both are given the
        /// later argument wins because the arguments are applied in order.
        /// </summary>
        public static int DoCompile = 0; // Start in Compile mode...
        public static int DoEdit = 0; // Start in Edit mode...
        /// <summary>
        /// Set to 1 by any CMD: argument, even one that splits into the wrong number of parts, in
        /// which case DoSpecialCommand stays empty.
        /// </summary>
        public static int DoSpecial = 0; // Start in Special initialisation mode... 
        public static int DoLogoffClose = 0; // when all sessions are closed on LOGOFF, then shutdown as well
        /// <summary>
        /// Set by EXITSCENE; the scene loop then closes the form after the first scene that ends
        /// normally.
        /// </summary>
        public static int DoSceneExit = 0; // when current scene is SCENE_EXIT
        public static string DoSpecialCommand = ""; // Command when Doing Special
        public static string DoSpecialArgument = ""; // Commands Argument when Doing Special

        /// <summary>
        /// Set by NOSTARTSCREEN; when true, Load creates neither ibCopyright nor ibStatus, so
        /// SetStatus must not touch ibStatus.
        /// </summary>
        static bool NoStartScreen=false;

        /// <summary>
        /// Writes the message to the console with an INFO: prefix and, when the start screen
        /// exists, into the status strip. MyForm is refreshed in every case so the text appears
        /// while Load is still busy. MyForm is null until Load runs, so a call made before then
        /// throws.
        /// </summary>
        public static void SetStatus(string AString)
            {
            Console.WriteLine("INFO:"+AString);
            if (NoStartScreen == false)
                {
                ibStatus.SetText(AString);
                MyForm.Refresh();
                }
            MyForm.Refresh();
            }

        /// <summary>
        /// Static so that the static SetStatus can reach it; created in Load only when the start
        /// screen is shown.
        /// </summary>
        static ImageButton ibStatus;
        ImageButton ibCopyright;
        private Global MyGlobal;
        /// <summary>
        /// The running main form, assigned at the top of Load for use by SetStatus.
        /// </summary>
        private static Form MyForm;

        public static Point EditorLocation = new Point(3,0);

        /// <summary>
        /// Parses Program.MyArgs before the form is built. Keywords are matched on an uppercased
        /// copy, but values after a prefix are cut from the original argument, so their case
        /// survives: Scene:Kitchen sets MyLink to Kitchen.
        /// </summary>
        public MainFrm()
            {
            this.DoubleBuffered = true;

            MyGlobal = new Global();
            // Without a SCENE: argument the loop starts at MAIN, and a back link taken before any
            // navigation also stays on MAIN.
            MyGlobal.MyCalc = "";
            MyGlobal.MyLink = "MAIN";
            MyGlobal.OldLink = "MAIN";

            for (int i = 0; i < Program.MyArgs.Length; i++)
                {
                if (Program.MyArgs[i].ToUpper() == "COMPILE") DoCompile = 1;
                if (Program.MyArgs[i].ToUpper() == "EDIT") DoEdit = 1;
                if (Program.MyArgs[i].ToUpper() == "CLOSEONLOGOFF") DoLogoffClose = 1;
                if (Program.MyArgs[i].ToUpper() == "EXITSCENE") DoSceneExit = 1;
                // Drops the five-character CALC: prefix and turns single quotes into double
                // quotes, so CALC:X='a' yields X="a" in MyCalc.
                if (Program.MyArgs[i].ToUpper().StartsWith("CALC:")) 
                    {MyGlobal.MyCalc = Program.MyArgs[i].Substring(5, Program.MyArgs[i].Length-5); MyGlobal.MyCalc = MyGlobal.MyCalc.Replace (@"'", "\""); }
                if (Program.MyArgs[i].ToUpper().StartsWith("SCENE:")) 
                    MyGlobal.MyLink = Program.MyArgs[i].Substring(6, Program.MyArgs[i].Length - 6);
                else
                if (Program.MyArgs[i].ToUpper().StartsWith("CMD:")) 
                    {
                    DoSpecial = 1; // Do special tasks
                    DoSpecialCommand = "";
                    DoSpecialArgument = "";
                    // The whole argument is uppercased before splitting on colons, so the command
                    // and its argument are stored in upper case; cmd:k:foo gives the tokens CMD, K
                    // and FOO, hence the command KNX and the argument FOO.
                    string Upper = Program.MyArgs[i].ToUpper();
                    string[] Tokens = Upper.Split(new char[] {':'});
                    if ((Tokens.Length == 2)||(Tokens.Length == 3))				
                        {
                        DoSpecialCommand = Tokens[1];
                        if (Tokens.Length == 3) DoSpecialArgument = Tokens[2]; else DoSpecialArgument = "";
                        // Short aliases are turned into the full command names; any other command
                        // is kept as given.
                        if ((DoSpecialCommand == "SCENES")||(DoSpecialCommand == "SC")) {DoSpecialCommand = "SCENES"; Console.WriteLine("WELDEREN:Searching for SCENES..."); }
                        if ((DoSpecialCommand == "KNX")||(DoSpecialCommand == "K")) {DoSpecialCommand = "KNX" ; Console.WriteLine("WELDEREN:Searching for KNX ..."); }
                        if ((DoSpecialCommand == "CONSTS")||(DoSpecialCommand == "C")) {DoSpecialCommand = "CONSTS"; Console.WriteLine("WELDEREN:Searching for constants ..."); }
                        if ((DoSpecialCommand == "DEFS")||(DoSpecialCommand == "D")) {DoSpecialCommand = "DEFS" ; Console.WriteLine("WELDEREN:Searching for definitions ..."); }
                        if ((DoSpecialCommand == "GLOBALS")||(DoSpecialCommand == "G")) {DoSpecialCommand = "GLOBALS" ; Console.WriteLine("WELDEREN:Searching for globals ..."); }
                        if ((DoSpecialCommand == "IMG")||(DoSpecialCommand == "I")) {DoSpecialCommand = "IMG" ; Console.WriteLine("WELDEREN:Searching for image files ..."); }
                        }

                    }
            
                if (Program.MyArgs[i].ToUpper() == "COMPILESTRICT") DoCompile = 2;

                if (Program.MyArgs[i].ToUpper() == "NOSTARTSCREEN") NoStartScreen = true;

                if (Program.MyArgs[i].ToUpper() == "ONTOP") NewOnTop = true;

                // Convert.ToInt32 throws a FormatException for a non-numeric value such as
                // LEFT:abc, and that exception escapes the constructor.
                if (Program.MyArgs[i].ToUpper().StartsWith("LEFT:")) NewLeft = Convert.ToInt32(Program.MyArgs[i].Substring(5, Program.MyArgs[i].Length-5));
                if (Program.MyArgs[i].ToUpper().StartsWith("TOP:")) NewTop = Convert.ToInt32(Program.MyArgs[i].Substring(4, Program.MyArgs[i].Length-4));
                if (Program.MyArgs[i].ToUpper().StartsWith("CFG:")) NewConfig = Program.MyArgs[i].Substring(4, Program.MyArgs[i].Length-4);
                if (Program.MyArgs[i].ToUpper().StartsWith("PATH:")) NewPath = Program.MyArgs[i].Substring(5, Program.MyArgs[i].Length-5);
                if (Program.MyArgs[i].ToUpper().StartsWith("TITLE:")) NewTitle = Program.MyArgs[i].Substring(6, Program.MyArgs[i].Length-6);
                if (Program.MyArgs[i].ToUpper().StartsWith("HEADER:")) NewHeader = Program.MyArgs[i].Substring(7, Program.MyArgs[i].Length-7);
                if (Program.MyArgs[i].ToUpper().StartsWith("TEXT1:")) NewText1 = Program.MyArgs[i].Substring(6, Program.MyArgs[i].Length-6);
                if (Program.MyArgs[i].ToUpper().StartsWith("TEXT2:")) NewText2 = Program.MyArgs[i].Substring(6, Program.MyArgs[i].Length-6);
                }
            // Adds a trailing directory separator when it is missing, so C:\data becomes C:\data\
            // on Windows while C:\data\ is kept as it is.
            if (NewPath != "") MyGlobal.STDPATH = NewPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? NewPath : NewPath + Path.DirectorySeparatorChar;


            // The primary screen's working area, which excludes the taskbar, serves as the screen
            // size in the configuration; both borders are zero.
            MyGlobal.Cfg.ScreenX = Screen.PrimaryScreen.WorkingArea.Width;
            MyGlobal.Cfg.ScreenY = Screen.PrimaryScreen.WorkingArea.Height;
            MyGlobal.Cfg.ScreenBorderX = 0;
            MyGlobal.Cfg.ScreenBorderY = 0;
            ActualScene = null;

            // Runs after parsing, so the form settings (maximized, borderless, black) are applied
            // on top of an already configured Global.
            InitializeComponent();

            }


        /// <summary>
        /// The scene currently executing, or null before the first scene and between scenes.
        /// </summary>
        public static Scene ActualScene;

        /// <summary>
        /// Runs the whole application: the scene loop below does not return until the form is being
        /// closed, so this handler stays active for the lifetime of the program.
        /// </summary>
        private void MainFrm_Load(object sender, System.EventArgs e)
            {

            // Must come first, because every SetStatus call below refreshes MyForm.
            MyForm = this;

            ForeColor = Color.White;
            BackColor = Color.Black;

            if (NoStartScreen == false)
                {

                // Compile and special modes get a small centered window; on a 1920 by 1040 working
                // area it sits at 760, 420 with a size of 400 by 200.
                if (DoCompile != 0)
                    {
                    Text = "ALMERIA-SCADA-2D Compiler";
                    Left = (Screen.PrimaryScreen.WorkingArea.Width-400)/2;
                    Top = (Screen.PrimaryScreen.WorkingArea.Height-200)/2;
                    Width = 400;
                    Height = 200;                
                    }
                else
                    if (DoSpecial != 0)
                        {
                        Text = "ALMERIA-SCADA-2D Compiler";
                        Left = (Screen.PrimaryScreen.WorkingArea.Width-400)/2;
                        Top = (Screen.PrimaryScreen.WorkingArea.Height-200)/2;
                        Width = 400;
                        Height = 200;                
                        }
                    else 
                        {
                        // A normal run covers the entire working area.
                        Text = "ALMERIA-SCADA-2D";
                        Left = Screen.PrimaryScreen.WorkingArea.Left;
                        Top = Screen.PrimaryScreen.WorkingArea.Top;
                        Width = Screen.PrimaryScreen.WorkingArea.Width;
                        Height = Screen.PrimaryScreen.WorkingArea.Height; 
                        }
                ibCopyright = new ImageButton(false, false, null, MyGlobal);
                ibCopyright.Parent = this; // do not move
                ibCopyright.Size = new Size(Width-4, 50);
                ibCopyright.Location = new Point(2, Height-50);
                ibCopyright.Text = "(C) 2007,2021 Copyright by ALMERIA\nwww.vendor.example\nAll rights reserved.";
                ibCopyright.SetFont("Arial", 8.0f, FontStyle.Regular);
                ibCopyright.Border = false; 
                ibCopyright.SetBorder(0,0);
                ibCopyright.ImageAlign = "center";
                ibCopyright.SetColors(Color.White, Color.Black, Color.White, Color.Black);
                Controls.Add(ibCopyright);
                // Showing and refreshing here makes the start screen visible while the loading
                // below runs synchronously on this thread.
                Visible = true;
                Refresh();
                ibStatus = new ImageButton(false, false, null, MyGlobal);
                ibStatus.Parent = this; // do not move
                ibStatus.Size = new Size(Width-4, 10);
                ibStatus.Location = new Point(2, Height-60);
                ibStatus.Text = "Starting system...";
                ibStatus.SetFont("Arial", 8.0f, FontStyle.Regular);
                ibStatus.Border = false; 
                ibStatus.SetBorder(0,0);
                ibStatus.ImageAlign = "center";
                ibStatus.SetColors(Color.White, Color.Black, Color.White, Color.Black);
                Controls.Add(ibStatus);
                Visible = true;
                Refresh();
                }


            // init Global
            MyGlobal.Cfg.Language = "GERMAN";
            // Every server, scene and list collection starts empty here, before the configuration
            // is scanned.
            MyGlobal.MyWINAMPServers = new ArrayList();
            MyGlobal.MyHTTPServers = new ArrayList();
            MyGlobal.MyDBXServers = new ArrayList();
            MyGlobal.MyMBTCPServers = new ArrayList();
            MyGlobal.MyKNXServers = new ArrayList();
            MyGlobal.MyASCIIServers = new ArrayList();
            MyGlobal.MyMBRTUServers = new ArrayList();
            MyGlobal.MyRELUXServers = new ArrayList();
            MyGlobal.MyTXTServers = new ArrayList();
            MyGlobal.MyZIGBEEServers = new ArrayList();
            MyGlobal.MyEMAILServers = new ArrayList();
            MyGlobal.MyFILEServers = new ArrayList();
            MyGlobal.MyScenes = new ArrayList();
            MyGlobal.MyLISTs = new ArrayList();
            MyGlobal.MyMODBUSServer = null;
            MyGlobal.MyTextServer = null;
            MyGlobal.MyINITs = new ArrayList();
            MyGlobal.MyGENERALs = new ArrayList();
            MyGlobal.Cfg.AssemblyName = "WELDEREN"; // look for this in standard folders...


            // Global memory and definitions are loaded only for a normal run; compile and special
            // modes skip them.
            if ((DoCompile == 0)&&(DoSpecial == 0))
                {
                SetStatus("Loading global memory...");
                MyGlobal.LoadGlobals();
                MyGlobal.LoadAllDefinitions();
                }

            SetStatus("Scanning scene file...");
            // A failed configuration scan ends the program; only compile mode reports the failure
            // on the console.
            if (MyGlobal.LoadConfig() == false)
                {
                if (DoCompile != 0) Console.WriteLine("ERRORS in compiling WELDEREN file!!!");
                Close();
                return;
                }

            // Compile and special modes end after the scan and never execute a scene.
            if (DoCompile != 0) {Close(); return;}
            if (DoSpecial != 0) {Close(); return;}

            SetStatus("Running...");

            // The HideMainScreen setting from the configuration decides whether the main form
            // stays visible while scenes run.
            if (MyGlobal.Cfg.HideMainScreen)
                this.Hide();
            else
                this.Show();

            // A CALC: expression is evaluated once, before the first scene; its value and error
            // text are not used here.
            if (MyGlobal.MyCalc != "")
                {
                double Value = 0;
                string Error = "";
                Expression Exp = new Expression(MyGlobal, null);
                Exp.EvalExpression(0, MyGlobal.MyCalc, ref Value, ref Error);
                }

            // Recolours the form and its direct child controls with the dialog colours from the
            // configuration; the exact type test sends only ImageButton itself, not its
            // subclasses, through SetColors.
            Color C = MyGlobal.Cfg.DialogForeColor;
            Color B =  MyGlobal.Cfg.DialogBackColor;
            Color SC = MyGlobal.Cfg.DialogForeColor;
            Color SB = MyGlobal.Cfg.DialogBackColor;
            ForeColor = C;
            BackColor = B;
            foreach (Control M in Controls)
                {
                if (M.GetType() == typeof(ImageButton))
                    {
                    ImageButton Q = (ImageButton) M;
                    Q.SetColors(C, B, C, B);
                    }
                else
                    {
                    M.ForeColor = C;
                    M.BackColor = B;
                    }
                }
            Refresh();
              
            // Each pass builds a new Scene on the shared Global, publishes it in ActualScene and
            // executes the scene named by MyLink. A true result means the scene ran and NextLink
            // holds where to go next; false means the name is not defined.
            while(true)
                {
                Scene MyScene;

                MyScene = new Scene(MyGlobal);

                ActualScene = MyScene;
                
                if (MyScene.ExecuteScene(MyGlobal.MyLink) == true)
                    {
                    // leave window open because of GARBAGE COLLECTOR APPLICATION

                    // window closed correctly...

                    if (DoSceneExit != 0) // EXIT_SCENE
                        {
                        // With EXITSCENE the program ends after the first scene, whatever its
                        // NextLink.
                        Close();
                        return;
                        }

                    // __BACK__ returns to OldLink without updating it, so only one step back is
                    // remembered: after MAIN, A and B the back link leads to A, and a second back
                    // link stays on A.
                    if(MyScene.NextLink == "__BACK__") // symbol back
                        {
                        // Support Back
                        MyGlobal.MyLink = MyGlobal.OldLink;
                        }
                    else
                        if(MyScene.NextLink == "__HOME__") // symbol home
                        {
                        // Home and undefined links both go to MAIN and leave OldLink unchanged.
                        MyGlobal.MyLink = "MAIN";
                        }
                    else                        
                        if(MyScene.NextLink == "__UNDEF__") // symbol undef
                            {
                            MyGlobal.MyLink = "MAIN";
                            }
                        else
                            {
                            // Any other link is a normal move: the current name becomes OldLink
                            // before MyLink is replaced.
                            MyGlobal.OldLink = MyGlobal.MyLink;
                            MyGlobal.MyLink = MyScene.NextLink; // set next link
                            }

                    // The finished scene is disposed before the exit checks, so neither exit path
                    // leaves it open.
                    MyScene.Dispose();
                    MyScene = null;
                    ActualScene = null;


                    // RESIENDAPP asks for confirmation in German or English and returns to MAIN
                    // when the user declines; with any other language the program closes without
                    // asking.
                    if (MyGlobal.MyLink == "RESIENDAPP") // Close Application Down
                        {
                        if (MyGlobal.Cfg.Language == "GERMAN")
                            {
                            EditYesNo MyEdit = new EditYesNo(MyGlobal, 0);
                            if (MyEdit.ShowEditYesNo("Wollen Sie wirklich das Programm beenden?", "APPLIKATION BEENDEN?", false, true) == DialogResult.OK)
                                {
                                Close();
                                return;
                                }
                            MyGlobal.MyLink = "MAIN";
                            }
                        else
                            if (MyGlobal.Cfg.Language == "ENGLISH") 
                                {
                                EditYesNo MyEdit = new EditYesNo(MyGlobal, 0);
                                if (MyEdit.ShowEditYesNo("Do you really want to quit the program?", "QUIT APPLICATION?", false, true) == DialogResult.OK)
                                    {
                                    Close();
                                    return;
                                    }
                                MyGlobal.MyLink = "MAIN";
                                }
                            else
                                {
                                Close();
                                return;
                                }
                        }
                    else // Just go back to main menu
                        if (MyGlobal.MyLink == "RESIEXITAPP")
                        {
                        // RESIEXITAPP closes without confirmation; every other link simply starts
                        // the next pass.
                        Close();
                        return;
                        }    
                    }
                else
                    {

                    // Scene not defined, so just close down immediately
                    if (MyGlobal.Cfg.Language == "GERMAN")
                        {
                        // An undefined scene shows a dialog. An Abort result retries with MAIN
                        // unless MAIN itself was the undefined scene, in which case the form
                        // closes. Any other result closes the form, and the break below ends the
                        // loop.
                        EditYesNo MyEdit = new EditYesNo(MyGlobal, 0);
                        if (MyEdit.ShowEditYesNo("Szene '"+MyGlobal.MyLink+"' nicht definiert!", "APPLIKATION BEENDEN", false, true) == DialogResult.Abort)
                            {
                            if (MyGlobal.MyLink != "MAIN")
                                {
                                MyGlobal.MyLink = "MAIN";
                                continue;
                                }
                            Close();
                            return;
                            }
                        Close();
                        }
                    else
                        if (MyGlobal.Cfg.Language == "ENGLISH") 
                            {
                            EditYesNo MyEdit = new EditYesNo(MyGlobal, 0);
                            if (MyEdit.ShowEditYesNo("Scene '"+MyGlobal.MyLink+"' is not defined!", "END APPLICATION", false, true) == DialogResult.Abort)
                                {
                                if (MyGlobal.MyLink != "MAIN") 
                                    {
                                    MyGlobal.MyLink = "MAIN";
                                    continue;
                                    }
                                Close();
                                return;
                                }
                            Close();
                            }
                        else
                            Close();
                    // Reached only after Close in the undefined-scene branch, so the loop ends
                    // instead of executing another scene.
                    break;
                    }
                }
            }

        /// <summary>
        /// Ignores the form's own new size and writes the primary working area into Cfg as X, Y, L
        /// and T with zero offsets, so every resize resets these values to the current screen.
        /// </summary>
        private void MainFrm_Resize(object sender, System.EventArgs e)
            {
            int OriginalScreenX;
            int OriginalScreenY; 
            int OriginalLeft;
            int OriginalTop;
            int OriginalOffsetY;
            int OriginalOffsetX;

            OriginalLeft = Screen.PrimaryScreen.WorkingArea.Left;
            OriginalTop = Screen.PrimaryScreen.WorkingArea.Top;
            OriginalScreenX = Screen.PrimaryScreen.WorkingArea.Width;
            OriginalScreenY = Screen.PrimaryScreen.WorkingArea.Height;
            OriginalOffsetX = 0;
            OriginalOffsetY = 0;
    
            MyGlobal.Cfg.X = OriginalScreenX;
            MyGlobal.Cfg.Y = OriginalScreenY;

            // set from here over....

            MyGlobal.Cfg.L = OriginalLeft;
            MyGlobal.Cfg.T = OriginalTop;
            MyGlobal.Cfg.OX = OriginalOffsetX;
            MyGlobal.Cfg.OY = OriginalOffsetY;
			
            }

        /// <summary>
        /// Global.ShutDown runs once the form has closed, whichever path above called Close.
        /// </summary>
        private void MainFrm_Closed(object sender, System.EventArgs e)
            {
            MyGlobal.ShutDown();
            }



        }
    }
