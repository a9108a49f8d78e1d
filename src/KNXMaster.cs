/*
 * Drives a serial-line gateway for KNX group addresses from one background thread. Callers queue
 * command items, and the thread sends them one at a time as ASCII lines ending in a carriage
 * return. After each send it waits for an "OK" reply, or for a count of loop passes to run out,
 * before taking the next item. The queue is guarded by the wrmut lock, while DoSend, took and the
 * reply buffer RX pace sending and receiving. Replies starting "#RG" are parsed into KNXValues,
 * which GetValue reads, and the constructor queues an address setup and a group clear so these go
 * out first once Start runs.
 */
using OpenNETCF.IO.Serial;
using System;
using System.Threading;
using System.Text;
using System.Collections;
namespace WELDEREN
{
	public struct KNXWriteList 
	{
		/// <summary>
		/// Selects the line ThreadProc sends: 1 writes Value to KNXGroup, 2 sets up KNXGroup as the
		/// address, 3 clears groups, 4 defines the range KNXGroup to KNXGroup2; any other value is
		/// dequeued and nothing is sent.
		/// </summary>
		public int    KNXCmd;
		public int    KNXGroup;
		public int    KNXGroup2;
		public double Value;
		public string String;
		/// <summary>
		/// Read as a KNX_DataType ordinal for command 4; a value outside 0 to 15 adds no type text,
		/// and a KNXAccess outside 0 to 2 adds no access text.
		/// </summary>
		public int    KNXType;
		public int    KNXAccess;
		public string OrigLine;
				
	}

    /// <summary>
    /// The declaration order must stay as is, since ThreadProc maps the ordinals 0 to 15 to type
    /// names and AddDefineGroup compares against KNX_BIT by ordinal.
    /// </summary>
    public enum KNX_DataType
    {
        KNX_BIT, KNX_CHAR, KNX_UBYTE, KNX_PERCENT, KNX_ANGLE, KNX_BYTE, KNX_UWORD, KNX_WORD,
        KNX_VALUE, KNX_TIME, KNX_DATE, KNX_UDWORD, KNX_DWORD, KNX_FLOAT, KNX_STRING, KNX_GENERIC
    }

    public enum KNX_AccessType
    {
        KNX_READ = 0, KNX_WRITE = 1, KNX_READWRITE = 2
    }

    public class KNXMaster
    {

        public int KNX_MAX_WRITELIST = 100;
      
        public string OrigLine;

        /// <summary>
        /// Loop state; ThreadProc acts only in state 0, which is also the field's default, and
        /// getState returns it.
        /// </summary>
        private int S;
        private System.Threading.Thread t;

           
        private ALMERIAPort MyPort;
        private DetailedPortSettings MyPortSettings;
        private string RX;

        /// <summary>
        /// Last known value per packed 15-bit group address, 0 to 32767; set by the thread when it
        /// sends a write or reads a "#RG" reply, and read by callers.
        /// </summary>
        public volatile double[] KNXValues = new double[32768];
        public volatile string[] KNXStrings = new string[32768];
        public ArrayList MyList;

        protected volatile bool running;
        /// <summary>
        /// Sized to the 100 bytes asked of Receive on each pass.
        /// </summary>
        private byte[] tmp = new byte[100];
        private int Errors;
        /// <summary>
        /// Milliseconds slept per loop pass and the divisor for every reply wait; the constructor
        /// sets 100 and SetSpeed keeps it between 50 and 5000.
        /// </summary>
        private int MySpeed = 10;
        public bool ComError  = false;

        /// <summary>
        /// True while a sent line awaits its reply; no new item is dequeued until an "OK" or the
        /// end of the pass count sets it back to false.
        /// </summary>
        public bool DoSend    = false;
        public bool NoTimeout  = false;

        public int MyAddress;
        private object wrmut = new object();
        private Global MyGlobal;

        public KNXMaster(Global          AGlobal, 
                         string          APort, 
                         Int32            ABaudrate, 
                         Int32           AAddress,
                         string          ALine)
        {

            OrigLine    = ALine;
            MyGlobal    = AGlobal;
            MyAddress   = AAddress;
            MySpeed     = 100;
            MyPortSettings              = new HandshakeNone();
            // Any baud rate other than the four listed falls back to 9600.
            switch (ABaudrate)
            {
                case 9600 :  MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600; break;
                case 19200 : MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_19200; break;
                case 38400 : MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_38400; break;
                case 57600 : MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_57600; break;
                default :    MyPortSettings.BasicSettings.BaudRate = BaudRates.CBR_9600;  break;

            }
            MyPortSettings.BasicSettings.ByteSize       = 8;
            MyPortSettings.BasicSettings.Parity         = (OpenNETCF.IO.Serial.Parity)Parity.none;
            MyPortSettings.BasicSettings.StopBits       = (OpenNETCF.IO.Serial.StopBits)StopBits.one;

            MyPort = new ALMERIAPort(MyGlobal,APort, MyPortSettings);
            if (!MyPort.IsOpen)
            {
                MyPort.Open();
            }

            Errors = 0;

            MyList = new ArrayList();

			// Fills every slot so GetValue returns 0 and KNXStrings holds empty text until a value
			// arrives.
			for (int i=0;i<32768;i++)
            {
                KNXValues[i] = 0;
                KNXStrings[i] = "";
            }
            RX = "";
            // Queued in this order, the address setup is sent before the group clear.
            AddWriteAddress(AAddress);
			AddClearGroups();

        }
           
          
        public bool Running 
        {
            get { return running; }
            set { running = value; }
        }

        public void Start()
        {
            Running = true;
			// A new thread is made on each call; it is a background thread, so it does not keep
			// the process alive.
			t = new System.Threading.Thread (new ThreadStart (ThreadProc));
			t.IsBackground = true;
			t.Priority = System.Threading.ThreadPriority.BelowNormal;
            t.Start();
        }

        public void Stop()
        {
			if (!Running){
            	return;
			}
            Running = false;
			
			// Waits until the loop sees the cleared flag, which can take up to one sleep plus one
			// Receive call.
			t.Join();
        }

        public void Close()
        {
			Stop();
			if (MyPort.IsOpen){
	            MyPort.Close();
			}
			MyPort.Dispose();
        }
		
		public void ThreadProc()
		{
			int took = 0;
			int j;
			int e;
			int r;
			int rg1, rg2, rg3, gg1, gg2, gg3;
			double val;
            byte[] px;
			bool b;
			Scanner MyScanner = new Scanner();
			
		try{
			while (Running)
			{
				Thread.Sleep (MySpeed);
				switch (S)
				{
					case 0:
	                    // Takes the oldest item under the lock, so items go out in the order they
	                    // were queued.
	                    if ((MyList.Count > 0)&&(DoSend==false))
						{
							KNXWriteList Item;
                            String tx;
                            lock (wrmut)
                            {
								Item = (KNXWriteList)MyList[0];
								MyList.RemoveAt(0);
							}
							
							switch (Item.KNXCmd)
							{
                                case 1 :
									// Splits the packed address into 4, 4 and 8 bits, for example
									// 4611 (0x1203) becomes 1.2.3.
									rg1 = Item.KNXGroup >> 12;
									rg2 = (Item.KNXGroup & 0x0fff)>>8;
									rg3 = Item.KNXGroup & 0x00ff;
                                    // Value is turned into text by default double formatting, so a
                                    // value of 1 is sent as "=1".
                                    tx = "#WG"+rg1+"."+rg2+"."+rg3+"="+ Item.Value+"\r";
									
									Log("TX:"+ tx );
									
									px = System.Text.Encoding.ASCII.GetBytes(tx);
									MyPort.Send(px);
                                    // The reply wait is counted in loop passes, so the time in
                                    // milliseconds is divided by the sleep per pass. At a speed of
                                    // 100 this gives 1 pass here, 50 passes for setup and 100 for
                                    // clearing. If the speed is above 100, integer division would
                                    // make this 0, so at least 1 pass is counted for a write.
                                    took = Math.Max(1, 100/MySpeed);
                                    ComError    = false;
                                    DoSend = true;

									NoTimeout = true;
                                    // The stored value is updated when the write is sent, before
                                    // any reply arrives.
                                    if ((Item.KNXGroup>=0)&&(Item.KNXGroup<32768))
                                    {
                                        KNXValues[Item.KNXGroup] = Item.Value;
                                    }
                                break;
                                
                                case 2:
									rg1 = Item.KNXGroup >> 12;
									rg2 = (Item.KNXGroup & 0x0fff)>>8;
									rg3 = Item.KNXGroup & 0x00ff;
                                    tx = "#SETUP="+rg1+"."+rg2+"."+rg3+";OFF;OFF;ON\r";
									Log("TX:"+ tx );
									px = System.Text.Encoding.ASCII.GetBytes(tx);
									MyPort.Send(px);
                                    // Setup waits 5000 ms worth of passes, for example 50 passes
                                    // at a speed of 100.
                                    took = 5000 / MySpeed;
                                    
                                    ComError    = false;
									NoTimeout = true;

                                    DoSend = true;
                                break;
								case 3:
									tx = "#CG\r";
									px = System.Text.Encoding.ASCII.GetBytes(tx);
									Log("TX:"+ tx );
									MyPort.Send(px);
                                    took = 10000 / MySpeed;
                                    
                                    ComError = false;
									NoTimeout = true;
                                    DoSend = true;
								break;	
								case 4:
									rg1 = Item.KNXGroup >> 12;
									rg2 = (Item.KNXGroup & 0x0fff)>>8;
									rg3 = Item.KNXGroup & 0x00ff;
									gg1 = Item.KNXGroup2 >> 12;
									gg2 = (Item.KNXGroup2 & 0x0fff)>>8;
									gg3 = Item.KNXGroup2 & 0x00ff;
									
                                    // For example, groups 4611 to 4620 with type 0 and access 1
                                    // give "#DG1.2.3-1.2.12=BIT;W" followed by a carriage return.
                                    tx = "#DG"+rg1+"."+rg2+"."+rg3+"-"+ gg1+"."+gg2+"."+gg3+"=";
                                    switch (Item.KNXType) 
                                    {
										case 0 : tx+="BIT";  break;
										case 1 : tx+="CHAR";  break;
										case 2 : tx+="UBYTE";  break;
										case 3 : tx+="PERCENT";  break;
										case 4 : tx+="ANGLE";  break;
										case 5 : tx+="BYTE";  break;
										case 6 : tx+="UWORD";  break;
										case 7 : tx+="WORD";  break;
										case 8 : tx+="VALUE";  break;
										case 9 : tx+="TIME";  break;
										case 10 : tx+="DATE";  break;
										case 11 : tx+="UDWORD";  break;
										case 12 : tx+="DWORD";  break;
										case 13 : tx+="FLOAT";  break;
										case 14 : tx+="STRING";  break;
										case 15 : tx+="GENERIC";  break;
									}
									switch (Item.KNXAccess)
									{
										case 0 : tx+=";R"; break;
										case 1 : tx+=";W"; break;
										case 2 : tx+=";RW"; break;
									}
									tx +="\r";
									Log("TX:"+ tx );
									px = System.Text.Encoding.ASCII.GetBytes(tx);
									MyPort.Send(px);
                                    took = 3000 / MySpeed;
                                    
                                    ComError = false;
									NoTimeout = true;
                                    DoSend = true;
								break;
							}
						}
						
                         
						// Runs on every pass, even with nothing sent; a line split across reads
						// builds up in RX until its carriage return arrives.
						e = MyPort.Receive(100, ref tmp);
								for (j=0; j<e; j++ )
								{
									RX += System.Text.Encoding.ASCII.GetString (tmp,j,1);
									if (tmp[j] == 13)
									{
										// Upper-casing lets a reply of "ok" match as well.
										RX = RX.ToUpper();
										Log("RX:"+ RX );
										if (RX == "OK\r")
										{
											took = 0;
											DoSend = false;
										}
										if (RX.StartsWith("#RG"))
										{
											b = true;
											val = 0;
											
											MyScanner.Load(RX);
											
											r = 0;
											// Each step runs even after an earlier one fails; b
											// stays true only if token, group, "=", number and
											// line end all scan in order.
											if (!MyScanner.ScanToken("#RG")) {b = false;}
											if (!MyScanner.ScanKNXGroup(ref r)) {b = false;}
											if (!MyScanner.ScanToken("=")) {b = false;}
											if (!MyScanner.ScanFloat(ref val)) {b = false;}
											if (!MyScanner.ScanEOL()) {b = false;}

											if (b == true)

											{
                                                    Log("Read Group:Group:"+r.ToString()+":"+val.ToString());
											if ((r>=0)&&(r<32768))
                                                    {
                                                        KNXValues[r] = val;
                                                    }
                                            }
											}
										
										// RX is cleared after every carriage return, whether or
										// not the line matched.
										RX = "";										
									}
								}
							// Counts down one per pass; for example, a setup at a speed of 100
							// starts at 50 and clears DoSend on the 50th pass without an "OK".
							if (took > 0)
							{
								if ((--took) == 0)
								{
									// ComError is set only while NoTimeout is false; each send
									// above sets NoTimeout to true.
									if (!NoTimeout) 
									{
										ComError = true;
									}
									DoSend = false;
								}
							}
						break;
				}
			}
		}catch (ThreadAbortException)
		{
		}
		}

        public void AddWriteBit(int AGroupAdr, bool AValue)
        {
            KNXWriteList Item = new KNXWriteList();
            Item.KNXCmd = 1;
            Item.KNXGroup = AGroupAdr;
            // A bit is sent and stored as 1 for true and 0 for false.
            Item.Value = (AValue==true)?1:0;
            Item.String = "";
            lock (wrmut)
            {
				MyList.Add(Item);
			}


        }

        public void AddWriteValue(int AGroupAdr, double AValue)
        {
            KNXWriteList Item = new KNXWriteList();
            Item.KNXCmd = 1;
            Item.KNXGroup = AGroupAdr;
            Item.Value = AValue;
            Item.String = "";
            lock (wrmut)
            {
				MyList.Add(Item);
			}
        }
       
		
		
        public double GetValue(int AGroup)
        {
            // Out-of-range groups return 0, the same as a group that holds 0.
            if ((AGroup<0)||(AGroup>32767))
            {
                return 0;
            }
            return KNXValues[AGroup];
        }
        
		
		
        public void AddWriteAddress(int AAddress)
        {
            KNXWriteList Item = new KNXWriteList();
            Item.KNXCmd = 2;
            Item.KNXGroup = AAddress;
			lock(wrmut){
				MyList.Add(Item);
			}
        }
		public void AddClearGroups()
		{
			KNXWriteList Item = new KNXWriteList();
			Item.KNXCmd = 3;
			lock(wrmut){
				MyList.Add(Item);
			}
		}
		
		public void AddDefineGroup ( int AGroupAdr, int AGroupStart, int AGroupEnde, int AType, int AAccess, String ALine )
		{
			KNXWriteList Item = new KNXWriteList();
			Item.KNXCmd = 4;
            Item.KNXGroup = AGroupStart;
            Item.KNXGroup2 = AGroupEnde;
			Item.KNXType = AType;
			Item.KNXAccess = AAccess;
			Item.OrigLine = ALine;
			lock(wrmut){
				MyList.Add(Item);
				// Recorded under the same lock as the queue, with both range ends inclusive.
				if (AType == (int)KNX_DataType.KNX_BIT) BitGroups.Add(new int[] { AGroupStart, AGroupEnde });
			}
		}

		// The BIT ranges of the KNX_GROUP lines, so that a write to one sends a bit.
		private ArrayList BitGroups = new ArrayList();

		public bool IsBitGroup(int AGroupAdr)
		{
			// For example, with a recorded range of 10 to 20, address 20 returns true and 21
			// returns false.
			foreach (int[] r in BitGroups) if (AGroupAdr >= r[0] && AGroupAdr <= r[1]) return true;
			return false;
		}
	    public void SetSpeed(Int32 ASpeed)
        {
            // For example, 20 becomes 50 and 9000 becomes 5000.
            if (ASpeed<50) {ASpeed = 50;}
            if (ASpeed>5000) {ASpeed = 5000;}
            MySpeed = ASpeed;
        }

		/// <summary>
		/// Start must have run first, since t is only created there; unknown codes fall back to
		/// BelowNormal.
		/// </summary>
		public void SetPriority(Int32 APriority)
		{
			switch (APriority)
			{
				case 0 : t.Priority = ThreadPriority.Normal; break;
				case 1 : t.Priority = ThreadPriority.BelowNormal; break;
				case 2 : t.Priority = ThreadPriority.Lowest; break;
				case 3 : t.Priority = ThreadPriority.AboveNormal; break;
				case 4 : t.Priority = ThreadPriority.Highest; break;
				default : t.Priority = ThreadPriority.BelowNormal; break;
			}
	            
		}

        public Int32 getErrors()
        {
            return Errors;
        }

        public void setErrors()
        {
            // Resets the counter that getErrors returns to 0.
            Errors = 0;
        }

        public bool GetComError()
        {
            return ComError;
        }

        public Int32 getState()
        {
            return S;
        }
		/// <summary>
		/// The body is empty, so the "TX:" and "RX:" calls record nothing.
		/// </summary>
		public void Log(String ALine){
		}
		
    }
}
