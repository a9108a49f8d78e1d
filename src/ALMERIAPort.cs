using System;
using System.Runtime.InteropServices;
using OpenNETCF.IO.Serial;

namespace WELDEREN
{
    /// <summary>
    /// A serial port opened as its device file with libc, so that a tty and a pseudo-terminal open
    /// alike; the settings go into the termios when the port opens. Open, Send and Receive never
    /// throw: a port that cannot be opened stays closed, and the next Send or Receive tries again.
    /// </summary>
    public class ALMERIAPort
    {
        public BasicPortSettings Settings;
        public DetailedPortSettings DetailedSettings;

        private Global MyGlobal;
        private string MyPortName;
        private int fd = -1;
        private bool OpenFailLogged;

        // open(2) flags, termios bits and poll events: the same values on x86 and Arm Linux
        const int O_RDWR = 2, O_NOCTTY = 0x100, O_NONBLOCK = 0x800, F_SETFL = 4;
        const uint CSIZE = 0x30, CSTOPB = 0x40, CREAD = 0x80, PARENB = 0x100, PARODD = 0x200, CLOCAL = 0x800;
        const uint CMSPAR = 0x40000000, CRTSCTS = 0x80000000, IXON = 0x400, IXOFF = 0x1000;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd { public int fd; public short events; public short revents; }

        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc")] private static extern int fcntl(int fd, int cmd, int arg);
        [DllImport("libc")] private static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] private static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] private static extern int poll(ref PollFd fds, uint nfds, int timeout);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern int cfsetspeed(byte[] termios, uint speed);

        public ALMERIAPort(Global AGlobal, string APortName, DetailedPortSettings ASettings)
        {
            MyGlobal = AGlobal;
            MyPortName = APortName;
            DetailedSettings = ASettings;
            Settings = ASettings.BasicSettings;
        }

        public bool IsOpen
        {
            get { return fd >= 0; }
        }

        public void Open()
        {
            if (IsOpen) return;
            // O_NONBLOCK only for the open itself, so that a line without carrier does not hang it
            int f = open(MyPortName, O_RDWR | O_NOCTTY | O_NONBLOCK);
            if (f < 0)
            {
                if (MyGlobal != null && !OpenFailLogged) MyGlobal.Log("Cannot open serial port " + ToString());
                OpenFailLogged = true;
                return;
            }
            fcntl(f, F_SETFL, 0);
            // glibc's struct termios: c_iflag at 0, c_cflag at 8, 60 bytes in all
            byte[] t = new byte[64];
            if (tcgetattr(f, t) == 0)
            {
                cfmakeraw(t);
                cfsetspeed(t, (uint)Settings.BaudRate);
                uint c = BitConverter.ToUInt32(t, 8) & ~(CSIZE | CSTOPB | PARENB | PARODD | CMSPAR | CRTSCTS);
                c |= CLOCAL | CREAD | (((uint)(Settings.ByteSize - 5) & 3) << 4);
                int p = (int)Settings.Parity;   // none, odd, even, mark, space
                if (p != 0) c |= PARENB;
                if (p == 1 || p == 3) c |= PARODD;
                if (p >= 3) c |= CMSPAR;
                if (Settings.StopBits != OpenNETCF.IO.Serial.StopBits.one) c |= CSTOPB;
                if (DetailedSettings.OutCTS) c |= CRTSCTS;
                uint i = BitConverter.ToUInt32(t, 0) | (DetailedSettings.OutX ? IXON : 0) | (DetailedSettings.InX ? IXOFF : 0);
                Array.Copy(BitConverter.GetBytes(c), 0, t, 8, 4);
                Array.Copy(BitConverter.GetBytes(i), 0, t, 0, 4);
                tcsetattr(f, 0, t);
            }
            fd = f;
            OpenFailLogged = false;
        }

        public void Close()
        {
            if (fd >= 0) close(fd);
            fd = -1;
        }

        public void Dispose()
        {
            Close();
        }

        public void Send(byte[] AData)
        {
            Open();
            if (IsOpen && (long)write(fd, AData, (IntPtr)AData.Length) < 0) Close();
        }

        /// <summary>
        /// Puts the bytes that wait, and those that follow them within ATimeout ms of each other,
        /// into ABuffer and returns their count; with none waiting it returns 0 at once, as the
        /// callers count their waits in loop passes of their own sleep. A device that hung up is
        /// closed, to be opened again on the next use.
        /// </summary>
        public int Receive(int ATimeout, ref byte[] ABuffer)
        {
            byte[] b = new byte[ABuffer.Length];
            int n = 0;
            Open();
            while (IsOpen && n < ABuffer.Length && Ready(n == 0 ? 0 : ATimeout))
            {
                int r = (int)read(fd, b, (IntPtr)(ABuffer.Length - n));
                if (r <= 0)
                {
                    Close();
                    break;
                }
                Array.Copy(b, 0, ABuffer, n, r);
                n += r;
            }
            return n;
        }

        private bool Ready(int ATimeout)
        {
            PollFd p = new PollFd();
            p.fd = fd;
            p.events = 1;   // POLLIN
            return poll(ref p, 1, ATimeout) > 0;
        }

        public override string ToString()
        {
            return MyPortName + "," + (int)Settings.BaudRate + "," + Settings.ByteSize + "," + "NOEMS"[(int)Settings.Parity] + "," + new[] { "1", "1.5", "2" }[(int)Settings.StopBits];
        }
    }
}
