/*
 * Serves login sessions over TCP. Start loads the user list and runs Execute on a background
 * thread. Execute polls the listener every THREAD_TIME ms, gives each new connection the first
 * free slot, and collects its bytes until a chunk ends in a zero byte. HandleRequest then answers
 * for that slot, and the reply goes back with a zero byte appended. The slot index ties the socket
 * to SessionUser and SessionTouch, which only the worker thread touches after Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WELDEREN
{
    /// <summary>
    /// The user server (USERTCP_SERVER): the users come from STDPATH's ALMERIA_USERS.CFG, one
    /// Name;Rights;MD5Password;LogoffTime a line. Each connection is a session with its own user and
    /// the time of its last touch. Requests and answers are ASCII ending in a zero byte, as in
    /// TextServer: ALMERIA:USER:LOGIN:name:md5, TOUCH, LOGOFF give OK or ERR, GET gives
    /// USER:NAME:"name"|USER:RIGHTS:"rights".
    /// </summary>
    public class UserServer
    {
        /// <summary>
        /// MAX_TIMEOUT / THREAD_TIME gives 500 polls; at 100 ms a poll, about 50 s without data
        /// closes a connection.
        /// </summary>
        private const int MAX_TIMEOUT = 50000;
        private const int THREAD_TIME = 100;
        /// <summary>
        /// When every slot is taken, a new connection is closed at once.
        /// </summary>
        private const int MAXCONNECTIONS = 512;

        public string OrigLine;
        private Thread t;
        private int MyPort;
        private Global MyGlobal;
        private List<UserDefiniton> MyUsers = new List<UserDefiniton>();
        private UserDefiniton[] SessionUser = new UserDefiniton[MAXCONNECTIONS];
        /// <summary>
        /// This is not reset when a slot is reused. A fresh UserDefiniton has LogoffTime 0, so the
        /// expiry check stays off until a login sets both arrays.
        /// </summary>
        private DateTime[] SessionTouch = new DateTime[MAXCONNECTIONS];

        protected volatile bool running;

        public UserServer(Global AGlobal, String ALine)
        {
            OrigLine = ALine;
            MyGlobal = AGlobal;
        }

        /// <summary>The server listens on every address, as TextServer does; AIP is not used.</summary>
        public void SetIP(string AIP, int APort)
        {
            MyPort = APort;
        }

        public void Start()
        {
            LoadUsers();
            running = true;
            t = new Thread(Execute);
            t.IsBackground = true;
            t.Start();
        }

        public void Stop()
        {
            // A second Stop, or a Stop before Start, returns here. Join waits until Execute leaves
            // its loop and has closed the listener and all sockets.
            if (!running) return;
            running = false;
            t.Join();
        }

        /// <summary>
        /// The rights may hold ';' as well: they are all fields between the name and the last two.
        /// </summary>
        private void LoadUsers()
        {
            // STDPATH is concatenated directly, so it must end with a path separator.
            string FileName = MyGlobal.STDPATH + "ALMERIA_USERS.CFG";
            MyUsers.Clear();
            // Without the file the list stays empty and every LOGIN answers ERR.
            if (!File.Exists(FileName)) return;
            foreach (string ALine in File.ReadAllLines(FileName))
            {
                string[] f = ALine.Split(';');
                UserDefiniton u;
                // For example, "anna;READ;WRITE;ABC1;300" gives five fields: name anna, rights
                // "READ;WRITE" (Join from index 1 for 2 fields), hash ABC1 and logoff 300 s. Lines
                // with fewer than four fields, or a non-integer last field, are skipped.
                if (f.Length < 4 || !int.TryParse(f[f.Length - 1].Trim(), out u.LogoffTime)) continue;
                u.Name = f[0].Trim();
                u.Rights = String.Join(";", f, 1, f.Length - 3).Trim();
                // The hash is upper-cased here and in HandleRequest, so hex case does not matter.
                u.MD5Password = f[f.Length - 2].Trim().ToUpper();
                MyUsers.Add(u);
            }
        }

        public void Execute()
        {
            Socket[] s = new Socket[MAXCONNECTIONS];
            string[] line = new string[MAXCONNECTIONS];
            int[] RecvTimeout = new int[MAXCONNECTIONS];
            Byte[] bytes = new byte[2000];
            int n, k;

            TcpListener server = new TcpListener(IPAddress.Any, MyPort);
            server.Start();
            while (running)
            {
                Thread.Sleep(THREAD_TIME);
                // Pending is checked so that AcceptSocket never blocks the loop. At most one
                // connection is accepted per pass.
                if (server.Pending())
                {
                    Socket NEW = server.AcceptSocket();
                    for (n = 0; n < MAXCONNECTIONS && s[n] != null; n++) ;
                    if (n < MAXCONNECTIONS)
                    {
                        s[n] = NEW;
                        line[n] = "";
                        SessionUser[n] = new UserDefiniton();
                        // Each new session starts with no user logged in.
                        RecvTimeout[n] = MAX_TIMEOUT / THREAD_TIME;
                    }
                    else
                        NEW.Close();
                }
                for (n = 0; n < MAXCONNECTIONS; n++)
                {
                    if (s[n] == null) continue;
                    try
                    {
                        if (s[n].Available > 0)
                        {
                            // Any received data restarts the idle countdown.
                            RecvTimeout[n] = MAX_TIMEOUT / THREAD_TIME;
                            k = s[n].Receive(bytes, 0, bytes.Length, SocketFlags.None);
                            line[n] += Encoding.ASCII.GetString(bytes, 0, k);
                            if (k > 0 && bytes[k - 1] == 0)
                            {
                                // Zeros and line ends are trimmed before the request is matched.
                                string answer = HandleRequest(n, line[n].TrimEnd('\0', '\r', '\n'));
                                line[n] = "";
                                k = Encoding.ASCII.GetBytes(answer, 0, answer.Length, bytes, 0);
                                bytes[k++] = 0;
                                s[n].Send(bytes, k, SocketFlags.None);
                            }
                        }
                        else if (--RecvTimeout[n] == 0)
                        {
                            // An idle connection is closed. Its SessionUser entry stays until
                            // accept resets the slot.
                            s[n].Close();
                            s[n] = null;
                        }
                    }
                    catch (SocketException)
                    {
                        // A socket error drops the connection the same way an idle timeout does.
                        s[n].Close();
                        s[n] = null;
                    }
                }
            }
            server.Stop();
            foreach (Socket x in s) if (x != null) x.Close();
        }

        private String HandleRequest(int ASession, String ARequest)
        {
            // A user whose logoff time has run out since the last touch is logged off.
            if (SessionUser[ASession].LogoffTime > 0 && DateTime.Now > SessionTouch[ASession].AddSeconds(SessionUser[ASession].LogoffTime))
                SessionUser[ASession] = new UserDefiniton();

            if (ARequest.StartsWith("ALMERIA:USER:LOGIN:"))
            {
                // 19 is the length of "ALMERIA:USER:LOGIN:". LastIndexOf lets the name contain
                // ':'. For example, "anna:abc" gives p = 4, name "anna" and hash "ABC".
                string l = ARequest.Substring(19);
                int p = l.LastIndexOf(':');
                // The session is logged off first, so a failed LOGIN leaves no user.
                SessionUser[ASession] = new UserDefiniton();
                if (p < 0) return "ERR";
                foreach (UserDefiniton u in MyUsers)
                {
                    if (u.Name == l.Substring(0, p) && u.MD5Password == l.Substring(p + 1).ToUpper())
                    {
                        // The matched user's LogoffTime now governs expiry of this session.
                        SessionUser[ASession] = u;
                        SessionTouch[ASession] = DateTime.Now;
                        return "OK";
                    }
                }
                return "ERR";
            }
            if (ARequest == "ALMERIA:USER:TOUCH")
            {
                // TOUCH answers OK even when no user is logged in.
                SessionTouch[ASession] = DateTime.Now;
                return "OK";
            }
            if (ARequest == "ALMERIA:USER:LOGOFF")
            {
                SessionUser[ASession] = new UserDefiniton();
                return "OK";
            }
            if (ARequest == "ALMERIA:USER:GET")
                return "USER:NAME:\"" + SessionUser[ASession].Name + "\"|USER:RIGHTS:\"" + SessionUser[ASession].Rights + "\"";
            return "ERR";
        }
    }
}
