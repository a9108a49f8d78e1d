// Stands for an XBee radio modem, on a serial line or behind a serial-to-TCP gateway, with a street
// light on its radio net. The modem: "+++" after a second of silence puts it in AT command mode
// (OK); ATxx answers its register xx, ATxx<value> sets it (OK), ATCN goes back to transparent mode,
// where the bytes go out on the radio. The light takes the frames R[dest!src:CMD=data]XX (XX: the
// XOR of '[' through ']' in hex) sent to its serial number, one of its groups or ALL: R<name> reads
// its value <name>, S<name>=data sets it and is confirmed with the same command, SLAMPSEARCH=1 and
// =2 make a light not yet found answer RLAMPSEARCH with its name and groups, SLAMPSEARCH=0 marks it
// found. It answers to destination 0, the central, through the modem.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELDEREN.Stubs
{
    public class XBeeNode : Device
    {
        public Dictionary<string, string> AT = new Dictionary<string, string>
        {
            { "VL", "10E8" }, { "SH", "13A200" }, { "SL", "40A1B2C3" }, { "MY", "1F2E" }, { "ID", "0" }
        };
        public string SN = "0013A20040B1C2D3";
        public Dictionary<string, string> Light = new Dictionary<string, string>
        {
            { "NAME", "LAMP1" }, { "GROUPS", "STREET,NORTH,PARK" }, { "LS", "120,30,100,0,1000" },
            { "LAMP", "120,30,100,0,1000,2,500,500,345,0,0,0,0" }, { "POWER", "2305,150,345,500,0,0" },
            { "GPSPOS", "0,0" }, { "GPSUTC", "0" }, { "TIME", "1,1,1,2024,12,0,0" }, { "ID", "LED,1,0" }
        };

        private bool Command, Found;
        private int Plus;
        private DateTime Last = DateTime.MinValue;
        private string Line = "";

        public XBeeNode(bool ATcp) : base(ATcp)
        {
        }

        /// <summary>The central's serial number, as the modem reports it.</summary>
        public string CentralSN
        {
            get { return AT["SH"].PadLeft(8, '0') + AT["SL"].PadLeft(8, '0'); }
        }

        protected override void Take(byte b)
        {
            bool quiet = DateTime.Now > Last.AddSeconds(1);
            Last = DateTime.Now;
            Plus = b == '+' && (quiet || Plus > 0) ? Plus + 1 : 0;
            if (Plus == 3)
            {
                Command = true;
                Line = "";
                Answer("OK\r");
                return;
            }
            if (Command)
            {
                if (b != 13) { Line += (char)b; return; }
                string l = Line;
                Line = "";
                if (!l.StartsWith("AT") || l.Length < 4) { Answer("ERROR\r"); return; }
                string r = l.Substring(2, 2), v = l.Substring(4);
                Note(l);
                if (v == "" && AT.ContainsKey(r)) Answer(AT[r] + "\r");
                else
                {
                    if (v != "") AT[r] = v;
                    Command = r != "CN";
                    Answer("OK\r");
                }
                return;
            }
            if (b == 'R' && !Line.StartsWith("R[")) Line = "";
            Line += (char)b;
            int e = Line.IndexOf(']');
            if (Line.StartsWith("R") && (Line.Length < 2 || Line[1] == '[') && (e < 0 || Line.Length < e + 3)) return;
            string f = Line;
            Line = "";
            if (f.StartsWith("R[") && f.Substring(e + 1) == Xor(f.Substring(0, e + 1))) Radio(f.Substring(2, e - 2));
        }

        static string Xor(string s)
        {
            int x = 0;
            for (int i = 1; i < s.Length; i++) x ^= s[i];
            return x.ToString("X2");
        }

        /// <summary>A frame dest!src:CMD[=data] on the radio, taken by the light.</summary>
        private void Radio(string f)
        {
            string[] p = f.Split(new[] { '!', ':', '=' }, 4);
            if (p.Length < 3) return;
            string dest = p[0], cmd = p[2], data = p.Length > 3 ? p[3] : "";
            if (dest != SN && dest != "ALL" && !Light["GROUPS"].Split(',').Contains(dest)) return;
            Note(f);
            string key = cmd.Substring(1);
            if (cmd == "SLAMPSEARCH" && data != "0")
            {
                if (data == "1") Found = false;
                if (!Found) Reply("RLAMPSEARCH", Light["NAME"] + "," + Light["GROUPS"]);
                return;
            }
            if (cmd == "SLAMPSEARCH") Found = true;
            if (cmd.StartsWith("S"))
            {
                Light[key] = data;
                Reply(cmd, data);
            }
            else if (cmd == "RGROUPS") Reply(cmd, Light["NAME"] + "," + Light["GROUPS"]);
            else if (Light.ContainsKey(key)) Reply(cmd, Light[key]);
        }

        private void Reply(string cmd, string data)
        {
            string s = "R[0!" + SN + ":" + cmd + "=" + data + "]";
            Answer(s + Xor(s));
        }
    }
}
