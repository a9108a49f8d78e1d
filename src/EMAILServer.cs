using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace WELDEREN
{
  /// <summary>
  /// Reads an IMAP mailbox every MyCycle seconds: logs in at ip:port with the DEF texts
  /// EMAIL&lt;index&gt;_USER and EMAIL&lt;index&gt;_PASSWORD, reads the headers of the INBOX messages
  /// newest first and keeps the tokens COUNT, UNSEEN, FROM&lt;n&gt;, SUBJECT&lt;n&gt; and DATE&lt;n&gt;
  /// (n = 1 for the newest) that EMAIL(link;token) reads. A failed cycle leaves the list empty.
  /// Worker states: 0 waits for the cycle, 10 connects, 20 logs in, 30 reads, 40 logs out,
  /// 10000 closes after an error.
  /// </summary>
  public class EMAILServer
  {
    public string MyLine;
    public int s;
    public bool ComError;
    public int MyCycle;
    public List<EMAILMessage> MyMessages = new List<EMAILMessage>();
    public List<EMAILTokens> MyTokens = new List<EMAILTokens>();

    private Global MyGlobal;
    private int MyIndex;
    private string MyIP;
    private int MyPort;
    private IPEndPoint IPEnd;
    private Socket Skt;
    private Stream Rd;
    private Thread t;
    private int MySpeed = 50;
    private DateTime LastCheck;
    private string MyUser = "";
    private string MyPassword = "";
    private int Tag;
    private object mut = new object();
    protected volatile bool running;

    public EMAILServer(Global AGlobal, int APause, string ALine, int AIndex)
    {
      MyGlobal = AGlobal;
      MyCycle = APause;
      MyLine = ALine;
      MyIndex = AIndex;
      MyIP = "127.0.0.255";
      MyPort = 143;
      LastCheck = DateTime.Now;
      s = 0;
    }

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

    public bool GetComError()
    {
      return ComError;
    }

    /// <summary>
    /// An unknown token gives 0 and "&lt;NAT&gt;" and false. Numbers (COUNT, UNSEEN) have the text
    /// "&lt;NAT&gt;", texts the value 0.
    /// </summary>
    public bool FindToken(string AToken, ref double AValue, ref string AText)
    {
      AValue = 0;
      AText = "<NAT>";
      EMAILTokens X;
      X.Name = AToken;
      X.Text = "<NAT>";
      X.Value = 0;
      lock (mut)
      {
        int P = MyTokens.BinarySearch(X, new EMAILTOKENComparer());
        if (P < 0) return false;
        AValue = MyTokens[P].Value;
        AText = MyTokens[P].Text;
      }
      return true;
    }

    void AddToken(List<EMAILTokens> AList, string AName, double AValue, string AText)
    {
      EMAILTokens X;
      X.Name = AName;
      X.Value = AValue;
      X.Text = AText;
      AList.Add(X);
    }

    /// <summary>
    /// The new list replaces the old one at once, so a reader never sees a half-filled list.
    /// </summary>
    void SetTokens(List<EMAILMessage> AMessages)
    {
      List<EMAILTokens> l = new List<EMAILTokens>();
      if (AMessages != null)
      {
        int unseen = 0;
        for (int i = 0; i < AMessages.Count; i++)
        {
          EMAILMessage m = AMessages[i];
          if (m.Flags.IndexOf("\\Seen", StringComparison.OrdinalIgnoreCase) < 0) unseen++;
          AddToken(l, "FROM" + (i + 1), 0, m.From);
          AddToken(l, "SUBJECT" + (i + 1), 0, m.Subject);
          AddToken(l, "DATE" + (i + 1), 0, m.dt == default(DateTime) ? m.Date : m.dt.ToString("dd.MM.yyyy HH:mm:ss"));
        }
        AddToken(l, "COUNT", AMessages.Count, "<NAT>");
        AddToken(l, "UNSEEN", unseen, "<NAT>");
        l.Sort(new EMAILTOKENComparer());
      }
      lock (mut)
      {
        MyTokens = l;
        MyMessages = AMessages ?? new List<EMAILMessage>();
      }
    }

    string ReadLine()
    {
      List<byte> b = new List<byte>();
      int c;
      while ((c = Rd.ReadByte()) != '\n')
      {
        if (c < 0) throw new IOException("connection closed");
        if (c != '\r') b.Add((byte)c);
      }
      return Encoding.UTF8.GetString(b.ToArray());
    }

    string ReadLiteral(int ALength)
    {
      byte[] b = new byte[ALength];
      int n = 0;
      while (n < ALength)
      {
        int r = Rd.Read(b, n, ALength - n);
        if (r <= 0) throw new IOException("connection closed");
        n += r;
      }
      return Encoding.UTF8.GetString(b);
    }

    /// <summary>
    /// Sends one tagged command and reads the untagged replies up to the tagged one into ALines,
    /// each with the literal ({n} and n bytes) it carries in ALiterals. True for a tagged OK.
    /// </summary>
    bool Command(string ACommand, List<string> ALines, List<string> ALiterals)
    {
      string tag = "A" + (++Tag);
      byte[] tx = Encoding.UTF8.GetBytes(tag + " " + ACommand + "\r\n");
      Skt.Send(tx, tx.Length, SocketFlags.None);
      ALines.Clear();
      ALiterals.Clear();
      while (true)
      {
        string line = ReadLine();
        string lit = "";
        if (line.StartsWith(tag + " ")) return line.StartsWith(tag + " OK");
        Match m;
        while ((m = Regex.Match(line, @"\{(\d+)\}$")).Success)
        {
          lit += ReadLiteral(int.Parse(m.Groups[1].Value));
          line = line.Substring(0, m.Index) + ReadLine();
        }
        ALines.Add(line);
        ALiterals.Add(lit);
      }
    }

    static string Quote(string AText)
    {
      return "\"" + AText.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }

    /// <summary>
    /// Decodes the MIME encoded words (=?charset?B|Q?...?=) of a header.
    /// </summary>
    static string Decode(string AText)
    {
      AText = Regex.Replace(AText, @"\?=\s+=\?", "?==?");
      return Regex.Replace(AText, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", m =>
      {
        try
        {
          string v = m.Groups[3].Value;
          List<byte> b = new List<byte>();
          if (m.Groups[2].Value.ToUpper() == "B") b.AddRange(Convert.FromBase64String(v));
          else
            for (int i = 0; i < v.Length; i++)
            {
              if (v[i] == '=' && i + 2 < v.Length) { b.Add(Convert.ToByte(v.Substring(i + 1, 2), 16)); i += 2; }
              else b.Add(v[i] == '_' ? (byte)' ' : (byte)v[i]);
            }
          return Encoding.GetEncoding(m.Groups[1].Value).GetString(b.ToArray());
        }
        catch (Exception) { return m.Value; }
      });
    }

    /// <summary>
    /// An RFC 2822 date ("Tue, 2 Jan 2024 10:00:00 +0100 (CET)") as local time; default(DateTime)
    /// when it does not parse.
    /// </summary>
    static DateTime ParseDate(string ADate)
    {
      string d = Regex.Replace(ADate, @"\([^)]*\)", "");
      d = Regex.Replace(d, @"^\s*[A-Za-z]+,", "");
      d = Regex.Replace(d.Trim(), @"\s+", " ");
      d = Regex.Replace(d, @" (UT|GMT|Z)$", " +0000");
      d = Regex.Replace(d, @" ([+-]\d\d)(\d\d)$", " $1:$2");
      DateTimeOffset o;
      if (DateTimeOffset.TryParseExact(d, new[] { "d MMM yyyy H:mm:ss zzz", "d MMM yyyy H:mm zzz" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out o))
        return o.LocalDateTime;
      return default(DateTime);
    }

    List<EMAILMessage> ReadInbox()
    {
      List<string> lines = new List<string>();
      List<string> lits = new List<string>();
      List<EMAILMessage> list = new List<EMAILMessage>();
      if (!Command("EXAMINE INBOX", lines, lits)) throw new IOException("no INBOX");
      int count = 0;
      foreach (string l in lines)
      {
        Match m = Regex.Match(l, @"^\* (\d+) EXISTS");
        if (m.Success) count = int.Parse(m.Groups[1].Value);
      }
      if (count == 0) return list;
      if (!Command("FETCH 1:* (UID FLAGS BODY.PEEK[HEADER.FIELDS (FROM SUBJECT DATE MESSAGE-ID)])", lines, lits)) throw new IOException("FETCH failed");
      for (int i = 0; i < lines.Count; i++)
      {
        Match m = Regex.Match(lines[i], @"^\* (\d+) FETCH");
        if (!m.Success) continue;
        EMAILMessage msg = new EMAILMessage();
        msg.Nr = int.Parse(m.Groups[1].Value);
        m = Regex.Match(lines[i], @"UID (\d+)");
        if (m.Success) msg.UID = int.Parse(m.Groups[1].Value);
        m = Regex.Match(lines[i], @"FLAGS \(([^)]*)\)");
        if (m.Success) msg.Flags = m.Groups[1].Value;
        foreach (string h in Regex.Replace(lits[i], @"\r?\n[ \t]+", " ").Split('\n'))
        {
          int c = h.IndexOf(':');
          if (c < 0) continue;
          string v = Decode(h.Substring(c + 1).Trim());
          switch (h.Substring(0, c).Trim().ToUpper())
          {
            case "FROM": msg.From = v; break;
            case "SUBJECT": msg.Subject = v; break;
            case "DATE": msg.Date = v; msg.dt = ParseDate(v); break;
            case "MESSAGE-ID": msg.MessageID = v; break;
          }
        }
        list.Add(msg);
      }
      list.Sort(new EMAILDateComparer());
      return list;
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

    public void ThreadProc()
    {
      List<string> lines = new List<string>();
      List<string> lits = new List<string>();

      while (Running)
      {
        Thread.Sleep(MySpeed);
        try
        {
          switch (s)
          {
            case 0:
              if (DateTime.Now > LastCheck)
              {
                LastCheck = DateTime.Now.AddSeconds(MyCycle);
                s = 10;
              }
              break;

            case 10: // connect and read the greeting
              Skt = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
              Skt.ReceiveTimeout = 10000;
              Skt.Connect(IPEnd);
              Rd = new BufferedStream(new NetworkStream(Skt));
              Tag = 0;
              if (!ReadLine().StartsWith("* OK")) throw new IOException("no IMAP greeting");
              s = 20;
              break;

            case 20:
              if (!Command("LOGIN " + Quote(MyUser) + " " + Quote(MyPassword), lines, lits))
              {
                Console.WriteLine("EMAIL login failed:" + MyIP + ":" + MyPort + "," + MyUser);
                s = 10000;
                break;
              }
              s = 30;
              break;

            case 30:
              SetTokens(ReadInbox());
              ComError = false;
              s = 40;
              break;

            case 40: // the mailbox is read: a failing logout does not undo that
              try { Command("LOGOUT", lines, lits); }
              catch (Exception) { }
              Close();
              s = 0;
              break;

            case 10000:
              Close();
              SetTokens(null);
              ComError = true;
              s = 0;
              break;
          }
        }
        catch (Exception ex)
        {
          Console.WriteLine("EMAIL error " + MyIP + ":" + MyPort + ":" + ex.Message);
          s = 10000;
        }
      }
      Close();
    }

    /// <summary>
    /// The user and password are read here, once per start, from the DEF texts of this link.
    /// </summary>
    public void Start()
    {
      MyUser = MyGlobal.SearchStringDefinition("EMAIL" + MyIndex + "_USER");
      MyPassword = MyGlobal.SearchStringDefinition("EMAIL" + MyIndex + "_PASSWORD");
      Running = true;
      t = new Thread(new ThreadStart(ThreadProc));
      t.IsBackground = true;
      t.Priority = ThreadPriority.BelowNormal;
      t.Name = "EMAIL:" + MyIP + "," + MyPort;
      t.Start();
    }

    /// <summary>
    /// Clears the flag and closes the socket, so a read that waits ends at once.
    /// </summary>
    public void Stop()
    {
      if (!Running) return;
      Running = false;
      Close();
    }
  }
}
