/*
 * Holds shared state for loading a configuration and reports on it. It keeps a flat table of named
 * constants looked up by type and name, and reports errors to the console in compile mode or in a
 * message box otherwise. It also appends to a daily log, checks on a throttle whether the
 * configuration file changed on disk, and tears down every connection, server and list at
 * shutdown. The constant-checking methods wrap the Search lookups and add an error report built
 * from ActualConfigFile, AktLine and the scanner at fs[fsindex].
 */
using System;
using System.IO;
using System.Threading;
using System.Net.Sockets;
using System.Windows.Forms;

namespace WELDEREN
{
	public partial class Global
	{
		public int MAX_FLANKEN;
		public string[] names;
		public Mutex ExprMut;
		public string STDPATH;
		/// <summary>
		/// Constant table; only the first ConstAnzahl entries are valid, and every lookup scans
		/// them in index order.
		/// </summary>
		private ConstStruct[] Consts;
		private int ConstAnzahl;
		public string[,] SessionTexts;
		public double[,] SessionVars;
		private IntPtr m_hWDT = new IntPtr(0);
		public int MyUDPPort;
		public int MAX_GLOBALS;
		/// <summary>
		/// Stack of file scanners selected by fsindex; ErrExit treats index 0 as the top-level
		/// configuration file and any higher index as an included file, naming it by its short file
		/// name.
		/// </summary>
		private FileScanner[] fs;

		/// <summary>
		/// Every list element is cast to one fixed type, so an element of another type throws
		/// InvalidCastException and leaves the rest of the teardown undone.
		/// </summary>
		public void ShutDown()
		{
		    WELMELIO_CloseAll();
		    if (MyODBC != null) {
		        MyODBC.SQLClose();
		        MyODBC = null;
		    }
		    if (MySQL != null) {
		        MySQL.SQLClose();
		        MySQL = null;
		    }
		    if (MyUDP != null) {
		        MyUDP.Close();
		    }
		    if (MyMODBUSServer != null) {
		        MyMODBUSServer.Stop();
		        MyMODBUSServer = null;
		    }
		    
		    // Cleanup all dynamic lists
		    foreach(var srv in MyDBXServers) ((DBXServer)srv).Stop();
		    MyDBXServers.Clear();
		    
		    foreach(var srv in MyWINAMPServers) ((WinAMP)srv).Stop();
		    MyWINAMPServers.Clear();
		    
		    foreach(var srv in MyHTTPServers) ((HTTP)srv).Stop();
		    MyHTTPServers.Clear();
		    
		    // KNX, ASCII, ZIGBEE and RTU masters are closed before they are stopped, while RELUX
		    // further down is stopped first and then closed.
		    foreach(var srv in MyKNXServers) { ((KNXMaster)srv).Close(); ((KNXMaster)srv).Stop(); }
		    MyKNXServers.Clear();
		    
		    foreach(var srv in MyASCIIServers) { ((ASCIIMaster)srv).Close(); ((ASCIIMaster)srv).Stop(); }
		    MyASCIIServers.Clear();
		    
		    if (MyTextServer != null) { MyTextServer.Stop(); MyTextServer = null; }
		    if (MyUserServer != null) { MyUserServer.Stop(); MyUserServer = null; }
		    if (MyUserClient != null) { MyUserClient.Stop(); MyUserClient = null; }
		    if (MySWFPolicyServer != null) { MySWFPolicyServer.Stop(); MySWFPolicyServer = null; }
		    
		    foreach(var srv in MyTXTServers) ((TextSocket)srv).Stop();
		    MyTXTServers.Clear();
		    
		    foreach(var srv in MyZIGBEEServers) { ((ZIGBEE)srv).Close(); ((ZIGBEE)srv).Stop(); }
		    MyZIGBEEServers.Clear();
		    
		    foreach(var srv in MyEMAILServers) ((EMAILServer)srv).Stop();
		    MyEMAILServers.Clear();
		    
		    foreach(var srv in MyFILEServers) ((FileServer)srv).Stop();
		    MyFILEServers.Clear();
		    
		    foreach(var srv in MyMBTCPServers) ((MODBUS)srv).Stop();
		    MyMBTCPServers.Clear();
		    
		    foreach(var srv in MyMBRTUServers) { ((MODBUSMaster)srv).Close(); ((MODBUSMaster)srv).Stop(); }
		    MyMBRTUServers.Clear();
		    
		    foreach(var srv in MyRELUXServers) { ((RELUX)srv).Stop(); ((RELUX)srv).Close(); }
		    MyRELUXServers.Clear();
		    
		    foreach(var l in MyLISTs) { var list = (List)l; }
		    MyLISTs.Clear();
		    
		    MyScenes.Clear();
		}

		public void DoShowCursor(bool Aonoff)
		{
		}

		public string LINUXFilePath(string AFN)
		{
			// Only backslashes change, for example cfg\main.cfg becomes cfg/main.cfg on Linux; on
			// other systems the path is returned untouched.
			if (itsLINUX) {return AFN.Replace("\\", "/");} else {return AFN;}
		}

		/// <summary>
		/// Reports a configuration error but does not end the program itself; it only prints or
		/// shows the message, closes the current scanner in interactive mode and drops the
		/// templates.
		/// </summary>
		public void ErrExit(string AText)
		{
			if (MainFrm.DoCompile != 0) {
				Console.WriteLine(ActualConfigFile + "(" + AktLine.ToString() + "):" + fs[fsindex].ReadLine());
				Console.WriteLine(ActualConfigFile + "(" + AktLine.ToString() + "):" + AText);
			} else {
				// A template name from either the scanner or ActualTemplate selects the template
				// form of the message, and both names are joined into it.
				if (fs[fsindex].GetTemplateName() != "" || ActualTemplate != "") {
    					MessageBox.Show("(" + fs[fsindex].GetTemplateLine().ToString() + ") TEMPLATE " + fs[fsindex].GetTemplateName() + ActualTemplate + ":" + AktLine.ToString() + ":" + AText, "ERROR in configuration", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				} else if (fsindex == 0) {
					MessageBox.Show("(" + AktLine.ToString() + ")" + AText, "ERROR in configuration", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				} else {
					MessageBox.Show("(" + AktLine.ToString() + ")" + fs[fsindex].GetShortFileName() + ":" + AText, "ERROR in configuration", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				}
				// The scanner is closed only in interactive mode; in compile mode it stays open.
				fs[fsindex].Close();
			}
			// Runs in both modes and leaves MyTemplates null, so any later use needs a new list.
			MyTemplates.Clear();
			MyTemplates = null;
		}

		/// <summary>
		/// Looks the name up through SearchIntConst. On a miss AIntValue keeps the value passed in,
		/// the error is reported and false is returned. In compile mode two lines of the form
		/// file(line):text are printed, first the scanner's ReadLine result, then the message.
		/// </summary>
		public bool CheckIntConst(string AConstant, ref int AIntValue)
		{
			if (!SearchIntConst(AConstant, ref AIntValue)) {
				
				if (MainFrm.DoCompile != 0) {
					Console.WriteLine(ActualConfigFile + "(" + AktLine.ToString() + "):" + fs[fsindex].ReadLine());
					Console.WriteLine(ActualConfigFile + "(" + AktLine.ToString() + "):Undefined integer constant used-" + AConstant);
				} else {
					MessageBox.Show("(" + AktLine.ToString() + ")Undefined integer constant used-" + AConstant, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				}
				return false;
			}
			return true;
		}

		public bool CheckDblConst(string AConstant, ref double ADblValue)
		{
			if (!SearchDblConst(AConstant, ref ADblValue)) {
				if (MainFrm.DoCompile != 0) {
					Console.WriteLine(ActualConfigFile + "(" + AktLine.ToString() + "):" + fs[fsindex].ReadLine());
					Console.WriteLine(ActualConfigFile + "(" + AktLine.ToString() + "):Undefined double constant used-" + AConstant);
				} else {
					MessageBox.Show("(" + AktLine.ToString() + ")Undefined double constant used-" + AConstant, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				}
				return false;
			}
			return true;
		}

		public bool CheckStringConst(string AConstant, ref string AStringValue)
		{
			if (!SearchStringConst(AConstant, ref AStringValue)) {
				
				if (MainFrm.DoCompile != 0) {
					Console.WriteLine(ActualConfigFile + "(" + AktLine.ToString() + "):" + fs[fsindex].ReadLine());
					Console.WriteLine(ActualConfigFile + "(" + AktLine.ToString() + "):Undefined string constant used-" + AConstant);
				} else {
					MessageBox.Show("(" + AktLine.ToString() + ")Undefined string constant used-" + AConstant, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				}
				return false;
			}
			return true;
		}

		public bool CheckIPConst(string AConstant, ref string AStringValue)
		{
			// The numeric address found by the lookup is discarded; only the text form reaches the
			// caller.
			long dummy = 0;
			if (!SearchIPAdrConst(AConstant, ref AStringValue, ref dummy)) {
				
				if (MainFrm.DoCompile != 0) {
					Console.WriteLine(ActualConfigFile + "(" + AktLine.ToString() + "):" + fs[fsindex].ReadLine());
					Console.WriteLine(ActualConfigFile + "(" + AktLine.ToString() + "):Undefined IP constant used-" + AConstant);
				} else {
					MessageBox.Show("(" + AktLine.ToString() + ")Undefined IP constant used-" + AConstant, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same lookup as CheckIPConst, but a miss shows no message box, so outside compile mode it
		/// only returns false.
		/// </summary>
		public bool TestIPConst(string AConstant, ref string AStringValue)
		{
			long dummy = 0;
			if (!SearchIPAdrConst(AConstant, ref AStringValue, ref dummy)) {
				
				if (MainFrm.DoCompile != 0) {
					Console.WriteLine(ActualConfigFile + "(" + AktLine.ToString() + "):" + fs[fsindex].ReadLine());
					Console.WriteLine(ActualConfigFile + "(" + AktLine.ToString() + "):Undefined IP constant used-" + AConstant);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Appends one line to a file named for today's date under STDPATH. On 05.03.2024 the file
		/// is ALMERIA_LOG_05_03_2024.LOG. The file is opened and closed again on every call.
		/// </summary>
		public void Log(string AText)
		{
			string NAME, TEXT, DS;
			StreamWriter LogFile;
		
			DateTime DT=DateTime.Today;
			DS = DT.ToString("dd.MM.yyyy");
			// STDPATH is joined without a separator, so it must already end with one. The fixed
			// substrings pick day, month and year out of the dd.MM.yyyy string, whose dots are
			// literal in a custom format.
			NAME = STDPATH + "ALMERIA_LOG_" + DS.Substring(0,2)
								 + "_" + DS.Substring(3,2)
								 + "_" + DS.Substring(6,4) + ".LOG";
			
			LogFile = new StreamWriter(NAME,true);
			// The timestamp at the start of each line uses the current culture's default date and
			// time format.
			TEXT = DateTime.Now.ToString() + ":" + AText;
			LogFile.WriteLine(TEXT);
			LogFile.Close();
		}

		// search for attribute in table
		public bool SearchIntConst(string AString, ref int AIntValue)
		{
			// Both type and name must match, so the same name may appear once per type; among
			// duplicates of one type the lowest index wins. Names compare with ==, so case
			// matters.
			for (int I = 0; I < ConstAnzahl; I++) {
				if (Consts[I].Typ == ConstTypes.CT_INT && Consts[I].Name == AString) {
					AIntValue = Consts[I].IntValue;
					return true;
				}
			}
			return false;
		}

		public bool SearchDblConst(string AString, ref double ADblValue)
		{
			for (int I = 0; I < ConstAnzahl; I++) {
				if (Consts[I].Typ == ConstTypes.CT_DBL && Consts[I].Name == AString) {
					ADblValue = Consts[I].DblValue;
					return true;
				}
			}
			return false;
		}

		public bool SearchStringConst(string AString, ref string AStringValue)
		{
			for (int I = 0; I < ConstAnzahl; I++) {
				if (Consts[I].Typ == ConstTypes.CT_STRING && Consts[I].Name == AString) {
					AStringValue = Consts[I].StrValue;
					return true;
				}
			}
			return false;
		}

		public bool SearchIPAdrConst(string AString, ref string AIPStr, ref long AIPAdr)
		{
			for (int I = 0; I < ConstAnzahl; I++) {
				if (Consts[I].Typ == ConstTypes.CT_IPADR && Consts[I].Name == AString) {
					AIPStr = Consts[I].StrValue;
					AIPAdr = Consts[I].IPAdr;
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Matches on name alone, whatever the type. It returns the first matching index, or -1
		/// when the name is absent or the table is empty.
		/// </summary>
		public int GetConstIndex(string AName)
		{
			for (int I = 0; I < ConstAnzahl; I++) {
				if (Consts[I].Name == AName) {
					return I;
				}
			}
			return -1;
		}

		public bool CheckConfig()
		{
			// Touches the disk at most once every 30 seconds; between checks it returns false
			// without looking at the file.
			if (DateTime.Now > LastConfigCheck) {
		    	LastConfigCheck = DateTime.Now.AddSeconds(30.0);
				ActualConfigFile = LINUXFilePath(ActualConfigFile);
				// A missing file stores the current time, so once the file reappears its write
				// time differs and the next check reports a change.
				if (!File.Exists(ActualConfigFile)) {
					LastConfigFile = DateTime.Now;
					return false;
				}
				// LastConfigFile is not updated here, so a changed file keeps returning true at
				// each 30-second check until LastConfigFile is set to the file's write time.
				if (LastConfigFile != File.GetLastWriteTime(ActualConfigFile)) {
					return true;
				}
			}
			return false;
		}
		
		public bool IsDefined(string AExpression)
		{
			// Any non-empty string counts as defined. An empty string gives false, and null gives
			// true because null compares unequal to "".
			if (AExpression != "") {
				return true;
			}
			return false;
		}
	}
}
