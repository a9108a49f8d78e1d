// Stands for a Modbus RTU slave on a serial line: it answers read coils (1), force single coil (5),
// read holding registers (3), write single register (6) and write multiple registers (16) for its
// unit address from its coil and register tables (indexed by the zero-based address of the
// frames), frames checked by their CRC16. It also
// takes the 14-byte "SG" clock frame of a SIGRAPH station (XOR check over bytes 2 to 12) for its
// station number and sets its clock from it.
using System;
using System.Collections.Generic;

namespace WELDEREN.Stubs
{
    public class ModbusRtuSlave : Device
    {
        public int Unit;
        public int[] Registers = new int[65536];
        public bool[] Coils = new bool[65536];
        public DateTime Clock;

        private List<byte> f = new List<byte>();

        public ModbusRtuSlave(int AUnit) : base(false)
        {
            Unit = AUnit;
        }

        public static int Crc(byte[] b, int n)
        {
            int crc = 0xffff;
            for (int i = 0; i < n; i++)
            {
                crc ^= b[i];
                for (int j = 0; j < 8; j++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xa001 : crc >> 1;
            }
            return crc;
        }

        protected override void Take(byte b)
        {
            f.Add(b);
            while (f.Count >= 8)
            {
                bool clock = f[0] == 'S' && f[1] == 'G';
                int len = clock ? 14 : f[1] == 16 ? 9 + f[6] : 8;
                if (f.Count < len) return;
                byte[] m = f.GetRange(0, len).ToArray();
                int x = 0;
                for (int i = 2; clock && i < 13; i++) x ^= m[i];
                bool ok = clock ? m[2] == Unit && m[3] == 2 && m[4] == 8 && x == m[13]
                                : m[0] == Unit && Crc(m, len - 2) == (m[len - 2] | m[len - 1] << 8);
                if (!ok)
                {
                    f.RemoveAt(0);  // not a frame for this slave: hunt from the next byte
                    continue;
                }
                f.RemoveRange(0, len);
                if (clock)
                {
                    Clock = new DateTime(2000 + m[5], m[6], m[7], m[8], m[9], m[10]);
                    Note("CLOCK " + Clock.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                else Handle(m);
            }
        }

        private void Handle(byte[] m)
        {
            int reg = m[2] << 8 | m[3], n = m[4] << 8 | m[5];
            byte[] a;
            if (m[1] == 1)
            {
                a = new byte[5 + (n + 7) / 8];
                a[2] = (byte)((n + 7) / 8);
                for (int i = 0; i < n; i++)
                    if (Coils[(reg + i) & 0xffff]) a[3 + i / 8] |= (byte)(1 << (i % 8));
            }
            else if (m[1] == 5)
            {
                Coils[reg] = n == 0xff00;
                a = new byte[8];
                Array.Copy(m, a, 6);
            }
            else if (m[1] == 3)
            {
                a = new byte[5 + 2 * n];
                a[2] = (byte)(2 * n);
                for (int i = 0; i < n; i++)
                {
                    a[3 + 2 * i] = (byte)(Registers[(reg + i) & 0xffff] >> 8);
                    a[4 + 2 * i] = (byte)Registers[(reg + i) & 0xffff];
                }
            }
            else if (m[1] == 6)
            {
                Registers[reg] = n;
                a = new byte[8];
                Array.Copy(m, a, 6);
            }
            else if (m[1] == 16)
            {
                for (int i = 0; i < n; i++) Registers[(reg + i) & 0xffff] = m[7 + 2 * i] << 8 | m[8 + 2 * i];
                a = new byte[8];
                Array.Copy(m, a, 6);
            }
            else return;
            Note("FC" + m[1] + " " + reg + " " + n);
            a[0] = m[0];
            a[1] = m[1];
            int crc = Crc(a, a.Length - 2);
            a[a.Length - 2] = (byte)crc;
            a[a.Length - 1] = (byte)(crc >> 8);
            Answer(a);
        }
    }
}
