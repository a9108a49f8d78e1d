/*
 * A record for one KNX write entry that keeps the source line text alongside its parsed command,
 * group, type, access and value fields.
 */
using System;
using System.Net.Mail;

namespace WELDEREN
{
    struct KNXWriteList
    {
        public string OrigLine;

        public int KNXCmd;
        public int KNXGroup;
        public int KNXGroup2;

        public int KNXType;
        public int KNXAccess;

        public double Value;
        public string String;
    }

}
