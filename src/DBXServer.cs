using System;

namespace WELDEREN
{
    public class DBXServer
    {
        public void SetIP(string AIP, int APort) { throw new NotImplementedException(); }
        public void Start() { throw new NotImplementedException(); }
        public void Stop() { throw new NotImplementedException(); }
        public void SetDBXType(int AIndex, DBXUnits AType, int ANode) { throw new NotImplementedException(); }
    }
}
