using System;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Threading;

namespace WELDEREN
    {
    public class SWFPolicyServer
        {

        private const int MAX_TIMEOUT = 50000;
        private const int THREAD_TIME = 150;
        public void SetIP(string AIP, int APort)
            {
            MyIP = AIP;
            MyPort = APort;
            }
            
        public bool Running
            {
            get { return running; }
            set { running = value; }
            }

        public string OrigLine;
        Thread t;
        int MyPort;
        private String MyIP;
        private int MyConnections;
        private Global MyGlobal;
        private bool MyUniCode;
        protected volatile bool running;

        public void Start()
            {
            Running = true;
            t = new Thread(new ThreadStart(Execute));
            t.IsBackground = true;
            t.Start();
            }
 
        public void Stop()
            {
            if(!Running) return;
            Running = false;
            t.Join();
            }

        public SWFPolicyServer(Global AGlobal, bool ItsUniCode, string ALine)
            {
            // Constructor
            OrigLine = ALine;
            MyGlobal = AGlobal;
            MyUniCode = ItsUniCode;
            }

        uint[] TP = new uint[100];

        public int GetConnections()
            {
            return MyConnections;
            }

        public void Execute()
            {

            Socket LocalSocket;
            int i;
            const int SETTINGS_SIZE = 512;
            int Read;
            Socket[] ClientSocket = new Socket[SETTINGS_SIZE];
            string[] Request = new string[SETTINGS_SIZE];
            string Response;
            Byte[] Bytes = new Byte[2000];
            int[] Timeout = new int[SETTINGS_SIZE];
            int Count;
            long Req, Res;

            Req = 0;

            Scanner MyScanner = new Scanner();
            MyScanner.Load(MyIP);
            if (MyScanner.ScanIP(ref Req) == false) Req = 0;

            MyConnections = 0;
            for (i = 0; i < SETTINGS_SIZE; i++)
                {
                ClientSocket[i] = null;
                Timeout[i] = 0;
                Request[i] = "";
                }
            IPAddress MyAddress = new IPAddress(Req);
            TcpListener MyListener = new TcpListener(MyAddress, MyPort);
            MyListener.Start();
            try
                {		
                while(Running)
                    {

                    Thread.Sleep(THREAD_TIME);

                    if (MyListener.Pending()) // is there a new request?
                        {
                        LocalSocket = MyListener.AcceptSocket(); // copy to local socket

                        for (i = 0; i < SETTINGS_SIZE; i++) {if (ClientSocket[i] == null) break;}
                        if (i < SETTINGS_SIZE) // place connection in free socket
                            {
                            ClientSocket[i] = LocalSocket;
                            ClientSocket[i].Blocking = true;
                            Timeout[i] = 333;
                            }
                        else // reject connection only if socket is full			
                            {
                            // No more space...
                            LocalSocket.Shutdown(SocketShutdown.Both);
                            LocalSocket.Close();
                            LocalSocket=null;
                            }
                        }
				
                    Count = 0;
                    for (i = 0; i < ClientSocket.Length; i++) // process all open connections in socket
                        {
                        if (ClientSocket[i] != null)
                            {
                            Count++;

                            // Check for timeouts
                            if (Timeout[i] > 0)
                                {
                                Timeout[i]--;
                                if (Timeout[i] == 0)
                                    {
                                    try
                                        {							
                                        ClientSocket[i].Shutdown(SocketShutdown.Both);
                                        ClientSocket[i].Close();
                                        ClientSocket[i]=null;
                                        }
                                    catch(ThreadAbortException )
                                        {
                                        return;
                                        }
                                    catch(Exception) { }
                                    }
                                }
                            }

                        MyConnections = Count;

                        if (ClientSocket[i] != null)
                            {
                            try 
                                {
                                if (ClientSocket[i].Available > 0) // check if data is waiting...
                                    {
                                    Read = ClientSocket[i].Receive(Bytes, 0, Bytes.Length, SocketFlags.None); // read request
                                    if (Read > 0) 
                                        {
                                        if (MyUniCode)
                                            {
                                            Request[i] = Request[i] + System.Text.Encoding.Unicode.GetString(Bytes, 0, Read); // append when needed...

                                            if (Read > 1 && Bytes[Read-2] == 0 && Bytes[Read-1] == 0)
                                                {
                                                Response = HandleRequest(Request[i]); // handle request, and determine response				
                                                Request[i] ="";

                                                Res = System.Text.Encoding.Unicode.GetBytes(Response, 0, Response.Length, Bytes, 0); // copy response to output buffer
                                                Bytes[Res++] = 0; Bytes[Res++] = 0; // with terminator
                                                try {ClientSocket[i].Send(Bytes, (int)Res, SocketFlags.None);} // send answer
                                                catch(SocketException)
                                                    {
                                                    if (ClientSocket[i] != null)
                                                        {
                                                        ClientSocket[i].Close();
                                                        ClientSocket[i]=null;
                                                        }
                                                    ClientSocket[i] = null;
                                                    }
                                                }
                                            }
                                        else
                                            {
                                            Request[i] = Request[i] + System.Text.Encoding.ASCII.GetString(Bytes, 0, Read); // append when needed...

                                            if (Bytes[Read-1] == 0)
                                                {
                                                Response = HandleRequest(Request[i]); // handle request, and determine response				
                                                Request[i] ="";

                                                Res = System.Text.Encoding.ASCII.GetBytes(Response, 0, Response.Length, Bytes, 0); // copy response to output buffer
                                                Bytes[Res++] = 0; // with terminator
                                                try {ClientSocket[i].Send(Bytes, (int)Res, SocketFlags.None);} // send answer
                                                catch(SocketException)
                                                    {
                                                    if (ClientSocket[i] != null)
                                                        {
                                                        ClientSocket[i].Close();
                                                        ClientSocket[i]=null;
                                                        }
                                                    ClientSocket[i] = null;
                                                    }
                                                }
                                            }
                                        }
                                    Res = 0;
                                    Timeout[i] = 333; // keep alive in a while	
                                    }
                                } 
                            catch(SocketException)
                                {
                                if (ClientSocket[i] != null)
                                    {
                                    ClientSocket[i].Close();
                                    ClientSocket[i]=null;
                                    }
                                ClientSocket[i] = null;
                                }
                            }

                        }
                    }

                MyListener.Stop();
                }
            catch(ThreadAbortException )
                {
                // Suppress My Message...
                }
            return;
            }
	
        private string HandleRequest(String ARequest)
            {
            if (ARequest.Length > 0)
                {
                if ((ARequest.Substring(ARequest.Length-1, 1) == "\n") || // LF
                    (ARequest.Substring(ARequest.Length-1, 1) == "\r") || // CR
                    (ARequest.Substring(ARequest.Length-1, 1) == "\0")) // NUL
                    {ARequest = ARequest.Substring(0, ARequest.Length-1);}
                 }
            if (ARequest.Length > 0)
                {
                if ((ARequest.Substring(ARequest.Length-1, 1) == "\n") || // LF
                    (ARequest.Substring(ARequest.Length-1, 1) == "\r") || // CR
                    (ARequest.Substring(ARequest.Length-1, 1) == "\0")) // NUL
                    {ARequest = ARequest.Substring(0, ARequest.Length-1);}
                }

            String Response = "<?xml version=\"1.0\"?>\r"+
                        "<!DOCTYPE cross-domain-policy SYSTEM \"/xml/dtds/cross-domain-policy.dtd\">\r" +
                        "<cross-domain-policy>\r" +
                        "<site-control permitted-cross-domain-policies=\"master-only\"/>\r" +
                        "<allow-access-from domain=\"*\" to-ports=\"*\" />\r" +
                        "</cross-domain-policy>\r";
            return Response;
            }

        }
    }
