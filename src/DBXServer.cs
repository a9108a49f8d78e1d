using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace WELDEREN
{
  /// <summary>
  /// The TCP link to dbx ZonePRO units: holds a connection to ip:port, reads and drops what the
  /// unit sends, and connects again about a second after a loss. Keeps the units' types and nodes
  /// (DBX_UNIT). Worker states: 0 connects, 10 holds the connection, 10000 closes, 10010 waits.
  /// </summary>
  public class DBXServer
  {
    public int s;
    public int Pause;
    public bool ComError;
    public List<DBXUnits> MyUnits = new List<DBXUnits>();
    public List<int> MyNodes = new List<int>();

    private string MyIP = "127.0.0.255";
    private int MyPort = 3804;
    private IPEndPoint IPEnd;
    private Socket Skt;
    private Thread t;
    private int MySpeed = 50;
    byte[] RX = new byte[2048];
    protected volatile bool running;

    public bool Running
    {
      get { return running; }
      set { running = value; }
    }

    public void SetIP(string IP, int Port)
    {
      long m = 0;
      Scanner MyExpression = new Scanner();
      MyExpression.Load(IP);
      MyIP = IP;
      MyPort = Port;
      if (!MyExpression.ScanIP(ref m)) m = 0;
      IPEnd = new IPEndPoint(m, Port);
      ComError = true;
    }

    public void SetDBXType(int AIndex, DBXUnits AType, int ANode)
    {
      while (MyUnits.Count <= AIndex)
      {
        MyUnits.Add(DBXUnits.DBX_NONE);
        MyNodes.Add(0);
      }
      MyUnits[AIndex] = AType;
      MyNodes[AIndex] = ANode;
    }

    public void ThreadProc()
    {
      while (Running)
      {
        Thread.Sleep(MySpeed);
        try
        {
          switch (s)
          {
            case 0:
              Skt = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
              Skt.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, 1);
              // The connect is waited for in steps, so Stop does not wait for a slow one.
              IAsyncResult ar = Skt.BeginConnect(IPEnd, null, null);
              for (int i = 0; !ar.AsyncWaitHandle.WaitOne(MySpeed); i++)
                if (!Running || i > 100) throw new SocketException((int)SocketError.TimedOut);
              Skt.EndConnect(ar);
              Console.WriteLine("DBX connected:" + MyIP + ":" + MyPort);
              ComError = false;
              s = 10;
              break;

            case 10: // readable with nothing to read: the unit has closed the connection
              if (Skt.Poll(0, SelectMode.SelectRead) && Skt.Receive(RX) == 0) s = 10000;
              break;

            case 10000:
              Close();
              ComError = true;
              Pause = 20;
              s = 10010;
              break;

            case 10010:
              if (--Pause <= 0) s = 0;
              break;
          }
        }
        catch (Exception ex)
        {
          Console.WriteLine("DBX error " + MyIP + ":" + MyPort + ":" + ex.Message);
          s = 10000;
        }
      }
      Close();
    }

    void Close()
    {
      Socket k = Skt;
      Skt = null;
      if (k != null)
      {
        try { k.Shutdown(SocketShutdown.Both); }
        catch { }
        k.Close();
      }
    }

    public void Start()
    {
      Running = true;
      t = new Thread(new ThreadStart(ThreadProc));
      t.IsBackground = true;
      t.Name = "DBX:" + MyIP + "," + MyPort;
      t.Start();
    }

    /// <summary>
    /// Ends the worker and waits for it; each of its steps takes at most MySpeed ms.
    /// </summary>
    public void Stop()
    {
      if (!Running) return;
      Running = false;
      t.Join();
    }
  }
}
