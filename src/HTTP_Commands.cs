/*
 * A record that holds an HTTP command string together with an integer Sekunden value.
 */
using System.Net.Mail;

namespace WELDEREN
{
    internal struct HTTP_Commands
    {
        public string Command;
        public int Sekunden;
    }
}
