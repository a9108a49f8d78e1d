/*
 * Runs a Modbus RTU master on one serial port. A background thread sends queued writes first and
 * otherwise polls a round-robin list of register and coil reads. It mirrors each answer into
 * per-unit cache arrays, which callers read and write by one-based register numbers. Callers queue
 * writes with the AddWrite methods and register reads with AddList, which merges ranges through
 * OptimizeList; each list is shared with the thread under its own lock. The thread keeps its stage
 * in S: 0 picks a job, 10 builds and sends its frame, and 20 parses the answer byte by byte,
 * checks the CRC and retries on timeout. The port setters close and reopen the port, and
 * SetPriority needs the thread that Start creates.
 */
using OpenNETCF.IO.Serial;
using System;
using System.Collections;
using System.Threading;

namespace WELDEREN
{

    public class MODBUSMaster
    {

        /// <summary>
        /// Size limits for the cache arrays. The first index of each cache is the bus address, so
        /// 256 covers every one-byte unit address; the second index is the zero-based register or
        /// coil number.
        /// </summary>
        public const int MODBUS_MAX_UNITS = 256;
        public const int MODBUS_MAX_INPUTS = 1024;
        public const int MODBUS_MAX_COILS = 1024;
        /// <summary>
        /// Besides sizing the register cache, this value equals 0xFFFF, so
        /// MODBUS_WriteHoldingRegFloat32 also uses it as a 16-bit mask.
        /// </summary>
        public const int MODBUS_MAX_HOLDING_REGISTERS = 65535;
        /// <summary>
        /// Capacity of MyList and MyOptList; AddList returns false once MyListMax reaches it.
        /// </summary>
        public const int MODBUS_MAX_READLIST = 200;

        public string OrigLine;

        //
        // Master statemaschine
        //
        private int S;

        //
        // Thread arbeitet statemaschine ab
        //
        private Thread t;

        //
        // Handle Com Port
        //
        private ALMERIAPort MyPort;

        /// <summary>
        /// Set only by the constructor; SetBaudrate and SetPortParams reopen the port under
        /// MyPortName, which SetPort replaces.
        /// </summary>
        private string MyComPort;

        private DetailedPortSettings MyPortSettings;

        //
        // Senden Receive Variablen
        //
        private int MBAdr;
        /// <summary>
        /// MBAdr, MBReg, MBValue, MBRepeats and MBType describe the single request in flight. MBReg
        /// is already zero-based, MBValue is a value or a count depending on MBType, and MBRepeats
        /// counts the sends left before the request is dropped.
        /// </summary>
        private int MBReg;
        private int MBValue;
        private int MBRepeats;
        /// <summary>
        /// NONE means no request is pending; state 10 then falls back to 0. In state 20 the receive
        /// branches are chosen by this value, and for coils and single writes its numeric value is
        /// also sent and compared as the function code.
        /// </summary>
        private RTUMODBUS_Requests MBType;
        /// <summary>
        /// Position within the answer frame being parsed. It keeps its value between passes, so a
        /// frame split across several Receive calls is still put together in order. Every send
        /// resets it to 0.
        /// </summary>
        private int RXState;
        /// <summary>
        /// RXPoints is the byte count from a read answer and RXCounter the data bytes stored so
        /// far; together they decide when the CRC bytes begin.
        /// </summary>
        private int RXPoints;
        private int RXCounter;
        private int RXRegister;
        private int RXAnzahl;

        //
        // Temp.Senden/Empfangsbuffer
        //
        private byte[] tmp = new byte[200];
        /// <summary>
        /// Holds the answer frame as received, from the address byte on, so the CRC can be computed
        /// over it afterwards; its 200 bytes cap the data size accepted in state 2.
        /// </summary>
        private byte[] RX = new byte[200];

        //
        // Schreiben Liste, Mutex
        //
        public ArrayList MyWriteList;
        /// <summary>
        /// wrmut guards MyWriteList and mut guards MyList, MyListMax and MyListAkt. The thread
        /// holds each only long enough to take one entry out.
        /// </summary>
        private Object wrmut = new object();
        private object mut = new object();

        //
        // Leseliste + Optimierung
        //
        private RTUReadList[] MyList = new RTUReadList[MODBUS_MAX_READLIST];
        /// <summary>
        /// Scratch copy used only inside OptimizeList, where it is sorted and merged before the
        /// surviving entries are copied back into MyList.
        /// </summary>
        private RTUReadList[] MyOptList = new RTUReadList[MODBUS_MAX_READLIST];
        private int OptimizeDALI;
        /// <summary>
        /// Volatile because Stop clears it on the caller's thread while ThreadProc tests it on
        /// every pass.
        /// </summary>
        protected volatile bool running; // to terminate thread

        /// <summary>
        /// Set and read only through SendProtocol, IsSendProtocolPending and IsSendProtocolOk.
        /// </summary>
        private bool TXStart;
        private bool TXFinished;

        /// <summary>
        /// MyListMax is the number of valid read entries in MyList, and MyListAkt is the
        /// round-robin index of the next one to poll. Entries at or past MyListMax are ignored even
        /// if their data remains.
        /// </summary>
        private int MyListMax;
        private int MyListAkt;
        private int MyOptListMax;
        /// <summary>
        /// Parameters of the merge in OptimizeList. Both stay 0 until SetOptimization is called.
        /// </summary>
        private int MyMaxSize;
        private int MyGapSize;

        //
        // Anzahl der Übertragungsfehler
        //
        private int Errors;

        //
        // Schnittstelle SendReceive
        //
        private bool ScanList = true;
        /// <summary>
        /// Milliseconds the thread sleeps before each pass. It also divides into 1000 to give the
        /// number of passes allowed for an answer. The constructor sets it to 100.
        /// </summary>
        private int MySpeed = 10;
        public bool ComError;
        private string MyPortName;
        private string MyPortParams;

        /// <summary>
        /// Kept so that SetPort and SetPortParams rebuild the settings with the same rate.
        /// </summary>
        private int MyBaudrate = 9600;

        //
        // Modbus arbeitet alle Gl. Werte der Indizes
        //
        public volatile bool[,] MODBUS_INPUTS = new bool[MODBUS_MAX_UNITS, MODBUS_MAX_INPUTS];
        /// <summary>
        /// volatile on these fields applies to the array references only, not to the individual
        /// elements.
        /// </summary>
        public volatile bool[,] MODBUS_COILS = new bool[MODBUS_MAX_UNITS, MODBUS_MAX_COILS];
        public volatile bool[,] MODBUS_SET_COILS = new bool[MODBUS_MAX_UNITS, MODBUS_MAX_COILS];
        /// <summary>
        /// 256 units × 65535 ints take 67,107,840 bytes, about 64 MiB for each instance. Register
        /// values are stored as ints; reads from the bus put 0..65535 here, while caller writes go
        /// in as given.
        /// </summary>
        public volatile int[,] MODBUS_HOLDING_REGISTER = new int[MODBUS_MAX_UNITS, MODBUS_MAX_HOLDING_REGISTERS];

        //
        // Übergabeparameter
        //
        private Global MyGlobal;


        /// <summary>
        /// Builds the port settings from the baud rate with 8 data bits, no parity and one stop
        /// bit, then creates and opens the port. It fills every read list slot with "none" and
        /// zeroes the coil and register caches. The thread does not run until Start is called.
        /// </summary>
        public MODBUSMaster(Global AGlobal, String APort, int ABaudrate, int AOptimizeDALI, String ALine)
        {
            OrigLine = ALine;
            MyComPort = APort;
            MyGlobal = AGlobal;
            OptimizeDALI = AOptimizeDALI;
            MySpeed = 100;
            // HandshakeNone is the library's settings class without flow control; only the basic
            // settings below are changed on it.
            MyPortSettings = new HandshakeNone();
            MyBaudrate = ABaudrate;
            // Any rate not listed falls back to 9600; for example, 14400 opens the port at 9600
            // while MyBaudrate still holds 14400.
            switch (MyBaudrate)
            {
                case 1200:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_1200;
                    break;
                case 2400:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_2400;
                    break;
                case 4800:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_4800;
                    break;
                case 9600:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600;
                    break;
                case 19200:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_19200;
                    break;
                case 38400:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_38400;
                    break;
                case 57600:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_57600;
                    break;
                case 115200:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_115200;
                    break;
                case 230400:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_230400;
                    break;
                case 256000:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_256000;
                    break;
                default:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600;
                    break;
            }

            // Recorded so that SetPort and SetBaudrate, which choose the framing from this text,
            // keep 8N1 until SetPortParams changes it.
            MyPortParams = "8,N,1";
            MyPortSettings.BasicSettings.ByteSize = 8;
            MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.none;
            MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;

            MyPortName = APort;

            // The port is opened here and stays open until Close or one of the setters replaces
            // it.
            MyPort = new ALMERIAPort(MyGlobal, APort, MyPortSettings);

            if (!MyPort.IsOpen)
            {
                MyPort.Open();
            }

            MyListMax = 0;
            MyListAkt = 0;
            Errors = 0;

            // With MBType NONE, state 10 sends nothing, so no frame goes out before a job is taken
            // from a list.
            MBType = RTUMODBUS_Requests.NONE;
            MyWriteList = new ArrayList();
            int i;
            for (i = 0; i < MODBUS_MAX_READLIST; i++)
            {
                // RTUReadList is a struct, so each slot can be written in place; "none" is the
                // marker the thread and OptimizeList treat as an empty entry.
                MyList[i].Type = "none";
            }
            // Zeroes the coil, requested-coil and holding-register caches for every unit. The
            // input cache is left as allocated.
            for (i = 0; i < MODBUS_MAX_UNITS; i++)
            {
                int j;
                for (j = 0; j < MODBUS_MAX_COILS; j++)
                {
                    MODBUS_COILS[i, j] = false;
                    MODBUS_SET_COILS[i, j] = false;
                }
                for (j = 0; j < MODBUS_MAX_HOLDING_REGISTERS; j++)
                {
                    MODBUS_HOLDING_REGISTER[i, j] = 0;
                }
            }
        }

        /// <summary>
        /// Closes the port, rebuilds the settings from MyBaudrate and MyPortParams, and reopens it
        /// under the name "COM" followed by the number. The request in flight is dropped by setting
        /// MBType to NONE.
        /// </summary>
        public void SetPort(int APort)
        {
            if (MyPort.IsOpen)
            {
                MyPort.Close();
            }

            MyPortSettings = new HandshakeNone();

            // Same mapping as in the constructor, driven by the stored rate, so changing the port
            // keeps the last baud rate set.
            switch (MyBaudrate)
            {
                case 1200:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_1200;
                    break;
                case 2400:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_2400;
                    break;
                case 4800:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_4800;
                    break;
                case 9600:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600;
                    break;
                case 19200:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_19200;
                    break;
                case 38400:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_38400;
                    break;
                case 57600:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_57600;
                    break;
                case 115200:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_115200;
                    break;
                case 230400:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_230400;
                    break;
                case 256000:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_256000;
                    break;
                default:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600;
                    break;
            }
            // The text must match exactly, for example "8,E,1"; any other string, including lower
            // case, falls back to 8N1.
            if (MyPortParams == "8,N,1")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.none;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            }
            else if (MyPortParams == "8,E,1")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.even;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            }
            else if (MyPortParams == "8,O,1")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.odd;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            }
            else if (MyPortParams == "8,N,2")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.none;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.two;
            }
            else if (MyPortParams == "8,E,2")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.even;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.two;
            }
            else if (MyPortParams == "8,O,2")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.odd;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.two;
            }
            else
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.none;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            }
            // APort 3 gives "COM3". The name is kept, so later SetBaudrate and SetPortParams calls
            // reopen this port.
            MyPortName = "COM" + APort.ToString();
            MyPort = new ALMERIAPort(MyGlobal, MyPortName, MyPortSettings);
            if (!MyPort.IsOpen)
            {
                MyPort.Open();
            }
            // Errors becomes 1 when the reopened port reports open and 0 otherwise, replacing the
            // previous count.
            Errors = ((MyPort.IsOpen) ? (1) : (0));
            // If the thread is in state 20, no receive branch matches NONE. It stays there until
            // RTUAlive runs out, then returns to 0 either directly or through state 10's default
            // case.
            MBType = RTUMODBUS_Requests.NONE;
        }

        /// <summary>
        /// Stores the new rate and reopens the same port with the current framing. A rate that is
        /// not listed is kept in MyBaudrate, but the port opens at 9600.
        /// </summary>
        public void SetBaudrate(int ABaudrate)
        {
            if (MyPort.IsOpen)
            {
                MyPort.Close();
            }

            MyPortSettings = new HandshakeNone();

            MyBaudrate = ABaudrate;

            switch (MyBaudrate)
            {
                case 1200:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_1200;
                    break;
                case 2400:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_2400;
                    break;
                case 4800:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_4800;
                    break;
                case 9600:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600;
                    break;
                case 19200:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_19200;
                    break;
                case 38400:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_38400;
                    break;
                case 57600:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_57600;
                    break;
                case 115200:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_115200;
                    break;
                case 230400:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_230400;
                    break;
                case 256000:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_256000;
                    break;
                default:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600;
                    break;
            }
            if (MyPortParams == "8,N,1")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.none;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            }
            else if (MyPortParams == "8,E,1")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.even;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            }
            else if (MyPortParams == "8,O,1")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.odd;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            }
            else if (MyPortParams == "8,N,2")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.none;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.two;
            }
            else if (MyPortParams == "8,E,2")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.even;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.two;
            }
            else if (MyPortParams == "8,O,2")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.odd;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.two;
            }
            else
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.none;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            }
            // Reuses MyPortName, so the port chosen by the constructor or the last SetPort is
            // reopened.
            MyPort = new ALMERIAPort(MyGlobal, MyPortName, MyPortSettings);
            if (!MyPort.IsOpen)
            {
                MyPort.Open();
            }
            Errors = ((MyPort.IsOpen) ? (1) : (0));
            MBType = RTUMODBUS_Requests.NONE;
        }

        /// <summary>
        /// Stores the framing text and reopens the port with it and the current baud rate;
        /// unrecognized text opens as 8N1.
        /// </summary>
        public void SetPortParams(String AParams)
        {
            if (MyPort.IsOpen)
            {
                MyPort.Close();
            }

            MyPortSettings = new HandshakeNone();

            // Set before the comparisons below, because they read the field rather than the
            // argument.
            MyPortParams = AParams;

            switch (MyBaudrate)
            {
                case 1200:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_1200;
                    break;
                case 2400:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_2400;
                    break;
                case 4800:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_4800;
                    break;
                case 9600:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600;
                    break;
                case 19200:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_19200;
                    break;
                case 38400:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_38400;
                    break;
                case 57600:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_57600;
                    break;
                case 115200:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_115200;
                    break;
                case 230400:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_230400;
                    break;
                case 256000:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_256000;
                    break;
                default:
                    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600;
                    break;
            }

            if (MyPortParams == "8,N,1")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.none;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            }
            else if (MyPortParams == "8,E,1")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.even;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            }
            else if (MyPortParams == "8,O,1")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.odd;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            }
            else if (MyPortParams == "8,N,2")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.none;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.two;
            }
            else if (MyPortParams == "8,E,2")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.even;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.two;
            }
            else if (MyPortParams == "8,O,2")
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.odd;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.two;
            }
            else
            {
                MyPortSettings.BasicSettings.ByteSize = 8;
                MyPortSettings.BasicSettings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.none;
                MyPortSettings.BasicSettings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            }
            MyPort = new ALMERIAPort(MyGlobal, MyPortName, MyPortSettings);
            if (!MyPort.IsOpen)
            {
                MyPort.Open();
            }
            Errors = ((MyPort.IsOpen) ? (1) : (0));
            MBType = RTUMODBUS_Requests.NONE;
        }


        /// <summary>
        /// Only arms the request fields; the thread sends it in state 10. Register is one-based
        /// here, so register 100 goes on the wire as address 99. Any earlier request not yet
        /// answered is overwritten.
        /// </summary>
        public void DoWriteSingleRegisterU16(int BusAdr, int Register, int Value, int Repeats)
        {
            MBAdr = BusAdr;
            MBReg = Register - 1;
            MBValue = Value;
            MBRepeats = Repeats;
            MBType = RTUMODBUS_Requests.PRESET_SINGLE_REGISTER;
        }

        /// <summary>
        /// Count is the number of 16-bit registers asked for; the answer is stored starting at
        /// cache index Register - 1.
        /// </summary>
        public void DoReadHoldingRegisterU16(int BusAdr, int Register, int Count, int Repeats)
        {
            MBAdr = BusAdr;
            MBReg = Register - 1;
            MBValue = Count;
            MBRepeats = Repeats;
            MBType = RTUMODBUS_Requests.READ_HOLDING_REGISTER;
            Console.WriteLine("RH:{0}:{1}:{2}", MBAdr, MBReg, MBValue);
        }

        /// <summary>
        /// Carries no values: SendWriteMultipleRegister takes the payload from
        /// MODBUS_HOLDING_REGISTER at Register - 1 onwards, so the cache must hold the new values
        /// before the frame is built.
        /// </summary>
        public void DoWriteMultipleRegisterU16(int BusAdr, int Register, int Count, int Repeats)
        {
            MBAdr = BusAdr;
            MBReg = Register - 1;
            MBValue = Count;
            MBRepeats = Repeats;
            MBType = RTUMODBUS_Requests.WRITE_MULTIPLE_REGISTER;
        }

        /// <summary>
        /// A coil is switched on with 0xFF00 and off with 0; any nonzero Value counts as on.
        /// </summary>
        public void DoForceSingleCoil(int BusAdr, int Coil, int Value, int Repeats)
        {
            MBAdr = BusAdr;
            MBReg = Coil - 1;
            MBValue = (Value != 0) ? 0xFF00 : 0;
            MBRepeats = Repeats;
            MBType = RTUMODBUS_Requests.FORCE_SINGLE_COIL;
        }

        /// <summary>
        /// Count is the number of coils; the answer is unpacked into MODBUS_COILS from Coil - 1
        /// onwards.
        /// </summary>
        public void DoReadCoils(int BusAdr, int Coil, int Count, int Repeats)
        {
            MBAdr = BusAdr;
            MBReg = Coil - 1;
            MBValue = Count;
            MBRepeats = Repeats;
            MBType = RTUMODBUS_Requests.READ_MULTIPLE_COILS;
        }

        /// <summary>
        /// Backed by the volatile field, so a change made on another thread is seen by the loop on
        /// its next test.
        /// </summary>
        public bool Running
        {
            get
            {
                return(running);
            }
            set
            {
                running = value;
            }
        }

        /// <summary>
        /// Running is set before the thread starts, so the loop's first test is already true. Each
        /// Start creates a new thread.
        /// </summary>
        public void Start()
        {
            Running = true;
            t = new Thread(ThreadProc);
            // A background thread does not keep the process alive on exit. The lower priority lets
            // the polling give way to other work.
            t.IsBackground = true;
            t.Priority = ThreadPriority.BelowNormal;        // arbeitet modbus etwas langsamer ab
            t.Start();
            Log("Startup");
        }

        /// <summary>
        /// Returns at once when not running. Otherwise it clears the flag and waits for the thread,
        /// which only notices at its next loop test, after the current sleep and receive.
        /// </summary>
        public void Stop()
        {
            if (!Running)
            {
                return;
            }
            Running = false;
            // A thread that has already left its loop after an exception still joins at once.
            t.Join();             // wait for termination
            Log("Stopping");
        }

        /// <summary>
        /// Stops the thread before closing and disposing the port, so the thread does not use the
        /// port after it is disposed.
        /// </summary>
        public void Close()
        {
            Stop();
            if (MyPort.IsOpen)
            {
                MyPort.Close();
            }
            MyPort.Dispose();
        }

        //
        //  CRC16
        //
        public int CRC16(int Count, byte[] b)
        {
            // Modbus RTU CRC-16: starts from 0xFFFF, XORs each byte into the low byte and shifts
            // right eight times, XORing the reflected polynomial 0xA001 whenever a 1 bit falls
            // out. Callers put the low byte of the result on the wire first.
            int CRCPoly = 0xa001;
            int i, j, crc, lsb;
            int temp = 0;
            crc = 0xffff;
            for (j = 0; j < Count; j++)
            {
                int s1 = (b[j]);
                // Together with the next line this XORs the byte into the low 8 bits of crc and
                // keeps the high 8 bits unchanged, the same as crc ^ s1 for a byte value.
                temp = (crc ^ s1) | 0xff00;
                temp &= ((crc) | 0xff);
                for (i = 0; i < 8; i++)
                {
                    lsb = (temp & 1);
                    temp = temp >> 1;
                    if (lsb != 0)
                    {
                        temp = temp ^ CRCPoly;    // crc calc
                    }
                }
                crc = (temp);
            }
            // After the loop temp holds the same value as crc.
            return(temp);
        }

        /// <summary>
        /// Function 6 with the zero-based register and the 16-bit value. The slave echoes the
        /// frame, and state 20 checks that echo.
        /// </summary>
        private void SendPresetSingleRegisterU16(int BusNr, int Register, int Value)
        {
            SendRequest(BusNr, 6, Register, Value);
        }

        // Read coils (1), read holding registers (3), force single coil (5) and preset single
        // register (6) share one frame: the zero-based address and the count or value after the
        // function code.
        private void SendRequest(int BusNr, int Function, int Register, int Value)
        {
            // Frame of eight bytes: unit, function, address high and low, value high and low, and
            // the CRC. For example, unit 5 writing 1234 to register 100 gives 05 06 00 63 04 D2
            // followed by the CRC.
            byte[] _tmp = new byte[8];

            _tmp[0] = ((byte)(BusNr));
            _tmp[1] = ((byte)(Function));
            _tmp[2] = ((byte)((Register >> 8) & 255));
            _tmp[3] = ((byte)((Register & 255)));
            _tmp[4] = ((byte)((Value >> 8) & 255));
            _tmp[5] = ((byte)(Value & 255));
            int crc = CRC16(6, _tmp);
            // The CRC goes out low byte first, unlike the big-endian address and value fields.
            _tmp[6] = ((byte)((crc & 255)));
            _tmp[7] = ((byte)((crc >> 8) & 255));
            MyPort.Send(_tmp);
            // Resets the receive parser so that the next byte is expected to be the address of the
            // answer.
            RXState = 0;
            _tmp = null;
        }

        /// <summary>
        /// Function 3: Anzahl registers from the zero-based Register; the answer carries 2 × Anzahl
        /// data bytes.
        /// </summary>
        private void SendReadHoldingRegister(int Busnr, int Register, int Anzahl)
        {
            SendRequest(Busnr, 3, Register, Anzahl);
            Console.WriteLine("SRH:{0}:{1}:{2}", Busnr, Register, Anzahl);
        }

        private void SendWriteMultipleRegister(int Busnr, int Register, int Count)
        {
            // Seven header bytes, two per register and two CRC bytes: Count 2 gives 13 bytes.
            byte[] bTmp = new byte[9 + (Count * 2)];

            bTmp[0] = ((byte)(Busnr));
            bTmp[1] = 16;
            bTmp[2] = ((byte)((Register >> 8) & 0xff));
            bTmp[3] = ((byte)((Register & 0xff)));
            bTmp[4] = ((byte)((Count >> 8) & 0xff));
            bTmp[5] = ((byte)(Count & 0xff));
            // Byte count field, 2 per register; for Count 2 it is 4.
            bTmp[6] = (byte)(Count * 2);
            int k;
            int tmpLen = 7;
            for (k = 0; k < Count; k++)
            {
                if (k < MODBUS_MAX_HOLDING_REGISTERS)
                {
                    // Each register is sent big-endian from the cache, starting at the zero-based
                    // Register. Writing 0x00012345 with AddWriteU32 at register 100 puts 23 45 00
                    // 01 here.
                    bTmp[tmpLen++] = ((byte)((MODBUS_HOLDING_REGISTER[Busnr, k + Register] >> 8) & 0xff));
                    bTmp[tmpLen++] = ((byte)((MODBUS_HOLDING_REGISTER[Busnr, k + Register] & 0xff)));
                }
                else
                {
                    bTmp[tmpLen++] = 0;
                    bTmp[tmpLen++] = 0;
                }
            }
            // The CRC covers everything written so far, from the unit byte to the last data byte,
            // and is appended low byte first.
            int crc = CRC16(tmpLen, bTmp);
            bTmp[tmpLen++] = ((byte)((crc & 0xff)));
            bTmp[tmpLen++] = ((byte)((crc >> 8) & 0xff));
            MyPort.Send(bTmp);
            RXState = 0;
            Console.WriteLine("SRH:{0}:{1}:{2}", Busnr, Register, Count);
            bTmp = null;
        }

        /// <summary>
        /// Maps today's weekday to 0 for Monday through 6 for Sunday.
        /// </summary>
        public byte getSIGRAPHWeekDay()
        {
            DateTime myDate = DateTime.Now;

            switch (myDate.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return ((byte)(0));
                case DayOfWeek.Tuesday:
                    return ((byte)(1));
                case DayOfWeek.Wednesday:
                    return ((byte)(2));
                case DayOfWeek.Thursday:
                    return ((byte)(3));
                case DayOfWeek.Friday:
                    return ((byte)(4));
                case DayOfWeek.Saturday:
                    return ((byte)(5));
                case DayOfWeek.Sunday:
                    return ((byte)(6));
            }
            // Reached only for a DayOfWeek value outside the seven named days.
            return ((byte)(0));
        }


        public void SendSIGRAPHSetClock(int Station, int YY, int MM, int DD, int HH, int NN, int SS, int D, int WW)
        {
            // Fourteen-byte frame: two fixed bytes, the station, the bytes 2 and 8, seven date and
            // time fields each cut to one byte, and a one-byte check. It uses no Modbus CRC, and
            // no answer is parsed for it.
            byte[] bTmp = new byte[14];
            bTmp[0] = (byte)83;
            bTmp[1] = (byte)71;
            bTmp[2] = (byte)Station;
            // The check is the XOR of bytes 2 to 12 and starts from the station byte; for station
            // 1 with all seven fields 0 it is 1 ^ 2 ^ 8 = 11.
            byte Check = bTmp[2];
            bTmp[3] = (byte)2;
            Check ^= bTmp[3];
            bTmp[4] = (byte)8;
            Check ^= bTmp[4];
            bTmp[5] = (byte)YY;
            Check ^= bTmp[5];
            bTmp[6] = (byte)MM;
            Check ^= bTmp[6];
            bTmp[7] = (byte)DD;
            Check ^= bTmp[7];
            bTmp[8] = (byte)HH;
            Check ^= bTmp[8];
            bTmp[9] = (byte)NN;
            Check ^= bTmp[9];
            bTmp[10] = (byte)SS;
            Check ^= bTmp[10];
            bTmp[11] = (byte)D;
            Check ^= bTmp[11];
            bTmp[12] = (byte)WW;
            Check ^= bTmp[12];
            bTmp[13] = (byte)Check;
            MyPort.Send(bTmp);
            RXState = 0;
            bTmp = null;
        }


        //
        // ---------------------
        //
        //  *THREAD*
        //
        // Statemaschine Modbus
        //
        // ---------------------
        //
        public void ThreadProc()
        {
            // Each loop pass sleeps, then, in state 0, may take a job and arm it. The same pass
            // then sends it in state 10, or in state 20 reads whatever bytes have arrived and
            // feeds them to the parser for the request type.
            int i;
            int cnt;
            int CheckCRC = 0;
            int Anzahl;
            // Pass counter for the answer timeout; each send sets it again in state 10.
            int RTUAlive = 100;

            Log("Start Thread");
            try
            {
                // Any exception leaves this loop for good; the thread ends and Running stays true.
                while(Running)
                {
                    // Sleeping before each pass also sets the polling rate, roughly one job every
                    // MySpeed milliseconds when answers are quick.
                    Thread.Sleep(MySpeed);
                    //
                    // S 0
                    // Solange S == 0 einlesen des Input Buffers
                    //
                    if (S == 0)
                    {
                        // With ScanList false no new job is taken, but a request already in states
                        // 10 or 20 runs to its end.
                        if (ScanList == true)
                        {
                            RTUWriteList wl;
                            // The default Cmd of NONE stands for an empty write queue when nothing
                            // is dequeued.
                            wl.Cmd = RTUCommands.NONE;
                            wl.CmdBusAdr = 0;
                            wl.CmdRegister = 0;
                            wl.CmdValue = 0;
                            bool lockTaken = false;
                            try
                            {
                                // Takes the oldest queued write under the lock and removes it, so
                                // writes go out in the order they were added.
                                Monitor.Enter(wrmut, ref lockTaken);
                                if (MyWriteList.Count > 0)
                                {
                                    wl = (RTUWriteList)MyWriteList[0];
                                    MyWriteList.RemoveAt(0);
                                }
                            }
                            finally
                            {
                                if (lockTaken) Monitor.Exit(wrmut);
                            }

                            // Writes take priority: the read list is polled only on passes where
                            // the write queue was empty.
                            if (wl.Cmd != RTUCommands.NONE)
                            {
                                switch (wl.Cmd)
                                {
                                    case RTUCommands.WRITEU16:
                                        // The cache is updated before the request is armed, so a
                                        // later read of the cache shows the written value even
                                        // before the slave answers.
                                        MODBUS_WriteHoldingRegWord(wl.CmdBusAdr, wl.CmdRegister, wl.CmdValue);
                                        DoWriteSingleRegisterU16(wl.CmdBusAdr, wl.CmdRegister, wl.CmdValue, 4);
                                        break;
                                    case RTUCommands.WRITES16:
                                        // The value goes into the cache as given, and the frame
                                        // keeps only its low 16 bits; -2 is sent as FF FE.
                                        MODBUS_WriteHoldingRegSWord(wl.CmdBusAdr, wl.CmdRegister, wl.CmdValue);
                                        DoWriteSingleRegisterU16(wl.CmdBusAdr, wl.CmdRegister, wl.CmdValue, 4);
                                        break;
                                    case RTUCommands.WRITEU32:
                                        // The cache write puts the low word at Register - 1 and
                                        // the high word at Register. The two-register write then
                                        // sends those cache entries, so this order is needed.
                                        MODBUS_WriteHoldingRegDWord(wl.CmdBusAdr, wl.CmdRegister, wl.CmdValue);
                                        DoWriteMultipleRegisterU16(wl.CmdBusAdr, wl.CmdRegister, 2, 4);
                                        break;
                                    case RTUCommands.WRITES32:
                                        MODBUS_WriteHoldingRegDWord(wl.CmdBusAdr, wl.CmdRegister, wl.CmdValue);
                                        DoWriteMultipleRegisterU16(wl.CmdBusAdr, wl.CmdRegister, 2, 4);
                                        break;
                                    case RTUCommands.WRITEIU32:
                                        // Same as the 32-bit case, but the high word goes to the
                                        // lower register.
                                        MODBUS_WriteHoldingRegInversDWord(wl.CmdBusAdr, wl.CmdRegister, wl.CmdValue);
                                        DoWriteMultipleRegisterU16(wl.CmdBusAdr, wl.CmdRegister, 2, 4);
                                        break;
                                    case RTUCommands.WRITE_SINGLE_COIL:
                                        // The one-based coil number is turned into the zero-based
                                        // cache index; above the cache size only the bus write is
                                        // armed.
                                        if (wl.CmdRegister - 1 < MODBUS_MAX_COILS)
                                        {
                                            MODBUS_COILS[wl.CmdBusAdr, wl.CmdRegister - 1] = (wl.CmdValue != 0);
                                        }
                                        DoForceSingleCoil(wl.CmdBusAdr, wl.CmdRegister, wl.CmdValue, 4);
                                        break;
                                }
                                // Setting S to 10 here lets the switch below send the request in
                                // this same pass.
                                S = 10;
                            }
                            else
                            {
                                RTUReadList rl;
                                rl.Type = "none";
                                rl.BusAdr = 0;
                                rl.Register = 0;
                                rl.Count = 0;
                                lockTaken = false;
                                try
                                {
                                    Monitor.Enter(mut, ref lockTaken);
                                    // Wraps the round-robin index when it has run past the end,
                                    // which also happens after OptimizeList or ClearList shrink
                                    // the list. With an empty list rl stays "none".
                                    if (MyListAkt >= MyListMax) MyListAkt = 0;
                                    if (MyListMax > 0)
                                    {
                                        // Copies the struct, so OptimizeList may rewrite MyList
                                        // after the lock is released without changing the job
                                        // taken.
                                        rl = MyList[MyListAkt++];
                                    }
                                }
                                finally
                                {
                                    if (lockTaken) Monitor.Exit(mut);
                                }

                                // Entries are polled in list order, one per idle pass. An unknown
                                // type string arms nothing new, yet S still becomes 10.
                                if (rl.Type != "none")
                                {
                                    switch (rl.Type)
                                    {
                                        case "u16":
                                            // u16 and s16 entries read Count registers; the sign
                                            // is applied only when the cache is read.
                                            DoReadHoldingRegisterU16(rl.BusAdr, rl.Register, rl.Count, 2);
                                            break;
                                        case "s16":
                                            DoReadHoldingRegisterU16(rl.BusAdr, rl.Register, rl.Count, 2);
                                            break;
                                        case "u32":
                                            // u32 and f32 entries hold a count of values, so twice
                                            // as many registers are read: Count 3 reads 6
                                            // registers.
                                            DoReadHoldingRegisterU16(rl.BusAdr, rl.Register, (rl.Count * 2), 2);
                                            break;
                                        case "f32":
                                            DoReadHoldingRegisterU16(rl.BusAdr, rl.Register, (rl.Count * 2), 2);
                                            break;
                                        case "c":
                                            // A "c" entry reads Count coils from its one-based
                                            // start.
                                            DoReadCoils(rl.BusAdr, rl.Register, rl.Count, 2);
                                            break;
                                    }
                                    S = 10;
                                }
                            }
                        }
                    }
                    // Runs in the same pass as state 0, so a freshly chosen job is sent without
                    // another sleep.
                    switch (S)
                    {
                        case 10:
                            switch (MBType)
                            {
                                case RTUMODBUS_Requests.PRESET_SINGLE_REGISTER:
                                    SendPresetSingleRegisterU16(MBAdr, MBReg, MBValue);
                                    // The number of passes allowed for an answer: 1000 / 100 = 10
                                    // with the constructor's speed. Any speed above 1000 gives 0,
                                    // so the first pass without a complete answer already counts
                                    // as a timeout.
                                    RTUAlive = (1000 / MySpeed);
                                    S = 20;
                                    break;
                                case RTUMODBUS_Requests.WRITE_MULTIPLE_REGISTER:
                                    SendWriteMultipleRegister(MBAdr, MBReg, MBValue);
                                    RTUAlive = (1000 / MySpeed);
                                    S = 20;
                                    break;
                                case RTUMODBUS_Requests.READ_HOLDING_REGISTER:
                                    SendReadHoldingRegister(MBAdr, MBReg, MBValue);
                                    RTUAlive = (1000 / MySpeed);
                                    S = 20;
                                    break;
                                case RTUMODBUS_Requests.FORCE_SINGLE_COIL:
                                case RTUMODBUS_Requests.READ_MULTIPLE_COILS:
                                    // Uses the numeric value of MBType as the function code byte,
                                    // so those enum values must equal the codes sent on the wire.
                                    SendRequest(MBAdr, (int)MBType, MBReg, MBValue);
                                    RTUAlive = (1000 / MySpeed);
                                    S = 20;
                                    break;
                                default:
                                    // Reached when MBType is NONE, for example after a setter
                                    // cleared it or a request finished; the thread returns to
                                    // picking jobs.
                                    S = 0;
                                    break;
                            }
                            break;

                        case 20:
                            // Anzahl is taken as the number of bytes placed in tmp; each one is
                            // pushed through the parser for the current request type. The bytes
                            // are also echoed in hex between ">" and "<".
                            Anzahl = MyPort.Receive(100, ref tmp);
                            Console.Write(">");
                            for (cnt = 0; cnt < Anzahl; cnt++)
                            {
                                Console.Write(tmp[cnt].ToString("X2") + ",");
                                //
                                // Bearbeiten Schreiben Register
                                //
                                if (MBType == RTUMODBUS_Requests.PRESET_SINGLE_REGISTER || MBType == RTUMODBUS_Requests.FORCE_SINGLE_COIL)
                                {

                                    //
                                    // Empfangsstate abarbeiten
                                    //
                                    switch (RXState)
                                    {
                                        // Bytes are dropped until one equals the unit address, so
                                        // leading noise or the end of an earlier frame is skipped.
                                        case 0:
                                            RX[0] = tmp[cnt];           // put answer in RX
                                            if (MBAdr == tmp[cnt])           // slave answered
                                            {
                                                RXState++;
                                            }
                                            break;
                                        case 1:
                                            RX[1] = tmp[cnt];           // put answer in RX
                                            // The function byte must equal the numeric value of
                                            // MBType; anything else restarts the search for the
                                            // address.
                                            if ((byte)MBType == tmp[cnt])
                                            {
                                                RXState++;
                                            }
                                            else
                                            {
                                                RXState = 0;
                                            }
                                            break;
                                        case 2:
                                            RX[2] = tmp[cnt];
                                            // The echoed address and value are put together
                                            // big-endian here, while their bytes are also kept in
                                            // RX for the CRC.
                                            RXRegister = tmp[cnt] << 8;
                                            RXState++;
                                            break;
                                        case 3:
                                            RX[3] = tmp[cnt];
                                            RXRegister |= tmp[cnt];
                                            RXState++;
                                            break;
                                        case 4:
                                            RX[4] = tmp[cnt];
                                            RXAnzahl = (tmp[cnt] << 8);
                                            RXState++;
                                            break;
                                        case 5:
                                            RX[5] = tmp[cnt];
                                            RXAnzahl |= tmp[cnt];
                                            RXState++;
                                            break;
                                        case 6:
                                            // The CRC arrives low byte first: this byte is the low
                                            // half, and the next one is shifted into the high
                                            // half.
                                            CheckCRC = tmp[cnt];        // Lowteil CRC
                                            RXState++;
                                            break;
                                        case 7:                             // Empfang Data//CRC
                                            CheckCRC |= (tmp[cnt] << 8);            // Highteil CRC
                                            // A single-register or single-coil write is answered
                                            // with an echo of its first six bytes, so the CRC is checked over
                                            // RX[0..5]. On a mismatch the state resets and the
                                            // request stays pending until the timeout retries it.
                                            if (CRC16(6, RX) == CheckCRC)           // CRC okay
                                            {
                                                // Only a good CRC clears the request and returns to
                                                // state 0; ComError is cleared on each good answer.
                                                ComError = false;
                                                MBType = RTUMODBUS_Requests.NONE;
                                                S = 0;
                                            }
                                            // Reset in both cases, so after a bad CRC the parser
                                            // looks for a new frame while the timeout keeps
                                            // running.
                                            RXState = 0;
                                            break;
                                    }
                                }

                                // ----Write multiple register Response-----------------------

                                if (MBType == RTUMODBUS_Requests.WRITE_MULTIPLE_REGISTER)
                                {

                                    //
                                    // Empfangsstate abarbeiten
                                    //
                                    switch (RXState)
                                    {
                                        // The answer to a multiple-register write is eight bytes:
                                        // unit, function 16, start address, register count and
                                        // CRC, with no data echoed.
                                        case 0:
                                            RX[0] = tmp[cnt];           // put answer in RX
                                            if (MBAdr == tmp[cnt])           // slave answered
                                            {
                                                RXState++;
                                            }
                                            break;
                                        case 1:
                                            RX[1] = tmp[cnt];           // put answer in RX
                                            // Compared with the literal 16 rather than MBType,
                                            // because that enum's value is not used as the
                                            // function code here.
                                            if ((byte)16 == tmp[cnt])
                                            {
                                                RXState++;
                                            }
                                            else
                                            {
                                                RXState = 0;
                                            }
                                            break;
                                        case 2:
                                            RX[2] = tmp[cnt];
                                            RXRegister = tmp[cnt] << 8;
                                            RXState++;
                                            break;
                                        case 3:
                                            RX[3] = tmp[cnt];
                                            RXRegister |= tmp[cnt];
                                            RXState++;
                                            break;
                                        case 4:
                                            RX[4] = tmp[cnt];
                                            RXAnzahl = (tmp[cnt] << 8);
                                            RXState++;
                                            break;
                                        case 5:
                                            RX[5] = tmp[cnt];
                                            RXAnzahl |= tmp[cnt];
                                            RXState++;
                                            break;
                                        case 6:
                                            CheckCRC = tmp[cnt];        // Lowteil CRC
                                            RXState++;
                                            break;
                                        case 7:                             // Empfang Data//CRC
                                            CheckCRC |= (tmp[cnt] << 8);            // Highteil CRC
                                            // The CRC covers the six header bytes in RX[0..5].
                                            if (CRC16(6, RX) == CheckCRC)           // CRC okay
                                            {
                                                ComError = false;
                                                MBType = RTUMODBUS_Requests.NONE;
                                                S = 0;
                                            }
                                            RXState = 0;
                                            break;
                                    }
                                }

                                if (MBType == RTUMODBUS_Requests.READ_HOLDING_REGISTER || MBType == RTUMODBUS_Requests.READ_MULTIPLE_COILS)
                                {
                                    switch (RXState)
                                    {
                                        // A read answer is unit, function, byte count N, N data
                                        // bytes and the CRC; states 0 to 6 walk through those
                                        // fields.
                                        case 0:
                                            RX[0] = tmp[cnt];              // put answer in RX
                                            if (MBAdr != tmp[cnt])           // slave address wrong
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                RXState++;
                                            }
                                            break;
                                        case 1:
                                            RX[1] = tmp[cnt];
                                            // Function 3 for registers or 1 for coils is expected,
                                            // by the numeric value of MBType.
                                            if ((byte)MBType == tmp[cnt])
                                            {
                                                RXState++;
                                            }
                                            else
                                            {
                                                RXState = 0;
                                            }
                                            break;
                                        case 2:
                                            RX[2] = tmp[cnt];
                                            // The byte count decides how many data bytes follow
                                            // before the CRC; RXCounter starts from zero for each
                                            // frame.
                                            RXPoints = tmp[cnt];
                                            RXCounter = 0;
                                            // RX holds 200 bytes, so up to 197 data bytes are
                                            // accepted: an answer to 98 registers (196 bytes)
                                            // fits, and one to 125 registers (250 bytes) is
                                            // dropped and the search restarts.
                                            if (RXPoints == 0 || 3 + RXPoints > RX.Length)       // number of bytes = 0 or too large
                                            {
                                                RXState = 0;
                                                break;
                                            }
                                            else
                                            {
                                                RXState++;
                                            }
                                            break;
                                        // State 3 stores the first data byte and state 4 collects
                                        // the rest until RXCounter reaches RXPoints. After that
                                        // the two CRC bytes follow in states 5 and 6; a coil
                                        // answer of one data byte goes on to them at once.
                                        case 3:
                                            RX[3 + RXCounter] = tmp[cnt];
                                            RXCounter++;
                                            RXState = (RXCounter >= RXPoints) ? 5 : 4;
                                            break;
                                        case 4:
                                            RX[3 + RXCounter] = tmp[cnt];
                                            RXCounter++;
                                            if (RXCounter >= RXPoints)
                                            {
                                                RXState++;
                                            }
                                            break;
                                        case 5:
                                            CheckCRC = tmp[cnt];                // Lowteil CRC
                                            RXState++;
                                            break;
                                        case 6:                                 // Empfang Data//CRC
                                            CheckCRC |= (tmp[cnt] << 8);        // Highteil CRC
                                            // The CRC covers the unit, function, count and all
                                            // data bytes: a 2-register answer is checked over 3 +
                                            // 4 = 7 bytes.
                                            if (CRC16(3 + RXPoints, RX) == CheckCRC)    // CRC okay, data valid
                                            {
                                                int I = MBReg;
                                                // A coil answer packs eight coils a byte, the lowest
                                                // coil in bit 0 of the first byte; the padding bits
                                                // past the count asked for are ignored.
                                                for (i = 0; MBType == RTUMODBUS_Requests.READ_MULTIPLE_COILS && i < MBValue && i < RXPoints * 8 && I + i < MODBUS_MAX_COILS; i++)
                                                {
                                                    MODBUS_COILS[MBAdr, I + i] = (RX[3 + i / 8] & (1 << (i % 8))) != 0;
                                                }
                                                // Each register is rebuilt big-endian from two data
                                                // bytes. With MBReg 99 and data 12 34 00 07, cache
                                                // index 99 gets 0x1234 and index 100 gets 0x0007,
                                                // which MODBUS_ReadHoldingRegWord returns for
                                                // registers 100 and 101.
                                                for (i = 0; MBType == RTUMODBUS_Requests.READ_HOLDING_REGISTER && i < RXPoints / 2; i++)
                                                {
                                                    // Stops storing at the end of the cache or for a
                                                    // unit outside 0..255; the request still counts as
                                                    // answered.
                                                    if (I < 0 || I >= MODBUS_MAX_HOLDING_REGISTERS || MBAdr < 0 || MBAdr >= MODBUS_MAX_UNITS)
                                                    {
                                                        break;
                                                    }
                                                    //
                                                    //  MBAdr = Slaveadresse
                                                    //      I = Register
                                                    //      i = Zähler Anzahl Wert:
                                                    MODBUS_HOLDING_REGISTER[MBAdr, I] = RX[3 + 2 * i] << 8 | RX[4 + 2 * i];
                                                    Console.WriteLine("[{0},{1}]={2}", MBAdr, I, MODBUS_HOLDING_REGISTER[MBAdr, I]);
                                                    I++;
                                                }
                                                // A good CRC ends the request even if fewer values
                                                // were stored than asked for.
                                                ComError = false;
                                                MBType = RTUMODBUS_Requests.NONE;
                                                S = 0;
                                            }
                                            RXState = 0;
                                            break;
                                    }
                                }
                            }
                            Console.Write("<");
                            // Counts down one per pass in state 20, even on the pass where an
                            // answer completed.
                            if (--RTUAlive <= 0)
                            {
                                // Reads armed with 2 repeats are sent at most twice and writes
                                // with 4 at most four times. When the count reaches 0 the request
                                // is dropped and ComError is set; otherwise state 10 sends the
                                // same frame again.
                                if (--MBRepeats == 0)
                                {
                                    MBType = RTUMODBUS_Requests.NONE;
                                    S = 0;
                                    ComError = true;
                                }
                                else
                                {
                                    S = 10;
                                }
                            }
                            break;
                    }
                }
            }
            catch (ThreadAbortException e)
            {
                // Ends the thread with ComError set; Running is not cleared.
                Log("Thread Abort Exception:" + e.Message);
                ComError = true;
            }
            catch (Exception e)
            {
                // Any other exception, such as an index outside a cache, also ends the thread with
                // ComError set.
                Log("Exception:" + e.Message);
                ComError = true;
            }
            Log("Ending Thread:");
        }


        //
        // Löschen Liste
        //
        public  void ClearList()
        {
            // Only the counters are reset; old entries stay in the array but are ignored, and
            // AddList overwrites them from slot 0.
            MyListMax = MyListAkt = 0;
        }


        //
        // Gib Max Array Zeiger
        //
        public int CoilSize()
        {
            // Returns the coil cache size, 1024, so callers can size their loops.
            return (MODBUS_MAX_COILS);
        }

        //
        // Starten Sende/Empfangsroutine
        //
        public  void SendProtocol()
        {
            // Only sets the flags read by IsSendProtocolPending and IsSendProtocolOk.
            TXFinished = false;
            TXStart = true;
        }

        //
        // Abfrage Sendepending
        //
        public bool IsSendProtocolPending()
        {
            // Returns TXStart as set by SendProtocol.
            if (TXStart)
            {
                return (true);
            }
            else
            {
                return (false);
            }
        }


        //
        // Abfrage Sendefinished
        //
        public bool IsSendProtocolOk()
        {
            // Returns TXFinished, which SendProtocol sets to false.
            if (TXFinished)
            {
                return (true);
            }
            return (false);
        }

        //
        // User-Modbustabelle lesen/schreiben
        //

        //
        // U16
        //
        public int MODBUS_ReadHoldingRegWord(int BusAdr, int Index)
        {
            // Index is one-based: register 100 reads cache entry 99. An index past the cache size
            // returns 0.
            Index--;            // Index ist 0-based
            if (Index < MODBUS_MAX_HOLDING_REGISTERS)
            {
                return (MODBUS_HOLDING_REGISTER[BusAdr, Index]);
            }
            else
            {
                return (0);
            }
        }

        //
        // S16
        //
        public int MODBUS_ReadHoldingRegSWord(int BusAdr, int Index)
        {
            int Value;

            Index--;            // Index ist 0-based
            if (Index < MODBUS_MAX_HOLDING_REGISTERS)
            {
                // Values above 32767 are 16-bit negatives: 0xFFFE (65534) becomes 65534 - 65536 =
                // -2. Values stored negative by MODBUS_WriteHoldingRegSWord are returned
                // unchanged.
                if (MODBUS_HOLDING_REGISTER[BusAdr, Index] <= 32767)
                {
                    Value = MODBUS_HOLDING_REGISTER[BusAdr, Index];
                }
                else
                {
                    Value = -65536 + MODBUS_HOLDING_REGISTER[BusAdr, Index];
                }
            }
            else
            {
                Value = 0;
            }
            return (Value);
        }

        //
        // U32
        //
        public int MODBUS_ReadHoldingRegDWord(int BusAdr, int Index)
        {
            int Value;
            Index--;            // Index ist 0-based

            if (Index < MODBUS_MAX_HOLDING_REGISTERS)
            {
                // The register at the one-based Index is the low word and the next one the high
                // word; with 0x2345 and 0x0001 the result is 0x00012345.
                Value = MODBUS_HOLDING_REGISTER[BusAdr, Index + 1] << 16 | MODBUS_HOLDING_REGISTER[BusAdr, Index];
            }
            else
            {
                Value = 0;
            }
            return (Value);
        }

        //
        // Invers U32
        //
        public int MODBUS_ReadHoldingRegInversDWord(int BusAdr, int Index)
        {
            int Value;
            Index--;            // Index ist 0-based

            if (Index < MODBUS_MAX_HOLDING_REGISTERS)
            {
                // Reversed word order: the register at Index is the high word, so 0x0001 followed
                // by 0x2345 gives 0x00012345.
                Value = MODBUS_HOLDING_REGISTER[BusAdr, Index] << 16 | MODBUS_HOLDING_REGISTER[BusAdr, Index + 1];
            }
            else
            {
                Value = 0;
            }
            return (Value);
        }


        //
        // User-Modbustabelle lesen/schreiben
        //
        public float MODBUS_ReadHoldingRegFloat32(int BusAdr, int Index)
        {
            float Value;

            Index--;            // Index ist 0-based
            if (Index < MODBUS_MAX_HOLDING_REGISTERS)
            {
                byte[] bResult;
                int iValue;
                // The two words are joined as in MODBUS_ReadHoldingRegDWord, and their bits are
                // reinterpreted as a float; 0x0000 then 0x3F80 gives 1.0.
                iValue = MODBUS_HOLDING_REGISTER[BusAdr, Index + 1] << 16 | MODBUS_HOLDING_REGISTER[BusAdr, Index];
                bResult = BitConverter.GetBytes(iValue);
                Value = BitConverter.ToSingle(bResult, 0);
            }
            else
            {
                Value = 0;
            }
            return (Value);
        }

        //
        // U16 schreiben
        //
        public void MODBUS_WriteHoldingRegWord(int BusAdr, int Index, int Value)
        {
            Index--;            // Index ist 0-based
            if (Index < MODBUS_MAX_HOLDING_REGISTERS)
            {
                // Only the cache changes; nothing is sent unless a write is also queued.
                MODBUS_HOLDING_REGISTER[BusAdr, Index] = Value;
            }
        }

        // 
        // S16 schreiben
        //
        public void MODBUS_WriteHoldingRegSWord(int BusAdr, int Index, int Value)
        {
            Index--;            // Index ist 0-based
            if (Index < MODBUS_MAX_HOLDING_REGISTERS)
            {
                // Stored without masking, so a negative value stays negative in the cache; the
                // frame builder cuts it to 16 bits when it is sent.
                MODBUS_HOLDING_REGISTER[BusAdr, Index] = Value;
            }
        }

        //
        // U32 schreiben
        //
        public void MODBUS_WriteHoldingRegDWord(int BusAdr, int Index, long Value)
        {
            Index--;            // Index ist 0-based
            if (Index < MODBUS_MAX_HOLDING_REGISTERS)
            {
                // Low word first: writing 0x00012345 at Index 100 puts 0x2345 in entry 99 and
                // 0x0001 in entry 100. A negative int arrives sign-extended, and the masks still
                // leave 0xFFFF in each word for -1.
                MODBUS_HOLDING_REGISTER[BusAdr, Index] = (int)(Value & 0xffff);
                MODBUS_HOLDING_REGISTER[BusAdr, Index + 1] = (int)((Value >> 16) & 0xffff);

            }
        }

        //
        // Invers U32 schreiben
        //
        public void MODBUS_WriteHoldingRegInversDWord(int BusAdr, int Index, long Value)
        {
            Index--;            // Index ist 0-based
            if (Index < MODBUS_MAX_HOLDING_REGISTERS)
            {
                // High word first: 0x00012345 puts 0x0001 in entry 99 and 0x2345 in entry 100.
                MODBUS_HOLDING_REGISTER[BusAdr, Index + 1] = (int)(Value & 0xffff);
                MODBUS_HOLDING_REGISTER[BusAdr, Index] = (int)((Value >> 16) & 0xffff);
            }
        }

        //
        // FLOAT32 Register schreiben
        //
        public void MODBUS_WriteHoldingRegFloat32(int BusAdr, int Index, float Value)
        {
            Index--;            // Index ist 0-based
            if (Index < MODBUS_MAX_HOLDING_REGISTERS)
            {
                int Value2;
                // The float's bit pattern is taken as an int, so 1.0 becomes 0x3F800000; it is
                // then stored low word first, as MODBUS_ReadHoldingRegFloat32 expects.
                byte[] bResult = BitConverter.GetBytes(Value);
                Value2 = BitConverter.ToInt32(bResult, 0);
                MODBUS_HOLDING_REGISTER[BusAdr, Index] = Value2 & MODBUS_MAX_HOLDING_REGISTERS;
                MODBUS_HOLDING_REGISTER[BusAdr, Index + 1] = ((Value2 >> 16) & MODBUS_MAX_HOLDING_REGISTERS);
            }
        }

        //
        // Abfrage Coil-Zustand
        //
        public bool MODBUS_ReadCoil(int BusAdr, int Index)
        {
            Index--;            // Index ist 0-based
            // One-based like the register reads; coil 1 is cache entry 0, and an index past 1024
            // returns false.
            if (Index < MODBUS_MAX_COILS)
            {
                return (MODBUS_COILS[BusAdr, Index]);
            }
            return false;
        }

        //
        // Eintrag in Leseliste
        //
        public bool AddList(String AType, int ABusAdr, int ARegister, int ACount)
        {
            int i;

            // A full list refuses new entries, even ones that could later be merged.
            if (MyListMax >= MODBUS_MAX_READLIST)
            {
                return false;
            }
            //
            // Schon vorhanden?
            //
            for (i = 0; i < MyListMax; i++)
            {
                // An entry already covering the whole range on the same unit and type makes the
                // call a no-op: with u16 unit 1 registers 10..14 listed, adding u16 unit 1
                // register 12 count 3 returns true without a new entry.
                if ((ABusAdr == MyList[i].BusAdr) && (AType == MyList[i].Type) &&
                    (ARegister >= MyList[i].Register) && ((ARegister + ACount - 1) <= (MyList[i].Register + MyList[i].Count - 1)))
                {
                    return true;
                }
            }
            //
            // anlegen
            //
            MyList[MyListMax].Type = AType;
            MyList[MyListMax].BusAdr = ABusAdr;
            MyList[MyListMax].Register = ARegister;
            MyList[MyListMax].Count = ACount;
            // The entry is appended at the end and the whole list is merged again at once, so
            // MyListMax may shrink after this call.
            MyListMax++;
            //
            // optimieren
            //
            OptimizeList();

            return true;
        }

        //
        // Leseliste optimieren
        //
        public void OptimizeList()
        {
            // Uses the values from SetOptimization. With both still 0, an entry is removed only
            // when it lies inside an earlier entry that starts lower; adjacent ranges stay
            // separate.
            OptimizeList(MyMaxSize, MyGapSize);
        }
        /// <summary>
        /// Sorts a copy of the list, merges entries of the same unit and type whose ranges touch or
        /// lie close, then copies the survivors back and updates MyListMax. The lock keeps the
        /// thread from taking an entry while the list is rewritten.
        /// </summary>
        public void OptimizeList(int MaxRegs, int GapSize)
        {
            bool change;
            int i, j;
            RTUReadList Temp;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(mut, ref lockTaken);
                MyOptListMax = MyListMax;           // Anzahl
                // Copies all 200 slots; only the first MyOptListMax are used below.
                MyList.CopyTo(MyOptList, 0);        // kopieren

                //
                // sortieren
                //
                for (i = 0; i < MyOptListMax - 1; i++)          // Vorstegehende Elemente immer sortieren
                {
                    // For each pair i < j, the two are swapped when i's unit address is larger.
                    // Otherwise they are swapped when i's type compares lower than j's, and
                    // failing that when i's register is larger.
                    for (j = i + 1; j < MyOptListMax; j++)      // mit allen restlichen vergleichen
                    {
                        change = false;
                        if (MyOptList[i].BusAdr > MyOptList[j].BusAdr)
                        {
                            change = true;
                        }
                        else if (MyOptList[i].Type.CompareTo(MyOptList[j].Type) < 0)
                        {
                            change = true;
                        }
                        else if (MyOptList[i].Register > MyOptList[j].Register)
                        {
                            change = true;
                        }
                        if (change)                 // tauschen zweier Elemente
                        {
                            Temp = MyOptList[i];
                            MyOptList[i] = MyOptList[j];
                            MyOptList[j] = Temp;
                        }
                    }
                }

                //
                // Reduziere
                //
                for (i = 0; i < MyOptListMax; i++)
                {
                    // Each live entry i absorbs later entries j that pass every test below; an
                    // absorbed j becomes "none" and is skipped from then on.
                    for (j = i + 1; j < MyOptListMax; j++)
                    {
                        if (MyOptList[i].Type == "none")
                        {
                            continue;
                        }
                        if (MyOptList[j].BusAdr != MyOptList[i].BusAdr)
                        {
                            continue;
                        }
                        if (MyOptList[j].Type == "none")
                        {
                            continue;
                        }
                        if (MyOptList[i].Type != MyOptList[j].Type)
                        {
                            continue;
                        }
                        // j must start no later than GapSize registers past i's end, its end may
                        // extend i by less than MaxRegs, and it must start above i. Example with
                        // GapSize 3 and MaxRegs 10: i is 10 count 4 and j is 16 count 2, so 16 <=
                        // 17 and the growth is 18 - 14 = 4.
                        if (MyOptList[j].Register > (MyOptList[i].Register + MyOptList[i].Count + GapSize))
                        {
                            continue;
                        }
                        // Wenn Abstand zwischen i und j größer MaxRegister, Abbruch
                        if ((MyOptList[j].Register + MyOptList[j].Count - (MyOptList[i].Register + MyOptList[i].Count)) >= MaxRegs)
                        {
                            continue;
                        }
                        // j muss hinter i liegen
                        if (MyOptList[j].Register <= MyOptList[i].Register)
                        {
                            continue;
                        }
                        //
                        // i erweitern um j
                        // j löschen
                        //
                        MyOptList[i].Count = Math.Max(MyOptList[i].Count, MyOptList[j].Register + MyOptList[j].Count - MyOptList[i].Register);
                        MyOptList[j].Type = "none";
                    }
                }
                //
                // rückkopieren
                //
                i = 0;
                j = 0;
                // Compacts the live entries to the front of MyList in their sorted order.
                for (i = 0; i < MyOptListMax; i++)
                {
                    if (MyOptList[i].Type != "none")
                    {
                        MyList[j++] = MyOptList[i];
                    }
                }
                // If MyListAkt is now beyond the new count, the thread wraps it back to 0 on its
                // next pick.
                MyListMax = j;
            }
            finally
            {
                if (lockTaken) Monitor.Exit(mut);
            }
        }

        //
        // Eintrag in Schreibliste
        //
        public void AddWriteU16(int ABusAdr, int ARegister, int AValue)
        {
            // Queues a 16-bit write; the thread updates the cache and sends function 6 when it
            // next takes from the queue. Register is one-based.
            RTUWriteList w;

            w.Cmd = RTUCommands.WRITEU16;
            w.CmdBusAdr = ABusAdr;
            w.CmdRegister = ARegister;
            w.CmdValue = AValue;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(wrmut, ref lockTaken);
                // Appended under wrmut, the same lock the thread takes to dequeue, so writes keep
                // their order.
                MyWriteList.Add(w);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(wrmut);
            }
        }

        /// <summary>
        /// Queued as its own command, but the thread handles it like the unsigned write: the same
        /// cache entry and the same function 6 frame.
        /// </summary>
        public void AddWriteS16(int ABusAdr, int ARegister, int AValue)
        {
            RTUWriteList w;

            w.Cmd = RTUCommands.WRITES16;
            w.CmdBusAdr = ABusAdr;
            w.CmdRegister = ARegister;
            w.CmdValue = AValue;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(wrmut, ref lockTaken);
                MyWriteList.Add(w);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(wrmut);
            }
        }

        /// <summary>
        /// Any nonzero value switches the coil on; the cache entry is set when the thread takes the
        /// command.
        /// </summary>
        public void AddWriteSingleCoil(int ABusAdr, int ARegister, int AValue)
        {
            RTUWriteList w;

            w.Cmd = RTUCommands.WRITE_SINGLE_COIL;
            w.CmdBusAdr = ABusAdr;
            w.CmdRegister = ARegister;
            w.CmdValue = AValue;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(wrmut, ref lockTaken);
                MyWriteList.Add(w);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(wrmut);
            }
        }

        /// <summary>
        /// Sent as a two-register write with the low word in the lower register.
        /// </summary>
        public void AddWriteU32(int ABusAdr, int ARegister, int AValue)
        {
            RTUWriteList w;

            w.Cmd = RTUCommands.WRITEU32;
            w.CmdBusAdr = ABusAdr;
            w.CmdRegister = ARegister;
            w.CmdValue = AValue;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(wrmut, ref lockTaken);
                MyWriteList.Add(w);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(wrmut);
            }
        }

        public void AddWriteS32(int ABusAdr, int ARegister, int AValue)
        {
            RTUWriteList w;

            w.Cmd = RTUCommands.WRITES32;
            w.CmdBusAdr = ABusAdr;
            w.CmdRegister = ARegister;
            w.CmdValue = AValue;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(wrmut, ref lockTaken);
                MyWriteList.Add(w);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(wrmut);
            }
        }

        /// <summary>
        /// Sent as a two-register write with the high word in the lower register.
        /// </summary>
        public void AddWriteInversU32(int ABusAdr, int ARegister, int AValue)
        {
            RTUWriteList w;

            w.Cmd = RTUCommands.WRITEIU32;
            w.CmdBusAdr = ABusAdr;
            w.CmdRegister = ARegister;
            w.CmdValue = AValue;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(wrmut, ref lockTaken);
                MyWriteList.Add(w);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(wrmut);
            }
        }

        /// <summary>
        /// Converts the float to its raw bit pattern and queues it as a plain 32-bit write, so 1.0
        /// goes out as registers 0x0000 then 0x3F80.
        /// </summary>
        public void AddWriteF32(int ABusAdr, int ARegister, float AValue)
        {
            int iValue;
            RTUWriteList w;
            byte[] bResult;

            w.Cmd = RTUCommands.WRITEU32;
            w.CmdBusAdr = ABusAdr;
            w.CmdRegister = ARegister;
            bResult = BitConverter.GetBytes(AValue);
            iValue = BitConverter.ToInt32(bResult, 0);
            w.CmdValue = iValue;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(wrmut, ref lockTaken);
                MyWriteList.Add(w);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(wrmut);
            }
        }

        //
        // Liste auf Register überprüfen
        //
        public bool CheckReadOfRegister(int ABusAdr, int ARegister)
        {
            // True when any read entry on the unit covers the register, whatever its type. Entries
            // hold one-based registers, so the argument must be one-based too.
            int i;
            for (i = 0; i < MyListMax; i++)
            {
                if ((ARegister >= MyList[i].Register) && (ARegister < MyList[i].Register + MyList[i].Count) && (MyList[i].BusAdr == ABusAdr))
                {
                    return true;
                }
            }
            return false;
        }

        //
        // Liste abarbeiten
        //
        public void SetScanList(bool AValue)
        {
            // Gates only the picking of new jobs in state 0.
            ScanList = AValue;
        }

        //
        // Optimierungsparameter setzen
        //
        public void SetOptimization(int maxSize, int gapSize)
        {
            // Takes effect on the next OptimizeList run, which AddList triggers; entries already
            // merged are not split again.
            MyMaxSize = maxSize;
            MyGapSize = gapSize;
        }

        //
        // Geschwindigkeit
        //
        public void SetSpeed(int ASpeed)
        {
            // Clamped to 50..5000 ms. Above 1000 the timeout divisor gives 0 passes, so each
            // request times out after one pass in state 20.
            if (ASpeed < 50)
            {
                ASpeed = 50;
            }
            if (ASpeed > 5000)
            {
                ASpeed = 5000;
            }
            MySpeed = ASpeed;
        }

        //
        // Thread-Priority
        //
        public void SetPriority(int APriority)
        {
            // Needs the thread from Start; 1 and any unlisted value give BelowNormal, the same as
            // Start.
            switch (APriority)
            {
                case 0:
                    t.Priority = ThreadPriority.Normal;
                    break;
                case 1:
                    t.Priority = ThreadPriority.BelowNormal;
                    break;
                case 2:
                    t.Priority = ThreadPriority.Lowest;
                    break;
                case 3:
                    t.Priority = ThreadPriority.AboveNormal;
                    break;
                case 4:
                    t.Priority = ThreadPriority.Highest;
                    break;
                default:
                    t.Priority = ThreadPriority.BelowNormal;
                    break;
            }
        }

        //
        // Fehlerzähler
        //
        public int getErrors()
        {
            // Returns the value the port setters last stored, 1 or 0, or 0 after setErrors.
            return (Errors);
        }

        //
        // Reset Fehlerzähler
        //
        public void setErrors()
        {
            // Resets the value to 0.
            Errors = 0;
        }

        public bool GetComError()
        {
            // True after a request used up its repeats or the thread ended on an exception; each
            // good answer clears it.
            return (ComError);
        }

        public int getState()
        {
            // Returns the state machine stage: 0 idle, 10 sending, 20 waiting for an answer.
            return (S);
        }

        public void Log(String ALine)
        {

        }

    }
};
