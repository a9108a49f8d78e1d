using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace WELDEREN.Tests
{
    /// <summary>The network links of the scene file, each against a peer on loopback.</summary>
    public class NetTests
    {
        /// <summary>Runs a scene file of the given link lines, scene MAIN (with the given lines) and scene
        /// TWO until done(shown scene) holds, at most 20 s, then quits. Null when done held without error.</summary>
        static string Run(string links, string main, Func<Scene, bool> done)
        {
            string vis = links + "\nSCENE_START(\"MAIN\")\n TEMPLATE(\"BLANK.SCREEN\")\n" + main +
                "SCENE_END\nSCENE_START(\"TWO\")\n TEMPLATE(\"BLANK.SCREEN\")\nSCENE_END\n";
            DateTime end = DateTime.Now.AddSeconds(20);
            bool held = false;
            AppRun r = AppRun.Start(new[] { "PATH:" + AppRun.Dir("ALMERIA_SCENES.VIS", vis) }, (a, step) =>
            {
                Scene s = MainFrm.ActualScene;
                if (s != null && (held || (held = done(s)) || DateTime.Now > end)) { s.NextLink = "RESIEXITAPP"; s.Close(); }
            }, 40000);
            return r.Error != null ? r.Error.ToString() : held ? null : "not reached:\n" + r.Output;
        }

        static string Entry(string caption)
        {
            return " ENTRY_START(\"+\")\n  TYP(TEXT)\n  POS(10,10,300,40)\n  CAPTION(" + caption + ")\n ENTRY_END\n";
        }

        static bool Shows(Scene s, string text)
        {
            return s.Controls.OfType<ImageButton>().Any(b => b.Text == text);
        }

        /// <summary>A client socket to the program's server on port, once it listens.</summary>
        static Socket Connect(int port)
        {
            for (int i = 0; ; i++)
            {
                Socket c = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try { c.Connect(IPAddress.Loopback, port); c.ReceiveTimeout = 5000; return c; }
                catch (SocketException) { c.Close(); if (i > 100) throw; Thread.Sleep(100); }
            }
        }

        /// <summary>Sends the request (in two pieces when it holds a '~'), reads until the reply
        /// ends with end.</summary>
        static string Ask(Socket c, string request, string end)
        {
            foreach (string piece in request.Split('~')) { c.Send(Encoding.ASCII.GetBytes(piece)); Thread.Sleep(300); }
            string a = "";
            byte[] b = new byte[4096];
            while (!a.EndsWith(end)) { int n = c.Receive(b); if (n == 0) break; a += Encoding.ASCII.GetString(b, 0, n); }
            return a;
        }

        /// <summary>Runs a client on a thread of its own; its exception becomes its result.</summary>
        static Thread Client(int port, Action<Socket> talk, Action<string> fail)
        {
            Thread t = new Thread(() => { try { using (Socket c = Connect(port)) talk(c); } catch (Exception e) { fail(e.Message); } });
            t.Start();
            return t;
        }

        static byte[] Modbus(Socket c, params int[] pdu)
        {
            byte[] q = new byte[] { 0, 7, 0, 0, 0, (byte)(pdu.Length + 1), 1 }.Concat(pdu.Select(x => (byte)x)).ToArray();
            c.Send(q);
            byte[] b = new byte[260];
            return b.Take(c.Receive(b)).ToArray();
        }

        /// <summary>A stand-in of stubs/ run with python3: Port is the port it prints first, Log what it
        /// prints after.</summary>
        sealed class Peer : IDisposable
        {
            readonly Process p;
            readonly StringBuilder log = new StringBuilder();
            public int Port;

            public Peer(string script, string args = "")
            {
                string d = AppRun.Example + "..";
                p = Process.Start(new ProcessStartInfo("python3", "-u " + Path.Combine(d, "stubs", script) + " " + args) { UseShellExecute = false, RedirectStandardOutput = true });
                p.OutputDataReceived += (s, e) => { lock (log) { if (Port == 0) int.TryParse(e.Data, out Port); else log.AppendLine(e.Data); } };
                p.BeginOutputReadLine();
                for (int i = 0; i < 100 && Port == 0; i++) Thread.Sleep(50);
            }

            public string Log { get { lock (log) return log.ToString(); } }

            public void Dispose() { p.Kill(); p.WaitForExit(); }
        }

        [Fact]
        public void PolicyServer_AnswersARequestSentInTwoPieces_Once()
        {
            int port = AppRun.FreePort();
            string got = null;
            Thread t = Client(port, c =>
            {
                using (Socket gone = Connect(port))
                {
                    gone.LingerState = new LingerOption(true, 0);
                    gone.Send(Encoding.ASCII.GetBytes("<policy-file-request/>\0"));
                }
                Thread.Sleep(300);
                got = Ask(c, "<policy-file-~request/>\0", "\0");
                Thread.Sleep(500);
                byte[] b = new byte[4096];
                if (c.Available > 0) got += Encoding.ASCII.GetString(b, 0, c.Receive(b));
            }, e => got = e);
            Assert.Null(Run("SWFPOLICY(" + port + ")", "", s => !t.IsAlive));
            Assert.StartsWith("<?xml", got);
            Assert.EndsWith("</cross-domain-policy>\r\0", got);
            Assert.Equal(got.Length - 1, got.IndexOf('\0'));
        }

        [Fact]
        public void ModbusSlave_TestClientWritesAndReads_FC16FC6FC3()
        {
            int port = AppRun.FreePort();
            byte[][] a = new byte[3][];
            string err = null;
            Thread t = Client(port, c =>
            {
                a[0] = Modbus(c, 16, 0, 10, 0, 2, 4, 0x12, 0x34, 0xAB, 0xCD);
                a[1] = Modbus(c, 6, 0, 5, 0x03, 0x09);
                a[2] = Modbus(c, 3, 0, 5, 0, 7);
            }, e => err = e);
            Assert.Null(Run("MODBUSTCP(" + port + ")", "", s => !t.IsAlive));
            Assert.Null(err);
            Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 6, 1, 16, 0, 10, 0, 2 }, a[0]);
            Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 6, 1, 6, 0, 5, 0x03, 0x09 }, a[1]);
            Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 17, 1, 3, 14, 0x03, 0x09, 0, 0, 0, 0, 0, 0, 0, 0, 0x12, 0x34, 0xAB, 0xCD }, a[2]);
        }

        [Fact]
        public void TextServer_DoGotoPageDefsAndUnknownCommand()
        {
            int port = AppRun.FreePort();
            string[] a = new string[8];
            string err = null, hour = null, x = new string('x', 2100);
            Thread t = Client(port, c =>
            {
                hour = DateTime.Now.ToString("HH");
                a[5] = Ask(c, "TIME:GET\0", "\0");
                hour += DateTime.Now.ToString("HH");
                a[0] = Ask(c, "ALMERIA:DO:~1+2\0", "\0");
                a[1] = Ask(c, "ALMERIA:SETTEXTDEFNETVAL:\"hello\"\0", "\0");
                a[2] = Ask(c, "ALMERIA:GETTEXTDEFNETVAL\0", "\0");
                a[3] = Ask(c, "ALMERIA:NOSUCH\0", "\0");
                a[6] = Ask(c, "CLOCK:GETTPWEEK100\0", "\0");
                a[7] = Ask(c, "ALMERIA:DO:\"" + x + "\"\0", "\0");
                a[4] = Ask(c, "ALMERIA:GOTOPAGE:TWO\0", "\0");
            }, e => err = e);
            bool two = false;
            Assert.Null(Run("TEXTTCP(" + port + ",0)", "", s => (two |= s.MySceneName == "TWO") && !t.IsAlive));
            Assert.Null(err);
            Assert.Contains(a[5].Substring(10, 2), hour);
            Assert.Equal(new[] { "3\0", "ALMERIA:SETTEXTDEFNETVAL:\"hello\"\0", "ALMERIA:GETTEXTDEFNETVAL:\"hello\"\0", "ERR\0", "OK\0" }, a.Take(5));
            Assert.Equal(new[] { "ERR\0", "\"" + x + "\"\0" }, a.Skip(6));
        }

        [Fact]
        public void TextServer_LineProtocol_KeepsTheWholeArgument()
        {
            int port = AppRun.FreePort();
            string[] a = new string[4];
            string err = null;
            Thread t = Client(port, c =>
            {
                a[3] = Ask(c, "#X1,TYP\r", "\r");
                a[0] = Ask(c, "#255,SETBOXNAME:ABC\r", "\r");
                a[1] = Ask(c, "#255,BOXNAME\r", "\r");
                a[2] = Ask(c, "#255,NOSUCH\r", "\r");
            }, e => err = e);
            Assert.Null(Run("TEXTTCP(" + port + ",10)", "", s => !t.IsAlive));
            Assert.Null(err);
            Assert.Equal(new[] { "#255,OK\r", "#255,BOXNAME:ABC\r", "#255,ERR:NOSUCH\r", "#X1,ERR:TYP\r" }, a);
        }

        [Fact]
        public void ModbusClient_ReadsAndWritesTheProgramsOwnSlave()
        {
            int port = AppRun.FreePort();
            Assert.Null(Run("MODBUSTCP(" + port + ")\nMODBUSTCP_SERVER(127.0.0.1," + port + ",1,100,10)",
                " ONENTER(MBSERVER(0;\"u16\";4;1234),MODBUS(0;\"f32\";10;1.5))\n" + Entry("MODBUS(0;\"u16\";5)") + Entry("MBSERVER(0;\"f32\";9)"),
                s => Shows(s, "1234.00") && Shows(s, "1.50")));
        }

        [Fact]
        public void TextClient_ShowsThePeersValue_AfterTextCmdSetIt()
        {
            using (Peer peer = new Peer("textpeer.py"))
            {
                Assert.Null(Run("TEXTTCP_SERVER(127.0.0.1;" + peer.Port + ";1;1;ASCII;100)", " ONENTER(TEXTCMD(0;\"NAME=\\\"Anna\\\"\"),TEXTCMD(0;\"TEMP=21.5\"))\n" +
                    Entry("TEXT(0;\"NAME\")") + Entry("TEXT(0;\"TEMP\")"), s => Shows(s, "Anna") && Shows(s, "21.50")));
                Assert.Contains("TEMP=21.5\n", peer.Log);
            }
        }

        [Fact]
        public void WinAMP_PlayReachesThePlayer_TitleAndStateShow()
        {
            using (Peer peer = new Peer("winamp.py", "\"Song A=185\" \"Song B\""))
            {
                bool title = false, playing = false;
                Assert.Null(Run("WINAMP_SERVER(127.0.0.1;" + peer.Port + ";1;0)", " ONENTER(WINAMP(0;\"PLAY\"),WINAMP(0;\"ISPLAYING\"))\n" + Entry("WINAMP(0;\"TITLE\")") + Entry("WINAMP(0;\"PLAYING\")"),
                    s => (title |= Shows(s, "Song A")) & (playing |= Shows(s, "1.00"))));
                Assert.Contains("/play?p=almeria\n", peer.Log);
            }
        }

        [Fact]
        public void Http_CommandReachesTheWebServer()
        {
            using (Peer peer = new Peer("webserver.py", AppRun.Dir()))
            {
                Assert.Null(Run("HTTP_SERVER(127.0.0.1;" + peer.Port + ")", " ONENTER(HTTP(0;\"/x\"))\n", s => peer.Log.Contains("GET /x HTTP/1.1")));
                Assert.Contains("\"GET /x HTTP/1.1\"", peer.Log);
            }
        }

        [Fact]
        public void FileServer_ShowsValuesOfTheZamgAndKapschCsvFiles()
        {
            string d = AppRun.Dir("zamg.csv", "DD.MM.YYYY;HH;TIMESTAMP;T[C];SCHWANKUNG[+/-C]\n" + DateTime.Now.ToString("dd.MM.yyyy") + ";10;1000;12,5;1,5\n" + DateTime.Now.AddDays(3).ToString("dd.MM.yyyy") + ";10;1000;8,0;1,0\n",
                "pva.csv", "W-1;3;Huber;Fahrer;HU;1;LKW;a;b;c;2;d;8-17;h@x;g@x;0664;0676;0;0;7;#\n");
            Assert.Null(Run("FILE_SERVER(\"ZAMG\";\"" + d + "zamg.csv\";1)\nFILE_SERVER(\"KAPSCH.PVA\";\"" + d + "pva.csv\";1)",
                Entry("FILE(0;\"ZAMG_0_10_TEMP\")") + Entry("FILE(1;\"PERSON7\")"), s => Shows(s, "12.50") && Shows(s, "Fahrer Huber")));
        }

        [Fact]
        public void FileServer_ReadsTheWeatherPage()
        {
            string d = AppRun.Dir("heute.html", "<html>\n<div class=\"box vorm\">\n<div class=\"title\">Vormittag</div>\n<div class=\"a\"><img alt=\"sonnig\"/></div>\n" +
                "<div class=\"b\">17</div>\n<div class=\"c\">9</div>\n<div class=\"d\"></div>\n<div class=\"e\">12 km/h <strong>NW</strong></div>\n" +
                "<div class=\"f\"></div>\n<div class=\"g\">Niederschlag: 0,5</div>\n<div class=\"h\">Bew&ouml;lkung: 40</div>\n<div class=\"detailCard\">\n" +
                "<div class=\"current\">\n<div class=\"a\">\n\n<div class=\"b\">\n\n<div class=\"s\">\n\n<div class=\"c\">\n<div class=\"d\">\n<div class=\"e\">\n<div class=\"f\">\n" +
                "<div class=\"g\">\n<div class=\"h\">\n<div class=\"i\">0,3</div>\n</html>\n");
            using (Peer peer = new Peer("webserver.py", d))
            {
                Assert.Null(Run("FILE_SERVER(\"WWW.WETTER.AT/HEUTE\";\"http://127.0.0.1:" + peer.Port + "/heute.html\";60)",
                    Entry("FILE(0;\"HEUTE.VORMITTAG.MAXTEMP\")") + Entry("FILE(0;\"HEUTE.DETAIL.NIEDERSCHLAG\")"), s => Shows(s, "17.00") && Shows(s, "0.30")));
                Assert.Contains("\"POST /heute.html HTTP/1.1\" 200", peer.Log);
            }
        }

        [DllImport("libc", SetLastError = true)]
        static extern int unshare(int flags);

        /// <summary>UDPSEND sends to the broadcast address: the program runs on a thread of a network
        /// namespace of its own (only lo, with a default route), so nothing leaves this machine. While
        /// nothing is sent, ONWHILE's UDPRECEIVE answers at once: the scene goes on counting and the
        /// text server answers.</summary>
        [Fact]
        public void Udp_SentBroadcastIsReceived_InsideANetworkNamespace_NothingWaitingBlocksNothing()
        {
            string err = null;
            Thread ns = new Thread(() =>
            {
                if (unshare(0x40000000) != 0) { err = "unshare(CLONE_NEWNET) failed: run as root"; return; }
                Process ip = Process.Start(new ProcessStartInfo("sh", "-c \"ip link set lo up && ip route add default dev lo\"") { UseShellExecute = false });
                ip.WaitForExit();
                if (ip.ExitCode != 0) { err = "ip failed"; return; }
                int port = AppRun.FreePort();
                string said = null;
                Thread t = null;
                err = Run("UDP_SOCKET(" + AppRun.FreePort() + ")\nTEXTTCP(" + port + ",0)", " ONWHILE(S(G!A!V2)=G!A!V2+1,S(G!T!V1)=G!T!V1+UDPRECEIVE())\n" + Entry("G!T!V1"), s =>
                {
                    double v = 0; string x = "";
                    Expression e = new Expression(s.MyGlobal, null);
                    e.EvalExpression(0, "G!A!V2", ref v, ref x);
                    if (t == null && v > 5) t = Client(port, c => said = Ask(c, "ALMERIA:DO:G!T!V1+\"x\"\0", "\0"), m => said = m);
                    if (said == "\"x\"\0") { said = null; e.EvalExpression(0, "UDPSEND(\"hi\")", ref v, ref x); }
                    return Shows(s, "hi\0");
                });
            });
            ns.Start();
            ns.Join();
            Assert.Null(err);
        }
    }
}
