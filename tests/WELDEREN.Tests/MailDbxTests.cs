/*
 * Tests the DBX and EMAIL links against local peers: a DBXUnit stub, and an IMAP server started
 * from a config written into a temporary directory and stopped on Dispose. Scene puts the link
 * lines ahead of scene MAIN, and Text adds entries whose caption is an expression, so a link's
 * value appears as entry text. Each probe waits until the state it needs shows, acts once, and
 * quits with Escape; results are asserted after AppRun returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using WELDEREN.Stubs;
using Xunit;

namespace WELDEREN.Tests
{
    public class MailDbxTests
    {
        static string Scene(string links, string captions)
        {
            return links + "SCENE_START(\"MAIN\")\n    TEMPLATE(\"BLANK.SCREEN\")\n    CAPTION(\"Links\")\n    LINKBACK(\"RESIEXITAPP\")\n" + captions + "SCENE_END\n";
        }

        static string Text(int y, string caption)
        {
            // The caption goes in unquoted, so it is evaluated as an expression; format 0 shows no
            // decimals.
            return "    ENTRY_START(\"+\")\n        TYP(TEXT)\n        POS(10," + y + ",600,40)\n        DIGITFORMAT(\"0\")\n        CAPTION(" + caption + ")\n    ENTRY_END\n";
        }

        static void Run(string cmd)
        {
            // cmd sits inside double quotes, so it must not hold any; the wait is capped at 10 s.
            Process p = Process.Start(new ProcessStartInfo("sh", "-c \"" + cmd + "\"") { UseShellExecute = false });
            p.WaitForExit(10000);
        }

        /// <summary>
        /// A private dovecot (dovecot-imapd) on a free loopback port: user test, password secret,
        /// its INBOX a Maildir filled with the given messages (file name, text).
        /// </summary>
        class Dovecot : IDisposable
        {
            public int Port = AppRun.FreePort();
            /// <summary>
            /// A fresh temporary directory with the password file; config, Maildir, run state and
            /// log all go under it.
            /// </summary>
            string Dir = AppRun.Dir("passwd", "test:{PLAIN}secret\n");

            public Dovecot(params string[] mails)
            {
                // Maildir needs cur, new and tmp; mails are stored under their given relative
                // names with CRLF line ends.
                foreach (string d in new[] { "cur", "new", "tmp" }) Directory.CreateDirectory(Dir + "Maildir/" + d);
                for (int i = 0; i + 1 < mails.Length; i += 2) File.WriteAllText(Dir + "Maildir/" + mails[i], mails[i + 1].Replace("\n", "\r\n"));
                // Plaintext IMAP on loopback only, logins checked against the password file, imaps
                // disabled with port 0.
                File.WriteAllText(Dir + "dovecot.conf",
                    "base_dir = " + Dir + "run\nstate_dir = " + Dir + "state\nlog_path = " + Dir + "log\n" +
                    "protocols = imap\nlisten = 127.0.0.1\nssl = no\ndisable_plaintext_auth = no\nauth_failure_delay = 0\n" +
                    "passdb {\n  driver = passwd-file\n  args = scheme=PLAIN " + Dir + "passwd\n}\n" +
                    "userdb {\n  driver = static\n  args = uid=nobody gid=nogroup home=" + Dir + "Maildir\n}\n" +
                    "mail_location = maildir:" + Dir + "Maildir\n" +
                    "service anvil {\n  unix_listener anvil-auth-penalty {\n    mode = 0\n  }\n}\n" +
                    "service imap-login {\n  inet_listener imap {\n    port = " + Port + "\n  }\n  inet_listener imaps {\n    port = 0\n  }\n}\n");
                // The mail files are opened to everyone because the config accesses mail as
                // nobody.
                Run("chmod -R a+rwX " + Dir + "Maildir && /usr/sbin/dovecot -c " + Dir + "dovecot.conf");
                // Polls the port up to 100 times 100 ms apart; if it never opens, the server log
                // goes into the exception.
                for (int i = 0; i < 100; i++)
                {
                    try { new TcpClient("127.0.0.1", Port).Close(); return; }
                    catch (SocketException) { Thread.Sleep(100); }
                }
                throw new Exception("dovecot did not start: " + File.ReadAllText(Dir + "log"));
            }

            public void Dispose()
            {
                Run("/usr/sbin/dovecot -c " + Dir + "dovecot.conf stop");
            }
        }

        static string Mail(string from, string subject, string date)
        {
            // A new Guid per message keeps every Message-ID distinct.
            return "From: " + from + "\nSubject: " + subject + "\nDate: " + date + "\nMessage-ID: <" + Guid.NewGuid() + "@test>\n\nbody\n";
        }

        [Fact]
        public void DbxLinks_HoldAndReconnect_DeadPortLeavesProgramRunning_StopPrompt()
        {
            DBXUnit unit = new DBXUnit();
            // A free port with no listener, so the second DBX server can never connect.
            int dead = AppRun.FreePort();
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", Scene(
                "DBX_SERVER(127.0.0.1," + unit.Port + ")\nDBX_UNIT(0,\"ZonePro1261\",7)\nDBX_SERVER(127.0.0.1," + dead + ")\n",
                ""));
            int held = -1, again = -1;
            DBXServer srv = null, deadSrv = null;
            long stopMs = -1;
            AppRun r = AppRun.Start(new[] { "PATH:" + dir }, (a, step) =>
            {
                Scene sc = MainFrm.ActualScene;
                if (sc == null) return;
                srv = (DBXServer)sc.MyGlobal.MyDBXServers[0];
                deadSrv = (DBXServer)sc.MyGlobal.MyDBXServers[1];
                // After step 10 with one connection, held counts connections the program has not
                // closed itself and must be 1; DropAll then cuts them from the stub side, and a
                // count of 2 afterwards means the program connected again.
                if (held < 0 && unit.Count == 1 && step > 10)
                {
                    held = unit.Count - unit.ClosedByProgram;
                    unit.DropAll();
                }
                else if (held >= 0 && unit.Count == 2)
                {
                    again = unit.Count;
                    // Both servers, the dead one first, must stop within 500 ms.
                    Stopwatch w = Stopwatch.StartNew();
                    deadSrv.Stop();
                    srv.Stop();
                    stopMs = w.ElapsedMilliseconds;
                    AppRun.Key(sc, Keys.Escape);
                }
            }, 20000);
            unit.Stop();
            Assert.Null(r.Error);
            Assert.True(r.Ended);
            Assert.Equal(1, held);
            Assert.Equal(2, again);
            // DBX_UNIT(0,...,7) put the unit type and node 7 on server 0.
            Assert.Equal(DBXUnits.DBX_ZONEPRO_1261, srv.MyUnits[0]);
            Assert.Equal(7, srv.MyNodes[0]);
            Assert.True(deadSrv.ComError);
            Assert.InRange(stopMs, 0, 500);
        }

        [Fact]
        public void Email_NewestSubjectAndCountOnScene_WrongPasswordLeavesTokensEmpty()
        {
            // Mail 1 is in cur with the seen flag, 2 and 3 in new; mail 2 carries the latest Date
            // header and an encoded UTF-8 subject.
            using (Dovecot imap = new Dovecot(
                "cur/1.test:2,S", Mail("Alice <a@test>", "Old report", "Mon, 1 Jan 2024 10:00:00 +0100"),
                "new/2.test", Mail("Bob <b@test>", "=?UTF-8?Q?Pumpe_2_gest=C3=B6rt?=", "Wed, 3 Jan 2024 08:00:00 +0100 (CET)"),
                "new/3.test", Mail("Carol <c@test>", "Middle", "Tue, 2 Jan 2024 10:00:00 +0100")))
            {
                // Both EMAIL servers use the same port and user; only server 1's password from
                // ALMERIA_DEFS.CFG is wrong.
                string dir = AppRun.Dir(
                    "ALMERIA_SCENES.VIS", Scene("EMAIL_SERVER(127.0.0.1," + imap.Port + ",1)\nEMAIL_SERVER(127.0.0.1," + imap.Port + ",1)\n",
                        Text(60, "EMAIL(0;\"SUBJECT1\")") + Text(120, "EMAIL(0;\"COUNT\")")),
                    "ALMERIA_DEFS.CFG", "EMAIL0_USER=\"test\"\nEMAIL0_PASSWORD=\"secret\"\nEMAIL1_USER=\"test\"\nEMAIL1_PASSWORD=\"wrong\"\n");
                string subject = null, count = null;
                bool badFound = true;
                int seen = -1;
                AppRun r = AppRun.Start(new[] { "PATH:" + dir }, (a, step) =>
                {
                    Scene sc = MainFrm.ActualScene;
                    if (sc == null) return;
                    string[] texts = sc.Controls.OfType<ImageButton>().Select(b => b.Text).ToArray();
                    if (subject == null)
                    {
                        subject = texts.FirstOrDefault(t => t == "Pumpe 2 gestört");
                        count = texts.FirstOrDefault(t => t == "3");
                        // Both texts must show in the same call, else subject is reset and the
                        // next call looks again; seen keeps that step.
                        if (subject != null && count != null) seen = step; else subject = null;
                    }
                    else if (step > seen + 10)
                    {
                        double v = 0;
                        string s = "";
                        badFound = ((EMAILServer)sc.MyGlobal.MyEMAILServers[1]).FindToken("COUNT", ref v, ref s);
                        AppRun.Key(sc, Keys.Escape);
                    }
                }, 20000);
                Assert.Null(r.Error);
                Assert.True(r.Ended);
                // The newest mail is chosen by Date, not by file; COUNT 3 includes the seen one.
                Assert.Equal("Pumpe 2 gestört", subject);
                Assert.NotNull(count);
                Assert.False(badFound);
                Assert.Contains("EMAIL login failed:127.0.0.1:" + imap.Port + ",test", r.Output);
            }
        }
    }
}
