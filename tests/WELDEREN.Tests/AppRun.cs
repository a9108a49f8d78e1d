using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WELDEREN.Tests
{
    /// <summary>
    /// Runs the program in this process as Program.Main starts it, on a UI thread of its own.
    /// The probe is called on that thread every Tick ms with the step number, from whatever dialog
    /// or scene loop is running, so a test can look at MainFrm.ActualScene and act as a user.
    /// Static fields of the program are reset before each run.
    /// </summary>
    public class AppRun
    {
        public string Output = "";
        public Exception Error;
        public bool Ended;
        public int Tick = 200;

        public static AppRun Start(string[] args, Action<AppRun, int> probe = null, int timeoutMs = 30000)
        {
            AppRun r = new AppRun();
            foreach (Type t in typeof(MainFrm).Assembly.GetTypes())
                if (!t.IsGenericTypeDefinition && t.TypeInitializer != null) t.TypeInitializer.Invoke(null, null);
            TextWriter oldOut = Console.Out;
            StringWriter sw = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(sw));
            Thread th = new Thread(() =>
            {
                System.Windows.Forms.Timer tm = null;
                int step = 0;
                if (probe != null)
                {
                    tm = new System.Windows.Forms.Timer();
                    tm.Interval = r.Tick;
                    tm.Tick += (s, e) =>
                    {
                        tm.Stop();
                        try { probe(r, step++); }
                        catch (Exception ex) { if (r.Error == null) r.Error = ex; }
                        tm.Start();
                    };
                    tm.Start();
                }
                try
                {
                    typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, new object[] { args });
                }
                catch (TargetInvocationException ex) { if (r.Error == null) r.Error = ex.InnerException; }
                catch (ThreadAbortException) { Thread.ResetAbort(); }
                if (tm != null) tm.Stop();
                r.Ended = true;
            });
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
            if (!th.Join(timeoutMs))
            {
                th.Abort();
                th.Join(5000);
            }
            Console.SetOut(oldOut);
            r.Output = sw.ToString();
            return r;
        }

        /// <summary>A new scene directory under the temp folder holding the given files.</summary>
        public static string Dir(params string[] nameAndText)
        {
            string d = Path.Combine(Path.GetTempPath(), "welderen-" + Guid.NewGuid().ToString("N").Substring(0, 8)) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(d);
            for (int i = 0; i + 1 < nameAndText.Length; i += 2) File.WriteAllText(d + nameAndText[i], nameAndText[i + 1]);
            return d;
        }

        /// <summary>A loopback port that nobody listens on now.</summary>
        public static int FreePort()
        {
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int p = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        /// <summary>The example scene directory of the repository.</summary>
        public static string Example
        {
            get
            {
                string d = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(d, "example"))) d = Path.GetDirectoryName(d.TrimEnd(Path.DirectorySeparatorChar));
                return Path.Combine(d, "example") + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>Sends a key to the scene that is shown, or to its element that has the focus, as the keyboard does.</summary>
        public static void Key(Control f, Keys k)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { new KeyEventArgs(k) });
        }
    }
}
