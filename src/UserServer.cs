using System;

namespace WELDEREN
{
    public class UserServer
    {
        public string OrigLine;

        public UserServer(Global AGlobal, string ALine) { OrigLine = ALine; }
        public void SetIP(string AIP, int APort) { throw new NotImplementedException(); }
        public void Start() { throw new NotImplementedException(); }
        public void Stop() { throw new NotImplementedException(); }
    }
}
