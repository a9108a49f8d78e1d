/*
 * Writes the in-memory configuration and scene definitions back out as the line-based text file
 * named by ActualConfigFile, or patches one entry's position inside that file without regenerating
 * it. SaveScenes and UpdatePositionInFile follow the same sequence. First they rotate up to three
 * backup copies. Then they build the result in a .NEW file beside the original. Finally they
 * delete the original and copy the .NEW file over it. GetTyp turns entry types into the keywords
 * SaveScenes writes, and the remaining methods forward user activity and rights checks to
 * MyUserClient when one exists or perform a form-based HTTP login that keeps the returned cookies.
 */
using System;
using System.IO;
using System.Text;
using System.Net;

namespace WELDEREN
{
	public partial class Global
	{
		//-----------------------------------------------------
		public bool SaveScenes()
		{
			// The file is the one LoadConfig read, as in UpdatePositionInFile.
			string FileName = ActualConfigFile;
			
			string FileName1, FileName2, FileName3;
			string NewFile;

			// The .NEW and .SAVn files are created next to FileName.
			NewFile =  Path.ChangeExtension(FileName, ".NEW");
			
			FileName1  = Path.ChangeExtension(FileName, ".SAV1");
			FileName2  = Path.ChangeExtension(FileName, ".SAV2");
			FileName3  = Path.ChangeExtension(FileName, ".SAV3");

			// The rotation runs from the oldest copy down, so each file is copied before its slot
			// is overwritten. After three saves, SAV1 holds the file as it was before the latest
			// save, SAV2 the one before that, and SAV3 the oldest. SAV3 is deleted first because
			// File.Copy without the overwrite flag throws when the target exists.
			if (File.Exists(FileName3)==true)
			{
				File.Delete(FileName3);
			}
			if (File.Exists(FileName2)==true)
			{
				File.Copy(FileName2, FileName3);
			}
			if (File.Exists(FileName1)==true)
			{
				// SAV2 still exists after being copied to SAV3, so it must be removed before SAV1
				// can be copied onto it.
				if (File.Exists(FileName2))
				{
					File.Delete(FileName2);
				}
				File.Copy(FileName1, FileName2);
			}
			// The live file is copied, not moved, so it stays in place until the new content is
			// complete.
			if (File.Exists(FileName)==true)
			{
				if (File.Exists(FileName1)==true)
				{
					File.Delete(FileName1);
				}
				File.Copy(FileName, FileName1);
			}
			// A leftover .NEW from an earlier run is removed because the writer below opens in
			// append mode; without this the new text would follow the old.
			if (File.Exists(NewFile)==true)
			{
				File.Delete(NewFile);
			}

			int 	i, j;
			// Append mode together with the deletion above yields a fresh file, written with the
			// same Encoding.Default that UpdatePositionInFile reads with.
			StreamWriter str=new StreamWriter( NewFile, true, System.Text.Encoding.Default );
			
			str.WriteLine("// ======================================================");
			str.WriteLine("// ALMERIA-SCADA-2D Editor " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString());
			str.WriteLine("// ======================================================");
			str.WriteLine("");
			// The click sound is always written with this fixed file name, whatever the loaded
			// file contained.
			str.WriteLine("CLICKSOUND=\"click.wav\"");
			
			str.WriteLine("LANGUAGE=\"" + Cfg.Language + "\"");

			// Fields ending in OrigLine are echoed verbatim, so their exact syntax is preserved;
			// an empty one writes nothing.
			if (IsNotEmpty(Cfg.ScreenSaverOrigLine)==true)
			{
				str.WriteLine(Cfg.ScreenSaverOrigLine);
			}

			// The three conditions exclude each other, so exactly one HIDEMAINSCREEN line is
			// written, and YES wins over DoWindow: HideMainScreen true with DoWindow true still
			// gives YES.
			if (Cfg.HideMainScreen==true) str.WriteLine("HIDEMAINSCREEN(\"YES\")");
			if (Cfg.HideMainScreen==false && Cfg.DoWindow==true) str.WriteLine("HIDEMAINSCREEN(\"WINDOW\")");
			if (Cfg.HideMainScreen==false && Cfg.DoWindow==false) str.WriteLine("HIDEMAINSCREEN(\"NO\")");

			if (Cfg.NoTitles==true)
			{
				str.WriteLine("NOTITLES(\"YES\")");
			}

			if (IsNotEmpty(Cfg.ButtonImage)==true)
			{
				str.WriteLine("BUTTON=\"" + Cfg.ButtonImage + "\"");
			}
			
			str.WriteLine("SCENEPROCESSORTIME(" + Cfg.SceneProcessorTime.ToString() + ")");
			
			if (IsNotEmpty(Cfg.ScreenOrigLine)==true)
			{
				str.WriteLine(Cfg.ScreenOrigLine);
			}
			
			if (IsNotEmpty(Cfg.ScreenBorderOrigLine)==true)
			{
				str.WriteLine(Cfg.ScreenBorderOrigLine);
			}
			
			// Font styles are written as the enum's name upper-cased, e.g. a Bold style becomes
			// BOLD.
			str.WriteLine("DIALOGHEADERFONT(\"" + Cfg.DialogHeaderFontName + "\"," + Cfg.DialogHeaderFontSize + "," + Cfg.DialogHeaderFontStyle.ToString().ToUpper() + ")");
			str.WriteLine("DIALOGFONT(\"" + Cfg.DialogFontName + "\"," + Cfg.DialogFontSize + "," + Cfg.DialogFontStyle.ToString().ToUpper() + ")");
			str.WriteLine("DIALOGBUTTONFONT(\"" + Cfg.DialogButtonFontName + "\"," + Cfg.DialogButtonFontSize + "," + Cfg.DialogButtonFontStyle.ToString().ToUpper() + ")");
			
			// A port of -1 suppresses the UDP_SOCKET line.
			if (MyUDPPort!=-1)
			{
				str.WriteLine("UDP_SOCKET(" + MyUDPPort.ToString() + ")");
			}
		
			str.WriteLine("");
			str.WriteLine("// ======================================================");
			str.WriteLine("// Constants");
			str.WriteLine("// ======================================================");
			// ConstAnzahl bounds this loop, not the length of Consts, and each constant is written
			// as its stored original line.
			for(i=0; i<ConstAnzahl;i++)
			{
				str.WriteLine(Consts[i].OrigLine);
			}

			str.WriteLine("");
			str.WriteLine("// ======================================================");
			str.WriteLine("// Lists");
			str.WriteLine("// ======================================================");
			for(i=0; i<MyLISTs.Count;i++)
			{
				List l = (List)MyLISTs[i];
				str.WriteLine("USE_LIST(\"" + l.MyListName + "\"," + l.MyListValue.ToString() + ")");
			}


			str.WriteLine("");
			str.WriteLine("// ======================================================");
			str.WriteLine("// ODBC Connection");
			str.WriteLine("// ======================================================");
			if (MyODBC!=null)
			{
				str.WriteLine("ODBC(\"" + MyODBC.ConnectionString + "\")");
			}
			str.WriteLine("");
			str.WriteLine("// ======================================================");
			str.WriteLine("// SQL Connection");
			str.WriteLine("// ======================================================");
			if (MySQL!=null)
			{
				str.WriteLine("SQL(\"" + MySQL.ConnectionString + "\")");
			}
			
			str.WriteLine("");
			str.WriteLine("// ======================================================");
			str.WriteLine("// Connections");
			str.WriteLine("// ======================================================");
			// Single servers are written from their original lines when present; each collection
			// below gets a blank separator line only when it is non-empty.
			if (MyTextServer!=null) str.WriteLine(MyTextServer.OrigLine);
			if (MyUserServer!=null) str.WriteLine(MyUserServer.OrigLine);
			if (MyMODBUSServer!=null) str.WriteLine(MyMODBUSServer.OrigLine);
			if (MySWFPolicyServer!=null) str.WriteLine(MySWFPolicyServer.OrigLine);

			if (MyTXTServers.Count>0) str.WriteLine("");
			for(i=0; i<MyTXTServers.Count; i++)
			{
				TextSocket ts = (TextSocket)MyTXTServers[i];
				str.WriteLine(ts.MyLine);
			}

			if (MyZIGBEEServers.Count>0) str.WriteLine("");
			for(i=0; i<MyZIGBEEServers.Count; i++)
			{
				ZIGBEE ts = (ZIGBEE)MyZIGBEEServers[i];
				str.WriteLine(ts.MyLine);
			}

			if (MyEMAILServers.Count>0) str.WriteLine("");
			for(i=0; i<MyEMAILServers.Count; i++)
			{
				EMAILServer ts = (EMAILServer)MyEMAILServers[i];
				str.WriteLine(ts.MyLine);
			}

			if (MyFILEServers.Count>0) str.WriteLine("");
			for(i=0; i<MyFILEServers.Count; i++)
			{
				FileServer ts = (FileServer)MyFILEServers[i];
				str.WriteLine(ts.MyLine);
			}
			
			if (MyMBTCPServers.Count>0) str.WriteLine("");
			for(i=0; i<MyMBTCPServers.Count; i++)
			{
				WELDEREN.MODBUS ts = (WELDEREN.MODBUS)(MyMBTCPServers[i]);
				str.WriteLine(ts.OrigLine);
			}
  	      
			if (MyMBRTUServers.Count>0) str.WriteLine("");
			for(i=0; i<MyMBRTUServers.Count; i++)
			{
				WELDEREN.MODBUSMaster ts = (WELDEREN.MODBUSMaster)(MyMBRTUServers[i]);
				str.WriteLine(ts.OrigLine);
			}
			
			if (MyKNXServers.Count>0) str.WriteLine("");
			// Each KNX master's KNXWriteList lines are written before the master's own line.
			for(i=0; i<MyKNXServers.Count; i++)
			{
				KNXMaster ts = (KNXMaster)MyKNXServers[i];
				for (j=0; j<ts.MyList.Count; j++)
				{
					KNXWriteList k = (KNXWriteList)ts.MyList[j];
					str.WriteLine(k.OrigLine);
				}
				
				str.WriteLine(ts.OrigLine);
			}
       
			if (MyASCIIServers.Count>0) str.WriteLine("");
			for(i=0; i<MyASCIIServers.Count; i++)
			{
				ASCIIMaster ts = (ASCIIMaster)MyASCIIServers[i];
				str.WriteLine(ts.OrigLine);
			}
     
			if (MyHTTPServers.Count>0) str.WriteLine("");
			for(i=0; i<MyHTTPServers.Count; i++)
			{
				HTTP ts = (HTTP)MyHTTPServers[i];
				str.WriteLine(ts.OrigLine);
			}
  
			if (MyWINAMPServers.Count>0) str.WriteLine("");
			for(i=0; i<MyWINAMPServers.Count; i++)
			{
				WinAMP ts = (WinAMP)MyWINAMPServers[i];
				str.WriteLine(ts.OrigLine);
			}
  	      
			str.WriteLine("");
			str.WriteLine("// ======================================================");
			str.WriteLine("// Initialisation");
			str.WriteLine("// ======================================================");
			// INIT and GENERAL items are stored as bare expressions and wrapped back into CALC
			// inside their START/END block, e.g. a stored A=1 becomes "  CALC(A=1)".
			str.WriteLine("INIT_START");
			for(i=0; i<MyINITs.Count;i++)
			{
				string il = (string)MyINITs[i];
				str.WriteLine("  CALC(" + il + ")");
			}
			str.WriteLine("INIT_END");
			
			str.WriteLine("");
			str.WriteLine("// ======================================================");
			str.WriteLine("// General actions");
			str.WriteLine("// ======================================================");
			str.WriteLine("GENERAL_START");
			for(i=0; i<MyGENERALs.Count;i++)
			{
				string gl = (string)MyGENERALs[i];
				str.WriteLine("  CALC(" + gl + ")");
			}
			str.WriteLine("GENERAL_END");
			
			// Each scene becomes a SCENE_START/SCENE_END block whose quoted name is what
			// UpdatePositionInFile later searches for. Scene fonts, colors, gaps and borders are
			// always written, while the optional parts appear only when non-empty or, for UPDATE,
			// non-zero.
			for(i=0; i<MyScenes.Count;i++)
			{
				NewSceneStruct ns = (NewSceneStruct)MyScenes[i];
				
				str.WriteLine("");		
				str.WriteLine("// ======================================================");
				str.WriteLine("// Scene:" + ns.Name    );
				str.WriteLine("// ======================================================");
				str.WriteLine("SCENE_START(\"" + ns.Name    + "\")");
				str.WriteLine("  TEMPLATE(\"" + ns.Template      + "\")");
				str.WriteLine("  PAGETIMEOUT(" + ns.PageTimeout.ToString()  + ")");
				if (IsNotEmpty(ns.BackgroundImage)==true) str.WriteLine("  BACKGROUNDIMAGE(\"" + ns.BackgroundImage  + "\")");
				str.WriteLine("  FRAME(" + ns.Frame.ToString() + ")");
				str.WriteLine("  GAPX(" + ns.GapX.ToString() + ")");
				str.WriteLine("  GAPY(" + ns.GapY.ToString() + ")");
				str.WriteLine("  BORDERX(" + ns.BorderX.ToString() + ")");
				str.WriteLine("  BORDERY(" + ns.BorderY.ToString() + ")");
				// LINKBACK, LINKHOME, CAPTION, the ON* handlers and the macros are written without
				// added quotes, so the stored value must already carry any quoting it needs.
				str.WriteLine("  LINKBACK(" + ns.LinkBack + ")");
				str.WriteLine("  LINKHOME(" + ns.LinkHome + ")");
				str.WriteLine("  MAXSIZE(" + ns.MaxSizeX.ToString() + "," + ns.MaxSizeY.ToString() + ")");
				str.WriteLine("  CAPTION(" + ns.CaptionText + ")");
				str.WriteLine("  CAPTIONFONT(\"" + ns.CaptionFontName + "\"," + ns.CaptionFontSize.ToString() + "," + ns.CaptionFontStyle.ToString().ToUpper() + ")");
				str.WriteLine("  CAPTIONFONTCOLOR(" + ns.CaptionFontColor.Name.ToUpper() + ")");
				str.WriteLine("  TEXTFONT(\"" + ns.TextFontName + "\"," + ns.TextFontSize.ToString() + "," + ns.TextFontStyle.ToString().ToUpper() + ")");
				str.WriteLine("  TEXTFONTCOLOR(" + ns.TextFontColor.Name.ToUpper() + ")");
				str.WriteLine("  HEADERFONT(\"" + ns.HeaderFontName + "\"," + ns.HeaderFontSize.ToString() + "," + ns.HeaderFontStyle.ToString().ToUpper() + ")");
				str.WriteLine("  HEADERFONTCOLOR(" + ns.HeaderFontColor.Name.ToUpper() + ")");
				str.WriteLine("  FORECOLOR(" + ns.ForeColor.Name.ToUpper() + ")");
				str.WriteLine("  BACKCOLOR(" + ns.BackColor.Name.ToUpper() + ")");
				if (IsNotEmpty(ns.ButtonImage)==true) str.WriteLine("  BUTTON(\"" + ns.ButtonImage + "\")");
				if (ns.UpdateIntervall!= 0) str.WriteLine("  UPDATE(" + ns.UpdateIntervall.ToString() + ")");
				if (IsNotEmpty(ns.CalcEnter)==true) str.WriteLine("  ONENTER(" + ns.CalcEnter + ")");
				if (IsNotEmpty(ns.CalcWhile)==true) str.WriteLine("  ONWHILE(" + ns.CalcWhile + ")");
				if (IsNotEmpty(ns.CalcExit )==true) str.WriteLine("  ONEXIT(" + ns.CalcExit + ")");

				if (IsNotEmpty(ns.Macro1)==true) str.WriteLine("  MACRO1(" + ns.Macro1 + ")");
				if (IsNotEmpty(ns.Macro2)==true) str.WriteLine("  MACRO2(" + ns.Macro2 + ")");
				if (IsNotEmpty(ns.Macro3)==true) str.WriteLine("  MACRO3(" + ns.Macro3 + ")");
				if (IsNotEmpty(ns.Macro4)==true) str.WriteLine("  MACRO4(" + ns.Macro4 + ")");
				if (IsNotEmpty(ns.Macro5)==true) str.WriteLine("  MACRO5(" + ns.Macro5 + ")");
				if (IsNotEmpty(ns.Macro6)==true) str.WriteLine("  MACRO6(" + ns.Macro6 + ")");
				if (IsNotEmpty(ns.Macro7)==true) str.WriteLine("  MACRO7(" + ns.Macro7 + ")");
				if (IsNotEmpty(ns.Macro8)==true) str.WriteLine("  MACRO8(" + ns.Macro8 + ")");
				if (IsNotEmpty(ns.Macro9)==true) str.WriteLine("  MACRO9(" + ns.Macro9 + ")");
				
				for(j=0; j<ns.Entries.Count;j++)
				{
					NewEntryStruct newe = (NewEntryStruct)ns.Entries[j];

					// An entry whose width and height are both nonzero is written with an empty
					// name and a POS line. Otherwise it keeps its original name and gets no POS,
					// e.g. w=0 gives ENTRY_START("name").
					if (newe.w!=0 && newe.h!=0) str.WriteLine("  ENTRY_START(\"\")");
					else str.WriteLine("  ENTRY_START(\"" + newe.OriginalName    + "\")");
					if (IsNotEmpty(newe.OriginalConnect)==true) 
					{
						str.WriteLine("    CONNECT(\"" + newe.OriginalConnect + "\")");
					}
					if (newe.w!=0 && newe.h!=0)
					{
						str.WriteLine("    POS(" + newe.l + "," + newe.t + "," + newe.w + "," + newe.h +")");
					}
					// RELATIVE follows the same rule on rw and rh independently of POS, so an
					// entry can get both lines, either one, or neither.
					if (newe.rw!=0 && newe.rh!=0)
					{
						str.WriteLine("    RELATIVE(" + newe.rl + "," + newe.rt + "," + newe.rw + "," + newe.rh +")");
					}
					
					str.WriteLine("    TYP(" + this.GetTyp(newe.Typ) + ")");
					
					str.WriteLine("    ALIGN(" + newe.Alignment + ")");
					// Entry attributes from here on are written only where they differ from the
					// enclosing scene's value, so an entry equal to the scene gets no line for
					// that attribute.
					if (newe.BorderX	 != ns.BorderX	 ) str.WriteLine("    BORDERX(" + newe.BorderX.ToString() + ")");
					if (newe.BorderY	 != ns.BorderY	 ) str.WriteLine("    BORDERY(" + newe.BorderY.ToString() + ")");
					// The three font parts are compared together, so a change in any one of name,
					// size or style writes the whole font triple.
					if (newe.HeaderFontName  != ns.HeaderFontName ||
					newe.HeaderFontSize  != ns.HeaderFontSize ||
					newe.HeaderFontStyle != ns.HeaderFontStyle) 
					{
						str.WriteLine("    HEADERFONT(\"" + newe.HeaderFontName + "\"," + newe.HeaderFontSize.ToString() + "," + newe.HeaderFontStyle.ToString().ToUpper() + ")");
					}
					if (newe.HeaderFontColor != ns.HeaderFontColor	) str.WriteLine("    HEADERCOLOR(" + newe.HeaderFontColor.Name.ToUpper() + ")");
					if (newe.TextFontName	 != ns.TextFontName	||
					newe.TextFontSize	 != ns.TextFontSize	||
					newe.TextFontStyle	 != ns.TextFontStyle) 
					{
						str.WriteLine("    FONT(\"" + newe.TextFontName + "\"," + newe.TextFontSize.ToString() + "," + newe.TextFontStyle.ToString().ToUpper() + ")");
					}
					if (newe.TextFontColor	 != ns.TextFontColor	) str.WriteLine("    FONTCOLOR(" + newe.TextFontColor.Name.ToUpper() + ")");
					
					if (ns.ForeColor       	!= newe.ForeColor	) str.WriteLine("    FORECOLOR(" + newe.ForeColor.Name.ToUpper() + ")");
					if (ns.BackColor       	!= newe.BackColor	) str.WriteLine("    BACKCOLOR(" + newe.BackColor.Name.ToUpper() + ")");

					if (IsNotEmpty(newe.OnStart		)==true) str.WriteLine("    ONSTART(" + newe.OnStart + ")");
					if (IsNotEmpty(newe.Image			)==true) str.WriteLine("    IMAGE(" + newe.Image + ")");
					if (IsNotEmpty(newe.ImageChange	)==true) str.WriteLine("    IMAGECHANGE(" + newe.ImageChange + ")");
					if (IsNotEmpty(newe.Caption		)==true) str.WriteLine("    CAPTION(" + newe.Caption + ")");
					if (IsNotEmpty(newe.CaptionTop	)==true) str.WriteLine("    CAPTIONTOP(" + newe.CaptionTop + ")");
					if (IsNotEmpty(newe.StaticHeader	)==true) str.WriteLine("    STATICHEADER(" + newe.StaticHeader + ")");
					if (IsNotEmpty(newe.Header			)==true) str.WriteLine("    HEADER(" + newe.Header + ")");
					if (IsNotEmpty(newe.ForeColorChange	)==true) str.WriteLine("    FORECOLORCHANGE(" + newe.ForeColorChange + ")");
					if (IsNotEmpty(newe.BackColorChange	)==true) str.WriteLine("    BACKCOLORCHANGE(" + newe.BackColorChange + ")");
					if (IsNotEmpty(newe.HeaderColorChange	)==true) str.WriteLine("    HEADERCOLORCHANGE(" + newe.HeaderColorChange + ")");
					if (IsNotEmpty(newe.SelectedColorChange	)==true) str.WriteLine("    SELECTEDCOLORCHANGE(" + newe.SelectedColorChange + ")");
					if (IsNotEmpty(newe.OnRightClick		)==true) str.WriteLine("    ONRIGHTCLICK(" + newe.OnRightClick + ")");
					if (IsNotEmpty(newe.Graph			)==true) str.WriteLine("    GRAPH(" + newe.Graph + ")");
					if (IsNotEmpty(newe.SetValue		)==true) str.WriteLine("    SETVALUE(" + newe.SetValue + ")");
					if (IsNotEmpty(newe.SetValueUp		)==true) str.WriteLine("    SETVALUEUP(" + newe.SetValueUp + ")");
					if (IsNotEmpty(newe.SetValueDown	)==true) str.WriteLine("    SETVALUEDOWN(" + newe.SetValueDown + ")");
					if (IsNotEmpty(newe.Expression		)==true) str.WriteLine("    EXPRESSION(" + newe.Expression + ")");
					// INCDEC is left out when it is exactly "1", and DIGITFORMAT when exactly
					// "0.00". The comparison is on text, so "1.0" would still be written.
					if (IsNotEmpty(newe.IncDec			)==true && newe.IncDec!="1") str.WriteLine("    INCDEC(" + newe.IncDec + ")");
					if (IsNotEmpty(newe.ImageUp		)==true) str.WriteLine("    IMAGEUP(\"" + newe.ImageUp + "\")");
					if (IsNotEmpty(newe.ImageDown		)==true) str.WriteLine("    IMAGEDOWN(\"" + newe.ImageDown + "\")");
					if (IsNotEmpty(newe.Selected		)==true) str.WriteLine("    SELECTED(" + newe.Selected + ")");

					if (IsNotEmpty(newe.OnRepaintCaption)==true) str.WriteLine("    ONREPAINTCAPTION(" + newe.OnRepaintCaption + ")");
					if (IsNotEmpty(newe.OnRepaintImage  )==true) str.WriteLine("    ONREPAINTIMAGE(" + newe.OnRepaintImage + ")");
					if (IsNotEmpty(newe.OnRepaintVisible)==true) str.WriteLine("    ONREPAINTVISIBLE(" + newe.OnRepaintVisible + ")");

					// Unlike the surrounding fields, this compares with the scene value instead of
					// testing for empty, so an entry with no image under a scene that has one
					// writes BUTTON("").
					if (newe.ButtonImage!=ns.ButtonImage) str.WriteLine("    BUTTON(\"" + newe.ButtonImage + "\")");
					if (IsNotEmpty(newe.Visible			)==true) str.WriteLine("    VISIBLE(" + newe.Visible + ")");
					if (IsNotEmpty(newe.DigitFormat	)==true && newe.DigitFormat!="0.00") str.WriteLine("    DIGITFORMAT(\"" + newe.DigitFormat + "\")");
					
					if (IsNotEmpty(newe.RightsView		)==true) str.WriteLine("    RIGHTS_VIEW(\"" + newe.RightsView + "\")");
					if (IsNotEmpty(newe.RightsClick		)==true) str.WriteLine("    RIGHTS_CLICK(\"" + newe.RightsClick + "\")");

					str.WriteLine("  ENTRY_END");
				}

				str.WriteLine("SCENE_END");
			}

			// The writer must be closed, flushing its buffer, before the .NEW file is copied.
			str.Close();

			// Copy throws if the destination exists, so the original is deleted first. The .NEW
			// file stays on disk until the next save removes it, and between delete and copy the
			// content exists only in .NEW and SAV1.
			if (File.Exists(FileName)==true)
			{
				File.Delete(FileName);
			}
			if (File.Exists(NewFile)==true)
			{
				File.Copy(NewFile, FileName);
			}
		
			return true;
		}
		
		/// <summary>
		/// Moves one entry of one scene by rewriting its position in the file and leaves every
		/// other line as it was. AOldPos and ANewPos are comma-separated left, top, width and
		/// height, and AOldPos must match the file text character for character.
		/// </summary>
		public bool UpdatePositionInFile(string AScene, string AOldPos, string ANewPos)
		{
			string FileName;
			bool CorrectScene = false;
			bool AlreadyChanged = false;

			// Parsing all eight numbers here throws on fewer than four parts or on non-integer
			// parts before any file is touched.
			string[] POldPos = AOldPos.Split(new char[] {','});
			string[] PNewPos = ANewPos.Split(new char[] {','});
			
			int ol = int.Parse(POldPos[0]);
			int ot = int.Parse(POldPos[1]);
			int ow = int.Parse(POldPos[2]);
			int oh = int.Parse(POldPos[3]);
			int nl = int.Parse(PNewPos[0]);
			int nt = int.Parse(PNewPos[1]);
			int nw = int.Parse(PNewPos[2]);
			int nh = int.Parse(PNewPos[3]);

			FileName = ActualConfigFile;

			string NewFile, FileName1, FileName2, FileName3;

			NewFile =  Path.ChangeExtension(FileName, ".NEW");
			
			FileName1  = Path.ChangeExtension(FileName, ".SAV1");
			FileName2  = Path.ChangeExtension(FileName, ".SAV2");
			FileName3  = Path.ChangeExtension(FileName, ".SAV3");

			// Same three-level backup rotation and .NEW cleanup as in SaveScenes.
			if (File.Exists(FileName3)==true)
			{
				File.Delete(FileName3);
			}
			if (File.Exists(FileName2)==true)
			{
				File.Copy(FileName2, FileName3);
			}
			if (File.Exists(FileName1)==true)
			{
				if (File.Exists(FileName2))
				{
					File.Delete(FileName2);
				}
				File.Copy(FileName1, FileName2);
			}
			if (File.Exists(FileName)==true)
			{
				if (File.Exists(FileName1)==true)
				{
					File.Delete(FileName1);
				}
				File.Copy(FileName, FileName1);
			}
			if (File.Exists(NewFile)==true)
			{
				File.Delete(NewFile);
			}

			// The original can still be read here because it was only copied to SAV1, not moved,
			// while the output goes to .NEW.
			StreamReader str = new StreamReader( FileName, Encoding.Default );
			StreamWriter str1=new StreamWriter( NewFile, true, System.Text.Encoding.Default );

			//--- Files
			while(str.EndOfStream==false)
			{
				string fileline;

				fileline = str.ReadLine();

				// Only the first match is changed; once AlreadyChanged is set, the remaining lines
				// are copied untouched.
				if (AlreadyChanged==false)
				{
				    // The quotes around AScene make this substring test exact, e.g. "Main" matches
				    // SCENE_START("Main") but not SCENE_START("MainMenu").
				    if (fileline.IndexOf("SCENE_START")>=0 && fileline.IndexOf("\"" + AScene + "\"")>=0)
				    {
				    	CorrectScene = true;
				    }
				    // Tested after the start check, so scanning stays inside the matched scene's
				    // block.
				    if (fileline.IndexOf("SCENE_END")>=0)
				    {
				    	CorrectScene = false;
				    }
			
				    if (CorrectScene==true)
				    {
				        // Example: old 10,20,30,40 and new 15,25,30,40 turn "    POS(10,20,30,40)"
				        // into "    POS(15,25,30,40)". The line is rebuilt from its text before
				        // the matched parenthesis plus the new position, so nothing after the
				        // closing parenthesis is kept. Spacing must match exactly, so "POS(10, 20,
				        // 30, 40)" is not found.
				        if (fileline.IndexOf("POS(")>=0 && fileline.IndexOf("(" + AOldPos + ")")>=0)
				        {
				        	//----- It is a ENTRY
				        	int i = fileline.IndexOf("(" + AOldPos + ")");
				        	
				        	string tline2;
				        	tline2 = fileline.Substring(0, i);
				        	tline2 = tline2 + "(" + ANewPos + ")";
				        	fileline = tline2;
				        	AlreadyChanged = true;
				        }

				        //--- It is a TEMPLATE
				        if (fileline.IndexOf("USE_TEMPLATE(" )>=0)
				        {
				        	int i = fileline.IndexOf("X=\"" + POldPos[0] + "\",");
				        	int j = fileline.IndexOf("Y=\"" + POldPos[1] + "\",");
				        	if (i>=0 && j>=0)
				        	{
				        		string tline2; 
				        		tline2 = fileline.Replace("X=\"" + POldPos[0] + "\",", "X=\"" + PNewPos[0] + "\",");
				        		fileline = tline2.Replace("Y=\"" + POldPos[1] + "\",", "Y=\"" + PNewPos[1] + "\",");
				        		AlreadyChanged = true;
				        	}
				        }
				    }
				}
				
			    // Every line, patched or not, is written, so a call that matches nothing still
			    // rotates the backups and rewrites the file with the same lines.
			    str1.WriteLine(fileline);
			}

			// Both streams must be closed before the original is replaced: the reader still holds
			// the original open, and the writer's buffer must be flushed.
			str.Close();

			str1.Close();

			if (File.Exists(FileName)==true)
			{
				File.Delete(FileName);
			}
			if (File.Exists(NewFile)==true)
			{
				File.Copy(NewFile, FileName);
			}
	
			// Returns true even when nothing matched, so the result does not tell whether a
			// position changed.
			return true;
		}

		//---- Helper
		private string GetTyp(NewEntryTypes t)
		{
			// Gives the keyword written inside TYP; any value not listed here falls through to
			// "ERR".
			switch(t)
			{
				case NewEntryTypes.ET_FRAME:			return "FRAME";
				case NewEntryTypes.ET_INVISIBLE:		return "INVISIBLE";
				case NewEntryTypes.ET_LIST:			return "LIST";
				case NewEntryTypes.ET_NOTE:			return "NOTE";
				case NewEntryTypes.ET_GRAPH:			return "GRAPH";
				case NewEntryTypes.ET_PUSHBUTTON:		return "PUSHBUTTON";
				case NewEntryTypes.ET_PUSHBUTTON1:	return "PUSHBUTTON1";
				case NewEntryTypes.ET_RADIOBUTTON:	return "RADIOBUTTON";
				case NewEntryTypes.ET_SLIDER1BUTTON:	return "SLIDER1BUTTON";
				case NewEntryTypes.ET_SLIDERBUTTON:	return "SLIDERBUTTON";
				case NewEntryTypes.ET_TEXT:			return "TEXT";
				case NewEntryTypes.ET_UNDEF:			return "UNDEF";
				case NewEntryTypes.ET_UPDOWNBUTTON:	return "UPDOWNBUTTON";
			}
			return "ERR";
		}

		public void UserTouch()
		{
			// Without a user client the touch is dropped; otherwise the fixed command is queued
			// through AddTxCommand.
			if (MyUserClient!=null)
			{
				MyUserClient.AddTxCommand("ALMERIA:USER:TOUCH");
			}
		}

		public bool HasRights(string ARight)
		{
			// With no user client every rights check fails.
			if (MyUserClient==null) return false;
			return (MyUserClient.HasRight(ARight));
		}
		
		/// <summary>
		/// Posts a login form with action, lgname and lgpassword, each URL-encoded, and returns the
		/// response body as text. Cookies the server sets are added to the caller's container under
		/// Address, so later requests using that container carry the session.
		/// </summary>
		private string HTTPLogin(ref CookieContainer cookies , Uri Address, string UserName, string PassWord) 
		{
			HttpWebRequest req = WebRequest.Create(Address) as HttpWebRequest;
			req.CookieContainer = cookies;
			req.Method = "POST";
			req.ContentType = "application/x-www-form-urlencoded" ;
			StringBuilder postDataBuilder = new StringBuilder();

			postDataBuilder.Append("action=" + System.Web.HttpUtility.UrlEncode("login"));
			postDataBuilder.Append("&lgname=" + System.Web.HttpUtility.UrlEncode(UserName));
			postDataBuilder.Append("&lgpassword=" + System.Web.HttpUtility.UrlEncode(PassWord));


			byte[] postBytes = Encoding.UTF8.GetBytes(postDataBuilder.ToString());
			// ContentLength must be set before GetRequestStream is called, because the body is
			// written directly into the request stream.
			req.ContentLength = postBytes.Length;
			Stream postStream = req.GetRequestStream();
			postStream.Write(postBytes, 0, postBytes.Length);

			// GetResponse throws WebException for error status codes, so a failed login surfaces
			// as an exception rather than as a returned body.
			HttpWebResponse response = (HttpWebResponse)req.GetResponse();
			cookies.Add(Address, response.Cookies);

			StreamReader reader = new StreamReader(response.GetResponseStream());
			string s = reader.ReadToEnd();
			response.Close();
			return s;
		}	
	}
}
