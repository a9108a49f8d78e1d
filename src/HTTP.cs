/*
 * Sends queued HTTP GET requests to one endpoint from a background worker thread and keeps each
 * raw reply. Callers set the target with SetIP, queue paths with AddCommand or waits with
 * AddPause, and then call Start. ThreadProc takes one entry at a time under a lock on MyCmds, and
 * CmdSend turns it into request bytes. A state machine then connects, sends, polls for reply
 * bytes, decodes them and closes the socket.
 */
using System;
using System.IO;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Collections;


namespace WELDEREN
{

    public class HTTP
    {
        public string OrigLine;
        public string IP;
        public int Port;
        /// <summary>
        /// Worker state used by ThreadProc: 0 is idle or sending, 20 is collecting reply bytes, 30
        /// means the reply is done, and 10000 is error cleanup. Both 30 and 10000 return to 0.
        /// </summary>
        public int s;
        /// <summary>
        /// Ticks left in the reply window; it is set to 10 on each successful send and counted down
        /// in state 20.
        /// </summary>
        public int Pause;

        private Socket Skt;
        private IPEndPoint IPEnd;
        private Thread t;
        byte[] RX=new byte[2048];

        private int THREAD_INTERVALL=50;
        private byte[] TX;
        private int RXLength;
        private string MyIP;
        private int MyPort;

        private string rxmsg;

        private ArrayList MyCmds = new ArrayList();
        private HTTP_Commands MyCmd;

        private bool TxStart;

        public HTTP(string ALine)
        {
            OrigLine=ALine;
            Skt = null;
            IPEnd = null;
            t = null;
            s = 0;
            TxStart = false;
            // These are returned by GetIP and GetPort and used in the Host header until SetIP
            // replaces them; IPEnd stays null until then.
            MyIP = "127.0.0.255";
            MyPort = 502;

        }
        ~HTTP()
        {
            if (Skt != null)
            {
                Skt.Close();
                Skt = null;
            }
        }
        /// <summary>
        /// MyIP keeps the given text for the Host header, while Scanner parses it for the endpoint;
        /// if parsing fails, the endpoint uses numeric address 0.
        /// </summary>
        public void SetIP(string IP,int Port)
        {
            long IPAdresse = 0;
            Scanner Scan = new Scanner();
            Scan.Load(IP);
            MyIP = IP;
            MyPort = Port;
            if (Scan.ScanIP(ref IPAdresse) != true)  IPAdresse = 0;
            Scan = null;


            IPEnd = null;
            IPEnd = new IPEndPoint(IPAdresse, Port);
        }
        public string GetIP()
        {
            return (MyIP);
        }
        public int GetPort()
        {
            return (MyPort);
        }


        /// <summary>
        /// The while wraps the try, so an unexpected exception sets state 10000 and the loop
        /// resumes; only ThreadAbortException or clearing Running ends it.
        /// </summary>
        public void ThreadProc()
        {
            

            DateTime TimeWait = DateTime.Now;
            while (Running)
            try
            {
                while (Running)
                {
                    Thread.Sleep(THREAD_INTERVALL);
                    if (s == 30)
                    {
                        // Message nach aussen
                        rxmsg = Encoding.ASCII.GetString(RX, 0, RXLength);
                        Skt.Shutdown(SocketShutdown.Both);
                        Skt.Close();
                        s = 0;
                        continue;
                    }
                    if (s == 10000)
                    {
                        if (Skt != null)
                        {
                            try
                            {
                                Skt.Shutdown(SocketShutdown.Both);
                                Skt.Close();
                            }
                            catch (ThreadAbortException) { return; }
                            catch { }

                            Skt = null;
                        }
                        s = 0;
                        continue;
                    }
                    // Statusmaschine

                    // Wenn nichts zu tun ist
                    if (s==0)
                    {
                        // Wenn zu versenden oder lies
                        if (MyCmds.Count >= 1)
                        {
                            // A pause entry sets TimeWait, and later entries stay queued until
                            // that time passes; one entry is taken per idle tick. Example:
                            // AddPause(5) followed by AddCommand sends the command about 5 seconds
                            // after the pause is dequeued.
                            if (DateTime.Now > TimeWait) lock (MyCmds)
                            {
                                MyCmd = (HTTP_Commands)MyCmds[0];
                                MyCmds.RemoveAt(0);
                                if (MyCmd.Command == "<ALMERIA_PAUSE>")
                                {
                                    TimeWait = DateTime.Now.AddSeconds(MyCmd.Sekunden);
                                }
                                else
                                {
                                    // CmdSend only prepares TX and sets TxStart, so the connection
                                    // below is made on this same tick.
                                    CmdSend(MyCmd.Command);
                                }
                            }
                        }

                        // Client senden
                        if (TxStart)
                        {
                            TxStart = false;

                            Skt = null;
                            try
                            {
                                // A new connection is made for each request; a connect or send
                                // failure sets state 10000, and the socket is closed on a later
                                // tick.
                                Skt = new Socket(IPEnd.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                                // Verbindung aufbauen

                                Skt.Connect(IPEnd);
                            }
                            catch (ThreadAbortException) { return; }
                            catch (Exception) { s = 10000; }

                            // Daten senden
                            try
                            {
                                // A partial send counts as a failure.
                                if (Skt.Send(TX, 0, TX.Length, SocketFlags.None) != TX.Length) s = 10000;
                                else
                                {
                                    RXLength = 0;
                                    s = 20;
                                    Pause = 10;
                                }
                            }
                            catch (ThreadAbortException) { return; }
                            catch { s = 10000; }
                        }
                    }
                    // Antwortdaten auslesen
                    else if (s == 20)
                    {
                        // Appends everything currently buffered at RXLength until Available
                        // reports 0, so one tick can read several chunks.
                        while (true)
                        {
                            int ia;
                            try
                            {
                                ia = Skt.Available;
                            }
                            catch (ThreadAbortException) { return; }
                            catch { s = 10000; break; }

                            if (ia > 0)
                            {
                                try
                                {
                                    RXLength += Skt.Receive(RX, RXLength, ia, SocketFlags.None);
                                }
                                catch (ThreadAbortException) { return; }
                                catch { s = 10000; break; }

                            }
                            else break;
                        }

                        // Wenn Pause aktiv ist, dann warten
                        Pause--;
                        // The reply is not checked for completeness: it is whatever arrived in the
                        // window. Example: Pause 10 with the 50 ms sleep gives about 500 ms after
                        // the send.
                        if (Pause <= 0)
                        {
                            s = 30;
                        }
                    }
                }
            }
            catch (ThreadAbortException) { return; }
            catch { s = 10000; }
        }

        /// <summary>
        /// Volatile, so the worker sees Stop clearing it.
        /// </summary>
        protected volatile bool running;

        public bool Running
        {
            get
            {
                return running;
            }

            set
            {
                running = value;
            }
        }

        public void Start()
        {
            Running = true;
            t = new Thread(new ThreadStart(this.ThreadProc));
            // Background, so it does not keep the process alive.
            t.IsBackground = true;

            t.Start();
        }

        public void Stop()
        {
            if (!Running)   return;
            Running = false;

            t.Join();
        }




        

 
        /// <summary>
        /// Request text: a GET line with the given path, fixed browser-style headers and a Host
        /// header from MyIP and MyPort, then two blank lines and a NUL character, all of which are
        /// sent.
        /// </summary>
        string  MakeCmd(string ACmd)
        {
            // Übertragung
            string s0= "GET " + ACmd + " HTTP/1.1\r\n";
            s0=s0+"Accept: image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*\r\n";
            s0=s0+"Accept-Language: de-at\r\n";
            s0=s0+"UA-CPU: x86\r\n";
            s0=s0+"User-Agent: Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)\r\n";
            s0=s0+"Host: " + MyIP.ToString() + ":" + MyPort.ToString() + "\r\n";
            s0=s0+"Connection: Keep-Alive\r\n";
            s0=s0+"\r\n";
			s0=s0+"\r\n";
			s0=s0+"\x00";
                
				
			
            return (s0);
        }


        public void CmdSend(string ACommand)
        {
            
            string    s0 = MakeCmd(ACommand);
			// ASCII encoding turns non-ASCII characters in the path into '?'.
			TX = Encoding.ASCII.GetBytes(s0);

            TxStart = true;
        }

        public void AddCommand(string ACommand)
        {
            // Same lock the worker takes before removing entries, so adds and removals do not
            // interleave.
            lock (MyCmds)
            {
            this.MyCmd.Command = ACommand;
            MyCmds.Add(MyCmd);
            }
        }
        public void AddPause(int Sekunden)
        {
            lock (MyCmds)
            {
            // The marker tells ThreadProc to wait Sekunden seconds instead of sending.
            this.MyCmd.Command = "<ALMERIA_PAUSE>";
            this.MyCmd.Sekunden = Sekunden;
            MyCmds.Add(MyCmd);
            }
        }

    }
}
