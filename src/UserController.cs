/*
 * Declares received and sent user command records with timestamps, and a user definition that
 * holds a name, rights, an MD5Password string and an integer logoff time.
 */
using System;
using System.Net.Mail;

namespace WELDEREN
{
    internal struct User_Rx_Commands
    {
        public string Command;
        public DateTime TimeStamp;
    }
    internal struct User_Tx_Commands
    {
        public string Command;
        public DateTime TimeStamp;
    }

    public struct UserDefiniton
    {
        public String Name;
        public String Rights;
        public String MD5Password;
        public int LogoffTime;
    }

}
