using System;

namespace WELDEREN
{
    public class UserClientSocket
    {
        public string OrigLine;

        public UserClientSocket(Global AGlobal, int AInterval, string ALine) { OrigLine = ALine; }
        public void SetIP(string AIP, int APort) { throw new NotImplementedException(); }
        public void Start() { throw new NotImplementedException(); }
        public void Stop() { throw new NotImplementedException(); }
        public void AddTxCommand(string ACommand) { throw new NotImplementedException(); }
        public bool HasRight(string ARight) { throw new NotImplementedException(); }
        public string GetUserName() { throw new NotImplementedException(); }
    }
}
