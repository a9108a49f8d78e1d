using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;


namespace WELDEREN{

public class MODBUS{

public const int MODBUS_MAX_INPUTS       = (32);
public const int MODBUS_MAX_COILS        = (128);
public const int MODBUS_MAX_READLIST     = (200);
public const int MODBUS_MAX_HOLDING_REGISTERS = (30000);

public string OrigLine;
public string IP;
public int Port;
public bool ComError;
public int s;

public int Pause;
public int TimeoutCount;

Socket Skt;
IPEndPoint IPEnd;
Thread t;
private volatile int TID;
private volatile int TXLength;
private volatile int TXBufLength;
private volatile int RXLength;
private volatile int RXTXLength;
private volatile bool TXStart;
private volatile bool TXError;
private volatile bool TXFinished;
private volatile bool ScanList = true;
private volatile byte[] TX = new byte[256];
private volatile byte[] TXBuf = new byte[256];
private volatile byte[] RX = new byte[512];
private volatile byte[] RXTX = new byte[256];
private volatile MODBUS_Requests TXRequest = MODBUS_Requests.NONE;

private string MyIP;
private string AktIP;
private int MyPort;
private int AktPort;
private int MyUnit;
private int MyListMax;
private int MyListAkt;
private int MyOptListMax;
private int MyMaxSize;
private int MyGapSize;
private int Errors;

public volatile bool[] MODBUS_INPUTS = new bool[ MODBUS_MAX_INPUTS ];
public volatile bool[] MODBUS_COILS = new bool[ MODBUS_MAX_COILS ];
public volatile bool[] MODBUS_SET_COILS = new bool[ MODBUS_MAX_COILS ];
public volatile int[] MODBUS_HOLDING_REGISTER = new int[ MODBUS_MAX_HOLDING_REGISTERS ];
private volatile ReadList[] MyList = new ReadList[ MODBUS_MAX_READLIST ];
private volatile ReadList[] MyOptList = new ReadList[ MODBUS_MAX_READLIST ];
private Object wrlock = new Object();
private Object mut = new Object();
public volatile System.Collections.ArrayList MyWriteList;
private int MySpeed = 100;


private void DbgLog( string AText, bool SevereError )
{
}


public MODBUS( string ALine ){
OrigLine = ALine;
Skt = null;
IPEnd = null;
t = null;
s = 0;
TXStart = false;
TXError = false;
TXFinished = true;
MyIP = "127.0.0.255";
MyPort = 502;
AktIP = "";
AktPort = 0;
MyListMax = 0;
MyListAkt = 0;
Errors = 0;
MyWriteList = new System.Collections.ArrayList();
int indx;
   for( indx = 0; indx < MODBUS_MAX_READLIST; indx++  )
   {
      // "none" marks an unused or merged slot, and OptimizeList skips such slots.
      MyList[ indx ].Type = "none";
   }
   for( indx = 0; indx < MODBUS_MAX_COILS; indx++ )
   {
      MODBUS_COILS[indx] = false;
      MODBUS_SET_COILS[indx] = false;
   }
   for( indx = 0; indx < MODBUS_MAX_HOLDING_REGISTERS; indx++)
   {   
      MODBUS_HOLDING_REGISTER[indx] = 0;
   }
}

~MODBUS( )
{

   if( Skt != null )
   {
      Skt.Close();
      Skt = null;
   }
}


public int CoilSize()
{

   return( MODBUS_MAX_COILS );
}


public void SetIP( string IP, int Port, int AUnit)
{
long LongIP = 0;

 Scanner s = new Scanner();
 s.Load(IP);
        
 MyIP = IP;
 MyPort = Port;
 MyUnit = AUnit;
 if( s.ScanIP(ref LongIP) == false )
 {
   LongIP = 0;
 }
 s = null;

 IPEnd = null;
 IPEnd = new IPEndPoint( LongIP, Port+0 );

 ComError = false;
}

public string GetIP( )
{

   return( MyIP );
}

public int GetPort( )
{

   return( MyPort );
}

public bool GetComError( )
{

   return( ComError );
}

protected volatile bool running;
public bool Running {
    get {
        return running;
    }
    set {
        running = value;
    }
}


public void ThreadProc() 
{ 
String LongText;
int i,j,n,Start,Count;
ReadList w;
DateTime NextCyclicRead = DateTime.Now;

   TimeoutCount = 0;

   while( Running == true )
   {
      try
      {
      Thread.Sleep( MySpeed );
     

      // A changed IP closes the current connection and restarts the state machine from connect.
      if( MyIP != AktIP )
      {
         if( Skt != null )
         {
            Skt.Close();
         }
         Skt = null;
         SetIP( MyIP, MyPort, MyUnit );
         AktIP = MyIP;
         AktPort = MyPort;

         s = 0;
     }

   bool Repeat = true;
   while( Repeat )
   {
      Repeat = false;
      switch( s ){

      case 0: TimeoutCount = 0; // Connect
               
              Skt = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
              Skt.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.DontLinger, 1 );
              Skt.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.KeepAlive, 1 );
              Skt.SetSocketOption( SocketOptionLevel.Tcp, SocketOptionName.Debug, 1 );
              DbgLog("Connecting to:" + t.Name + "," + MyIP + ":" + MyPort.ToString() ,true);
              Skt.Connect((EndPoint)IPEnd);

              ComError = true;

              TID = 0;
              s = 10;
      break;

      case 10:   // Scan List
                  
                 // No list defined? setup cyclic reading
                 if( MyListMax == 0 && DateTime.Now >= NextCyclicRead && !TXStart )
                 {
                    AddList("u16",1,2);
                    DbgLog("Adding cyclic read:" + TXBufLength.ToString(),false);

                   NextCyclicRead = DateTime.Now.AddMilliseconds (5000);
                 }


                 while( true )
                 {
                    if( TXStart )
                    {
                       TXError = false;
                       TXFinished = false;

                       TXBuf = TX;
                       TXBufLength = TXLength;
                       
                       LongText = "";
                       for( j = 0; j < TXBufLength; j++ )
                       {
                          LongText = LongText + String.Format( "{0:X}", TX[j] ) + " ";
                       }
                       DbgLog("Send:" + TXBufLength.ToString() + ":" + LongText,false);

                       Skt.Send( TXBuf, TXBufLength, SocketFlags.None );
                       RXTXLength = TXBufLength;
                       for( i = 0; i < RXTXLength; i++ )
                       {
                         RXTX[i] = TX[i];
                       }

                       ComError = false;
                       s = 20;
                       // The original frame is copied into RXTX before the reply arrives, because
                       // later requests reuse TX and the reply check has to compare against what
                       // was actually sent.
                       Pause = 5000/MySpeed;
                       Repeat = true;
                       break;
                    }
                    else if( ScanList == true )
                    {
                       
                       // Queued writes take priority over the read list. After a write is built,
                       // continue goes back to the loop top, where TXStart sends it at once.
                       lock( wrlock )
                       {
                          if( MyWriteList.Count > 0 )
                          {
                             et = (WriteList)MyWriteList[0];
                             MyWriteList.RemoveAt(0);

                             DbgLog("Write List Register:" + et.CmdRegister.ToString() + ",Value:" +et.CmdValue.ToString(),false);

                             switch( et.Cmd ){
                             
                             case Commands.WRITE_SINGLE_COIL:
                                           DbgLog("Write Single Coil:" + et.CmdRegister.ToString() + ",Value:" +et.CmdValue.ToString(),false);
                                           MODBUS_Force_Single_Coil( MyUnit, et.CmdRegister, (et.CmdValue!= 0) ? true:false); 
                                           break;
                             case Commands.WRITEU16:
                                           DbgLog("Write Holding Register:" + et.CmdRegister.ToString() + ",Value:" +et.CmdValue.ToString(),false);
                                           MODBUS_WriteHoldingRegWord( et.CmdRegister, et.CmdValue );
                                           MODBUS_Preset_Single_Register( MyUnit, et.CmdRegister ); 
                                           break;              
                             case Commands.WRITES16:  

                                           DbgLog("Write Holding Register:" + et.CmdRegister.ToString() + ",Value:" +et.CmdValue.ToString(),false);
                                           MODBUS_WriteHoldingRegSWord( et.CmdRegister, et.CmdValue );
                                           MODBUS_Preset_Single_Register( MyUnit, et.CmdRegister ); 
                                           break;              
                             case Commands.WRITEU32:
                                           DbgLog("Write Multiple Registers:" + et.CmdRegister.ToString()+ ",2",false);
                                           MODBUS_WriteHoldingRegDWord( et.CmdRegister, et.CmdValue );
                                           MODBUS_Write_Multiple_Register( MyUnit, et.CmdRegister, 2 );
                                           break;  
                             case Commands.WRITEIU32:
                                           DbgLog("Write Multiple Registers:" + et.CmdRegister.ToString()+ ",2",false);
                                           MODBUS_WriteHoldingRegInversDWord( et.CmdRegister, et.CmdValue );
                                           MODBUS_Write_Multiple_Register( MyUnit, et.CmdRegister, 2 );
                                           break;  
                             case Commands.WRITEMULTIPLEU16:
                                           DbgLog("Write Multiple Holding Register:" + et.CmdRegister.ToString() + ",Value:" +et.CmdText,false);
                                           int cnt = 0;
                                           int reg = et.CmdRegister;
                                           string[] st = et.CmdText.Split( ',', ';', ':', ' ', '.' );
                                           foreach( String str in st )
                                           {
                                              // At most 121 values fit in one frame. Any extra
                                              // values in the text are silently ignored.
                                              if( cnt >= ( TX.Length - 13 ) / 2 )
                                              {
                                                 break;
                                              }
                                              int val = 0;
                                              // A token that does not parse, including empty
                                              // tokens from repeated separators, is written as 0.
                                              try
                                              {
                                                 if( str.StartsWith("0x") )
                                                 {
                                                    val = Int16.Parse( str.Substring(2,str.Length-2), System.Globalization.NumberStyles.HexNumber );
                                                 }
                                                 else
                                                 {
                                                    val = str.StartsWith("-") ? Int16.Parse( str ) : (int)UInt16.Parse( str );
                                                 }
                                              }
                                              catch
                                              {
                                                 val = 0;
                                              }
                                              Console.WriteLine(reg.ToString() + "," + val.ToString());
                                              MODBUS_WriteHoldingRegWord( reg++, val );
                                              cnt++;
                                           }
                                              
                                           MODBUS_Write_Multiple_Register( MyUnit, et.CmdRegister, cnt );
                                           break;  
                                           
                                           

                             }
                             continue;
                          }
                       }

                       
                       lock(mut)
                       { 
                          // The read list is cycled round-robin with one entry per request, so
                          // each entry is refreshed only once every MyListMax requests.
                          if( MyListAkt >= MyListMax )
                          {
                             MyListAkt = 0;
                          }
                          
                          if( MyListMax > 0 )
                          {
                             w = MyList[ MyListAkt++ ];

                             switch( w.Type )
                             {
                             case "c"   :  DbgLog("Read multiple coils:" + w.Register.ToString() + "," + w.Count.ToString(),false);
                                           MODBUS_Read_Multiple_Coils( w.Unit, w.Register, w.Count ); break;
                             case "u16" :  DbgLog("Read holding register:" + w.Register.ToString() + "," + w.Count.ToString(),false);
                                           MODBUS_Read_Holding_Register( w.Unit, w.Register, w.Count ); break;
                             case "s16" :  DbgLog("Read holding register:" + w.Register.ToString() + "," + w.Count.ToString(),false);
                                           MODBUS_Read_Holding_Register( w.Unit, w.Register, w.Count ); break;
                             // u32 and f32 entries count values, and each value occupies two
                             // registers, so the register count is doubled.
                             case "u32" :  DbgLog("Read holding register:" + w.Register.ToString() + "," + w.Count.ToString()+ "*2",false);
                                           MODBUS_Read_Holding_Register( w.Unit, w.Register, w.Count*2 ); break;
                             case "f32" :  DbgLog("Read holding register:" + w.Register.ToString() + "," + w.Count.ToString()+ "*2",false);
                                           MODBUS_Read_Holding_Register( w.Unit, w.Register, w.Count*2 ); break;
                             }
                          }
                          else
                          {
                             // Nothing to read, so the loop leaves state 10 and sleeps until the
                             // next tick.
                             Repeat = true;
                          }
                       }
                       if( Repeat )
                       {
                          break;
                       }
                  }
                  else
                  {
                     break;
                  }
               }
               break;

      case 20: // Check Reply
               
              if( Skt.Available > 0 )
              {
                 RXLength = Skt.Receive( RX );
              }
              else
              {
                 RXLength = 0;
              }

              if( RXLength > 0)
              {
                 LongText = "";
                 for( i = 0; i < RXLength; i++ )
                 {
                    LongText = LongText + String.Format( "{0:X}", RX[i] ) + " ";
                 }
                 DbgLog("RX:" + RXLength.ToString()+ ":" + LongText,false);

                 
                 switch( TXRequest ){
                 
                 case MODBUS_Requests.READ_MULTIPLE_COILS:
                           // The byte count at RX[8] plus the 9 header bytes must equal the
                           // received length. A short or split reply is dropped, the request is
                           // abandoned and the loop goes back to scanning without a retry.
                           if( RXLength != RX[8]+9)
                           {
                              TXStart = false;
                              s = 10;
                              break;
                           }
                           // The transaction id, protocol id, unit and function code must echo the
                           // request. Any mismatch is treated as a failed reply in state 40.
                           if( RXTX[0] != RX[0] || RXTX[1] != RX[1] ){ s = 40; break; }
                           if( RXTX[2] != RX[2] || RXTX[3] != RX[3] ){ s = 40; break; }
                           if( RX[4] != 0 || RX[5] != RX[8]+3 ){ s = 40; break; }
                           if( RX[6] != RXTX[6] ){ s = 40; break; }
                           if( RX[7] != RXTX[7] ){ s = 40; break; }
                           
                           j = RX[8];
                           // Rebuilds the 0-based start address and the requested bit count from
                           // the stored request. The reply bits are packed LSB first, eight per
                           // byte, and Count stops the unpacking so the padding bits in the last
                           // byte are ignored.
                           n = (RXTX[8]<<8) | RXTX[9];
                           Count = (RXTX[10]<<8) | RXTX[11];
                           for( i = 0; i < j; i++ )
                           {
                              for( Start = 0; Start < 8 && Count > 0; Count--,Start++ )
                              {
                                  // Coils beyond MODBUS_MAX_COILS are still counted but not
                                  // stored.
                                  if( n < MODBUS_MAX_COILS )
                                  { 
                                     MODBUS_COILS[ n ] =  ( ( RX[ 9 + i ] & 1<<Start ) != 0 ) ? true : false;
                                  }
                                 n++;
                              }
                           }        
                           TimeoutCount = 0;
                           s = 30;
                           Repeat = true;
                           break;
                           
                           
                    case MODBUS_Requests.FORCE_SINGLE_COIL:
                           // Single-write and multi-write replies are always 12 bytes long. For
                           // single writes the whole reply must equal the request byte for byte.
                           if( RXLength != 12)
                           {
                              TXStart = false;
                              s = 10;
                              break;
                           }
                           if( RXTX[0] != RX[0] || RXTX[1] != RX[1] ){ s = 40; break; }
                           if( RXTX[2] != RX[2] || RXTX[3] != RX[3] ){ s = 40; break; }
                           if( RXTX[4] != RX[4] || RXTX[5] != RX[5] ){ s = 40; break; }
                           if( RX[6] != RXTX[6] ){ s = 40; break; }
                           if( RX[7] != RXTX[7] ){ s = 40; break; }
                           if( RXTX[8] != RX[8] || RXTX[9] != RX[9] ){ s = 40; break; }
                           if( RXTX[10] != RX[10] || RXTX[11] != RX[11] ){ s = 40; break; }
                           
                           TimeoutCount = 0; 
                           s = 30;
                           Repeat = true;
                           break;
                          
                  case MODBUS_Requests.READ_HOLDING_REGISTER:
                           if( RXLength != RX[8]+9)
                           {
                              TXStart = false;
                              s = 10;
                              break;
                           }
                           if( RXTX[0] != RX[0] || RXTX[1] != RX[1] ){ s = 40; break; }
                           if( RXTX[2] != RX[2] || RXTX[3] != RX[3] ){ s = 40; break; }
                           if( RX[6] != RXTX[6] ){ s = 40; break; }
                           if( RX[7] != RXTX[7] ){ s = 40; break; }
                           // Register data is two bytes per register, so an odd byte count cannot
                           // be valid.
                           if( ( RX[8] & 1 ) != 0 ){ s = 40; break; }
                           
                           Count = RX[8];
                           n = (RXTX[8]<<8)+RXTX[9];
                           DbgLog("Read holding registers index=" + n.ToString() + ",count=" + Count.ToString(),false);
                           for( i = 0; i < Count; i+=2 )
                           {
                              // Each register is big-endian on the wire and is stored as an
                              // unsigned 0..65535 value.
                              int val = (RX[9+i]<<8) + RX[9+i+1];
                              if( n < MODBUS_MAX_HOLDING_REGISTERS )
                              { 
                                 MODBUS_HOLDING_REGISTER[ n ] = val;
                              }
                              n++;
                           }        
                           TimeoutCount = 0;
                           s = 30;
                           Repeat = true;
                           break;

                  case MODBUS_Requests.PRESET_SINGLE_REGISTER:
                           if( RXLength != 12)
                           {
                              TXStart = false;
                              s = 10;
                              break;
                           }
                           if( RXTX[0] != RX[0] || RXTX[1] != RX[1] ){ s = 40; break; }
                           if( RXTX[2] != RX[2] || RXTX[3] != RX[3] ){ s = 40; break; }
                           if( RXTX[4] != RX[4] || RXTX[5] != RX[5] ){ s = 40; break; }
                           if( RX[6] != RXTX[6] ){ s = 40; break; }
                           if( RX[7] != RXTX[7] ){ s = 40; break; }
                           if( RXTX[8] != RX[8] || RXTX[9] != RX[9] ){ s = 40; break; }
                           if( RXTX[10] != RX[10] || RXTX[11] != RX[11] ){ s = 40; break; }
                           
                           TimeoutCount = 0;
                           s = 30;
                           Repeat = true;
                           DbgLog("Preset single register is OK",false);
                           break;
                           
                  case MODBUS_Requests.WRITE_MULTIPLE_REGISTERS:
                           if( RXLength != 12)
                           {
                              TXStart = false;
                              s = 10;
                              break;
                           }
                           if( RXTX[0] != RX[0] || RXTX[1] != RX[1] ){ s = 40; break; }
                           if( RXTX[2] != RX[2] || RXTX[3] != RX[3] ){ s = 40; break; }
                           if( RX[4] != 0 || RX[5] != 6 ){ s = 40; break; }
                           if( RX[6] != RXTX[6] ){ s = 40; break; }
                           if( RX[7] != RXTX[7] ){ s = 40; break; }
                           if( RXTX[8] != RX[8] || RXTX[9] != RX[9] ){ s = 40; break; }
                           if( RXTX[10] != RX[10] || RXTX[11] != RX[11] ){ s = 40; break; }
                           DbgLog("Write multiple register is OK", false);
                           TimeoutCount = 0;
                           s = 30;
                           Repeat = true;
                           break;
                           
                  default:   s = 10000;
                             break;
                  }
                  
                  if( Repeat )
                  {
                     break;
                  }
              }              
              
              // Pause counts loop ticks of MySpeed ms and is set to 5000/MySpeed when sending, so
              // the timeout is about 5 s. At speed 100 that is 50 ticks.
              Pause--;
              if( Pause <= 0 )
              {
                 DbgLog("Timeout", true);
                 TimeoutCount++;
                 // Only the third consecutive timeout closes the socket. Earlier ones end the
                 // request as failed so that polling can continue.
                 if( TimeoutCount > 2 )
                 {
                    s = 10000;
                 }
                 else
                 {
                    s = 40;
                 }
              }
      break;

      case 30: // finished
               // Marks the request as finished so that IsSendProtocolOk reports success and state
               // 10 can send the next one.
               TXStart = false;
               TXRequest = MODBUS_Requests.NONE;
               TXFinished = true;
               s = 10;
      break;

      case 40: // failed reply
               TXStart = false;
               TXRequest = MODBUS_Requests.NONE;
               // TXFinished stays false, so a rejected or unanswered request is never reported as OK.
               TXFinished = false;
               s = 10;
      break;

      case 10000: // Error handling
                  DbgLog("Error - shutting down socket", true);
                  TXStart = false;
                  TXError = true;
                  if( Skt != null )
                  {
                     Skt.Shutdown(SocketShutdown.Both);
                     Skt.Close();
                     Skt = null;
                  }
                  ComError = true;
                  Errors++;
                  // With Pause set to 1, state 10010 waits one tick and then reconnects in state
                  // 0.
                  Pause = 1;
                  s = 10010;

      break;


      case 10010:
                 Pause--;
                 if( Pause <= 0 )
                 {
                     s = 0;
                 }
      break;

      } //switch
   }//while
   }
 catch( SocketException )
 {
    // A socket failure anywhere in the cycle closes the socket and moves to error handling. The
    // reconnect happens on a later tick.
    if( Skt != null )
    {
     try
     {
      Skt.Shutdown(SocketShutdown.Both);
     }
     catch
     {
     }
      Skt.Close();
      Skt = null;
    }

    ComError = true;
    s = 10000;
 }
}

if( Skt != null )
{
   Skt.Shutdown(SocketShutdown.Both);
   Skt.Close();
   Skt = null;
}
} 

public void Start(){


         Running = true;
         t = new Thread(new ThreadStart( this.ThreadProc ) );

         t.IsBackground = true;
         t.Priority = ThreadPriority.BelowNormal;
         t.Name = "MODBUS:" + MyIP + "," + MyPort.ToString();
         t.Start();

}

public void Stop(){

  if( !( Running == true ) ) return;

   Running = false;
}





/// <summary>
/// Only raises flags. The worker thread sends the frame in state 10 on its next tick.
/// </summary>
public void SendProtocol( )
{

 TXError = false;
 TXFinished = false;
 TXStart = true;
}

public bool IsSendProtocolPending( )
{

   if( TXStart ) return( true );

   return( false );
}

public bool IsSendProtocolOk()
{

   if( TXFinished ) return( true );

   return( false );
}

/// <summary>
/// Builds a Modbus TCP read-coils request (function 1). The caller passes a 1-based coil number,
/// which is sent 0-based. The length field is 6 because it counts the unit byte plus five PDU
/// bytes.
/// </summary>
public void MODBUS_Read_Multiple_Coils( int Unit, int StartIndex, int BitCount)
{
int l = 6;

   TX[0] = (byte)(TID>>8);
   TX[1] = (byte)(TID&0xFF);
   TID++;
   TX[2] = 0;
   TX[3] = 0;
   TX[4] = (byte)((l>>8)&0xff);
   TX[5] = (byte)(l&0xff);
   TX[6] = (byte)Unit;
   TX[7] = 1;
   // The public API is 1-based and the wire is 0-based, so coil 1 goes out as address 0.
   StartIndex--;
   TX[8] = (byte)((StartIndex>>8)&0xff);
   TX[9] = (byte)(StartIndex&0xff);
   TX[10] = (byte)((BitCount>>8)&0xff);
   TX[11] = (byte)(BitCount&0xff);
   TXLength = 12;
   TXRequest = MODBUS_Requests.READ_MULTIPLE_COILS;
   this.SendProtocol();
}

public void MODBUS_Force_Single_Coil( int Unit, int CoilIndex, bool CoilValue )
{
int l = 6;

   TX[0] = (byte)(TID>>8);
   TX[1] = (byte)(TID&0xFF);
   TID++;
   TX[2] = 0;
   TX[3] = 0;
   TX[4] = (byte)((l>>8)&0xff);
   TX[5] = (byte)(l&0xff);
   TX[6] = (byte)Unit;
   TX[7] = 5;
   CoilIndex--;
   TX[8]  = (byte)((CoilIndex>>8)&0xff);
   TX[9]  = (byte)(CoilIndex&0xff);
   // A coil is switched on by sending 0xFF00 and off by sending 0x0000.
   TX[10] = (byte)((CoilValue) ? (byte)0xff:(byte)0x00);
   TX[11] = (byte)((CoilValue) ? (byte)0x00:(byte)0x00);
   TXLength = 12;
   TXRequest = MODBUS_Requests.FORCE_SINGLE_COIL;
   this.SendProtocol();
}

/// <summary>
/// Builds a read-holding-registers request (function 3). The transaction id is always 0 here,
/// unlike the coil requests, and the reply check compares it only against the bytes that were sent.
/// </summary>
public void MODBUS_Read_Holding_Register( int Unit, int StartIndex, int RegisterCount)
{
int l = 6;

   TX[0] = (byte)(0);
   TX[1] = (byte)(0);
   TX[2] = 0;
   TX[3] = 0;
   TX[4] = (byte)((l>>8)&0xff);
   TX[5] = (byte)(l&0xff);
   TX[6] = (byte)Unit;
   TX[7] = 3;
   StartIndex--;
   TX[8] = (byte)((StartIndex>>8)&0xff);
   TX[9] = (byte)(StartIndex&0xff);
   TX[10] = (byte)((RegisterCount>>8)&0xff);
   TX[11] = (byte)(RegisterCount&0xff);
   TXLength = 12;
   TXRequest = MODBUS_Requests.READ_HOLDING_REGISTER;
   this.SendProtocol();
}

/// <summary>
/// Sends the single mirrored register at the 1-based Index (function 6). The value must already be
/// stored in MODBUS_HOLDING_REGISTER before this call.
/// </summary>
public void MODBUS_Preset_Single_Register( int Unit, int Index)
{
int l = 6;

   TX[0] = (byte)(0);
   TX[1] = (byte)(0);
   TX[2] = 0;
   TX[3] = 0;
   TX[4] = (byte)((l>>8)&0xff);
   TX[5] = (byte)(l&0xff);
   TX[6] = (byte)Unit;
   TX[7] = 6;
   Index--;
   TX[8]  = (byte)((Index>>8)&0xff);
   TX[9]  = (byte)(Index&0xff);
   if( Index < MODBUS_MAX_HOLDING_REGISTERS )
   {
      TX[10] = (byte)((MODBUS_HOLDING_REGISTER[ Index ]>>8)&0xff);
      TX[11] = (byte)(MODBUS_HOLDING_REGISTER[ Index ]&0xff);
   }
   else
   {
      TX[10] = 0;
      TX[11] = 0;
   }
   TXLength = 12;
   TXRequest = MODBUS_Requests.PRESET_SINGLE_REGISTER;
   this.SendProtocol();
}

/// <summary>
/// Builds a write-multiple-registers request (function 16) from the local register mirror starting
/// at the 1-based Index. Length is clamped to 0..121 because the 256-byte TX buffer holds 13 header
/// bytes plus two bytes per register: (256-13)/2 = 121.
/// </summary>
public void MODBUS_Write_Multiple_Register( int Unit, int Index, int Length )
{
int i;
   if( Length < 0 )
   {
      Length = 0;
   }
   if( Length > ( TX.Length - 13 ) / 2 )
   {
      Length = ( TX.Length - 13 ) / 2;
   }
// The MBAP length counts unit, function, address, quantity and byte count (7 bytes) plus the data.
// For Length 2, l = 11 and the whole frame is 2*2+13 = 17 bytes.
int l = Length*2+7;

   TX[0] = (byte)(0);
   TX[1] = (byte)(0);
   TX[2] = 0;
   TX[3] = 0;
   TX[4] = (byte)((l>>8)&0xff);
   TX[5] = (byte)(l&0xff);
   TX[6] = (byte)Unit;
   TX[7] = 16;
   Index--;
   TX[8]  = (byte)((Index >>8)&0xff);
   TX[9]  = (byte)(Index &0xff);
   TX[10] = (byte)((Length>>8)&0xff);
   TX[11] = (byte)(Length&0xff);
   TX[12] = (byte)(Length*2);
   for( i = 0; i < Length; i++ )
   {
      // Registers past the mirror's end are sent as zero instead of reading outside the array.
      if( Index < MODBUS_MAX_HOLDING_REGISTERS )
      {
         TX[ 13 + i*2 ] = (byte)((MODBUS_HOLDING_REGISTER[ Index ]>>8)&0xff);
         TX[ 14 + i*2 ] = (byte)(MODBUS_HOLDING_REGISTER[ Index ]&0xff);
         Index++;
      }
      else
      {
         TX[ 13 + i*2 ] = 0;
         TX[ 14 + i*2 ] = 0;
      }
   }
   TXLength = Length*2+13;
   TXRequest = MODBUS_Requests.WRITE_MULTIPLE_REGISTERS;
   this.SendProtocol();
}



public int MODBUS_ReadHoldingRegWord( int Index )
{

   Index--;
   if( Index < MODBUS_MAX_HOLDING_REGISTERS )
   {
      return( MODBUS_HOLDING_REGISTER[ Index ] );
   }
   return( 0 );
}

/// <summary>
/// Sign-extends the stored 16-bit value, for example 0xFFFE becomes 0xFFFF0000+0xFFFE = -2.
/// </summary>
public int MODBUS_ReadHoldingRegSWord( int Index )
{

   Index--;
   if( Index < MODBUS_MAX_HOLDING_REGISTERS )
   {
      int tmp;
      if( MODBUS_HOLDING_REGISTER[ Index ] <= 0x7fff )
         tmp = MODBUS_HOLDING_REGISTER[ Index ];
      else
         tmp = unchecked((int)0xffff0000) +  MODBUS_HOLDING_REGISTER[ Index ];
      return( tmp );
   }
   return( 0 );
}


/// <summary>
/// The low word comes first: the register at Index holds bits 0..15 and the next register holds
/// bits 16..31. The array index is Index+1, so the check must leave room for one more register.
/// </summary>
public int MODBUS_ReadHoldingRegDWord( int Index )
{

   Index--;
   if( Index < MODBUS_MAX_HOLDING_REGISTERS )
   {
      int tmp = MODBUS_HOLDING_REGISTER[ Index+1 ]<<16 | MODBUS_HOLDING_REGISTER[ Index ];
      return( tmp );
   }
   return( 0 );
}

/// <summary>
/// The word order is swapped, so the register at Index holds the high word.
/// </summary>
public int MODBUS_ReadHoldingRegInversDWord( int Index )
{

   Index--;
   if( Index < MODBUS_MAX_HOLDING_REGISTERS )
   {
      int tmp = MODBUS_HOLDING_REGISTER[ Index ]<<16 | MODBUS_HOLDING_REGISTER[ Index+1 ];
      return( tmp );
   }
   return( 0 );
}

/// <summary>
/// Reinterprets the two registers (low word first) as the bits of an IEEE single, not as a numeric
/// conversion.
/// </summary>
public float MODBUS_ReadHoldingRegFloat32( int Index )
{
   Index--;
   if( Index < MODBUS_MAX_HOLDING_REGISTERS )
   {
      int tmp = MODBUS_HOLDING_REGISTER[ Index+1 ]<<16 | MODBUS_HOLDING_REGISTER[ Index ];
      byte[] bytes = BitConverter.GetBytes(tmp);
      return BitConverter.ToSingle(bytes,0);
   }
   return( 0 );
}

public void MODBUS_WriteHoldingRegWord( int Index, int Value )
{

   Index--;
   if( Index < MODBUS_MAX_HOLDING_REGISTERS )
   {
      MODBUS_HOLDING_REGISTER[ Index ] = Value;
   }
}

public void MODBUS_WriteHoldingRegSWord( int Index, int Value )
{

   Index--;
   if( Index < MODBUS_MAX_HOLDING_REGISTERS )
   {
      MODBUS_HOLDING_REGISTER[ Index ] = Value;
   }
}

/// <summary>
/// Splits Value into low and high words in the same order that MODBUS_ReadHoldingRegDWord reads
/// them. For 0x00012345 the register at Index gets 0x2345 and the next one gets 0x0001.
/// </summary>
public void MODBUS_WriteHoldingRegDWord( int Index, long Value )
{

   Index--;
   if( Index + 1 < MODBUS_MAX_HOLDING_REGISTERS )
   {
      MODBUS_HOLDING_REGISTER[ Index ] = (int)((Value)&0xFFFF);
      MODBUS_HOLDING_REGISTER[ Index + 1 ] = (int)((Value>>16)&0xFFFF);
   }
}


public void MODBUS_WriteHoldingRegInversDWord( int Index, long Value )
{

   Index--;
   if( Index + 1 < MODBUS_MAX_HOLDING_REGISTERS )
   {
      MODBUS_HOLDING_REGISTER[ Index + 1 ] = (int)((Value)&0xFFFF);
      MODBUS_HOLDING_REGISTER[ Index ] = (int)((Value>>16)&0xFFFF);
   }
}

public void MODBUS_WriteHoldingRegFloat32( int Index, float Value )
{
   Index--;
   if( Index < MODBUS_MAX_HOLDING_REGISTERS )
   {
      byte[] bytes = BitConverter.GetBytes(Value);
      int val = BitConverter.ToInt32(bytes,0);
      MODBUS_HOLDING_REGISTER[ Index ] = ((val)&0xFFFF);
      MODBUS_HOLDING_REGISTER[ Index + 1 ] = ((val>>16)&0xFFFF);
   }
}


public bool MODBUS_ReadCoil( int Index )
{
   Index--;
   if( Index < MODBUS_MAX_COILS )
   {
      return( MODBUS_COILS[ Index ] );
   }
   return( false );
}


public void ClearList()
{
   MyListMax = MyListAkt = 0;
}

/// <summary>
/// A request fully covered by an existing entry of the same unit and type is not added but still
/// reports success. It returns false only when all 200 slots are used.
/// </summary>
public bool AddList( string AType, int ARegister, int ACount )
{
   if( MyListMax >= MODBUS_MAX_READLIST )
   {
      return( false );
   }

   for( int i = 0; i < MyListMax; i++ )
   {
      if( MyUnit == MyList[i].Unit && AType == MyList[i].Type && ARegister >= MyList[i].Register && (ARegister+ACount-1) <= (MyList[i].Register + MyList[i].Count-1) )
      {
         return( true );
      }
   }

   MyList[ MyListMax ].Type = AType;
   MyList[ MyListMax ].Unit = MyUnit;
   MyList[ MyListMax ].Register = ARegister;
   MyList[ MyListMax ].Count = ACount;

   MyListMax++;

   OptimizeList();

   return( true ) ;
}

public void OptimizeList()
{
    OptimizeList( MyMaxSize, MyGapSize );
}

/// <summary>
/// Sorts a copy of the list by unit, type and register, then merges entries of the same unit and
/// type. An entry is merged when it starts no more than GapSize registers after the end of an
/// earlier one and the combined span stays below MaxRegs.
/// </summary>
public void OptimizeList( int MaxRegs, int GapSize )
{
   bool Swap;
  
   ReadList tmp;
   lock( mut )
   {
      

   MyOptListMax = MyListMax;    

   MyList.CopyTo(MyOptList,0);

   for(int i = 0; i < MyOptListMax-1; i++ )
   {
      for(int j = i+1; j < MyOptListMax; j++ )
      {
         Swap = false;
         if( MyOptList[i].Unit > MyOptList[j].Unit )
         {
            Swap = true;
         }
         else if( MyOptList[i].Type.CompareTo(MyOptList[j].Type) > 0 )
         {
            Swap = true;
         }
         else if( MyOptList[i].Register > MyOptList[j].Register )
         {
            Swap = true;
         }

         if( Swap == true )
         {
            tmp = MyOptList[i];
               MyOptList[i] = MyOptList[j];
                              MyOptList[j] = tmp;
         }
      }
   }
   
   for(int i = 0; i < MyOptListMax; i++ )
   {
      for(int j = i+1; j < MyOptListMax; j++ )
      {
         if( MyOptList[i].Type != "none" )
         {
            if( MyOptList[j].Unit == MyOptList[i].Unit )
            {
               if( MyOptList[j].Type != "none" )
               {
                  if( MyOptList[i].Type == MyOptList[j].Type)
                  {
                     if( MyOptList[j].Register >= MyOptList[i].Register &&
                         MyOptList[j].Register <= MyOptList[i].Register+MyOptList[i].Count+GapSize-1 )
                      {
                          // For example, with i at register 10 count 5, GapSize 2 and j at
                          // register 15 count 4, the merged count is 15+4-10 = 9, provided 9 <
                          // MaxRegs. MaxRegs defaults to 0, so nothing merges until
                          // SetOptimization is called.
                          if( ((MyOptList[j].Count+MyOptList[j].Register)-MyOptList[i].Register) < MaxRegs )
                          {
                             MyOptList[i].Count = Math.Max( MyOptList[i].Count, (MyOptList[j].Count+MyOptList[j].Register)-MyOptList[i].Register );
                             MyOptList[j].Type = "none";
                          }
                       }
                    }
                 }
              }          
           }
        }
     }

     // Merged entries are marked "none" and are compacted away here. MyList is then rewritten
     // under the same lock that the scan loop uses.
     int CntrD = 0;
     for(int i = 0; i < MyOptListMax; i++ )
     {
        if( MyOptList[i].Type != "none" )
        {
           MyList[CntrD++] = MyOptList[i];
        }
     }

     MyListMax = CntrD;
    } // locking    
}


private WriteList et;

public void AddWriteU16( int ARegister, int AValue )
{
WriteList tmp;
   
   tmp = default(WriteList);
   tmp.Cmd = Commands.WRITEU16;
   tmp.CmdRegister = ARegister;
   tmp.CmdValue = AValue;
   lock( wrlock )
   {
     MyWriteList.Add( tmp );
   }
}

public void AddWriteS16( int ARegister, int AValue )
{
WriteList tmp;
   
   tmp = default(WriteList);
   tmp.Cmd = Commands.WRITES16;
   tmp.CmdRegister = ARegister;
   tmp.CmdValue = AValue;
   lock( wrlock )
   {
     MyWriteList.Add( tmp );
   }
}

public void AddWriteSingleCoil( int ARegister, int AValue )
{
WriteList tmp;

   tmp = default(WriteList);
   tmp.Cmd = Commands.WRITE_SINGLE_COIL;
   tmp.CmdRegister = ARegister;
   tmp.CmdValue = AValue;
   lock( wrlock )
   {
     MyWriteList.Add( tmp );
   }
}

public void AddWriteU32( int ARegister, int AValue )
{
WriteList tmp;
   
   tmp = default(WriteList);
   tmp.Cmd = Commands.WRITEU32;
   tmp.CmdRegister = ARegister;
   tmp.CmdValue = AValue;
   lock( wrlock )
   {
     MyWriteList.Add( tmp );
   }
}

public void AddWriteMultipleU16( int ARegister, string AText )
{
WriteList tmp;
   
   tmp = default(WriteList);
   tmp.Cmd = Commands.WRITEMULTIPLEU16;
   tmp.CmdRegister = ARegister;
   tmp.CmdText = AText;
   lock( wrlock )
   {
     MyWriteList.Add( tmp );
   }
}

public void AddWriteInversU32( int ARegister, int AValue )
{
WriteList tmp;
   
   tmp = default(WriteList);
   tmp.Cmd = Commands.WRITEIU32;
   tmp.CmdRegister = ARegister;
   tmp.CmdValue = AValue;
   lock( wrlock )
   {
     MyWriteList.Add( tmp );
   }
}

/// <summary>
/// The float's bit pattern is queued as a plain U32 write, so it reaches the device in the same
/// word order as MODBUS_ReadHoldingRegFloat32 reads it.
/// </summary>
public void AddWriteF32( int ARegister, float AValue )
{
int xx;
WriteList tmp;
   
   tmp = default(WriteList);
   tmp.Cmd = Commands.WRITEU32;
   tmp.CmdRegister = ARegister;
   byte[] bytes = BitConverter.GetBytes(AValue);
   xx = BitConverter.ToInt32(bytes,0);
   tmp.CmdValue = xx;

   lock( wrlock )
   {
     MyWriteList.Add( tmp );
   }
}


/// <summary>
/// Checks against the stored Register and Count only, so for u32 and f32 entries only the first
/// Count registers are matched.
/// </summary>
public bool CheckReadOfRegister( int ARegister )
{
   for( int i = 0; i < MyListMax; i++ )
   {
     if( ARegister >= MyList[i].Register && ARegister < (MyList[i].Register + MyList[i].Count) )
     {
        return( true );
     }
   }
   return( false );
}

public void SetScanList( bool AValue )
{
   ScanList = AValue;
}

public void SetOptimization( int maxSize, int gapSize )
{
   MyMaxSize = maxSize;
   MyGapSize = gapSize;
}

/// <summary>
/// The loop tick is clamped to 10..5000 ms. This also bounds the reply timeout at 500 down to 1
/// tick.
/// </summary>
public void SetSpeed(int ASpeed)
{
   if( ASpeed < 10 )
      ASpeed = 10;
   if( ASpeed > 5000 )
      ASpeed = 5000;
   MySpeed = ASpeed;
}

/// <summary>
/// Must be called only after Start, because t is created there.
/// </summary>
public void SetPriority(int APriority)
{
   switch(APriority){
   case 0: t.Priority = ThreadPriority.Normal;
           break;
   case 1: t.Priority = ThreadPriority.BelowNormal;
           break;
   case 2: t.Priority = ThreadPriority.Lowest;
           break;
   case 3: t.Priority = ThreadPriority.AboveNormal;
           break;
   case 4: t.Priority = ThreadPriority.Highest;
           break;
   default: t.Priority = ThreadPriority.BelowNormal;
           break;
 }
}

public int getErrors()
{
   return( Errors );
}

public int getState()
{
   return( s );
}

public void setErrors()
{
   Errors = 0;
}






}
}
