// Stands for a device driven by ASCII telegrams on a serial line: STX text ETX BCC End, where BCC is
// the XOR of the text and ETX. It takes a telegram whose BCC is right and answers OK and its end
// character, else ERR and the end character.
using System.Collections.Generic;
using System.Text;

namespace WELDEREN.Stubs
{
    public class AsciiDevice : Device
    {
        public byte End;
        private List<byte> t;   // from STX on; null while waiting for STX

        public AsciiDevice(byte AEnd) : base(false)
        {
            End = AEnd;
        }

        protected override void Take(byte b)
        {
            if (t == null)
            {
                if (b == 2) t = new List<byte>();
                return;
            }
            t.Add(b);
            int etx = t.IndexOf(3);
            if (etx < 0 || t.Count < etx + 3) return;
            int x = 0;
            for (int i = 0; i <= etx; i++) x ^= t[i];
            bool ok = x == t[etx + 1] && t[etx + 2] == End;
            if (ok) Note(Encoding.ASCII.GetString(t.ToArray(), 0, etx));
            t = null;
            Answer((ok ? "OK" : "ERR") + (char)End);
        }
    }
}
