/*
 * Reads the chosen scene configuration file, plus any INCLUDE files, and turns it into runtime
 * state on Global: constants, Cfg display settings, communication server objects, templates,
 * scenes with their entries, and GENERAL and INIT expression lists. LoadConfig tracks open files
 * through fsindex, tests each top-level line against a fixed chain of keywords, and hands
 * TEMPLATE, SCENE, ENTRY, GENERAL and INIT blocks to their own inner loops. In compile or special
 * mode it only checks and prints, then returns. Otherwise it starts the collected servers and runs
 * the INIT expressions. Most parse errors go through ErrExit and end the method with false.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Web;
using System.Drawing;
using System.IO;

namespace WELDEREN
{
    public partial class Global
    {
        /// <summary>
        /// Returns false as soon as a line fails to parse. Otherwise it returns true, and that
        /// includes the case where the resolved config file cannot be opened: then no line is
        /// parsed and the method goes straight on to the mode checks and server start-up. Much of
        /// the state it fills is shared with the rest of Global: Consts, Cfg, MyScenes,
        /// MyTemplates, MyINITs, MyGENERALs and the server lists and fields.
        /// </summary>
        public bool LoadConfig()
        {
            // An evaluator with no scene attached. It is reused for every syntax check made in
            // compile mode (MainFrm.DoCompile != 0). TestValue and Errtext receive its scratch
            // results, and each check overwrites them, so nothing read from them after a check
            // should be relied on later.
            Expression TestExpression = new Expression(this,null);
            // In USE_TEMPLATE, CheckName and CheckSizeName, Errtext is the output channel for a
            // text result, not only for error text. Each of those uses clears it before the call.
            string Errtext = "";
            double TestValue = 0;

            fsindex = 0;
            fsindex = 0;
            // Slot 0 always holds the main configuration file. Each INCLUDE opens another
            // FileScanner at fsindex + 1 and raises fsindex. Every read in this method goes
            // through fs[fsindex], so lines always come from the innermost file that is still
            // open.
            fs[fsindex] = new FileScanner();

            // Filled afresh at every ENTRY_START and added to the current scene only when its
            // ENTRY_END is reached.
            NewEntryStruct MyNewEntry;
            // TmpStr and TokenStr are shared scratch strings. Nearly every keyword parser writes
            // its text results into them. A value must be copied out, as MyWinAMPIP or TypeOfFile
            // are, before the next scan on the same line overwrites it.
            string TmpStr = "";
            string TokenStr = "";
            // ParamStr holds the keyword token inside ENTRY blocks and the raw expression text of
            // a USE_TEMPLATE parameter. SCREEN_SAVER also uses it for its style string.
            string ParamStr = "";
            int i, j;
            int ii;
            // EntryW and EntryH carry the third and fourth integers of POS and RELATIVE lines. The
            // first two arrive in MODBUSSocket and MODBUSUnit.
            int EntryW = 0;
            int EntryH = 0;
            // MODBUSSocket and MODBUSUnit are general scratch integers. Almost every keyword
            // writes its integer fields into them, whatever the keyword is about: constants,
            // sockets, baud rates, timeouts, KNX groups. Their values only mean something right
            // after the call that filled them.
            int MODBUSSocket = 0;
            int MODBUSUnit = 0;
            double MyFloat = 0;
            // MyFont, MyFontStyle and MyColor are shared outputs of ParseFontToken and
            // ParseColorToken. A successful call overwrites them, and the caller then copies them
            // into Cfg, the current scene or the current entry.
            float MyFont = 0;
            System.Drawing.FontStyle MyFontStyle = System.Drawing.FontStyle.Regular;
            System.Drawing.Color MyColor = System.Drawing.Color.White;
            int MODBUSMaxSize;
            int MODBUSGapSize;
            // XBeeBaudrate and XBeeServerPort are declared at method level but are only meaningful
            // inside a ZIGBEE_SERVER line, which resets them before scanning.
            int XBeeBaudrate;
            int XBeeServerPort;

            // TMPIP receives an IP address packed into one integer by ScanIP. IP1 to IP4 take its
            // four bytes, lowest byte first, when a CONST turns it back into dotted text.
            Int64 TMPIP = 0;
            long IP1;
            long IP2;
            long IP3;
            long IP4;

            // DALIOptimize holds the third field of a MODBUSRTU_MASTER line and is passed
            // unchanged to the MODBUSMaster constructor.
            int DALIOptimize;

            // ActualTemplate holds the name of the template whose body is being captured. It is
            // set at TEMPLATE_START and cleared when the end marker is found.
            ActualTemplate = "";

            // Templates from an earlier load are dropped so that USE_TEMPLATE can only find
            // templates defined in the file now being read. The null test is needed because a
            // completed normal load ends by setting MyTemplates to null.
            if (MyTemplates != null)
            {
                MyTemplates.Clear();
                MyTemplates = null;
            }

            // The new list is filled in definition order. Lookups scan it from the start, so when
            // two templates share a name, the earlier one always wins.
            MyTemplates = new ArrayList();

            // Dialog colours and fonts go back to these defaults on every load. A reloaded file
            // that no longer has DIALOGFONT, DIALOGHEADERFONT, DIALOGBUTTONFONT or the dialog
            // colour keywords therefore gets white text on black with these fonts, not the
            // previous file's settings.
            Cfg.DialogForeColor = System.Drawing.Color.White;
            Cfg.DialogBackColor = System.Drawing.Color.Black;
            Cfg.DialogHeaderFontName = "Arial";
            Cfg.DialogHeaderFontSize = 12;
            Cfg.DialogHeaderFontStyle = System.Drawing.FontStyle.Regular;
            Cfg.DialogFontName = "Arial";
            Cfg.DialogFontSize = 10;
            Cfg.DialogFontStyle = System.Drawing.FontStyle.Regular;
            Cfg.DialogButtonFontName = "Arial";
            Cfg.DialogButtonFontSize = 10;
            Cfg.DialogButtonFontStyle = System.Drawing.FontStyle.Regular;
            // A file without SCENEPROCESSORTIME behaves as one with SCENEPROCESSORTIME(1).
            Cfg.SceneProcessorTime = 1;

            // An empty global button image stays in force until a top-level BUTTON line sets one.
            // Scenes do not copy this value: each scene starts from its own empty ButtonImage, and
            // its entries copy that.
            Cfg.ButtonImage = "";

            // INIT and GENERAL CALC expressions accumulate across the whole file, including
            // included files, so both lists are emptied here. Otherwise a reload would append to
            // the lists of the previous load.
            MyINITs.Clear();
            MyGENERALs.Clear();

            // UpDateCntIni is the line number at which the status bar was last refreshed while
            // scanning.
            int UpDateCntIni;
            // The default, used when no file is named and ALMERIA_SCENES.VIS exists. It is also
            // the value MyConfig keeps if none of the branches below replaces it.
            string MyConfig = STDPATH + "ALMERIA_SCENES.VIS";

            // A configuration named by MainFrm.NewConfig takes precedence over the directory
            // search below.
            if (MainFrm.NewConfig != "")
            {
                // A name starting with a dot is taken as relative to STDPATH. Its first two
                // characters are dropped, so "./SITE.VIS" becomes STDPATH + "SITE.VIS". A name
                // that starts with a dot but is only one character long would make Substring
                // throw, since a length of -1 is passed.
                if (MainFrm.NewConfig.StartsWith("."))
                {
                    MyConfig = STDPATH + MainFrm.NewConfig.Substring(2, MainFrm.NewConfig.Length - 2);
                } else {
                    // Any other name is kept as given at this point. The STDPATH test further down
                    // still prefixes it when it does not already begin with STDPATH.
                    MyConfig = MainFrm.NewConfig;
                }
            } else {
                // Search order when no file is named: ALMERIA_SCENES.VIS, then
                // ALMERIA_SCENES.CFG, then the only *.VIS file in STDPATH. If there are none or
                // several, the operator chooses from a list.
                if (System.IO.File.Exists(STDPATH + "ALMERIA_SCENES.VIS"))
                {
                    MyConfig = STDPATH + "ALMERIA_SCENES.VIS";
                } else {
                    if (System.IO.File.Exists(STDPATH + "ALMERIA_SCENES.CFG"))
                    {
                        MyConfig = STDPATH + "ALMERIA_SCENES.CFG";
                    } else {
                        System.IO.FileInfo[] MyFiles;

                        // Only the top level of STDPATH is searched, with the *.VIS pattern. The
                        // .CFG name is only ever used as the fixed ALMERIA_SCENES.CFG above.
                        MyFiles = new System.IO.DirectoryInfo(STDPATH).GetFiles("*.VIS");

                        // Exactly one candidate is taken without asking. Zero or several
                        // candidates open the selection dialog, which with zero files shows an
                        // empty list.
                        if (MyFiles.Length == 1)
                        {
                            MyConfig = MyFiles[0].ToString();
                        } else {
                            // The operator picks from an EditList dialog. Its title and prompt
                            // follow Cfg.Language, and any value other than GERMAN gets the
                            // English texts.
                            EditList MyDialog = new EditList(this);
                            string DTitle;
                            string DText;
                            string DList;
                            int MIndex;

                            // Cfg.Language here still holds whatever was set before this call,
                            // because the LANGUAGE lines of the file being loaded have not been
                            // read yet.
                            if (Cfg.Language == "GERMAN")
                            {
                                DTitle = "KONFIGURATION WÄHLEN";
                                DText = "Wählen Sie eine Konfigurationsdatei aus";
                            } else {
                                DTitle = "SELECT CONFIGURATION";
                                DText = "Select a config file from list";
                            }

                            // The choices go to the dialog as one newline-separated string in the
                            // same order as MyFiles. That is what lets the index from GetListIndex
                            // be used directly on MyFiles. With three files a, b and c, the list
                            // is "a\nb\nc", and choosing the second line gives index 1, which is
                            // b.
                            DList = "";

                            for (MIndex = 0; MIndex < MyFiles.Length; MIndex++)
                            {
                                if (DList != "")
                                {
                                    DList += "\n";
                                }
                                DList += MyFiles[MIndex];
                            }

                            // Only an OK result takes a file from the list. Any other result is
                            // reported through ErrExit with the operator message.
                            if (MyDialog.ShowEditList(DTitle, DText, DList, 0) == System.Windows.Forms.DialogResult.OK)
                            {
                                MyConfig = MyFiles[MyDialog.GetListIndex()].ToString();
                            } else {
                                ErrExit("No config file selected by operator");
                            }
                        }
                    }
                }
            }

            // A name that already starts with STDPATH is kept as it is. Any other name, bare or
            // absolute, gets STDPATH put in front. "SITE.VIS" becomes STDPATH + "SITE.VIS", and an
            // absolute path from NewConfig that lies outside STDPATH is prefixed too.
            if (MyConfig.StartsWith(STDPATH))
            {
                ActualConfigFile = MyConfig;
            } else {
                ActualConfigFile = STDPATH + MyConfig;
            }

            // The combined path goes through LINUXFilePath before it is tested, timestamped or
            // opened.
            ActualConfigFile = LINUXFilePath(ActualConfigFile);

            // LastConfigFile records the file's last write time, or the current time when the file
            // does not exist.
            if (System.IO.File.Exists(ActualConfigFile))
            {
                LastConfigFile = System.IO.File.GetLastWriteTime(ActualConfigFile);
            } else {
                LastConfigFile = System.DateTime.Now;
            }

            // ShutDown runs after the file has been chosen and before any line is parsed. It
            // therefore comes before any server defined in the new file is created or started,
            // including the ones started during parsing.
            ShutDown();

            // In compile mode a banner naming the file is written to standard output before
            // parsing. Compile messages after it use the "file(line)" prefix.
            if (MainFrm.DoCompile != 0)
            {
                System.Console.OpenStandardOutput();
                System.Console.WriteLine("Running WELDEREN compiler with file " + MyConfig + "...");
            }

            // From here on MyConfig is the full resolved path. It is the prefix of every console
            // message below, including messages for lines that come from an included file.
            MyConfig = ActualConfigFile;

            // The second argument is the fixed name ALMERIA_SCENES.VIS, whatever file was
            // resolved. INCLUDE passes the name exactly as written in the file. If Open fails, the
            // whole parsing block is skipped without an error.
            if (fs[fsindex].Open(MyConfig, "ALMERIA_SCENES.VIS"))
            {
                // Per-load state. Constants are refilled from slot 0, so a reload forgets old
                // constants that the new file does not define. SCREENSIZE falls back to the
                // working area of the primary screen and SCREENBORDER to zero when the file does
                // not set them.
                ConstAnzahl = 0;
                UpDateCntIni = 0;
                Cfg.ScreenX = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
                Cfg.ScreenY = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
                Cfg.ScreenOrigLine = "";
                Cfg.ScreenBorderOrigLine = "";
                Cfg.ScreenBorderX = 0;
                Cfg.ScreenBorderY = 0;

                // One iteration per top-level line. Block keywords (TEMPLATE_START, SCENE_START,
                // GENERAL_START, INIT_START) consume the rest of their block in their own inner
                // loops, so the next iteration starts after the block's end marker, or at the end
                // of that file.
                while (true)
                {
                    // When the innermost included file runs out of lines, its scanner is closed
                    // and released, fsindex drops by one, and reading resumes in the file that
                    // held the INCLUDE. Only one level is popped per iteration.
                    bool ret = fs[fsindex].NextLine();

                    if (!ret && fsindex > 0)
                    {
                        fs[fsindex].Close();
                        fs[fsindex] = null;
                        fsindex--;
                        ret = fs[fsindex].NextLine();
                    }

                    // The loop ends only when fsindex is 0 and the main file has no more lines.
                    if (!ret && fsindex == 0) break;

                    // AktLine holds the line number reported by the innermost scanner. Every trace
                    // and error message prints it next to MyConfig.
                    AktLine = fs[fsindex].GetLine();

                    if (AktLine > UpDateCntIni + 100)
                    {
                        UpDateCntIni = AktLine;
                        MainFrm.SetStatus("Scanning scene file (" + AktLine + ")...");
                    }

                    // INCLUDE "name" opens another file. Its path is always STDPATH plus the name
                    // as written, never relative to the including file.
                    if (fs[fsindex].CheckString("INCLUDE", ref TmpStr))
                    {
                        // fsindex is only raised while it is below MAX_FS - 1, so it never exceeds
                        // MAX_FS - 1. A deeper INCLUDE ends loading.
                        if (fsindex < MAX_FS - 1)
                        {
                            fs[fsindex + 1] = new FileScanner();

                            // The new scanner is opened before fsindex moves. If Open fails, the
                            // method returns with the including file still on top.
                            if (!fs[fsindex + 1].Open(STDPATH + TmpStr, TmpStr))
                            {
                                ErrExit("Cannot open INCLUDE file - " + TmpStr);
                                return false;
                            }

                            fsindex++;
                            // Pulling UpDateCntIni far below any line number makes the first line
                            // read from the included file refresh the status bar at once, whatever
                            // its number is.
                            UpDateCntIni = -9999;
                        } else {
                            ErrExit("Too many nested INCLUDEs used - " + TmpStr);
                            return false;
                        }
                    } else if (fs[fsindex].CheckLine("CONST", ref TokenStr)) {
                        if (ConstAnzahl < 1000)
                        {
                            // A separate Scanner parses the text after CONST, so nothing in this
                            // branch moves the file scanner's position.
                            Scanner MyScanner = new Scanner();

                            MyScanner.Load(TokenStr);

                            // A missing or unreadable name falls through to the shared error after
                            // this block.
                            if (MyScanner.ScanName(ref TokenStr))
                            {
                                // The value scanners are tried in a fixed order and the first one
                                // that succeeds decides the constant's type: quoted text, hex, IP
                                // address, KNX group, real number, then plain integer. Changing
                                // the order can change the type a given value receives.
                                if (MyScanner.ScanToken("=") || MyScanner.ScanToken(";"))
                                {
                                    if (MyScanner.ScanText(ref TmpStr))
                                    {
                                        // GetConstIndex returns -1 for a new name. Only then is
                                        // ConstAnzahl advanced, through the post-increment on the
                                        // last assignment of the new slot.
                                        if ((ii = GetConstIndex(TokenStr)) == -1)
                                        {
                                            // OrigLine keeps the whole source line as the file
                                            // scanner returns it.
                                            Consts[ConstAnzahl].OrigLine = fs[fsindex].ReadLine();
                                            Consts[ConstAnzahl].Name = TokenStr;
                                            Consts[ConstAnzahl].Typ = ConstTypes.CT_STRING;
                                            Consts[ConstAnzahl++].StrValue = TmpStr;
                                        } else {
                                            Consts[ii].OrigLine = fs[fsindex].ReadLine();
                                            Consts[ii].Name = TokenStr;
                                            Consts[ii].Typ = ConstTypes.CT_STRING;
                                            Consts[ii].StrValue = TmpStr;
                                        }

                                        // In special mode with the command CONSTS, each text
                                        // constant is echoed as file(line):CONST NAME='text'.
                                        if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "CONSTS")
                                        {
                                            System.Console.WriteLine(MyConfig + "(" + AktLine + "):CONST " + TokenStr + "='" + TmpStr + "'");
                                        }
                                    } else if (MyScanner.ScanHex(ref MODBUSSocket)) {
                                        if ((ii = GetConstIndex(TokenStr)) == -1)
                                        {
                                            Consts[ConstAnzahl].OrigLine = fs[fsindex].ReadLine();
                                            Consts[ConstAnzahl].Name = TokenStr;
                                            Consts[ConstAnzahl].Typ = ConstTypes.CT_INT;
                                            Consts[ConstAnzahl++].IntValue = MODBUSSocket;
                                        } else {
                                            Consts[ii].OrigLine = fs[fsindex].ReadLine();
                                            Consts[ii].Name = TokenStr;
                                            Consts[ii].Typ = ConstTypes.CT_INT;
                                            Consts[ii].IntValue = MODBUSSocket;
                                        }

                                        if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "CONSTS")
                                        {
                                            System.Console.WriteLine(MyConfig + "(" + AktLine + "):CONST " + TokenStr + "=" + MODBUSSocket);
                                        }
                                    } else if (MyScanner.ScanIP(ref TMPIP)) {
                                        IP1 = TMPIP & 255;
                                        IP2 = (TMPIP >> 8) & 255;
                                        IP3 = (TMPIP >> 16) & 255;
                                        IP4 = (TMPIP >> 24) & 255;

                                        if ((ii = GetConstIndex(TokenStr)) == -1)
                                        {
                                            Consts[ConstAnzahl].OrigLine = fs[fsindex].ReadLine();
                                            Consts[ConstAnzahl].Name = TokenStr;
                                            Consts[ConstAnzahl].Typ = ConstTypes.CT_IPADR;
                                            Consts[ConstAnzahl].IPAdr = TMPIP;
                                            Consts[ConstAnzahl++].StrValue = IP1 + "." + IP2 + "." + IP3 + "." + IP4;
                                        } else {
                                            Consts[ii].OrigLine = fs[fsindex].ReadLine();
                                            Consts[ii].Name = TokenStr;
                                            Consts[ii].Typ = ConstTypes.CT_IPADR;
                                            Consts[ii].IPAdr = TMPIP;
                                            Consts[ii].StrValue = IP1 + "." + IP2 + "." + IP3 + "." + IP4;
                                        }

                                        if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "CONSTS")
                                        {
                                            // The CONSTS echo of an IP constant prints the packed
                                            // integer, not the dotted text.
                                            System.Console.WriteLine(MyConfig + "(" + AktLine + "):CONST " + TokenStr + "='" + TMPIP + "'");
                                        }
                                    } else if (MyScanner.ScanKNXGroup(ref MODBUSSocket)) {
                                        if ((ii = GetConstIndex(TokenStr)) == -1)
                                        {
                                            Consts[ConstAnzahl].OrigLine = fs[fsindex].ReadLine();
                                            Consts[ConstAnzahl].Name = TokenStr;
                                            Consts[ConstAnzahl].Typ = ConstTypes.CT_INT;
                                            Consts[ConstAnzahl++].IntValue = MODBUSSocket;
                                        } else {
                                            Consts[ii].OrigLine = fs[fsindex].ReadLine();
                                            Consts[ii].Name = TokenStr;
                                            Consts[ii].Typ = ConstTypes.CT_INT;
                                            Consts[ii].IntValue = MODBUSSocket;
                                        }

                                        if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "CONSTS")
                                        {
                                            System.Console.WriteLine(MyConfig + "(" + AktLine + "):CONST " + TokenStr + "=" + MODBUSSocket);
                                        }
                                    } else if (MyScanner.ScanRealFloat(ref MyFloat)) {
                                        if ((ii = GetConstIndex(TokenStr)) == -1)
                                        {
                                            Consts[ConstAnzahl].OrigLine = fs[fsindex].ReadLine();
                                            Consts[ConstAnzahl].Name = TokenStr;
                                            Consts[ConstAnzahl].Typ = ConstTypes.CT_DBL;
                                            Consts[ConstAnzahl++].DblValue = MyFloat;
                                        } else {
                                            Consts[ii].OrigLine = fs[fsindex].ReadLine();
                                            Consts[ii].Name = TokenStr;
                                            Consts[ii].Typ = ConstTypes.CT_DBL;
                                            Consts[ii].DblValue = MyFloat;
                                        }

                                        if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "CONSTS")
                                        {
                                            System.Console.WriteLine(MyConfig + "(" + AktLine + "):CONST " + TokenStr + "=" + MyFloat);
                                        }
                                    } else if (MyScanner.ScanInteger(ref MODBUSSocket)) {
                                        if ((ii = GetConstIndex(TokenStr)) == -1)
                                        {
                                            Consts[ConstAnzahl].OrigLine = fs[fsindex].ReadLine();
                                            Consts[ConstAnzahl].Name = TokenStr;
                                            Consts[ConstAnzahl].Typ = ConstTypes.CT_INT;
                                            Consts[ConstAnzahl++].IntValue = MODBUSSocket;
                                        } else {
                                            Consts[ii].OrigLine = fs[fsindex].ReadLine();
                                            Consts[ii].Name = TokenStr;
                                            Consts[ii].Typ = ConstTypes.CT_INT;
                                            Consts[ii].IntValue = MODBUSSocket;
                                        }

                                        if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "CONSTS")
                                        {
                                            System.Console.WriteLine(MyConfig + "(" + AktLine + "):CONST " + TokenStr + "=" + MODBUSSocket);
                                        }
                                    } else {
                                        ErrExit("Error in CONST definition " + TokenStr);
                                        return false;
                                    }

                                    // A successful definition skips the remaining top-level
                                    // keyword tests. Falling out of the nested ifs instead means
                                    // the name or the = / ; separator was missing.
                                    MyScanner = null;
                                    continue;
                                }
                            }

                            ErrExit("Error in CONST definition " + TokenStr);
                            return false;
                        } else {
                            // Reached only when 1000 constants already exist. A redefinition of an
                            // existing name is also refused at that point, because the limit is
                            // tested before GetConstIndex.
                            ErrExit("Too many CONST symbols defined!");
                            return false;
                        }
                    } else if (fs[fsindex].CheckString("LANGUAGE", ref TmpStr)) {
                        // LANGUAGE only affects later uses of Cfg.Language. The file selection
                        // dialog above has already used the previous value.
                        Cfg.Language = TmpStr;
                    } else if (fs[fsindex].CheckTwoStringTwoInteger("SCREEN_SAVER", ref TmpStr, ref ParamStr, ref MODBUSSocket, ref MODBUSUnit)) {
                        Cfg.ScreenSaverOrigLine = fs[fsindex].ReadLine();
                        Cfg.ScreenSaverPath = TmpStr;
                        Cfg.ScreenSaverStyle = ParamStr;
                        Cfg.ScreenSaverTimeout = MODBUSSocket;
                        Cfg.ScreenSaverStyleTimeout = MODBUSUnit;

                        // IsScreenSaver is only ever switched on here. An empty path leaves it at
                        // its previous value.
                        if (Cfg.ScreenSaverPath != "")
                        {
                            Cfg.IsScreenSaver = true;
                        }
                    } else if (fs[fsindex].CheckOneInteger("UDP_SOCKET", ref MODBUSSocket)) {
                        // UDP_SOCKET only records the port. The UdpClient is created after
                        // parsing, and only in normal mode.
                        MyUDPPort = MODBUSSocket;
                    } else if (fs[fsindex].CheckOneString("HIDEMAINSCREEN", ref TmpStr)) {
                        // HIDEMAINSCREEN YES hides the main screen. WINDOW hides it and also sets
                        // DoWindow. Any other value leaves both flags as they were; this method
                        // never clears them.
                        if (TmpStr == "YES")
                        {
                            Cfg.HideMainScreen = true;
                        }

                        if (TmpStr == "WINDOW")
                        {
                            Cfg.HideMainScreen = true;
                            Cfg.DoWindow = true;
                        }
                    } else if (fs[fsindex].CheckOneString("NOTITLES", ref TmpStr)) {
                        // NOTITLES takes effect only for the exact value YES. Any other value
                        // leaves Cfg.NoTitles unchanged.
                        if (TmpStr == "YES")
                        {
                            Cfg.NoTitles = true;
                        }
                    } else if (fs[fsindex].CheckOneString("BUTTON", ref TmpStr)) {
                        // At top level BUTTON sets the global Cfg.ButtonImage. The same keyword
                        // inside a scene or an entry sets that scene's or entry's own image
                        // instead.
                        Cfg.ButtonImage = TmpStr;
                    } else if (fs[fsindex].ParseIntToken("SCENEPROCESSORTIME", ref MODBUSSocket)) {
                        Cfg.SceneProcessorTime = MODBUSSocket;

                        if (Cfg.SceneProcessorTime < 1)
                        {
                            Cfg.SceneProcessorTime = 1;
                        }

                        if (Cfg.SceneProcessorTime > 10000)
                        {
                            Cfg.SceneProcessorTime = 10000;
                        }
                    } else if (fs[fsindex].ParseTwoIntsToken("SCREENSIZE", ref MODBUSSocket, ref MODBUSUnit)) {
                        Cfg.ScreenX = MODBUSSocket;
                        Cfg.ScreenY = MODBUSUnit;
                        Cfg.ScreenOrigLine = fs[fsindex].ReadLine();
                    } else if (fs[fsindex].ParseTwoIntsToken("SCREENBORDER", ref MODBUSSocket, ref MODBUSUnit)) {
                        Cfg.ScreenBorderOrigLine = fs[fsindex].ReadLine();
                        Cfg.ScreenBorderX = MODBUSSocket;
                        Cfg.ScreenBorderY = MODBUSUnit;
                    } else if (fs[fsindex].ParseColorToken("DIALOGFORECOLOR", ref MyColor)) {
                        Cfg.DialogForeColor = MyColor;
                    } else if (fs[fsindex].ParseColorToken("DIALOGBACKCOLOR", ref MyColor)) {
                        Cfg.DialogBackColor = MyColor;
                    } else if (fs[fsindex].ParseFontToken("DIALOGFONT", ref TmpStr, ref MyFont, ref MyFontStyle)) {
                        Cfg.DialogFontName = TmpStr;
                        Cfg.DialogFontSize = MyFont;
                        Cfg.DialogFontStyle = MyFontStyle;
                    } else if (fs[fsindex].ParseFontToken("DIALOGHEADERFONT", ref TmpStr, ref MyFont, ref MyFontStyle)) {
                        Cfg.DialogHeaderFontName = TmpStr;
                        Cfg.DialogHeaderFontSize = MyFont;
                        Cfg.DialogHeaderFontStyle = MyFontStyle;
                    } else if (fs[fsindex].ParseFontToken("DIALOGBUTTONFONT", ref TmpStr, ref MyFont, ref MyFontStyle)) {
                        Cfg.DialogButtonFontName = TmpStr;
                        Cfg.DialogButtonFontSize = MyFont;
                        Cfg.DialogButtonFontStyle = MyFontStyle;
                    } else if (fs[fsindex].CheckLine("WINAMP_SERVER", ref TmpStr)) {
                        Scanner TmpScan = new Scanner();
                        WinAMP MyWinServer = null;
                        bool printerror = false;
                        int AmpType = 0;

                        // A fresh Scanner works on the text after the keyword. TmpStr is then
                        // reused for each scanned field.
                        TmpScan.Load(TmpStr);

                        if (TmpScan.ScanName(ref TmpStr)) {
                            // In case this is an Constant for an IP-address

                            if (!TestIPConst(TmpStr, ref TmpStr))
                            {
                                string ConstIP = SearchStringDefinition(TmpStr);

                                if (ConstIP == "")
                                {
                                    TmpStr = "127.0.0.1";
                                } else {
                                    TmpStr = ConstIP;
                                }
                            }
                            
                        } else {
                            // Without a name, a literal IP address is required.
                            if (!TmpScan.ScanIP(ref TmpStr))
                            {
                                ErrExit("Missing IP address in WINAMP_SERVER");
                                return false;
                            }
                        }

                        // The address is saved here because TmpStr is reused for the socket name
                        // below.
                        string MyWinAMPIP = TmpStr;

                        // printerror marks a missing separator. It is set and tested at once, so
                        // the first missing separator ends loading with its own message.
                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after IP in WINAMP_SERVER");
                            return false;
                        }

                        // A socket given as a name is resolved by CheckIntConst. When that fails
                        // the method returns false, and no message is raised in this branch.
                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing socket in WINAMP_SERVER");
                                return false;
                            }
                        }
            
                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing ; after IP,Socket in WINAMP_SERVER");
                            return false;
                        }

                        // Interval and type must be literal integers. Constant names are resolved
                        // only for the socket.
                        if (!TmpScan.ScanInteger(ref MODBUSUnit))
                        {
                            ErrExit("Missing interval in WINAMP_SERVER");
                            return false;
                        }

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing ; after IP,Socket,RequestTimeInS in WINAMP_SERVER");
                            return false;
                        }

                        if (!TmpScan.ScanInteger(ref AmpType))
                        {
                            ErrExit("Missing type in WINAMP_SERVER");
                            return false;
                        }

                        // Any text left after the last field is an error.
                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in WINAMP_SERVER");
                            return false;
                        }

                        // The WinAMP object keeps the source line. Interval and type go to its
                        // constructor, and address and socket go to SetIP.
                        MyWinServer = new WinAMP(MODBUSUnit, AmpType, fs[fsindex].ReadLine());
                        MyWinServer.SetIP(MyWinAMPIP, MODBUSSocket);
                        // Start is called while the file is still being parsed. It therefore also
                        // runs in compile and special modes, which return before the server
                        // start-up section.
                        MyWinServer.Start();
                        MyWINAMPServers.Add(MyWinServer);
                    } else if (fs[fsindex].CheckLine("HTTP_SERVER", ref TmpStr)) {
                        Scanner TmpScan = new Scanner();
                        HTTP MyHTTPServer = null;
                        bool printerror = false;

                        TmpScan.Load(TmpStr);

                        if (TmpScan.ScanName(ref TmpStr)) {
                            // In case this is an Constant for an IP-address

                            if (!TestIPConst(TmpStr, ref TmpStr))
                            {
                                string ConstIP = SearchStringDefinition(TmpStr);

                                if (ConstIP == "")
                                {
                                    TmpStr = "127.0.0.1";
                                } else {
                                    TmpStr = ConstIP;
                                }
                            }
                            
                        } else {
                            if (!TmpScan.ScanIP(ref TmpStr))
                            {
                                ErrExit("Missing IP address in HTTP_SERVER");
                                return false;
                            }
                        }

                        // The resolved address is held under this name only because the HTTP
                        // branch follows the same steps as the WinAMP branch.
                        string MyWinAMPIP = TmpStr;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing ; after IP in HTTP_SERVER");
                            return false;
                        }

                        // A constant name is accepted for the socket. An unknown name ends loading
                        // through CheckIntConst returning false.
                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing socket in HTTP_SERVER");
                                return false;
                            }
                        }
            
                        // Anything after the socket is rejected.
                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in HTTP_SERVER");
                            return false;
                        }

                        // Only the source line goes to the constructor. The endpoint is set with
                        // SetIP before Start is called.
                        MyHTTPServer = new HTTP(fs[fsindex].ReadLine());
                        MyHTTPServer.SetIP(MyWinAMPIP, MODBUSSocket);
                        MyHTTPServer.Start();
                        MyHTTPServers.Add(MyHTTPServer);
                    } else if (fs[fsindex].CheckLine("ODBC", ref TmpStr)) {

                        TmpStr = TmpStr.Substring(1, TmpStr.Length - 2);
                        MyODBC = new ODBC_DB("WELDEREN", TmpStr);
                    } else if (fs[fsindex].CheckLine("SQL", ref TmpStr)) {

                        TmpStr = TmpStr.Substring(1, TmpStr.Length - 2);
                        MySQL = new SQL_DB(TmpStr);
                    } else if (fs[fsindex].CheckLine("DBX_SERVER", ref TmpStr)) {
                        Scanner TmpScan = new Scanner();
                        DBXServer MyDBXServer = null;

                        TmpScan.Load(TmpStr);

                        if (TmpScan.ScanName(ref TmpStr)) {
                            // In case this is an Constant for an IP-address

                            if (!CheckIPConst(TmpStr, ref TmpStr))
                            {
                                return false;
                            }
                            
                        } else {
                            if (!TmpScan.ScanIP(ref TmpStr))
                            {
                                ErrExit("Missing IP address in DBX_SERVER");
                                return false;
                            }
                        }

                        // The resolved address is copied out before TmpStr is reused for the
                        // socket name.
                        string HisIP = TmpStr;

                        if (!TmpScan.ScanToken(","))
                        {
                            ErrExit("Missing , after IP in DBX_SERVER");
                            return false;
                        }

                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing socket in DBX_SERVER");
                                return false;
                            }
                        }
            
                        // Nothing may follow the socket.
                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in DBX_SERVER");
                            return false;
                        }

                        // DBXServer gets no source line. Its endpoint is set, it is started at
                        // once and it is listed in MyDBXServers.
                        MyDBXServer = new DBXServer();
                        MyDBXServer.SetIP(HisIP, MODBUSSocket);
                        MyDBXServer.Start();
                        MyDBXServers.Add(MyDBXServer);
                    } else if (fs[fsindex].CheckLine("DBX_UNIT", ref TmpStr)) {
                        Scanner TmpScan = new Scanner();
                        DBXServer MyDBXServer = null;

                        TmpScan.Load(TmpStr);

                        // The index, the unit name and the node are all required and separated
                        // only by commas. The index and node must be literal integers.
                        if (!TmpScan.ScanInteger(ref MODBUSSocket))
                        {
                            ErrExit("Missing index in DBX_UNIT");
                            return false;
                        }

                        if (!(TmpScan.ScanToken(",")))
                        {
                            ErrExit("Missing , after index in DBX_UNIT");
                            return false;
                        }

                        // The unit name is read as text and compared below with exact,
                        // case-sensitive string equality.
                        if (!TmpScan.ScanText(ref TmpStr))
                        {
                            ErrExit("Missing name in DBX_UNIT");
                            return false;
                        }

                        if (!(TmpScan.ScanToken(",")))
                        {
                            ErrExit("Missing , after name in DBX_UNIT");
                            return false;
                        }

                        if (!TmpScan.ScanInteger(ref MODBUSUnit))
                        {
                            ErrExit("Missing node in DBX_UNIT");
                            return false;
                        }

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in DBX_UNIT");
                            return false;
                        }

                        // Both bounds are checked, so a negative or too large index is dropped
                        // without an error.
                        if (MODBUSSocket >= 0)
                        {
                            if (MODBUSSocket < MyDBXServers.Count)
                            {
                                MyDBXServer = (DBXServer)MyDBXServers[MODBUSSocket];

                                // SetDBXType always receives 0 as its first argument here.
                                // MODBUSUnit carries the node number from the line.
                                if (TmpStr == "ZonePro641")
                                {
                                    MyDBXServer.SetDBXType(0, DBXUnits.DBX_ZONEPRO_641, MODBUSUnit);
                                } else {
                                    if (TmpStr == "ZonePro1261")
                                    {
                                        MyDBXServer.SetDBXType(0, DBXUnits.DBX_ZONEPRO_1261, MODBUSUnit);
                                    }
                                }
                            }
                        }
                    } else if (fs[fsindex].CheckOneStringOneInteger("LIST", ref TmpStr, ref MODBUSSocket)) {
                        List MyLIST = new List(this, TmpStr, MODBUSSocket);

                        MyLIST.loadFromFile(STDPATH + TmpStr, MODBUSSocket);
                        MyLISTs.Add(MyLIST);
                    } else if (fs[fsindex].CheckOneStringOneInteger("USE_LIST", ref TmpStr, ref MODBUSSocket)) {
                        List MyLIST = new List(this, TmpStr, MODBUSSocket);

                        MyLIST.loadFromFile(STDPATH + TmpStr, MODBUSSocket);
                        MyLISTs.Add(MyLIST);
                    } else if (fs[fsindex].CheckLine("TEXTTCP_SERVER", ref TmpStr)) {
                        Scanner TmpScan = new Scanner();
                        TextSocket MyTXTServer = null;
                        bool printerror = false;
                        int TMPSock;
                        int TMPAlways;
                        int TMPEncoding;
                        int TMPCheck;
                        int TMPMaxSend;
                        int TMPDoUpdate;
            
                        // Defaults for the optional fields: maxsend 0 and doupdate 1. Encoding 0
                        // is overwritten by the required encoding keyword.
                        TMPSock = 0;
                        TMPAlways = 0;
                        TMPEncoding = 0;
                        TMPCheck = 0;
                        TMPMaxSend = 0;
                        TMPDoUpdate = 1;
                        TmpScan.Load(TmpStr);

                        if (TmpScan.ScanName(ref TmpStr)) {
                            // In case this is an Constant for an IP-address

                            if (!TestIPConst(TmpStr, ref TmpStr))
                            {
                                string ConstIP = SearchStringDefinition(TmpStr);

                                if (ConstIP == "")
                                {
                                    TmpStr = "127.0.0.1";
                                } else {
                                    TmpStr = ConstIP;
                                }
                            }
                            
                        } else {
                            if (!TmpScan.ScanIP(ref TmpStr))
                            {
                                ErrExit("Missing IP address in TEXTTCP_SERVER");
                                return false;
                            }
                        }

                        // The address is copied out before TmpStr is reused.
                        string MyTXTIP = TmpStr;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing ; after IP in TEXTTCP_SERVER");
                            return false;
                        }

                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing socket in TEXTTCP_SERVER");
                                return false;
                            }
                        }

                        // Each field is copied out of MODBUSSocket before the next field reuses
                        // it.
                        TMPSock = MODBUSSocket;
            
                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing ; after IP,Socket in TEXTTCP_SERVER");
                            return false;
                        }

                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing alwaysconnected in TEXTTCP_SERVER");
                                return false;
                            }
                        }

                        // The always-connected value is passed on as an integer without a range
                        // check.
                        TMPAlways = MODBUSSocket;
            
                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing ; after IP,Socket,Always in TEXTTCP_SERVER");
                            return false;
                        }

                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing checkresults in TEXTTCP_SERVER");
                                return false;
                            }
                        }

                        // The check-results value is passed on as an integer as well.
                        TMPCheck = MODBUSSocket;
            
                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing ; after IP,Socket,Always,checkresults in TEXTTCP_SERVER");
                            return false;
                        }

                        // Encoding keywords map to codes: ASCII 1, ISO-8859-1 2, UNICODE 0. Any
                        // other word ends loading.
                        if (TmpScan.ScanToken("ASCII"))
                        {
                            TMPEncoding = 1;
                        } else {
                            if (TmpScan.ScanToken("ISO-8859-1"))
                            {
                                TMPEncoding = 2;
                            } else {
                                if (TmpScan.ScanToken("UNICODE"))
                                {
                                    TMPEncoding = 0;
                                } else {
                                    ErrExit("Missing ASCII, ISO-8859-1 or UNICODE after , after IP,Socket,Always, in TEXTTCP_SERVER");
                                    return false;
                                }
                            }
                        }
                        // From here on printerror only means "no further fields". A separator
                        // after the encoding announces maxsend, and its absence is not an error.
                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        // Only when a separator was found must maxsend follow as a literal
                        // integer.
                        if (printerror == false)
                        {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing maxsendlength in TEXTTCP_SERVER");
                                return false;
                            }
                            TMPMaxSend = MODBUSSocket;
                        }
                        
                        // A further separator announces doupdate. When the line ended after the
                        // encoding, this test finds no separator either, so doupdate keeps its
                        // default of 1.
                        if (TmpScan.ScanToken(",") || TmpScan.ScanToken(";"))
                        {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing doupdate in TEXTTCP_SERVER");
                                return false;
                            }
                            TMPDoUpdate = MODBUSSocket;
                        }

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in TEXTTCP_SERVER");
                            return false;
                        }

                        // The TextSocket receives all options and the source line, then its
                        // endpoint. It is only listed here and started after parsing.
                        MyTXTServer = new TextSocket(this, TMPAlways, TMPEncoding, TMPCheck, TMPMaxSend, TMPDoUpdate, fs[fsindex].ReadLine());
                        MyTXTServer.SetIP(MyTXTIP, TMPSock);
                        MyTXTServers.Add(MyTXTServer);
                    } else if (fs[fsindex].CheckLine("ZIGBEE_SERVER", ref TmpStr)) {
                        string MySerialPort = "";
                        string TransparentTCPPort = "";
                        bool printerror = false;
                        Scanner TmpScan = new Scanner();
                        ZIGBEE ZigBeeServer;
        
                        // Reset on every ZIGBEE_SERVER line, so one line's optional endpoint does
                        // not carry over to the next.
                        XBeeServerPort = 0;
                        XBeeBaudrate = 0;
                        TransparentTCPPort = "";
                        TmpScan.Load(TmpStr);

                        // The port name must be text. Without it the branch jumps straight to the
                        // missing-port message.
                        if (TmpScan.ScanText(ref MySerialPort))
                        {
                            if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                            {
                                printerror = true;
                            }

                            if (printerror)
                            {
                                ErrExit("Missing ; after PORT in ZIGBEE_SERVER");
                                return false;
                            }

                            if (TmpScan.ScanName(ref TmpStr)) {
                                if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                                {
                                    return false;
                                }
                            } else {
                                if (!TmpScan.ScanInteger(ref MODBUSSocket))
                                {
                                    ErrExit("Missing baudrate in ZIGBEE_SERVER");
                                    return false;
                                }
                            }

                            XBeeBaudrate = MODBUSSocket;

                            // A separator after the baud rate introduces the TCP part. The IP must
                            // then be literal, and the port a literal integer.
                            if (TmpScan.ScanToken(",") || TmpScan.ScanToken(";"))
                            {
                                if (!TmpScan.ScanIP(ref TransparentTCPPort))
                                {
                                    ErrExit("Missing IP address in ZIGBEE_SERVER");
                                    return false;
                                }

                                if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                                {
                                    printerror = true;
                                }

                                if (printerror)
                                {
                                    ErrExit("Missing ; after IP in ZIGBEE_SERVER");
                                    return false;
                                }

                                if (!TmpScan.ScanInteger(ref XBeeServerPort))
                                {
                                    ErrExit("Missing socket port in ZIGBEE_SERVER");
                                    return false;
                                }
                            }

                            if (!TmpScan.ScanEOL())
                            {
                                ErrExit("Too many characters after end of line in ZIGBEE_SERVER");
                                return false;
                            }

                            // The ZIGBEE object is listed here without being started. All ZIGBEE
                            // servers start after parsing.
                            ZigBeeServer = new ZIGBEE(this, MySerialPort, XBeeBaudrate, TransparentTCPPort, XBeeServerPort, fs[fsindex].ReadLine());
                            MyZIGBEEServers.Add(ZigBeeServer);
                        } else {
                            ErrExit("Missing COM port name after ZIGBEE_SERVER");
                            return false;
                        }
                    } else if (fs[fsindex].CheckLine("ZIGBEE_ID", ref TmpStr)) {
                        int XBeeServer = 0;
                        string XBeeID = "";
                        bool printerror = false;
                        Scanner TmpScan = new Scanner();
                        ZIGBEE ZigBeeServer;

                        TmpScan.Load(TmpStr);

                        // A line whose first field is not an integer is skipped without an error.
                        if (TmpScan.ScanInteger(ref XBeeServer))
                        {
                            if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                            {
                                printerror = true;
                            }

                            if (printerror)
                            {
                                ErrExit("Missing ; after Server in ZIGBEE_ID");
                                return false;
                            }

                            // The id must be text, and nothing may follow it.
                            if (TmpScan.ScanText(ref XBeeID))
                            {
                                if (TmpScan.ScanEOL())
                                {
                                    // An index outside the list is ignored without a message.
                                    if (XBeeServer >= 0)
                                    {
                                        if (XBeeServer < MyZIGBEEServers.Count)
                                        {
                                            ZigBeeServer = (ZIGBEE)MyZIGBEEServers[XBeeServer];
                                            // The command is added while the server has not been
                                            // started yet; ZIGBEE servers start after parsing.
                                            ZigBeeServer.AddTxCommand("ALL", "ME", "ADDSEARCHID", XBeeID);
                                        }
                                    }
                                } else {
                                    ErrExit("Too many characters after end of line in ZIGBEE_ID");
                                    return false;
                                }
                            } else {
                                ErrExit("Missing ID in ZIGBEE_ID");
                                return false;
                            }
                        }
                    } else if (fs[fsindex].CheckLine("EMAIL_SERVER", ref TmpStr)) {
                        Scanner TmpScan = new Scanner();
                        EMAILServer MyEMAILServer = null;
                        bool printerror = false;

                        TmpScan.Load(TmpStr);

                        if (TmpScan.ScanName(ref TmpStr)) {
                            // In case this is an Constant for an IP-address

                            if (!TestIPConst(TmpStr, ref TmpStr))
                            {
                                string ConstIP = SearchStringDefinition(TmpStr);

                                if (ConstIP == "")
                                {
                                    TmpStr = "127.0.0.1";
                                } else {
                                    TmpStr = ConstIP;
                                }
                            }
                            
                        } else {
                            if (!TmpScan.ScanIP(ref TmpStr))
                            {
                                ErrExit("Missing IP address in EMAIL_SERVER");
                                return false;
                            }
                        }

                        string MYMAILIP = TmpStr;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing ; after IP in EMAIL_SERVER");
                            return false;
                        }

                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing socket in EMAIL_SERVER");
                                return false;
                            }
                        }

                        // The socket is copied out here because MODBUSSocket is reused for the
                        // pause value.
                        int MYMAILSOCKET = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing ; after SOCKET in EMAIL_SERVER");
                            return false;
                        }

                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing pause in EMAIL_SERVER");
                                return false;
                            }
                        }

                        // The pause value becomes the interval argument of EMAILServer.
                        int MYMAILINTERVAL = MODBUSSocket;

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in EMAIL_SERVER");
                            return false;
                        }

                        // MyEMAILServers.Count is read before Add, so it equals the index the new
                        // server gets in the list: 0 for the first EMAIL_SERVER, 1 for the second.
                        MyEMAILServer = new EMAILServer(this, MYMAILINTERVAL, fs[fsindex].ReadLine(), MyEMAILServers.Count);
                        MyEMAILServer.SetIP(MYMAILIP, MYMAILSOCKET);
                        MyEMAILServers.Add(MyEMAILServer);
                    } else if (fs[fsindex].CheckLine("FILE_SERVER", ref TmpStr)) {
                        Scanner TmpScan = new Scanner();
                        FileServer MyFILEServer = null;
                        bool printerror = false;
                        string TypeOfFile = "";
                        string FilePath = "";
                        int Cycle = 0;

                        TmpScan.Load(TmpStr);

                        // Both text fields are required, each followed by "," or ";".
                        if (!TmpScan.ScanText(ref TmpStr))
                        {
                            ErrExit("Missing TypeOfFile in FILE_SERVER");
                            return false;
                        }

                        TypeOfFile = TmpStr;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing ; after TypeOfFile in FILE_SERVER");
                            return false;
                        }

                        if (!TmpScan.ScanText(ref TmpStr))
                        {
                            ErrExit("Missing FilePath in FILE_SERVER");
                            return false;
                        }

                        FilePath = TmpStr;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing ; after FilePath in FILE_SERVER");
                            return false;
                        }

                        // Cycle accepts a constant name like the socket fields of other keywords.
                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing Cycle in FILE_SERVER");
                                return false;
                            }
                        }

                        Cycle = MODBUSSocket;

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in FILE_SERVER");
                            return false;
                        }

                        // Type, path, cycle and source line go to the constructor. The server is
                        // listed here and started after parsing.
                        MyFILEServer = new FileServer(this, TypeOfFile, FilePath, Cycle, fs[fsindex].ReadLine());
                        MyFILEServers.Add(MyFILEServer);
                    } else if (fs[fsindex].CheckLine("MODBUSTCP_SERVER", ref TmpStr)) {
                        bool printerror = false;                        Scanner TmpScan = new Scanner();
                        MODBUS MyMBTCPServer = null;

                        TmpScan.Load(TmpStr);

                        if (TmpScan.ScanName(ref TmpStr)) {
                            // In case this is an Constant for an IP-address

                            if (!TestIPConst(TmpStr, ref TmpStr))
                            {
                                string ConstIP = SearchStringDefinition(TmpStr);

                                if (ConstIP == "")
                                {
                                    TmpStr = "127.0.0.1";
                                } else {
                                    TmpStr = ConstIP;
                                }
                            }
                            
                        } else {
                            if (!TmpScan.ScanIP(ref TmpStr))
                            {
                                ErrExit("Missing IP address in MODBUSTCP_SERVER");
                                return false;
                            }
                        }

                        // The address is copied out before the numeric fields reuse TmpStr for
                        // constant names.
                        string ModbusIP = TmpStr;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after IP in MODBUSTCP_SERVER");
                            return false;
                        }

                        
                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing socket in MODBUSTCP_SERVER");
                                return false;
                            }
                        }

                        // Each numeric field is copied out of MODBUSSocket as soon as it is read,
                        // because the next field overwrites it.
                        int ServerSocket = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after IP, Socket in MODBUSTCP_SERVER");
                            return false;
                        }

                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing unit in MODBUSTCP_SERVER");
                                return false;
                            }
                        }

                        // The unit number goes to SetIP together with address and socket.
                        int ServerUnit = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after IP,socket,unit in MODBUSTCP_SERVER");
                            return false;
                        }

                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing maxsize in MODBUSTCP_SERVER");
                                return false;
                            }
                        }

                        // maxsize and gapsize are stored in method-level locals that
                        // MODBUSRTU_MASTER also uses. Each keyword sets both before using them.
                        MODBUSMaxSize = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after IP,socket,unit,maxsize, in MODBUSTCP_SERVER");
                            return false;
                        }

                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing gapsize in MODBUSTCP_SERVER");
                                return false;
                            }
                        }

                        // The gap size is the last field, and nothing may follow it.
                        MODBUSGapSize = MODBUSSocket;

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in MODBUSTCP_SERVER");
                            return false;
                        }

                        // The source line goes to the constructor, address, socket and unit to
                        // SetIP, and maxsize and gapsize to SetOptimization. Start comes after
                        // parsing.
                        MyMBTCPServer = new MODBUS(fs[fsindex].ReadLine());
                        MyMBTCPServer.SetIP(ModbusIP, ServerSocket, ServerUnit);
                        MyMBTCPServer.SetOptimization(MODBUSMaxSize, MODBUSGapSize);
                        MyMBTCPServers.Add(MyMBTCPServer);
                    } else if (fs[fsindex].CheckOneString("CLICKSOUND", ref TmpStr)) {
                        Cfg.DoClick = true;
                        Cfg.ClickSound = TmpStr;
                    } else if (fs[fsindex].CheckLine("MODBUSRTU_MASTER", ref TmpStr)) {
                        string COMPort = "";
                        bool printerror = false;
                        Scanner TmpScan = new Scanner();
                        MODBUSMaster MyMBRTUServer = null;

                        TmpScan.Load(TmpStr);

                        if (!TmpScan.ScanText(ref COMPort))
                        {
                            ErrExit("Missing COM port name after MODBUSRTU_MASTER");
                            return false;
                        }

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after PORT in MODBUSRTU_MASTER");
                            return false;
                        }

                        // The baud rate is copied into MODBUSBaudRate because MODBUSSocket is
                        // reused right after.
                        if (!TmpScan.ScanInteger(ref MODBUSSocket))
                        {
                            ErrExit("Missing baudrate in MODBUSRTU_MASTER");
                            return false;
                        }

                        int MODBUSBaudRate = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after BAUDRATE in MODBUSRTU_MASTER");
                            return false;
                        }

                        // The third field is passed on as DALIOptimize without a range check.
                        if (!TmpScan.ScanInteger(ref MODBUSSocket))
                        {
                            ErrExit("Missing optimizeDALI in MODBUSRTU_MASTER");
                            return false;
                        }

                        DALIOptimize = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after optimizeDALI in MODBUSRTU_MASTER");
                            return false;
                        }

                        // From the fourth field on, constant names are allowed.
                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing maxsize in MODBUSRTU_MASTER");
                                return false;
                            }
                        }

                        MODBUSMaxSize = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after maxsize in MODBUSRTU_MASTER");
                            return false;
                        }

                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing gapsize in MODBUSRTU_MASTER");
                                return false;
                            }
                        }

                        MODBUSGapSize = MODBUSSocket;

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in MODBUSRTU_MASTER");
                            return false;
                        }

                        // Port, baud rate, DALIOptimize and source line go to the constructor, and
                        // the two sizes to SetOptimization. The master is listed here and started
                        // after parsing.
                        MyMBRTUServer = new MODBUSMaster(this, COMPort, MODBUSBaudRate, DALIOptimize, fs[fsindex].ReadLine());
                        MyMBRTUServer.SetOptimization(MODBUSMaxSize, MODBUSGapSize);
                        MyMBRTUServers.Add(MyMBRTUServer);
                    } else if (fs[fsindex].CheckLine("KNX_MASTER", ref TmpStr)) {
                        string COMPort = "";
                        bool printerror = false;
                        Scanner TmpScan = new Scanner();
                        KNXMaster MyKNXServer = null;

                        TmpScan.Load(TmpStr);

                        if (!TmpScan.ScanText(ref COMPort))
                        {
                            ErrExit("Missing COM port name after KNX_MASTER");
                            return false;
                        }

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after PORT in KNX_MASTER");
                            return false;
                        }

                        if (!TmpScan.ScanInteger(ref MODBUSSocket))
                        {
                            ErrExit("Missing baudrate in KNX_MASTER");
                            return false;
                        }

                        int MODBUSBaudRate = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after BAUDRATE in KNX_MASTER");
                            return false;
                        }

                        // Unlike constants, the address here may not be a constant name. Only the
                        // group notation itself is accepted.
                        if (!TmpScan.ScanKNXGroup(ref MODBUSSocket))
                        {
                            ErrExit("Missing KNX address in KNX_MASTER");
                            return false;
                        }

                        int KNXAddr = MODBUSSocket;

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in KNX_MASTER");
                            return false;
                        }

                        // The master is listed in MyKNXServers. KNX_GROUP lines refer to it by its
                        // position in that list.
                        MyKNXServer = new KNXMaster(this, COMPort, MODBUSBaudRate, KNXAddr, fs[fsindex].ReadLine());
                        MyKNXServers.Add(MyKNXServer);
                    } else if (fs[fsindex].CheckLine("KNX_GROUP", ref TmpStr)) {
                        bool printerror = false;
                        Scanner TmpScan = new Scanner();
                        int KNXType;
                        int KNXAccess;

                        TmpScan.Load(TmpStr);

                        // The master number must be a literal integer.
                        if (!TmpScan.ScanInteger(ref MODBUSSocket))
                        {
                            ErrExit("Missing KNX master number after KNX_MASTER");
                            return false;
                        }

                        int MasterNr = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing ; after KNX MASTER in KNX_MASTER");
                            return false;
                        }

                        // The start group uses KNX group notation.
                        if (!TmpScan.ScanKNXGroup(ref MODBUSSocket))
                        {
                            ErrExit("Missing KNX start group in KNX_MASTER");
                            return false;
                        }

                        // EndGroup starts as a copy of StartGroup and is replaced when an end
                        // group is scanned.
                        int StartGroup = MODBUSSocket;
                        int EndGroup = MODBUSSocket;

                        // Either "-" or ";" is accepted between the start and end group.
                        if (!(TmpScan.ScanToken("-") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror == false)
                        {
                            if (!TmpScan.ScanKNXGroup(ref MODBUSSocket))
                            {
                                ErrExit("Missing KNX end group in KNX_MASTER");
                                return false;
                            }
                            EndGroup = MODBUSSocket;
                        }

                        if (!(TmpScan.ScanToken("=") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing = after KNX groups in KNX_MASTER");
                            return false;
                        }

                        // The data type keywords are tried in this order, and the first one that
                        // matches wins. An unknown word ends loading.
                        if (TmpScan.ScanToken("BIT"))
                        {
                            KNXType = (int)KNX_DataType.KNX_BIT;
                        } else if (TmpScan.ScanToken("CHAR")) {
                            KNXType = (int)KNX_DataType.KNX_CHAR;
                        } else if (TmpScan.ScanToken("UBYTE")) {
                            KNXType = (int)KNX_DataType.KNX_UBYTE;
                        } else if (TmpScan.ScanToken("PERCENT")) {
                            KNXType = (int)KNX_DataType.KNX_PERCENT;
                        } else if (TmpScan.ScanToken("ANGLE")) {
                            KNXType = (int)KNX_DataType.KNX_ANGLE;
                        } else if (TmpScan.ScanToken("BYTE")) {
                            KNXType = (int)KNX_DataType.KNX_BYTE;
                        } else if (TmpScan.ScanToken("UWORD")) {
                            KNXType = (int)KNX_DataType.KNX_UWORD;
                        } else if (TmpScan.ScanToken("WORD")) {
                            KNXType = (int)KNX_DataType.KNX_WORD;
                        } else if (TmpScan.ScanToken("VALUE")) {
                            KNXType = (int)KNX_DataType.KNX_VALUE;
                        } else if (TmpScan.ScanToken("TIME")) {
                            KNXType = (int)KNX_DataType.KNX_TIME;
                        } else if (TmpScan.ScanToken("DATE")) {
                            KNXType = (int)KNX_DataType.KNX_DATE;
                        } else if (TmpScan.ScanToken("UDWORD")) {
                            KNXType = (int)KNX_DataType.KNX_UDWORD;
                        } else if (TmpScan.ScanToken("DWORD")) {
                            KNXType = (int)KNX_DataType.KNX_DWORD;
                        } else if (TmpScan.ScanToken("FLOAT")) {
                            KNXType = (int)KNX_DataType.KNX_FLOAT;
                        } else if (TmpScan.ScanToken("STRING")) {
                            KNXType = (int)KNX_DataType.KNX_STRING;
                        } else if (TmpScan.ScanToken("GENERIC")) {
                            KNXType = (int)KNX_DataType.KNX_GENERIC;
                        } else {
                            KNXType = (int)KNX_DataType.KNX_BIT;
                            ErrExit("Missing or wrong KNX datatype in KNX_MASTER");
                            return false;
                        }

                        // Only ";" is accepted between the data type and the access mode.
                        if (!TmpScan.ScanToken(";"))
                        {
                            ErrExit("Missing ; after KNX data type in KNX_MASTER");
                            return false;
                        }

                        // The access mode is RW, R or W, tested in that order, so RW is checked
                        // before R.
                        if (TmpScan.ScanToken("RW"))
                        {
                            KNXAccess = (int)KNX_AccessType.KNX_READWRITE;
                        } else if (TmpScan.ScanToken("R")) {
                            KNXAccess = (int)KNX_AccessType.KNX_READ;
                        } else if (TmpScan.ScanToken("W")) {
                            KNXAccess = (int)KNX_AccessType.KNX_WRITE;
                        } else {
                            KNXAccess = (int)KNX_AccessType.KNX_READ;
                            ErrExit("Missing or wrong KNX access in KNX_MASTER");
                            return false;
                        }

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in KNX_MASTER");
                            return false;
                        }

                        // A master number outside the list is accepted, and the group definition
                        // is dropped without a message.
                        if (MasterNr >= 0)
                        {
                            if (MasterNr < MyKNXServers.Count)
                            {
                                KNXMaster MyKNXServer = (KNXMaster)MyKNXServers[MasterNr];
                                // AddDefineGroup also receives the master number, along with the
                                // range, the type and access as integers, and the source line.
                                MyKNXServer.AddDefineGroup(MasterNr, StartGroup, EndGroup, KNXType, KNXAccess, fs[fsindex].ReadLine());
                            }
                        }
                    } else if (fs[fsindex].CheckLine("ASCII_MASTER", ref TmpStr)) {
                        string ComPortName = "";
                        bool printerror = false;
                        Scanner TmpScan = new Scanner();
                        int MyBaudRate;
                        int MyByteSize;
                        int MyParity;
                        int MyStopSize;
                        int MyEndChar;
                        ASCIIMaster MyServer = null;

                        TmpScan.Load(TmpStr);

                        if (!TmpScan.ScanText(ref ComPortName))
                        {
                            ErrExit("Missing COM port name after ASCII_MASTER");
                            return false;
                        }

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after PORT in ASCII_MASTER");
                            return false;
                        }

                        if (!TmpScan.ScanInteger(ref MODBUSSocket))
                        {
                            ErrExit("Missing baudrate in ASCII_MASTER");
                            return false;
                        }

                        MyBaudRate = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after BAUDRATE in ASCII_MASTER");
                            return false;
                        }

                        if (!TmpScan.ScanInteger(ref MODBUSSocket))
                        {
                            ErrExit("Missing bytesize in ASCII_MASTER");
                            return false;
                        }

                        MyByteSize = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after BYTESIZE in ASCII_MASTER");
                            return false;
                        }

                        if (!TmpScan.ScanInteger(ref MODBUSSocket))
                        {
                            ErrExit("Missing parity in ASCII_MASTER");
                            return false;
                        }

                        MyParity = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after PARITY in ASCII_MASTER");
                            return false;
                        }

                        if (!TmpScan.ScanInteger(ref MODBUSSocket))
                        {
                            ErrExit("Missing stopbits in ASCII_MASTER");
                            return false;
                        }

                        MyStopSize = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after STOPBIT in ASCII_MASTER");
                            return false;
                        }

                        // The end character is read with ScanNumber, unlike the fields before it,
                        // which use ScanInteger.
                        if (!TmpScan.ScanNumber(ref MODBUSSocket))
                        {
                            ErrExit("Missing lastchar in ASCII_MASTER");
                            return false;
                        }

                        MyEndChar = MODBUSSocket;

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in ASCII_MASTER");
                            return false;
                        }

                        // All six settings and the source line go to the constructor. The master
                        // is started after parsing.
                        MyServer = new ASCIIMaster(this, ComPortName, MyBaudRate, MyByteSize, MyParity, MyStopSize, MyEndChar, fs[fsindex].ReadLine());
                        MyASCIIServers.Add(MyServer);
                    } else if (fs[fsindex].CheckOneInteger("MODBUSTCP", ref MODBUSSocket)) {
                        MyMODBUSServer = new MODBUSServer(this, fs[fsindex].ReadLine());
                        MyMODBUSServer.SetIP("", MODBUSSocket);
                    } else if (fs[fsindex].CheckLine("TEXTTCP", ref TmpStr)) {
                        bool printerror = false;
                        Scanner TmpScan = new Scanner();

                        TmpScan.Load(TmpStr);

                        if (!TmpScan.ScanInteger(ref MODBUSSocket))
                        {
                            ErrExit("Missing socket number in TEXTTCP");
                            return false;
                        }

                        int HisSocket = MODBUSSocket;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing , after socket number in TEXTTCP");
                            return false;
                        }

                        // The encoding code is passed to TextServer unchanged, without a range
                        // check.
                        if (!TmpScan.ScanInteger(ref MODBUSUnit))
                        {
                            ErrExit("Missing 2 for UTF8 or 1 for UNICODE or 0 for ASCII in TEXTTCP");
                            return false;
                        }

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in TEXTTCP");
                            return false;
                        }

                        // The TextServer gets an empty address and the socket number. It starts
                        // after parsing.
                        MyTextServer = new TextServer(this, MODBUSUnit, fs[fsindex].ReadLine());
                        MyTextServer.SetIP("", HisSocket);
                    } else if (fs[fsindex].CheckLine("USERTCP_SERVER", ref TmpStr)) {
                        Scanner TmpScan = new Scanner();

                        TmpScan.Load(TmpStr);

                        if (!TmpScan.ScanInteger(ref MODBUSSocket))
                        {
                            ErrExit("Missing socket number in TEXTTCP");
                            return false;
                        }

                        int HisSocket = MODBUSSocket;

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in TEXTTCP");
                            return false;
                        }

                        // The source line goes to the constructor, and an empty address and the
                        // socket to SetIP.
                        MyUserServer = new UserServer(this, fs[fsindex].ReadLine());
                        MyUserServer.SetIP("", HisSocket);
                    } else if (fs[fsindex].CheckLine("USERTCP_CLIENT", ref TmpStr)) {
                        Scanner TmpScan = new Scanner();
                        string TextServerIP = "";
                        bool printerror = false;

                        TmpScan.Load(TmpStr);

                        if (TmpScan.ScanName(ref TmpStr)) {
                            // In case this is an Constant for an IP-address

                            if (!TestIPConst(TmpStr, ref TmpStr))
                            {
                                string ConstIP = SearchStringDefinition(TmpStr);

                                if (ConstIP == "")
                                {
                                    TmpStr = "127.0.0.1";
                                } else {
                                    TmpStr = ConstIP;
                                }
                            }
                            
                        } else {
                            if (!TmpScan.ScanIP(ref TmpStr))
                            {
                                ErrExit("Missing IP address in TEXTTCP_SERVER");
                                return false;
                            }
                        }

                        TextServerIP = TmpStr;

                        if (!(TmpScan.ScanToken(",") || TmpScan.ScanToken(";")))
                        {
                            printerror = true;
                        }

                        if (printerror)
                        {
                            ErrExit("Missing ; after IP in TEXTTCP_SERVER");
                            return false;
                        }

                        
                        if (TmpScan.ScanName(ref TmpStr)) {
                            if (CheckIntConst(TmpStr, ref MODBUSSocket) == false)
                            {
                                return false;
                            }
                        } else {
                            if (!TmpScan.ScanInteger(ref MODBUSSocket))
                            {
                                ErrExit("Missing socket in TEXTTCP_SERVER");
                                return false;
                            }
                        }

                        int TextServerSocket = MODBUSSocket;

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in TEXTTCP_SERVER");
                            return false;
                        }

                        // The constructor always receives 1000 as its second argument here,
                        // together with the source line.
                        MyUserClient = new UserClientSocket(this, 1000, fs[fsindex].ReadLine());
                        MyUserClient.SetIP(TextServerIP, TextServerSocket);
                    } else if (fs[fsindex].CheckLine("SWFPOLICY", ref TmpStr)) {
                        Scanner TmpScan = new Scanner();

                        TmpScan.Load(TmpStr);

                        if (!TmpScan.ScanInteger(ref MODBUSSocket))
                        {
                            ErrExit("Missing socket number in SWFPOLICY");
                            return false;
                        }

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in SWFPOLICY");
                            return false;
                        }

                        // The constructor always receives false as its second argument here.
                        MySWFPolicyServer = new SWFPolicyServer(this, false, fs[fsindex].ReadLine());
                        MySWFPolicyServer.SetIP("", MODBUSSocket);
                    } else if (fs[fsindex].CheckLine("RELUX_MASTER", ref TmpStr)) {
                        Scanner TmpScan = new Scanner();
                        RELUX MyRELUXServer = null;

                        TmpScan.Load(TmpStr);

                        if (!TmpScan.ScanText(ref TmpStr))
                        {
                            ErrExit("Missing COM port in RELUX_SERVER");
                            return false;
                        }

                        if (!(TmpScan.ScanToken(",")))
                        {
                            ErrExit("Missing , after IP in MODBUSTCP_SERVER");
                            return false;
                        }

                        if (!TmpScan.ScanInteger(ref MODBUSSocket))
                        {
                            ErrExit("Missing amount of LED plates in RELUX_SERVER");
                            return false;
                        }

                        if (!TmpScan.ScanEOL())
                        {
                            ErrExit("Too many characters after end of line in RELUX_SERVER");
                            return false;
                        }

                        // TmpStr still holds the COM port, since nothing after ScanText wrote to
                        // it.
                        MyRELUXServer = new RELUX(TmpStr, MODBUSSocket);
                        // Like WINAMP, HTTP and DBX, RELUX is started before parsing ends, so it
                        // also runs in compile and special modes.
                        MyRELUXServer.Start();
                        MyRELUXServers.Add(MyRELUXServer);
                    } else if (fs[fsindex].CheckString("TEMPLATE_START", ref TokenStr)) {
                        TemplateStruct MyTemplate = new TemplateStruct();

                        MyTemplate.TemplateName = TokenStr;
                        MyTemplate.StartLine = AktLine;
                        // The short file name of the file that holds the definition is stored.
                        // Expansion uses it to label the lines it hands to the scanner.
                        MyTemplate.StartFileName = fs[fsindex].GetShortFileName();

                        // ActualTemplate stays set while the body is captured and is cleared at
                        // the end marker.
                        ActualTemplate = MyTemplate.TemplateName;

                        // Put all Lines into String field

                        MyTemplate.Lines = new ArrayList();

                        bool TemplateEndFound = false;

                        // In special mode with the command TEMPLATES, each template definition is
                        // echoed as file(line):TEMPLATE:name.
                        if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "TEMPLATES")
                        {
                            System.Console.WriteLine(MyConfig + "(" + AktLine + "):TEMPLATE:" + MyTemplate.TemplateName);
                        }

                        // The compile branch also prints the start and end lines. Apart from that,
                        // both loops capture the same way.
                        if (MainFrm.DoCompile != 0)
                        {
                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")     TEMPLATE     " + MyTemplate.TemplateName + "    " + fs[fsindex].ReadLine());
                            // Capture reads only from the innermost file. When that file ends
                            // first, all its remaining lines belong to the template.
                            while (fs[fsindex].NextLine())
                            {
                                string TmpFS = "";

                                AktLine = fs[fsindex].GetLine();
                                TmpFS = fs[fsindex].ReadLine();

                                // The test is a plain substring search on the raw line. Any line
                                // that mentions TEMPLATE_END anywhere, even inside quoted text,
                                // ends the body, and that line itself is not stored.
                                if (TmpFS.IndexOf("TEMPLATE_END") >= 0)
                                {
                                    System.Console.WriteLine(MyConfig + "(" + AktLine + ")     TEMPLATE     " + MyTemplate.TemplateName + "     " + fs[fsindex].ReadLine());
                                    TemplateEndFound = true;
                                    ActualTemplate = "";
                                    break;
                                }

                                // Lines are stored exactly as read, comments and blank lines
                                // included, so that @NAME@ placeholders can be replaced when the
                                // template is used.
                                MyTemplate.Lines.Add(TmpFS);
                            }
                        } else {
                            // Normal-mode capture works the same way, without echoing the start
                            // and end lines.
                            while (fs[fsindex].NextLine())
                            {
                                string TmpFS = "";

                                AktLine = fs[fsindex].GetLine();
                                TmpFS = fs[fsindex].ReadLine();

                                if (TmpFS.IndexOf("TEMPLATE_END") >= 0)
                                {
                                    ActualTemplate = "";
                                    TemplateEndFound = true;
                                    break;
                                }

                                MyTemplate.Lines.Add(TmpFS);
                            }
                        }

                        // The template is stored even when no end marker was seen. Because lookup
                        // stops at the first match, a later template with the same name is never
                        // used.
                        MyTemplates.Add(MyTemplate);
                    } else if (fs[fsindex].CheckString("SCENE_START", ref TokenStr)) {
                        NewSceneStruct MyNewScene = new NewSceneStruct();
                        // MySceneTemplates resolves entry names and CONNECT values against the
                        // scene's TEMPLATE setting, and FindIndex gives positions that LastName
                        // continues from.
                        Templates MySceneTemplates = new Templates(this);
                        bool SceneEndFound = false;

                        // LastName is the position in names used by the next "+" entry. It
                        // restarts at 0 in every scene.
                        LastName = 0;

                        MyNewScene.Name = TokenStr;
                        MyNewScene.CaptionText = "";
                        MyNewScene.CaptionFontName = "Arial";
                        MyNewScene.CaptionFontStyle = System.Drawing.FontStyle.Regular;
                        MyNewScene.CaptionFontSize = 12;
                        MyNewScene.CaptionFontColor = System.Drawing.Color.White;
                        MyNewScene.TextFontName = "Arial";
                        MyNewScene.TextFontStyle = System.Drawing.FontStyle.Regular;
                        MyNewScene.TextFontSize = 10;
                        MyNewScene.TextFontColor = System.Drawing.Color.White;
                        MyNewScene.HeaderFontName = "Arial";
                        MyNewScene.HeaderFontStyle = System.Drawing.FontStyle.Regular;
                        MyNewScene.HeaderFontSize = 10;
                        MyNewScene.HeaderFontColor = System.Drawing.Color.White;
                        MyNewScene.LinkBack = "__BACK__";
                        MyNewScene.LinkHome = "__HOME__";
                        // PageTimeout stays 0 unless PAGETIMEOUT or SCENETIMEOUT sets it.
                        MyNewScene.PageTimeout = 0;
                        // MaxSizeX and MaxSizeY stay at 2048 unless a MAXSIZE line sets both
                        // together.
                        MyNewScene.MaxSizeX = 2048;
                        MyNewScene.MaxSizeY = 2048;
                        MyNewScene.Template = "";
                        MyNewScene.ForeColor = System.Drawing.Color.White;
                        MyNewScene.BackColor = System.Drawing.Color.Black;
                        // Frame, border and gap defaults. BorderX and BorderY are also the
                        // starting borders of every entry that follows in this scene.
                        MyNewScene.Frame = 4;
                        MyNewScene.BorderX = 2;
                        MyNewScene.BorderY = 2;
                        MyNewScene.GapX = 4;
                        MyNewScene.GapY = 4;
                        MyNewScene.BackgroundImage = "";
                        // Entries receives each entry at its ENTRY_END, in file order.
                        MyNewScene.Entries = new ArrayList();
                        // UpdateIntervall stays 0 unless an UPDATE line sets it.
                        MyNewScene.UpdateIntervall = 0;
                        MyNewScene.CalcEnter = "";
                        MyNewScene.CalcExit = "";
                        MyNewScene.CalcWhile = "";
                        MyNewScene.Macro1 = "";
                        MyNewScene.Macro2 = "";
                        MyNewScene.Macro3 = "";
                        MyNewScene.Macro4 = "";
                        MyNewScene.Macro5 = "";
                        MyNewScene.Macro6 = "";
                        MyNewScene.Macro7 = "";
                        MyNewScene.Macro8 = "";
                        MyNewScene.Macro9 = "";
                        MyNewScene.ButtonImage = "";

                        // In special mode with the command SCENES, each scene is echoed as
                        // file(line):SCENE:name.
                        if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "SCENES")
                        {
                            System.Console.WriteLine(MyConfig + "(" + AktLine + "):SCENE:" + MyNewScene.Name);
                        }

                        // The compile branch and the else branch hold the same scene parser, and
                        // this one also prints trace lines for SCENE_START, SCENE_END and each
                        // ENTRY. A keyword added or changed in one branch needs the same change in
                        // the other.
                        if (MainFrm.DoCompile != 0)
                        {
                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")     SCENE     " + MyNewScene.Name + "    " + fs[fsindex].ReadLine());
                            // Scene lines are read from the innermost file only. If that file ends
                            // inside the scene, this loop stops, and the missing SCENE_END is
                            // reported below.
                            while (fs[fsindex].NextLine())
                            {
                                AktLine = fs[fsindex].GetLine();
                                // Leading blanks are skipped before each keyword test on the line.
                                fs[fsindex].IgnoreBlanks();
                                // SCENE_END ends the scene. Entries still open at that point are
                                // never added, because an ENTRY block is read by its own loop
                                // below.
                                if (fs[fsindex].CheckToken("SCENE_END"))
                                {
                                    System.Console.WriteLine(MyConfig + "(" + AktLine + ")     SCENE     " + MyNewScene.Name + "     " + fs[fsindex].ReadLine());
                                    SceneEndFound = true;
                                    break;
                                } else if (fs[fsindex].ParseExprToken("USE_TEMPLATE", ref TmpStr)) {
                                    // Got use Template statement

                                    bool printerror = true;

                                    // Read Template parameters

                                    Scanner MyScanner = new Scanner();
                                    // USE_TEMPLATE name; P1=expr; P2=expr ... expands a template
                                    // in place. printerror is inverted in this block: it starts
                                    // true, means "all parts were read", and is cleared when any
                                    // part is missing.
                                    string MyTemplateName = "";
                                    // Up to 256 parameters. MyOrigTokenArray holds the names and
                                    // MyTokenArray the evaluated texts, at the same index.
                                    string[] MyOrigTokenArray = new string[256];
                                    string[] MyTokenArray = new string[256];
                                    // MyTokenLoaded counts stored parameters, and is also the
                                    // number of substitutions made on each template line.
                                    int MyTokenLoaded = 0;

                                    // The scanner works on the text after USE_TEMPLATE that
                                    // ParseExprToken returned.
                                    MyScanner.Load(TmpStr);

                                    // The template name must be text. If it is missing, the shared
                                    // "Missing templatename" message is given after the parameter
                                    // loop.
                                    if (!MyScanner.ScanText(ref MyTemplateName))
                                    {
                                        printerror = false;
                                    }

                                    // InTemplate is true while the innermost scanner is delivering
                                    // lines of an expanded template. A template body therefore
                                    // cannot use USE_TEMPLATE itself.
                                    if (fs[fsindex].InTemplate())
                                    {
                                        // Do not allow nested template inclusion

                                        ErrExit("Nested USE_TEMPLATE " + MyTemplateName + " is not allowed within USE_TEMPLATE statement");
                                        return false;
                                    }

                                    // Each pass needs ";" or "," before a parameter, and without
                                    // one the parameter list is over. The loop also stops once 256
                                    // parameters are stored.
                                    do {
                                        if ((MyScanner.ScanToken(";") || MyScanner.ScanToken(",")) == false)
                                        {
                                            break;
                                        }

                                        // A failed part clears printerror, but the pass still
                                        // stores a value. The error is reported only after the
                                        // loop.
                                        if (!MyScanner.ScanName(ref MyOrigTokenArray[MyTokenLoaded]))
                                        {
                                            printerror = false;
                                        }

                                        if (!MyScanner.ScanToken("="))
                                        {
                                            printerror = false;
                                        }

                                        // SkipExpression returns the parameter's expression text
                                        // in ParamStr, and the evaluation below works on that
                                        // text.
                                        if (!MyScanner.SkipExpression(ref ParamStr))
                                        {
                                            printerror = false;
                                        }

                                        // Both outputs are cleared before each parameter is
                                        // evaluated.
                                        TestValue = 0;
                                        Errtext = "";
                                        // Each parameter is evaluated once, at this point, by a
                                        // fresh Expression with no scene. The value substituted
                                        // into the template is the text that comes back in
                                        // Errtext, and TestValue is not used.
                                        Expression ParamExpression = new Expression(this, null);
                                        ParamExpression.SetValue(0, "");

                                        // A failed evaluation substitutes the literal text
                                        // <EXPRERR> instead of ending the load.
                                        if (ParamExpression.EvalExpression(0, ParamStr, ref TestValue, ref Errtext))
                                        {
                                            MyTokenArray[MyTokenLoaded++] = Errtext;
                                        } else {
                                            MyTokenArray[MyTokenLoaded++] = "<EXPRERR>";
                                        }
                                    } while (MyTokenLoaded < 256);

                                    // The parameter list must end the line.
                                    if (!MyScanner.ScanEOL())
                                    {
                                        printerror = false;
                                    }

                                    // Every check passed, so the template is looked up and
                                    // expanded.
                                    if (printerror)
                                    {
                                        // Everything was ok, so get template and substitute return value

                                        TemplateStruct MyTemplateStruct = null;
                                        // TemplateIndex stays -1 when no stored template has the
                                        // requested name.
                                        int TemplateIndex = -1;
                                        string[] MySubstArray;
                                        string TmpString;

                                        // Search Template based on it's name

                                        for (i = 0; i < MyTemplates.Count; i++)
                                        {
                                            // Templates are searched in definition order, and the
                                            // first one with the exact name wins. A template must
                                            // therefore be defined earlier in the file than its
                                            // first use.
                                            MyTemplateStruct = (TemplateStruct)MyTemplates[i];

                                            if (MyTemplateStruct.TemplateName == MyTemplateName)
                                            {
                                                TemplateIndex = i;
                                                break;
                                            }
                                        }

                                        // An unknown template name ends loading.
                                        if (TemplateIndex == -1)
                                        {
                                            ErrExit("Unkonwn templatename " + MyTemplateName + " used!");
                                            return false;
                                        }

                                        // The substitution works on a copy, and the stored
                                        // template stays unchanged, so it can be expanded again
                                        // with other parameters.
                                        MySubstArray = new string[MyTemplateStruct.Lines.Count];

                                        for (i = 0; i < MyTemplateStruct.Lines.Count; i++)
                                        {
                                            TmpString = (string)MyTemplateStruct.Lines[i];

                                            // Placeholders have the form @NAME@ and are replaced
                                            // one parameter at a time, in the order given. A value
                                            // that contains the placeholder of a later parameter
                                            // is replaced again: with A giving the text @B@ and B
                                            // giving x, the line "@A@" becomes "@B@" and then "x".
                                            for (j = 0; j < MyTokenLoaded; j++)
                                            {
                                                TmpString = TmpString.Replace("@" + MyOrigTokenArray[j] + "@", MyTokenArray[j]);
                                            }

                                            MySubstArray[i] = TmpString;
                                        }

                                        // The substituted lines go to the current scanner through
                                        // LoadTemplate, labelled with file name and template name
                                        // joined by a colon and with the template's first line
                                        // number.
                                        fs[fsindex].LoadTemplate(MyTemplateStruct.StartFileName + ":" + MyTemplateStruct.TemplateName, MySubstArray, MyTemplateStruct.StartLine);
                                    } else {
                                        // Shared message for a missing name, parameter name, "=",
                                        // expression, or trailing text.
                                        ErrExit("Missing templatename after USE_TEMPLATE");
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("CAPTION", ref TmpStr)) {
                                    // Scene expressions such as the caption, the ONENTER, ONEXIT
                                    // and ONWHILE handlers, the nine macros and the link targets
                                    // are stored as source text. In compile mode each one is also
                                    // test-evaluated, and a failure prints the line and ends
                                    // loading.
                                    MyNewScene.CaptionText = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("ONENTER", ref TmpStr)) {
                                    // ONENTER is stored in CalcEnter. Only compile mode checks it
                                    // here; running it is left to the code that uses the scene.
                                    MyNewScene.CalcEnter = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("ONEXIT", ref TmpStr)) {
                                    MyNewScene.CalcExit = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("ONWHILE", ref TmpStr)) {
                                    MyNewScene.CalcWhile = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO1", ref TmpStr)) {
                                    // MACRO1 to MACRO9 each fill their own field. A repeated
                                    // keyword keeps the last value.
                                    MyNewScene.Macro1 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO2", ref TmpStr)) {
                                    MyNewScene.Macro2 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO3", ref TmpStr)) {
                                    MyNewScene.Macro3 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO4", ref TmpStr)) {
                                    MyNewScene.Macro4 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO5", ref TmpStr)) {
                                    MyNewScene.Macro5 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO6", ref TmpStr)) {
                                    MyNewScene.Macro6 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO7", ref TmpStr)) {
                                    MyNewScene.Macro7 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO8", ref TmpStr)) {
                                    MyNewScene.Macro8 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO9", ref TmpStr)) {
                                    MyNewScene.Macro9 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("LINKBACK", ref TmpStr)) {
                                    // LINKBACK and LINKHOME replace the __BACK__ and __HOME__
                                    // defaults with expression text.
                                    MyNewScene.LinkBack = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("LINKHOME", ref TmpStr)) {
                                    MyNewScene.LinkHome = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseIntToken("PAGETIMEOUT", ref MODBUSSocket)) {
                                    // PAGETIMEOUT and SCENETIMEOUT set the same field, and the
                                    // later line wins.
                                    MyNewScene.PageTimeout = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("SCENETIMEOUT", ref MODBUSSocket)) {
                                    // SCENETIMEOUT is the second spelling and writes PageTimeout
                                    // too.
                                    MyNewScene.PageTimeout = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("FRAME", ref MODBUSSocket)) {
                                    // FRAME here is a scene integer. Inside an ENTRY, FRAME only
                                    // appears as a TYP or ALIGN value.
                                    MyNewScene.Frame = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("BORDERX", ref MODBUSSocket)) {
                                    MyNewScene.BorderX = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("BORDERY", ref MODBUSSocket)) {
                                    MyNewScene.BorderY = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("UPDATE", ref MODBUSSocket)) {
                                    // UPDATE sets UpdateIntervall, which defaults to 0.
                                    MyNewScene.UpdateIntervall = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("GAPX", ref MODBUSSocket)) {
                                    MyNewScene.GapX = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("GAPY", ref MODBUSSocket)) {
                                    MyNewScene.GapY = MODBUSSocket;
                                } else if (fs[fsindex].ParseStringToken("TEMPLATE", ref TmpStr)) {
                                    // TEMPLATE names the Templates layout used to resolve later
                                    // entry names and CONNECT values. It only affects entries that
                                    // come after it, because the resolution happens when each
                                    // entry is read.
                                    MyNewScene.Template = TmpStr;
                                } else if (fs[fsindex].ParseStringToken("BUTTON", ref TmpStr)) {
                                    // BUTTON inside a scene sets the scene's image. Entries that
                                    // start later copy it.
                                    MyNewScene.ButtonImage = TmpStr;
                                } else if (fs[fsindex].ParseStringToken("BACKGROUNDIMAGE", ref TmpStr)) {
                                    // BACKGROUNDIMAGE is stored as a plain string, not as an
                                    // expression.
                                    MyNewScene.BackgroundImage = TmpStr;
                                } else if (fs[fsindex].ParseTwoIntsToken("MAXSIZE", ref MODBUSSocket, ref MODBUSUnit)) {
                                    // MAXSIZE sets both maximum sizes in one line.
                                    MyNewScene.MaxSizeX = MODBUSSocket;
                                    MyNewScene.MaxSizeY = MODBUSUnit;
                                } else if (fs[fsindex].ParseFontToken("CAPTIONFONT", ref TmpStr, ref MyFont, ref MyFontStyle)) {
                                    // Scene fonts become the starting fonts of later entries.
                                    // CAPTIONFONT is used only by the scene itself.
                                    MyNewScene.CaptionFontName = TmpStr;
                                    MyNewScene.CaptionFontSize = MyFont;
                                    MyNewScene.CaptionFontStyle = MyFontStyle;
                                } else if (fs[fsindex].ParseColorToken("CAPTIONFONTCOLOR", ref MyColor)) {
                                    MyNewScene.CaptionFontColor = MyColor;
                                } else if (fs[fsindex].ParseFontToken("HEADERFONT", ref TmpStr, ref MyFont, ref MyFontStyle)) {
                                    MyNewScene.HeaderFontName = TmpStr;
                                    MyNewScene.HeaderFontSize = MyFont;
                                    MyNewScene.HeaderFontStyle = MyFontStyle;
                                } else if (fs[fsindex].ParseColorToken("HEADERFONTCOLOR", ref MyColor)) {
                                    MyNewScene.HeaderFontColor = MyColor;
                                } else if (fs[fsindex].ParseFontToken("TEXTFONT", ref TmpStr, ref MyFont, ref MyFontStyle)) {
                                    MyNewScene.TextFontName = TmpStr;
                                    MyNewScene.TextFontSize = MyFont;
                                    MyNewScene.TextFontStyle = MyFontStyle;
                                } else if (fs[fsindex].ParseColorToken("TEXTFONTCOLOR", ref MyColor)) {
                                    MyNewScene.TextFontColor = MyColor;
                                } else if (fs[fsindex].ParseColorToken("FORECOLOR", ref MyColor)) {
                                    MyNewScene.ForeColor = MyColor;
                                } else if (fs[fsindex].ParseColorToken("BACKCOLOR", ref MyColor)) {
                                    MyNewScene.BackColor = MyColor;
                                }

                                // Test for start of entries in scene

                                fs[fsindex].IgnoreBlanks();

                                // ENTRY_START is tested after the property chain, on the same
                                // line, so it is found whether or not a property keyword matched
                                // first. A scene line that matches nothing is ignored without an
                                // error.
                                if (fs[fsindex].CheckString("ENTRY_START", ref TmpStr))
                                {
                                    // A new struct for every entry. Its fields are all filled
                                    // below before any ENTRY line is read.
                                    MyNewEntry = new NewEntryStruct();
                                    // OriginalName first holds the name exactly as written. A
                                    // later POS or RELATIVE line replaces it with the numbers from
                                    // that line.
                                    MyNewEntry.OriginalName = TmpStr;

                                    // Errtext receives the resolved name from CheckName, so it is
                                    // cleared first.
                                    Errtext = "";

                                    // "+" takes the next name from names and "++" skips one name
                                    // first. With LastName at 2, "+" gives names[2] and leaves 3,
                                    // while "++" gives names[3] and leaves 4.
                                    if (TmpStr == "+")
                                    {
                                        // There is no bounds check on names here. How many "+"
                                        // entries a scene can hold depends on the length of that
                                        // array.
                                        MyNewEntry.Name = names[LastName++];
                                    } else if (TmpStr == "++") {
                                        LastName++;
                                        MyNewEntry.Name = names[LastName++];
                                    } else if (MySceneTemplates.CheckName(TmpStr, ref Errtext, MyNewScene.Template)) {
                                        MyNewEntry.Name = Errtext;
                                        LastName = MySceneTemplates.FindIndex(MyNewEntry.Name) + 1;
                                    } else {
                                        // A name that is not resolved is kept as written, and it
                                        // still moves LastName in the same way.
                                        MyNewEntry.Name = TmpStr;
                                        LastName = MySceneTemplates.FindIndex(MyNewEntry.Name) + 1;
                                    }

                                    // Connect, Position and all expression fields start empty, so
                                    // an entry that sets nothing has no connection and no
                                    // handlers.
                                    MyNewEntry.Connect = "";
                                    MyNewEntry.Position = "";
                                    MyNewEntry.Caption = "";
                                    MyNewEntry.CaptionTop = "";
                                    MyNewEntry.StaticHeader = "";
                                    MyNewEntry.Header = "";
                                    // Fonts, colours, borders and button image are copied from the
                                    // scene as it is at this moment. Scene settings that appear
                                    // after this ENTRY_START do not reach this entry.
                                    MyNewEntry.TextFontName = MyNewScene.TextFontName;
                                    MyNewEntry.TextFontSize = MyNewScene.TextFontSize;
                                    MyNewEntry.TextFontStyle = MyNewScene.TextFontStyle;
                                    MyNewEntry.TextFontColor = MyNewScene.TextFontColor;
                                    MyNewEntry.HeaderFontName = MyNewScene.HeaderFontName;
                                    MyNewEntry.HeaderFontSize = MyNewScene.HeaderFontSize;
                                    MyNewEntry.HeaderFontStyle = MyNewScene.HeaderFontStyle;
                                    MyNewEntry.HeaderFontColor = MyNewScene.HeaderFontColor;
                                    // The entry's colours start from the scene colours. FORECOLOR
                                    // and BACKCOLOR inside the entry override them.
                                    MyNewEntry.ForeColor = MyNewScene.ForeColor;
                                    MyNewEntry.BackColor = MyNewScene.BackColor;
                                    MyNewEntry.Image = "";
                                    // Alignment is free text set only through ALIGN and defaults
                                    // to CENTER.
                                    MyNewEntry.Alignment = "CENTER";
                                    MyNewEntry.l = 0;
                                    MyNewEntry.t = 0;
                                    MyNewEntry.w = 0;
                                    MyNewEntry.h = 0;
                                    MyNewEntry.rl = 0;
                                    MyNewEntry.rt = 0;
                                    MyNewEntry.rw = 0;
                                    MyNewEntry.rh = 0;
                                    // Expression fields start as empty text, which is what the
                                    // entry keeps when its line does not set them.
                                    MyNewEntry.Expression = "";
                                    MyNewEntry.SetValue = "";
                                    MyNewEntry.Graph = "";
                                    MyNewEntry.OnRightClick = "";
                                    MyNewEntry.DigitFormat = "0.00";
                                    MyNewEntry.Visible = "";
                                    MyNewEntry.ActualText = "<NAT>";
                                    MyNewEntry.ActualValue = Double.NaN;
                                    // IncDec defaults to the expression text "1".
                                    MyNewEntry.IncDec = "1";
                                    MyNewEntry.OnStart = "";
                                    MyNewEntry.SelectedColorChange = "";
                                    MyNewEntry.BackColorChange = "";
                                    MyNewEntry.ForeColorChange = "";
                                    MyNewEntry.HeaderColorChange = "";
                                    MyNewEntry.ImageChange = "";
                                    MyNewEntry.ImageUp = "";
                                    MyNewEntry.ImageDown = "";
                                    MyNewEntry.SetValueUp = "";
                                    MyNewEntry.SetValueDown = "";
                                    MyNewEntry.Selected = "";
                                    MyNewEntry.OnRepaintImage = "";
                                    MyNewEntry.OnRepaintCaption = "";
                                    MyNewEntry.OnRepaintVisible = "";
                                    // Borders default to the scene's values at this point, and
                                    // BORDERX and BORDERY inside the entry override them.
                                    MyNewEntry.BorderX = MyNewScene.BorderX;
                                    MyNewEntry.BorderY = MyNewScene.BorderY;
                                    // Entries default to ET_PUSHBUTTON until a TYP line says
                                    // otherwise.
                                    MyNewEntry.Typ = NewEntryTypes.ET_PUSHBUTTON;
                                    // The button image defaults to the scene's, not to the global
                                    // Cfg.ButtonImage.
                                    MyNewEntry.ButtonImage = MyNewScene.ButtonImage;
                                    // An empty RightsView and RightsClick means no rights text was
                                    // given.
                                    MyNewEntry.RightsView = "";
                                    MyNewEntry.RightsClick = "";

                                    // In compile mode the ENTRY_START line is traced with scene
                                    // and entry name.
                                    if (MainFrm.DoCompile != 0)
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + ")     ENTRY     " + MyNewScene.Name + "     " + MyNewEntry.Name + "     " + fs[fsindex].ReadLine());
                                    }

                                    // Entry lines are read until ENTRY_END. Only then is the entry
                                    // added to the scene, so an entry cut off by the end of the
                                    // file is lost.
                                    while (fs[fsindex].NextLine())
                                    {
                                        AktLine = fs[fsindex].GetLine();
                                        // ParamStr is cleared so that a line without a token
                                        // cannot reuse the previous line's keyword.
                                        ParamStr = "";
                                        fs[fsindex].IgnoreBlanks();

                                        // ReadToken puts the first word of the line into ParamStr,
                                        // and that word selects which field the line sets.
                                        if (fs[fsindex].ReadToken(ref ParamStr))
                                        {
                                            // ENTRY_END adds the entry to the scene and returns to
                                            // the scene loop.
                                            if (ParamStr == "ENTRY_END")
                                            {
                                                System.Console.WriteLine(MyConfig + "(" + AktLine + ")     ENTRY     " + MyNewScene.Name + "     " + MyNewEntry.Name + "     " + fs[fsindex].ReadLine());
                                                // The entry is added only here. Any earlier return
                                                // from the method leaves it out.
                                                MyNewScene.Entries.Add(MyNewEntry);
                                                break;
                                            }
                                            // A recognised keyword whose value cannot be parsed
                                            // leaves the field unchanged, without an error.
                                            if (ParamStr == "BUTTON")
                                            {
                                                // BUTTON inside an entry overrides the image
                                                // inherited from the scene.
                                                if (fs[fsindex].ParseStringToken("BUTTON", ref TmpStr))
                                                {
                                                    MyNewEntry.ButtonImage = TmpStr;
                                                }
                                            } else if (ParamStr == "FONT") {
                                                // FONT sets the entry's text font. HEADERFONT sets
                                                // its header font.
                                                if (fs[fsindex].ParseFontToken("FONT", ref TmpStr, ref MyFont, ref MyFontStyle))
                                                {
                                                    MyNewEntry.TextFontName = TmpStr;
                                                    MyNewEntry.TextFontSize = MyFont;
                                                    MyNewEntry.TextFontStyle = MyFontStyle;
                                                }
                                            } else if (ParamStr == "HEADERFONT") {
                                                if (fs[fsindex].ParseFontToken("HEADERFONT", ref TmpStr, ref MyFont, ref MyFontStyle))
                                                {
                                                    MyNewEntry.HeaderFontName = TmpStr;
                                                    MyNewEntry.HeaderFontSize = MyFont;
                                                    MyNewEntry.HeaderFontStyle = MyFontStyle;
                                                }
                                            } else if (ParamStr == "BORDERX") {
                                                // BORDERX and BORDERY override the borders inherited
                                                // from the scene.
                                                if (fs[fsindex].ParseIntToken("BORDERX", ref MODBUSSocket))
                                                {
                                                    MyNewEntry.BorderX = MODBUSSocket;
                                                }
                                            } else if (ParamStr == "BORDERY") {
                                                if (fs[fsindex].ParseIntToken("BORDERY", ref MODBUSSocket))
                                                {
                                                    MyNewEntry.BorderY = MODBUSSocket;
                                                }
                                            } else if (ParamStr == "HEADERCOLOR") {
                                                // HEADERCOLOR and FONTCOLOR set the header and text
                                                // font colours, which start from the scene's
                                                // colours.
                                                if (fs[fsindex].ParseColorToken("HEADERCOLOR", ref MyColor))
                                                {
                                                    MyNewEntry.HeaderFontColor = MyColor;
                                                }
                                            } else if (ParamStr == "FONTCOLOR") {
                                                if (fs[fsindex].ParseColorToken("FONTCOLOR", ref MyColor))
                                                {
                                                    MyNewEntry.TextFontColor = MyColor;
                                                }
                                            } else if (ParamStr == "FORECOLOR") {
                                                if (fs[fsindex].ParseColorToken("FORECOLOR", ref MyColor))
                                                {
                                                    MyNewEntry.ForeColor = MyColor;
                                                }
                                            } else if (ParamStr == "BACKCOLOR") {
                                                if (fs[fsindex].ParseColorToken("BACKCOLOR", ref MyColor))
                                                {
                                                    MyNewEntry.BackColor = MyColor;
                                                }
                                            } else if (ParamStr == "CAPTION") {
                                                // Expression fields are stored as source text and,
                                                // in compile mode, test-evaluated the same way as
                                                // scene expressions.
                                                if (fs[fsindex].ParseExprToken("CAPTION", ref TmpStr))
                                                {
                                                    MyNewEntry.Caption = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "CAPTIONTOP") {
                                                if (fs[fsindex].ParseExprToken("CAPTIONTOP", ref TmpStr))
                                                {
                                                    MyNewEntry.CaptionTop = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "HEADER") {
                                                if (fs[fsindex].ParseExprToken("HEADER", ref TmpStr))
                                                {
                                                    MyNewEntry.Header = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "STATICHEADER") {
                                                if (fs[fsindex].ParseExprToken("STATICHEADER", ref TmpStr))
                                                {
                                                    MyNewEntry.StaticHeader = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "IMAGE") {
                                                if (fs[fsindex].ParseExprToken("IMAGE", ref TmpStr))
                                                {
                                                    MyNewEntry.Image = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }

                                                    // With the special command IMG, image references are
                                                    // listed as file(line)# value. A non-empty
                                                    // DoSpecialArgument filters them by substring
                                                    // against an upper-cased copy of the value, so only
                                                    // upper-case letters in the argument can match.
                                                    if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "IMG")
                                                    {
                                                        if (MainFrm.DoSpecialArgument != "")
                                                        {
                                                            // The filter compares the argument as it is against
                                                            // the upper-cased value.
                                                            int FindIndex = TmpStr.ToUpper().IndexOf(MainFrm.DoSpecialArgument);
                                                            // Do not find
                                                            if (FindIndex < 0)
                                                            {
                                                                // continue only skips the print, since nothing else
                                                                // follows in this iteration.
                                                                continue;
                                                            }

                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        } else {
                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        }
                                                    }
                                                }
                                            } else if (ParamStr == "IMAGEUP") {
                                                // IMAGEUP and IMAGEDOWN are plain strings, not
                                                // expressions, so they are never test-evaluated.
                                                // They are still listed by the IMG command.
                                                if (fs[fsindex].ParseStringToken("IMAGEUP", ref TmpStr))
                                                {
                                                    MyNewEntry.ImageUp = TmpStr;

                                                    if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "IMG")
                                                    {
                                                        if (MainFrm.DoSpecialArgument != "")
                                                        {
                                                            int FindIndex = TmpStr.ToUpper().IndexOf(MainFrm.DoSpecialArgument);
                                                            // Do not find
                                                            if (FindIndex < 0)
                                                            {
                                                                continue;
                                                            }

                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        } else {
                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        }
                                                    }
                                                }
                                            } else if (ParamStr == "IMAGEDOWN") {
                                                if (fs[fsindex].ParseStringToken("IMAGEDOWN", ref TmpStr))
                                                {
                                                    MyNewEntry.ImageDown = TmpStr;

                                                    if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "IMG")
                                                    {
                                                        if (MainFrm.DoSpecialArgument != "")
                                                        {
                                                            int FindIndex = TmpStr.ToUpper().IndexOf(MainFrm.DoSpecialArgument);
                                                            // Do not find
                                                            if (FindIndex < 0)
                                                            {
                                                                continue;
                                                            }

                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        } else {
                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        }
                                                    }
                                                }
                                            } else if (ParamStr == "DIGITFORMAT") {
                                                // DIGITFORMAT is a plain string that replaces the
                                                // default "0.00".
                                                if (fs[fsindex].ParseStringToken("DIGITFORMAT", ref TmpStr))
                                                {
                                                    MyNewEntry.DigitFormat = TmpStr;
                                                }
                                            } else if (ParamStr == "EXPRESSION") {
                                                // EXPRESSION is stored as text and checked in
                                                // compile mode like the other expression fields.
                                                if (fs[fsindex].ParseExprToken("EXPRESSION", ref TmpStr))
                                                {
                                                    MyNewEntry.Expression = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "ONSTART") {
                                                if (fs[fsindex].ParseExprToken("ONSTART", ref TmpStr))
                                                {
                                                    MyNewEntry.OnStart = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "ONRIGHTCLICK") {
                                                if (fs[fsindex].ParseExprToken("ONRIGHTCLICK", ref TmpStr))
                                                {
                                                    MyNewEntry.OnRightClick = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "GRAPH") {
                                                if (fs[fsindex].ParseExprToken("GRAPH", ref TmpStr))
                                                {
                                                    MyNewEntry.Graph = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "SETVALUE") {
                                                // SETVALUE, SETVALUEUP and SETVALUEDOWN fill
                                                // separate fields, and each is checked on its own.
                                                if (fs[fsindex].ParseExprToken("SETVALUE", ref TmpStr))
                                                {
                                                    MyNewEntry.SetValue = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "SETVALUEUP") {
                                                if (fs[fsindex].ParseExprToken("SETVALUEUP", ref TmpStr))
                                                {
                                                    MyNewEntry.SetValueUp = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "SETVALUEDOWN") {
                                                if (fs[fsindex].ParseExprToken("SETVALUEDOWN", ref TmpStr))
                                                {
                                                    MyNewEntry.SetValueDown = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "VISIBLE") {
                                                // VISIBLE is stored as expression text, and empty
                                                // means no VISIBLE line was given.
                                                if (fs[fsindex].ParseExprToken("VISIBLE", ref TmpStr))
                                                {
                                                    MyNewEntry.Visible = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "INCDEC") {
                                                // INCDEC replaces the default expression "1".
                                                if (fs[fsindex].ParseExprToken("INCDEC", ref TmpStr))
                                                {
                                                    MyNewEntry.IncDec = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "SELECTED") {
                                                if (fs[fsindex].ParseExprToken("SELECTED", ref TmpStr))
                                                {
                                                    MyNewEntry.Selected = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "ONREPAINTCAPTION") {
                                                if (fs[fsindex].ParseExprToken("ONREPAINTCAPTION", ref TmpStr))
                                                {
                                                    MyNewEntry.OnRepaintCaption = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "ONREPAINTVISIBLE") {
                                                if (fs[fsindex].ParseExprToken("ONREPAINTVISIBLE", ref TmpStr))
                                                {
                                                    MyNewEntry.OnRepaintVisible = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "ONREPAINTIMAGE") {
                                                // ONREPAINTIMAGE is test-evaluated and also listed
                                                // by the IMG command, like IMAGE and IMAGECHANGE.
                                                if (fs[fsindex].ParseExprToken("ONREPAINTIMAGE", ref TmpStr))
                                                {
                                                    MyNewEntry.OnRepaintImage = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }

                                                    if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "IMG")
                                                    {
                                                        if (MainFrm.DoSpecialArgument != "")
                                                        {
                                                            int FindIndex = TmpStr.ToUpper().IndexOf(MainFrm.DoSpecialArgument);
                                                            // Do not find
                                                            if (FindIndex < 0)
                                                            {
                                                                continue;
                                                            }

                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        } else {
                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        }
                                                    }
                                                }
                                            } else if (ParamStr == "SELECTEDCOLORCHANGE") {
                                                // The four colour-change keywords store expression
                                                // text and do not take a literal colour.
                                                if (fs[fsindex].ParseExprToken("SELECTEDCOLORCHANGE", ref TmpStr))
                                                {
                                                    MyNewEntry.SelectedColorChange = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "BACKCOLORCHANGE") {
                                                if (fs[fsindex].ParseExprToken("BACKCOLORCHANGE", ref TmpStr))
                                                {
                                                    MyNewEntry.BackColorChange = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "FORECOLORCHANGE") {
                                                if (fs[fsindex].ParseExprToken("FORECOLORCHANGE", ref TmpStr))
                                                {
                                                    MyNewEntry.ForeColorChange = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "HEADERCOLORCHANGE") {
                                                if (fs[fsindex].ParseExprToken("HEADERCOLORCHANGE", ref TmpStr))
                                                {
                                                    MyNewEntry.HeaderColorChange = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "IMAGECHANGE") {
                                                if (fs[fsindex].ParseExprToken("IMAGECHANGE", ref TmpStr))
                                                {
                                                    MyNewEntry.ImageChange = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }

                                                    if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "IMG")
                                                    {
                                                        if (MainFrm.DoSpecialArgument != "")
                                                        {
                                                            int FindIndex = TmpStr.ToUpper().IndexOf(MainFrm.DoSpecialArgument);
                                                            // Do not find
                                                            if (FindIndex < 0)
                                                            {
                                                                continue;
                                                            }

                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        } else {
                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        }
                                                    }
                                                }
                                            } else if (ParamStr == "POS") {
                                                // POS takes four integers into l, t, w and h.
                                                if (fs[fsindex].ParseFourIntsToken("POS", ref MODBUSSocket, ref MODBUSUnit, ref EntryW, ref EntryH))
                                                {
                                                    MyNewEntry.l = MODBUSSocket;
                                                    MyNewEntry.t = MODBUSUnit;
                                                    MyNewEntry.w = EntryW;
                                                    MyNewEntry.h = EntryH;
                                                    // OriginalName is rewritten as the four numbers
                                                    // joined by commas: POS 10,20,100,40 gives
                                                    // "10,20,100,40".
                                                    MyNewEntry.OriginalName = MyNewEntry.l + "," + MyNewEntry.t + "," + MyNewEntry.w + "," + MyNewEntry.h;
                                                }
                                            } else if (ParamStr == "RELATIVE") {
                                                // RELATIVE stores its four integers in rl, rt, rw
                                                // and rh.
                                                if (fs[fsindex].ParseFourIntsToken("RELATIVE", ref MODBUSSocket, ref MODBUSUnit, ref EntryW, ref EntryH))
                                                {
                                                    MyNewEntry.rl = MODBUSSocket;
                                                    MyNewEntry.rt = MODBUSUnit;
                                                    MyNewEntry.rw = EntryW;
                                                    MyNewEntry.rh = EntryH;
                                                    // rw and rh are also copied into w and h. A POS line
                                                    // that follows overwrites w and h again, and
                                                    // whichever of the two lines comes last sets
                                                    // OriginalName.
                                                    MyNewEntry.w = MyNewEntry.rw;
                                                    MyNewEntry.h = MyNewEntry.rh;

                                                    MyNewEntry.OriginalName = MyNewEntry.rl + "," + MyNewEntry.rt + "," + MyNewEntry.rw + "," + MyNewEntry.rh;
                                                }
                                            } else if (ParamStr == "CONNECT") {
                                                // CONNECT keeps the raw text in OriginalConnect.
                                                if (fs[fsindex].ParseStringToken("CONNECT", ref TmpStr))
                                                {
                                                    MyNewEntry.OriginalConnect = TmpStr;
                                                    Errtext = "";
                                                    // When CheckSizeName recognises the text for this
                                                    // entry name and the scene template, Connect
                                                    // receives the rewritten form from Errtext.
                                                    // Otherwise it keeps the raw text.
                                                    if (MySceneTemplates.CheckSizeName(MyNewEntry.Name, TmpStr, ref Errtext, MyNewScene.Template))
                                                    {
                                                        MyNewEntry.Connect = Errtext;
                                                    } else {
                                                        MyNewEntry.Connect = TmpStr;
                                                    }
                                                }
                                            } else if (ParamStr == "RIGHTS_VIEW") {
                                                // RIGHTS_VIEW and RIGHTS_CLICK are stored as plain
                                                // strings.
                                                if (fs[fsindex].ParseStringToken("RIGHTS_VIEW", ref TmpStr))
                                                {
                                                    MyNewEntry.RightsView = TmpStr;
                                                }
                                            } else if (ParamStr == "RIGHTS_CLICK") {
                                                if (fs[fsindex].ParseStringToken("RIGHTS_CLICK", ref TmpStr))
                                                {
                                                    MyNewEntry.RightsClick = TmpStr;
                                                }
                                            } else if (ParamStr == "TYP") {
                                                // TYP selects the entry type by name.
                                                if (fs[fsindex].ParseNameToken("TYP", ref TmpStr))
                                                {
                                                    // The type is reset before the comparisons, so an
                                                    // unknown name leaves the entry as ET_UNDEF rather
                                                    // than the PUSHBUTTON default.
                                                    MyNewEntry.Typ = NewEntryTypes.ET_UNDEF;

                                                    if (TmpStr == "TEXT")
                                                    {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_TEXT;
                                                    } else if (TmpStr == "PUSHBUTTON") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_PUSHBUTTON;
                                                    } else if (TmpStr == "PUSHBUTTON1") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_PUSHBUTTON1;
                                                    } else if (TmpStr == "RADIOBUTTON") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_RADIOBUTTON;
                                                    } else if (TmpStr == "SLIDERBUTTON") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_SLIDERBUTTON;
                                                    } else if (TmpStr == "SLIDER1BUTTON") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_SLIDER1BUTTON;
                                                    } else if (TmpStr == "UPDOWNBUTTON") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_UPDOWNBUTTON;
                                                    } else if (TmpStr == "NOTE") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_NOTE;
                                                    } else if (TmpStr == "GRAPH") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_GRAPH;
                                                    } else if (TmpStr == "LIST") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_LIST;
                                                    } else if (TmpStr == "INVISIBLE") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_INVISIBLE;
                                                    } else if (TmpStr == "FRAME") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_FRAME;
                                                    }
                                                }
                                            } else if (ParamStr == "ALIGN") {
                                                // ALIGN accepts only the listed words and stores
                                                // them unchanged. An unknown word keeps the previous
                                                // alignment, at first CENTER.
                                                if (fs[fsindex].ParseNameToken("ALIGN", ref TmpStr))
                                                {
                                                    if (TmpStr == "LEFT")
                                                    {
                                                        MyNewEntry.Alignment = "LEFT";
                                                    } else if (TmpStr == "CENTER") {
                                                        MyNewEntry.Alignment = "CENTER";
                                                    } else if (TmpStr == "CENTER1") {
                                                        MyNewEntry.Alignment = "CENTER1";
                                                    } else if (TmpStr == "CENTER2") {
                                                        MyNewEntry.Alignment = "CENTER2";
                                                    } else if (TmpStr == "CENTER3") {
                                                        MyNewEntry.Alignment = "CENTER3";
                                                    } else if (TmpStr == "SCALE") {
                                                        MyNewEntry.Alignment = "SCALE";
                                                    } else if (TmpStr == "RIGHT") {
                                                        MyNewEntry.Alignment = "RIGHT";
                                                    } else if (TmpStr == "LEFTCENTER") {
                                                        MyNewEntry.Alignment = "LEFTCENTER";
                                                    } else if (TmpStr == "LEFTRIGHT") {
                                                        MyNewEntry.Alignment = "LEFTRIGHT";
                                                    } else if (TmpStr == "RIGHTCENTER") {
                                                        MyNewEntry.Alignment = "RIGHTCENTER";
                                                    } else if (TmpStr == "RADIOBUTTON") {
                                                        MyNewEntry.Alignment = "RADIOBUTTON";
                                                    } else if (TmpStr == "SLIDERBUTTON") {
                                                        MyNewEntry.Alignment = "SLIDERBUTTON";
                                                    } else if (TmpStr == "SLIDER1BUTTON") {
                                                        MyNewEntry.Alignment = "SLIDER1BUTTON";
                                                    } else if (TmpStr == "UPDOWNBUTTON") {
                                                        MyNewEntry.Alignment = "UPDOWNBUTTON";
                                                    } else if (TmpStr == "ICONBUTTON") {
                                                        MyNewEntry.Alignment = "ICONBUTTON";
                                                    } else if (TmpStr == "GRAPH") {
                                                        MyNewEntry.Alignment = "GRAPH";
                                                    } else if (TmpStr == "NOTE") {
                                                        MyNewEntry.Alignment = "NOTE";
                                                    } else if (TmpStr == "NOTETOP") {
                                                        MyNewEntry.Alignment = "NOTETOP";
                                                    } else if (TmpStr == "LIST") {
                                                        MyNewEntry.Alignment = "LIST";
                                                    } else if (TmpStr == "MEDIA") {
                                                        MyNewEntry.Alignment = "MEDIA";
                                                    } else if (TmpStr == "WEB") {
                                                        MyNewEntry.Alignment = "WEB";
                                                    } else if (TmpStr == "EMPTY") {
                                                        MyNewEntry.Alignment = "EMPTY";
                                                    } else if (TmpStr == "INVISIBLE") {
                                                        MyNewEntry.Alignment = "INVISIBLE";
                                                    } else if (TmpStr == "FRAME") {
                                                        MyNewEntry.Alignment = "FRAME";
                                                    } else if (TmpStr == "PICTURE") {
                                                        MyNewEntry.Alignment = "PICTURE";
                                                    }
                                                }
                                            } else {
                                                // Any other keyword is an error unless the line is a
                                                // comment starting with // or '. USE_TEMPLATE and
                                                // SCENE_END are not accepted inside an entry and end
                                                // up here.
                                                if (fs[fsindex].ReadLine().StartsWith("//") || fs[fsindex].ReadLine().StartsWith("'"))
                                                {
                                                    continue;
                                                }

                                                // The message includes the whole offending line.
                                                ErrExit("Wrong line in configuration of ENTRY:" + fs[fsindex].ReadLine());
                                                return false;
                                            }
                                        } else if ((fs[fsindex].ReadLine() != "") && (fs[fsindex].ReadLine() != "//") && (fs[fsindex].ReadLine() != "'")) {
                                            ErrExit("Wrong line in configuration of ENTRY:" + fs[fsindex].ReadLine());
                                            return false;
                                        }
                                    }
                                }
                            }
                        } else {
                            // Normal-mode copy of the scene parser: the same keywords and rules as
                            // the compile branch, without the trace lines.
                            while (fs[fsindex].NextLine())
                            {
                                AktLine = fs[fsindex].GetLine();
                                fs[fsindex].IgnoreBlanks();

                                // The scene ends at the first SCENE_END line. As in the compile
                                // branch, any entry still open is never added.
                                if (fs[fsindex].CheckToken("SCENE_END"))
                                {
                                    SceneEndFound = true;
                                    break;
                                } else if (fs[fsindex].ParseExprToken("USE_TEMPLATE", ref TmpStr)) {
                                    // Got use Template statement

                                    bool printerror = true;

                                    // Read Template parameters

                                    Scanner MyScanner = new Scanner();
                                    // Same USE_TEMPLATE handling as in the compile branch:
                                    // printerror means "all parts read", and up to 256 parameters
                                    // are allowed.
                                    string MyTemplateName = "";
                                    string[] MyOrigTokenArray = new string[256];
                                    string[] MyTokenArray = new string[256];
                                    int MyTokenLoaded = 0;

                                    MyScanner.Load(TmpStr);

                                    if (!MyScanner.ScanText(ref MyTemplateName))
                                    {
                                        printerror = false;
                                    }

                                    // Nested expansion is refused here too, checked before any
                                    // parameter is read.
                                    if (fs[fsindex].InTemplate())
                                    {
                                        // Do not allow nested template inclusion

                                        ErrExit("Nested USE_TEMPLATE " + MyTemplateName + " is not allowed within USE_TEMPLATE statement");
                                        return false;
                                    }

                                    // The parameter loop ends at the first missing ";" or "," or
                                    // after 256 parameters.
                                    do {
                                        if ((MyScanner.ScanToken(";") || MyScanner.ScanToken(",")) == false)
                                        {
                                            break;
                                        }

                                        if (!MyScanner.ScanName(ref MyOrigTokenArray[MyTokenLoaded]))
                                        {
                                            printerror = false;
                                        }

                                        if (!MyScanner.ScanToken("="))
                                        {
                                            printerror = false;
                                        }

                                        if (!MyScanner.SkipExpression(ref ParamStr))
                                        {
                                            printerror = false;
                                        }

                                        TestValue = 0;
                                        Errtext = "";

                                        // Each parameter gets its own evaluator with no scene, and
                                        // the text result is read from Errtext.
                                        Expression ParamExpression = new Expression(this, null);
                                        ParamExpression.SetValue(0, "");

                                        // A parameter whose evaluation fails is replaced by
                                        // <EXPRERR> and does not stop the load.
                                        if (ParamExpression.EvalExpression(0, ParamStr, ref TestValue, ref Errtext))
                                        {
                                            MyTokenArray[MyTokenLoaded++] = Errtext;
                                        } else {
                                            MyTokenArray[MyTokenLoaded++] = "<EXPRERR>";
                                        }
                                    } while (MyTokenLoaded < 256);

                                    if (!MyScanner.ScanEOL())
                                    {
                                        printerror = false;
                                    }

                                    // Lookup and substitution follow the same steps as in the
                                    // compile branch.
                                    if (printerror)
                                    {
                                        // Everything was ok, so get template and substitute return value

                                        TemplateStruct MyTemplateStruct = null;
                                        int TemplateIndex = -1;
                                        string[] MySubstArray;
                                        string TmpString;

                                        // Search Template based on it's name

                                        for (i = 0; i < MyTemplates.Count; i++)
                                        {
                                            // The first template with a matching name is used.
                                            MyTemplateStruct = (TemplateStruct)MyTemplates[i];

                                            if (MyTemplateStruct.TemplateName == MyTemplateName)
                                            {
                                                TemplateIndex = i;
                                                break;
                                            }
                                        }

                                        if (TemplateIndex == -1)
                                        {
                                            ErrExit("Unkonwn templatename " + MyTemplateName + " used!");
                                            return false;
                                        }

                                        // The stored template is copied, so repeated expansion
                                        // with other parameters still sees the @NAME@
                                        // placeholders.
                                        MySubstArray = new string[MyTemplateStruct.Lines.Count];

                                        for (i = 0; i < MyTemplateStruct.Lines.Count; i++)
                                        {
                                            TmpString = (string)MyTemplateStruct.Lines[i];

                                            for (j = 0; j < MyTokenLoaded; j++)
                                            {
                                                // Parameters are substituted in the order given, so
                                                // a value containing a later placeholder is replaced
                                                // again.
                                                TmpString = TmpString.Replace("@" + MyOrigTokenArray[j] + "@", MyTokenArray[j]);
                                            }

                                            MySubstArray[i] = TmpString;
                                        }

                                        // The expanded lines go to the current scanner with the
                                        // template's file, name and first line number.
                                        fs[fsindex].LoadTemplate(MyTemplateStruct.StartFileName + ":" + MyTemplateStruct.TemplateName, MySubstArray, MyTemplateStruct.StartLine);
                                    } else {
                                        ErrExit("Missing templatename after USE_TEMPLATE");
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("CAPTION", ref TmpStr)) {
                                    // Scene expression fields are stored as text. The compile-mode
                                    // test on these lines never fires in this branch.
                                    MyNewScene.CaptionText = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("ONENTER", ref TmpStr)) {
                                    MyNewScene.CalcEnter = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("ONEXIT", ref TmpStr)) {
                                    MyNewScene.CalcExit = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("ONWHILE", ref TmpStr)) {
                                    MyNewScene.CalcWhile = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO1", ref TmpStr)) {
                                    MyNewScene.Macro1 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO2", ref TmpStr)) {
                                    MyNewScene.Macro2 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO3", ref TmpStr)) {
                                    MyNewScene.Macro3 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO4", ref TmpStr)) {
                                    MyNewScene.Macro4 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO5", ref TmpStr)) {
                                    MyNewScene.Macro5 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO6", ref TmpStr)) {
                                    MyNewScene.Macro6 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO7", ref TmpStr)) {
                                    MyNewScene.Macro7 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO8", ref TmpStr)) {
                                    MyNewScene.Macro8 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("MACRO9", ref TmpStr)) {
                                    MyNewScene.Macro9 = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("LINKBACK", ref TmpStr)) {
                                    MyNewScene.LinkBack = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseExprToken("LINKHOME", ref TmpStr)) {
                                    MyNewScene.LinkHome = TmpStr;

                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (fs[fsindex].ParseIntToken("PAGETIMEOUT", ref MODBUSSocket)) {
                                    // PAGETIMEOUT and SCENETIMEOUT both write PageTimeout.
                                    MyNewScene.PageTimeout = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("SCENETIMEOUT", ref MODBUSSocket)) {
                                    MyNewScene.PageTimeout = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("FRAME", ref MODBUSSocket)) {
                                    MyNewScene.Frame = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("BORDERX", ref MODBUSSocket)) {
                                    MyNewScene.BorderX = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("BORDERY", ref MODBUSSocket)) {
                                    MyNewScene.BorderY = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("UPDATE", ref MODBUSSocket)) {
                                    MyNewScene.UpdateIntervall = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("GAPX", ref MODBUSSocket)) {
                                    MyNewScene.GapX = MODBUSSocket;
                                } else if (fs[fsindex].ParseIntToken("GAPY", ref MODBUSSocket)) {
                                    MyNewScene.GapY = MODBUSSocket;
                                } else if (fs[fsindex].ParseStringToken("TEMPLATE", ref TmpStr)) {
                                    // TEMPLATE affects only the entries that follow it in this
                                    // scene.
                                    MyNewScene.Template = TmpStr;
                                } else if (fs[fsindex].ParseStringToken("BUTTON", ref TmpStr)) {
                                    MyNewScene.ButtonImage = TmpStr;
                                } else if (fs[fsindex].ParseStringToken("BACKGROUNDIMAGE", ref TmpStr)) {
                                    MyNewScene.BackgroundImage = TmpStr;
                                } else if (fs[fsindex].ParseTwoIntsToken("MAXSIZE", ref MODBUSSocket, ref MODBUSUnit)) {
                                    MyNewScene.MaxSizeX = MODBUSSocket;
                                    MyNewScene.MaxSizeY = MODBUSUnit;
                                } else if (fs[fsindex].ParseFontToken("CAPTIONFONT", ref TmpStr, ref MyFont, ref MyFontStyle)) {
                                    MyNewScene.CaptionFontName = TmpStr;
                                    MyNewScene.CaptionFontSize = MyFont;
                                    MyNewScene.CaptionFontStyle = MyFontStyle;
                                } else if (fs[fsindex].ParseColorToken("CAPTIONFONTCOLOR", ref MyColor)) {
                                    MyNewScene.CaptionFontColor = MyColor;
                                } else if (fs[fsindex].ParseFontToken("HEADERFONT", ref TmpStr, ref MyFont, ref MyFontStyle)) {
                                    MyNewScene.HeaderFontName = TmpStr;
                                    MyNewScene.HeaderFontSize = MyFont;
                                    MyNewScene.HeaderFontStyle = MyFontStyle;
                                } else if (fs[fsindex].ParseColorToken("HEADERFONTCOLOR", ref MyColor)) {
                                    MyNewScene.HeaderFontColor = MyColor;
                                } else if (fs[fsindex].ParseFontToken("TEXTFONT", ref TmpStr, ref MyFont, ref MyFontStyle)) {
                                    MyNewScene.TextFontName = TmpStr;
                                    MyNewScene.TextFontSize = MyFont;
                                    MyNewScene.TextFontStyle = MyFontStyle;
                                } else if (fs[fsindex].ParseColorToken("TEXTFONTCOLOR", ref MyColor)) {
                                    MyNewScene.TextFontColor = MyColor;
                                } else if (fs[fsindex].ParseColorToken("FORECOLOR", ref MyColor)) {
                                    MyNewScene.ForeColor = MyColor;
                                } else if (fs[fsindex].ParseColorToken("BACKCOLOR", ref MyColor)) {
                                    MyNewScene.BackColor = MyColor;
                                }

                                // Test for start of entries in scene

                                fs[fsindex].IgnoreBlanks();

                                // ENTRY_START is tested on every scene line after the property
                                // chain, just as in the compile branch.
                                if (fs[fsindex].CheckString("ENTRY_START", ref TmpStr))
                                {
                                    MyNewEntry = new NewEntryStruct();
                                    MyNewEntry.OriginalName = TmpStr;

                                    Errtext = "";

                                    // "+" and "++" advance through names from LastName, and a
                                    // named entry moves LastName to the position after it.
                                    if (TmpStr == "+")
                                    {
                                        MyNewEntry.Name = names[LastName++];
                                    } else if (TmpStr == "++") {
                                        LastName++;
                                        MyNewEntry.Name = names[LastName++];
                                    } else if (MySceneTemplates.CheckName(TmpStr, ref Errtext, MyNewScene.Template)) {
                                        MyNewEntry.Name = Errtext;
                                        LastName = MySceneTemplates.FindIndex(MyNewEntry.Name) + 1;
                                    } else {
                                        MyNewEntry.Name = TmpStr;
                                        LastName = MySceneTemplates.FindIndex(MyNewEntry.Name) + 1;
                                    }

                                    MyNewEntry.Connect = "";
                                    MyNewEntry.Position = "";
                                    MyNewEntry.Caption = "";
                                    MyNewEntry.CaptionTop = "";
                                    MyNewEntry.StaticHeader = "";
                                    MyNewEntry.Header = "";
                                    // Entry defaults are copied from the scene as it stands at
                                    // this ENTRY_START.
                                    MyNewEntry.TextFontName = MyNewScene.TextFontName;
                                    MyNewEntry.TextFontSize = MyNewScene.TextFontSize;
                                    MyNewEntry.TextFontStyle = MyNewScene.TextFontStyle;
                                    MyNewEntry.TextFontColor = MyNewScene.TextFontColor;
                                    MyNewEntry.HeaderFontName = MyNewScene.HeaderFontName;
                                    MyNewEntry.HeaderFontSize = MyNewScene.HeaderFontSize;
                                    MyNewEntry.HeaderFontStyle = MyNewScene.HeaderFontStyle;
                                    MyNewEntry.HeaderFontColor = MyNewScene.HeaderFontColor;
                                    MyNewEntry.ForeColor = MyNewScene.ForeColor;
                                    MyNewEntry.BackColor = MyNewScene.BackColor;
                                    MyNewEntry.Image = "";
                                    MyNewEntry.Alignment = "CENTER";
                                    MyNewEntry.l = 0;
                                    MyNewEntry.t = 0;
                                    MyNewEntry.w = 0;
                                    MyNewEntry.h = 0;
                                    MyNewEntry.rl = 0;
                                    MyNewEntry.rt = 0;
                                    MyNewEntry.rw = 0;
                                    MyNewEntry.rh = 0;
                                    MyNewEntry.Expression = "";
                                    MyNewEntry.SetValue = "";
                                    MyNewEntry.Graph = "";
                                    MyNewEntry.OnRightClick = "";
                                    MyNewEntry.DigitFormat = "0.00";
                                    MyNewEntry.Visible = "";
                                    MyNewEntry.ActualText = "<NAT>";
                                    MyNewEntry.ActualValue = Double.NaN;
                                    MyNewEntry.IncDec = "1";
                                    MyNewEntry.OnStart = "";
                                    MyNewEntry.SelectedColorChange = "";
                                    MyNewEntry.BackColorChange = "";
                                    MyNewEntry.ForeColorChange = "";
                                    MyNewEntry.HeaderColorChange = "";
                                    MyNewEntry.ImageChange = "";
                                    MyNewEntry.ImageUp = "";
                                    MyNewEntry.ImageDown = "";
                                    MyNewEntry.SetValueUp = "";
                                    MyNewEntry.SetValueDown = "";
                                    MyNewEntry.Selected = "";
                                    MyNewEntry.OnRepaintImage = "";
                                    MyNewEntry.OnRepaintCaption = "";
                                    MyNewEntry.OnRepaintVisible = "";
                                    MyNewEntry.BorderX = MyNewScene.BorderX;
                                    MyNewEntry.BorderY = MyNewScene.BorderY;
                                    MyNewEntry.Typ = NewEntryTypes.ET_PUSHBUTTON;
                                    MyNewEntry.ButtonImage = MyNewScene.ButtonImage;
                                    MyNewEntry.RightsView = "";
                                    MyNewEntry.RightsClick = "";

                                    if (MainFrm.DoCompile != 0)
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + ")     ENTRY     " + MyNewScene.Name + "     " + MyNewEntry.Name + "     " + fs[fsindex].ReadLine());
                                    }

                                    // Entry lines are read until ENTRY_END, and the entry is added
                                    // only there.
                                    while (fs[fsindex].NextLine())
                                    {
                                        AktLine = fs[fsindex].GetLine();
                                        ParamStr = "";
                                        fs[fsindex].IgnoreBlanks();

                                        // The first word of the line selects the field it sets.
                                        if (fs[fsindex].ReadToken(ref ParamStr))
                                        {
                                            if (ParamStr == "ENTRY_END")
                                            {
                                                // Same as the compile branch, but without the
                                                // ENTRY_END trace.
                                                MyNewScene.Entries.Add(MyNewEntry);
                                                break;
                                            }
                                            // Each keyword is matched against ParamStr by exact
                                            // string equality.
                                            if (ParamStr == "BUTTON")
                                            {
                                                if (fs[fsindex].ParseStringToken("BUTTON", ref TmpStr))
                                                {
                                                    MyNewEntry.ButtonImage = TmpStr;
                                                }
                                            } else if (ParamStr == "FONT") {
                                                if (fs[fsindex].ParseFontToken("FONT", ref TmpStr, ref MyFont, ref MyFontStyle))
                                                {
                                                    MyNewEntry.TextFontName = TmpStr;
                                                    MyNewEntry.TextFontSize = MyFont;
                                                    MyNewEntry.TextFontStyle = MyFontStyle;
                                                }
                                            } else if (ParamStr == "HEADERFONT") {
                                                if (fs[fsindex].ParseFontToken("HEADERFONT", ref TmpStr, ref MyFont, ref MyFontStyle))
                                                {
                                                    MyNewEntry.HeaderFontName = TmpStr;
                                                    MyNewEntry.HeaderFontSize = MyFont;
                                                    MyNewEntry.HeaderFontStyle = MyFontStyle;
                                                }
                                            } else if (ParamStr == "BORDERX") {
                                                if (fs[fsindex].ParseIntToken("BORDERX", ref MODBUSSocket))
                                                {
                                                    MyNewEntry.BorderX = MODBUSSocket;
                                                }
                                            } else if (ParamStr == "BORDERY") {
                                                if (fs[fsindex].ParseIntToken("BORDERY", ref MODBUSSocket))
                                                {
                                                    MyNewEntry.BorderY = MODBUSSocket;
                                                }
                                            } else if (ParamStr == "HEADERCOLOR") {
                                                if (fs[fsindex].ParseColorToken("HEADERCOLOR", ref MyColor))
                                                {
                                                    MyNewEntry.HeaderFontColor = MyColor;
                                                }
                                            } else if (ParamStr == "FONTCOLOR") {
                                                if (fs[fsindex].ParseColorToken("FONTCOLOR", ref MyColor))
                                                {
                                                    MyNewEntry.TextFontColor = MyColor;
                                                }
                                            } else if (ParamStr == "FORECOLOR") {
                                                if (fs[fsindex].ParseColorToken("FORECOLOR", ref MyColor))
                                                {
                                                    MyNewEntry.ForeColor = MyColor;
                                                }
                                            } else if (ParamStr == "BACKCOLOR") {
                                                if (fs[fsindex].ParseColorToken("BACKCOLOR", ref MyColor))
                                                {
                                                    MyNewEntry.BackColor = MyColor;
                                                }
                                            } else if (ParamStr == "CAPTION") {
                                                // Entry expressions are stored as text. The
                                                // compile-mode test on these lines never fires in
                                                // this branch.
                                                if (fs[fsindex].ParseExprToken("CAPTION", ref TmpStr))
                                                {
                                                    MyNewEntry.Caption = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "CAPTIONTOP") {
                                                if (fs[fsindex].ParseExprToken("CAPTIONTOP", ref TmpStr))
                                                {
                                                    MyNewEntry.CaptionTop = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "HEADER") {
                                                if (fs[fsindex].ParseExprToken("HEADER", ref TmpStr))
                                                {
                                                    MyNewEntry.Header = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "STATICHEADER") {
                                                if (fs[fsindex].ParseExprToken("STATICHEADER", ref TmpStr))
                                                {
                                                    MyNewEntry.StaticHeader = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "IMAGE") {
                                                if (fs[fsindex].ParseExprToken("IMAGE", ref TmpStr))
                                                {
                                                    MyNewEntry.Image = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }

                                                    // The IMG listing also works during a normal load
                                                    // when special mode is set, because this check does
                                                    // not depend on compile mode.
                                                    if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "IMG")
                                                    {
                                                        if (MainFrm.DoSpecialArgument != "")
                                                        {
                                                            int FindIndex = TmpStr.ToUpper().IndexOf(MainFrm.DoSpecialArgument);
                                                            // Do not find
                                                            if (FindIndex < 0)
                                                            {
                                                                continue;
                                                            }

                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        } else {
                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        }
                                                    }
                                                }
                                            } else if (ParamStr == "IMAGEUP") {
                                                // IMAGEUP is a plain string and is listed by IMG
                                                // without an expression test.
                                                if (fs[fsindex].ParseStringToken("IMAGEUP", ref TmpStr))
                                                {
                                                    MyNewEntry.ImageUp = TmpStr;

                                                    if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "IMG")
                                                    {
                                                        if (MainFrm.DoSpecialArgument != "")
                                                        {
                                                            int FindIndex = TmpStr.ToUpper().IndexOf(MainFrm.DoSpecialArgument);
                                                            // Do not find
                                                            if (FindIndex < 0)
                                                            {
                                                                continue;
                                                            }

                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        } else {
                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        }
                                                    }
                                                }
                                            } else if (ParamStr == "IMAGEDOWN") {
                                                if (fs[fsindex].ParseStringToken("IMAGEDOWN", ref TmpStr))
                                                {
                                                    MyNewEntry.ImageDown = TmpStr;

                                                    if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "IMG")
                                                    {
                                                        if (MainFrm.DoSpecialArgument != "")
                                                        {
                                                            int FindIndex = TmpStr.ToUpper().IndexOf(MainFrm.DoSpecialArgument);
                                                            // Do not find
                                                            if (FindIndex < 0)
                                                            {
                                                                continue;
                                                            }

                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        } else {
                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        }
                                                    }
                                                }
                                            } else if (ParamStr == "DIGITFORMAT") {
                                                if (fs[fsindex].ParseStringToken("DIGITFORMAT", ref TmpStr))
                                                {
                                                    MyNewEntry.DigitFormat = TmpStr;
                                                }
                                            } else if (ParamStr == "EXPRESSION") {
                                                if (fs[fsindex].ParseExprToken("EXPRESSION", ref TmpStr))
                                                {
                                                    MyNewEntry.Expression = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "ONSTART") {
                                                if (fs[fsindex].ParseExprToken("ONSTART", ref TmpStr))
                                                {
                                                    MyNewEntry.OnStart = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "ONRIGHTCLICK") {
                                                if (fs[fsindex].ParseExprToken("ONRIGHTCLICK", ref TmpStr))
                                                {
                                                    MyNewEntry.OnRightClick = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "GRAPH") {
                                                if (fs[fsindex].ParseExprToken("GRAPH", ref TmpStr))
                                                {
                                                    MyNewEntry.Graph = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "SETVALUE") {
                                                if (fs[fsindex].ParseExprToken("SETVALUE", ref TmpStr))
                                                {
                                                    MyNewEntry.SetValue = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "SETVALUEUP") {
                                                if (fs[fsindex].ParseExprToken("SETVALUEUP", ref TmpStr))
                                                {
                                                    MyNewEntry.SetValueUp = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "SETVALUEDOWN") {
                                                if (fs[fsindex].ParseExprToken("SETVALUEDOWN", ref TmpStr))
                                                {
                                                    MyNewEntry.SetValueDown = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "VISIBLE") {
                                                if (fs[fsindex].ParseExprToken("VISIBLE", ref TmpStr))
                                                {
                                                    MyNewEntry.Visible = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "INCDEC") {
                                                if (fs[fsindex].ParseExprToken("INCDEC", ref TmpStr))
                                                {
                                                    MyNewEntry.IncDec = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "SELECTED") {
                                                if (fs[fsindex].ParseExprToken("SELECTED", ref TmpStr))
                                                {
                                                    MyNewEntry.Selected = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "ONREPAINTCAPTION") {
                                                if (fs[fsindex].ParseExprToken("ONREPAINTCAPTION", ref TmpStr))
                                                {
                                                    MyNewEntry.OnRepaintCaption = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "ONREPAINTVISIBLE") {
                                                if (fs[fsindex].ParseExprToken("ONREPAINTVISIBLE", ref TmpStr))
                                                {
                                                    MyNewEntry.OnRepaintVisible = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "ONREPAINTIMAGE") {
                                                if (fs[fsindex].ParseExprToken("ONREPAINTIMAGE", ref TmpStr))
                                                {
                                                    MyNewEntry.OnRepaintImage = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }

                                                    if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "IMG")
                                                    {
                                                        if (MainFrm.DoSpecialArgument != "")
                                                        {
                                                            int FindIndex = TmpStr.ToUpper().IndexOf(MainFrm.DoSpecialArgument);
                                                            // Do not find
                                                            if (FindIndex < 0)
                                                            {
                                                                continue;
                                                            }

                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        } else {
                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        }
                                                    }
                                                }
                                            } else if (ParamStr == "SELECTEDCOLORCHANGE") {
                                                if (fs[fsindex].ParseExprToken("SELECTEDCOLORCHANGE", ref TmpStr))
                                                {
                                                    MyNewEntry.SelectedColorChange = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "BACKCOLORCHANGE") {
                                                if (fs[fsindex].ParseExprToken("BACKCOLORCHANGE", ref TmpStr))
                                                {
                                                    MyNewEntry.BackColorChange = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "FORECOLORCHANGE") {
                                                if (fs[fsindex].ParseExprToken("FORECOLORCHANGE", ref TmpStr))
                                                {
                                                    MyNewEntry.ForeColorChange = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "HEADERCOLORCHANGE") {
                                                if (fs[fsindex].ParseExprToken("HEADERCOLORCHANGE", ref TmpStr))
                                                {
                                                    MyNewEntry.HeaderColorChange = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }
                                                }
                                            } else if (ParamStr == "IMAGECHANGE") {
                                                if (fs[fsindex].ParseExprToken("IMAGECHANGE", ref TmpStr))
                                                {
                                                    MyNewEntry.ImageChange = TmpStr;

                                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                                    {
                                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                                        return false;
                                                    }

                                                    if (MainFrm.DoSpecial != 0 && MainFrm.DoSpecialCommand == "IMG")
                                                    {
                                                        if (MainFrm.DoSpecialArgument != "")
                                                        {
                                                            int FindIndex = TmpStr.ToUpper().IndexOf(MainFrm.DoSpecialArgument);
                                                            // Do not find
                                                            if (FindIndex < 0)
                                                            {
                                                                continue;
                                                            }

                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        } else {
                                                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")#   " + TmpStr);
                                                        }
                                                    }
                                                }
                                            } else if (ParamStr == "POS") {
                                                // POS fills l, t, w and h and rewrites OriginalName
                                                // from those four numbers.
                                                if (fs[fsindex].ParseFourIntsToken("POS", ref MODBUSSocket, ref MODBUSUnit, ref EntryW, ref EntryH))
                                                {
                                                    MyNewEntry.l = MODBUSSocket;
                                                    MyNewEntry.t = MODBUSUnit;
                                                    MyNewEntry.w = EntryW;
                                                    MyNewEntry.h = EntryH;
                                                    MyNewEntry.OriginalName = MyNewEntry.l + "," + MyNewEntry.t + "," + MyNewEntry.w + "," + MyNewEntry.h;
                                                }
                                            } else if (ParamStr == "RELATIVE") {
                                                // RELATIVE fills rl, rt, rw and rh and copies rw and
                                                // rh into w and h.
                                                if (fs[fsindex].ParseFourIntsToken("RELATIVE", ref MODBUSSocket, ref MODBUSUnit, ref EntryW, ref EntryH))
                                                {
                                                    MyNewEntry.rl = MODBUSSocket;
                                                    MyNewEntry.rt = MODBUSUnit;
                                                    MyNewEntry.rw = EntryW;
                                                    MyNewEntry.rh = EntryH;
                                                    MyNewEntry.w = MyNewEntry.rw;
                                                    MyNewEntry.h = MyNewEntry.rh;

                                                    MyNewEntry.OriginalName = MyNewEntry.rl + "," + MyNewEntry.rt + "," + MyNewEntry.rw + "," + MyNewEntry.rh;
                                                }
                                            } else if (ParamStr == "CONNECT") {
                                                if (fs[fsindex].ParseStringToken("CONNECT", ref TmpStr))
                                                {
                                                    // CONNECT keeps the raw text and resolves it through
                                                    // CheckSizeName when the scene template allows.
                                                    MyNewEntry.OriginalConnect = TmpStr;
                                                    Errtext = "";

                                                    if (MySceneTemplates.CheckSizeName(MyNewEntry.Name, TmpStr, ref Errtext, MyNewScene.Template))
                                                    {
                                                        MyNewEntry.Connect = Errtext;
                                                    } else {
                                                        MyNewEntry.Connect = TmpStr;
                                                    }
                                                }
                                            } else if (ParamStr == "RIGHTS_VIEW") {
                                                if (fs[fsindex].ParseStringToken("RIGHTS_VIEW", ref TmpStr))
                                                {
                                                    MyNewEntry.RightsView = TmpStr;
                                                }
                                            } else if (ParamStr == "RIGHTS_CLICK") {
                                                if (fs[fsindex].ParseStringToken("RIGHTS_CLICK", ref TmpStr))
                                                {
                                                    MyNewEntry.RightsClick = TmpStr;
                                                }
                                            } else if (ParamStr == "TYP") {
                                                if (fs[fsindex].ParseNameToken("TYP", ref TmpStr))
                                                {
                                                    // An unknown TYP name leaves ET_UNDEF.
                                                    MyNewEntry.Typ = NewEntryTypes.ET_UNDEF;

                                                    if (TmpStr == "TEXT")
                                                    {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_TEXT;
                                                    } else if (TmpStr == "PUSHBUTTON") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_PUSHBUTTON;
                                                    } else if (TmpStr == "PUSHBUTTON1") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_PUSHBUTTON1;
                                                    } else if (TmpStr == "RADIOBUTTON") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_RADIOBUTTON;
                                                    } else if (TmpStr == "SLIDERBUTTON") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_SLIDERBUTTON;
                                                    } else if (TmpStr == "SLIDER1BUTTON") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_SLIDER1BUTTON;
                                                    } else if (TmpStr == "UPDOWNBUTTON") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_UPDOWNBUTTON;
                                                    } else if (TmpStr == "NOTE") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_NOTE;
                                                    } else if (TmpStr == "GRAPH") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_GRAPH;
                                                    } else if (TmpStr == "LIST") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_LIST;
                                                    } else if (TmpStr == "INVISIBLE") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_INVISIBLE;
                                                    } else if (TmpStr == "FRAME") {
                                                        MyNewEntry.Typ = NewEntryTypes.ET_FRAME;
                                                    }
                                                }
                                            } else if (ParamStr == "ALIGN") {
                                                if (fs[fsindex].ParseNameToken("ALIGN", ref TmpStr))
                                                {
                                                    // An unknown ALIGN word leaves the previous
                                                    // alignment.
                                                    if (TmpStr == "LEFT")
                                                    {
                                                        MyNewEntry.Alignment = "LEFT";
                                                    } else if (TmpStr == "CENTER") {
                                                        MyNewEntry.Alignment = "CENTER";
                                                    } else if (TmpStr == "CENTER1") {
                                                        MyNewEntry.Alignment = "CENTER1";
                                                    } else if (TmpStr == "CENTER2") {
                                                        MyNewEntry.Alignment = "CENTER2";
                                                    } else if (TmpStr == "CENTER3") {
                                                        MyNewEntry.Alignment = "CENTER3";
                                                    } else if (TmpStr == "SCALE") {
                                                        MyNewEntry.Alignment = "SCALE";
                                                    } else if (TmpStr == "RIGHT") {
                                                        MyNewEntry.Alignment = "RIGHT";
                                                    } else if (TmpStr == "LEFTCENTER") {
                                                        MyNewEntry.Alignment = "LEFTCENTER";
                                                    } else if (TmpStr == "LEFTRIGHT") {
                                                        MyNewEntry.Alignment = "LEFTRIGHT";
                                                    } else if (TmpStr == "RIGHTCENTER") {
                                                        MyNewEntry.Alignment = "RIGHTCENTER";
                                                    } else if (TmpStr == "RADIOBUTTON") {
                                                        MyNewEntry.Alignment = "RADIOBUTTON";
                                                    } else if (TmpStr == "SLIDERBUTTON") {
                                                        MyNewEntry.Alignment = "SLIDERBUTTON";
                                                    } else if (TmpStr == "SLIDER1BUTTON") {
                                                        MyNewEntry.Alignment = "SLIDER1BUTTON";
                                                    } else if (TmpStr == "UPDOWNBUTTON") {
                                                        MyNewEntry.Alignment = "UPDOWNBUTTON";
                                                    } else if (TmpStr == "ICONBUTTON") {
                                                        MyNewEntry.Alignment = "ICONBUTTON";
                                                    } else if (TmpStr == "GRAPH") {
                                                        MyNewEntry.Alignment = "GRAPH";
                                                    } else if (TmpStr == "NOTE") {
                                                        MyNewEntry.Alignment = "NOTE";
                                                    } else if (TmpStr == "NOTETOP") {
                                                        MyNewEntry.Alignment = "NOTETOP";
                                                    } else if (TmpStr == "LIST") {
                                                        MyNewEntry.Alignment = "LIST";
                                                    } else if (TmpStr == "MEDIA") {
                                                        MyNewEntry.Alignment = "MEDIA";
                                                    } else if (TmpStr == "WEB") {
                                                        MyNewEntry.Alignment = "WEB";
                                                    } else if (TmpStr == "EMPTY") {
                                                        MyNewEntry.Alignment = "EMPTY";
                                                    } else if (TmpStr == "INVISIBLE") {
                                                        MyNewEntry.Alignment = "INVISIBLE";
                                                    } else if (TmpStr == "FRAME") {
                                                        MyNewEntry.Alignment = "FRAME";
                                                    } else if (TmpStr == "PICTURE") {
                                                        MyNewEntry.Alignment = "PICTURE";
                                                    }
                                                }
                                            } else {
                                                // Comment lines inside an entry are skipped; any
                                                // other unknown keyword ends loading.
                                                if (fs[fsindex].ReadLine().StartsWith("//") || fs[fsindex].ReadLine().StartsWith("'"))
                                                {
                                                    continue;
                                                }

                                                ErrExit("Wrong line in configuration of ENTRY:" + fs[fsindex].ReadLine());
                                                return false;
                                            }
                                        } else if ((fs[fsindex].ReadLine() != "") && (fs[fsindex].ReadLine() != "//") && (fs[fsindex].ReadLine() != "'")) {
                                            ErrExit("Wrong line in configuration of ENTRY:" + fs[fsindex].ReadLine());
                                            return false;
                                        }
                                    }
                                }
                            }
                        }

                        // Both branches end here. A scene without SCENE_END fails the load, and
                        // only a completed scene is added to MyScenes.
                        if (!SceneEndFound)
                        {
                            ErrExit("Missing SCENE_END for SCENE_START section");
                            return false;
                        }

                        // Scenes are added in file order.
                        MyScenes.Add(MyNewScene);
                    }
                    else if (fs[fsindex].CheckToken("GENERAL_START")) {
                        // GENERAL_START ... GENERAL_END: each CALC expression is appended to
                        // MyGENERALs in file order. Comments and empty lines are allowed, and
                        // anything else ends loading with the ENTRY wording.
                        bool GeneralEndFound = false;

                        // The compile branch also traces the start and end lines and
                        // test-evaluates each CALC.
                        if (MainFrm.DoCompile != 0)
                        {
                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")     GENERAL     " + fs[fsindex].ReadLine());
                            while (fs[fsindex].NextLine())
                            {
                                AktLine = fs[fsindex].GetLine();
                                // The end marker is tested before leading blanks are skipped.
                                if (fs[fsindex].CheckToken("GENERAL_END"))
                                {
                                    System.Console.WriteLine(MyConfig + "(" + AktLine + ")     GENERAL     " + fs[fsindex].ReadLine());
                                    GeneralEndFound = true;
                                    break;
                                }

                                // Blanks are skipped before the CALC test.
                                fs[fsindex].IgnoreBlanks();

                                // The expression is added to the list before it is test-evaluated,
                                // so a failed check still leaves it in MyGENERALs when the method
                                // returns.
                                if (fs[fsindex].ParseExprToken("CALC", ref TmpStr))
                                {
                                    MyGENERALs.Add(TmpStr);
                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (!(fs[fsindex].CheckToken("//") || fs[fsindex].CheckToken("'") || (fs[fsindex].ReadLine() == ""))) {
                                    // A line that is neither a CALC nor a comment nor empty ends
                                    // loading.
                                    ErrExit("Wrong line in configuration of ENTRY:" + fs[fsindex].ReadLine());
                                    return false;
                                }
                            }
                        } else {
                            // The normal-mode loop collects the same CALC lines without tracing.
                            while (fs[fsindex].NextLine())
                            {
                                AktLine = fs[fsindex].GetLine();
                                if (fs[fsindex].CheckToken("GENERAL_END"))
                                {
                                    GeneralEndFound = true;
                                    break;
                                }

                                fs[fsindex].IgnoreBlanks();

                                // Each CALC text is stored unevaluated. This method never runs the
                                // GENERAL expressions.
                                if (fs[fsindex].ParseExprToken("CALC", ref TmpStr))
                                {
                                    MyGENERALs.Add(TmpStr);
                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (!(fs[fsindex].CheckToken("//") || fs[fsindex].CheckToken("'") || (fs[fsindex].ReadLine() == ""))) {
                                    ErrExit("Wrong line in configuration of ENTRY:" + fs[fsindex].ReadLine());
                                    return false;
                                }
                            }
                        }

                        // A GENERAL block without its end marker fails the load.
                        if (!GeneralEndFound)
                        {
                            ErrExit("Missing GENERAL_END for GENERAL_START section");
                            return false;
                        }
                    } else if (fs[fsindex].CheckToken("INIT_START")) {
                        // INIT_START ... INIT_END: CALC expressions go to MyINITs. They are run
                        // once, in file order, at the end of a successful normal load.
                        bool InitEndFound = false;

                        // The compile branch traces the block and test-evaluates each CALC without
                        // running it.
                        if (MainFrm.DoCompile != 0)
                        {
                            System.Console.WriteLine(MyConfig + "(" + AktLine + ")     INIT     " + fs[fsindex].ReadLine());
                            while (fs[fsindex].NextLine())
                            {
                                AktLine = fs[fsindex].GetLine();
                                if (fs[fsindex].CheckToken("INIT_END"))
                                {
                                    System.Console.WriteLine(MyConfig + "(" + AktLine + ")     INIT     " + fs[fsindex].ReadLine());
                                    InitEndFound = true;
                                    break;
                                }

                                fs[fsindex].IgnoreBlanks();

                                if (fs[fsindex].ParseExprToken("CALC", ref TmpStr))
                                {
                                    // Order in MyINITs is file order across all INIT blocks,
                                    // including those in included files.
                                    MyINITs.Add(TmpStr);
                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (!(fs[fsindex].CheckToken("//") || fs[fsindex].CheckToken("'") || (fs[fsindex].ReadLine() == ""))) {
                                    ErrExit("Wrong line in configuration of ENTRY:" + fs[fsindex].ReadLine());
                                    return false;
                                }
                            }
                        } else {
                            // The normal-mode loop only collects the expressions. They run after
                            // all servers have been started.
                            while (fs[fsindex].NextLine())
                            {
                                AktLine = fs[fsindex].GetLine();
                                if (fs[fsindex].CheckToken("INIT_END"))
                                {
                                    InitEndFound = true;
                                    break;
                                }

                                fs[fsindex].IgnoreBlanks();

                                if (fs[fsindex].ParseExprToken("CALC", ref TmpStr))
                                {
                                    // Each CALC is appended as text, to be run later by the INIT
                                    // sequence.
                                    MyINITs.Add(TmpStr);
                                    if ((MainFrm.DoCompile != 0) && !TestExpression.TestEvalExpression(TmpStr, ref TestValue, ref Errtext))
                                    {
                                        System.Console.WriteLine(MyConfig + "(" + AktLine + "):Error in Expression:" + fs[fsindex].ReadLine());
                                        return false;
                                    }
                                } else if (!(fs[fsindex].CheckToken("//") || fs[fsindex].CheckToken("'") || (fs[fsindex].ReadLine() == ""))) {
                                    ErrExit("Wrong line in configuration of ENTRY:" + fs[fsindex].ReadLine());
                                    return false;
                                }
                            }
                        }

                        // An INIT block without its end marker fails the load.
                        if (!InitEndFound)
                        {
                            ErrExit("Missing INIT_END for INIT_START section");
                            return false;
                        }
                    } else {
                        // Any other top-level line must be blank or a comment. printerror is
                        // inverted here: true means the line is a comment and may be skipped.
                        Scanner MyScanner = new Scanner();
                        bool printerror = false;
                        // The whole current line is loaded into a new Scanner, independent of the
                        // file scanner's position.
                        MyScanner.Load(fs[fsindex].ReadLine());
                        // ScanDelimiter runs first, so whatever it skips at the start of the line
                        // does not count as content.
                        MyScanner.ScanDelimiter();

                        // A line with nothing left after the delimiters is accepted.
                        if (!MyScanner.ScanEOL())
                        {
                            // Lines starting with // or ' are comments.
                            if (MyScanner.ScanToken("//") || MyScanner.ScanToken("'"))
                            {
                                printerror = true;
                            }

                            if (printerror)
                            {
                                continue;
                            }

                            // Any other content is an unknown keyword or a keyword whose arguments
                            // did not parse.
                            ErrExit("Invalid Line");
                            return false;
                        }
                    }
                }

                // Only the scanner at the current fsindex is closed here. Included files were
                // closed as they ended.
                fs[fsindex].Close();
            }

            // Compile mode stops after a full parse: the servers waiting in lists are not started
            // and the INIT expressions are not run. WINAMP, HTTP, DBX and RELUX servers were
            // already started while their lines were parsed.
            if (MainFrm.DoCompile != 0)
            {
                System.Console.WriteLine("Successfully finished without errors!");
                return true;
            }

            // Special mode also returns before any start-up, after its listings have been written.
            if (MainFrm.DoSpecial != 0)
            {
                System.Console.WriteLine("Successfully finished command!");
                return true;
            }

            // A UdpClient bound to MyUDPPort on the local machine is created whenever the port is
            // not -1.
            if (MyUDPPort != -1)
            {
                // The UdpClient is created after parsing, so a port given twice uses the last
                // UDP_SOCKET value.
                MyUDP = new System.Net.Sockets.UdpClient(MyUDPPort);
            }

            // The servers start in a fixed order, one kind at a time, each preceded by a status
            // message.
            MainFrm.SetStatus("Starting MODBUS/RTU server...");

            // RTU masters start first, in the order of their lines.
            foreach (MODBUSMaster MyDDCServer in MyMBRTUServers)
            {
                MyDDCServer.Start();
            }

            MainFrm.SetStatus("Starting KNX server...");

            foreach (KNXMaster MyKNXServer in MyKNXServers)
            {
                MyKNXServer.Start();
            }

            MainFrm.SetStatus("Starting ASCII server...");

            foreach (ASCIIMaster MyASCIIServer in MyASCIIServers)
            {
                MyASCIIServer.Start();
            }

            MainFrm.SetStatus("Starting MODBUS/TCP server...");

            // MODBUS/TCP client connections start after the serial masters.
            foreach (MODBUS MyMBTCPServer in MyMBTCPServers)
            {
                MyMBTCPServer.Start();
            }

            // TextSocket servers start in file order.
            MainFrm.SetStatus("Starting TEXT/TCP server...");

            foreach (TextSocket MyTXTServer in MyTXTServers)
            {
                MyTXTServer.Start();
            }

            // ZIGBEE servers start after their ZIGBEE_ID commands were added during parsing.
            MainFrm.SetStatus("Starting ZIGBEE server...");

            foreach (ZIGBEE MyXBEEServer in MyZIGBEEServers)
            {
                MyXBEEServer.Start();
            }

            // EMAIL servers start with the list indexes they were given at creation.
            MainFrm.SetStatus("Starting EMAIL server...");

            foreach (EMAILServer MyEMAILServer in MyEMAILServers)
            {
                MyEMAILServer.Start();
            }

            // FILE servers start in file order.
            MainFrm.SetStatus("Starting FILE server...");

            foreach (FileServer MyFILEServer in MyFILEServers)
            {
                MyFILEServer.Start();
            }

            // The local servers exist only once, so each is null-checked rather than looped.
            MainFrm.SetStatus("Starting local modbus server...");

            // MyMODBUSServer is set only by a MODBUSTCP line; without one it is skipped when it is
            // null.
            if (MyMODBUSServer != null)
            {
                MyMODBUSServer.Start();
            }

            MainFrm.SetStatus("Starting local text server...");

            // The local text server starts only if a TEXTTCP line created it.
            if (MyTextServer != null)
            {
                MyTextServer.Start();
            }

            MainFrm.SetStatus("Starting local user server...");

            // The user server and user client follow the same null-checked start.
            if (MyUserServer != null)
            {
                MyUserServer.Start();
            }

            MainFrm.SetStatus("Starting local user client...");

            if (MyUserClient != null)
            {
                MyUserClient.Start();
            }

            MainFrm.SetStatus("Starting local SWF policy server...");

            // The SWF policy server starts last.
            if (MySWFPolicyServer != null)
            {
                MySWFPolicyServer.Start();
            }

            // INIT expressions run only after every server has been started.
            MainFrm.SetStatus("Running init sequence...");

            // One Expression built on an empty NewSceneStruct evaluates all INIT expressions.
            Expression TmpExpression = new Expression(this, new NewSceneStruct());
            {
                // They run in file order. Their results in TestValue and Errtext are discarded,
                // and a failing expression does not stop the sequence.
                foreach (string MyCalc in MyINITs)
                {
                    TestValue = 0;
                    Errtext = "";
                    MainFrm.SetStatus("Running init:" + MyCalc);
                    // Each expression's text is shown in the status bar before it is evaluated.
                    TmpExpression.EvalExpression(0, MyCalc, ref TestValue, ref Errtext);
                }
    
                // Templates are only needed while parsing, because USE_TEMPLATE copies and
                // substitutes their lines. The list is therefore released here, and the next
                // load's null check handles it.
                if (MyTemplates != null)
                {
                    MyTemplates.Clear();
                }
                MyTemplates = null;

                // A normal load ends here with servers running and INIT done.
                return true;
            }
        }
    }
}
