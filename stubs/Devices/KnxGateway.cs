// Stands for a KNX serial gateway with its ASCII line protocol (lines end with CR): #SETUP=a.b.c;...
// sets its own address, #CG clears its group table, #DGa.b.c-d.e.f=TYPE;R|W|RW defines a group
// range, #WGa.b.c=value writes a defined writable group to the bus; each is answered OK, anything
// else ERROR. A telegram on the bus (Telegram) for a defined readable group is reported to the
// program as #RGa.b.c=value.
using System;
using System.Collections.Generic;

namespace WELDEREN.Stubs
{
    public class KnxGateway : Device
    {
        public string Address = "";
        /// <summary>The group values the gateway wrote to the bus, by group a.b.c.</summary>
        public Dictionary<string, string> Bus = new Dictionary<string, string>();

        private List<string[]> Groups = new List<string[]>();   // from, to, type, access
        private string Line = "";

        public KnxGateway() : base(false)
        {
        }

        static int Num(string g)
        {
            string[] p = g.Split('.');
            return int.Parse(p[0]) << 12 | int.Parse(p[1]) << 8 | int.Parse(p[2]);
        }

        private bool Defined(string g, string access)
        {
            lock (Groups)
                return Groups.Exists(d => Num(d[0]) <= Num(g) && Num(g) <= Num(d[1]) && d[3].Contains(access));
        }

        protected override void Take(byte b)
        {
            if (b != 13)
            {
                Line += (char)b;
                return;
            }
            string l = Line.ToUpper(), r = "ERROR\r";
            Line = "";
            Note(l);
            try
            {
                if (l.StartsWith("#SETUP="))
                {
                    Num(Address = l.Substring(7).Split(';')[0]);
                    r = "OK\r";
                }
                else if (l == "#CG")
                {
                    lock (Groups) Groups.Clear();
                    r = "OK\r";
                }
                else if (l.StartsWith("#DG"))
                {
                    string[] p = l.Substring(3).Split('-', '=', ';');
                    Num(p[0]);
                    Num(p[1]);
                    if (p.Length == 4 && (p[3] == "R" || p[3] == "W" || p[3] == "RW"))
                    {
                        lock (Groups) Groups.Add(p);
                        r = "OK\r";
                    }
                }
                else if (l.StartsWith("#WG"))
                {
                    string[] p = l.Substring(3).Split('=');
                    if (p.Length == 2 && Defined(p[0], "W"))
                    {
                        lock (Bus) Bus[p[0]] = p[1];
                        r = "OK\r";
                    }
                }
            }
            catch (FormatException) { }
            catch (IndexOutOfRangeException) { }
            Answer(r);
        }

        /// <summary>A telegram for group g came over the bus.</summary>
        public void Telegram(string g, string value)
        {
            lock (Bus) Bus[g] = value;
            if (Defined(g, "R")) Answer("#RG" + g + "=" + value + "\r");
        }
    }
}
