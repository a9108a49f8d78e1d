using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace WELDEREN
{
    public class MODBUSServer
    {

        private ushort[] MyHoldingRegs = new ushort[MODBUSServer.MAX_REGS];
        private const int MAX_TIMEOUT = 5000;
        private const int THREAD_TIME = 20;
        private const int MAX_REGS = 1000;
        public String  OrigLine;
        private Thread t;
        private int MyPort;
        private String MyIP;
        private int MyConnections;
        private Global MyGlobal;

        protected volatile bool running;

        public void SetIP(String AIP, int APort)
        {
            MyIP = AIP;
            MyPort = APort;
        }

        public Boolean Running
        {
            get { return running; }
            set { running = value; }
        }


        public void Start()
        {
            Running = true;
            t = new Thread(Execute);
            t.IsBackground = true;
            t.Priority = ThreadPriority.BelowNormal;
            t.Start();
        }

        public void Stop()
        {
            if (!Running) return;
            Running = false;
            t.Join();
        }

        public MODBUSServer(Global AGlobal, String ALine)
        {
            OrigLine = ALine;
            MyGlobal = AGlobal;
            for (int i = 0; i < MAX_REGS; i++)
                MyHoldingRegs[i] = 0;
        }

        public int GetConnections()
        {
            return MyConnections;
        }



        public void Execute()
        {
            Int32 i;
            const int MaxLst = 100;
            Socket[] iList = new Socket[MaxLst];
            Byte[] Rx = new Byte[256];
            int[] timeout = new int[MaxLst];
            Int32 RxLen;
            Int32 CurrentConnections;
            Int64 ctime;
            Int64 LastTime = 0;


            Scanner s = new Scanner();
            s.Load(MyIP);
            if (!s.ScanIP(ref LastTime)) LastTime = 0;

            MyConnections = 0;
            for (i = 0; i < MaxLst; i++)
            {
                iList[i] = null;
                timeout[i] = 0;
            }

            IPAddress ipAo = new IPAddress(LastTime);
            TcpListener tcp = new TcpListener(ipAo, MyPort);
            try
            {
                tcp.Start();
            }
            catch
            {
                Running = false;
                return;
            }

            try
            {
                while (Running)
                {

                    System.Threading.Thread.Sleep(THREAD_TIME);


                    if (tcp.Pending())
                    {
                        Socket oldsock = tcp.AcceptSocket();
                        for (i = 0; i < MaxLst; i++)
                        {
                            if (iList[i] == null) break;
                        }
                        if (i < MaxLst)
                        {

                            iList[i] = oldsock;
                            iList[i].Blocking = true;
                            timeout[i] = 250;
                        }
                        else
                        {
                            oldsock.Shutdown(SocketShutdown.Both);
                            oldsock.Close();
                            oldsock = null;
                        }
                    }

                    CurrentConnections = 0;
                    for (i = 0; i < iList.Length; i++)
                    {

                        if (iList[i] != null)
                        {
                            CurrentConnections++;
                            if (timeout[i] > 0)
                            {
                                timeout[i]--;
                                if (timeout[i] == 0)
                                {
                                    try
                                    {
                                        iList[i].Shutdown(SocketShutdown.Both);
                                        iList[i].Close();
                                        iList[i] = null;
                                    }
                                    catch (System.Threading.ThreadAbortException)
                                    {

                                        return;
                                    }
                                    catch(System.Exception)
                                    {
                                    }
                                }
                            }
                        }
                        MyConnections = CurrentConnections;


                        if (iList[i] != null)
                        {
                            try
                            {
                                if (iList[i].Available > 0)
                                {
                                    RxLen = iList[i].Receive(Rx, 0, Rx.Length, SocketFlags.None);
                                    Int64 TxLen = 0;
                                    ctime = 0;

                                    timeout[i] = 250;

                                    try
                                    {
                                        ctime = System.Environment.TickCount;

                                        if (ResolveMODBUS(Rx, RxLen, ref Rx, ref TxLen))
                                        {
                                            ctime = System.Environment.TickCount;
                                            iList[i].Send(Rx, (int)TxLen, SocketFlags.None);
                                        }
                                    }
                                    catch (System.Threading.ThreadAbortException)
                                    {

                                        return;
                                    }
                                    catch(System.Exception)
                                    {
                                    }
                                }

                            }
                            catch (System.Threading.ThreadAbortException)
                            {

                                return;
                            }
                            catch (System.Exception)
                            {
                                if (iList[i] != null)
                                {
                                    try
                                    {
                                        iList[i].Shutdown(SocketShutdown.Both);
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                    iList[i].Close();
                                    iList[i] = null;
                                }
                                iList[i] = null;
                            }
                        }

                    }
                }
                tcp.Stop();
            }
            catch(System.Threading.ThreadAbortException)
            {
            }
        }

        public UInt16 ReadMODBUSHoldingRegister(Int64 Unit, Int64 Index)
        {
            if ((Index < 0) || (Index >= MAX_REGS))
                return 0;

            return MyHoldingRegs[Index];
        }

        public Int64 ReadMODBUSHoldingRegisterU32(Int64 Unit, Int64 Index)
        {
            Int64 i;

            if ((Index < 0) || (Index >= MAX_REGS - 1))
                return 0;

            i = MyHoldingRegs[Index + 1];
            i = i << 16;
            i += MyHoldingRegs[Index];

            return i;
        }

        public float ReadMODBUSHoldingRegisterF32(Int64 Unit, Int64 Index)
        {
            Int64 i;
            float f;
            Byte[] buffer;

            if ((Index < 0) || (Index >= MAX_REGS - 1))
                return 0;

            i = MyHoldingRegs[Index + 1];
            i = i << 16;
            i += MyHoldingRegs[Index];

            buffer = BitConverter.GetBytes(i);
            f = BitConverter.ToSingle(buffer, 0);

            return f;
        }

        public void WriteMODBUSHoldingRegister(Int64 Unit, Int64 Index, UInt16 Value)
        {
            if ((Index >= 0) && (Index < MAX_REGS))
                MyHoldingRegs[Index] = Value;
        }

        public void WriteMODBUSHoldingRegisterU32(Int64 Unit, Int64 Index, Int64 Value)
        {
            if ((Index >= 0) && (Index < MAX_REGS - 1))
            {
                MyHoldingRegs[Index] = (UInt16)(Value & 0xffff);
                MyHoldingRegs[Index + 1] = (UInt16)((Value >> 16) & 0xffff);
            }
        }

        public void WriteMODBUSHoldingRegisterF32(Int64 Unit, Int64 Index, float Value)
        {
            if ((Index >= 0) && (Index < MAX_REGS - 1))
            {
                Int64 i;
                Byte[] buffer;
                buffer = BitConverter.GetBytes(Value);
                i = BitConverter.ToInt32(buffer, 0);
                MyHoldingRegs[Index] = (UInt16)(i & 0xffff);
                MyHoldingRegs[Index + 1] = (UInt16)((i >> 16) & 0xffff);
            }
        }

        
        public Boolean ResolveMODBUS(Byte[] Rx, Int64 RxLen, ref Byte[] Tx, ref Int64 TxLen)
        {
            Byte[] T = new Byte[256];
            TxLen = 0;

            if (RxLen < 8) return false;


            T[0] = Rx[0];
            T[1] = Rx[1];
            if ((Rx[2] != 0) || (Rx[3] != 0))
                return false;
            T[2] = 0;
            T[3] = 0;

            if (Rx[4] != 0) return false;
            int PduLen;
            PduLen = Rx[5];

            int Id;
            Id = Rx[6];

            int Fc;
            Fc = Rx[7];

            switch (Fc)
            {
                case 3:
                    {
                        Int64 Start, Count;
                        Start = Rx[8 + 1];
                        Start += ((Int64)Rx[8] << 8);

                        Count = Rx[10 + 1];
                        Count += ((Int64)Rx[10] << 8);

                        if (RxLen != 12) return false;
                        if (9 + 2 * Count > T.Length) return false;

                        T[4] = 0;
                        T[5] = (Byte)(2 * Count + 3);
                        T[6] = (byte)Id;
                        T[7] = 3;
                        T[8] = (Byte)(2 * Count);
                        Int32 k = 0;

                        for (Int64 i = 0; i < Count; i++)
                        {
                            UInt16 tmp = ReadMODBUSHoldingRegister(Id, Start + i);
                            T[9 + k] = (byte)((tmp & 0xff00) >> 8);
                            k++;

                            T[9 + k] = (byte)(tmp & 0xff);
                            k++;
                        }

                        TxLen = 2 * Count + 8 + 1;
                        Tx = T;
                        return true;
                    }

                case 6:
                    {
                        int Index;
                        UInt16 Value;
                        Index = Rx[8 + 1];
                        Index += (Rx[8] << 8);
                        Value = (UInt16)(Rx[10 + 1] + (Rx[10] << 8));

                        if (RxLen != 12) return false;

                        T[4] = Rx[4];
                        T[5] = Rx[5];
                        T[6] = (byte)Id;
                        T[7] = 6;
                        T[8] = Rx[8];
                        T[9] = Rx[9];
                        T[10] = Rx[10];
                        T[11] = Rx[11];

                        WriteMODBUSHoldingRegister(Id, Index, Value);

                        TxLen = 12;
                        Tx = T;
                        return true;

                    }
                case 16:
                    {
                        int Index, Count;

                        Index = Rx[8 + 1];
                        Index += (Rx[8] << 8);

                        Count = Rx[10 + 1];
                        Count += (Rx[10] << 8);

                        Int64 Len;
                        Len = Rx[12];

                        if (Len != 2 * Count) return false;
                        if (RxLen != 13 + Len) return false;

                        for (Int64 i = 0; i < Count; i++)
                        {
                            UInt16 Value = (UInt16)(Rx[14 + i * 2] + (Rx[13 + i * 2] << 8));
                            WriteMODBUSHoldingRegister(Id, Index++, Value);
                        }

                        T[4] = Rx[4];
                        T[5] = 6;
                        T[6] = (byte)Id;
                        T[7] = 16;
                        T[8] = Rx[8];
                        T[9] = Rx[9];
                        T[10] = Rx[10];
                        T[11] = Rx[11];

                        TxLen = 12;
                        Tx = T;
                        return true;
                    }
            }
            return false;
        }
    }
}
