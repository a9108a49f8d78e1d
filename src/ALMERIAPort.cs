using System;
using OpenNETCF.IO.Serial;

namespace WELDEREN
{
    public class ALMERIAPort
    {
        public BasicPortSettings Settings;
        public DetailedPortSettings DetailedSettings;
        public bool IsOpen;

        public ALMERIAPort(Global AGlobal, string APortName, DetailedPortSettings ASettings)
        {
            DetailedSettings = ASettings;
            Settings = ASettings.BasicSettings;
        }

        public void Open() { throw new NotImplementedException(); }
        public void Close() { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public void Send(byte[] AData) { throw new NotImplementedException(); }
        public int Receive(int ATimeout, ref byte[] ABuffer) { throw new NotImplementedException(); }
    }
}
