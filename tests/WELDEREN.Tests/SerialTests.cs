/*
 * Runs the program against device stubs from WELDEREN.Stubs, each on its own port, whose name goes
 * into the link line of a generated scene file. Run wraps AppRun: it closes the scene with
 * NextLink set to RESIEXITAPP once the test's step function returns true or the deadline passes,
 * then checks that the program ended in time. Each test writes through Eval on an early tick and
 * waits until the stub has recorded the expected traffic and, where it applies, the scene shows
 * the expected text. The stubs are disposed by their using blocks after the run.
 */
using System;
using System.Linq;
using WELDEREN.Stubs;
using Xunit;

namespace WELDEREN.Tests
{
    /// <summary>The serial links of the scene file, each against its device stand-in on a pseudo-terminal.</summary>
    public class SerialTests
    {
        /// <summary>Runs a scene file with the given link lines and MAIN's entries; step(scene, n) is
        /// called on every probe tick until it returns true (or seconds pass), then the program quits.</summary>
        static AppRun Run(string links, string entries, Func<Scene, int, bool> step, int seconds = 20)
        {
            string vis = links + "\nSCENE_START(\"MAIN\")\n TEMPLATE(\"BLANK.SCREEN\")\n" + entries + "SCENE_END\n";
            string dir = AppRun.Dir("ALMERIA_SCENES.VIS", vis);
            DateTime end = DateTime.Now.AddSeconds(seconds);
            AppRun a = AppRun.Start(new[] { "PATH:" + dir }, (r, n) =>
            {
                Scene s = MainFrm.ActualScene;
                // NextLink is set before Close so that the close follows the exit link and not the
                // scene's own.
                if (s != null && (step(s, n) || DateTime.Now > end)) { s.NextLink = "RESIEXITAPP"; s.Close(); }
            }, (seconds + 20) * 1000);
            Assert.True(DateTime.Now < end.AddSeconds(15), "the program did not end: its links did not stop");
            return a;
        }

        static string Entry(string caption)
        {
            // DIGITFORMAT("0") shows values without decimals, so a register of 4711 and a coil
            // state of 1 or 0 compare as plain strings.
            return " ENTRY_START(\"+\")\n  TYP(TEXT)\n  POS(10,10,300,40)\n  DIGITFORMAT(\"0\")\n  CAPTION(" + caption + ")\n ENTRY_END\n";
        }

        static bool Shows(Scene s, string text)
        {
            return s.Controls.OfType<ImageButton>().Any(b => b.Text == text);
        }

        static int Count(Scene s, string text)
        {
            return s.Controls.OfType<ImageButton>().Count(b => b.Text == text);
        }

        /// <summary>Evaluates an expression as the scene's own lines do.</summary>
        static string Eval(Scene s, string expr)
        {
            double v = 0;
            string t = "";
            new Expression(s.MyGlobal, null).EvalExpression(0, expr, ref v, ref t);
            // When t comes back as "<NAT>", the number v is returned as text instead, for example
            // "1".
            return t == "<NAT>" ? v.ToString() : t;
        }

        [Fact]
        public void ModbusRtu_ShowsAndWritesTheSlavesRegisterAndCoil_SetsTheSigraphClock()
        {
            using (ModbusRtuSlave d = new ModbusRtuSlave(1))
            {
                // The entries read register 10 and coils 5 and 6. The shown 4711 and the single
                // "1" tie them to Registers[9], Coils[4] and Coils[5].
                d.Registers[9] = 4711;
                d.Coils[4] = true;
                bool shown = false, coils = false;
                AppRun r = Run("MODBUSRTU_MASTER(\"" + d.PortName + "\",19200,0,0,0)",
                    Entry("MODBUSRTU(0;\"u16\";1;10)") + Entry("MODBUSRTU(0;\"c\";1;5)") + Entry("MODBUSRTU(0;\"c\";1;6)"), (s, n) =>
                {
                    // The writes are sent once: when shown turns true the if runs its body, and on
                    // later ticks the !shown test fails.
                    if (!shown && (shown = Shows(s, "4711") && Count(s, "1") == 1 && Count(s, "0") == 1))
                    {
                        Eval(s, "MODBUSRTU(0;\"u16\";1;10;123)");
                        Eval(s, "MODBUSRTU(0;\"c\";1;6;1)");
                        Eval(s, "SIGRAPHCLOCK(0;1)");
                    }
                    // coils latches once coil 6 is set on the device and both coil entries show 1.
                    return d.Registers[9] == 123 && d.Clock != default(DateTime) && (coils |= shown && d.Coils[5] && Count(s, "1") == 2);
                });
                Assert.Null(r.Error);
                Assert.True(r.Ended);
                Assert.True(shown);
                Assert.True(coils);
                // FC5 is Modbus Write Single Coil, and 65280 is 0xFF00, its on value, sent for
                // wire address 5, the sixth coil.
                Assert.True(d.Has("FC5 5 65280"));
                Assert.Equal(123, d.Registers[9]);
                Assert.InRange((DateTime.Now - d.Clock).TotalSeconds, 0, 60);
            }
        }

        [Fact]
        public void Knx_DefinesGroups_WritesAGroup_ShowsAReportedGroup()
        {
            using (KnxGateway d = new KnxGateway())
            {
                bool shown = false;
                AppRun r = Run("KNX_MASTER(\"" + d.PortName + "\",9600,1.1.1)\nKNX_GROUP(0;1.2.3-1.2.3=BIT;RW)\nKNX_GROUP(0;3.0.0-3.0.9=VALUE;R)",
                    Entry("KNX(0;3.0.5)"), (s, n) =>
                {
                    // Tick 5 writes group 1.2.3 and makes the gateway report 3.0.5 as 17, inside
                    // the range the entry reads.
                    if (n == 5)
                    {
                        Eval(s, "KNX(0;1.2.3;1)");
                        d.Telegram("3.0.5", "17");
                    }
                    return (shown = Shows(s, "17")) && d.Has("#WG1.2.3=1");
                });
                Assert.Null(r.Error);
                Assert.True(r.Ended);
                // The recorded lines must include the setup with 1.1.1, "#CG", and the definition
                // of the 3.0.0-3.0.9 range.
                Assert.True(d.Has("#SETUP=1.1.1;OFF;OFF;ON") && d.Has("#CG") && d.Has("#DG3.0.0-3.0.9=VALUE;R"));
                Assert.Equal("1", d.Bus["1.2.3"]);
                Assert.True(shown);
            }
        }

        [Fact]
        public void Ascii_SendsTheTelegramWithItsCheckSum_AfterOneWithAnUnknownToken()
        {
            using (AsciiDevice d = new AsciiDevice(13))
            {
                AppRun r = Run("ASCII_MASTER(\"" + d.PortName + "\",9600,8,0,1,13)", "", (s, n) =>
                {
                    if (n == 1)
                    {
                        // The first telegram holds the unknown token NOSUCH. The second, with
                        // checksum tokens, must still reach the device.
                        Eval(s, "ASCII(0;\"'A'(NOSUCH)(CR)\";300)");
                        Eval(s, "ASCII(0;\"(STX)(CRCSTART)'LAMP1=ON'(ETX)(CRCEND)(CRCXOR8)(CR)\";1000)");
                    }
                    return d.Has("LAMP1=ON");
                }, 10);
                Assert.Null(r.Error);
                Assert.True(r.Ended);
                Assert.True(d.Has("LAMP1=ON"));
            }
        }

        [Fact]
        public void Zigbee_SearchPollingTokenAndBrightness_AndTheTcpGateway()
        {
            using (XBeeNode d = new XBeeNode(false))
            using (XBeeNode g = new XBeeNode(true))
            {
                int phase = 0;
                string tcp = "";
                // name builds the expression that reads RNAME for node x by its SN and central SN
                // over link k, where 0 is the serial server and 1 the TCP one.
                Func<int, XBeeNode, string> name = (k, x) => "ZIGBEE(" + k + ";\"" + x.SN + "\";\"" + x.CentralSN + "\";\"RNAME\")";
                AppRun r = Run("ZIGBEE_SERVER(\"" + d.PortName + "\",9600)\nZIGBEE_SERVER(\"\",9600,127.0.0.1," + g.TcpPort + ")", "", (s, n) =>
                {
                    // The TCP node's name is read on every tick, so tcp holds the latest answer
                    // when the run stops.
                    tcp = Eval(s, name(1, g));
                    if (phase == 0 && d.Has("ATCN"))
                        phase += Eval(s, "ZIGBEE(0;\"ALL\";\"ME\";\"STARTSEARCH\";\"1\")") == "1" ? 1 : 0;
                    else if (phase == 1 && Eval(s, "ZIGBEEGET(0;\"LAMPSEARCHLIST\";\"SN+NAME\")") == d.SN + ":LAMP1")
                        phase += Eval(s, "ZIGBEE(0;\"ALL\";\"ME\";\"STARTSEARCH\";\"99\")") == "99" ? 1 : 0;
                    else if (phase == 2 && Eval(s, "ZIGBEEGET(0;\"LAMPSEARCHLIST\";\"POWERCH1\")").Contains("Frequency:50Hz"))
                        phase++;
                    else if (phase == 3 && Eval(s, name(0, d)) == "LAMP1")
                    {
                        // The five settings are written in this order; the node must then record
                        // NORTH!0:SMOUTCH1=75.
                        foreach (string set in new[] { "BRIGHTNESSOUT\";75", "BRIGHTNESSMIN\";200", "BRIGHTNESSGROUP\";\"NORTH\"", "DOBRIGHTNESS\";1", "BRIGHTNESSID\";\"" + d.SN + "\"" })
                            Eval(s, "ZIGBEESET(0;\"" + set + ")");
                        phase++;
                    }
                    return phase == 4 && d.Has("NORTH!0:SMOUTCH1=75") && tcp == "LAMP1";
                }, 40);
                Assert.Null(r.Error);
                Assert.True(r.Ended);
                Assert.Equal(4, phase);
                Assert.True(d.Has("NORTH!0:SMOUTCH1=75"));
                Assert.Equal("LAMP1", tcp);
            }
        }

        [Fact]
        public void MissingPort_ProgramShowsItsScene_LinksStayIdle()
        {
            // A device path that does not exist, shared by all five link lines.
            string p = "\"/dev/ttyWELDEREN-none\"";
            bool shown = false;
            AppRun r = Run("MODBUSRTU_MASTER(" + p + ",9600,0,0,0)\nKNX_MASTER(" + p + ",9600,1.1.1)\nASCII_MASTER(" + p + ",9600,8,0,1,13)\n" +
                "ZIGBEE_SERVER(" + p + ",9600)\nRELUX_MASTER(" + p + ",1)", Entry("MODBUSRTU(0;\"u16\";1;10)"), (s, n) =>
            {
                // The writes at tick 1 go to links whose port did not open.
                if (n == 1)
                {
                    Eval(s, "ASCII(0;\"'X'(CR)\";100)");
                    Eval(s, "KNX(0;1.2.3;5)");
                    Eval(s, "RELUX(0;\"MODE\";1)");
                }
                // After tick 10 the Modbus entry must show 0, so the scene runs even though no
                // link opened.
                return n > 10 && (shown = Shows(s, "0"));
            }, 10);
            Assert.Null(r.Error);
            Assert.True(r.Ended);
            Assert.True(shown);
        }

        [Fact]
        public void Relux_ModeAndRed_ReachTheLight()
        {
            using (ReluxLight d = new ReluxLight())
            {
                AppRun r = Run("RELUX_MASTER(\"" + d.PortName + "\",1)", "", (s, n) =>
                {
                    if (n == 1)
                    {
                        // MODE and RED are written on tick 1; the run ends once the light has
                        // recorded the expected value line.
                        Eval(s, "RELUX(0;\"MODE\";1)");
                        Eval(s, "RELUX(0;\"RED\";50)");
                    }
                    return d.Has("50,100,100,100");
                }, 10);
                Assert.Null(r.Error);
                Assert.True(r.Ended);
                Assert.True(d.Has("50,100,100,100"));
            }
        }
    }
}
