using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        /// <summary>Runs a scene file with the given link lines and MAIN's entries, plus a scene TWO,
        /// until done(scene) holds (or 20 s), then quits.</summary>
        static AppRun Run(string links, string entries, Func<Scene, bool> done, params string[] files)
        {
            string vis = links + "\nSCENE_START(\"MAIN\")\n TEMPLATE(\"BLANK.SCREEN\")\n CAPTION(\"S\")\n" + entries +
                "SCENE_END\nSCENE_START(\"TWO\")\n TEMPLATE(\"BLANK.SCREEN\")\n CAPTION(\"S\")\nSCENE_END\n";
            string dir = AppRun.Dir(new[] { "ALMERIA_SCENES.VIS", vis }.Concat(files).ToArray());
            DateTime end = DateTime.Now.AddSeconds(20);
            return AppRun.Start(new[] { "PATH:" + dir }, (r, step) =>
            {
                Scene s = MainFrm.ActualScene;
                if (s != null && (done(s) || DateTime.Now > end)) { s.NextLink = "RESIEXITAPP"; s.Close(); }
            }, 40000);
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

        [Fact]
        public void PolicyServer_AnswersARequestSentInTwoPieces_Once()
        {
            int port = FreePort();
            string got = null;
            Thread t = Client(port, c =>
            {
                got = Ask(c, "<policy-file-~request/>\0", "\0");
                Thread.Sleep(500);
                byte[] b = new byte[4096];
                if (c.Available > 0) got += Encoding.ASCII.GetString(b, 0, c.Receive(b));
            }, e => got = e);
            AppRun r = Run("SWFPOLICY(" + port + ")", "", s => !t.IsAlive);
            Assert.Null(r.Error);
            Assert.StartsWith("<?xml", got);
            Assert.EndsWith("</cross-domain-policy>\r\0", got);
            Assert.Equal(got.Length - 1, got.IndexOf('\0'));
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

        [Fact]
        public void ModbusSlave_TestClientWritesAndReads_FC16FC6FC3()
        {
            int port = FreePort();
            byte[][] a = new byte[3][];
            string err = null;
            Thread t = Client(port, c =>
            {
                a[0] = Modbus(c, 16, 0, 10, 0, 2, 4, 0x12, 0x34, 0xAB, 0xCD);
                a[1] = Modbus(c, 6, 0, 5, 0x03, 0x09);
                a[2] = Modbus(c, 3, 0, 5, 0, 7);
            }, e => err = e);
            AppRun r = Run("MODBUSTCP(" + port + ")", "", s => !t.IsAlive);
            Assert.Null(err);
            Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 6, 1, 16, 0, 10, 0, 2 }, a[0]);
            Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 6, 1, 6, 0, 5, 0x03, 0x09 }, a[1]);
            Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 17, 1, 3, 14, 0x03, 0x09, 0, 0, 0, 0, 0, 0, 0, 0, 0x12, 0x34, 0xAB, 0xCD }, a[2]);
        }

        [Fact]
        public void TextServer_DoGotoPageDefsAndUnknownCommand()
        {
            int port = FreePort();
            string[] a = new string[5];
            string err = null;
            Thread t = Client(port, c =>
            {
                a[0] = Ask(c, "ALMERIA:DO:~1+2\0", "\0");
                a[1] = Ask(c, "ALMERIA:SETTEXTDEFNETVAL:\"hello\"\0", "\0");
                a[2] = Ask(c, "ALMERIA:GETTEXTDEFNETVAL\0", "\0");
                a[3] = Ask(c, "ALMERIA:NOSUCH\0", "\0");
                a[4] = Ask(c, "ALMERIA:GOTOPAGE:TWO\0", "\0");
            }, e => err = e);
            bool two = false;
            Run("TEXTTCP(" + port + ",0)", "", s => (two |= s.MySceneName == "TWO") && !t.IsAlive);
            Assert.Null(err);
            Assert.Equal(new[] { "3\0", "ALMERIA:SETTEXTDEFNETVAL:\"hello\"\0", "ALMERIA:GETTEXTDEFNETVAL:\"hello\"\0", "ERR\0", "OK\0" }, a);
            Assert.True(two);
        }

        [Fact]
        public void TextServer_LineProtocol_KeepsTheWholeArgument()
        {
            int port = FreePort();
            string[] a = new string[2];
            string err = null;
            Thread t = Client(port, c =>
            {
                a[0] = Ask(c, "#255,SETBOXNAME:ABC\r", "\r");
                a[1] = Ask(c, "#255,BOXNAME\r", "\r");
            }, e => err = e);
            Run("TEXTTCP(" + port + ",10)", "", s => !t.IsAlive);
            Assert.Null(err);
            Assert.Equal(new[] { "#255,OK\r", "#255,BOXNAME:ABC\r" }, a);
        }
    }
}
