// Stand-in for a dbx ZonePRO unit's TCP port (DBX_SERVER): a listener on 127.0.0.1 at a free
// port that accepts connections, records each one and whether the program closed it, and can
// drop them all as a unit losing its link would. Built into the tests, not into the program.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace WELDEREN.Stubs
{
    public class DBXUnit
    {
        public readonly int Port;
        public readonly List<Socket> Connections = new List<Socket>();
        public int ClosedByProgram;
        readonly TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);

        public DBXUnit()
        {
            Listener.Start();
            Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    Socket c = Listener.AcceptSocket();
                    lock (Connections) Connections.Add(c);
                    new Thread(() => Read(c)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
        }

        // What the program sends is read and dropped; an orderly end is its close.
        void Read(Socket c)
        {
            byte[] b = new byte[1024];
            try
            {
                while (c.Receive(b) > 0) { }
                Interlocked.Increment(ref ClosedByProgram);
            }
            catch (SocketException) { }
            catch (System.ObjectDisposedException) { }
        }

        public int Count
        {
            get { lock (Connections) return Connections.Count; }
        }

        public void DropAll()
        {
            lock (Connections) foreach (Socket c in Connections) c.Close();
        }

        public void Stop()
        {
            Listener.Stop();
            DropAll();
        }
    }
}
