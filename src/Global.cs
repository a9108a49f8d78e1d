/*
 * Holds state and native bindings shared across the program: VMDLL imports reached through
 * WELMELIO_ wrappers, UDP broadcast send and poll-style receive, WAV playback, the server and
 * template lists, and fixed-size value, string and session tables. The constructor must run first,
 * because it sets itsLINUX, which every WELMELIO_ wrapper checks before touching the native
 * library, and sets MyUDPPort to -1, which keeps both UDP methods idle until a port and MyUDP are
 * assigned. Wrappers turn native StringBuilder outputs into plain strings and give fixed fallback
 * values on Linux.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Odbc;
using System.Text;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

namespace WELDEREN
{
//=====================================================================================
// MAIN CLASS
// this class collects all information between client threads & main thread
//=====================================================================================

	public partial class Global
	{
		[DllImport("coredll")]
		public static extern int ShowCursor( bool onoff );

		[DllImport("coredll")]
		public static extern int SetCursorPos( int x, int y );

		/// <summary>
		/// Called by WAVPlay and WAVStop below, which wrap each call in an empty catch, so a load
		/// or call failure is silently ignored.
		/// </summary>
		[DllImport("WINMM")]
		private static extern bool PlaySound(string szSound, IntPtr hMod, PlaySoundFlags flags);

		/// <summary>
		/// These four flank buffers are each sized MAX_FLANKEN (100) by the constructor.
		/// </summary>
		public double[] RiseBuffer;
		public double[] FallBuffer;
		public double[] BothBuffer;
		public double[] ChangeBuffer;

		/// <summary>
		/// MAX_CONSTS sizes Consts, MAX_SESSIONS gives the row count of SessionVars and
		/// SessionTexts, and MAX_FS sizes the fs scanner array, all in the constructor.
		/// </summary>
		private const int MAX_CONSTS = 1000;
		private const int MAX_SESSIONS = 1000;
		private const int MAX_FS = 10;

		/// <summary>
		/// Volatile makes each read see the latest write from another thread, but it does not make
		/// an increment or other read-modify-write atomic.
		/// </summary>
		protected volatile uint MyKey = 0;

		internal const int INVALID_HANDLE_VALUE = -1;
		internal const uint OPEN_EXISTING = 3;
		/// <summary>
		/// These follow the Win32 CreateFile values, and CreateAccess combines read and write into
		/// 0xC0000000. FILE_FLAG_OVERLAPPED shares its value with GENERIC_WRITE because the two go
		/// into different CreateFile parameters.
		/// </summary>
		internal const uint GENERIC_READ = 0x80000000;
		internal const uint GENERIC_WRITE = 0x40000000;
		internal const uint FILE_FLAG_OVERLAPPED = 0x40000000;
		internal const uint CreateAccess = (GENERIC_READ | GENERIC_WRITE);

//-------------------------------------------------------------------------------------
// VIEWMASTER COMMUNICATION (.Net)
//-------------------------------------------------------------------------------------

		[DllImport("VMDLL.dll", EntryPoint = "Init", CallingConvention = CallingConvention.StdCall)]
		public static extern bool VMInit(int index, string IPAdr);

		[DllImport("VMDLL.dll", EntryPoint = "Close", CallingConvention = CallingConvention.StdCall)]
		public static extern bool VMClose(int index);

		[DllImport("VMDLL.dll", EntryPoint = "CloseAll", CallingConvention = CallingConvention.StdCall)]
		public static extern bool VMCloseAll();

		/// <summary>
		/// The Get imports take the value by ref so the native side writes it back, and the bool
		/// result is the success flag returned to callers.
		/// </summary>
		[DllImport("VMDLL.dll", EntryPoint = "GetInt", CallingConvention = CallingConvention.StdCall)]
		public static extern bool VMGetInt(int index, string Name, ref int Wert);

		[DllImport("VMDLL.dll", EntryPoint = "SetInt", CallingConvention = CallingConvention.StdCall)]
		public static extern bool VMSetInt(int index, string Name, int Wert);

		[DllImport("VMDLL.dll", EntryPoint = "GetBit", CallingConvention = CallingConvention.StdCall)]
		public static extern bool VMGetBit(int index, string Name, ref bool Wert);

		[DllImport("VMDLL.dll", EntryPoint = "SetBit", CallingConvention = CallingConvention.StdCall)]
		public static extern bool VMSetBit(int index, string Name, bool Wert);

		[DllImport("VMDLL.dll", EntryPoint = "GetNum", CallingConvention = CallingConvention.StdCall)]
		public static extern bool VMGetNum(int index, string Name, ref double Wert);

		[DllImport("VMDLL.dll", EntryPoint = "SetNum", CallingConvention = CallingConvention.StdCall)]
		public static extern bool VMSetNum(int index, string Name, double Wert);

		/// <summary>
		/// Unlike most imports, GetString and SetString return an int, and the wrappers treat 0 as
		/// success. The StringBuilder capacity set by the caller is the room the native side has to
		/// write into.
		/// </summary>
		[DllImport("VMDLL.dll", EntryPoint = "GetString", CallingConvention = CallingConvention.StdCall)]
    	public static extern int VMGetString(int index, string Name, [MarshalAs(UnmanagedType.LPStr)] StringBuilder Wert);

		[DllImport("VMDLL.dll", EntryPoint = "SetString", CallingConvention = CallingConvention.StdCall)]
    	public static extern int VMSetString(int index, string Name, string Wert);

		[DllImport("VMDLL.dll", EntryPoint = "UseCalendar", CallingConvention = CallingConvention.StdCall)]
    	public static extern bool VMUseCalendar(int index, string Name);

		[DllImport("VMDLL.dll", EntryPoint = "CheckCalendar", CallingConvention = CallingConvention.StdCall)]
    	public static extern bool VMCheckCalendar(int index, string ATime, ref StringBuilder Wert);

		[DllImport("VMDLL.dll", EntryPoint = "GetCalendarValueCount", CallingConvention = CallingConvention.StdCall)]
    	public static extern bool VMGetCalendarValueCount(int index, ref int Count);

		[DllImport("VMDLL.dll", EntryPoint = "GetCalendarValueByIndex", CallingConvention = CallingConvention.StdCall)]
    	public static extern bool VMGetCalendarValueByIndex(int index, int number, ref StringBuilder Wert);

		[DllImport("VMDLL.dll", EntryPoint = "GetCalendarValueByTime", CallingConvention = CallingConvention.StdCall)]
    	public static extern bool VMGetCalendarValueByTime(int index, string ATime, ref StringBuilder Wert);

		[DllImport("VMDLL.dll", EntryPoint = "CloseCalendar", CallingConvention = CallingConvention.StdCall)]
    	public static extern bool VMCloseCalendar(int index);

		[DllImport("VMDLL.dll", EntryPoint = "IsConnected", CallingConvention = CallingConvention.StdCall)]
    	public static extern int VMIsConnected(int index);

		#region Calendar Stuff

		/// <summary>
		/// Every WELMELIO_ wrapper returns false, 0 or an empty or "N/A" value on Linux without
		/// calling VMDLL.dll, so the native library is never loaded there.
		/// </summary>
		public bool WELMELIO_UseCalendar(int index, string Name)
		{
			if (itsLINUX)
				return false;

			return VMUseCalendar(index, Name);
		}

		public bool WELMELIO_CheckCalendar(int index, string Time, ref string Wert)
		{
			if (itsLINUX)
            {
                Wert = "N/A";
                return false;
            }

			bool erg;
			// A capacity of 255 bounds the text the native side can write. Wert is copied from the
			// builder even when erg is false, so a failed call can still hand back partial or
			// empty text.
			StringBuilder str = new StringBuilder( 255 );

			erg = VMCheckCalendar(index, Time, ref str);

			Wert = str.ToString();

			return erg;
		}

		public bool WELMELIO_GetCalendarValueCount(int index, ref int Count)
		{
			if (itsLINUX)
            {
                Count = 0;
                return false;
            }

			return VMGetCalendarValueCount(index, ref Count);
		}

		public bool WELMELIO_GetCalendarValueByIndex(int Index, int Number, ref string Caption)
		{
			if (itsLINUX)
            {
                Caption = "N/A";
                return false;
            }

			bool erg;
			StringBuilder str = new StringBuilder( 255 );

			erg = VMGetCalendarValueByIndex(Index, Number, ref str);

			Caption = str.ToString();

			return erg;
		}

		public bool WELMELIO_GetCalendarValueByTime(int Index, string Time, ref string Caption)
		{
			if (itsLINUX)
            {
                Caption = "N/A";
                return false;
            }

			bool erg;
			StringBuilder str = new StringBuilder( 255 );

			erg = VMGetCalendarValueByTime(Index, Time, ref str);

			Caption = str.ToString();

			return erg;
		}

		public bool WELMELIO_CloseCalendar(int Index)
		{
			if (itsLINUX)
				return false;

			return VMCloseCalendar(Index);
		}

		#endregion

		/// <summary>
		/// Returns the native int unchanged, so callers must read 0 as the Linux and not-connected
		/// result.
		/// </summary>
		public int WELMELIO_IsConnected(int index)
		{
			if (itsLINUX)
				return 0;

			return VMIsConnected(index);
		}

		public bool WELMELIO_Init(int index, string IPAddresse)
		{
			if (itsLINUX)
				return false;

			return VMInit(index, IPAddresse);
		}

		public bool WELMELIO_SetBit(int index, string Name, bool Wert)
		{
			if (itsLINUX)
				return false;

			return VMSetBit(index, Name, Wert);
		}
		
		public bool WELMELIO_SetInt(int index, string Name, int Wert)
		{
			if (itsLINUX)
				return false;

			return VMSetInt(index, Name, Wert);
		}

		public bool WELMELIO_SetNum(int index, string Name, double Wert)
		{
			if (itsLINUX)
				return false;

			return VMSetNum(index, Name, Wert);
		}

		public bool WELMELIO_SetString(int index, string Name, string Wert)
		{
			if (itsLINUX)
				return false;

			// A null value is sent as an empty string instead of being passed to the native call.
			// Success here means the native function returned 0.
			if (Wert == null)
                Wert = "";
			return (VMSetString(index, Name, Wert) == 0);
		}

		public bool WELMELIO_GetBit(int index, string Name, ref bool Wert)
		{
			if (itsLINUX)
            {
                Wert = false;
                return false;
            }

			return VMGetBit(index, Name, ref Wert);
		}

		public bool WELMELIO_GetInt(int index, string Name, ref int Wert)
		{
			if (itsLINUX)
            {
                Wert = 0;
                return false;
            }

			return VMGetInt(index, Name, ref Wert);
		}

		public bool WELMELIO_GetNum(int index, string Name, ref double Wert)
		{
			if (itsLINUX)
            {
                Wert = 0;
                return false;
            }

			return VMGetNum(index, Name, ref Wert);
		}

		public bool WELMELIO_GetString(int index, string Name, ref string Wert)
		{
			if (itsLINUX)
            {
                Wert = "";
                return false;
            }

            int error;
			// The read buffer holds up to 1000 characters, larger than the 255 used by the
			// calendar reads.
			StringBuilder str = new StringBuilder( 1000 );

            error = VMGetString(index, Name, str);

            // A nonzero native result yields an empty Wert, yet the method still returns true on
            // this path, so callers can spot failure only by the empty text.
            if (error == 0)
                Wert = str.ToString();
            else
                Wert = "";
			return true;
		}

		public bool WELMELIO_Close(int index)
		{
			if (itsLINUX)
				return false;

			return VMClose(index);
		}

		public bool WELMELIO_CloseAll()
		{
			if (itsLINUX)
				return false;

			return VMCloseAll();
		}

		public void UDPSend(string AString)
		{
            // The payload must fit 1024 bytes with its terminator. A string longer than 1024
            // characters makes GetBytes throw, and one of exactly 1024 throws when the terminator
            // is written. ASCII encoding turns non-ASCII characters into '?'.
            byte[] sendbytes = new Byte[1024];
            int sendbytesnr;
            IPEndPoint remoteIpEndPoint;

            sendbytesnr = Encoding.ASCII.GetBytes(AString, 0, AString.Length, sendbytes, 0);
            // A zero byte is appended and counted in the send length. For "PING", GetBytes returns
            // 4, the zero goes to index 4, and 5 bytes are sent.
            sendbytes[sendbytesnr++] = 0;

            if (MyUDPPort != -1)
            {
                // Sent to the broadcast address on MyUDPPort, so any listener on that port in the
                // local network can receive it.
                remoteIpEndPoint = new IPEndPoint(IPAddress.Broadcast, MyUDPPort);
                MyUDP.Send(sendbytes, sendbytesnr, remoteIpEndPoint);
            }
		} 

		public bool UDPReceive(ref string AString)
		{
            byte[] receivedbytes = new Byte[1024];
            IPEndPoint remoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
 
            if (MyUDPPort != -1 && MyUDP.Available > 0)
            {
                // Only a datagram that is already waiting is read, so Receive does not block the
                // caller's thread; the buffer made above is replaced by the one Receive returns.
                receivedbytes = MyUDP.Receive(ref remoteIpEndPoint);

                // The whole datagram is decoded, including any trailing zero from a sender like
                // UDPSend. "PING" sent that way arrives as a 5-character string ending in '\0',
                // and an empty datagram gives "" and so false.
                AString = Encoding.ASCII.GetString(receivedbytes, 0, receivedbytes.Length);
            }
            else
                AString = "";

            // True only when text was received; with UDP off or nothing waiting the result is false.
            if (AString != "")
                return true;
            else
                return false; 
		}

//-------------------------------------------------------------------------------------
// WaveSound
//-------------------------------------------------------------------------------------


		public void WAVPlay(string AFile)
		{
            // Tries MUSIC, then AUDIO, then the base folder, and plays every match. An
            // asynchronous PlaySound stops the sound already playing, so when a file exists in
            // several places, the last match found is the one heard.
            string sound;

        // play sound from /MUSIC
            sound = STDPATH + "MUSIC\\" + AFile;
			// The same converted string is used for both the existence check and the PlaySound
			// call, so the two always refer to the same file.
			sound = LINUXFilePath(sound);
            if (File.Exists(sound))
            {
                // The empty catch also absorbs a failure to load WINMM, for example on Linux, so a
                // missing sound never stops the caller.
                try 
                {
				    PlaySound(sound, System.IntPtr.Zero, PlaySoundFlags.SND_ASYNC | PlaySoundFlags.SND_FILENAME);
                }
                catch 
                {
                }
            }

        // play sound from /AUDIO
            sound = STDPATH + "AUDIO\\" + AFile;
			sound = LINUXFilePath(sound);
            if (File.Exists(sound))
            {
                try 
                {
				    PlaySound(sound, System.IntPtr.Zero, PlaySoundFlags.SND_ASYNC | PlaySoundFlags.SND_FILENAME);
                }
                catch 
                {
                }
            }

        // play sound from /
            sound = STDPATH + AFile;
			sound = LINUXFilePath(sound);
            if (File.Exists(sound))
            {
                try 
                {
				    PlaySound(sound, System.IntPtr.Zero, PlaySoundFlags.SND_ASYNC | PlaySoundFlags.SND_FILENAME);
                }
                catch 
                {
                }
            }
		}

		public void WAVStop()
		{
            try
            {
                // A null sound name asks PlaySound to stop whatever is currently playing. The
                // flags matter only to the extent the call accepts them.
                PlaySound(null, System.IntPtr.Zero, PlaySoundFlags.SND_ASYNC | PlaySoundFlags.SND_LOOP | PlaySoundFlags.SND_FILENAME);
            }
            catch
            {
            }
 
		}

		public DateTime DEFSaveTime;
		public bool DEFModified;

//-------------------------------------------------------------------------------------
// MySQL
//-------------------------------------------------------------------------------------


		public ODBC_DB MyODBC;
		public SQL_DB MySQL;

		public ArrayList MyTemplates;
		public ArrayList MyDBXServers;
		public ArrayList MyWINAMPServers;
		public ArrayList MyHTTPServers;
		public ArrayList MyMBTCPServers;
		public ArrayList MyKNXServers;
		public ArrayList MyASCIIServers;
		public ArrayList MyMBRTUServers;
		public VIS_EDITOR MyEditor;

	//-------------------------------------------------------------------------------------
	// Server Liste
	//-------------------------------------------------------------------------------------

		public ArrayList MyRELUXServers;
		public ArrayList MyTXTServers;
		public ArrayList MyZIGBEEServers;
		public ArrayList MyEMAILServers;
		public ArrayList MyFILEServers;

        public ArrayList MyScenes;
        public ArrayList MyLISTs;

        public ArrayList MyGENERALs;

        public ArrayList MyINITs;

        /// <summary>
        /// Among these collection fields, only MyDEFs is created in the constructor, so the
        /// ArrayList fields stay null until something assigns them.
        /// </summary>
        public List<DEFEntry> MyDEFs;

		private int AktLine;

	//-------------------------------------------------------------------------------------
	// UDP Connection
	//-------------------------------------------------------------------------------------

		public UdpClient MyUDP;

	//-------------------------------------------------------------------------------------
	// Server Liste
	//-------------------------------------------------------------------------------------


		public string MyCalc;

		public string MyLink;
		public string OldLink;


		private DateTime LastConfigFile;
		private DateTime LastConfigCheck;

		private string ActualTemplate;

		public Config Cfg;

		public MODBUSServer MyMODBUSServer;
		public TextServer MyTextServer;
		public UserServer MyUserServer;
		public UserClientSocket MyUserClient;
		public SWFPolicyServer MySWFPolicyServer;

        /// <summary>
        /// Set in the constructor and checked by every WELMELIO_ wrapper, so it must be correct
        /// before any VMDLL call is made.
        /// </summary>
        public bool itsLINUX = false;

		public bool GlobalDirty;
		/// <summary>
		/// Sized MAX_GLOBALS (1000) by the constructor. The string arrays start with "" in every
		/// slot, and the value arrays start at 0.
		/// </summary>
		public double[] GlobalValues;
		public string[] GlobalStrings;
		public double[] GlobalTmpValues;
		public string[] GlobalTmpStrings;

		private int LastName;

		public string ActualConfigFile;
        private int fsindex;

		public Global()
		{
			// Both Unix and MacOSX count as non-Windows, so the native Windows calls are skipped
			// on either.
			itsLINUX = Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX;
			STDPATH = AppDomain.CurrentDomain.BaseDirectory;
			// Adds a trailing separator so later concatenation such as STDPATH + "MUSIC\\" forms a
			// path. For example, "/opt/app" becomes "/opt/app/".
			if (!STDPATH.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) STDPATH += System.IO.Path.DirectorySeparatorChar;
			fs = new FileScanner[MAX_FS];
			Consts = new ConstStruct[MAX_CONSTS];
			ExprMut = new System.Threading.Mutex();
			MyDEFs = new List<DEFEntry>();
			// slot names AA..ZZ (keys 1-5 pick AA..AE), then ZZ+AA..ZZ+ZZ and so on: sorted and unique
			names = new string[6 * 676];
			// Traces of the formula: i=27 gives 'A'+1 twice, so "BB". i=675 gives "ZZ". i=700
			// gives the prefix "ZZ" (700/676=1), then 24/26=0 for 'A' and 700%26=24 for 'Y', so
			// "ZZAY". The table holds 4056 names.
			for (int i = 0; i < names.Length; i++) names[i] = new string('Z', 2 * (i / 676)) + (char)('A' + i % 676 / 26) + (char)('A' + i % 26);
			MAX_GLOBALS = 1000;
			GlobalValues = new double[MAX_GLOBALS];
			GlobalTmpValues = new double[MAX_GLOBALS];
			GlobalStrings = new string[MAX_GLOBALS];
			GlobalTmpStrings = new string[MAX_GLOBALS];
			// The chained assignment puts "" into both string arrays at each index, so no global
			// string starts null.
			for (int i = 0; i < MAX_GLOBALS; i++) GlobalStrings[i] = GlobalTmpStrings[i] = "";
			// 1000 session rows with 100 slots each. The numbers default to 0, and the nested loop
			// gives every text slot "", which is 100000 assignments.
			SessionVars = new double[MAX_SESSIONS, 100];
			SessionTexts = new string[MAX_SESSIONS, 100];
			for (int i = 0; i < MAX_SESSIONS; i++) for (int j = 0; j < 100; j++) SessionTexts[i, j] = "";
			MAX_FLANKEN = 100;
			RiseBuffer = new double[MAX_FLANKEN];
			FallBuffer = new double[MAX_FLANKEN];
			BothBuffer = new double[MAX_FLANKEN];
			ChangeBuffer = new double[MAX_FLANKEN];
			// -1 makes UDPSend do nothing and UDPReceive return false until a real port is set.
			MyUDPPort = -1;
		}
	}
}
