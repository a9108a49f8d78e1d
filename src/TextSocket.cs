/*
 * Keeps a TCP text conversation with one remote endpoint on a background thread, polling a sorted
 * table of named values and storing the numbers or text that come back. Callers register names
 * through FindToken or UpdateToken, and ThreadProc batches those names into "|"-separated
 * requests, sends them, waits for a terminated reply and parses "name:value" segments back into
 * the table. Queued commands from AddTxCommand go out ahead of polling, and replies can be queued
 * for CheckRxCommand depending on MyCheckResults. Every shared list is guarded by mut, and SetIP
 * must run before Start because the connect step uses the endpoint it builds.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;

namespace WELDEREN
{
  /// <summary>
  /// Drives the connection as a state machine held in s: 0 connects, 10 sends or listens, 20 waits
  /// for a reply, 30 parses it, and 10000/10010 close the socket and wait before reconnecting.
  /// </summary>
  public class TextSocket
  {
    /// <summary>
    /// Shared send and receive buffers; every outgoing request is encoded into TX and every Receive
    /// call fills RX from index 0.
    /// </summary>
    byte[] TX = new byte[5000];
    byte[] RX = new byte[5000];

    public string IP;
    public int Port;

    int RXLength;

    private System.Net.Sockets.Socket Skt;
    private System.Net.IPEndPoint IPEnd;
    private System.Threading.Thread t;

    /// <summary>
    /// Current state of the ThreadProc state machine; getState exposes it to callers.
    /// </summary>
    public int s;
    /// <summary>
    /// Countdown in outer-loop ticks, used both as the reply timeout in state 20 and as the
    /// reconnect delay in state 10010.
    /// </summary>
    public int Pause;

    private string MyIP;
    private int MyPort;
    /// <summary>
    /// True from SetIP and after connect or any socket error, false once a send has gone through.
    /// </summary>
    public bool ComError;

    string rxmsg;

    /// <summary>
    /// FIFO queues of Text_Tx_Commands and Text_Rx_Commands structs; all access goes through mut,
    /// except the Count checks.
    /// </summary>
    private ArrayList MyTxCmds = new ArrayList();
    private ArrayList MyRxCmds = new ArrayList();

    /// <summary>
    /// Kept sorted by TOKENComparer so BinarySearch in UpdateToken and FindToken can locate
    /// entries.
    /// </summary>
    public List<Tokens> MyTokens = new List<Tokens>();

    /// <summary>
    /// Sleep in milliseconds between outer-loop passes; SetSpeed clamps it to 10..5000.
    /// </summary>
    private int MySpeed = 50;
    private Global MyGlobal;

    /// <summary>
    /// MyMode 1 keeps the connection open after a reply and reads unsolicited data while idle;
    /// MyASCIISocket 1 selects ASCII, 2 ISO-8859-1, any other value UTF-16; MyCheckResults picks
    /// how replies are handled in states 10 and 30.
    /// </summary>
    private int MyMode;
    private int MyASCIISocket;
    private int MyCheckResults;

    private Text_Rx_Commands LastRxCmd;

    private int Errors;

    /// <summary>
    /// Single lock shared by the worker thread and callers for the token table, both queues and the
    /// clear flag.
    /// </summary>
    private object mut = new object();

    protected volatile bool running;
    /// <summary>
    /// Position in MyTokens where the next polling request resumes, so large tables are covered
    /// over several requests.
    /// </summary>
    int TokenIndex;
    /// <summary>
    /// Set by ClearAllTokens so the worker clears the table again at the start of its next state-10
    /// pass.
    /// </summary>
    bool DoClearAllTokens;

    /// <summary>
    /// MySendLength is the clamped batch limit in characters; MyMaxSendLength keeps the raw
    /// constructor argument without clamping.
    /// </summary>
    int MySendLength;
    public int MyMaxSendLength;
    public string MyLine;
    public int MyUpdate;

    /// <summary>
    /// Stores configuration only; no socket or thread exists until SetIP and Start are called.
    /// </summary>
    public TextSocket(Global AGlobal, int AMode, int ASCIISocket, int CheckResults, int MaxSendLength, int DoUpdate, string ALine)
    {
      MyUpdate = DoUpdate;
      MyLine = ALine;
      // SetSendLength clamps to 0..2000, so MySendLength can differ from the MyMaxSendLength
      // stored next.
      SetSendLength(MaxSendLength);
      MyMaxSendLength = MaxSendLength;
      MyMode = AMode;
      MyGlobal = AGlobal;
      MyASCIISocket = ASCIISocket;
      MyCheckResults = CheckResults;

      Errors = 0;
      Skt = null;
      IPEnd = null;
      t = null;
      s = 0;

      MyIP = "127.0.0.255";
      MyPort = 502;

      MyTokens.Clear();
      TokenIndex = 0;
    }

    /// <summary>
    /// Closes any socket still open when the object is finalized.
    /// </summary>
    ~TextSocket()
    {
      if (Skt != null)
      {
        Skt.Close();
        Skt = null;
      }
    }

    public bool Running
    {
        get { return running; }
        set { running = value; }
    }


    /// <summary>
    /// Parses the address text with Scanner into a numeric address and builds the endpoint that
    /// state 0 connects to.
    /// </summary>
    public void SetIP(string IP,int Port)
    {
      long m = 0;
      Scanner MyExpression = new Scanner();
      // decode ip address string into a long
      MyExpression.Load(IP);
      MyIP = IP;
      MyPort = Port;
      // A failed parse leaves m at 0, so the endpoint gets address 0 rather than throwing here.
      if (!MyExpression.ScanIP(ref m)) m = 0;
      MyExpression = null;

      IPEnd = null;
      IPEnd = new IPEndPoint(m, Port);
      // Marks the link as not yet working until a send succeeds.
      ComError = true;
    }

    public string GetIP()
    {
      return MyIP;
    }
    public int GetPort()
    {
      return MyPort;
    }

    public bool GetComError()
    {
      return ComError;
    }

    /// <summary>
    /// Inserts a new name or overwrites Value and Text of an existing one, keeping MyTokens sorted.
    /// </summary>
    public void UpdateToken(string AToken, double AValue, string AText)
    {
      Tokens X;
      int P;
      X.Name = AToken;
      X.Text = AText;
      X.Value = AValue;
      lock (mut)
      {
        // A negative result means the name is absent; the Add below appends it and the following
        // Sort restores the order BinarySearch needs.
        P = MyTokens.BinarySearch(X, new TOKENComparer());
      }
      if (P < 0)
      {
        lock (mut)
        {
          MyTokens.Add(X);
          Console.WriteLine("Adding:" + X.Name);
          MyTokens.Sort(new TOKENComparer());
        }
      }
      else
        lock (mut)
        {
          try
          {
            // Tokens is a struct, so the entry is copied out, changed and written back to index P.
            X = MyTokens[P];
            X.Text = AText;
            X.Value = AValue;
            MyTokens[P] = X;
          }
          catch (ArgumentOutOfRangeException ex)
          {
            Log(ex.Message + ":" + X.Name);
          }
        }
    }

    /// <summary>
    /// Returns true with the stored value and text when the name exists; otherwise returns false
    /// with 0 and "&lt;NAT&gt;" and registers the name so the worker starts polling it.
    /// </summary>
    public bool FindToken(string AToken, ref double AValue, ref string AText)
    {
      AValue = 0;
      AText = "<NAT>";
      Tokens X;
      int P;
      X.Name = AToken;
      X.Text = "<NAT>";
      X.Value = 0;
      lock (mut)
      {
        P = MyTokens.BinarySearch(X, new TOKENComparer());
        if (P >= 0)
        {
          AValue = MyTokens[P].Value;
          AText = MyTokens[P].Text;
        }
      }
      // Registering with value 0 and text "<NAT>" means the next successful reply replaces these
      // placeholders.
      if (P < 0)
      {
        UpdateToken(AToken, 0, "<NAT>");
      }
      if (P >= 0) return true;
      return false;
    }




    /// <summary>
    /// Worker loop started by Start; runs until Running is cleared, then shuts down the socket.
    /// </summary>
    public void ThreadProc()
    {
      DateTime LastUpdate = DateTime.Now;
      string line = "";
      int i;

      Scanner MyExpression;
      MyExpression = new Scanner();
      Text_Tx_Commands TxCmd;
      Text_Rx_Commands RxCmd;



      // Each outer pass sleeps MySpeed ms, so counts in Pause are measured in these ticks.
      while (Running)
      {
        try
        {
          Thread.Sleep(MySpeed);

          // A continue re-enters the switch immediately without sleeping; a break in the switch
          // reaches the break at the end of this loop and waits for the next outer pass.
          while (true)
          {
          switch (s)
          {
            // Any existing socket is closed first, so re-entering state 0 after a reply (when
            // MyMode is not 1 and MyCheckResults is not 3) reconnects on a fresh socket.
            case 0 : //Create a socket and connect to the other end
              if (Skt != null) Skt.Close();
              Skt = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
              Skt.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.DontLinger, 1);
              Skt.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive, 1);
              Skt.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.Debug, 1);
              Console.WriteLine("Connecting to:" + MyIP + ":" + MyPort);
              // A connect failure throws SocketException, which the catch below turns into state
              // 10000.
              Skt.Connect(IPEnd);
              Log("Socket connect");
              ComError = true;
              s = 10;
              break;

            case 10:
              //Once connected receive data and Tx data
              if (DoClearAllTokens)
              {
                lock (mut)
                {
                  MyTokens.Clear();
                  TokenIndex = 0;
                  DoClearAllTokens = false;
                }
              }

              if (MyTxCmds.Count == 0)//If the tx que is empty then find a token
              {
                // With no tokens registered and MyUpdate nonzero, an "UPDATE" command is queued at
                // most once every 10 s; it is sent by the tx-queue branch further down in this
                // same pass.
                if ((MyTokens.Count == 0) && (DateTime.Now >= LastUpdate) && (MyUpdate != 0))//If the token que is empty and it is time then ad Update
                {
                  AddTxCommand("UPDATE");
                  LastUpdate = DateTime.Now.AddMilliseconds(10000);
                }
                else
                {
                  string repaddr="";
                  lock (mut)
                  {
                    // Builds one request from consecutive token names starting at TokenIndex,
                    // wrapping to 0 and stopping once the end of the table is reached.
                    while (MyTokens.Count > 0)
                    {
                      if (TokenIndex >= MyTokens.Count)
                      {
                        TokenIndex = 0;
                        break;
                      }
                      // With a nonzero MySendLength, names are joined with "|" while the text
                      // stays under the limit; e.g. limit 20 and names A1, B22, C333 give "A1|B22"
                      // (6), then 6+1+4=11 < 20 gives "A1|B22|C333".
                      if (MySendLength > 0)
                      {

                        // The first name is always taken even if it alone exceeds MySendLength, so
                        // the loop cannot stall on a long name.
                        if ((repaddr != "") && ((repaddr.Length + 1 + MyTokens[TokenIndex].Name.Length) >= MySendLength)) break;

                        if (repaddr != "") repaddr += "|";
                        repaddr += MyTokens[TokenIndex++].Name;
                        // In mode 3 each name is followed by a carriage return, which counts
                        // toward the length check for the next name.
                        if (MyCheckResults == 3)
                            repaddr += "\r";
                      }
                      else
                      {
                          // A MySendLength of 0 sends exactly one name per request.
                          repaddr = MyTokens[TokenIndex++].Name;
                          if (MyCheckResults == 3)
                          {
                              repaddr += "\r";
                              break;
                          }
                          else
                          break;
                      }

                    }
                  }
                  if (repaddr != "")
                  {

                    if (MyASCIISocket == 1) 
                    {
                      // ASCII requests end with a single zero byte.
                      i = System.Text.Encoding.ASCII.GetBytes(repaddr, 0, repaddr.Length, TX, 0);
                      TX[i++] = 0;
                    }
                    else if(MyASCIISocket==2)
                    {
                      // ISO-8859-1 requests get a zero terminator except in mode 3, where the
                      // trailing carriage return ends the request.
                      i = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(repaddr, 0, repaddr.Length, TX, 0);
                      if (MyCheckResults != 3) TX[i++] = 0;
                    }
                    else
                    {
                      // UTF-16 requests end with two zero bytes, one full zero character.
                      i = System.Text.Encoding.Unicode.GetBytes(repaddr, 0, repaddr.Length, TX, 0);
                      TX[i++] = 0;
                      TX[i++] = 0;
                    }

                    // Cleared before sending so state 20 accumulates only the reply to this
                    // request.
                    rxmsg = "";
                    Skt.Send(TX, i, SocketFlags.None);

                    Log("Send:" + repaddr);

                    ComError = false;
                    s = 20;
                    // Reply timeout in ticks: e.g. MySpeed 50 gives Pause 20, about 1000 ms of
                    // waiting in state 20.
                    Pause = 1000/MySpeed;
                    // Enters state 20 in the same pass so a quick reply can be read without an
                    // extra sleep.
                    continue;
                  }


                }
              }

              // Queued commands are sent one per pass with the same encoding and terminator rules
              // as token requests.
              if (MyTxCmds.Count > 0)//If the tx que is not empty then
              {
                

                lock (mut)
                {
                  TxCmd = (Text_Tx_Commands)MyTxCmds[0];//tx it
                  MyTxCmds.RemoveAt(0);
                }

                if (MyASCIISocket == 1)
                {
                  i = System.Text.Encoding.ASCII.GetBytes(TxCmd.Command, 0, TxCmd.Command.Length, TX, 0);
                  TX[i++] = 0;
                }
                else if (MyASCIISocket == 2)
                {
                  i = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(TxCmd.Command, 0, TxCmd.Command.Length, TX, 0);
                  if (MyCheckResults != 3) TX[i++] = 0;
                }
                else
                {
                  i = System.Text.Encoding.Unicode.GetBytes(TxCmd.Command, 0, TxCmd.Command.Length, TX, 0);
                  TX[i++] = 0;
                  TX[i++] = 0;
                }

                rxmsg = "";
                Skt.Send(TX, i, SocketFlags.None);

                Log("Send:" + TxCmd.Command);

                ComError = false;
                s = 20;
                Pause = 1000 / MySpeed;
                break;
              }
              else
              {
                // Only mode 1 reads data while no request is outstanding; other modes just wait
                // for the next pass.
                if (MyMode != 1)
                  break;
                if (Skt.Available != 0)
                {
                  RXLength = Skt.Receive(RX);

                  if (MyASCIISocket == 1)
                  {

                      rxmsg += System.Text.Encoding.ASCII.GetString(RX, 0, RXLength);
                      // A message is complete when the last received byte is zero; partial chunks
                      // stay in rxmsg until then.
                      if (RX[RXLength - 1] == 0)
                      {
                          Log("RX1:" + rxmsg);
                          // MyCheckResults 1 discards unsolicited messages, 2 queues them for
                          // CheckRxCommand and records the last one, any other value only records
                          // the last one.
                          if (MyCheckResults == 1)
                          {
                              rxmsg = "";
                              break;
                          }

                          else if (MyCheckResults == 2)
                          {
                              RxCmd.Command = rxmsg;
                              RxCmd.TimeStamp = DateTime.Now;
                              lock (mut)
                              {
                                  MyRxCmds.Add(RxCmd);
                              }
                              LastRxCmd = RxCmd;
                              rxmsg = "";
                              continue;
                          }
                          else
                          {
                              RxCmd.Command = rxmsg;
                              RxCmd.TimeStamp = DateTime.Now;
                              LastRxCmd = RxCmd;
                              rxmsg = "";
                              continue;
                          }

                      }
                  }

                  else if (MyASCIISocket == 2)
                  {

                      rxmsg += System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(RX, 0, RXLength);
                      // In mode 3 a trailing carriage return also ends the message, and that byte
                      // is then zeroed in RX.
                      if ((RX[RXLength - 1] == 0) || ((MyCheckResults == 3) && (RX[RXLength - 1] == 13)))//0x0d
                      {
                          if (MyCheckResults == 3)
                          {
                              RX[RXLength - 1] = 0;
                              RXLength--;
                          }
                          Log("RX1:" + rxmsg);
                          if (MyCheckResults == 1)
                          {
                              rxmsg = "";
                              break;
                          }



                          else if (MyCheckResults == 2)
                          {
                              RxCmd.Command = rxmsg;
                              RxCmd.TimeStamp = DateTime.Now;
                              lock (mut)
                              {
                                  MyRxCmds.Add(RxCmd);
                              }
                              LastRxCmd = RxCmd;
                              rxmsg = "";
                              continue;
                          }
                          else
                          {
                              RxCmd.Command = rxmsg;
                              RxCmd.TimeStamp = DateTime.Now;
                              LastRxCmd = RxCmd;
                              rxmsg = "";
                              continue;
                          }

                      }
                  }

                  else
                  {
                      rxmsg += System.Text.Encoding.Unicode.GetString(RX, 0, RXLength);
                      // UTF-16 messages end when the final two bytes are both zero.
                      if ((RXLength >= 2) && (RX[RXLength - 1] == 0) && (RX[RXLength - 2] == 0))
                      {
                          Log("Data received:" + rxmsg);
                          if (MyCheckResults == 1)
                          {
                              rxmsg = "";
                              break;
                          }



                          else if (MyCheckResults == 2)
                          {
                              RxCmd.Command = rxmsg;
                              RxCmd.TimeStamp = DateTime.Now;
                              lock (mut)
                              {
                                  MyRxCmds.Add(RxCmd);
                              }
                              LastRxCmd = RxCmd;
                              rxmsg = "";
                          continue;
                          }
                          else
                          {
                              RxCmd.Command = rxmsg;
                              RxCmd.TimeStamp = DateTime.Now;
                              LastRxCmd = RxCmd;
                              rxmsg = "";
                          continue;
                          }

                      }
                  }
                }
              }
              break;

          // Appends each chunk to rxmsg and moves to state 30 once a terminator arrives; otherwise
          // counts down Pause and returns to state 10 without parsing when it reaches zero.
          case 20:  //Wait for reply
              if (Skt.Available != 0)
              {
                RXLength = Skt.Receive(RX);

                if (MyASCIISocket == 1)
                {

                  line = System.Text.Encoding.ASCII.GetString(RX, 0, RXLength);
                  rxmsg += line;
                  // Only the last byte of the latest chunk is tested, so a zero inside a chunk
                  // does not end the reply.
                  if (RX[RXLength - 1] == 0)
                  {
                    Log("RX2:" + rxmsg);
                    s = 30;
                            continue;
                  }
                  else if( MyCheckResults == 3 && rxmsg.IndexOf('\r')>=0)
                  {
                        // In mode 3 an ASCII reply ends at the first carriage return; the text is
                        // cut there only when at least three characters precede it.
                        int pos = rxmsg.IndexOf('\r');
                        if (pos > 2)
                        {
                            rxmsg = rxmsg.Substring(0, pos);
                        }
                        Log("RX3:" + rxmsg);
                        s = 30;
                        continue;
                  }
                }
                else if(MyASCIISocket==2)
                {
                  line = System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(RX, 0, RXLength);
                  rxmsg += line;
                  if (RX[RXLength - 1] == 0)
                  {
                      Log("RX2:" + rxmsg);
                      s = 30;
                      continue;
                  }
                  else if ((MyCheckResults == 3) && ((RX[RXLength - 1]==13)))
                  {
                          // The terminator byte is zeroed in RX, while rxmsg still keeps the
                          // carriage return; mode 3 parsing later strips it.
                          RX[RXLength - 1] = 0;
                          RXLength--;
                      Log("RX2:" + rxmsg);
                      s = 30;
                      continue;
                  }
                }
                else
                {
                    rxmsg += System.Text.Encoding.Unicode.GetString(RX, 0, RXLength);
                    // UTF-16 replies need both of the last two bytes to be zero.
                    if ((RXLength >= 2) && (RX[RXLength - 1] == 0) && (RX[RXLength - 2] == 0))
                    {
                        s = 30;
                        continue;
                    }
                }
              }
              
              // Each pass without a complete reply uses one tick; at zero the worker goes back to
              // state 10 and the partial reply is dropped at the next send.
              if (--Pause <= 0)
              {
                s = 10;
              }
              break;

          // Handles the completed reply according to MyCheckResults, then picks the next state.
          case 30://If data was received or the com tx or timed out, then process it
              Log("Data received:" + rxmsg);
              // Mode 1 parses a "|"-separated list of segments such as "temp:21.5|name:text"; bare
              // OK or ERR segments are skipped, and parsing stops at the first segment not
              // followed by "|".
              if (MyCheckResults == 1)
              {
                bool GoodLine = true;
                bool SkipLine = false;
                string TempToken="";
                string TempSubToken = "";
                string TempText = "<NAT>";
                double TempValue = 0;

                MyExpression.Load(rxmsg);
                while (true)
                {
                  SkipLine = false;
                  GoodLine = true;
                  TempSubToken = "";
                  TempText = "<NAT>";
                  if (MyExpression.ScanToken("OK"))
                  {
                    if (!MyExpression.ScanToken("|")) break;
                  }
                  else if (MyExpression.ScanToken("OK\n"))
                  {
                    if (!MyExpression.ScanToken("|")) break;
                  }
                  else if (MyExpression.ScanToken("ERR"))
                  {
                    if (!MyExpression.ScanToken("|")) break;
                  }
                  else if (MyExpression.ScanToken("ERR\n"))
                  {
                    if (!MyExpression.ScanToken("|")) break;
                  }
                  else
                  {
                    //read token
                    if(!MyExpression.ScanName(ref TempToken))GoodLine=false;
                    if(!MyExpression.ScanToken(":"))GoodLine=false;
                    // When no number follows the colon, the segment may hold a sub-name and a
                    // second colon before the number, or else a text value.
                    if (!MyExpression.ScanFloat(ref TempValue))
                    {
                      TempSubToken="";
                      if (MyExpression.ScanName1(ref TempSubToken) && !MyExpression.ScanToken(":")) GoodLine = false;
                      if (!MyExpression.ScanFloat(ref TempValue))
                      {
                        if (!MyExpression.ScanText(ref TempText)) { GoodLine = false; }
                      }
                      else
                      {
                        TempText = "<NAT>";
                        // Finding a number after the sub-name marks the segment good even if an
                        // earlier scan step failed.
                        GoodLine = true;
                      }
                    }
                    // Anything after a comma up to the end of the line is ignored.
                    if (MyExpression.ScanToken(","))
                      MyExpression.IgnoreRestOfLine2();
                    // A following "|" means another segment comes; otherwise the segment must end
                    // the line to count as good.
                    if (MyExpression.ScanToken("|"))
                      SkipLine = true;
                    else if(!MyExpression.ScanEOL()) GoodLine = false;
                    
                    // Good segments are stored under "name" or "name:subname", adding the name to
                    // the table if it was not there.
                    if (GoodLine )
                    {
                      if( TempSubToken=="")
                        line=TempToken;
                      else
                        line=TempToken + ":" + TempSubToken;
                      // Prints a console message whenever this particular token reads zero.
                      if (line == "#GDI14" && TempValue == 0)
                          Console.WriteLine("DI14 Error");
                      UpdateToken(line, TempValue, TempText);
                    }
                    if (SkipLine == false) break;
                  }
                }


              }
              else if (MyCheckResults == 2)
              {
                // Mode 2 passes the raw reply to callers through the rx queue as well as
                // LastRxCmd.
                RxCmd.Command = rxmsg;
                RxCmd.TimeStamp = DateTime.Now;
                lock (mut)
                {
                  MyRxCmds.Add(RxCmd);
                }
                LastRxCmd = RxCmd;
              }

              else if (MyCheckResults == 3)
              {
                  bool GoodLine = true;
                  bool SkipLine = false;
                  string TempToken = "";
                  string TempSubToken = "";
                  string TempText = "<NAT>";
                  double TempValue = 0;

                  if (MyCheckResults == 3)
                  {
                     
                      // Carriage returns added by mode 3 framing are removed before parsing so
                      // they cannot break the scanner's end-of-line checks.
                      rxmsg = rxmsg.Replace("\r", "");
                  }

                MyExpression.Load(rxmsg);
                while (true)
                {
                  SkipLine = false;
                  GoodLine = true;
                  TempSubToken = "";
                  TempText = "<NAT>";
                  if (MyExpression.ScanToken("OK"))
                  {
                    if (!MyExpression.ScanToken("|")) break;
                  }
                  else if (MyExpression.ScanToken("OK\n"))
                  {
                    if (!MyExpression.ScanToken("|")) break;
                  }
                  else if (MyExpression.ScanToken("ERR"))
                  {
                    if (!MyExpression.ScanToken("|")) break;
                  }
                  else if (MyExpression.ScanToken("ERR\n"))
                  {
                    if (!MyExpression.ScanToken("|")) break;
                  }
                  else
                  {
                    //read token
                      if (!MyExpression.ScanNameTillColon(ref TempToken)) GoodLine = false;
                      // Same grammar as mode 1, except the main name is read with
                      // ScanNameTillColon.
                      if (!MyExpression.ScanToken(":")) GoodLine = false;
                    if (!MyExpression.ScanFloat(ref TempValue))
                    {
                      TempSubToken = "";
                      if (MyExpression.ScanName1(ref TempSubToken) && !MyExpression.ScanToken(":")) GoodLine = false;
                      if (!MyExpression.ScanFloat(ref TempValue))
                      {
                        if (!MyExpression.ScanText(ref TempText)) { GoodLine = false; }
                      }
                      else
                      {
                        TempText = "<NAT>";
                        GoodLine = true;
                      }
                    }
                    if (MyExpression.ScanToken(","))
                      MyExpression.IgnoreRestOfLine2();
                    if (MyExpression.ScanToken("|"))
                      SkipLine = true;
                    else if (!MyExpression.ScanEOL())
                      GoodLine = false;


                    if (GoodLine)
                    {
                      if (TempSubToken == "")
                        line = TempToken;
                      else
                        line = TempToken + ":" + TempSubToken;
                      UpdateToken(line, TempValue, TempText);
                    }
                    if (SkipLine == false) break;
                  }
                }


              }

                else
              {
                // For any other MyCheckResults value the reply is only kept as the last received
                // command.
                RxCmd.Command = rxmsg;
                RxCmd.TimeStamp = DateTime.Now;
                LastRxCmd = RxCmd;
              }

              // Mode 1 or reply mode 3 keeps the socket and returns to sending; all other
              // configurations reconnect through state 0 before the next request.
              if(MyMode == 1 || MyCheckResults == 3)
                s = 10;
              else
                s = 0;

              continue;

          // Error state: closes any socket, counts the error and waits 10 ticks before
          // reconnecting; e.g. MySpeed 50 gives about 500 ms.
          case 10000:
            Log("Error :" + MyIP + ":" + MyPort.ToString());
            if (Skt != null)
            {
              Skt.Shutdown(System.Net.Sockets.SocketShutdown.Both);
              Skt.Close();
              Skt = null;
            }
            ComError = true;
            Errors++;
            Pause = 10;
            s = 10010;
            break;

          // Counts down one tick per outer pass and returns to state 0 at zero.
          case 10010:
            if (--Pause == 0)
            {
              s = 0;
            }
            break;
          }
          // Leaves the inner loop after any break in the switch so the next pass sleeps first.
          break;
          }
        }
        catch (SocketException SE)
        {
          // Every socket error closes the connection and goes to state 10000, which counts the
          // error and schedules a reconnect.
          Log("Socket exception:,"+SE.Message);
            if (Skt != null)
          {
              try { Skt.Shutdown(System.Net.Sockets.SocketShutdown.Both); }
              catch { }
              Skt.Close();
              Skt = null;
          }
          ComError = true;
          s = 10000;
        }

      }

      // Runs after Stop clears Running, closing the connection from the worker thread.
      if (Skt != null)
      {
        Skt.Shutdown(System.Net.Sockets.SocketShutdown.Both);
        Skt.Close();
        Skt = null;
      }
    }

    /// <summary>
    /// Running is set before the thread starts so the loop in ThreadProc does not exit on its first
    /// check.
    /// </summary>
    public void Start()
    {
      Running = true;
      t = new Thread(new ThreadStart(ThreadProc));
      // A background thread does not keep the process alive on exit.
      t.IsBackground = true;
      t.Priority = ThreadPriority.BelowNormal;
      t.Name = "TXTTCP:" + MyIP + "," + MyPort;
      Console.WriteLine("Starting TXTTCP thread:" + t.Name);
      t.Start();
    }

    /// <summary>
    /// Only clears the flag; the worker finishes its current pass and closes the socket itself.
    /// </summary>
    public void Stop()
    {
      if (!Running) return;
      Running = false;
    }

    /// <summary>
    /// Appends to the tx queue; the worker sends queued commands before polling tokens.
    /// </summary>
    public void AddTxCommand(string ACommand)
    {
      Text_Tx_Commands msg;

      msg.Command = ACommand;
      msg.TimeStamp = DateTime.Now;
      lock (mut)
      {
        MyTxCmds.Add(msg);
      }
    }

    /// <summary>
    /// Appends only when no queued command has the same text, so repeated calls queue it once.
    /// </summary>
    public void CheckAndAddTxCommand(string ACommand)
    {
      Text_Tx_Commands msg;

      msg.Command = ACommand;
      msg.TimeStamp = DateTime.Now;

      lock (mut)
      {
        foreach (Text_Tx_Commands X in MyTxCmds)
        {
          if (X.Command == ACommand) return;
        }
        MyTxCmds.Add(msg);
      }
    }

    /// <summary>
    /// Lets callers insert a reply into the same queue the worker fills in mode 2.
    /// </summary>
    public void AddRxCommand(string ACommand)
    {
      Text_Rx_Commands msg;

      msg.Command = ACommand;
      msg.TimeStamp = DateTime.Now;
      lock (mut)
      {
        MyRxCmds.Add(msg);
      }
    }

    /// <summary>
    /// Dequeues the oldest reply in arrival order; returns false and leaves ACommand unchanged when
    /// the queue is empty.
    /// </summary>
    public bool CheckRxCommand(ref string ACommand)
    {
      Text_Rx_Commands msg;
      if (MyRxCmds.Count == 0) return false;
      lock (mut)
      {
        msg = (Text_Rx_Commands)MyRxCmds[0];
        MyRxCmds.RemoveAt(0);
      }
      ACommand = msg.Command;
      return true;
    }

    /// <summary>
    /// Returns the most recent reply stored by states 10 or 30.
    /// </summary>
    public string GetLastRxCommand()
    {
      return LastRxCmd.Command;
    }

    /// <summary>
    /// Clears the table at once and flags the worker to clear it again at its next state-10 pass.
    /// </summary>
    public void ClearAllTokens()
    {
      lock (mut)
      {
        TokenIndex = 0;
        MyTokens.Clear();
        DoClearAllTokens = true;
      }
    }

    /// <summary>
    /// Clamps to 10..5000 ms, which also sets the reply timeout through Pause = 1000/MySpeed.
    /// </summary>
    public void SetSpeed(int ASpeed)
    {
      if (ASpeed < 10) ASpeed = 10;
      if (ASpeed > 5000) ASpeed = 5000;
      MySpeed = ASpeed;
    }
    /// <summary>
    /// 0 means one token per request; values are clamped to 0..2000 characters.
    /// </summary>
    public void SetSendLength(int ALength)
    {
      if (ALength < 0) ALength = 0;
      if (ALength > 2000) ALength = 2000;
      MySendLength = ALength;
    }

    /// <summary>
    /// Needs the thread created by Start; unknown values fall back to BelowNormal.
    /// </summary>
    public void SetPriority(int APriority)
    {
      switch (APriority)
      {
        case 0: t.Priority = ThreadPriority.Normal; break;
        case 1: t.Priority = ThreadPriority.BelowNormal; break;
        case 2: t.Priority = ThreadPriority.Lowest; break;
        case 3: t.Priority = ThreadPriority.AboveNormal; break;
        case 4: t.Priority = ThreadPriority.Highest; break;
        default: t.Priority = ThreadPriority.BelowNormal; break;
      }
    }
    /// <summary>
    /// Counts passes through state 10000 since construction or the last setErrors call.
    /// </summary>
    public int getErrors()
    {
      return Errors;
    }
    public int getState()
    {
      return s;
    }

    public void setErrors()
    {
      Errors = 0;
    }
    /// <summary>
    /// The body is empty, so Log calls throughout the class produce no output; console output comes
    /// only from the Console.WriteLine calls.
    /// </summary>
    public void Log(string ALine)
    {
    }
  }
}
