using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace WELDEREN.Tests
{
    public class DataTests
    {
        const string Main = "SCENE_START(\"MAIN\")\n    TEMPLATE(\"BLANK.SCREEN\")\n    LINKBACK(\"RESIEXITAPP\")\n";

        static AppRun RunUntilShown(string dir, Action<Scene> look)
        {
            return AppRun.Start(new[] { "PATH:" + dir }, (a, step) =>
            {
                Scene sc = MainFrm.ActualScene;
                if (sc == null) return;
                look(sc);
                AppRun.Key(sc, Keys.Escape);
            });
        }

        [Fact]
        public void SendMail_ZigbeeStart_RunsBatchWithSubjectAndText_AndLogsIt()
        {
            TcpListener gw = new TcpListener(IPAddress.Loopback, 0);
            gw.Start();
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", "ZIGBEE_SERVER(\"\";9600;127.0.0.1;" + ((IPEndPoint)gw.LocalEndpoint).Port + ")\n" + Main + "SCENE_END\n");
            string bat = Path.Combine(Path.GetDirectoryName(typeof(MainFrm).Assembly.Location), "ALMERIASendMail.bat");
            File.WriteAllText(bat, "@echo off\r\necho %~1/%~2>> " + dir + "MAIL.TXT\r\n");
            try
            {
                AppRun r = RunUntilShown(dir, sc => { });
                Assert.Null(r.Error);
                Assert.True(r.Ended);
            }
            finally { File.Delete(bat); gw.Stop(); }
            Assert.StartsWith("STREETLIGHT:INFO:Starting ZIGBEE communication with lamps/INFO:Starting ZIGBEE communcation with lamps", File.ReadAllText(dir + "MAIL.TXT"));
            string log = File.ReadAllText(dir + "ALMERIA_LOG_" + DateTime.Today.ToString("dd_MM_yyyy") + ".LOG");
            Assert.Contains("Running EMAIL client:cmd,/C ALMERIASendMail.bat \"STREETLIGHT:INFO:Starting", log);
            Assert.Contains("EMAIL Exit code:0", log);
        }
    }
}
