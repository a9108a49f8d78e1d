using System;
using System.Threading;
using System.Net.Sockets;
using System.Text;
using System.Net;
using System.Security.Cryptography;

namespace WELDEREN
{
    public class TextServer
    {
        private const int MAX_TIMEOUT = 50000;
        private const int THREAD_TIME = 100;

        public string OrigLine;
        private Thread t;
        private int MyPort;
        private String MyIP;
        private int MyConnections;
        private Global MyGlobal;
        private int MyEncoding;

        protected volatile bool running;

        public void SetIP(string AIP, int APort)
        {
            MyIP = AIP;
            MyPort = APort;
        }

        public bool Running
        {
            set { running = value; }
            get { return running; }
        }

        public void Start()
        {
            Running = true;
            t = new Thread(Execute);
            t.IsBackground = true;
            t.Start();
        }

        public void Stop()
        {
            if (!Running) return;
            Running = false;
            t.Join();
        }

        private uint [] TP = new uint[100];

        public TextServer(Global AGlobal, int Encoding, String ALine)
        {
            OrigLine = ALine;
            MyGlobal = AGlobal;
            MyEncoding = Encoding;
        }

        public int GetConnections()
        {
            return MyConnections;
        }

        public void Execute()
        {
            int n;
            const int MAXCONNECTIONS = 512;
            int i, j, k;
            Socket[] s = new Socket[MAXCONNECTIONS];
            string[] line = new string[MAXCONNECTIONS];
            string request;
            Byte[] bytes = new byte[2000];
            int[] RecvTimeout = new int[MAXCONNECTIONS];
            long l, idx = 0;
            Scanner scan = new Scanner();
            scan.Load(MyIP);
            if (!scan.ScanIP(ref idx)) idx = 0;

            string answer;

            MyConnections = 0;
            for (n = 0; n < MAXCONNECTIONS; n++)
            {
                s[n] = null;
                RecvTimeout[n] = 0;
                line[n] = "";
            }

            IPAddress MyAddress = new IPAddress(idx);
            TcpListener server = new TcpListener(MyAddress, MyPort);
            server.Start();
            try
            {
                while (Running)
                {
                    Thread.Sleep(THREAD_TIME);
                    if (server.Pending())
                    {
                        Socket NEW = server.AcceptSocket();
                        for (n = 0; n < MAXCONNECTIONS; n++)
                        {
                            if (s[n] == null)
                                break;
                        }
                        if (n < MAXCONNECTIONS)
                        {
                            s[n] = NEW;
                            s[n].Blocking = true;
                            RecvTimeout[n] = MAX_TIMEOUT/THREAD_TIME;
                        }
                        else
                        {
                            NEW.Shutdown(SocketShutdown.Both);
                            NEW.Close();
                            NEW = null;
                        }
                    }
                    j = 0;
                    for (n = 0; n < s.Length; n++)
                    {
                        if (s[n] != null)
                        {
                            j++;
                            if (RecvTimeout[n] > 0)
                            {
                                RecvTimeout[n]--;
                                if (RecvTimeout[n] == 0)
                                {
                                    try
                                    {
                                        s[n].Shutdown(SocketShutdown.Both);
                                        s[n].Close();
                                        s[n] = null;
                                    }
                                    catch (ThreadAbortException)
                                    {
                                        return;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                        MyConnections = j;
                        if (s[n] != null)
                        {
                            try
                            {
                                if (s[n].Available > 0)
                                {
                                    k = s[n].Receive(bytes, 0, bytes.Length, SocketFlags.None);
                                    if (k > 0)
                                    {
                                        switch (MyEncoding)
                                        {
                                            default:
                                                if (MyEncoding == 10) 
                                                { 
                                                    line[n] = line[n] + Encoding.ASCII.GetString(bytes, 0, k);
                                                    if (line[n].EndsWith("\r"))
                                                    {
                                                        answer = HandleCommands(n, line[n]);
                                                        line[n] = "";
                                                        Log("TX:" + answer);
                                                        Array.Resize(ref bytes, Math.Max(bytes.Length, Encoding.ASCII.GetByteCount(answer) + 2));
                                                        l = Encoding.ASCII.GetBytes(answer, 0, answer.Length, bytes, 0);
                                                        try
                                                        {
                                                            s[n].Send(bytes, (int)l, SocketFlags.None);
                                                        }
                                                        catch (SocketException)
                                                        {
                                                            if (s[n] != null)
                                                            {
                                                                s[n].Close();
                                                                s[n] = null;
                                                            }
                                                            s[n] = null;
                                                        }
                                                    }
                                                }
                                                break;
                                            case 2:
                                                line[n] = line[n] + Encoding.UTF8.GetString(bytes, 0, k);
                                                if (k > 1 && bytes[k - 2] == 0 && bytes[k - 1] == 0)
                                                {
                                                    answer = HandleRequest(n, line[n]);
                                                    line[n] = "";
                                                    Array.Resize(ref bytes, Math.Max(bytes.Length, Encoding.UTF8.GetByteCount(answer) + 2));
                                                    l = Encoding.UTF8.GetBytes(answer, 0, answer.Length, bytes, 0);
                                                    bytes[l++] = 0;
                                                    bytes[l++] = 0;
                                                    try
                                                    {
                                                        s[n].Send(bytes, (int)l, SocketFlags.None);
                                                    }
                                                    catch (SocketException)
                                                    {
                                                        if (s[n] != null)
                                                        {
                                                            s[n].Close();
                                                            s[n] = null;
                                                        }
                                                        s[n] = null;
                                                    }
                                                }
                                                break;
                                            case 1:
                                                line[n] = line[n] + Encoding.Unicode.GetString(bytes, 0, k);
                                                if (k > 1 && bytes[k - 2] == 0 && bytes[k - 1] == 0)
                                                {
                                                    answer = HandleRequest(n, line[n]);
                                                    line[n] = "";
                                                    Array.Resize(ref bytes, Math.Max(bytes.Length, Encoding.Unicode.GetByteCount(answer) + 2));
                                                    l = Encoding.Unicode.GetBytes(answer, 0, answer.Length, bytes, 0);
                                                    bytes[l++] = 0;
                                                    bytes[l++] = 0;
                                                    try
                                                    {
                                                        s[n].Send(bytes, (int)l, SocketFlags.None);
                                                    }
                                                    catch (SocketException)
                                                    {
                                                        if (s[n] != null)
                                                        {
                                                            s[n].Close();
                                                            s[n] = null;
                                                        }
                                                        s[n] = null;
                                                    }
                                                }
                                                break;
                                            case 0:
                                                line[n] = line[n] + Encoding.ASCII.GetString(bytes, 0, k);
                                                if (bytes[k - 1] == 0)
                                                {
                                                    answer = HandleRequest(n, line[n]);
                                                    line[n] = "";
                                                    Array.Resize(ref bytes, Math.Max(bytes.Length, Encoding.ASCII.GetByteCount(answer) + 2));
                                                    l = Encoding.ASCII.GetBytes(answer, 0, answer.Length, bytes, 0);
                                                    bytes[l++] = 0;
                                                    try
                                                    {
                                                        s[n].Send(bytes, (int)l, SocketFlags.None);
                                                    }
                                                    catch (SocketException)
                                                    {
                                                        if (s[n] != null)
                                                        {
                                                            s[n].Close();
                                                            s[n] = null;
                                                        }
                                                        s[n] = null;
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                    l = 0;
                                    RecvTimeout[n] = MAX_TIMEOUT/THREAD_TIME;
                                }
                            }
                            catch (SocketException)
                            {
                                if (s[n] != null)
                                {
                                    s[n].Close();
                                    s[n] = null;
                                }
                                s[n] = null;
                            }
                        }
                    }
                }
                server.Stop();
            }
            catch (ThreadAbortException)
            {
                return;
            }
        }

        private String HandleRequest(int ASession, String ARequest)
        {
            if (ARequest.Length > 0)
            {
                if (ARequest.Substring(ARequest.Length - 1, 1) == "\n" || ARequest.Substring(ARequest.Length - 1, 1) == "\r" || ARequest.Substring(ARequest.Length - 1, 1) == "\0")  
                    ARequest = ARequest.Substring(0, ARequest.Length - 1);
            }
            if (ARequest.Length > 0)
            {
                if (ARequest.Substring(ARequest.Length - 1, 1) == "\n" || ARequest.Substring(ARequest.Length - 1, 1) == "\r" || ARequest.Substring(ARequest.Length - 1, 1) == "\0")  
                    ARequest = ARequest.Substring(0, ARequest.Length - 1);
            }

            if (ARequest ==  "ALMERIA:BRINGTOFRONT")
            {
                MyGlobal.Cfg.SystemCommand = "ALMERIA:BRINGTOFRONT";
                return "OK";
            }
            if (ARequest.StartsWith("ALMERIA:GOTOPAGE:"))
            {
                MyGlobal.Cfg.SystemCommand = ARequest;
                return "OK";
            }
            if (ARequest.StartsWith("ALMERIA:PLAY:"))
            {
                MyGlobal.Cfg.SystemCommand = ARequest;
                return "OK";
            }
            if (ARequest.StartsWith("ALMERIA:CALC:"))
            {
                MyGlobal.Cfg.SystemCommand = ARequest;
                return "OK";
            }
            if (ARequest.StartsWith("ALMERIA:DO:"))
            {
                Expression ex = new Expression(MyGlobal, null); 
                String line = ARequest.Substring(11, ARequest.Length - 11);
                String[] lines = line.Split('|');
                double numval = 0;
                string strval = "";
                String Result = "";
                for (int i = 0; i < lines.Length; i++)
                {
                    ex.SetValue(0, "");
                    ex.EvalExpression(ASession + 1, lines[i], ref numval, ref strval);
                    if (strval == "<NAT>")
                        Result += numval.ToString();
                    else
                        Result += "\"" + strval + "\"";
                    if (i < lines.Length-1)
                        Result += "|";
                }
                return Result;
            }
            //=================================================================================================
            // get text definition
            if (ARequest.StartsWith("ALMERIA:GETTEXTDEF"))
            {
                string Line;
                string Key = "";
                string Value = "";
                Scanner scan = new Scanner();
                Line = ARequest.Substring(18, ARequest.Length - 18);
                scan.Load(Line);
                scan.ScanName(ref Key);
                scan.ScanToken(":");
                scan.ScanText(ref Value);
                Value = MyGlobal.SearchStringDefinition(Key);
                return "ALMERIA:GETTEXTDEF" + Key + ":\"" + Value + "\"";
            }
            //=================================================================================================
            // get numeric definition
            if (ARequest.StartsWith("ALMERIA:GETDBLDEF"))
            {
                string Line;
                string Key = "";
                double Value = 0;
                Scanner scan = new Scanner();
                Line = ARequest.Substring(17, ARequest.Length - 17);
                scan.Load(Line);
                scan.ScanName(ref Key);
                scan.ScanToken(":");
                scan.ScanFloat(ref Value);
                Value = MyGlobal.SearchDblDefinition(Key);
                return "ALMERIA:GETDBLDEF" + Key + ":" + Value.ToString();
            }
            //=================================================================================================
            // set text definition
            if (ARequest.StartsWith("ALMERIA:SETTEXTDEF"))
            {
                string Line;
                string Key = "";
                string Value = "";
                Scanner scan = new Scanner();
                Line = ARequest.Substring(18, ARequest.Length - 18);
                scan.Load(Line);
                scan.ScanName(ref Key);
                scan.ScanToken(":");
                scan.ScanText(ref Value);
                MyGlobal.SetStringDefinition(Key, Value);
                return "ALMERIA:SETTEXTDEF" + Key + ":\"" + Value + "\"";
            }
            //=================================================================================================
            // set numeric definition
            if (ARequest.StartsWith("ALMERIA:SETDBLDEF"))
            {
                string Line;
                string Key = "";
                double Value = 0;
                Scanner scan = new Scanner();
                Line = ARequest.Substring(17, ARequest.Length - 17);
                scan.Load(Line);
                scan.ScanName(ref Key);
                scan.ScanToken(":");
                scan.ScanFloat(ref Value);
                MyGlobal.SetDblDefinition(Key, Value);
                return "ALMERIA:SETDBLDEF" + Key + ":" + Value.ToString();
            }
            //=================================================================================================
            if (ARequest == "UPDATE")
            {
                return "OK";
            }
            //=================================================================================================
            // Clock
            //=================================================================================================
            if (ARequest == "TIME:GET")
            {
                return "TIME:GET:\"" + DateTime.Now.ToString("HH:mm:ss") + "\"";
            }
            //=================================================================================================
            // Timeprogram Server
            //=================================================================================================
            if (ARequest.StartsWith("CLOCK:GETTPWEEK"))
            {
                int n = 0;
                uint v;
                string Line = ARequest.Substring(15, ARequest.Length - 15);
                Scanner scan = new Scanner();
                scan.Load(Line);
                scan.ScanInteger(ref n);
                if (n < 0 || n >= TP.Length) return "ERR";
                v = TP[n] >> 16;
                return "CLOCK:GETTPWEEK" + n.ToString() + ":" + v.ToString();
            }
            if (ARequest.StartsWith("CLOCK:GETTPTIME"))
            {
                int n = 0;
                uint v;
                string Line = ARequest.Substring(15, ARequest.Length - 15);
                Scanner scan = new Scanner();
                scan.Load(Line);
                scan.ScanInteger(ref n);
                if (n < 0 || n >= TP.Length) return "ERR";
                v = TP[n] & 0xffff;
                return "CLOCK:GETTPTIME" + n.ToString() + ":" + v.ToString();
            }
            if (ARequest.StartsWith("CLOCK:SETTPWEEK"))
            {
                int n = 0, p = 0;
                string Line = ARequest.Substring(15, ARequest.Length - 15);
                Scanner scan = new Scanner();
                scan.Load(Line);
                scan.ScanInteger(ref n);
                if (n < 0 || n >= TP.Length) return "ERR";
                scan.ScanToken(":");
                scan.ScanInteger(ref p);
                TP[n] = (TP[n] & 0xffff) | (uint)(p << 16);
                return "OK";
            }
            if (ARequest.StartsWith("CLOCK:SETTPTIME"))
            {
                int n = 0, p = 0;
                string Line = ARequest.Substring(15, ARequest.Length - 15);
                Scanner scan = new Scanner();
                scan.Load(Line);
                scan.ScanInteger(ref n);
                if (n < 0 || n >= TP.Length) return "ERR";
                scan.ScanToken(":");
                scan.ScanInteger(ref p);
                TP[n] = (TP[n] & 0xffff0000) | (uint)p;
                return "OK";
            }
            if (ARequest.StartsWith("MC:BITSET"))
            {
                int n = 0, p = 0;
                string Line = ARequest.Substring(9, ARequest.Length - 9);
                Scanner scan = new Scanner();
                scan.Load(Line);
                scan.ScanInteger(ref n);
                if (n < 0 || n >= TP.Length) return "ERR";
                scan.ScanToken(":");
                scan.ScanInteger(ref p);
                TP[n] |= (uint)1 << p;
                return "OK";
            }
            if (ARequest.StartsWith("MC:BITCLR"))
            {
                int n = 0, p = 0;
                string Line = ARequest.Substring(9, ARequest.Length - 9);
                Scanner scan = new Scanner();
                scan.Load(Line);
                scan.ScanInteger(ref n);
                if (n < 0 || n >= TP.Length) return "ERR";
                scan.ScanToken(":");
                scan.ScanInteger(ref p);
                TP[n] &= ~(uint)((uint)1 << p);
                return "OK";
            }
            return "ERR";
        }

        private String HandleCommands(int ASession, String ARequest)
        {
            Log("RX:" + ARequest);
            if (!ARequest.StartsWith("#"))
                return "";
            int n1 = ARequest.IndexOf(',');
            if (n1 <= 0)
                return "";
            String Source = ARequest.Substring(1,n1-1);
            String Line1 = ARequest.Substring(n1+1, ARequest.Length-n1-2);
            n1 = Line1.IndexOf(':');
            String Cmd, Line2;

            if (n1 <= 0)
            {
                Cmd = Line1;
                Line2 = "";
            }
            else
            {
                Cmd = Line1.Substring(0, n1);
                Line2 = Line1.Substring(n1 + 1, Line1.Length - n1 - 1);
            }

            string Header = "#" + Source + ",";

            if (Source == "255") // MAGENTA BOX
            {
                if (Cmd == "HEART BEAT" || Cmd == "HB") return Header + "HB" + "\r";
                if (Cmd == "VERSION" || Cmd == "VER") return Header + "VERSION:1.0.0" + "\r";
                if (Cmd == "TYPE" || Cmd == "TYP") return Header + "TYPE:" + MyGlobal.SearchStringDefinition("MAGENTA_BOX_TYPE") + "\r";
                if (Cmd == "FEATURES" || Cmd == "FTRS") return Header + "FTRS:" + MyGlobal.SearchStringDefinition("MAGENTA_BOX_FEATURES") + "\r"; 
                if (Cmd == "OWNER" || Cmd == "OWN") return Header + "OWNER:ALMERIA" + "\r";
                if (Cmd == "CREATOR" || Cmd == "CRE") return Header + "CREATOR:CREATOR:JOHN DOE" + "\r";
                if (Cmd == "COPYRIGHT" || Cmd == "COPY") return Header + "COPYRIGHT:2015-21 BY ALMERIA AND JOHN DOE WWW.VENDOR.EXAMPLE" + "\r";
                if (Cmd == "SERIAL NUMBER" || Cmd == "SN") return Header + "SN:" + MyGlobal.SearchStringDefinition("MAGENTA_BOX_SN") + "\r";
                if (Cmd == "SET BOX NAME" || Cmd == "SETBOXNAME") { MyGlobal.SetStringDefinition("MAGENTA_BOX_NAME", Line2); return Header + "OK" + "\r"; } 
                if (Cmd == "BOX NAME" || Cmd == "BOXNAME") return Header + "BOXNAME:" + MyGlobal.SearchStringDefinition("MAGENTA_BOX_NAME") + "\r";
                if (Cmd == "INTERNAL STATUS" || Cmd == "INTSTAT") return Header + "INTSTAT:I2C1:0,I2C2:0" + "\r";
                if (Cmd == "GET DIP" || Cmd == "GDIP") return Header + "GDIP:0,0x00" + "\r";
                if (Cmd == "RESET" || Cmd == "RST") return Header + "OK" + "\r";
                if (Cmd == "FACTORY RESET" || Cmd == "FRST") return Header + "OK" + "\r";
                if (Cmd == "WATCHDOG" || Cmd == "WD") {Log (Line2); return Header + "OK" + "\r";}
                if (Cmd == "GET RTC" || Cmd == "GRTC")
                {
                    DateTime RTC = DateTime.Now;
                    String WD;

                    switch (RTC.DayOfWeek)
                    {
                        default: WD = "???"; break;
                        case DayOfWeek.Sunday: WD = "SUN"; break;
                        case DayOfWeek.Monday: WD = "MON"; break;
                        case DayOfWeek.Tuesday: WD = "TUE"; break;
                        case DayOfWeek.Wednesday: WD = "WED"; break;
                        case DayOfWeek.Thursday: WD = "THU"; break;
                        case DayOfWeek.Friday: WD = "FRI"; break;
                        case DayOfWeek.Saturday: WD = "SAT"; break;
                    }
                    int Year = (int)RTC.Year-2000;
                    String Rs = "GRTC:YMD," + Year.ToString() + "," + RTC.Month.ToString() + "," + RTC.Day.ToString()
                       + ",HMS," + RTC.Hour.ToString() + "," + RTC.Minute.ToString() + "," + RTC.Second.ToString()
                        + "," + WD+ ",DOK,1,TOK,1";
                    return Header + Rs + "\r";
                }
                if (Cmd == "GET UTC" || Cmd == "GUTC")
                {
                    DateTime RTC = DateTime.UtcNow;
                    String WD;

                    switch (RTC.DayOfWeek)
                    {
                        default: WD = "???"; break;
                        case DayOfWeek.Sunday: WD = "SUN"; break;
                        case DayOfWeek.Monday: WD = "MON"; break;
                        case DayOfWeek.Tuesday: WD = "TUE"; break;
                        case DayOfWeek.Wednesday: WD = "WED"; break;
                        case DayOfWeek.Thursday: WD = "THU"; break;
                        case DayOfWeek.Friday: WD = "FRI"; break;
                        case DayOfWeek.Saturday: WD = "SAT"; break;
                    }
                    int Year = (int)RTC.Year - 2000;
                    String Rs = "GRTC:YMD," + Year.ToString() + "," + RTC.Month.ToString() + "," + RTC.Day.ToString()
                       + ",HMS," + RTC.Hour.ToString() + "," + RTC.Minute.ToString() + "," + RTC.Second.ToString()
                        + "," + WD + ",DOK,1,TOK,1";
                    return Header + Rs + "\r";
                }
                if (Cmd == "SET UTC" || Cmd == "SRTC")
                {
                    return Header + "OK" + "\r";
                }
                if (Cmd == "SET LED1 OFF" || Cmd == "SL1OFF") return Header + "OK" + "\r";
                if (Cmd == "SET LED1 ON" || Cmd == "SL1ON") return Header + "OK" + "\r";
                if (Cmd == "SET LED1 INVERT" || Cmd == "SL1INV") return Header + "OK" + "\r";
                if (Cmd == "SET LED1 PULSE" || Cmd == "SL1PULSE") return Header + "OK" + "\r";
                if (Cmd == "SET LED1 BLINK" || Cmd == "SL1BLINK") return Header + "OK" + "\r";
                if (Cmd == "SET LED1 FLASH" || Cmd == "SL1FLASH") return Header + "OK" + "\r";
                if (Cmd == "SET LED2 OFF" || Cmd == "SL2OFF") return Header + "OK" + "\r";
                if (Cmd == "SET LED2 ON" || Cmd == "SL2ON") return Header + "OK" + "\r";
                if (Cmd == "SET LED2 INVERT" || Cmd == "SL2INV") return Header + "OK" + "\r";
                if (Cmd == "SET LED2 PULSE" || Cmd == "SL2PULSE") return Header + "OK" + "\r";
                if (Cmd == "SET LED2 BLINK" || Cmd == "SL2BLINK") return Header + "OK" + "\r";
                if (Cmd == "SET LED2 FLASH" || Cmd == "SL2FLASH") return Header + "OK" + "\r";
                if (Cmd == "SET LED3 OFF" || Cmd == "SL3OFF") return Header + "OK" + "\r";
                if (Cmd == "SET LED3 ON" || Cmd == "SL3ON") return Header + "OK" + "\r";
                if (Cmd == "SET LED3 INVERT" || Cmd == "SL3INV") return Header + "OK" + "\r";
                if (Cmd == "SET LED3 PULSE" || Cmd == "SL3PULSE") return Header + "OK" + "\r";
                if (Cmd == "SET LED3 BLINK" || Cmd == "SL3BLINK") return Header + "OK" + "\r";
                if (Cmd == "SET LED3 FLASH" || Cmd == "SL3FLASH") return Header + "OK" + "\r";
                if (Cmd == "SET LED4 OFF" || Cmd == "SL4OFF") return Header + "OK" + "\r";
                if (Cmd == "SET LED4 ON" || Cmd == "SL4ON") return Header + "OK" + "\r";
                if (Cmd == "SET LED4 INVERT" || Cmd == "SL4INV") return Header + "OK" + "\r";
                if (Cmd == "SET LED4 PULSE" || Cmd == "SL4PULSE") return Header + "OK" + "\r";
                if (Cmd == "SET LED4 BLINK" || Cmd == "SL4BLINK") return Header + "OK" + "\r";
                if (Cmd == "SET LED4 FLASH" || Cmd == "SL4FLASH") return Header + "OK" + "\r";
                if (Cmd == "GET DIS" || Cmd == "GDIS")
                {
                    double _r = MyGlobal.SearchDblDefinition("MAGENTA_BOX_DIS");
                    Int64 r = (Int64)_r;
                    String s1 = r.ToString("0"); s1 = s1.Replace(',', '.');
                    String s2 = "0x" + r.ToString("X");
                    return Header + "GDIS:" + s1 + "," + s2 + "\r"; 
                }
                return Header + "ERR:" + Line1 + "\r";
            }
            int n;
            int.TryParse(Source, out n);
            if (n >= 1 && n <= 16)
            {
                if (Cmd == "TYPE" || Cmd == "TYP") return Header + "TYPE:ALMERIA-RS-ID1" + "\r";
                if (Cmd == "GET TEMPERATURES" || Cmd == "GTEMPS")
                {
                    double stu; string s1, s2;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_TEMP_CUR_S1");
                    s1 = stu.ToString("0.00"); s1 = s1.Replace(',', '.');
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_TEMP_CUR_S2");
                    s2 = stu.ToString("0.00"); s2 = s2.Replace(',', '.');
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_TEMP_CUR_S12");
                    return Header + "GTEMPS:" + s1 + "," + s2 + "," +  stu.ToString("0.00").Replace(',', '.') + "\r";
                }
                if (Cmd == "GET AVERAGE TEMPERATURES" || Cmd == "GAVGTEMPS")
                {
                    double stu; string s1, s2;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_TEMP_AVG_S1");
                    s1 = stu.ToString("0.00"); s1 = s1.Replace(',', '.');
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_TEMP_AVG_S2");
                    s2 = stu.ToString("0.00"); s2 = s2.Replace(',', '.');
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_TEMP_AVG_S12");
                    return Header + "GAVGTEMPS:" + s1 + "," + s2 + "," +  stu.ToString("0.00").Replace(',', '.') + "\r";
                }
                if (Cmd == "GET HUMIDITIES" || Cmd == "GHUMS")
                {
                    double stu; string s1, s2;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_HUM_REL_CUR");
                    s1 = stu.ToString("0.00"); s1 = s1.Replace(',', '.');
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_HUM_ABS_CUR");
                    s2 = stu.ToString("0.000"); s2 = s2.Replace(',', '.');
                    return Header + "GHUMS:" + s1 + "," + s2 + "\r";

                }
                if (Cmd == "GET AVERAGE HUMIDITIES" || Cmd == "GAVGHUMS")
                {
                    double stu; string s1, s2;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_HUM_REL_AVG");
                    s1 = stu.ToString("0.00"); s1 = s1.Replace(',', '.');
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_HUM_ABS_AVG");
                    s2 = stu.ToString("0.000"); s2 = s2.Replace(',', '.');
                    return Header + "GAVGHUMS:" + s1 + "," + s2 + "\r";
                }
                if (Cmd == "GET DEW POINT" || Cmd == "GDWP")
                {
                    double stu; string s1;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_DEWPOINT_CUR");
                    s1 = stu.ToString("0.00"); s1 = s1.Replace(',', '.');
                    return Header + "GDWP:" + s1 + "\r"; 
                }
                if (Cmd == "GET AVERAGE DEW POINT" || Cmd == "GAVGDWP")
                {
                    double stu; string s1;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_DEWPOINT_AVG");
                    s1 = stu.ToString("0.00"); s1 = s1.Replace(',', '.');
                    return Header + "GAVGDWP:" + s1 + "\r"; 
                }
                if (Cmd == "GET AIR QUALITY SCORE" || Cmd == "GAQS")
                {
                    double stu; string s1;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_AIRQUALITY_SCORE_CUR");
                    s1 = stu.ToString("0.00"); s1 = s1.Replace(',', '.');
                    return Header + "GAQS:" + s1 + "\r";
                }
                if (Cmd == "GET AVERAGE AIR QUALITY SCORE" || Cmd == "GAVGAQS")
                {
                    double stu; string s1;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_AIRQUALITY_SCORE_AVG");
                    s1 = stu.ToString("0.00"); s1 = s1.Replace(',', '.');
                    return Header + "GAVGAQS:" + s1 + "\r";
                }
                if (Cmd == "GET AIR PRESSURE" || Cmd == "GAIRP")
                {
                    double stu; string s;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_AIR_PRESSURE_CUR");
                    s = stu.ToString("0.00"); s = s.Replace(',', '.');
                    return Header + "GAIRP:" + s + "\r";
                }
                if (Cmd == "GET AVERAGE AIR PRESSURE" || Cmd == "GAVGAIRP")
                {
                    double stu; string s;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_AIR_PRESSURE_AVG");
                    s = stu.ToString("0.00"); s = s.Replace(',', '.');
                    return Header + "GAVGAIRP:" + s + "\r";
                }
                if (Cmd == "GET ALTITUDE" || Cmd == "GALT")
                {
                    double stu; string s;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_ALTITUDE_CUR");
                    s = stu.ToString("0.0"); s = s.Replace(',', '.');
                    return Header + "GALT:" + s + "\r";
                }
                if (Cmd == "GET AVERAGE ALTITUDE" || Cmd == "GAVGALT")
                {
                    double stu; string s;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_ALTITUDE_AVG");
                    s = stu.ToString("0.0"); s = s.Replace(',', '.');
                    return Header + "GAVGALT:" + s + "\r";
                }
                if (Cmd == "GET GAS RESISTANCE" || Cmd == "GGASR")
                {
                    double stu; string s;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_GAS_RESISTANCE_CUR");
                    s = stu.ToString("0.0"); s = s.Replace(',', '.');
                    return Header + "GGASR:" + s + "\r";
                }
                if (Cmd == "GET AVERAGE GAS RESISTANCE" || Cmd == "GAVGGASR")
                {
                    double stu; string s;
                    stu = MyGlobal.SearchDblDefinition("MAGENTA_RS" + n.ToString() + "_GAS_RESISTANCE_AVG");
                    s = stu.ToString("0.0"); s = s.Replace(',', '.');
                    return Header + "GAVGGASR:" + s + "\r";
                }
                if (Cmd == "GET SENSOR STATUS" || Cmd == "GSENSSTAT") return Header + "GSENSSTAT:0,0,0,0x00,0x00,0x00" + "\r";
                return Header + "ERR:" + Line1 + "\r";
            }
            return Header + "ERR:" + Line1 + "\r";
        }

        public void Log(string ALine)
        {
        }
    }
}
