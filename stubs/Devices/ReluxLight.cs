// Stands for a RELUX LED light on a serial line: it takes the 13-byte frames 'L' 'O', the plate
// (16 bits), then red, yellow, green and blue (16 bits each, little-endian, 0..10000), then the XOR
// of bytes 2 to 11, and sets its levels (in percent) from each frame whose XOR is right.
using System.Collections.Generic;

namespace WELDEREN.Stubs
{
    public class ReluxLight : Device
    {
        public volatile int Red = -1, Yellow = -1, Green = -1, Blue = -1;
        public int Frames;

        private List<byte> f = new List<byte>();

        public ReluxLight() : base(false)
        {
        }

        protected override void Take(byte b)
        {
            f.Add(b);
            while (f.Count > 0 && (f[0] != 'L' || (f.Count > 1 && f[1] != 'O'))) f.RemoveAt(0);
            if (f.Count < 13) return;
            int x = 0;
            for (int i = 2; i < 12; i++) x ^= f[i];
            if (x == f[12])
            {
                Red = (f[4] | f[5] << 8) / 100;
                Yellow = (f[6] | f[7] << 8) / 100;
                Green = (f[8] | f[9] << 8) / 100;
                Blue = (f[10] | f[11] << 8) / 100;
                Frames++;
                Note(Red + "," + Yellow + "," + Green + "," + Blue);
                f.Clear();
            }
            else f.RemoveAt(0);
        }
    }
}
