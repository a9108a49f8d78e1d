/*
 * Two records of identical shape pair a text command with its timestamp, one for received commands
 * and one for sent commands.
 */
using System;

namespace WELDEREN
{
    internal struct Text_Rx_Commands
    {
        public string Command;
        public DateTime TimeStamp;
    }
    internal struct Text_Tx_Commands
    {
        public string Command;
        public DateTime TimeStamp;
    }
}
