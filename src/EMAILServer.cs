using System;

namespace WELDEREN
{
    public class EMAILServer
    {
        public string MyLine;

        public EMAILServer(Global AGlobal, int APause, string ALine, int AIndex) { MyLine = ALine; }
        public void SetIP(string AIP, int APort) { throw new NotImplementedException(); }
        public void Start() { throw new NotImplementedException(); }
        public void Stop() { throw new NotImplementedException(); }
        public bool FindToken(string AToken, ref double AValue, ref string AText) { throw new NotImplementedException(); }
    }
}
