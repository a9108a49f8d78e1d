using System;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WELDEREN
{
    /// <summary>
    /// The user client (USERTCP_CLIENT) of a UserServer. Its worker, a state machine on s as in
    /// TextSocket (0 connects, 10 sends the next command of the FIFO, 20 waits for the reply,
    /// 10000/10010 drop the socket and wait before reconnecting), asks ALMERIA:USER:GET every
    /// MyInterval ms and keeps the answer, so that the UI thread reads the user without waiting.
    /// </summary>
    public class UserClientSocket
    {
        byte[] TX = new byte[5000];
        byte[] RX = new byte[5000];

        public string OrigLine;
        private int MyInterval;
        private string MyIP;
        private int MyPort;
        private Socket Skt;
        private Thread t;
        private int s;
        private int MySpeed = 50;

        private ArrayList MyTxCmds = new ArrayList();
        private object mut = new object();
        // Name is null until the first answer, "" when no user is logged in.
        private UserDefiniton MyUser;

        protected volatile bool running;

        public UserClientSocket(Global AGlobal, int AInterval, string ALine)
        {
            MyInterval = AInterval;
            OrigLine = ALine;
        }

        public void SetIP(string AIP, int APort)
        {
            MyIP = AIP;
            MyPort = APort;
        }

        public void Start()
        {
            running = true;
            t = new Thread(new ThreadStart(ThreadProc));
            t.IsBackground = true;
            t.Name = "USERTCP:" + MyIP + "," + MyPort;
            t.Start();
        }

        /// <summary>
        /// Only clears the flag. The worker finishes its current pass and closes its socket.
        /// </summary>
        public void Stop()
        {
            running = false;
        }

        public void AddTxCommand(string ACommand)
        {
            User_Tx_Commands msg;

            msg.Command = ACommand;
            msg.TimeStamp = DateTime.Now;
            lock (mut)
            {
                MyTxCmds.Add(msg);
            }
        }

        public string GetUserName()
        {
            lock (mut) return MyUser.Name;
        }

        public bool HasRight(string ARight)
        {
            lock (mut)
            {
                if (String.IsNullOrEmpty(MyUser.Name) || MyUser.Rights == null) return false;
                foreach (string r in MyUser.Rights.Split(',', ';'))
                    if (r.Trim() == ARight.Trim()) return true;
            }
            return false;
        }

        public void ThreadProc()
        {
            // The first GET goes out one interval after the start, so that a LOGIN of the INIT
            // lines is answered first.
            DateTime NextGet = DateTime.Now.AddMilliseconds(MyInterval);
            string rxmsg = "";
            int i, Pause = 0;
            User_Tx_Commands TxCmd;

            while (running)
            {
                try
                {
                    Thread.Sleep(MySpeed);
                    switch (s)
                    {
                        case 0:
                            Skt = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                            Skt.Connect(MyIP, MyPort);
                            s = 10;
                            break;

                        case 10:
                            if (DateTime.Now >= NextGet)
                            {
                                AddTxCommand("ALMERIA:USER:GET");
                                NextGet = DateTime.Now.AddMilliseconds(MyInterval);
                            }
                            if (MyTxCmds.Count == 0) break;
                            lock (mut)
                            {
                                TxCmd = (User_Tx_Commands)MyTxCmds[0];
                                MyTxCmds.RemoveAt(0);
                            }
                            i = Encoding.ASCII.GetBytes(TxCmd.Command, 0, TxCmd.Command.Length, TX, 0);
                            TX[i++] = 0;
                            rxmsg = "";
                            Skt.Send(TX, i, SocketFlags.None);
                            s = 20;
                            Pause = 1000 / MySpeed;
                            break;

                        case 20:
                            if (Skt.Available != 0)
                            {
                                i = Skt.Receive(RX);
                                rxmsg += Encoding.ASCII.GetString(RX, 0, i);
                                if (RX[i - 1] == 0)
                                {
                                    HandleReply(rxmsg);
                                    s = 10;
                                    break;
                                }
                            }
                            if (--Pause <= 0) s = 10;
                            break;

                        case 10000:
                            Pause = 10;
                            s = 10010;
                            break;

                        case 10010:
                            if (--Pause == 0) s = 0;
                            break;
                    }
                }
                catch (SocketException)
                {
                    if (Skt != null) Skt.Close();
                    Skt = null;
                    s = 10000;
                }
            }
            if (Skt != null) Skt.Close();
            Skt = null;
        }

        /// <summary>
        /// Reply grammar of TextSocket: "|"-separated items, each OK, ERR, NAME[:SUB]:value or
        /// NAME[:SUB]:"text". The GET answer's USER:NAME and USER:RIGHTS items are kept.
        /// </summary>
        private void HandleReply(string AReply)
        {
            Scanner sc = new Scanner();
            string Name = "", Sub = "", Text = "";
            double Value = 0;
            UserDefiniton u = new UserDefiniton();

            sc.Load(AReply);
            do
            {
                if (sc.ScanToken("OK") || sc.ScanToken("ERR")) continue;
                if (!sc.ScanName(ref Name) || !sc.ScanToken(":")) return;
                if (sc.ScanName1(ref Sub) && sc.ScanToken(":")) Name += ":" + Sub;
                if (sc.ScanText(ref Text))
                {
                    if (Name == "USER:NAME") u.Name = Text;
                    if (Name == "USER:RIGHTS") u.Rights = Text;
                }
                else if (!sc.ScanFloat(ref Value)) return;
            } while (sc.ScanToken("|"));
            if (u.Name != null) lock (mut) MyUser = u;
        }
    }
}
