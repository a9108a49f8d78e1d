/*
 * Runs the link to a radio module over a serial port or a TCP socket, and keeps a sorted list of
 * street lamps current from the framed replies it receives. Start launches ThreadProc on a
 * background thread. Each tick that thread saves lamps, queues periodic polls and alarm checks,
 * feeds received bytes through ZIGBEE_CheckRx and advances the connection state machine in s,
 * first through AT-command set-up and then through the request/reply exchange. Callers queue
 * frames with AddTxCommand and read cached answers through FindToken and FindAge, which
 * ZIGBEE_HandleProtocol fills from replies. Lock mut guards the transmit queue and token list, and
 * mut1 guards the lamp lists.
 */
using OpenNETCF.IO.Serial;
namespace WELDEREN
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using WELDEREN;

    /// <summary>
    /// One instance owns one link and one worker thread. MyZIGBEE_Tokens and MyZIGBEE_Lights are
    /// public fields, yet the methods here search them with BinarySearch and re-sort them under the
    /// private locks mut and mut1, so their order and contents can change between two reads made
    /// from outside.
    /// </summary>
    public class ZIGBEE
    {
        /// <summary>
        /// Largest number of characters stored for the destination, source and command fields of a
        /// received frame. Extra characters are still folded into the checksum in ZIGBEE_CheckRx
        /// but are dropped from the buffer, so a 25-character address is kept as its first 20.
        /// </summary>
        const int MAX_DEST = 20;
        const int MAX_SOURCE = 20;
        const int MAX_CMD = 20;
        /// <summary>
        /// Data field limit of 255 characters. The same constant is used as the 0xFF mask that
        /// keeps the XOR checksum to one byte, both when sending in ZIGBEE_SendProtocol and when
        /// checking in ZIGBEE_CheckRx.
        /// </summary>
        const int MAX_DATA = 255;
        /// <summary>
        /// Size of za, the buffer for one reply line in AT mode. A line that reaches 1023 bytes
        /// without a carriage return is thrown away and handed to ZIGBEE_HandleError.
        /// </summary>
        const int ZB_MAX_ANSWER = 1024;
        /// <summary>
        /// AddTxCommand divides this by MySpeed to get the tick count held in DoLampSearch, e.g. 1
        /// 800 000 / 10 = 180 000 ticks at the default 10 ms tick.
        /// </summary>
        const int MAX_LAMP_SEARCH_TIME = 30*60*1000;    //30 Min timeout
        /// <summary>
        /// Number of central sensor slots. Every SCLS broadcast built in ThreadProc carries exactly
        /// this many comma-separated entries, one per slot.
        /// </summary>
        const int MAX_CENTRAL = 3;
        /// <summary>
        /// Connection state of ThreadProc. State 0 restarts the link; 1000 to 1250 walk the AT
        /// set-up; 10, 20 and 30 are idle, awaiting a reply and the pause after a reply; 10000 and
        /// 10010 handle errors. UpdateToken, SetPANID and a ZBRESET frame write 0 here to force a
        /// complete re-initialisation.
        /// </summary>
        public int s;
        /// <summary>
        /// Countdown in loop ticks, not milliseconds. Every caller divides a millisecond value by
        /// MySpeed, so 5000 ms at a 10 ms tick becomes 500 ticks, and the waiting states decrement
        /// it once per tick.
        /// </summary>
        public int Pause;
        private System.Net.Sockets.Socket Skt;
        private IPEndPoint IPEnd = null;
        private Thread t;
        /// <summary>
        /// Set true while the link is being rebuilt or has failed, and set false by
        /// ZIGBEE_SendProtocol once a frame has gone out.
        /// </summary>
        public bool ComError;
        private Global MyGlobal;
        /// <summary>
        /// Counts entries into error state 10000; getErrors reads it and setErrors clears it.
        /// </summary>
        private int Errors;
        /// <summary>
        /// Polled at the top of every ThreadProc iteration. It is volatile so that Stop, called
        /// from another thread, is seen by the loop.
        /// </summary>
        protected volatile bool running;
        /// <summary>
        /// Round-robin position in MyZIGBEE_Tokens used by state 10. It returns to 0 whenever it
        /// reaches the list count, so a shrinking list is tolerated.
        /// </summary>
        private int TokenIndex;
        /// <summary>
        /// Asks state 10 to clear the token list again on the worker thread; set by ClearAllTokens.
        /// </summary>
        private bool DoClearAllTokens;
        public string MyLine;
        public int MyBaudrate;

        /// <summary>
        /// Receive chunk: the socket read fills at most these 100 bytes per tick, and each byte is
        /// then fed to ZIGBEE_CheckRx.
        /// </summary>
        private byte[] tmp = new byte[100];
        /// <summary>
        /// First-in first-out queue of commands waiting to be sent: AddTxCommand appends and state
        /// 10 removes index 0. Changes happen under mut; ThreadProc reads only its Count outside
        /// the lock.
        /// </summary>
        private ArrayList MyTxCmds = new ArrayList();
        private ArrayList MyRxCmds = new ArrayList();
        /// <summary>
        /// Cache of last known answers, keyed by UID (destination_source_command). It must stay in
        /// ZIGBEE_Comparer order because every lookup is a BinarySearch, so each insert is followed
        /// by a Sort.
        /// </summary>
        public List<ZIGBEE_Commands> MyZIGBEE_Tokens = new List<ZIGBEE_Commands>();
        
        /// <summary>
        /// mut guards MyTxCmds, MyZIGBEE_Tokens and TokenIndex; mut1 guards the three lamp lists.
        /// Wherever both are held, mut1 is taken first, because AddTxCommand is called inside mut1
        /// blocks and takes mut itself. Taking them in the opposite order elsewhere could deadlock
        /// against those paths.
        /// </summary>
        private Object mut = new Object();
        private Object mut1 = new Object();
        /// <summary>
        /// Length of one ThreadProc tick in milliseconds, clamped to 10..100 by SetSpeed. Pause
        /// values and the lamp-search countdown are computed from it at the moment they are set.
        /// </summary>
        private int MySpeed = 10;
        public string MyCOMPort = "";

        private ALMERIAPort MyPort;
        private DetailedPortSettings MyPortSettings;
        public string MyIP;
        public int MyIPPort;

        /// <summary>
        /// Field buffers for the frame parser, each one byte longer than its limit so that a
        /// terminating zero always fits after the last stored character.
        /// </summary>
        private byte[] RxDest = new byte[MAX_DEST+1];
        private byte[] RxSource = new byte[MAX_SOURCE+1];
        private byte[] RxCmd = new byte[MAX_CMD+1];
        private byte[] RxData = new byte[MAX_DATA+1];
        /// <summary>
        /// RxCount indexes the field being filled. RxCrc is the running XOR of the frame, seeded
        /// with '['. RxCrcAkt collects the two hex digits received after ']'.
        /// </summary>
        int RxCount, RxCrc, RxCrcAkt;
        /// <summary>
        /// Set by the parser when a frame is complete. While it is true ThreadProc does not read
        /// input, so the parsed strings stay intact until ZIGBEE_HandleProtocol has used them and
        /// the state machine clears the flag.
        /// </summary>
        bool RxOk;

        /// <summary>
        /// za collects one AT-mode reply line. At the carriage return ZIGBEE_Handle copies it into
        /// zaStr and sets zaok, which the set-up states poll.
        /// </summary>
        private byte[] za = new byte[ZB_MAX_ANSWER];
        bool zaok;
        int zacnt;
        /// <summary>
        /// Receive mode: 0 treats input as AT reply lines ending in CR, and 1 feeds it to the frame
        /// parser. State 1250 and ZIGBEE_SendProtocol set 1; states 0 and 1000, SetPANID and
        /// UpdateToken set 0.
        /// </summary>
        int mode;

        /// <summary>
        /// State of the byte-by-byte frame parser in ZIGBEE_CheckRx; 0 means it is waiting for the
        /// opening 'R'.
        /// </summary>
        int zr;
        string RxDestinationStr;
        string RxSourceStr;
        string RxCommandStr;
        string RxDataStr;
        /// <summary>
        /// MY keeps the ATMY reply. SN is this module's own address, 16 characters built in states
        /// 1080 and 1100 from the SH and SL replies, and GetSource returns it.
        /// </summary>
        string MY;
        string SN;
        string SNintern;
        string zaStr;

        /// <summary>
        /// Copied from the IgnoreResult argument of the last ZIGBEE_SendProtocol call. When true,
        /// ZIGBEE_HandleProtocol skips the reply branch outside a lamp search.
        /// </summary>
        bool DoIgnoreResult;

        /// <summary>
        /// Lamp-search countdown in ticks. Above 1 the search is active and drops by one every
        /// tick; 1 asks ThreadProc to end it by clearing the transmit queue; 0 means no search.
        /// IsLampSearch reports any value above 0.
        /// </summary>
        int DoLampSearch;
        /// <summary>
        /// Number of consecutive SLAMPSEARCH 2 rounds with no byte received; once it exceeds 5 the
        /// search ends.
        /// </summary>
        int DoLampSearchFound;
        /// <summary>
        /// Set by every byte received in frame mode and by an RLAMPSEARCH reply. The search
        /// bookkeeping in states 10 and 20 clears it, and resets DoLampSearchFound whenever it
        /// finds it set.
        /// </summary>
        bool DoLampSearchNewLamp;

        /// <summary>
        /// Master lamp list, kept in ZIGBEE_Lights_Comparer order for BinarySearch.
        /// MyZIGBEE_Lights1 and MyZIGBEE_Lights2 are re-sorted copies rebuilt by GetLampSearchList
        /// and GetZIGBEELight, so index-based readers see a fixed order while the master changes.
        /// </summary>
        public List<ZIGBEE_Lights> MyZIGBEE_Lights = new List<ZIGBEE_Lights>();
        public List<ZIGBEE_Lights> MyZIGBEE_Lights1 = new List<ZIGBEE_Lights>();
        public List<ZIGBEE_Lights> MyZIGBEE_Lights2 = new List<ZIGBEE_Lights>();

        /// <summary>
        /// Set whenever a lamp record changes; cleared by a SaveLamps call that finishes without an
        /// exception.
        /// </summary>
        public bool LightsModified = false;
        DateTime DoLampSaveTime = DateTime.Now;
        DateTime DoLampSearchTime = DateTime.Now;

        /// <summary>
        /// Time of the last cyclic lamp check, and the index of the lamp it examined.
        /// </summary>
        DateTime DoCyclicUpdateTime = DateTime.Now;
        int DoCyclicUpdateIndex = 0;
        int DoCyclicUpdateState = 9999;

        /// <summary>
        /// CyclicLight holds a copy of the lamp under check. Actual is the record handed out by
        /// GetLampSearchActual.
        /// </summary>
        public ZIGBEE_Lights CyclicLight = new ZIGBEE_Lights();
        public ZIGBEE_Lights Actual = new ZIGBEE_Lights();

        /// <summary>
        /// Chooses the last part of set-up. State 1160 sends ATDN with this value only when it is
        /// not "BROADCAST" and equals BRIGHTNESSID; otherwise set-up continues with ATZS0.
        /// </summary>
        string DestinationAddress = "BROADCAST";
        /// <summary>
        /// PAN identifier, sent as text after ATID in state 1022. SetPANID changes it and restarts
        /// set-up.
        /// </summary>
        string PANID = "0";
        /// <summary>
        /// Brightness control. BRIGHTNESSID names the sensor polled with RLS every 60 s and
        /// BRIGHTNESSLUX holds its last reading. MIN and MAX form the hysteresis band that sets
        /// BRIGHTNESSSTATE. When DOBRIGHTNESS is 1, each reading sends BRIGHTNESSOUT or 0 to
        /// BRIGHTNESSGROUP.
        /// </summary>
        int BRIGHTNESSLUX = 0;
        int BRIGHTNESSMIN = 0;
        int BRIGHTNESSMAX = 0;
        int BRIGHTNESSSTATE = 0;
        int BRIGHTNESSOUT = 0;
        int DOBRIGHTNESS = 0;
        int LASTDOBRIGHTNESS = 0;
        string BRIGHTNESSID = "";
        String BRIGHTNESSGROUP = "";
        DateTime DoBrightnessTime = DateTime.Now;

        /// <summary>
        /// Per-slot data for up to MAX_CENTRAL central sensors: address, hysteresis thresholds,
        /// last lux reading, state (0 off, 1 on, 2 not available) and the time of the last RLS
        /// reply, which feeds the 120 s communication alarm.
        /// </summary>
        String[] CENTRAL_ID = new String[MAX_CENTRAL];
        int[] CENTRAL_MIN = new int[MAX_CENTRAL];
        int[] CENTRAL_MAX = new int[MAX_CENTRAL];
        int[] CENTRAL_LUX = new int[MAX_CENTRAL];
        int[] CENTRAL_STATE = new int[MAX_CENTRAL];
        DateTime[] CENTRAL_LAST = new DateTime[MAX_CENTRAL];
        /// <summary>
        /// When false, the cyclic check still evaluates alarms but queues no lamp polls; see
        /// SetUpdate.
        /// </summary>
        bool DoZIGBEEUpdate = true;
        DateTime DoCentralTime = DateTime.Now;

        /// <summary>
        /// One of SN, NAME, ALARMS, GROUP1, GROUP2, GROUP3, GPS or VERSION;
        /// SetLampSearchSortCriteria falls back to SN for anything else.
        /// </summary>
        public String LampSearchSortCriteria = "SN";
        /// <summary>
        /// Counts completed passes over the lamp list in the cyclic check. Passes where this leaves
        /// remainder 1 modulo 30 poll the full set of lamp details.
        /// </summary>
        public int UpdateCounter = 0;
        /// <summary>
        /// Sets defaults, loads saved lamps and opens the link, but does not start the worker
        /// thread; Start must follow. A non-empty AIP selects a TCP connection, made here at once,
        /// and the serial parameters are then ignored. Otherwise the serial port is configured and
        /// opened.
        /// </summary>
        public ZIGBEE(WELDEREN.Global AGlobal, string ACOMPort, int ABaudrate, string AIP, int APort,string ALine)
        {
            int i;

            //Init Central values
            for (i = 0; i < MAX_CENTRAL; i++)
            {
                CENTRAL_ID[i] = "";
                CENTRAL_MIN[i] = 30;
                CENTRAL_MAX[i] = 100;
                CENTRAL_LUX[i] = 0;
                CENTRAL_STATE[i] = 2;   //0=OFF,1=ON,2=N/A
                // Placing the last reply 1000 s in the past makes the 120 s staleness test in
                // ThreadProc true at once. Because the state is already 2, that first test sends
                // no alarm mail, and the first good RLS reply sends the OK mail.
                CENTRAL_LAST[i] = DateTime.Now.AddSeconds(-1000);
            }

            UpdateCounter = 0;

            //Init coom port
            MyPort = null;
            Skt = null;
            this.MyIP = AIP;
            this.MyIPPort = APort;
            this.MyLine = ALine;
            this.MyCOMPort = ACOMPort;
            this.MyBaudrate = ABaudrate;
            MyGlobal = AGlobal;
            Errors = 0;

            DoBrightnessTime = DateTime.Now;
            DoCentralTime = DateTime.Now;

            LampSearchSortCriteria = "SN";
            DoLampSaveTime = DateTime.Now;
            LightsModified = false;
            // Lamps are loaded before the worker thread exists, so no other thread can touch the
            // list while it is being filled.
            LoadLamps();
            DoCyclicUpdateTime = DateTime.Now;
            DoCyclicUpdateIndex = 0;
            DoCyclicUpdateState = 9999;
            MyGlobal.SendMail("STREETLIGHT:INFO:Starting ZIGBEE communication with lamps", "INFO:Starting ZIGBEE communcation with lamps","");
            this.t = null;
            this.s = 0;
            this.MyZIGBEE_Tokens.Clear();
            this.TokenIndex = 0;
            if (this.MyIP != "")
            {
                System.Console.WriteLine("Using IP Socket "+MyIP+","+MyIPPort.ToString());
                this.SetIP(MyIP, MyIPPort);
                // State 0 of ThreadProc repeats this same socket set-up whenever the link
                // restarts.
                Skt = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                                    System.Net.Sockets.SocketType.Stream,
                                    System.Net.Sockets.ProtocolType.Tcp);
                Skt.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontLinger, 1);
                Skt.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, 1);
                Skt.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, 1);
                // Connect blocks until the peer answers and throws SocketException if it cannot be
                // reached. That exception leaves the constructor, so no object is returned.
                Skt.Connect(IPEnd);
                return;
            }
            System.Console.WriteLine("Using serial port "+MyCOMPort+","+MyBaudrate.ToString());
            this.MyPortSettings = new HandshakeNone();
            // Only 9600, 19200, 38400 and 57600 are mapped; any other rate, e.g. 115200, becomes
            // 9600.
            switch (ABaudrate)
            {
                case 9600:
                    this.MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600;
                    break;
                case 19200:
                    this.MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_19200;
                    break;
                case 38400:
                    this.MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_38400;
                    break;
                case 57600:
                    this.MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_57600;
                    break;
                default:
                    this.MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600;
                    break;
            }
            // 8 data bits, no parity and one stop bit, together with the HandshakeNone settings
            // created above.
            this.MyPortSettings.BasicSettings.ByteSize = 8;
            this.MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.none;
            this.MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            this.MyPort = new ALMERIAPort(this.MyGlobal, ACOMPort, this.MyPortSettings);
            if (!this.MyPort.IsOpen)
            {
                this.MyPort.Open();
            }
        }

        /// <summary>
        /// Sends the whole array over the socket when an IP is configured, and through the serial
        /// port otherwise. A SocketException returns false, which the callers in ThreadProc turn
        /// into error state 10000. The serial path returns true unless MyPort.Send throws.
        /// </summary>
        public bool DoSend(byte[] TX)
        {
            int count = TX.Length;

            if (this.MyIP != "")
            {
                try
                {
                    Skt.Send(TX,count,SocketFlags.None);
                    return true;
                }
                catch (SocketException e)
                {
                    System.Console.WriteLine("TX Socket Exception:" + e.Message);
                    return false;
                }
            }
            this.MyPort.Send(TX);
            return true;
        }

        /// <summary>
        /// ScanIP turns the text address into the number that IPEndPoint takes, and the result is
        /// stored in IPEnd for the next Connect. If ScanIP reports failure, the number falls back
        /// to 0. ComError is set because the link has to be rebuilt before it can be used.
        /// </summary>
        public void SetIP(string IP,int Port)
        {
            long l = 0;
            
            Scanner s = new Scanner();
            s.Load(IP);

            this.MyIP = IP;
            this.MyIPPort = Port;
            if (!s.ScanIP(ref l))
                l = 0;
            s = null;
            IPEnd = null;
            IPEnd = new IPEndPoint(l, Port);
            ComError = true;
        }
        
        /// <summary>
        /// CLEANUP
        /// </summary>
        public void Close()
        {
            GC.SuppressFinalize(this);  // closed once: no second close (and mail) on the finalizer thread
            // Lamp records are saved before the link closes. Stop only clears the running flag and
            // does not wait for ThreadProc to leave its loop.
            this.MyGlobal.SendMail("STREETLIGHT:INFO:Stopping ZIGBEE communication with lamps", "INFO:Stopping ZIGBEE communcation with lamps","");
            this.SaveLamps();
            this.Stop();
            // The socket is closed and set to null, so a second Close does nothing in this branch.
            // The serial branch closes the port and disposes MyPort instead.
            if (this.MyIP != "")
            {
                if (this.Skt != null)
                {
                    this.Skt.Close();
                    this.Skt = null;
                }
                return;
            }
            System.Console.WriteLine("Closing serial port");
            if (this.MyPort.IsOpen)
            {
                this.MyPort.Close();
            }
            this.MyPort.Dispose();
        }

        /// <summary>
        /// The finalizer calls Close for a link that was never closed, so mail, save and port
        /// shutdown can also run during garbage collection.
        /// </summary>
        ~ZIGBEE()
        {
            this.Close();
        }

        /// <summary>
        /// Backed by the volatile running field; ThreadProc keeps looping while it is true.
        /// </summary>
        public bool Running
        {
            get
            {
                return this.running;
            }
            set
            {
                this.running = value;
            }
        }

        public bool GetComError()
        {
            return this.ComError;
        }

        /// <summary>
        /// Writes a token into the sorted cache under mut. If the UID exists, its fields are
        /// replaced and TimeStamp is set to now, which FindAge reports as the time of the last
        /// data. If the UID does not exist, AddNewToken decides: false drops the data, which is how
        /// replies nobody asked for are ignored; true inserts the token with TimeStamp MinValue and
        /// re-sorts the list.
        /// </summary>
        public void UpdateToken(string ADestination, string ASource, string ACommand, string AData,bool AddNewToken)
        {
            ZIGBEE_Commands t = new ZIGBEE_Commands();

            t.Destination = ADestination;
            t.Source = ASource;
            t.Command = ACommand;
            t.Data = AData;
            t.UID = t.Destination + "_" + t.Source + "_" + t.Command;
            t.TimeStamp = DateTime.MinValue;
            lock (mut)
            {
                //Try to find token in list
                int i = MyZIGBEE_Tokens.BinarySearch(t, new ZIGBEE_Comparer());
                if (i < 0)
                {
                    if (!AddNewToken)
                        return;
                    t.TimeStamp = DateTime.MinValue;
                    MyZIGBEE_Tokens.Add(t);
                    MyZIGBEE_Tokens.Sort(new ZIGBEE_Comparer());

                    // Adding a token while a directed destination is active forces a return to
                    // broadcast and a full restart of set-up: AT mode, parser reset and state 0.
                    if (this.DestinationAddress != "BROADCAST")
                    {
                        this.DestinationAddress = "BROADCAST";
                        this.mode = 0;
                        this.zr = 0;
                        this.s = 0;
                    }
                }
                else
                {
                    try
                    {
                        // On a hit the stored entry is updated and put back at the same index; the
                        // UID, and with it the sort position, cannot change because the lookup
                        // matched it.
                        t = MyZIGBEE_Tokens[i];
                        t.Destination = ADestination;
                        t.Source = ASource;
                        t.Command = ACommand;
                        t.Data = AData;
                        t.UID = t.Destination + "_" + t.Source + "_" + t.Command;
                        t.TimeStamp = DateTime.Now;
                        MyZIGBEE_Tokens[i] = t;
                    }
                    catch (ArgumentOutOfRangeException e)
                    {
                        Log(e.Message + ":" + t.Destination + ":" + t.Source + ":" + t.Command + ":" + t.Data);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true and the cached data when a token with this UID exists. On a miss it returns
        /// false with empty AData and registers the UID through UpdateToken. The round-robin in
        /// state 10 then starts polling it, and a later call finds the answer once a reply has
        /// filled it.
        /// </summary>
        public bool FindToken(string ADestination, string ASource, string ACommand, ref string AData)
        {
            ZIGBEE_Commands t = new ZIGBEE_Commands();
            int i;

            t.UID = ADestination + "_" + ASource + "_" + ACommand;
            lock (mut)
            {
                i = MyZIGBEE_Tokens.BinarySearch(t, new ZIGBEE_Comparer());
                if (i >= 0)
                {
                    AData = MyZIGBEE_Tokens[i].Data;
                }
            }
            if (i < 0)
            {
                AData = "";
                UpdateToken(ADestination, ASource, ACommand, AData,true);
            }
            if (i >= 0)
                return true;
            return false;
        }
        /// <summary>
        /// Reports a token's TimeStamp. It is DateTime.MinValue if the token does not exist, or if
        /// it was registered but never updated by a reply; otherwise it is the time of the last
        /// update. Unlike FindToken, it never registers a new token.
        /// </summary>
        public bool FindAge(string ADestination, string ASource, string ACommand, ref DateTime AAge)
        {
            ZIGBEE_Commands t = new ZIGBEE_Commands();
            int i;

            t.UID = ADestination + "_" + ASource + "_" + ACommand;
            lock (mut)
            {
                i = MyZIGBEE_Tokens.BinarySearch(t, new ZIGBEE_Comparer());
                if (i >= 0)
                {
                    AAge = MyZIGBEE_Tokens[i].TimeStamp;
                }
            }
            if (i < 0)
            {
               AAge = DateTime.MinValue;
            }
            if (i >= 0)
                return true;
            return false;
        }

        /// <summary>
        /// Builds and sends one request frame of the form "R[destination!0:command=data]" followed
        /// by a two-digit hex checksum, then prepares for the reply. It switches to frame mode,
        /// clears ComError, stores DoIgnoreResult and sets Pause to APause/MySpeed ticks, the reply
        /// timeout that state 20 counts down. With HasData false or empty data the "=data" part is
        /// left out, which is how token polls ask for a value.
        /// </summary>
        public bool ZIGBEE_SendProtocol(ZIGBEE_Commands t,int APause,bool HasData,bool IgnoreResult)
        {
            string s;
            int i;
            byte[] TX;
            int crc;
            bool ok;
            //IP Center address
            t.Source = "0";

            //Translate time data
            if (t.Command == "SUTCTIMESYNC")
            {
                // SUTCTIMESYNC never carries the caller's data: it is replaced by the current UTC
                // time as day,month,year,hour,minute,second, with day and month not zero-padded.
                t.Data = DateTime.UtcNow.ToString("d,M,yyyy,HH,mm,ss");
            }
            if (t.Data != "" && HasData != false)
            {
                s = "R[" + t.Destination + "!" + t.Source + ":" + t.Command + "=" + t.Data + "]";
            }
            else
            {
                s = "R[" + t.Destination + "!" + t.Source + ":" + t.Command + "]";
            }
            TX = Encoding.ASCII.GetBytes(s);
            crc = 0;
            // The checksum is the XOR of every byte after the leading 'R', so '[' and ']' are
            // included. Example: "R[A!0:X]" gives 5B^41^21^30^3A^58^5D = 0x34, and the frame is
            // sent as "R[A!0:X]34".
            for (i = 1; i < TX.Length; i++)
            {
                crc ^= TX[i];
            }
            // X2 produces uppercase hex, the only form ZIGBEE_IsHex accepts on the receive side.
            s+= String.Format("{0:X2}", (crc & MAX_DATA));
            TX = Encoding.ASCII.GetBytes(s);
            Console.WriteLine("TX:" + s);
            ok = DoSend(TX);
            ComError = false;
            this.mode = 1;
            this.DoIgnoreResult = IgnoreResult;
            // Integer division: at MySpeed 30, a 5000 ms timeout becomes 166 ticks.
            this.Pause = APause / MySpeed;

            return ok;
        }

        /// <summary>
        /// Character set allowed inside frame fields: uppercase letters, digits, and _ . + - space
        /// # comma. Lowercase letters and the delimiters ! : = ] * are rejected, which is what lets
        /// the parser recognise the delimiters. A non-zero start rejects digits; the parser passes
        /// 1 for the first command character, so a command cannot begin with a digit.
        /// </summary>
        bool ZIGBEE_IsValid(byte z,int start)
        {
            if (z >= 'A' && z <= 'Z')
                return true;
            if (z >= '0' && z <= '9' && start == 0)
                return true;
            if (z == '_')
                return true;
            if (z == '.')
                return true;
            if (z == '+')
                return true;
            if (z == '-')
                return true;
            if (z == ' ')
                return true;
            if (z == '#')
                return true;
            if (z == ',')
                return true;
            return false;
        }

        /// <summary>
        /// Only uppercase hex digits count, matching the X2 format used when sending; a lowercase
        /// checksum digit ends the frame attempt.
        /// </summary>
        bool ZIGBEE_IsHex(byte z)
        {
            if (z >= 'A' && z <= 'F')
                return true;
            if (z >= '0' && z <= '9')
                return true;
            return false;
        }

        /// <summary>
        /// Returns the value of one uppercase hex digit. Any other character yields 0, so callers
        /// test ZIGBEE_IsHex first.
        /// </summary>
        int ZIGBEE_GetHex(int z)
        {
            if (z >= 'A' && z <= 'F')
                return z - 'A' + 10;
            if (z >= '0' && z <= '9')
                return z - '0';
            return 0;
        }

        //Handle ALMERIA internal commands
        void ZIGBEE_Handle(byte[] AAnswer, int ALength)
        {

            // Called at each carriage return in AT mode with the line, minus CR and LF. Once zaok
            // is set, the set-up states compare zaStr with "OK" or read a value from it.
            Log("RXOK:" + Encoding.ASCII.GetString(AAnswer, 0, ALength));
            zaStr = Encoding.ASCII.GetString(AAnswer, 0, ALength);
            zaok = true;
        }

        /// <summary>
        /// Reports an AT line that filled za without a carriage return; ZIGBEE_CheckRx has already
        /// reset the collection.
        /// </summary>
        void ZIGBEE_HandleError(byte[] AAnswer)
        {
            Log("RXERR:" + Encoding.ASCII.GetString(AAnswer));
        }

        //Check RX queue
        int ZIGBEE_CheckRx(byte z)
        {
            // Feeds one received byte into the decoder for the current mode. In mode 0, bytes form
            // AT reply lines. In mode 1, the state machine in zr checks the frame grammar: "R[" or
            // "RESI[", destination, '!', source, ':', command, optional '=' and data, ']', then
            // '*' or two hex checksum digits. A valid, completed frame sets RxOk and returns 0;
            // every other byte returns 1, which the caller does not use.
            if (this.mode == 0)
            {
                //at handling
                this.zr = 0;
                
                //Check buffer
                if (z == 0x0D)
                {
                    // CR ends the line, and the length excludes it, so "OK\r" gives zaStr "OK". An
                    // empty line also counts: it sets zaok with an empty string.
                    za[this.zacnt] = 0;
                    ZIGBEE_Handle(za, zacnt);
                    zacnt = 0;
                    return 1;
                }
                // LF is dropped, so both CR LF and LF CR endings give a clean line. A line
                // reaching 1023 bytes is reported and discarded, and collection starts again.
                if (z != 0x0A)
                {
                    if (zacnt < (ZB_MAX_ANSWER - 1))
                    {
                        za[zacnt++] = z;
                    }
                    else
                    {
                        za[zacnt] = 0;
                        zacnt = 0;
                        ZIGBEE_HandleError(za);
                        return 1;
                    }
                }
                return 1;
            }
            //star handling
            DoLampSearchNewLamp = true;     //New stuff, no matter if CRC is wrong
            if (this.zr == 0)
            {
                // Console echo: each frame-mode byte is written out, with a line break whenever
                // the parser is idle.
                Console.WriteLine("");
            }
            Console.Write((char)z);
            switch (this.zr)
            {
                // A frame starts with "R[" or "ALMERIA[". Any unexpected byte returns to state 0
                // and waits for the next 'R'.
                case 0:
                    if (z == 'R')
                    {
                        this.zr = 10;
                    }
                    break;
                // From here, 'E', 'S', 'I' and then '[' form the second accepted opening, so a
                // frame starts with either "R[" or "RESI[". Any other byte drops back to state 0
                // without being re-examined, so an 'R' in this position does not start a new
                // frame.
                case 10:
                    if (z == 'E')
                    {
                        this.zr = 20;
                    }
                    else if (z == '[')
                    {
                        this.RxOk = false;
                        this.RxDest[0] = 0;
                        this.RxSource[0] = 0;
                        this.RxCmd[0] = 0;
                        this.RxData[0] = 0;
                        this.RxCount = 0;
                        // Seeding with '[' makes the receive checksum cover the same bytes as the
                        // send loop, which starts after the 'R'. The "ESI" of the longer opening
                        // is not included.
                        this.RxCrc = '[';
                        this.zr = 50;
                    }

                    else
                    {
                        this.zr = 0;
                    }
                    break;
                case 20:
                    if (z == 'S')
                    {
                        this.zr = 30;
                    }
                    else
                    {
                        this.zr = 0;
                    }
                    break;
                case 30:
                    if (z == 'I')
                    {
                        this.zr = 40;
                    }
                    else
                    {
                        this.zr = 0;
                    }
                    break;
                case 40:
                    if (z == '[')
                    {
                        this.RxOk = false;
                        this.RxDest[0] = 0;
                        this.RxSource[0] = 0;
                        this.RxCmd[0] = 0;
                        this.RxData[0] = 0;
                        this.RxCount = 0;
                        this.RxCrc = '[';
                        this.zr = 50;
                    }
                    else
                    {
                        this.zr = 0;
                    }
                    break;
                // The destination field ends at '!'. Every valid character enters the checksum
                // even when the buffer is already full, so truncation does not spoil the checksum
                // comparison.
                case 50:
                    if (this.ZIGBEE_IsValid(z, 0))
                    {
                        this.RxCrc ^= z;
                        if (this.RxCount < MAX_DEST)
                        {
                            this.RxDest[this.RxCount++] = z;
                            this.RxDest[this.RxCount] = 0;
                        }
                        
                    }
                    else if (z == '!')
                    {
                        // The string length comes from RxCount, which stops at MAX_DEST, so at
                        // most 20 characters survive.
                        this.RxDestinationStr = Encoding.ASCII.GetString(RxDest, 0, this.RxCount);
                        this.RxCrc ^= '!';
                        this.RxCount = 0;
                        this.zr = 60;
                    }
                    else
                    {
                        this.zr = 0;
                    }
                    break;
                // Source field, ended by ':'; the same truncation rule applies as for the
                // destination.
                case 60:
                    if (this.ZIGBEE_IsValid(z, 0))
                    {
                        this.RxCrc ^= z;
                        if (this.RxCount < MAX_SOURCE)
                        {
                            this.RxSource[this.RxCount++] = z;
                            this.RxSource[this.RxCount] = 0;
                        }
                        
                    }
                    else if (z == ':')
                    {
                        this.RxSourceStr = Encoding.ASCII.GetString(RxSource, 0, this.RxCount);
                        this.RxCrc ^= ':';
                        this.RxCount = 0;
                        this.zr = 70;
                    }
                    else
                    {
                        this.zr = 0;
                    }
                    break;
                case 70:
                    // Command field. ZIGBEE_IsValid gets start 1 only for the first character, so
                    // "RLS" is accepted but "1LS" resets the parser. '=' opens a data field; ']'
                    // ends a frame with no data and leaves RxDataStr empty.
                    if (this.ZIGBEE_IsValid(z, (RxCount == 0) ? 1 : 0))
                    {
                        this.RxCrc ^= z;
                        if (this.RxCount < MAX_CMD)
                        {
                            this.RxCmd[this.RxCount++] = z;
                            this.RxCmd[this.RxCount] = 0;
                        }
                       
                    }
                    else if (z == '=')
                    {
                        this.RxCommandStr = Encoding.ASCII.GetString(RxCmd, 0, this.RxCount);
                        this.RxCrc ^= '=';
                        this.RxCount = 0;
                        this.zr = 80;
                    }
                    else if (z == ']')
                    {
                        this.RxCommandStr = Encoding.ASCII.GetString(RxCmd, 0, this.RxCount);
                        this.RxDataStr = "";
                        this.RxCrc ^= ']';
                        this.RxCount = 0;
                        this.zr = 90;
                    }
                    else
                    {
                        this.zr = 0;
                    }
                    break;
                // Data field of up to MAX_DATA characters, ended by ']'. Commas are valid here,
                // which is how multi-value replies such as RLAMP arrive in a single field.
                case 80:
                    if (this.ZIGBEE_IsValid(z, 0))
                    {
                        this.RxCrc ^= z;
                        if (this.RxCount < MAX_DATA)
                        {
                            this.RxData[this.RxCount++] = z;
                            this.RxData[this.RxCount] = 0;
                        }
                        
                    }
                    else if (z == ']')
                    {
                        this.RxDataStr = Encoding.ASCII.GetString(RxData, 0, this.RxCount);
                        this.RxCrc ^= ']';
                        this.RxCount = 0;
                        this.zr = 90;
                    }
                    else
                    {
                        this.zr = 0;
                    }
                    break;
                // After ']', a '*' accepts the frame without any checksum, and a hex digit starts
                // the two-digit checksum. Any other byte discards the frame.
                case 90:
                    if (this.ZIGBEE_IsHex(z))
                    {
                        this.RxCrcAkt = this.ZIGBEE_GetHex(z);
                        this.zr = 100;
                    }
                    else if (z == '*')
                    {
                        this.RxOk = true;
                        this.zr = 0;
                        return 0;
                    }
                    else
                    {
                        this.zr = 0;
                    }
                    break;
                case 100:
                    if (this.ZIGBEE_IsHex(z))
                    {
                        // The second digit completes the byte: "34" gives 3<<4|4 = 0x34, which is
                        // compared with the low byte of RxCrc. Only a match marks the frame as
                        // good.
                        this.RxCrcAkt = this.RxCrcAkt << 4 | ZIGBEE_GetHex(z);
                        if ((this.RxCrc & MAX_DATA) == this.RxCrcAkt)
                        {
                            this.RxOk = true;
                            this.zr = 0;
                            return 0;
                        }
                    }
                    else
                    {
                        this.zr = 0;
                    }
                    break;
            }
            return 1;
        }

        /// <summary>
        /// Acts on one parsed frame. Frames not addressed to "ALL", "0" or this module's SN are
        /// ignored. RSNR and ZBRESET are handled first. During a lamp search only RGROUPS and
        /// RLAMPSEARCH are processed; otherwise replies update the lamp record of their source and
        /// the token cache. Returns true only for RSNR, ZBRESET and frames that reach the reply
        /// branch; callers ignore the result.
        /// </summary>
        private bool ZIGBEE_HandleProtocol()
        {
            int found = 0;
            int i;
            string[] Data;

            if (this.RxDestinationStr == "ALL")
            {
                found = 2;
            }
            if (this.RxDestinationStr == this.SN)
            {
                found = 2;
            }
            if (this.RxDestinationStr == "0")
            {
                found = 2;
            }

            // Rewriting "0" to SN means the token key built from the reply below always uses SN as
            // its source part, whether the frame was addressed to "0" or to SN.
            if (this.RxDestinationStr == "0")
            {
                this.RxDestinationStr = this.SN;
            }
            if (found == 0)
            {
                return false;
            }
            if (this.RxCommandStr == "RSNR")
            {
                Log("RX:RSNR:" + RxDataStr);
                return true;
            }
            // ZBRESET sends the state machine back to 0, so the whole AT set-up runs again.
            if (this.RxCommandStr == "ZBRESET")
            {
                s = 0;
                zr = 0;
                return true;
            }
            // While a search runs, ordinary replies are neither stored nor cached as tokens; only
            // group replies and search answers are used.
            if (IsLampSearch())
            {
                if (RxCommandStr == "RGROUPS")
                {
                    ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                    Data1.SN = RxSourceStr;
                    lock (mut1)
                    {
                        i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                        if (i >= 0)
                        {
                            // Data must be exactly four comma-separated values,
                            // name,group1,group2,group3; any other count leaves the record
                            // untouched.
                            String[] group = RxDataStr.Split(',');
                            if (group.Length == 4)
                            {
                                Data1 = MyZIGBEE_Lights[i];
                                Data1.Name = group[0];
                                Data1.Group1 = group[1];
                                Data1.Group2 = group[2];
                                Data1.Group3 = group[3];
                                MyZIGBEE_Lights[i] = Data1;
                                LightsModified = true;
                            }
                        }
                    }
                }
                //Antwort auf LAMPSEARCH
                if (RxCommandStr == "RLAMPSEARCH")
                {
                    // Answer from a lamp to a search broadcast. The data is "name,g1,g2,g3" or
                    // just "name". With one value the groups become "Unknown"; with any other
                    // count the N/A defaults from InitZIGBEELights remain.
                    ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                    String[] group = RxDataStr.Split(',');
                    Data1 = InitZIGBEELights();
                    Data1.SN = RxSourceStr;
                    if (group.Length == 4)
                    {
                        Data1.Name = group[0];
                        Data1.Group1 = group[1];
                        Data1.Group2 = group[2];
                        Data1.Group3 = group[3];
                    }
                    else if (group.Length == 1)
                    {
                        Data1.Name = group[0];
                        Data1.Group1 = "Unknown";
                        Data1.Group2 = "Unknown";
                        Data1.Group3 = "Unknown";
                    }
                    lock (mut1)
                    {
       
                        // A lamp already known is replaced by this freshly initialised record, so
                        // its measurements return to NaN and its TimeStamp becomes now. A new lamp
                        // is added with TimeStamp MinValue, and the list is re-sorted so
                        // BinarySearch stays valid.
                        i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                        if (i >= 0)
                        {
                            //Update TimeStamp
                            Data1.TimeStamp = DateTime.Now;
                            MyZIGBEE_Lights[i] = Data1;
                            LightsModified = true;
                        }
                        else
                        {
                            //Add new
                            MyZIGBEE_Lights.Add(Data1);
                            MyZIGBEE_Lights.Sort(new ZIGBEE_Lights_Comparer());
                            LightsModified = true;
                        }
                    }
                    //Cheap data access
                    AddTxCommand(this.RxSourceStr, this.GetSource(),
                                "RGROUPS", "");
                    AddTxCommand(this.RxSourceStr, this.GetSource(),
                                "RGROUPS", "");
                    AddTxCommand(this.RxSourceStr, this.GetSource(),
                                "SLAMPSEARCH", "0");
                    DoLampSearchNewLamp = true;

                }
            }
            else if (!DoIgnoreResult)
            {
                //Check for commands that have responds
                if (!this.RxCommandStr.StartsWith("S"))
                {
                    // Replies other than S-echoes. Each handler finds the lamp by the frame's
                    // source with BinarySearch, ignores unknown sources, changes only the fields
                    // the reply carries and writes the copy back into the list. The write-back is
                    // needed because ZIGBEE_Lights is a value type: InitZIGBEELights fills an
                    // unassigned local field by field.
                    if (RxCommandStr == "RNAME")
                    {
                        ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                        Data1.SN = RxSourceStr;
                        lock (mut1)
                        {
                            i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                            if (i >= 0)
                            {
                                Data1 = MyZIGBEE_Lights[i];
                                Data1.Name = RxDataStr;
                                MyZIGBEE_Lights[i] = Data1;
                                LightsModified = true;
                            }
                        }
                    }
                    if (RxCommandStr == "RGROUPS")
                    {
                        ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                        Data1.SN = RxSourceStr;
                        lock (mut1)
                        {
                            i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                            if (i >= 0)
                            {
                                String[] group = RxDataStr.Split(',');
                                if (group.Length == 4)
                                {
                                    Data1 = MyZIGBEE_Lights[i];
                                    Data1.Name = group[0];
                                    Data1.Group1 = group[1];
                                    Data1.Group2 = group[2];
                                    Data1.Group3 = group[3];
                                    MyZIGBEE_Lights[i] = Data1;
                                    LightsModified = true;
                                }
                            }
                        }
                    }
                    if (RxCommandStr == "RGROUP1")
                    {
                        ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                        Data1.SN = RxSourceStr;
                        lock (mut1)
                        {
                            i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                            if (i >= 0)
                            {
                                Data1 = MyZIGBEE_Lights[i];
                                Data1.Group1 = RxDataStr;
                                MyZIGBEE_Lights[i] = Data1;
                                LightsModified = true;
                            }
                        }
                    }
                    if (RxCommandStr == "RGROUP2")
                    {
                        ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                        Data1.SN = RxSourceStr;
                        lock (mut1)
                        {
                            i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                            if (i >= 0)
                            {
                                Data1 = MyZIGBEE_Lights[i];
                                Data1.Group2 = RxDataStr;
                                MyZIGBEE_Lights[i] = Data1;
                                LightsModified = true;
                            }
                        }
                    }
                    if (RxCommandStr == "RGROUP3")
                    {
                        ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                        Data1.SN = RxSourceStr;
                        lock (mut1)
                        {
                            i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                            if (i >= 0)
                            {
                                Data1 = MyZIGBEE_Lights[i];
                                Data1.Group3 = RxDataStr;
                                MyZIGBEE_Lights[i] = Data1;
                                LightsModified = true;
                            }
                        }
                    }
                    // GPS and time replies are stored as raw text; GetLampSearchList splits and
                    // formats them when asked.
                    if (RxCommandStr == "RGPSPOS")
                    {
                        ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                        Data1.SN = RxSourceStr;
                        lock (mut1)
                        {
                            i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                            if (i >= 0)
                            {
                                Data1 = MyZIGBEE_Lights[i];
                                Data1.GPSPosition = RxDataStr;
                                MyZIGBEE_Lights[i] = Data1;
                                LightsModified = true;
                            }
                        }
                    }
                    if (RxCommandStr == "RGPSUTC")
                    {
                        ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                        Data1.SN = RxSourceStr;
                        lock (mut1)
                        {
                            i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                            if (i >= 0)
                            {
                                Data1 = MyZIGBEE_Lights[i];
                                Data1.GPSUTC = RxDataStr;
                                MyZIGBEE_Lights[i] = Data1;
                                LightsModified = true;
                            }
                        }
                    }
                    // Light sensor reply with at least five values: actual, min and max as given,
                    // then two outputs in tenths, e.g. "45,30,100,500,1000" gives LSMinOut 50 and
                    // LSMaxOut 100. Double.Parse throws on a non-number, and that exception
                    // reaches the catch in ThreadProc, which restarts the link through state
                    // 10000.
                    if (RxCommandStr == "RLS")
                    {
                        ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                        Data = RxDataStr.Split(',');
                        Data1.SN = RxSourceStr;
                        lock (mut1)
                        {
                            i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                            if (i >= 0 && Data.Length >= 5)
                            {
                                Data1 = MyZIGBEE_Lights[i];
                                Data1.LSActual = Double.Parse(Data[0]);
                                Data1.LSMin = Double.Parse(Data[1]);
                                Data1.LSMax = Double.Parse(Data[2]);
                                Data1.LSMinOut = Double.Parse(Data[3])/10.0;
                                Data1.LSMaxOut = Double.Parse(Data[4]) / 10.0;
                                MyZIGBEE_Lights[i] = Data1;
                                LightsModified = true;
                            }
                        }
                    }
                    // Full lamp status with at least 13 values in a fixed order. Fields 3, 4, 6,
                    // 7, 8, 10 and 11 are in tenths, e.g. raw "125" in field 8 gives PowerW1 12.5,
                    // and fields 5, 6, 7, 9, 11 and 12 must be whole numbers for Int32.Parse.
                    // Among replies, only this one and RLAMPSEARCH refresh TimeStamp, which drives
                    // the 30-minute no-communication alarm.
                    if (RxCommandStr == "RLAMP")
                    {
                        ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                        Data = RxDataStr.Split(',');
                        Data1.SN = RxSourceStr;
                        lock (mut1)
                        {
                            i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                            if (i >= 0 && Data.Length >= 13)
                            {
                                Data1 = MyZIGBEE_Lights[i];
                                Data1.LSActual = Double.Parse(Data[0]);
                                Data1.LSMin = Double.Parse(Data[1]);
                                Data1.LSMax = Double.Parse(Data[2]);
                                Data1.LSMinOut = Double.Parse(Data[3]) / 10.0;
                                Data1.LSMaxOut = Double.Parse(Data[4]) / 10.0;
                                Data1.ModeCH1 = Int32.Parse(Data[5]);
                                Data1.OutCH1 = Int32.Parse(Data[6])/10.0;
                                Data1.ManualOutCH1 = Int32.Parse(Data[7])/10.0;
                                Data1.PowerW1 = Double.Parse(Data[8]) / 10.0;
                                Data1.ModeCH2 = Int32.Parse(Data[9]);
                                Data1.PowerW2 = Double.Parse(Data[10]) / 10.0;
                                Data1.OutCH2 = Int32.Parse(Data[11]) / 10.0;
                                Data1.Errors = Int32.Parse(Data[12]);
                                Data1.TimeStamp = DateTime.Now;
                                MyZIGBEE_Lights[i] = Data1;
                                LightsModified = true;
                            }
                        }
                    }
                    if (RxCommandStr == "RTIME")
                    {
                        ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                        Data = RxDataStr.Split(',');
                        Data1.SN = RxSourceStr;
                        lock (mut1)
                        {
                            i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                            if (i >= 0)
                            {
                                Data1 = MyZIGBEE_Lights[i];
                                Data1.LocalTime = RxDataStr;
                                MyZIGBEE_Lights[i] = Data1;
                                LightsModified = true;
                            }
                        }
                    }
                    if (RxCommandStr == "RID")
                    {
                        ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                        Data = RxDataStr.Split(',');
                        Data1.SN = RxSourceStr;
                        lock (mut1)
                        {
                            i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                            if (i >= 0)
                            {
                                Data1 = MyZIGBEE_Lights[i];
                                Data1.Version = RxDataStr;
                                MyZIGBEE_Lights[i] = Data1;
                                LightsModified = true;
                            }
                        }
                    }
                    // Channel modes, at least two integers; GetLampSearchList names 0 OFF, 1 ON, 2
                    // AUTO and 3 TIME.
                    if (RxCommandStr == "RMODE")
                    {
                        ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                        Data = RxDataStr.Split(',');
                        Data1.SN = RxSourceStr;
                        lock (mut1)
                        {
                            i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                            if (i >= 0 && Data.Length >= 2)
                            {
                                Data1 = MyZIGBEE_Lights[i];
                                Data1.ModeCH1 = Int32.Parse(Data[0]);
                                Data1.ModeCH2 = Int32.Parse(Data[1]);
                                MyZIGBEE_Lights[i] = Data1;
                                LightsModified = true;
                            }
                        }
                    }
                    // Power reply with at least six values. Voltage, frequency and both powers are
                    // in tenths and both currents in thousandths, e.g. "2301,456,1050,500,0,0"
                    // gives 230.1 V, 0.456 A, 105.0 W and 50.0 Hz.
                    if (RxCommandStr == "RPOWER")
                    {
                        ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                        Data = RxDataStr.Split(',');
                        Data1.SN = RxSourceStr;
                        lock (mut1)
                        {
                            i = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                            if (i >= 0 && Data.Length >= 6)
                            {
                                Data1 = MyZIGBEE_Lights[i];
                                Data1.PowerV = Double.Parse(Data[0]) / 10.0;
                                Data1.PowerA1 = Double.Parse(Data[1]) / 1000.0;
                                Data1.PowerW1 = Double.Parse(Data[2]) / 10.0;
                                Data1.PowerF = Double.Parse(Data[3]) / 10.0;
                                Data1.PowerA2 = Double.Parse(Data[4]) / 1000.0;
                                Data1.PowerW2 = Double.Parse(Data[5]) / 10.0;
                                MyZIGBEE_Lights[i] = Data1;
                                LightsModified = true;
                            }
                        }
                    }

                    // An RLS reply from the configured brightness sensor also drives the
                    // brightness output. The first value must be an integer lux reading; anything
                    // else is ignored here.
                    if (RxCommandStr == "RLS" && BRIGHTNESSID != "" && !IsLampSearch() && RxSourceStr == BRIGHTNESSID)
                    {
                        string[] data = RxDataStr.Split(',');
                        if (data.Length >= 1)
                        {
                            int result;
                            if (Int32.TryParse(data[0], out result) == true)
                            {
                                BRIGHTNESSLUX = result;
                                // Hysteresis: a reading below MIN sets the state to 1, above MAX
                                // sets it to 0, and values in between keep it. With MIN 30 and MAX
                                // 100, readings 20, 60 and 120 give 1, 1 and 0.
                                if (BRIGHTNESSLUX < BRIGHTNESSMIN)
                                    BRIGHTNESSSTATE = 1;
                                else if (BRIGHTNESSLUX > BRIGHTNESSMAX)
                                    BRIGHTNESSSTATE = 0;
                                Log("RX:new brightness " + BRIGHTNESSLUX.ToString() + ",State:" + BRIGHTNESSSTATE.ToString());
                                // With DOBRIGHTNESS at 1, every reading, not only a change of
                                // state, queues the output value and mode 1 for BRIGHTNESSGROUP;
                                // state 0 sends output 0.
                                if (DOBRIGHTNESS == 1)
                                {
                                    if (BRIGHTNESSSTATE == 1)
                                    {
                                        AddTxCommand(BRIGHTNESSGROUP, GetSource(),
                                                    "SMOUTCH1", this.BRIGHTNESSOUT.ToString());
                                        AddTxCommand(BRIGHTNESSGROUP, GetSource(),
                                                    "SMODECH1", "1");
                                        Log("Brightness to " + BRIGHTNESSOUT.ToString());
                                    }
                                    else
                                    {
                                        AddTxCommand(BRIGHTNESSGROUP, GetSource(),
                                                    "SMOUTCH1", "0");
                                        AddTxCommand(BRIGHTNESSGROUP, GetSource(),
                                                    "SMODECH1", "1");
                                        Log("Brightness to 0");
                                    }
                                }
                                LASTDOBRIGHTNESS = DOBRIGHTNESS;
                            }
                        }
                    }
                    // The same RLS reply may also come from a central sensor slot. A matching slot
                    // records the reply time, which the 120 s check in ThreadProc compares
                    // against.
                    if (RxCommandStr == "RLS")
                    {
                        for (i = 0; i < MAX_CENTRAL; i++)
                        {
                            if (RxSourceStr == CENTRAL_ID[i])
                            {
                                CENTRAL_LAST[i] = DateTime.Now;
                                string[] data = RxDataStr.Split(',');
                                if (data.Length >= 1)
                                {
                                    int result;
                                    if (Int32.TryParse(data[0], out result) == true)
                                    {
                                        CENTRAL_LUX[i] = result;

                                        //There was an error, send that everything is ok now
                                        if (CENTRAL_STATE[i] == 2)
                                        {
                                            String sensorname = "N/A";
                                            lock (mut1)
                                            {
                                                ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                                                Data1.SN = CENTRAL_ID[i];
                                                lock (mut1)
                                                {
                                                    int n = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                                                    if (n >= 0)
                                                    {
                                                        sensorname = MyZIGBEE_Lights[n].Name;
                                                    }
                                                }
                                            }
                                            this.MyGlobal.SendMail("STREETLIGHT:" + 
                                                                    CENTRAL_ID[i] + 
                                                                    ":" +
                                                                    sensorname + 
                                                                    ":OK:Central sensor communcation is OK", 
                                                                   "OK:Central sensor communication is OK","");
                                        }
                                        if (CENTRAL_LUX[i] < CENTRAL_MIN[i])
                                            CENTRAL_STATE[i] = 1;
                                        else if (CENTRAL_LUX[i] > CENTRAL_MAX[i])
                                            CENTRAL_STATE[i] = 0;
                                        Log("RX:new brightness " + i.ToString() + "," + CENTRAL_LUX[i].ToString() + ",State:" + CENTRAL_STATE[i].ToString());
                                    }
                                }
                            }
                        }
                    }
                    // The reply's source and destination are swapped so the key follows the
                    // request's order, destination_source_command. AddNewToken false means replies
                    // for keys nobody asked for are not cached.
                    UpdateToken(RxSourceStr, RxDestinationStr, RxCommandStr, RxDataStr,false);
                    Log("RX:" + RxCommandStr + ":" + RxDataStr);
                }
                else
                {
                    Log("RX:" + RxCommandStr + ":" + RxDataStr);
                    // An S-command echo is stored under the matching read command. For example, an
                    // echo of SMODECH1 with data 1 updates token RMODECH1, so FindToken returns
                    // the value just set.
                    RxCommandStr = ("R" + RxCommandStr.Substring(1, RxCommandStr.Length - 1));
                    UpdateToken(RxSourceStr, RxDestinationStr, RxCommandStr, RxDataStr,false);

                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Worker loop: one iteration per MySpeed milliseconds until Running is false. Each
        /// iteration runs the timed jobs (save, cyclic check, central sensors, brightness poll,
        /// lamp search) and then one pass of the inner read-and-state loop. Any exception is caught
        /// at the bottom and sends the link to error state 10000, so one bad reply does not end the
        /// thread.
        /// </summary>
        public void ThreadProc() //Thread function
        {
            // t keeps the last command taken from MyTxCmds, and the lamp-search bookkeeping checks
            // whether it was an SLAMPSEARCH 2. Token polls do not pass through this variable.
            ZIGBEE_Commands t = new ZIGBEE_Commands();
            int r, i;
            // Last state printed to the console, so a new line is written only when s changes.
            int tlast = -1;
            DateTime Now = DateTime.Now;

            Scanner sc = new Scanner();
            Random R = new Random();

            while (Running)
            {
                try
                {
                    Thread.Sleep(MySpeed);


                    //HANDLE DATABASE
                    if (DateTime.Now >= DoLampSaveTime)
                    {
                        Console.WriteLine("Saving Lamp data");
                        SaveLamps();
                        DoLampSaveTime = DateTime.Now.AddSeconds(60);
                    }
                    //HANDLE UPDATE
                    if (GetSource() != "" && this.mode == 1 && !IsLampSearch())
                    {
                        // && binds tighter than ||. A lamp is checked when 5 s have passed, the
                        // transmit queue holds fewer than 10 entries and no tokens are registered,
                        // or in any case once 60 s have passed. With tokens registered, the check
                        // therefore runs once a minute.
                        if (DateTime.Now >= (DoCyclicUpdateTime.AddSeconds(5)) &&
                            this.MyTxCmds.Count < 10 &&
                            this.MyZIGBEE_Tokens.Count == 0 ||
                            DateTime.Now >= (DoCyclicUpdateTime.AddSeconds(60)))
                        {

                            lock (mut1)
                            {
                                //Find none updated stuff
                                if (this.MyZIGBEE_Lights.Count > 0)
                                {
                                    // The index is advanced before the check, so the lamp examined
                                    // is the one at the new index, and the result is written back
                                    // to that same index. Each wrap to 0 counts one pass in
                                    // UpdateCounter.
                                    if (DoCyclicUpdateIndex >= MyZIGBEE_Lights.Count)
                                    {
                                        DoCyclicUpdateIndex = 0;
                                        UpdateCounter++;
                                    }
                                    this.CyclicLight = MyZIGBEE_Lights[DoCyclicUpdateIndex];
                                    DoCyclicUpdateIndex++;
                                    if (DoCyclicUpdateIndex >= MyZIGBEE_Lights.Count)
                                    {
                                        DoCyclicUpdateIndex = 0;
                                        UpdateCounter++;
                                    }
                                    this.CyclicLight = MyZIGBEE_Lights[DoCyclicUpdateIndex];
                                    Console.WriteLine("Check lamp {0}", this.CyclicLight.Name);
                                    String alarmmsg = "";
                                    // A lamp silent for more than 30 minutes gets only this alarm;
                                    // the measurement checks are skipped because its data is
                                    // stale. A TimeStamp of MinValue, such as a lamp loaded from
                                    // file that has not yet answered RLAMP, never triggers it.
                                    if (DateTime.Now > this.CyclicLight.TimeStamp.AddSeconds(30 * 60)
                                        && this.CyclicLight.TimeStamp != DateTime.MinValue)
                                    {
                                        alarmmsg = "No communication to lamp";
                                    }
                                    else
                                    {
                                    
                                        // Values never received are NaN. Comparisons with NaN are
                                        // false, and the explicit IsNaN tests keep unset values
                                        // from raising alarms.
                                        if (this.CyclicLight.PowerV < 50 && !double.IsNaN(this.CyclicLight.PowerV))
                                        {
                                            if (alarmmsg != "")
                                                alarmmsg += ",";
                                            alarmmsg += "No input voltage";
                                        }
                                        // Accepted frequency band is 40 to 70 Hz: 50.0 passes,
                                        // while 0.0 raises the alarm.
                                        if (this.CyclicLight.PowerF < 40 || this.CyclicLight.PowerF > 70)
                                        {
                                            if (!double.IsNaN(this.CyclicLight.PowerF))
                                            {
                                                if (alarmmsg != "")
                                                    alarmmsg += ",";
                                                alarmmsg += "Wrong frequency";
                                            }
                                        }
                                        // PowerW1 must lie between 0.3 and 200 W.
                                        if (this.CyclicLight.PowerW1 < 0.3 || this.CyclicLight.PowerW1 > 200)
                                        {
                                            if (!double.IsNaN(this.CyclicLight.PowerW1))
                                            {
                                                if (alarmmsg != "")
                                                    alarmmsg += ",";
                                                alarmmsg += "Wrong power";
                                            }
                                        }
                                        // Output is commanded above 0 while less than 4 W is
                                        // drawn. An OutCH1 equal to 999999 is excluded from this
                                        // test.
                                        if (this.CyclicLight.OutCH1 > 0 && this.CyclicLight.PowerW1 < 4 && !Double.IsNaN(this.CyclicLight.PowerW1) &&
                                                this.CyclicLight.OutCH1 != 999999)
                                        {
                                            if (alarmmsg != "")
                                                alarmmsg += ",";
                                            alarmmsg += "LED module problem";
                                        }
                                        // LocalTime beginning with "0," means the first field of
                                        // the RTIME reply is 0; GetLampSearchList shows that field
                                        // as Synced only when it is 1.
                                        if (CyclicLight.LocalTime != null &&
                                            this.CyclicLight.LocalTime.StartsWith("0,"))
                                        {
                                            if (alarmmsg != "")
                                                alarmmsg += ",";
                                            alarmmsg += "RTC not syncronized";
                                        }
                                        // A sensor reading of 999999 is reported as a defective
                                        // light sensor.
                                        if (this.CyclicLight.LSActual == 999999 && !double.IsNaN(this.CyclicLight.LSActual))
                                        {
                                            if (alarmmsg != "")
                                                alarmmsg += ",";
                                            alarmmsg += "Lightsensor defect";
                                        }
                                        // Errors value 2 is the only code with a message; other
                                        // non-zero codes add nothing to the text.
                                        if (this.CyclicLight.Errors != 0)
                                        {
                                            switch (this.CyclicLight.Errors)
                                            {
                                                case 2:
                                                    if (alarmmsg != "")
                                                        alarmmsg += ",";
                                                    alarmmsg += "Energy consumption of LED module to high or too low";
                                                    break;
                                            }
                                        }
                                    }
                                    // Mail is sent only when the alarm text differs from the one
                                    // stored on the lamp, so a lasting fault mails once and its
                                    // clearing mails once. Lamps start with "N/A", so the first
                                    // check of each lamp always mails. Example: "ALARM:No input
                                    // voltage,Wrong power" stays quiet on later passes until the
                                    // text changes.
                                    if (alarmmsg != "")
                                    {
                                        alarmmsg = "ALARM:" + alarmmsg;
                                        if (this.CyclicLight.Alarms != alarmmsg)
                                        {
                                            MyGlobal.SendMail("STREETLIGHT:" + this.CyclicLight.SN + ":" + this.CyclicLight.Name + ":" + alarmmsg, this.CyclicLight.Name + ":" + alarmmsg,"");
                                        }
                                        this.CyclicLight.Alarms = alarmmsg;
                                        // CyclicLight is a copy, so the new Alarms text has to be
                                        // written back into the list to be compared on the next
                                        // pass.
                                        this.MyZIGBEE_Lights[DoCyclicUpdateIndex] = this.CyclicLight;
                                    }
                                    else
                                    {
                                        alarmmsg = "OK:Everything is fine";
                                        if (this.CyclicLight.Alarms != alarmmsg)
                                        {
                                            MyGlobal.SendMail("STREETLIGHT:" + this.CyclicLight.SN + ":" + this.CyclicLight.Name + ":" + alarmmsg, this.CyclicLight.Name+":"+alarmmsg,"");
                                        }
                                        this.CyclicLight.Alarms = alarmmsg;
                                        this.MyZIGBEE_Lights[DoCyclicUpdateIndex] = this.CyclicLight;
                                    }
                                    if (DoZIGBEEUpdate)
                                    {
                                        // Passes 1, 31, 61 and so on send RNAME, RLAMP, RPOWER,
                                        // RGROUPS, RGPSPOS, RGPSUTC, RTIME and RID; every other
                                        // pass sends only RLAMP and RPOWER. Pass 0, before the
                                        // first wrap, is a short pass.
                                        if (this.UpdateCounter % 30 == 1)
                                        {
                                            AddTxCommand(this.CyclicLight.SN, this.GetSource(),
                                                        "RNAME","");
                                            AddTxCommand(this.CyclicLight.SN, this.GetSource(),
                                                        "RLAMP", "");
                                            AddTxCommand(this.CyclicLight.SN, this.GetSource(),
                                                        "RPOWER", "");
                                            AddTxCommand(this.CyclicLight.SN, this.GetSource(),
                                                        "RGROUPS", "");
                                            AddTxCommand(this.CyclicLight.SN, this.GetSource(),
                                                        "RGPSPOS", "");
                                            AddTxCommand(this.CyclicLight.SN, this.GetSource(),
                                                        "RGPSUTC", "");
                                            AddTxCommand(this.CyclicLight.SN, this.GetSource(),
                                                        "RTIME", "");
                                            AddTxCommand(this.CyclicLight.SN, this.GetSource(),
                                                        "RID", "");
                                        }
                                        else
                                        {
                                            //SET RPOWER AND RLAMP
                                            AddTxCommand(CyclicLight.SN, this.GetSource(),
                                                        "RLAMP", "");
                                            AddTxCommand(CyclicLight.SN, this.GetSource(),
                                                        "RPOWER", "");
                                        }
                                    }
                                }
                            }
                            DoCyclicUpdateTime = DateTime.Now;
                        }
                        // Every 60 s, an RLS is queued to each configured central sensor, each
                        // slot is checked for a reply within the last 120 s, and the slot states
                        // are broadcast with SCLS.
                        if (System.DateTime.Now >= DoCentralTime)
                        {
                            string alarmmsg = "";
                            int y = 0;
                            for (int x = 0; x < MAX_CENTRAL; x++)
                            {
                                // A slot counts as configured unless its ID is empty or
                                // "DISABLED". Unconfigured slots contribute "99" to the SCLS data
                                // and are counted in y.
                                if (CENTRAL_ID[x] != "" && CENTRAL_ID[x] != "DISABLED")
                                {
                                    AddTxCommand(CENTRAL_ID[x], this.GetSource(), "RLS", "");
                                    if (alarmmsg != "")
                                        alarmmsg += ",";
                                    alarmmsg += CENTRAL_STATE[x];
                                }
                                else
                                {
                                    if (alarmmsg != "")
                                        alarmmsg += ",";
                                    alarmmsg += "99";
                                    y++;
                                }
                                // A slot without an RLS reply for 120 s goes to state 2. The alarm
                                // mail is sent only on the change into state 2, not while the slot
                                // stays there.
                                if (System.DateTime.Now >= CENTRAL_LAST[x]. AddSeconds(120))
                                {
                                    if (CENTRAL_STATE[x] != 2)
                                    {
                                        string lampname = "N/A";
                                        lock (mut1)
                                        {
                                            ZIGBEE_Lights Data1 = new ZIGBEE_Lights();
                                            Data1.SN = CENTRAL_ID[x];
                                            
                                            lock (mut1)
                                            {
                                                int n = MyZIGBEE_Lights.BinarySearch(Data1, new ZIGBEE_Lights_Comparer());
                                                if (n >= 0)
                                                {
                                                    lampname = MyZIGBEE_Lights[n].Name;
                                                }
                                            }
                                        }
                                        this.MyGlobal.SendMail("STREETLIGHT:" + CENTRAL_ID[x] + ":" + lampname + ":ALARM:Central sensor Communcation error", "ALARM:Central sensor communication error","");
                                    }
                                    CENTRAL_STATE[x] = 2;
                                }
                            }
                            // The broadcast goes out only if at least one slot is configured.
                            // Example: slot 0 on, slot 1 unused and slot 2 failed give the data
                            // "1,99,2".
                            if (y < 3)
                            {
                                this.AddTxCommand("ALL", this.GetSource(), "SCLS", alarmmsg);
                            }
                            DoCentralTime = System.DateTime.Now.AddSeconds(60);
                        }
                    }
                    else
                    {
                        // While the conditions are not met, the due time follows the clock, so
                        // central polling starts at once when they hold again.
                        DoCentralTime = System.DateTime.Now;
                    }
                    // The brightness sensor is polled once a minute. As with central polling, the
                    // due time tracks the clock while no sensor is set or frame mode is off.
                    if (this.BRIGHTNESSID != "" && GetSource() != "" && mode==1)
                    {
                        if (System.DateTime.Now >= DoBrightnessTime)
                        {
                            AddTxCommand(this.BRIGHTNESSID, this.GetSource(), "RLS", "");
                            DoBrightnessTime = System.DateTime.Now.AddSeconds(60);
                        }
                    }
                    else
                    {
                        DoBrightnessTime = System.DateTime.Now;
                    }
                    // Lamp-search countdown. While it is above 1, a broadcast SLAMPSEARCH 2 is
                    // queued whenever the due time has passed and the transmit queue is empty, and
                    // the counter drops by one every tick. The search therefore ends after the
                    // tick count set by STARTSEARCH, even if lamps keep answering.
                    if (this.DoLampSearch > 1)
                    {
                        //Add frequency search for none colleced lamps
                        if (System.DateTime.Now >= DoLampSearchTime && MyTxCmds.Count == 0)
                        {
                            AddTxCommand("ALL", this.GetSource(),
                                        "SLAMPSEARCH", "2");
                            // Random.Next(10) returns 0 to 9, so broadcasts are spaced 10 to 19 s
                            // apart.
                            DoLampSearchTime = System.DateTime.Now.AddSeconds((10 + R.Next(10)));
                        }
                        DoLampSearch--;
                    }
                    else if (this.DoLampSearch == 1)
                    {
                        // Ending a search discards every queued command, including queued RGROUPS
                        // and SLAMPSEARCH 0 follow-ups, and normal polling resumes.
                        lock (mut)
                        {
                            this.MyTxCmds.Clear();
                        }
                        DoLampSearch = 0;
                    }


                    /* read and timeout handling */
                    while (true)
                    {
                        // The inner loop normally runs once per tick. A case ending in break
                        // leaves it and the thread sleeps, while continue re-reads input and runs
                        // the newly set state at once, so a send or reply can be handled in the
                        // same tick.
                        if (this.s != tlast)
                        {
                            Console.WriteLine("");
                            Console.Write("{0}:", this.s);
                            tlast = this.s;
                        }
                        // Input is not read while a parsed frame waits to be handled, so its
                        // fields cannot be overwritten; unread bytes are left for a later tick.
                        if (!this.RxOk)
                        {

                            if (this.MyIP != "")
                            {
                                try
                                {
                                    // Receive is called only when data is available, so the read
                                    // does not hold up the loop. A SocketException is treated as
                                    // if no data had arrived.
                                    if (this.Skt.Available != 0)
                                    {
                                        r = this.Skt.Receive(tmp);
                                    }
                                    else
                                        r = 0;
                                }
                                catch (System.Net.Sockets.SocketException E)
                                {
                                    Console.WriteLine("RX Socket Exception:" + E.Message);
                                    r = 0;
                                }
                            }
                            else
                            {
                                r = this.MyPort.Receive(100, ref tmp);

                            }

                            // Every byte of the chunk goes through the decoder, in AT mode or
                            // frame mode according to mode.
                            for (i = 0; i < r; i++)
                            {
                                this.ZIGBEE_CheckRx(this.tmp[i]);
                            }

                        }

                        switch (this.s)
                        {

                            // Restart: the link is marked as failed and put back into AT mode.
                            // With a socket, the old one is closed and a fresh connection is made
                            // with the constructor's options. A failed Connect throws into the
                            // catch below, which moves to state 10000 and so retries.
                            case 0:
                                this.ComError = true;
                                this.mode = 0;
                                this.RxOk = false;
                                if (this.MyIP != "")
                                {
                                    this.Skt.Close();
                                    System.Console.WriteLine("Using IP Socket " + MyIP + "," + MyIPPort.ToString());
                                    this.SetIP(MyIP, MyIPPort);
                                    Skt = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                                                        System.Net.Sockets.SocketType.Stream,
                                                        System.Net.Sockets.ProtocolType.Tcp);
                                    Skt.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontLinger, 1);
                                    Skt.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, 1);
                                    Skt.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, 1);
                                    Skt.Connect(IPEnd);
                                }
                                this.s = 1000;
                                break;

                            // A single "B" is sent, followed by 3 s of silence before the next
                            // state sends "+++".
                            case 1000:
                                /* set AT mode */
                                Log("Starting init");
                                this.DoSend(Encoding.ASCII.GetBytes("B"));
                                this.mode = 0;
                                this.zaok = false;
                                this.zacnt = 0;
                                this.Pause = 3000 / MySpeed;
                                this.s = 1010;


                                break;


                            // After the 3 s gap, "+++" is sent. zaok is cleared first so that only
                            // a reply to it counts.
                            case 1010:

                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                /* set AT mode */
                                Log("Sending +++");
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("+++"));
                                this.Pause = 2000 / MySpeed;
                                this.s = 1020;
                                break;

                            // Waits up to 2 s for a line containing OK. In this and the other
                            // waiting states the timeout test comes first, so a reply arriving on
                            // the last tick is not accepted and set-up restarts from state 0.
                            case 1020:

                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot change to AT command mode\r");
                                    this.s = 0;
                                    break;
                                }

                                if (this.zaok == true && this.zaStr.Contains("OK"))
                                {
                                    Log("Sending ATVL");
                                    this.zaok = false;
                                    this.DoSend(Encoding.ASCII.GetBytes("ATVL\r"));
                                    this.Pause = 1000 / MySpeed;
                                    this.s = 1022;
                                }
                                break;

                            // ATVL gets no reply check: after 1 s the PAN identifier is sent
                            // regardless of what came back.
                            case 1022:

                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Setting ZIGBEE PANID=" + this.PANID);
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATID" + this.PANID + "\r"));
                                this.Pause = 1000 / MySpeed;
                                this.s = 1024;
                                break;

                            // From here on, the confirmation states need a line that is exactly
                            // "OK"; only states 1060, 1080 and 1100 read a value instead. Any
                            // other text keeps the state waiting until the timeout.
                            case 1024:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot set PANID=" + this.PANID);
                                    this.s = 0;
                                    break;
                                }
                                if (this.zaok == true)
                                {
                                    if (zaStr == "OK")
                                    {
                                        this.Pause = 100 / MySpeed;
                                        this.s = 1030;
                                    }
                                }
                                break;

                            // Each setting follows the same pattern. The sending state waits out
                            // its pause, clears zaok, sends one command and allows 1 s; the next
                            // state needs "OK" and then pauses 100 ms.
                            case 1030:

                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Setting Coordinator Enable=1");
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATCE1\r"));
                                this.Pause = 1000 / MySpeed;
                                this.s = 1040;
                                break;

                            case 1040:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot set CE=1");
                                    this.s = 0;
                                    break;
                                }
                                if (this.zaok == true)
                                {
                                    if (zaStr == "OK")
                                    {
                                        this.Pause = 100 / MySpeed;
                                        this.s = 1045;
                                    }
                                }
                                break;

                            case 1045:

                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Setting SC=7FFF");
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATSC7FFF\r"));
                                this.Pause = 1000 / MySpeed;
                                this.s = 1046;
                                break;

                            case 1046:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot set SC=7FFF");
                                    this.s = 0;
                                    break;
                                }
                                if (this.zaok == true)
                                {
                                    if (zaStr == "OK")
                                    {
                                        this.Pause = 100 / MySpeed;
                                        this.s = 1050;
                                    }
                                }
                                break;

                            case 1050:

                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Getting MY");
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATMY\r"));
                                this.Pause = 1000 / MySpeed;
                                this.s = 1060;
                                break;

                            // MY is accepted only with 1 to 4 characters. An empty or longer line
                            // keeps the state waiting for another line until the timeout.
                            case 1060:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot get MY");
                                    this.s = 0;
                                    break;
                                }
                                if (this.zaok == true)
                                {
                                    if (zaStr.Length > 0&&zaStr.Length<=4)
                                    {
                                        MY = zaStr;
                                        this.Pause = 250 / MySpeed;
                                        this.s = 1070;
                                    }
                                }
                                break;

                            case 1070:

                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Getting SH");
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATSH\r"));
                                this.Pause = 1000 / MySpeed;
                                this.s = 1080;
                                break;

                            // SH is left-padded with "00" until it has at least 8 characters, then
                            // cut to its last 8. "A1B2C3" becomes "00A1B2C3"; "1234567" becomes
                            // "001234567" and then "01234567"; an empty line becomes "00000000".
                            case 1080:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot get SH");
                                    this.s = 0;
                                    break;
                                }
                                if (this.zaok == true)
                                {
                                    while (zaStr.Length < 8)
                                    {
                                        zaStr = "00" + zaStr;
                                    }
                                    zaStr = zaStr.Substring(zaStr.Length - 8, 8);
                                    SNintern = zaStr;
                                    this.Pause = 250 / MySpeed;
                                    this.s = 1090;
                                }
                                break;

                            case 1090:

                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Getting SL");
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATSL\r"));
                                this.Pause = 1000 / MySpeed;
                                this.s = 1100;
                                break;

                            // SL is normalised the same way and appended, so SN is always 16
                            // characters, e.g. "00A1B2C3" followed by "0000ABCD". From here on
                            // GetSource returns it and the cyclic jobs may run.
                            case 1100:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot get SL");
                                    this.s = 0;
                                    break;
                                }
                                if (this.zaok == true)
                                {
                                    while (zaStr.Length < 8)
                                    {
                                        zaStr = "00" + zaStr;
                                    }
                                    zaStr = zaStr.Substring(zaStr.Length - 8, 8);
                                    this.SNintern += zaStr;
                                    this.SN = this.SNintern;
                                    this.Pause = 100 / MySpeed;
                                    this.s = 1110;
                                }
                                break;

                            // The node identifier is set to the same 16-character SN.
                            case 1110:
                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Setting Node Identifier=" + SN);
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATNI" + SN + "\r"));
                                this.Pause = 1000 / MySpeed;
                                this.s = 1120;
                                break;

                            case 1120:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot set NI="+SN);
                                    this.s = 0;
                                    break;
                                }
                                if (this.zaok == true)
                                {
                                    if (zaStr == "OK")
                                    {
                                        this.Pause = 100 / MySpeed;
                                        this.s = 1130;
                                    }
                                }
                                break;

                            case 1130:

                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Setting Destination Address High=0x0000");
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATDH0\r"));
                                this.Pause = 1000 / MySpeed;
                                this.s = 1140;
                                break;

                            case 1140:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot set DH=0\r");
                                    this.s = 0;
                                    break;
                                }
                                if (this.zaok == true)
                                {
                                    if (zaStr == "OK")
                                    {
                                        this.Pause = 100 / MySpeed;
                                        this.s = 1150;
                                    }
                                }
                                break;

                            case 1150:

                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Setting Destination Address Low=0xFFFF");
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATDLFFFF\r"));
                                this.Pause = 1000/MySpeed;
                                this.s = 1160;
                                break;

                            case 1160:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot set DL=FFFF");
                                    this.s = 0;
                                    break;
                                }
                                // After the destination-low reply, set-up branches. A directed
                                // destination equal to BRIGHTNESSID goes through ATDN and then
                                // straight to ATCN; otherwise the stack-profile and apply steps
                                // run first.
                                if (this.zaok == true)
                                {
                                    if (zaStr == "OK")
                                    {
                                        this.Pause = 100 / MySpeed;

                                        //Check destination
                                        if (this.DestinationAddress != "BROADCAST" && this.BRIGHTNESSID == this.DestinationAddress)
                                        {
                                            this.s = 1161;
                                        }
                                        else
                                        {
                                            this.s = 1170;      //DEFAULT IS BROADCAST     
                                        }
                                    }
                                }
                                break;

                            case 1161:
                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Setting Destination Node to " + this.DestinationAddress);
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATDN" + this.DestinationAddress + "\r"));
                                // ATDN is allowed 10 s, the longest wait in set-up.
                                this.Pause = 10000 / MySpeed;
                                this.s = 1162;
                                break;

                            case 1162:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot set DN\r");
                                    this.s = 0;
                                    break;
                                }
                                if (this.zaok == true)
                                {
                                    if (zaStr == "OK")
                                    {
                                        this.Pause = 100 / MySpeed;
                                        this.s = 1230;
                                    }
                                }
                                break;
                            #region Disboale set-up
                            // Default path: stack profile, then apply changes, then leave command
                            // mode.
                            case 1170:
                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Sending ZIGBEE stack profile=0");
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATZS0\r"));
                                this.Pause = 2000 / MySpeed;
                                this.s = 1180;
                                break;

                            case 1180:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot change ZIGBEE stack profile");
                                    this.s = 0;
                                    break;
                                }
                                if (this.zaok == true)
                                {
                                    if (zaStr == "OK")
                                    {
                                        this.Pause = 100 / MySpeed;
                                        this.s = 1190;
                                    }
                                }
                                break;

                            case 1190:
                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Sending ZIGBEE apply changes");
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATAC\r"));
                                this.Pause = 500 / MySpeed;
                                this.s = 1200;
                                break;

                            case 1200:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot send ZIGBEE apply changes");
                                    this.s = 0;
                                    break;
                                }
                                if (this.zaok == true)
                                {
                                    if (zaStr == "OK")
                                    {
                                        this.Pause = 100 / MySpeed;
                                        this.s =1230;
                                    }
                                }
                                break;

                            case 1210:
                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Sending ZIGBEE FIRMWARE RESET");
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATFR\r"));
                                this.Pause = 500 / MySpeed;
                                this.s = 1220;
                                break;

                            case 1220:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot send ZIGBEE Firmware Reset");
                                    this.s = 0;
                                    break;
                                }
                                if (this.zaok == true)
                                {
                                    if (zaStr == "OK")
                                    {
                                        this.Pause = 3000 / MySpeed;        //WAit for reset to complete
                                        this.s = 1250;
                                    }
                                }
                                break;

                            // ATCN leaves command mode; once it is confirmed, a short pause leads
                            // to frame mode.
                            case 1230:
                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Sending Exit command mode ATCN");
                                this.zaok = false;
                                this.DoSend(Encoding.ASCII.GetBytes("ATCN\r"));
                                this.Pause = 500 / MySpeed;
                                this.s = 1240;
                                break;

                            case 1240:
                                if (--this.Pause == 0)
                                {
                                    Log("ERR:Cannot change to user mode");
                                    this.s = 0;
                                    break;
                                }
                                if (this.zaok == true)
                                {
                                    if (zaStr == "OK")
                                    {
                                        this.Pause = 100 / MySpeed;
                                        this.s = 1250;
                                    }
                                }
                                break;
                            #endregion
                            // Set-up is complete: received bytes now go to the frame parser, and
                            // state 10 starts sending.
                            case 1250:
                                if (--this.Pause != 0)
                                {
                                    break;
                                }
                                Log("Start ALMERIA protocol");
                                mode = 1;
                                s = 10;
                                break;

                            // Idle state. A frame arriving here was not awaited, e.g. a further
                            // lamp answer to a search broadcast after the first answer ended state
                            // 20. It is handled the same way as an awaited reply and followed by
                            // the 250 ms pause in state 30.
                            case 10:
                                if (this.RxOk)
                                {
                                    // Search termination. The bytes of any frame set
                                    // DoLampSearchNewLamp before RxOk, so a handled reply always
                                    // resets the quiet-round counter. The counter grows only when
                                    // the last command sent was SLAMPSEARCH 2 and nothing arrived.
                                    // Six quiet rounds in a row set DoLampSearch to 1, which ends
                                    // the search on the next tick.
                                    if (IsLampSearch())
                                    {
                                        if (DoLampSearchNewLamp)
                                        {
                                            DoLampSearchNewLamp = false;
                                            DoLampSearchFound = 0;
                                        }
                                        else
                                        {
                                            //No new lamp, increment counter
                                            if (t.Command == "SLAMPSEARCH" && t.Data == "2")
                                                DoLampSearchFound++;
                                        }
                                        //Scan is complete if no new lamp answered more than 5 times
                                        if (DoLampSearchFound > 5)
                                            DoLampSearch = 1;
                                    }
                                    this.ZIGBEE_HandleProtocol();
                                    this.RxOk = false;
                                    Pause = 250 / MySpeed; //250 ms
                                    s = 30;
                                    continue;
                                }
                                // ClearAllTokens already emptied the list under mut; clearing
                                // again here on the worker thread also drops tokens registered in
                                // between.
                                if (DoClearAllTokens)
                                {
                                    lock (mut)
                                    {
                                        MyZIGBEE_Tokens.Clear();
                                        TokenIndex = 0;
                                        DoClearAllTokens = false;
                                    }
                                }
                                // Token polling runs only while the transmit queue is empty, so
                                // explicit commands always go first. Each visit to this state
                                // sends or skips exactly one token in round-robin order; sent
                                // tokens carry no data and get a 5 s reply timeout.
                                lock (mut)
                                {
                                    if (this.MyZIGBEE_Tokens.Count > 0 && this.MyTxCmds.Count == 0 && DateTime.Now >= Now)
                                    {
                                        Now = DateTime.Now;
                                        if (TokenIndex >= this.MyZIGBEE_Tokens.Count)
                                            TokenIndex = 0;
                                        // A token whose TimeStamp is earlier than now is sent;
                                        // otherwise the index simply moves on.
                                        if (MyZIGBEE_Tokens[TokenIndex].TimeStamp < DateTime.Now.AddSeconds(0))
                                        {
                                            // The index is advanced inside the call, so the next
                                            // visit moves to the next token whether or not the
                                            // send succeeds.
                                            if (this.ZIGBEE_SendProtocol(this.MyZIGBEE_Tokens[TokenIndex++], 5000, false, false))
                                            {
                                                this.s = 20;
                                            }
                                            else
                                            {
                                                this.s = 10000;
                                            }
                                        }
                                        else
                                        {
                                            TokenIndex++;
                                        }
                                    }
                                }
                                // Queued commands are sent one at a time in FIFO order. The reply
                                // timeout depends on the command, and a failed send goes to error
                                // state 10000.
                                if (this.MyTxCmds.Count > 0)
                                {
                                    lock (mut)
                                    {
                                        t = (ZIGBEE_Commands)this.MyTxCmds[0];
                                        this.MyTxCmds.RemoveAt(0);
                                    }
                                    //Check for speacial TX commmands here
                                    if (t.Command == "SLAMPSEARCH" && t.Data=="2")
                                    {
                                        // The search broadcast SLAMPSEARCH 2 waits up to 10 s for
                                        // replies, SLAMPSEARCH 0 up to 1 s, SLAMPSEARCH 1 up to 3
                                        // s, SCLS up to 2 s, and every other command up to 5 s.
                                        if (this.ZIGBEE_SendProtocol(t, 10000, true,false))
                                        {
                                            this.s = 20;
                                        }
                                        else
                                        {
                                            this.s = 10000;
                                        }
                                        this.RxOk = false;
                                        continue;
                                    }
                                    if (t.Command == "SLAMPSEARCH" && t.Data == "0")
                                    {
                                        if (this.ZIGBEE_SendProtocol(t, 1000, true, false))
                                        {
                                            this.s = 20;
                                        }
                                        else
                                        {
                                            this.s = 10000;
                                        }
                                        this.RxOk = false;
                                        continue;
                                    }
                                    if (t.Command == "SLAMPSEARCH" && t.Data == "1")
                                    {
                                        if (this.ZIGBEE_SendProtocol(t, 3000, true, false))
                                        {
                                            this.s = 20;
                                        }
                                        else
                                        {
                                            this.s = 10000;
                                        }
                                        this.RxOk = false;
                                        continue;
                                    }
                                    if (t.Command == "SCLS")
                                    {
                                        if (this.ZIGBEE_SendProtocol(t, 2000, true, false))
                                        {
                                            this.s = 20;
                                        }
                                        else
                                        {
                                            this.s = 10000;
                                        }
                                        continue;
                                    }
                                    if (this.ZIGBEE_SendProtocol(t, 5000,true, false))
                                    {
                                        this.s = 20;
                                    }
                                    else
                                    {
                                        this.s = 10000;
                                    }
                                    continue;
                                }
                                break;

                            // Waiting for the reply to the frame just sent. A reply is handled
                            // exactly as in state 10. Without one, the Pause set by
                            // ZIGBEE_SendProtocol runs down and the state returns to 10.
                            case 20:
                                if (this.RxOk)
                                {
                                    if (IsLampSearch())
                                    {
                                        if (DoLampSearchNewLamp)
                                        {
                                            DoLampSearchNewLamp = false;
                                            DoLampSearchFound = 0;
                                        }
                                        else
                                        {
                                            //No new lamp, increment counter
                                            if (t.Command == "SLAMPSEARCH" && t.Data =="2")
                                                DoLampSearchFound++;
                                        }
                                        //Scan is complete if no new lamp answered more than 5 times
                                        if (DoLampSearchFound > 5)
                                            DoLampSearch = 1;
                                    }
                                    this.ZIGBEE_HandleProtocol();
                                    this.RxOk = false;
                                    Pause = 250/MySpeed; //250 ms
                                    s = 30;
                                    continue;
                                }

                                // Timeout path: no reply arrived within Pause ticks. The search
                                // counter is updated, and state 10 runs again at once in this
                                // tick.
                                this.Pause--;
                                if (this.Pause > 0)
                                {
                                    break;
                                }
                                if (IsLampSearch())
                                {
                                    if (DoLampSearchNewLamp)
                                    {
                                        DoLampSearchNewLamp = false;
                                        DoLampSearchFound = 0;
                                    }
                                    else
                                    {
                                        //LampSearch, increment counter
                                        if (t.Command == "SLAMPSEARCH" && t.Data == "2")
                                            DoLampSearchFound++;
                                    }
                                    //Scan is complete if no new lamp answered more than 5 times
                                    if (DoLampSearchFound > 5)
                                        DoLampSearch = 1;
                                }
                                s = 10;
                                continue;


                            // A 250 ms gap follows each handled reply before the next frame is
                            // sent.
                            case 30:
                                {
                                    this.Pause--;
                                    if (this.Pause > 0)
                                    {
                                        break;
                                    }
                                    this.s = 10;
                                    continue;
                                }
                            // Error state: the socket or port is closed and the error is counted.
                            // State 10010 then waits one tick and hands over to state 0, which
                            // rebuilds the link.
                            case 10000:
                                {
                                    if (this.MyIP != "")
                                        this.Skt.Close();
                                    else
                                        this.MyPort.Close();
                                    this.ComError = true;
                                    this.Errors++;
                                    this.Pause = 1;
                                    this.s = 10010;
                                    break;
                                }
                            case 10010:
                                this.Pause--;
                                if (this.Pause == 0)
                                {
                                    s = 0;      //Try to init port
                                }
                                break;
                        }
                        break;
                    }
                }
                catch (System.Exception Ex) 
                { 
                    // Any exception in an iteration, from a failed Connect to a reply field that
                    // does not parse, sends the link through the error path instead of ending the
                    // thread.
                    this.Log("Port exception:,"+Ex.Message);
                    ComError = true;
                    s = 10000;
                }
            }
        }

        /// <summary>
        /// Creates and starts the worker thread; as a background thread it does not keep the
        /// process alive. Each call creates a new thread.
        /// </summary>
        public void Start()
        {
            this.Running = true;
            this.t = new Thread(new ThreadStart(this.ThreadProc));
            this.t.IsBackground = true;
            this.t.Priority = ThreadPriority.BelowNormal;
            this.t.Start();
        }

        /// <summary>
        /// Only clears the flag: ThreadProc finishes its current iteration and then leaves the
        /// loop, and nothing here waits for it.
        /// </summary>
        public void Stop()
        {
            if (!this.Running)
            {
                return;
            }
            this.Running = false;
        }


        /// <summary>
        /// Queues a frame for sending, or handles the local commands ADDSEARCHID, CLEARSEARCHLIST
        /// and STARTSEARCH, which are never sent. Ordinary commands are appended to MyTxCmds under
        /// mut, and state 10 sends them in order, including AData as data unless it is empty.
        /// </summary>
        public void AddTxCommand(String ADestination,
                                 String ASource,
                                 String ACommand,
                                 String AData)
        {
            ZIGBEE_Commands t = new ZIGBEE_Commands();
            // ADDSEARCHID adds a lamp whose SN is AData, named MANUAL with unknown groups, unless
            // that SN is already listed; a later STARTSEARCH then asks it for its groups.
            if (ACommand == "ADDSEARCHID")
            {
                lock (mut1)
                {
                    ZIGBEE_Lights Data = new ZIGBEE_Lights();
                    Data = InitZIGBEELights();
                    Data.SN = AData;
                    Data.Name = "MANUAL";
                    Data.Group1 = "Unknown";
                    Data.Group2 = "Unknown";
                    Data.Group3 = "Unknown";
                    Data.TimeStamp = DateTime.Now;
                    int i = MyZIGBEE_Lights.BinarySearch(Data, new ZIGBEE_Lights_Comparer());
                    if (i < 0)
                    {
                        MyZIGBEE_Lights.Add(Data);
                        MyZIGBEE_Lights.Sort(new ZIGBEE_Lights_Comparer());
                        LightsModified = true;
                    }
                }
                return;
            }
            // CLEARSEARCHLIST empties the lamp list; the next save writes an empty file.
            if (ACommand == "CLEARSEARCHLIST")
            {
                lock (mut1)
                {
                    MyZIGBEE_Lights.Clear();
                    LightsModified = true;
                }
                return;
            }
            //Special for start Lampsearch
            if (ACommand == "STARTSEARCH")
            {

                // STARTSEARCH data "1" clears the list and starts a search, and "0" starts one
                // keeping the list. "99" sets the counter to 1, so a running search ends on the
                // next tick. Any other value does nothing.
                if (AData == "1")
                {
                    lock (mut1)
                    {
                       MyZIGBEE_Lights.Clear();
                       LightsModified = true;
                    }
                }
                else if (AData == "99")
                {
                    DoLampSearch = 1;
                }

                if (AData == "0" || AData == "1")
                {
                    // The search opens with three broadcasts of SLAMPSEARCH 1. Each known lamp
                    // then gets SLAMPSEARCH 0, preceded by two RGROUPS if it is named MANUAL or
                    // has any group "Unknown".
                    AddTxCommand("ALL", this.GetSource(),
                        "SLAMPSEARCH", "1");
                    AddTxCommand("ALL", this.GetSource(),
                           "SLAMPSEARCH", "1");
                    AddTxCommand("ALL", this.GetSource(),
                           "SLAMPSEARCH", "1");
                    lock (mut1)
                    {
                        for (int i = 0; i < MyZIGBEE_Lights.Count; i++)
                        {
                            ZIGBEE_Lights Light = MyZIGBEE_Lights[i];
                            if (Light.Group1 == "Unknown" || 
                                Light.Group2 == "Unknown" || 
                                Light.Group3 == "Unknown" ||
                                Light.Name == "MANUAL")
                            {
                                AddTxCommand(Light.SN, this.GetSource(),
                                    "RGROUPS", "");
                                AddTxCommand(Light.SN, this.GetSource(),
                                    "RGROUPS", "");
                            }
                            AddTxCommand(Light.SN, this.GetSource(),
                            "SLAMPSEARCH", "0");
                        }
                    }
                    // The countdown is fixed with the current MySpeed, e.g. 180 000 ticks at 10
                    // ms. The first SLAMPSEARCH 2 broadcast is due 2 s from now.
                    DoLampSearch = (MAX_LAMP_SEARCH_TIME/MySpeed);
                    DoLampSearchTime = DateTime.Now.AddSeconds(2);
                    DoLampSearchFound = 0;
                    DoLampSearchNewLamp = false;
                }
                return;
            }
            t.Destination = ADestination;
            t.Source = ASource;
            t.Command = ACommand;
            t.Data = AData;
            t.UID = t.Destination + "_" + t.Source + "_" + t.Command;
            t.TimeStamp = DateTime.Now.AddSeconds(-30);
            lock (mut)
            {
                MyTxCmds.Add(t);
            }

        }

        /// <summary>
        /// Empties the token cache now and asks the worker thread to clear it again in state 10,
        /// which also removes tokens registered between the two clears.
        /// </summary>
        public void ClearAllTokens()
        {
            lock (mut)
            {
                TokenIndex = 0;
                MyZIGBEE_Tokens.Clear();
                DoClearAllTokens = true;
            }
        }

        /// <summary>
        /// Sets the loop tick, clamped to 10..100 ms: 5 becomes 10 and 250 becomes 100. Countdowns
        /// already running keep their tick counts, so a change alters their real length, e.g. 500
        /// ticks set for 5 s at 10 ms last about 25 s at 50 ms.
        /// </summary>
        public void SetSpeed(int ASpeed)
        {
            if (ASpeed < 10)
            {
                ASpeed = 10;
            }
            if (ASpeed > 100)
            {
                ASpeed = 100;
            }
            MySpeed = ASpeed;
        }
        /// <summary>
        /// Maps 0 to 4 onto thread priorities, and anything else to BelowNormal, the value Start
        /// uses. t is null until Start runs, so calling this earlier throws NullReferenceException.
        /// </summary>
        public void SetPriority(int APriority)
        {
            switch (APriority)
            {
                case 0:
                    t.Priority = ThreadPriority.Normal;
                    break;
                case 1:
                    t.Priority = ThreadPriority.BelowNormal;
                    break;
                case 2:
                    t.Priority = ThreadPriority.Lowest;
                    break;
                case 3:
                    t.Priority = ThreadPriority.AboveNormal;
                    break;
                case 4:
                    t.Priority = ThreadPriority.Highest;
                    break;
                default:
                    t.Priority = ThreadPriority.BelowNormal;
                    break;
            }
        }

        public int getErrors()
        {
            return Errors;
        }
        /// <summary>
        /// Current value of s, e.g. 10 once set-up has finished and the link is idle.
        /// </summary>
        public int getState()
        {
            return s;
        }

        public void setErrors()
        {
            Errors = 0;
        }

        //*********** PUBLIC METHODS
        public void Log(string ALine)
        {
        }

        /// <summary>
        /// This module's 16-character SN from set-up; it is null until state 1100 has completed.
        /// </summary>
        public string GetSource()
        {
            return this.SN;
        }

        /// <summary>
        /// True for any countdown above 0, including 1, the value that ends the search on the next
        /// tick.
        /// </summary>
        public bool IsLampSearch()
        {
            if (this.DoLampSearch > 0)
                return true;
            return false;
        }

        /// <summary>
        /// An unknown criterion falls back to SN rather than keeping the previous setting.
        /// </summary>
        public void SetLampSearchSortCriteria(String ACriteria)
        {
            if (ACriteria == "SN")
            {
                this.LampSearchSortCriteria = ACriteria;
                return;
            }
            if (ACriteria == "NAME")
            {
                this.LampSearchSortCriteria = ACriteria;
                return;
            }
            if (ACriteria == "ALARMS")
            {
                this.LampSearchSortCriteria = ACriteria;
                return;
            }
            if (ACriteria == "GROUP1")
            {
                this.LampSearchSortCriteria = ACriteria;
                return;
            }
            if (ACriteria == "GROUP2")
            {
                this.LampSearchSortCriteria = ACriteria;
                return;
            }
            if (ACriteria == "GROUP3")
            {
                this.LampSearchSortCriteria = ACriteria;
                return;
            }
            if (ACriteria == "GPS")
            {
                this.LampSearchSortCriteria = ACriteria;
                return;
            }
            if (ACriteria == "VERSION")
            {
                this.LampSearchSortCriteria = ACriteria;
                return;
            }
            this.LampSearchSortCriteria = "SN";
        }

        public String GetLampSearchSortCriteria()
        {
            return LampSearchSortCriteria;
        }

        /// <summary>
        /// Copies the master list into MyZIGBEE_Lights1 under mut1, sorts the copy by
        /// LampSearchSortCriteria and returns one line per lamp joined with newlines, with AField
        /// choosing the line content. An unknown AField yields empty lines, e.g. two newlines for
        /// three lamps. GetLampSearchListCount and GetLampSearchActual use this copy, so index i
        /// there refers to line i of the last call.
        /// </summary>
        public string GetLampSearchList(string AField)
        {
            string s = "";
            int i;
            string[] gps;
            string[] lamp;
            int sign;
            

            lock(mut1)
            {
                MyZIGBEE_Lights1.Clear();
                MyZIGBEE_Lights1.AddRange(MyZIGBEE_Lights);
                if (LampSearchSortCriteria == "SN")
                {
                    MyZIGBEE_Lights1.Sort(new ZIGBEE_Lights_Comparer());
                }
                else if (LampSearchSortCriteria == "NAME")
                {
                    MyZIGBEE_Lights1.Sort(new ZIGBEE_Lights_Comparer_Name());
                }
                else if (LampSearchSortCriteria == "GROUP1")
                {
                    MyZIGBEE_Lights1.Sort(new ZIGBEE_Lights_Comparer_Group1());
                }
                else if (LampSearchSortCriteria == "GROUP2")
                {
                    MyZIGBEE_Lights1.Sort(new ZIGBEE_Lights_Comparer_Group2());
                }
                else if (LampSearchSortCriteria == "GROUP3")
                {
                    MyZIGBEE_Lights1.Sort(new ZIGBEE_Lights_Comparer_Group3());
                }
                else if (LampSearchSortCriteria == "GPS")
                {
                    MyZIGBEE_Lights1.Sort(new ZIGBEE_Lights_Comparer_GPS());
                }
                else if (LampSearchSortCriteria == "ALARMS")
                {
                    MyZIGBEE_Lights1.Sort(new ZIGBEE_Lights_Comparer_Alarms());
                }
                else if (LampSearchSortCriteria == "VERSION")
                {
                    MyZIGBEE_Lights1.Sort(new ZIGBEE_Lights_Comparer_Version());
                }
                for (i = 0; i < MyZIGBEE_Lights1.Count; i++)
                {
                    if (s != "")
                        s += "\n";
                    if (AField == "SN")
                    {
                        s += MyZIGBEE_Lights1[i].SN;
                    }
                    else if (AField == "SN+NAME")
                    {
                        s += MyZIGBEE_Lights1[i].SN + ":" + MyZIGBEE_Lights1[i].Name;
                    }
                   
                    else
                    if (AField == "NAME")
                    {
                        s += MyZIGBEE_Lights1[i].Name;
                    }
                    else if (AField == "GROUPS")
                    {
                        s += MyZIGBEE_Lights1[i].Group1+","+
                                MyZIGBEE_Lights1[i].Group2+","+
                                MyZIGBEE_Lights1[i].Group3;
                    }
                    else if (AField == "GROUP1")
                    {
                        s += MyZIGBEE_Lights1[i].Group1;
                    }
                    else if (AField == "GROUP2")
                    {
                        s += MyZIGBEE_Lights1[i].Group2;
                    }
                    else if (AField == "GROUP3")
                    {
                        s += MyZIGBEE_Lights1[i].Group3;
                    }
                    else if (AField == "ALARMS")
                    {
                        s += MyZIGBEE_Lights1[i].Alarms;
                    }
                    else if (AField == "VERSION")
                    {
                        // VERSION shows the first three comma-separated fields of the RID reply.
                        // The "N/A" default has only one field, so it shows the no-information
                        // text.
                        if (MyZIGBEE_Lights1[i].Version != null)
                        {
                            gps = MyZIGBEE_Lights1[i].Version.Split(',');
                            if (gps.Length >= 3)
                            {
                                s += gps[0] + "," + gps[1] + "," + gps[2];
                            }
                            else
                            {
                                s += "NO version information available";
                            }
                        }
                        else
                        {
                            s += "NO Version information available";
                        }
                    }
                    
                    else if (AField == "LS")
                    {
                        s += "Sensor:" + MyZIGBEE_Lights1[i].LSActual.ToString()+" Lux";
                    }
                    else if (AField == "LSALL")
                    {
                        s += "Sensor:" + MyZIGBEE_Lights1[i].LSActual.ToString() +
                                " Lux,Min:"+ MyZIGBEE_Lights1[i].LSMin.ToString()+
                                " Lux,Max:" + MyZIGBEE_Lights1[i].LSMax.ToString()+
                                " Lux, Output:Min:" + MyZIGBEE_Lights1[i].LSMinOut.ToString()+
                                "%,Max:" + MyZIGBEE_Lights1[i].LSMaxOut.ToString()+"%";
                    }
                    else if (AField == "GPSPOS")
                    {
                        // GPS text with 2 fields means no signal and shows field 1 as the quality.
                        // With 11 fields, fields 1 to 4 are shown and fields 5 to 10 become a UTC
                        // date and time whose year is prefixed with "20". "N/A" or any other count
                        // gives "NO GPS information".
                        if (MyZIGBEE_Lights1[i].GPSPosition != null)
                        {
                            gps = MyZIGBEE_Lights1[i].GPSPosition.Split(',');
                            if (gps.Length == 2)
                            {
                                s += "GPS Position:NO GPS Signal,Quality:" + gps[1];
                            }
                            else if (gps.Length == 11)
                            {
                                s += "GPS Signal OK,Quality:" + gps[1] + "," + gps[2] + "," + gps[3] + ",Height:"+gps[4]+"m"+
                                     ",UTC:" + gps[5] + "." + gps[6] + ".20" + gps[7] + " " +gps[8] + ":"+gps[9]+":"+gps[10];
                            }
                            else
                            {
                                s += "NO GPS information";
                            }
                        }
                        else
                        {
                            s += "NO GPS information";
                        }
                    }
                    else if (AField == "GPSTIME")
                    {
                        // GPSUTC needs exactly 8 fields. A first field of "NOGPS" means no signal;
                        // otherwise the quality and a UTC timestamp with a "20" year prefix are
                        // shown.
                        if (MyZIGBEE_Lights1[i].GPSUTC != null)
                        {
                            gps = MyZIGBEE_Lights1[i].GPSUTC.Split(',');
                            if (gps.Length == 8)
                            {
                                if (gps[0] == "NOGPS")
                                {
                                    s += "NO GPS Signal";
                                }
                                else
                                {
                                    s += "GPS Signal OK,Quality:" + gps[1] + ",UTC:" + gps[2] + "." + gps[3] + ".20" + gps[4] + " " + gps[5] + ":" + gps[6] + ":" + gps[7];
                                }
                            }
                            else
                            {
                                s += "NO GPS information";
                            }
                        }
                        else
                        {
                            s += "NO GPS information";
                        }

                    }
                    else if (AField == "TIME")
                    {
                        // The RTIME text is shown only with exactly 24 fields: 0 the sync flag, 1
                        // a signed UTC offset, 2 and 3 two flags, 4 to 9 two groups of three shown
                        // as a.b,ch, 10 a signed offset, 11 to 16 UTC date and time, 17 to 22
                        // local date and time, and 23 cut to three characters. Int32.Parse on
                        // fields 1 and 10 and Substring on field 23 throw if those fields are
                        // malformed or too short, and the exception leaves this method.
                        if (MyZIGBEE_Lights1[i].LocalTime != null)
                        {
                            lamp = MyZIGBEE_Lights1[i].LocalTime.Split(',');
                            if (lamp.Length == 24)
                            {
                                if (lamp[0] == "1")
                                {
                                    s += "Synced,";
                                }
                                else
                                {
                                    s += "NO Sync,";
                                }
                                sign = Int32.Parse(lamp[1]);
                                if (sign >= 0)
                                {
                                    s += "UTC+" + sign.ToString();
                                }
                                else
                                {
                                    s += "UTC" + sign.ToString();
                                }
                                s += ",";
                                if (lamp[2] == "1")
                                {
                                    s += "ST=ON,";
                                }
                                else
                                {
                                    s += "ST=OFF,";
                                }
                                if (lamp[3] == "1")
                                {
                                    s += "ST,";
                                }
                                else
                                {
                                    s += "WT,";
                                }
                                s += lamp[4] + "." + lamp[5] + "," + lamp[6] + "h-" + lamp[7] + "." + lamp[8]+","+lamp[9]+"h,";
                                sign = Int32.Parse(lamp[10]);
                                if (sign >= 0)
                                {
                                    s += "+" + sign.ToString();
                                }
                                else
                                {
                                    s += sign.ToString();
                                }
                                s += ",";
                                s += "UTC:"+lamp[11] + "." + lamp[12] + "." + lamp[13];
                                s += ",";
                                s += lamp[14]+":"+lamp[15]+":"+lamp[16];
                                s += ",";
                                s+= "Local:"+lamp[17] + "." + lamp[18] + "." + lamp[19];
                                s += ",";
                                s += lamp[20] + ":" + lamp[21] + ":" + lamp[22];
                                s += ",";
                                s += lamp[23].Substring(0, 3);
                            }
                            else
                            {
                                s += "No local time information";
                            }
                        }
                        else
                        {
                            s += "No local time information";
                        }
                    }
                    else if (AField == "POWERCH1")
                    {
                        // Voltage and frequency come from the RPOWER reply and are shared by both
                        // channel lines; currents are printed with three decimals, matching their
                        // scaling in thousandths.
                        s += "Power Channel 1: Voltage:" +
                                MyZIGBEE_Lights1[i].PowerV.ToString("0.0") + "V,Current:" +
                                MyZIGBEE_Lights1[i].PowerA1.ToString("0.000") + "A,Energy:" +
                                MyZIGBEE_Lights1[i].PowerW1.ToString("0.0") + "W,Frequency:" +
                                MyZIGBEE_Lights1[i].PowerF.ToString("0") + "Hz";
                    }
                    else if (AField == "POWERCH2")
                    {
                        s += "Power Channel 2: Voltage:" +
                                MyZIGBEE_Lights1[i].PowerV.ToString("0.0") + "V,Current:" +
                                MyZIGBEE_Lights1[i].PowerA2.ToString("0.000") + "A,Energy:" +
                                MyZIGBEE_Lights1[i].PowerW2.ToString("0.0") + "W,Frequency:" +
                                MyZIGBEE_Lights1[i].PowerF.ToString("0") + "Hz";
                    }
                    else if (AField == "MODECH1")
                    {
                        s += "Mode CH1:" + MyZIGBEE_Lights1[i].ModeCH1.ToString("0");
                        // Mode numbers 0 to 3 get a name; any other value shows UNKNOWN.
                        switch ((int)MyZIGBEE_Lights1[i].ModeCH1)
                        {
                            case 0:
                                s += ":OFF";
                                break;
                            case 1:
                                s += ":ON";
                                break;
                            case 2:
                                s += ":AUTO";
                                break;
                            case 3:
                                s += ":TIME";
                                break;
                            default:
                                s += ":UNKNOWN";
                                break;
                        }
                        s += ",Out CH1:" + MyZIGBEE_Lights1[i].OutCH1.ToString() + "%";
                        s += ",Manual Out CH1:" + MyZIGBEE_Lights1[i].ManualOutCH1.ToString() + "%";
                    }
                    else if (AField == "MODECH2")
                    {
                        s += "Mode CH2:" + MyZIGBEE_Lights1[i].ModeCH2.ToString("0");
                        switch ((int)MyZIGBEE_Lights1[i].ModeCH2)
                        {
                            case 0:
                                s += ":OFF";
                                break;
                            case 1:
                                s += ":ON";
                                break;
                            case 2:
                                s += ":AUTO";
                                break;
                            case 3:
                                s += ":TIME";
                                break;
                            default:
                                s += ":UNKNOWN";
                                break;
                        }
                        s += ",Out CH2:" + MyZIGBEE_Lights1[i].OutCH2.ToString() + "%";
                    }
                }
            }

            return s;
        }

        /// <summary>
        /// Count of the copy made by the last GetLampSearchList call, not of the live list; it is 0
        /// before the first call.
        /// </summary>
        public int GetLampSearchListCount()
        {
            return MyZIGBEE_Lights1.Count;
        }

        /// <summary>
        /// Collects the distinct values of Group1, Group2 and Group3 over all lamps into a list
        /// kept sorted for BinarySearch, and returns them one per line. Lamps with groups
        /// A,B,Unknown and B,C,Unknown give A, B, C and Unknown on four lines.
        /// </summary>
        public string GetLampSearchListAllGroups()
        {
            string s = "";
            int i,j;
            List<String> List = new List<string>();

            lock(mut1)
            {
                for (i = 0; i < MyZIGBEE_Lights.Count; i++)
                {
                    j = List.BinarySearch(MyZIGBEE_Lights[i].Group1);
                    if (j < 0)
                    {
                        List.Add(MyZIGBEE_Lights[i].Group1);
                        List.Sort();
                    }
                    j = List.BinarySearch(MyZIGBEE_Lights[i].Group2);
                    if (j < 0)
                    {
                        List.Add(MyZIGBEE_Lights[i].Group2);
                        List.Sort();
                    }
                    j = List.BinarySearch(MyZIGBEE_Lights[i].Group3);
                    if (j < 0)
                    {
                        List.Add(MyZIGBEE_Lights[i].Group3);
                        List.Sort();
                    }
                }
                for (i = 0; i < List.Count; i++)
                {
                    if (s != "")
                        s += "\n";
                    s += List[i];
                }
            }

            return s;
        }

        /// <summary>
        /// Returns lamp AIndex from the last GetLampSearchList copy. Out of range, it returns
        /// Actual with its six text fields set to N/A; the other fields keep whatever an earlier
        /// call stored in Actual.
        /// </summary>
        public ZIGBEE_Lights GetLampSearchActual(int AIndex)
        {

            Actual.SN = "N/A";
            Actual.Name = "N/A";
            Actual.Group1 = "N/A";
            Actual.Group2 = "N/A";
            Actual.Group3 = "N/A";
            Actual.GPSPosition = "N/A";
            lock(mut1)
            {
                if (AIndex >= 0 && AIndex < MyZIGBEE_Lights1.Count)
                {
                    Actual = MyZIGBEE_Lights1[AIndex];
                }
            }
            return Actual;
        }

        /// <summary>
        /// Changing the PAN ID restarts the link: state 0 and AT mode make ThreadProc run the whole
        /// set-up again, sending the new value with ATID.
        /// </summary>
        public void SetPANID(string APANID)
        {
            this.PANID = APANID;
            this.mode = 0;
            this.zr = 0;
            this.s = 0;
        }

        public String GetPANID()
        {
            return PANID;
        }

        /// <summary>
        /// Configures one sensor slot and resets it to "not available"; indices outside 0 to 2 are
        /// ignored. An empty ID or "DISABLED" excludes the slot from polling.
        /// </summary>
        public void SetCENTRAL_ID(int AIndex,string AID)
        {
            if (AIndex>=0 && AIndex < MAX_CENTRAL)
            {
                CENTRAL_ID[AIndex] = AID;
                CENTRAL_LUX[AIndex] = 0;
                CENTRAL_STATE[AIndex] = 2;      //Mark ass error at first, then will be corectd later
                CENTRAL_LAST[AIndex] = DateTime.Now.AddSeconds(-1000);
            }
        }

        /// <summary>
        /// The slot getters return "" or 0 for an index outside 0 to MAX_CENTRAL - 1.
        /// </summary>
        public String GetCENTRAL_ID(int AIndex)
        {
            if (AIndex >= 0 && AIndex < MAX_CENTRAL)
            {
                return CENTRAL_ID[AIndex];
            }
            return "";
        }

        public void SetCENTRAL_MAX(int AIndex, int AMax)
        {
            if (AIndex >= 0 && AIndex < MAX_CENTRAL)
            {
                CENTRAL_MAX[AIndex] = AMax;
            }
        }

        public void SetCENTRAL_MIN(int AIndex, int AMax)
        {
            if (AIndex >= 0 && AIndex < MAX_CENTRAL)
            {
                CENTRAL_MIN[AIndex] = AMax;
            }
        }

        public int GetCENTRAL_MIN(int AIndex)
        {
            if (AIndex >= 0 && AIndex < MAX_CENTRAL)
            {
                return CENTRAL_MIN[AIndex];
            }
            return 0;
        }

        public int GetCENTRAL_MAX(int AIndex)
        {
            if (AIndex >= 0 && AIndex < MAX_CENTRAL)
            {
                return CENTRAL_MAX[AIndex];
            }
            return 0;
        }

        public int GetCENTRAL_LUX(int AIndex)
        {
            if (AIndex >= 0 && AIndex < MAX_CENTRAL)
            {
                return CENTRAL_LUX[AIndex];
            }
            return 0;
        }

        public int GetCENTRAL_STATE(int AIndex)
        {
            if (AIndex >= 0 && AIndex < MAX_CENTRAL)
            {
                return CENTRAL_STATE[AIndex];
            }
            return 0;
        }

        /// <summary>
        /// An empty ID stops both the brightness poll and the brightness output handling. Any other
        /// value must equal the source address that the sensor's RLS replies carry.
        /// </summary>
        public void SetBRIGHTNESSID(string AID)
        {
            this.BRIGHTNESSID = AID;
        }

        public String GetBRIGHTNESSID()
        {
            return this.BRIGHTNESSID;
        }

        public int GetBRIGHTNESSLUX()
        {
            return this.BRIGHTNESSLUX;
        }

        public void SetBRIGHTNESSMIN(int AMin)
        {
            this.BRIGHTNESSMIN = AMin;
        }

        public int GetBRIGHTNESSMIN()
        {
            return this.BRIGHTNESSMIN;
        }

        public void SetBRIGHTNESSMAX(int AMax)
        {
            this.BRIGHTNESSMAX = AMax;
        }

        public void SetBRIGHTNESSOUT(int AOut)
        {
            this.BRIGHTNESSOUT = AOut;
        }

        public int GetBRIGHTNESSOUT()
        {
            return this.BRIGHTNESSOUT;
        }
        /// <summary>
        /// 0 turns the cyclic lamp polls off and any other value turns them on; alarm evaluation
        /// continues either way.
        /// </summary>
        public void SetUpdate(int AOnOff)
        {
            this.DoZIGBEEUpdate = (AOnOff == 0) ? false : true;
        }

        /// <summary>
        /// Only the value 1 lets brightness readings switch BRIGHTNESSGROUP; any other value just
        /// records the readings.
        /// </summary>
        public void SetDOBRIGHTNESS(int AOnOff)
        {
            this.DOBRIGHTNESS = AOnOff;
        }

        public int GetDOBRIGHTNESS()
        {
            return this.DOBRIGHTNESS;
        }

        public void SetBRIGHTNESSGROUP(string AGroup)
        {
            this.BRIGHTNESSGROUP = AGroup;
        }
        public String GetBRIGHTNESSGROUP()
        {
            return this.BRIGHTNESSGROUP;
        }
        public int GetBRIGHTNESSMAX()
        {
            return BRIGHTNESSMAX;
        }

        public int GetBRIGHTNESSSTATE()
        {
            return BRIGHTNESSSTATE;
        }

        /// <summary>
        /// When the lamp file exists, the master list is cleared and refilled under mut1; otherwise
        /// the list is left as it is. Each line is key=value: SN, NAME, GROUP1 to GROUP3 and GPS
        /// fill the current record, and LAMP=FINISHED appends it and starts a fresh one with
        /// InitZIGBEELights defaults.
        /// </summary>
        public void LoadLamps()
        {
            string Line = MyGlobal.STDPATH + "ALMERIA_ZIGBEE.CFG";
            string sline;
            ZIGBEE_Lights Light = InitZIGBEELights();

            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;

            string[] val;
            // The path passes through MyGlobal.LINUXFilePath before it is opened.
            Line = MyGlobal.LINUXFilePath(Line);
            if (File.Exists(Line))
            {
                StreamReader so = new StreamReader(Line);
                lock (mut1)
                {
                    this.MyZIGBEE_Lights.Clear();
                    while (!so.EndOfStream)
                    {
                        sline = so.ReadLine();
                        // A value containing '=' splits into more than two parts, so that line is
                        // skipped. Unknown keys are ignored, and a record without a closing
                        // LAMP=FINISHED line is dropped.
                        val = sline.Split('=');
                        if (val.Length == 2)
                        {
                            if (val[0] == "SN")
                                Light.SN = val[1];
                            if (val[0] == "NAME")
                                Light.Name = val[1];
                            if (val[0] == "GROUP1")
                                Light.Group1 = val[1];
                            if (val[0] == "GROUP2")
                                Light.Group2 = val[1];
                            if (val[0] == "GROUP3")
                                Light.Group3 = val[1];
                            if (val[0] == "GPS")
                                Light.GPSPosition = val[1];

                            if (val[0] == "LAMP" && val[1] == "FINISHED")
                            {
                                // Records are appended in file order without sorting. BinarySearch
                                // on the list relies on that order, which SaveLamps writes from
                                // the sorted list.
                                MyZIGBEE_Lights.Add(Light);
                                Light = InitZIGBEELights();
                            }

                        }
                    }
                    so.Close();
                    so = null;
                }
            }
        }

        /// <summary>
        /// Writes every lamp of the master list, in list order and under mut1, as six key=value
        /// lines and a LAMP=FINISHED terminator. Only identity fields are written, so measurements,
        /// timestamps and alarm texts start from InitZIGBEELights defaults after the next load. If
        /// the write throws, the exception is caught and LightsModified stays set.
        /// </summary>
        public void SaveLamps()
        {
            string Line = MyGlobal.STDPATH + "ALMERIA_ZIGBEE.CFG";
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            lock (mut1)
            {

                try
                {
                    StreamWriter so = new StreamWriter(Line);
                    foreach (ZIGBEE_Lights Light in MyZIGBEE_Lights)
                    {
                        so.WriteLine("SN=" + Light.SN);
                        so.WriteLine("NAME=" + Light.Name);
                        so.WriteLine("GROUP1=" + Light.Group1);
                        so.WriteLine("GROUP2=" + Light.Group2);
                        so.WriteLine("GROUP3=" + Light.Group3);
                        so.WriteLine("GPS=" + Light.GPSPosition);
                        so.WriteLine("LAMP=FINISHED");
                    }
                    so.Close();
                    so = null;
                    LightsModified = false;
                }
                catch (Exception E)
                {
                    Log("SaveLamp.Exception:" + E.Message);
                }
            }
        }

        /// <summary>
        /// Returns lamp AIndex in name order from a freshly sorted copy in MyZIGBEE_Lights2. An
        /// index outside the list returns a record with InitZIGBEELights defaults.
        /// </summary>
        public ZIGBEE_Lights GetZIGBEELight(int AIndex)
        {
            ZIGBEE_Lights Data = new ZIGBEE_Lights();

            Data = InitZIGBEELights();
            lock (mut1)
            {
                MyZIGBEE_Lights2.Clear();
                MyZIGBEE_Lights2.AddRange(MyZIGBEE_Lights);
                MyZIGBEE_Lights2.Sort(new ZIGBEE_Lights_Comparer_Name());
                if (AIndex >= 0 && AIndex < MyZIGBEE_Lights2.Count)
                {
                    Data = MyZIGBEE_Lights2[AIndex];
                }
            }
            return Data;
        }

        /// <summary>
        /// Default lamp record. Text fields are "N/A"; measurements are NaN so alarm checks and
        /// displays can tell unreceived values apart; TimeStamp is MinValue so the no-communication
        /// alarm cannot fire before the lamp has answered; Errors is 0. Every field is assigned
        /// before the local is returned, as a struct local requires.
        /// </summary>
        public ZIGBEE_Lights InitZIGBEELights()
        {
            ZIGBEE_Lights Data;
            Data.SN = "N/A";
            Data.Name = "N/A";
            Data.Group1 = "N/A";
            Data.Group2 = "N/A";
            Data.Group3 = "N/A";
            Data.GPSPosition = "N/A";
            Data.GPSUTC = "N/A";
            Data.LocalTime = "N/A";
            Data.PowerV = double.NaN;
            Data.PowerA1 = double.NaN;
            Data.PowerW1 = double.NaN;
            Data.PowerF = double.NaN;
            Data.PowerA2 = double.NaN;
            Data.PowerW2 = double.NaN;
            Data.TimeStamp = DateTime.MinValue;
            Data.LSActual = double.NaN;
            Data.LSMin = double.NaN;
            Data.LSMax = double.NaN;
            Data.LSMinOut = double.NaN;
            Data.LSMaxOut = double.NaN;
            Data.ModeCH1 = double.NaN;
            Data.ModeCH2 = double.NaN;
            Data.OutCH1 = double.NaN;
            Data.OutCH2 = double.NaN;
            Data.ManualOutCH1 = double.NaN;
            Data.Alarms = "N/A";
            Data.Version = "N/A";
            Data.Errors = 0;
            return Data;
        }
    }
}
