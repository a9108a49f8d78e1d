/*
 * Drives a serial device from a queue of text-encoded commands. Callers add commands with
 * AddCommand, and the background thread started by Start takes them one at a time. For each one it
 * builds the bytes with DoEncoding, sends them through the port opened in the constructor, then
 * waits for a reply line or a pass-count timeout before taking the next. DoSend links the send and
 * receive steps: sending sets it, and it is cleared by any line ending in the configured last
 * character or by the timeout. The queue is shared with callers under the wrmut lock.
 */
using OpenNETCF.IO.Serial;
using System;
using System.Text;
using System.Threading;
using System.Collections;
using OpenNETCF.IO.Serial;

namespace WELDEREN
{
    public class ASCIIMaster
    {

        public String OrigLine;



        /// <summary>
        /// Step selector read by ThreadProc and getState. It is not assigned anywhere in this
        /// class, so it stays 0 and both the dequeue step and the receive step run on every pass.
        /// </summary>
        int S;
        Thread t;
        private ALMERIAPort MyPort;
        private DetailedPortSettings MyPortSettings;
        private String RX;
        /// <summary>
        /// Sleep in milliseconds between passes of ThreadProc. It is also the unit used to turn a
        /// command's millisecond timeout into a pass count.
        /// </summary>
        private int MySpeed = 100;
        /// <summary>
        /// Pending ASCIIWriteCommand entries in send order. ThreadProc removes from index 0 and
        /// AddCommand appends, both under wrmut.
        /// </summary>
        public ArrayList MyList;
        protected volatile bool running;
        private int Errors;
        private byte[] tmp = new byte[100];
        /// <summary>
        /// Byte value that ends a reply line. The "OK\r" check in ThreadProc can only match when
        /// this is 13, carriage return.
        /// </summary>
        private int MyLastChar = 13;

        public bool ComError;
        /// <summary>
        /// True from the moment a command is sent until a reply line arrives or its timeout runs
        /// out; while it is true, nothing more is taken from the queue.
        /// </summary>
        public bool DoSend;
        public bool NoTimeout;

        Global MyGlobal;

        private Object wrmut = new Object();

        public ASCIIMaster(Global AGlobal, String APort, int ABaudrate, int AByteSize, int AParity, int AStopBits, int LastChar, String ALine)
        {
            OrigLine = ALine;
            MyGlobal = AGlobal;
            MySpeed = 100;
            MyLastChar = LastChar;

            // Settings start from the no-handshake profile, and the switches below change only
            // baud rate, byte size, parity and stop bits. An unlisted baud rate falls back to
            // 9600, while an unlisted parity or stop-bit code keeps whatever that profile set.
            // Stop-bit code 3 means one and a half.
            MyPortSettings = new HandshakeNone();
            switch (ABaudrate)
            {
                case 9600: MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600; break;
                case 19200: MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_19200; break;
                case 38400: MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_38400; break;
                case 57600: MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_57600; break;
                default: MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600; break;
            }
            MyPortSettings.BasicSettings.ByteSize = (byte)AByteSize;
            switch (AParity)
            {
                case 0: MyPortSettings.BasicSettings.Parity = OpenNETCF.IO.Serial.Parity.none; break;
                case 1: MyPortSettings.BasicSettings.Parity = OpenNETCF.IO.Serial.Parity.even; break;
                case 2: MyPortSettings.BasicSettings.Parity = OpenNETCF.IO.Serial.Parity.odd; break;
                case 3: MyPortSettings.BasicSettings.Parity = OpenNETCF.IO.Serial.Parity.mark; break;
                case 4: MyPortSettings.BasicSettings.Parity = OpenNETCF.IO.Serial.Parity.space; break;
            }
            switch (AStopBits)
            {
                case 1: MyPortSettings.BasicSettings.StopBits = OpenNETCF.IO.Serial.StopBits.one; break;
                case 2: MyPortSettings.BasicSettings.StopBits = OpenNETCF.IO.Serial.StopBits.two; break;
                case 3: MyPortSettings.BasicSettings.StopBits = OpenNETCF.IO.Serial.StopBits.onePointFive; break;
            }

            // The port is opened here, so it is live before Start and must be released with Close,
            // which stops the thread first.
            MyPort = new ALMERIAPort(MyGlobal, APort, MyPortSettings);
            if (!MyPort.IsOpen) MyPort.Open();

            Errors = 0;
            MyList = new ArrayList();

            RX = "";

        }

        public Boolean Running
        {
            get { return running; }
            set { running = value; }
        }


        public void Start()
        {
            Running = true;
            t = new Thread(ThreadProc);
            t.IsBackground = true;
            t.Priority = ThreadPriority.BelowNormal;
            t.Start();
        }

        /// <summary>
        /// Join blocks until the worker sees running false, which can take up to one MySpeed sleep
        /// plus one receive call.
        /// </summary>
        public void Stop()
        {
            if (!Running) return;
            Running = false;
            t.Join();
        }


        public void Close()
        {
            Stop();
            if (MyPort.IsOpen) MyPort.Close();
            MyPort.Dispose();
        }

        public void ThreadProc()
        {
            int timeout = 0;
            Scanner s = new Scanner();

            try
            {
                while (Running)
                {

                    System.Threading.Thread.Sleep(MySpeed);


                    switch (S)
                    {
                        case 0:
                            {
                                // A new command is taken only when no earlier one is still waiting
                                // for its reply or timeout.
                                if ((MyList.Count > 0) && (!DoSend))
                                {
                                    ASCIIWriteCommand cmd;
                                    lock (wrmut)
                                    {
                                        cmd = (ASCIIWriteCommand)MyList[0];
                                        MyList.RemoveAt(0);
                                    }
                                    // Only type 0 is handled; a command of another type is removed
                                    // from the queue without being sent.
                                    switch (cmd.Typ)
                                    {
                                        case 0:

                                            Byte[] b = DoEncoding(cmd.Command);
                                            MyPort.Send(b);
                                            // Converts the millisecond timeout into sleep passes,
                                            // keeping at least one. For example, 1000 ms at
                                            // MySpeed 100 gives 10 passes, 50 ms gives 1, and 0
                                            // disables the timeout.
                                            timeout = cmd.Timeout > 0 ? Math.Max(1, cmd.Timeout / MySpeed) : 0;
                                            ComError = false;
                                            DoSend = true;
                                            // With NoTimeout true, running out of time only
                                            // releases the queue and does not raise ComError.
                                            NoTimeout = true;
                                            RX = "";

                                            break;

                                    }
                                }
                            }
                            break;
                    }
                    if (S == 0)
                    {
                        // Bytes are added to RX one at a time; when the last-character byte
                        // arrives, the collected line is finished.
                        int l = MyPort.Receive(100, ref tmp);
                        
                           for (int i = 0; i < l; i++)
                           {
                               RX += Encoding.ASCII.GetString(tmp, i, 1);
                               if (tmp[i] == MyLastChar)
                               {
                                   RX = RX.ToUpper();
                                   if (RX == "OK\r")
                                   {
                                       timeout = 0;
                                       DoSend = false;
                                   }
                                   // Any finished line, not just OK, clears DoSend and lets the
                                   // next command go. Only an OK also cancels the running timeout,
                                   // and upper-casing first lets "ok\r" match too.
                                   DoSend = false;
                                   RX = "";
                               }
                                  
                           }
                        
                    }
                    // Counts down once per pass. At zero the wait ends and DoSend is cleared even
                    // if no line arrived.
                    if(timeout > 0)
                    {
                        if (--timeout == 0)
                        {
                            if (!NoTimeout) ComError = true;
                            DoSend = false;
                        }
                    }
                    
                }
            }
            catch (ThreadAbortException tae)
            {
                Console.WriteLine(tae.Message);
            }
        }

        /// <summary>
        /// Queues a type-0 command with a timeout in milliseconds. It is sent after every command
        /// added before it has been answered or has timed out.
        /// </summary>
        public void AddCommand(String ACmd, int ATimeout)
        {
            ASCIIWriteCommand cmd;
            cmd = default(ASCIIWriteCommand);
            cmd.Typ = 0;
            cmd.Command = ACmd;
            cmd.Timeout = ATimeout;

            lock (wrmut)
            {
                MyList.Add(cmd);
            }
        }

        /// <summary>
        /// Clamps the pass interval to 5 through 5000 ms. Each queued timeout is converted with the
        /// value in force when that command is sent.
        /// </summary>
        public void SetSpeed(int ASpeed)
        {
            if (ASpeed < 5) ASpeed = 5;
            if (ASpeed > 5000) ASpeed = 5000;
            MySpeed = ASpeed;
        }

        /// <summary>
        /// Must be called after Start, since it changes the thread created there. Codes outside 0
        /// to 4 fall back to below normal, the same priority Start uses.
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

        public int getErrors()
        {
            return Errors;
        }

        public void setErrors()
        {
            Errors = 0;
        }

        public bool GetComError()
        {
            return ComError;
        }

        public int getState()
        {
            return S;
        }

        /// <summary>
        /// Turns a command string into bytes using Scanner. Each pass skips delimiters, then tries
        /// in order: the named control characters (which give bytes 0 to 32), the checksum markers
        /// and tokens, a hex value, a decimal number and a text item. Output collects in a
        /// 1000-byte work array and is returned as a copy trimmed to the count written, which is
        /// empty for an empty command.
        /// </summary>
        private byte[] DoEncoding(String cmd)
        {
            int h;
            int Start = -1;
            int Ende = -1;
            int j;
            int xor;
            byte[] c = new byte[1000];

            byte[] h2;

            int x = 0;
            int v = 0;
            String s = "";

            Scanner sc = new Scanner();
            sc.Load(cmd);

            h = 0;
            while ((!sc.ScanEOL()) && (h < 1000))
            {
                sc.ScanDelimiter();

                if (sc.ScanToken("(NUL)")) c[h++] = 0;
                else if (sc.ScanToken("(SOH)")) c[h++] = 1;
                else if (sc.ScanToken("(STX)")) c[h++] = 2;
                else if (sc.ScanToken("(ETX)")) c[h++] = 3;
                else if (sc.ScanToken("(EOT)")) c[h++] = 4;
                else if (sc.ScanToken("(ENQ)")) c[h++] = 5;
                else if (sc.ScanToken("(ACK)")) c[h++] = 6;
                else if (sc.ScanToken("(BEL)")) c[h++] = 7;
                else if (sc.ScanToken("(BS)")) c[h++] = 8;
                else if (sc.ScanToken("(HT)")) c[h++] = 9;
                else if (sc.ScanToken("(LF)")) c[h++] = 10;
                else if (sc.ScanToken("(VT)")) c[h++] = 11;
                else if (sc.ScanToken("(FF)")) c[h++] = 12;
                else if (sc.ScanToken("(CR)")) c[h++] = 13;
                else if (sc.ScanToken("(SO)")) c[h++] = 14;
                else if (sc.ScanToken("(SI)")) c[h++] = 15;
                else if (sc.ScanToken("(DLE)")) c[h++] = 16;
                else if (sc.ScanToken("(DC1)")) c[h++] = 17;
                else if (sc.ScanToken("(DC2)")) c[h++] = 18;
                else if (sc.ScanToken("(DC3)")) c[h++] = 19;
                else if (sc.ScanToken("(DC4)")) c[h++] = 20;
                else if (sc.ScanToken("(NAK)")) c[h++] = 21;
                else if (sc.ScanToken("(SYN)")) c[h++] = 22;
                else if (sc.ScanToken("(ETB)")) c[h++] = 23;
                else if (sc.ScanToken("(CAN)")) c[h++] = 24;
                else if (sc.ScanToken("(EM)")) c[h++] = 25;
                else if (sc.ScanToken("(SUB)")) c[h++] = 26;
                else if (sc.ScanToken("(ESC)")) c[h++] = 27;
                else if (sc.ScanToken("(FS)")) c[h++] = 28;
                else if (sc.ScanToken("(GS)")) c[h++] = 29;
                else if (sc.ScanToken("(RS)")) c[h++] = 30;
                else if (sc.ScanToken("(US)")) c[h++] = 31;
                else if (sc.ScanToken("(SPACE)")) c[h++] = 32;
                else if (sc.ScanToken("(CRCSTART)")) Start = h;
                else if (sc.ScanToken("(CRCEND)")) Ende = h;
                else if (sc.ScanToken("(CRCXOR8)"))
                {
                    // (CRCSTART) and (CRCEND) record output positions, and every checksum covers
                    // the bytes from the start mark up to but not including the end mark. If
                    // either mark is missing, no byte is emitted. Example: bytes 01 03 between the
                    // marks give an XOR of 02.
                    if ((Start != -1) && (Ende != -1))
                    {
                        xor = 0;
                        for (j = Start; j < Ende; j++)
                        {
                            xor ^= c[j];
                        }
                        c[h++] = (byte)xor;
                    }
                }
                else if (sc.ScanToken("(CRCADD8)"))
                {
                    if ((Start != -1) && (Ende != -1))
                    {
                        // The sum is kept in an int and only its low byte is written, so 0xFF plus
                        // 0x02 gives 0x01.
                        xor = 0;
                        for (j = Start; j < Ende; j++)
                        {
                            xor += c[j];
                        }
                        c[h++] = (byte)xor;
                    }
                }
                else if (sc.ScanToken("(CRCMBRTU8)"))
                {
                    if ((Start != -1) && (Ende != -1))
                    {
                        xor = CRC16(c, Start, Ende);
                        c[h++] = (byte)(xor & 0xff);
                    }
                }
                else if (sc.ScanToken("(CRCMBRTU16)"))
                {
                    if ((Start != -1) && (Ende != -1))
                    {
                        xor = CRC16(c, Start, Ende);
                        // Low byte first, then high byte, the order in which Modbus RTU frames
                        // carry their CRC.
                        c[h++] = (byte)(xor & 0xff);
                        c[h++] = (byte)((xor >> 8) & 0xff);
                    }
                }
                else if (sc.ScanHex(ref x))
                {
                    // Hex and decimal values are cut to their low byte, so 0x1FF emits 0xFF.
                    c[h++] = (byte)x;
                }
                else if (sc.ScanNumber(ref v))
                {
                    c[h++] = (byte)v;
                }
                else if (sc.ScanSingleText(ref s))
                {
                    Byte[] s2 = Encoding.ASCII.GetBytes(s);
                    for (j = 0; j < s2.Length; j++) c[h++] = s2[j];

                }
                else sc.NextChar();     // a character no token starts with is skipped

            }

            h2 = new byte[h];

            for (j = 0; j < h; j++)
            {
                h2[j] = c[j];
            }
            return h2;

        }


        /// <summary>
        /// Computes the Modbus RTU CRC-16 over b from Start up to Ende: it starts at 0xFFFF, shifts
        /// right and applies the reflected polynomial 0xA001 whenever a 1 bit falls out. With an
        /// empty range the loop does not run and 0 is returned.
        /// </summary>
        private int CRC16(byte[] b, int Start, int Ende)
        {
            int polynom = 0xA001;
            int shift, flag;
            int i;
            int data = 0, crc;
            crc = 0xFFFF;

            for (i = Start; i < Ende; i++)
            {
                int tmp = b[i];
                // Because & binds tighter than |, this is (crc ^ tmp) | (crc & 0xFF00). Since tmp
                // is a single byte, the result equals crc ^ tmp.
                data = (crc ^ tmp) | 0xFF00 & (crc | 0x00FF);
                for (shift = 0; shift < 8; shift++)
                {
                    flag = data & 0x1;
                    data >>= 1;
                    if (flag != 0)
                    {
                        data ^= polynom;
                    }
                }
                crc = data;
            }

            return data;
        }



    }
}
