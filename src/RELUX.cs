/*
 * Drives a light unit over a serial port at 38400 baud, 8 data bits, no parity, one stop bit and
 * no handshake. Callers choose a mode and set clamped levels, and a worker thread started by Start
 * resends the current mode's frame every few hundred milliseconds, built by SendRYGB. An optional
 * timer, checked on each worker tick, switches the mode to off when it expires. Close stops the
 * worker before closing the port.
 */
using OpenNETCF.IO.Serial;
using System;
using System.Threading;


namespace WELDEREN
{

    enum RELUXMode
    {
        M_OFF,
        M_MANUAL,
        M_WHITE
    }

    class RELUX
    {
        private string MyCom;

        private int MyLEDPlates;


        byte[] RX = new byte[100];

        /// <summary>
        /// Worker state: 0 sends a frame and 10 waits before the next send.
        /// </summary>
        private int S = 0;
        private Thread t = null;

        ALMERIAPort MyPort;
        DetailedPortSettings MyPortSettings;

        byte[] tmp = null;
        private RELUXMode MyMode;
        private int ManualRed;
        private int ManualGreen;
        private int ManualYellow;
        private int ManualBlue;

        private int MyTimer;
        /// <summary>
        /// Starts true while MyTimerEndTime starts at DateTime.MinValue, so the worker's first tick
        /// sets the mode to off and stops the timer unless SetTimer ran before it.
        /// </summary>
        private bool MyTimerIsRunning = true;
        private DateTime MyTimerEndTime;

        public RELUX(string ACom,int ALEDPlates)
        {
            MyLEDPlates = ALEDPlates;
            MyCom = ACom;

            ManualRed = 100;
            ManualYellow = 100;
            ManualGreen = 100;
            ManualBlue = 100;
            

            MyPortSettings = new HandshakeNone();
            MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_38400;
            MyPort = new ALMERIAPort(null, MyCom, MyPortSettings);
            MyPort.Settings.ByteSize = 8;
            MyPort.Settings.StopBits = (OpenNETCF.IO.Serial.StopBits)StopBits.one;
            MyPort.Settings.Parity = (OpenNETCF.IO.Serial.Parity)Parity.none;
            MyPort.DetailedSettings.OutCTS = false;
            MyPort.DetailedSettings.OutDSR = false;
            MyPort.DetailedSettings.OutX = false;
            MyPort.DetailedSettings.InX = false;
            MyPort.DetailedSettings.AbortOnError = false;
            MyPort.DetailedSettings.TxContinueOnXOff = false;

            if (!MyPort.IsOpen)
            {
                MyPort.Open();
            }
        }

        protected volatile bool running;

        public bool Running
        {
            get
            {
                return running;
            }

            set
            {
                running = value;
            }
        }

        public void Start()
        {
            Running = true;
            // Not marked as background, so the thread keeps the process running until Stop or
            // Close clears Running.
            t = new Thread(new ThreadStart(this.ThreadProc));
            t.Start();
        }

        public void Stop()
        {
            if (!Running)
            {
                return;
            }
            Running = false;
            t.Join();
        }

        public void Close()
        {
            Stop();
            // Stop runs first, so the worker has exited before the port is closed.
            if (MyPort.IsOpen)  MyPort.Close();
            MyPort.Dispose();
        }

        public void Read()
        {
        
        }

        public void GetBytes(ref byte[] b)
        {
        }

        public void ThreadProc()
        {
            int w=0;
            try
            {
                while (Running)
                {
                    Thread.Sleep(50);

                    if (MyTimerIsRunning)
                    {
                        if (DateTime.Now >= MyTimerEndTime)
                        {
                            MyTimerIsRunning = false;
                            MyMode = RELUXMode.M_OFF;
                        }
                    }

                    // Statusmaschine
                    switch (S)
                    {
                        // RELUX Senden
                        case 0:
                            // M_WHITE has no case, so in that mode nothing is sent but the wait
                            // still follows.
                            switch (MyMode)
                            {
                                case RELUXMode.M_OFF:
                                    SendRYGB(0, 0, 0, 0, 0);
									w=10;
                                    break;

                                case RELUXMode.M_MANUAL:
                                    SendRYGB(0, ManualRed, ManualYellow, ManualGreen, ManualBlue);
									w=10;
                                    break;
                            }
						w=10;
                        S = 10;
                        break;
                    
                        // Counts w down from 10, comparing before each decrement, so state 10
                        // lasts 11 ticks. With the 50 ms sleep, a frame goes out about every 12
                        // ticks, roughly 600 ms.
                        case 10:
                        tmp=null;
                        if(tmp!=null && tmp.Length>0) S=0;
                       if((w--)==0) S=0;
                        break;


                    }
                }
            }
            catch (ThreadAbortException)
            {
            }

        }

        /// <summary>
        /// Builds a 13-byte frame: the letters L and O, then LF and the four levels as 16-bit
        /// little-endian values in red, yellow, green, blue order, and last an XOR of bytes 2 to
        /// 11. Levels are multiplied by 100, so 0 to 100 becomes 0 to 10000 and fits 16 bits.
        /// Example: Red 100 gives 10000, 0x2710, sent as 0x10 then 0x27.
        /// </summary>
        public void SendRYGB(int LF,int Red, int Yellow, int Green, int Blue)
        { 
            int dwRed = Red * 100;
            int dwYellow = Yellow * 100;
            int dwGreen = Green * 100;
            int dwBlue = Blue * 100;

            byte[] mMsg = new byte[13];
            mMsg[0] = (byte)'L';
            mMsg[1] = (byte)'O';

            mMsg[2] = (byte)(LF & 0xFF);
            byte checksum = mMsg[2];
            mMsg[3] = (byte)((LF >> 8) & 0xFF);
            checksum ^= mMsg[3];

            mMsg[4] = (byte)(dwRed & 0xFF);
            checksum ^= mMsg[4];
            mMsg[5] = (byte)((dwRed >> 8) & 0xFF);
            checksum ^= mMsg[5];

            mMsg[6] = (byte)(dwYellow & 0xFF);
            checksum ^= mMsg[6];
            mMsg[7] = (byte)((dwYellow >> 8) & 0xFF);
            checksum ^= mMsg[7];

            mMsg[8] = (byte)(dwGreen & 0xFF);
            checksum ^= mMsg[8];
            mMsg[9] = (byte)((dwGreen >> 8) & 0xFF);
            checksum ^= mMsg[9];

            mMsg[10] = (byte)(dwBlue & 0xFF);
            checksum ^= mMsg[10];
            mMsg[11] = (byte)((dwBlue >> 8) & 0xFF);
            checksum ^= mMsg[11];

            mMsg[12] = (byte)checksum;



            MyPort.Send(mMsg);
            mMsg = null;
        }

        public void ModeOff()
        {
            MyTimerIsRunning = false;
            MyMode = RELUXMode.M_OFF;
        }

        /// <summary>
        /// Does not stop a running timer, so manual mode still ends when the timer expires.
        /// </summary>
        public void ModeManual()
        {
            MyMode = RELUXMode.M_MANUAL;
        }


        /// <summary>
        /// All four setters clamp to 0..100; the worker uses the new value on its next send in
        /// manual mode.
        /// </summary>
        public void SetManualRed(int AValue)
        {
            if (AValue < 0) AValue = 0;
            if (AValue > 100) AValue=100;
            ManualRed = AValue;
        
        }
        public void SetManualGreen(int AValue)
        {
            if (AValue < 0) AValue = 0;
            if (AValue > 100) AValue=100;
            ManualGreen = AValue;
        }
        public void SetManualBlue(int AValue)
        {
            if (AValue < 0) AValue = 0;
            if (AValue > 100) AValue=100;
            ManualBlue=AValue;
        }
        public void SetManualYellow(int AValue)
        {
            if (AValue < 0) AValue = 0;
            if (AValue > 100) AValue=100;
            ManualYellow = AValue;
        }
        /// <summary>
        /// Clamps to 0..36000 seconds (ten hours) and restarts the countdown from now; ModeOff
        /// cancels it.
        /// </summary>
        public void SetTimer(int AValue)
        {
            if (AValue < 0) AValue = 0;
            if (AValue > 3600*10) AValue=3600*10;
            MyTimer = AValue;
            MyTimerIsRunning = true;
            MyTimerEndTime = DateTime.Now.AddSeconds(MyTimer);
        }
        

        public int GetManualRed()
        {
            return ManualRed;
        }
        public int GetManualGreen()
        {
            return ManualGreen; 
        }
        public int GetManualBlue()
        {
            return ManualBlue;
        }
        public int GetManualYellow()
        {
            return ManualYellow; 
        }

        /// <summary>
        /// M_WHITE falls into the default and reports 0, the same as off.
        /// </summary>
        public int GetMode()
        {
            switch (MyMode)
            {
                case RELUXMode.M_OFF: return 0;
                case RELUXMode.M_MANUAL: return 1;
                default: return 0; ;
            }
        }
    }
}
