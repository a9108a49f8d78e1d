/*
 * Two records of the same shape pair an email command string with a timestamp, one for received
 * commands and one for sent commands.
 */
using System;
using System.Net.Mail;

namespace WELDEREN
{
    internal struct EMAIL_Rx_Commands
    {
        public string Command;
        public DateTime TimeStamp;
    }
    internal struct EMAIL_Tx_Commands
    {
        public string Command;
        public DateTime TimeStamp;
    }
}
