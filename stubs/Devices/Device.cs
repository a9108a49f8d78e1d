// Base of the serial device stand-ins: the line a device sits on, a pseudo-terminal pair whose slave
// end (PortName) the program opens as its serial port, or a TCP listener on loopback (TcpPort) for
// a device behind a serial-to-TCP gateway. A thread hands every byte that comes to Take. Built into
// the tests, not into the program.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace WELDEREN.Stubs
{
    public abstract class Device : IDisposable
    {
        public string PortName;
        public int TcpPort;
        /// <summary>What the device took, one entry a telegram, as text.</summary>
        public List<string> Got = new List<string>();

        private int Master = -1, Slave = -1;
        private TcpListener Listener;
        private Socket Sock;
        private Thread T;
        private volatile bool Done;

        [DllImport("libc")] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern int ptsname_r(int fd, StringBuilder buf, IntPtr len);
        [DllImport("libc")] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc")] static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] static extern int poll(ref PollFd fds, uint nfds, int timeout);
        [DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);

        [StructLayout(LayoutKind.Sequential)]
        struct PollFd { public int fd; public short events; public short revents; }

        protected Device(bool ATcp)
        {
            if (ATcp)
            {
                Listener = new TcpListener(IPAddress.Loopback, 0);
                Listener.Start();
                TcpPort = ((IPEndPoint)Listener.LocalEndpoint).Port;
            }
            else
            {
                StringBuilder n = new StringBuilder(128);
                Master = posix_openpt(2 | 0x100);
                if (Master < 0 || grantpt(Master) != 0 || unlockpt(Master) != 0 || ptsname_r(Master, n, (IntPtr)n.Capacity) != 0)
                    throw new InvalidOperationException("no pseudo-terminal");
                PortName = n.ToString();
                // held open so that the line stays up while the program closes and opens its end
                Slave = open(PortName, 2 | 0x100);
                byte[] t = new byte[64];
                tcgetattr(Slave, t);
                cfmakeraw(t);
                tcsetattr(Slave, 0, t);
            }
            T = new Thread(Run);
            T.IsBackground = true;
            T.Start();
        }

        /// <summary>Handles one byte from the line.</summary>
        protected abstract void Take(byte b);

        protected void Answer(string s)
        {
            Answer(Encoding.ASCII.GetBytes(s));
        }

        protected void Answer(byte[] b)
        {
            if (Master >= 0) write(Master, b, (IntPtr)b.Length);
            else if (Sock != null) Sock.Send(b);
        }

        protected void Note(string s)
        {
            lock (Got) Got.Add(s);
        }

        public bool Has(string s)
        {
            lock (Got) return Got.Contains(s);
        }

        private void Run()
        {
            byte[] buf = new byte[1024];
            while (!Done)
            {
                int n = 0;
                try
                {
                    if (Master >= 0)
                    {
                        PollFd p = new PollFd();
                        p.fd = Master;
                        p.events = 1;
                        if (poll(ref p, 1, 100) > 0) n = (int)read(Master, buf, (IntPtr)buf.Length);
                    }
                    else
                    {
                        // a new connection from the program replaces the one before
                        if (Listener.Pending()) { if (Sock != null) Sock.Close(); Sock = Listener.AcceptSocket(); }
                        if (Sock == null) Thread.Sleep(100);
                        else if (Sock.Poll(100000, SelectMode.SelectRead) && (n = Sock.Receive(buf)) == 0) { Sock.Close(); Sock = null; }
                    }
                    for (int i = 0; i < n; i++) Take(buf[i]);
                }
                catch (SocketException) { Sock = null; }
                catch (Exception e) { Note("ERROR " + e.Message); }
            }
        }

        public void Dispose()
        {
            Done = true;
            T.Join();
            if (Master >= 0) { close(Master); close(Slave); }
            if (Listener != null) Listener.Stop();
            if (Sock != null) Sock.Close();
        }
    }
}
