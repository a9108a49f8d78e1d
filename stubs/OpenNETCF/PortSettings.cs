// Stand-in for the port settings classes of the OpenNETCF serial library, which no registry
// serves: only the members that the program's serial links (ALMERIAPort's callers) use.
namespace OpenNETCF.IO.Serial
{
    public enum BaudRates
    {
        CBR_110 = 110, CBR_300 = 300, CBR_600 = 600, CBR_1200 = 1200, CBR_2400 = 2400,
        CBR_4800 = 4800, CBR_9600 = 9600, CBR_14400 = 14400, CBR_19200 = 19200,
        CBR_38400 = 38400, CBR_56000 = 56000, CBR_57600 = 57600, CBR_115200 = 115200,
        CBR_128000 = 128000, CBR_230400 = 230400, CBR_256000 = 256000
    }

    public class BasicPortSettings
    {
        public BaudRates BaudRate = BaudRates.CBR_9600;
        public byte ByteSize = 8;
        public Parity Parity = Parity.none;
        public StopBits StopBits = StopBits.one;
    }

    public class DetailedPortSettings
    {
        public BasicPortSettings BasicSettings = new BasicPortSettings();
        public bool OutCTS;
        public bool OutDSR;
        public bool OutX;
        public bool InX;
        public bool AbortOnError;
        public bool TxContinueOnXOff;
        public bool DSRSensitive;
        public char XonChar;
        public char XoffChar;
        public RTSControlFlows RTSControl;
        public DTRControlFlows DTRControl;

        public DetailedPortSettings()
        {
            Init();
        }

        protected virtual void Init()
        {
        }
    }

    public class HandshakeNone : DetailedPortSettings
    {
        protected override void Init()
        {
            base.Init();
            this.RTSControl = RTSControlFlows.enable;
            this.DTRControl = DTRControlFlows.enable;
        }
    }
}
